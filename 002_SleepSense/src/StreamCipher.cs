/// <summary>
/// Дешифратор данных
/// </summary>
internal static class StreamCipher
{
    /// <summary>
    /// Расшифровывает блок
    /// </summary>
    /// <param name="key">ключ</param>
    /// <param name="data">Зашифрованный блок</param>
    /// <returns>Расшифрованный блок</returns>
    public static byte[] Transform(byte[] key, byte[] data)
    {
        // Key needs at least three bytes: 0, 1 and 2 are read. Data is changed in place and the
        // same array is returned.
        byte keyByte = key[1];
        int length = data.Length;
        // Precedence gives (length + 11) ^ (keyByte + 7).
        byte previous = (byte)(length + 11 ^ keyByte + 7);
        uint seed = (uint)(key[0] | ((int)key[2] << 8)) + ((uint)previous << 3);
        uint bits = 0u;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                // A linear congruential step supplies 16 bits for each pair of bytes; the even
                // byte uses the low 8 of these, the odd byte the next 8 after the shift.
                seed = seed * 214013u + 2531011u;
                bits = (uint)(seed >> 16);
            }
            uint mask = bits;
            bits >>= 8;
            byte encrypted = data[i];
            data[i] = (byte)(encrypted ^ keyByte ^ previous + 3 ^ mask);
            // Chaining on the input byte means bytes must be processed in order from the start.
            previous = encrypted;
        }
        return data;
    }
}
