using System;
using System.Drawing;

/// <summary>
/// Converts System.Drawing and float geometry to 16.16 fixed point and back.
/// </summary>
public static class GeometryConverter
{
    public static FixedRect ToFixedRect(RectangleF rect)
    {
        FixedRect result = new FixedRect();
        result.Set(FixedNumber.FromFloat(rect.Left), FixedNumber.FromFloat(rect.Top), FixedNumber.FromFloat(rect.Right), FixedNumber.FromFloat(rect.Bottom));
        return result;
    }

    public static FixedRect ToFixedRect(Rectangle rect)
    {
        FixedRect result = new FixedRect();
        result.Set(rect.Left << 16, rect.Top << 16, rect.Right << 16, rect.Bottom << 16);
        return result;
    }

    /// <summary>
    /// Turns an angle in degrees, measured to a point on the ellipse of the given width and height,
    /// into the ellipse's parametric angle in degrees, kept within half a turn of the input.
    /// </summary>
    public static double ToParametricAngle(float angle, float width, float height)
    {
        double radians = angle * Math.PI / 180.0;
        double parametric = Math.Atan2(width * Math.Sin(radians), height * Math.Cos(radians)) * 180.0 / Math.PI;
        return parametric + 360.0 * Math.Round((angle - parametric) / 360.0);
    }

    public static FixedPoint ToFixedPoint(Point point)
    {
        return new FixedPoint(point.X << 16, point.Y << 16);
    }

    public static FixedPoint ToFixedPoint(FloatPoint point)
    {
        return GeometryConverter.ToFixedPoint(point.GetX(), point.GetY());
    }

    public static FixedPoint ToFixedPoint(float x, float y)
    {
        return new FixedPoint(FixedNumber.FromFloat(x), FixedNumber.FromFloat(y));
    }

    public static FixedPoint[] ToFixedPoints(Point[] points)
    {
        FixedPoint[] result = new FixedPoint[points.Length];
        for (int index = 0; index < points.Length; index++)
        {
            result[index] = GeometryConverter.ToFixedPoint(points[index]);
        }
        return result;
    }

    public static FixedPoint[] ToFixedPoints(FloatPoint[] points)
    {
        FixedPoint[] result = new FixedPoint[points.Length];
        for (int index = 0; index < points.Length; index++)
        {
            result[index] = GeometryConverter.ToFixedPoint(points[index]);
        }
        return result;
    }

    public static FloatPoint ToFloatPoint(FixedPoint point)
    {
        return new FloatPoint(FixedNumber.ToFloat(point.X), FixedNumber.ToFloat(point.Y));
    }
}
