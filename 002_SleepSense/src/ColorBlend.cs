using System.Drawing;

/// <summary>
/// Gradient stops: colours and their positions from 0 to 1, paired by index.
/// </summary>
public sealed class ColorBlend
{
    private float[] positions = new float[0];
    private Color[] colors = new Color[0];

    public ColorBlend()
    {
    }

    public float[] GetPositions()
    {
        return this.positions;
    }

    public void SetPositions(float[] value)
    {
        this.positions = value;
    }

    public Color[] GetColors()
    {
        return this.colors;
    }

    public void SetColors(Color[] value)
    {
        this.colors = value;
    }
}
