/// <summary>
/// Stand-in for the program's hidden string table: the strings themselves are not in this tree,
/// so each id reads as its own decimal digits. No text is decoded here.
/// </summary>
internal static class StringTable
{
    public static string Get(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
