/// <summary>
/// Stroke settings read by the stroker: fill source, fixed-point width, cap codes (1 flat, 2 round,
/// 3 square, 4 triangle) and join code (1 miter, 2 round, 3 bevel).
/// </summary>
public sealed class PenSettings
{
    public RasterSource Fill;
    public int Width;
    public int StartCap;
    public int EndCap;
    public int Join = 1;

    public PenSettings(RasterSource fill, int width, int startCap, int endCap)
    {
        this.Fill = fill;
        this.Width = width;
        this.StartCap = startCap;
        this.EndCap = endCap;
    }

    public PenSettings(int argb, int width, int startCap, int endCap) : this(new SolidColorBrush(argb), width, startCap, endCap)
    {
    }
}
