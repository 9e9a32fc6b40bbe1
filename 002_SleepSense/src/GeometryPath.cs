/*
 * Stores a path as two parallel arrays, in fixed point where OneUnit is 65536. One array holds
 * verbs (1 move, 2 line, 3 quadratic, 4 cubic, 6 close). The other holds the points those verbs
 * consume: one, one, two, three and none respectively. The static Create methods build shapes by
 * appending verbs, and BuildArc flattens arcs into line segments. Replay walks the verbs in order
 * and feeds each point group to an IPathVisitor. Stroke replays the path into a PathRenderer,
 * which writes the stroke's outline into a new path. Every append calls EnsureCapacity first,
 * because the arrays start null and grow in blocks.
 */
using System;

public sealed class GeometryPath
{
    /// <summary>
    /// Only the first verbCount verbs and pointCount points are in use; the arrays keep spare room
    /// left by EnsureCapacity.
    /// </summary>
    internal sbyte[] verbs;
    internal FixedPoint[] points;
    internal int verbCount;
    internal int pointCount;
    /// <summary>
    /// The round-cap outline for PathRenderer.DrawCap, in units of OneUnit; the entry
    /// arcUnitPoints[3] on its own is also the triangle cap's tip.
    /// </summary>
    internal static FixedPoint[] arcUnitPoints;
    /// <summary>
    /// The square-cap corners, at (1, 1) and (1, -1) times OneUnit.
    /// </summary>
    internal static FixedPoint[] diagonalPoints;
    internal static int OneUnit;
    public GeometryPath()
    {
    }
    /// <summary>
    /// Copies the used part of source, making a new FixedPoint for each point. An empty source
    /// leaves both arrays null.
    /// </summary>
    public GeometryPath(GeometryPath source)
    {
        verbCount = source.verbCount;
        this.pointCount = source.pointCount;
        if (verbCount > 0)
        {
            verbs = new sbyte[verbCount];
            points = new FixedPoint[this.pointCount];
            Array.Copy(source.verbs, 0, verbs, 0, verbCount);
            for (int index = 0; index < this.pointCount; index++)
            {
                points[index] = new FixedPoint(source.points[index]);
            }
        }
    }
    /// <summary>
    /// Works like the copy constructor, but passes each copied point through matrix.
    /// </summary>
    public GeometryPath(GeometryPath source, AffineMatrix matrix)
    {
        verbCount = source.verbCount;
        this.pointCount = source.pointCount;
        if (verbCount > 0)
        {
            verbs = new sbyte[verbCount];
            points = new FixedPoint[this.pointCount];
            Array.Copy(source.verbs, 0, verbs, 0, verbCount);
            for (int index = 0; index < this.pointCount; index++)
            {
                points[index] = new FixedPoint(source.points[index]).Transform(matrix);
            }
        }
    }
    static GeometryPath()
    {
        GeometryPath.arcUnitPoints = new FixedPoint[7];
        GeometryPath.diagonalPoints = new FixedPoint[2];
        GeometryPath.OneUnit = 65536;
        GeometryPath.arcUnitPoints[0] = new FixedPoint(25080, 60547);
        GeometryPath.arcUnitPoints[1] = new FixedPoint(46341, 46341);
        GeometryPath.arcUnitPoints[2] = new FixedPoint(60547, 25080);
        GeometryPath.arcUnitPoints[3] = new FixedPoint(GeometryPath.OneUnit, 0);
        GeometryPath.arcUnitPoints[4] = new FixedPoint(60547, -25080);
        GeometryPath.arcUnitPoints[5] = new FixedPoint(46341, -46341);
        GeometryPath.arcUnitPoints[6] = new FixedPoint(25080, -60547);
        GeometryPath.diagonalPoints[0] = new FixedPoint(GeometryPath.OneUnit, GeometryPath.OneUnit);
        GeometryPath.diagonalPoints[1] = new FixedPoint(GeometryPath.OneUnit, -GeometryPath.OneUnit);
    }
    public static GeometryPath CreateSegment(int x1, int y1, int x2, int y2)
    {
        GeometryPath path = new GeometryPath();
        path.AddMoveTo(new FixedPoint(x1, y1));
        path.AddLineTo(new FixedPoint(x2, y2));
        return path;
    }
    public static GeometryPath CreateEllipse(int left, int top, int right, int bottom)
    {
        // 411774 is twice the pi value used in CreateRoundedRect, so the sweep is a full turn. The
        // arc covers the whole ellipse, and AddClose joins its last point to its first.
        GeometryPath path = GeometryPath.CreateArc(left, top, right, bottom, 0, 411774, false);
        path.AddClose();
        return path;
    }
    public static GeometryPath CreateRoundedRect(int left, int top, int right, int bottom, int radiusX, int radiusY)
    {
        int pi = 205887;
        GeometryPath path = new GeometryPath();
        // Both radii are clamped to half the shorter side, so in a 100 by 40 box neither radius
        // can exceed 20.
        int maxRadius = FixedMath.Min(right - left, bottom - top) / 2;
        if (radiusX > maxRadius)
        {
            radiusX = maxRadius;
        }
        if (radiusY > maxRadius)
        {
            radiusY = maxRadius;
        }
        path.AddMoveTo(new FixedPoint(left + radiusX, top));
        path.AddLineTo(new FixedPoint(right - radiusX, top));
        // A zero radius skips the corner arc, leaving a sharp corner where the two lines meet.
        if (radiusX != 0 && radiusY != 0)
        {
            // Each arc is given a negative quarter-turn sweep, which BuildArc turns into a
            // positive sweep that starts a quarter turn earlier. For example, start 0 with sweep
            // -pi/2 becomes a sweep from -pi/2 to 0. That runs from the top of the corner ellipse
            // to its right side, the same direction this outline travels. moveToStart is false, so
            // the arc continues on from the preceding line.
            path.AppendPath(GeometryPath.BuildArc(right - radiusX * 2, top, right, top + radiusY * 2, 0, -(pi / 2), false, false));
        }
        path.AddLineTo(new FixedPoint(right, top + radiusY));
        path.AddLineTo(new FixedPoint(right, bottom - radiusY));
        if (radiusX != 0 && radiusY != 0)
        {
            path.AppendPath(GeometryPath.BuildArc(right - radiusX * 2, bottom - radiusY * 2, right, bottom, pi / 2, -(pi / 2), false, false));
        }
        path.AddLineTo(new FixedPoint(right - radiusX, bottom));
        path.AddLineTo(new FixedPoint(left + radiusX, bottom));
        if (radiusX != 0 && radiusY != 0)
        {
            path.AppendPath(GeometryPath.BuildArc(left, bottom - radiusY * 2, left + radiusX * 2, bottom, pi, -(pi / 2), false, false));
        }
        path.AddLineTo(new FixedPoint(left, bottom - radiusY));
        path.AddLineTo(new FixedPoint(left, top + radiusY));
        if (radiusX != 0 && radiusY != 0)
        {
            path.AppendPath(GeometryPath.BuildArc(left, top, left + radiusX * 2, top + radiusY * 2, 3 * pi / 2, -(pi / 2), false, false));
        }
        path.AddClose();
        return path;
    }
    /// <summary>
    /// Extends the incoming direction past current by tension, a fixed-point factor. It then takes
    /// the midpoint of the midpoints of current→extended and current→next. With tension 1.0,
    /// previous (0, 0), current (2, 0) and next (4, 2): extended is (4, 0), the two midpoints are
    /// (3, 0) and (3, 1), and the result is (3, 0.5).
    /// </summary>
    public static FixedPoint ComputeControlPoint(FixedPoint previous, FixedPoint current, FixedPoint next, int tension)
    {
        FixedPoint extended = new FixedPoint(current.X + FixedMath.Multiply(current.X - previous.X, tension), current.Y + FixedMath.Multiply(current.Y - previous.Y, tension));
        return new LineSegment(new LineSegment(current, extended).Midpoint(), new LineSegment(current, next).Midpoint()).Midpoint();
    }
    public static GeometryPath CreateSmoothCurve(FixedPoint[] source, int start, int count, int tension, bool closed)
    {
        int length = source.Length;
        GeometryPath path = new GeometryPath();
        // Out-of-range arguments return an empty path. A valid call needs at least two points, and
        // start + count must not go past the last index.
        if (count < 1 || count > source.Length - 1 || start < 0 || start + count > length - 1)
        {
            return path;
        }
        FixedPoint[] outgoing = new FixedPoint[source.Length];
        FixedPoint[] incoming = new FixedPoint[source.Length];
        // An open curve pins its end tangents to the end points themselves. So when a call reaches
        // index 0 or the last index, AddCubicTo stores that first or last segment as a quadratic.
        if (!closed)
        {
            outgoing[0] = source[0];
            incoming[length - 1] = source[length - 1];
        }
        else
        {
            // A closed curve wraps around, so the neighbours of the first and last points are
            // taken from across the seam.
            outgoing[0] = GeometryPath.ComputeControlPoint(source[length - 1], source[0], source[1], tension);
            incoming[0] = GeometryPath.ComputeControlPoint(source[1], source[0], source[length - 1], tension);
            outgoing[length - 1] = GeometryPath.ComputeControlPoint(source[length - 2], source[length - 1], source[0], tension);
            incoming[length - 1] = GeometryPath.ComputeControlPoint(source[0], source[length - 1], source[length - 2], tension);
        }
        for (int i = 1; i < length - 1; i++)
        {
            outgoing[i] = GeometryPath.ComputeControlPoint(source[i - 1], source[i], source[i + 1], tension);
            // incoming uses the same rule with the neighbours swapped, so it points back toward
            // the previous point.
            incoming[i] = GeometryPath.ComputeControlPoint(source[i + 1], source[i], source[i - 1], tension);
        }
        path.AddMoveTo(source[start]);
        for (int i = 0; i < count; i++)
        {
            path.AddCubicTo(outgoing[start + i], incoming[start + i + 1], source[start + i + 1]);
        }
        if (closed)
        {
            // The closing segment runs from the control point after the last drawn point back to
            // the start point.
            path.AddCubicTo(outgoing[start + count], incoming[start], source[start]);
            path.AddClose();
        }
        return path;
    }
    public static GeometryPath CreatePolyline(FixedPoint[] source)
    {
        GeometryPath path = new GeometryPath();
        // An empty array gives an empty path, and CreateClosedPolyline then adds no close verb.
        if (source.Length > 0)
        {
            path.AddMoveTo(source[0]);
            for (int i = 1; i < source.Length; i++)
            {
                path.AddLineTo(source[i]);
            }
        }
        return path;
    }
    public static GeometryPath CreateClosedPolyline(FixedPoint[] source)
    {
        GeometryPath path = GeometryPath.CreatePolyline(source);
        if (source.Length > 0)
        {
            path.AddClose();
        }
        return path;
    }
    public static GeometryPath CreateRectangle(int left, int top, int right, int bottom)
    {
        FixedPoint[] corners = new FixedPoint[4];
        corners[0] = new FixedPoint(left, top);
        corners[1] = new FixedPoint(right, top);
        corners[2] = new FixedPoint(right, bottom);
        corners[3] = new FixedPoint(left, bottom);
        return GeometryPath.CreateClosedPolyline(corners);
    }
    /// <summary>
    /// Copies other's verbs and points after this path's own and leaves other unchanged. Nothing is
    /// added if other has no verbs.
    /// </summary>
    public void AppendPath(GeometryPath other)
    {
        if (other.verbCount > 0)
        {
            EnsureCapacity(other.verbCount, other.pointCount);
            Array.Copy(other.verbs, 0, verbs, verbCount, other.verbCount);
            for (int index = 0; index < other.pointCount; index++)
            {
                points[index + this.pointCount] = new FixedPoint(other.points[index]);
            }
            verbCount += other.verbCount;
            this.pointCount += other.pointCount;
        }
    }
    public void AddMoveTo(FixedPoint point)
    {
        EnsureCapacity(1, 1);
        verbs[verbCount++] = 1;
        points[this.pointCount++] = new FixedPoint(point);
    }
    public void AddLineTo(FixedPoint point)
    {
        EnsureCapacity(1, 1);
        verbs[verbCount++] = 2;
        points[this.pointCount++] = new FixedPoint(point);
    }
    public static GeometryPath CreateArc(int left, int top, int right, int bottom, int startAngle, int sweep, bool closed)
    {
        return GeometryPath.BuildArc(left, top, right, bottom, startAngle, sweep, closed, true);
    }
    /// <summary>
    /// With moveToStart false, the starting point is skipped, so the arc continues the current
    /// subpath from the caller's last point. With closed true, a pie slice is drawn from the centre
    /// instead.
    /// </summary>
    public static GeometryPath BuildArc(int left, int top, int right, int bottom, int startAngle, int sweep, bool closed, bool moveToStart)
    {
        if (sweep < 0)
        {
            startAngle += sweep;
            sweep = -sweep;
        }
        // This gives about 24 steps per half turn: a full sweep of 411774 gives 24 × 411774 /
        // 205887 = 48 steps. Any sweep gets at least one step.
        int steps = FixedMath.Round(FixedMath.Divide(24 * FixedMath.Abs(sweep), 205887)) >> 16;
        if (steps == 0)
        {
            steps = 1;
        }
        GeometryPath path = new GeometryPath();
        int stepAngle = sweep / steps;
        int angle = startAngle;
        int cos = FixedMath.Cos(startAngle);
        int sin = FixedMath.Sin(startAngle);
        int centerX = (left + right) / 2;
        int centerY = (top + bottom) / 2;
        int radiusX = (right - left) / 2;
        int radiusY = (bottom - top) / 2;
        if (closed)
        {
            path.AddMoveTo(new FixedPoint(centerX, centerY));
        }
        int x = centerX + FixedMath.Multiply(radiusX, cos);
        int y = centerY + FixedMath.Multiply(radiusY, sin);
        if (closed)
        {
            path.AddLineTo(new FixedPoint(x, y));
        }
        else if (moveToStart)
        {
            path.AddMoveTo(new FixedPoint(x, y));
        }
        int lastX = x;
        int lastY = y;
        for (int step = 1; step <= steps; step++)
        {
            // The last step lands exactly on startAngle + sweep, so truncation in sweep / steps
            // can't leave the arc short.
            angle = (step == steps) ? (startAngle + sweep) : (angle + stepAngle);
            cos = FixedMath.Cos(angle);
            sin = FixedMath.Sin(angle);
            x = centerX + FixedMath.Multiply(radiusX, cos);
            y = centerY + FixedMath.Multiply(radiusY, sin);
            // A point within one unit of the last emitted point, measured as |dx| + |dy|, is
            // skipped. This can also drop the final point of a very small arc.
            if (FixedMath.Abs(lastX - x) + FixedMath.Abs(lastY - y) > GeometryPath.OneUnit)
            {
                path.AddLineTo(new FixedPoint(x, y));
                lastX = x;
                lastY = y;
            }
        }
        if (closed)
        {
            path.AddClose();
        }
        return path;
    }
    public void AddQuadTo(FixedPoint control, FixedPoint end)
    {
        // When the control point sits on the end point, a straight line is added instead.
        if (control.Equals(end))
        {
            this.AddLineTo(end);
            return;
        }
        EnsureCapacity(1, 2);
        verbs[verbCount++] = 3;
        points[this.pointCount++] = new FixedPoint(control);
        points[this.pointCount++] = new FixedPoint(end);
    }
    public void AddCubicTo(FixedPoint control1, FixedPoint control2, FixedPoint end)
    {
        // A cubic whose first control equals the current point, or whose second control equals the
        // end, is stored as a quadratic using the other control.
        if (points != null && points[this.pointCount - 1].Equals(control1))
        {
            this.AddQuadTo(control2, end);
            return;
        }
        if (end.Equals(control2))
        {
            this.AddQuadTo(control1, end);
            return;
        }
        EnsureCapacity(1, 3);
        verbs[verbCount++] = 4;
        points[this.pointCount++] = new FixedPoint(control1);
        points[this.pointCount++] = new FixedPoint(control2);
        points[this.pointCount++] = new FixedPoint(end);
    }
    public void AddClose()
    {
        EnsureCapacity(1, 0);
        verbs[verbCount++] = 6;
    }
    private void Reset()
    {
        verbs = null;
        points = null;
        verbCount = (this.pointCount = 0);
    }
    public void Replay(IPathVisitor visitor)
    {
        if (visitor != null)
        {
            visitor.Begin();
            int pointIndex = 0;
            for (int i = 0; i < verbCount; i++)
            {
                // Verb 0 is skipped; verb 5, or any unknown code, stops the walk without calling
                // End.
                switch (verbs[i])
                {
                case 0:
                    break;
                case 1:
                    visitor.MoveTo(points[pointIndex++]);
                    break;
                case 2:
                    visitor.LineTo(points[pointIndex++]);
                    break;
                case 3:
                    // C# evaluates arguments left to right, so the post-increments hand over the
                    // points in the order they were stored.
                    visitor.QuadTo(points[pointIndex++], points[pointIndex++]);
                    break;
                case 4:
                    visitor.CubicTo(points[pointIndex++], points[pointIndex++], points[pointIndex++]);
                    break;
                case 6:
                    visitor.ClosePath();
                    break;
                case 5:
                    return;
                default:
                    return;
                }
            }
            visitor.End();
        }
    }
    protected internal void EnsureCapacity(int verbsNeeded, int pointsNeeded)
    {
        if (verbs == null)
        {
            verbs = new sbyte[16];
        }
        if (points == null)
        {
            points = new FixedPoint[16];
        }
        // Each growth adds the larger of the needed count and 16, which always fits. With 16 slots
        // all used, needing 3 grows the array to 32, and needing 20 grows it to 36.
        if (verbCount + verbsNeeded > verbs.Length)
        {
            sbyte[] grownVerbs = new sbyte[verbs.Length + ((verbsNeeded > 16) ? verbsNeeded : 16)];
            if (verbCount > 0)
            {
                Array.Copy(verbs, 0, grownVerbs, 0, verbCount);
            }
            verbs = grownVerbs;
        }
        if (this.pointCount + pointsNeeded > points.Length)
        {
            FixedPoint[] grownPoints = new FixedPoint[points.Length + ((pointsNeeded > 16) ? pointsNeeded : 16)];
            if (this.pointCount > 0)
            {
                Array.Copy(points, 0, grownPoints, 0, this.pointCount);
            }
            points = grownPoints;
        }
    }
    /// <summary>
    /// Replay passes this path's verbs to the renderer, which writes the stroke outline into
    /// result.
    /// </summary>
    public GeometryPath Stroke(PenSettings pen)
    {
        GeometryPath result = new GeometryPath();
        PathSmoother renderer = new PathRenderer(this, result, pen);
        this.Replay(renderer);
        return result;
    }
}
