/// <summary>
/// Range of RGB values that a Sampler treats as its transparent colour key.
/// </summary>
public sealed class ColorRange
{
    /// <summary>Lowest RGB value of the key.</summary>
    public int Low;
    /// <summary>Highest RGB value of the key.</summary>
    public int High;
}
