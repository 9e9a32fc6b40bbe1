using System.Globalization;

/// <summary>
/// Conversions between float and 16.16 fixed point (65536 = 1.0); an instance wraps one
/// fixed-point value for printing.
/// </summary>
public sealed class FixedNumber
{
    private int value;

    public FixedNumber(int value)
    {
        this.value = value;
    }

    public static int FromFloat(float value)
    {
        return (int)System.Math.Round(value * 65536.0);
    }

    public static float ToFloat(int value)
    {
        return value / 65536f;
    }

    public override string ToString()
    {
        return FixedNumber.ToFloat(this.value).ToString(CultureInfo.InvariantCulture);
    }
}
