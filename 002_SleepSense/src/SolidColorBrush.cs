/// <summary>
/// Raster source of one ARGB colour.
/// </summary>
public sealed class SolidColorBrush : RasterSource
{
    private int argb;

    public SolidColorBrush(int argb)
    {
        this.argb = argb;
    }

    public int Argb
    {
        get
        {
            return this.argb;
        }
        set
        {
            this.argb = value;
        }
    }

    public override bool IsOpaque()
    {
        // Opaque only when the top byte, the alpha, is 255; the mask clears the sign bits left by
        // the shift, so 0x80FF0000 gives 128 and false.
        return (this.argb >> 24 & 255) == 255;
    }

    public override void FillScanline(int x, int y, int[] colors, int count)
    {
        // Writes count copies of the colour into colors from index 0 on, whatever x and y are, as
        // SpanRenderer.Blend reads them back.
        for (int index = 0; index < count; index++)
        {
            colors[index] = this.argb;
        }
    }
}
