/*
 * A mutable two-float point that can be shifted by an integer System.Drawing.Size and compared
 * coordinate by coordinate with exact float equality. Equals and GetHashCode use the same
 * comparison.
 */
using System.Drawing;

public struct FloatPoint
{
    private float x;
    private float y;
    /// <summary>
    /// Never assigned, so it holds the default value (0, 0).
    /// </summary>
    public static readonly FloatPoint Zero;
    public FloatPoint(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static FloatPoint operator +(FloatPoint point, Size size)
    {
        return new FloatPoint((point.GetX() + size.Width), (point.GetY() + size.Height));
    }

    public static bool operator ==(FloatPoint left, FloatPoint right)
    {
        // Exact comparison: -0 equals 0, and a NaN coordinate makes a point unequal even to
        // itself.
        return ((left.GetX() == right.GetX()) && (left.GetY() == right.GetY()));
    }

    public static bool operator !=(FloatPoint left, FloatPoint right)
    {
        return ((left.GetX() != right.GetX()) || (left.GetY() != right.GetY()));
    }

    public static FloatPoint operator -(FloatPoint point, Size size)
    {
        return new FloatPoint((point.GetX() - size.Width), (point.GetY() - size.Height));
    }

    public bool IsZero()
    {
        return ((this.x == 0.0) && (this.y == 0.0));
    }

    public float GetX()
    {
        return this.x;
    }

    public void SetX(float value)
    {
        this.x = value;
    }

    public float GetY()
    {
        return this.y;
    }

    public void SetY(float value)
    {
        this.y = value;
    }

    public override bool Equals(object obj)
    {
        return ((obj is FloatPoint) && (this == ((FloatPoint)obj)));
    }

    public override int GetHashCode()
    {
        // Each coordinate is truncated toward zero before the XOR, e.g. (1.7, 2.9) gives 1 ^ 2 =
        // 3, so equal points always hash alike.
        return (((int)this.x) ^ ((int)this.y));
    }

    public override string ToString()
    {
        // Formats with the current culture, so (1.5, 2) may print as [1.5:2] or [1,5:2].
        return string.Format("[{0}:{1}]", this.x, this.y);
    }
}
