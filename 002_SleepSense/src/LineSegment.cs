/// <summary>
/// Line segment between two fixed-point points, used by the stroker for cross-sections and
/// corner crossings.
/// </summary>
public sealed class LineSegment
{
    public FixedPoint Start;
    public FixedPoint End;

    public LineSegment()
    {
        this.Start = new FixedPoint();
        this.End = new FixedPoint();
    }

    public LineSegment(FixedPoint start, FixedPoint end)
    {
        this.Start = new FixedPoint(start);
        this.End = new FixedPoint(end);
    }

    public LineSegment(LineSegment segment) : this(segment.Start, segment.End)
    {
    }

    public FixedPoint Midpoint()
    {
        return new FixedPoint((int)(((long)this.Start.X + this.End.X) / 2), (int)(((long)this.Start.Y + this.End.Y) / 2));
    }

    /// <summary>
    /// The cross-section at Start: perpendicular to the segment, reaching distance on each side,
    /// from Start + normal·distance to Start − normal·distance. A zero-length segment gives a
    /// zero-length cross-section.
    /// </summary>
    public LineSegment CrossSection(int distance)
    {
        int dx = this.End.X - this.Start.X;
        int dy = this.End.Y - this.Start.Y;
        int length = FixedPoint.Hypot(dx, dy);
        if (length == 0)
        {
            return new LineSegment(this.Start, this.Start);
        }
        int normalX = (int)(-(long)dy * distance / length);
        int normalY = (int)((long)dx * distance / length);
        return new LineSegment(new FixedPoint(this.Start.X + normalX, this.Start.Y + normalY), new FixedPoint(this.Start.X - normalX, this.Start.Y - normalY));
    }

    public void Set(LineSegment segment)
    {
        this.Start.Set(segment.Start.X, segment.Start.Y);
        this.End.Set(segment.End.X, segment.End.Y);
    }

    public void Set(int x1, int y1, int x2, int y2)
    {
        this.Start.Set(x1, y1);
        this.End.Set(x2, y2);
    }

    /// <summary>
    /// True when the two segments cross. result always receives the crossing of the two lines
    /// through them, or FixedPoint.Invalid's coordinates when the lines are parallel.
    /// </summary>
    public static bool Intersect(LineSegment a, LineSegment b, FixedPoint result)
    {
        double ax = a.End.X - (double)a.Start.X;
        double ay = a.End.Y - (double)a.Start.Y;
        double bx = b.End.X - (double)b.Start.X;
        double by = b.End.Y - (double)b.Start.Y;
        double denominator = ax * by - ay * bx;
        if (denominator == 0)
        {
            result.Set(FixedPoint.Invalid.X, FixedPoint.Invalid.Y);
            return false;
        }
        double sx = b.Start.X - (double)a.Start.X;
        double sy = b.Start.Y - (double)a.Start.Y;
        double t = (sx * by - sy * bx) / denominator;
        double u = (sx * ay - sy * ax) / denominator;
        result.Set((int)System.Math.Round(a.Start.X + t * ax), (int)System.Math.Round(a.Start.Y + t * ay));
        return t >= 0 && t <= 1 && u >= 0 && u <= 1;
    }
}
