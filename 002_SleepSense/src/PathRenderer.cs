/// <summary>
/// Builds the filled outline of a path's stroke as GeometryPath.Replay feeds it verbs. Each
/// straight segment is written to the output as a closed quadrilateral that extends half the pen
/// width to each side. Joins between consecutive legs become small extra polygons, and open
/// subpaths get cap polygons at both ends. LineTo calls that arrive between BeginCurve and EndCurve
/// don't draw; instead they build left and right edge paths, which EndCurve joins into one polygon.
/// previousPoint, currentPoint, pathStart and pathStartNext carry state between calls. MoveTo and
/// End first draw the caps of the subpath before them.
/// </summary>
internal sealed class PathRenderer : PathSmoother
{
    private GeometryPath sourcePath;
    private int halfWidth;
    private int startCap;
    private int endCap;
    private int joinType;
    /// <summary>
    /// MoveTo sets this flag; it is cleared once the first segment or curve stores pathStart and
    /// pathStartNext, which the start cap and the closing join read.
    /// </summary>
    private bool firstSegment = false;
    private FixedPoint previousPoint;
    /// <summary>
    /// The end cross-section of the latest piece inside a curve. Each piece's section is added to
    /// the edges only when the next piece arrives, so for the last piece EndCurve uses its own end
    /// section instead.
    /// </summary>
    private LineSegment pendingSection;
    private GeometryPath leftEdge;
    private GeometryPath rightEdge;
    private FixedPoint curveStart;
    private bool inCurve = false;
    private GeometryPath output;
    private PenSettings settings;
    private FixedPoint pathStart;
    private FixedPoint pathStartNext;
    /// <summary>
    /// Starts true, so an End or MoveTo that comes before any MoveTo draws no caps.
    /// </summary>
    private bool closed = true;
    public PathRenderer(GeometryPath source, GeometryPath target, PenSettings pen)
    {
        sourcePath = source;
        output = target;
        settings = pen;
        halfWidth = pen.Width / 2;
        this.startCap = pen.StartCap;
        this.endCap = pen.EndCap;
        this.joinType = pen.Join;
    }
    /// <summary>
    /// The start cap points from pathStartNext out through pathStart, and the end cap from
    /// previousPoint through currentPoint, so each cap sits beyond its end of the subpath.
    /// </summary>
    private void DrawCaps()
    {
        if (closed)
        {
            return;
        }

        if (pathStart != null && pathStartNext != null)
        {
            DrawCap(pathStartNext, pathStart, this.startCap);
        }
        if (previousPoint != null)
        {
            DrawCap(previousPoint, currentPoint, this.endCap);
        }
    }
    public override void End()
    {
        this.DrawCaps();
    }
    public override void MoveTo(FixedPoint point)
    {
        this.DrawCaps();
        this.firstSegment = true;
        this.closed = false;
        this.pathStart = this.pathStartNext = null;
        previousPoint = currentPoint = new FixedPoint(point);
        base.MoveTo(point);
    }
    private void DrawCap(FixedPoint from, FixedPoint to, int cap)
    {
        // Code 1 and a zero-length direction draw nothing. Code 4 uses the single point
        // arcUnitPoints[3], code 2 uses all of arcUnitPoints, and any other code uses
        // diagonalPoints.
        if (cap == 1 || from.Equals(to))
        {
            return;
        }
        int dx = to.X - from.X;
        int dy = to.Y - from.Y;
        int length = FixedPoint.Hypot(dx, dy);
        FixedPoint[] outline;
        if (cap == 4)
        {
            outline = new FixedPoint[1]
            {
                GeometryPath.arcUnitPoints[3]
            };
        }
        else
        {
            outline = ((cap == 2) ? GeometryPath.arcUnitPoints : GeometryPath.diagonalPoints);
        }
        // dx and dy become the unit direction times halfWidth. The matrix then scales the unit
        // outline to the pen and places it at 'to'. In those local units, the polygon runs from
        // (0, 1) through the outline to (0, -1).
        dx = FixedMath.Multiply(halfWidth, FixedMath.Divide(dx, length));
        dy = FixedMath.Multiply(halfWidth, FixedMath.Divide(dy, length));
        AffineMatrix matrix = new AffineMatrix(dx, dx, dy, -dy, to.X, to.Y);
        output.AddMoveTo(new FixedPoint(0, GeometryPath.OneUnit).Transform(matrix));
        for (int index = 0; index < outline.Length; index++)
        {
            output.AddLineTo(new FixedPoint(outline[index]).Transform(matrix));
        }
        output.AddLineTo(new FixedPoint(0, -GeometryPath.OneUnit).Transform(matrix));
        output.AddClose();
    }
    /// <summary>
    /// The end section is the start section moved by the segment's vector. For from (0, 0) to (10,
    /// 0) with a start section from (0, -h) to (0, h), the end section runs from (10, -h) to (10,
    /// h).
    /// </summary>
    private void ComputeSection(FixedPoint from, FixedPoint to, LineSegment startSection, LineSegment endSection)
    {
        LineSegment segment = new LineSegment(from, to);
        startSection.Set(segment.CrossSection(halfWidth));
        int dx = to.X - from.X;
        int dy = to.Y - from.Y;
        endSection.Set(startSection.Start.X + dx, startSection.Start.Y + dy, startSection.End.X + dx, startSection.End.Y + dy);
    }
    private void DrawJoin(FixedPoint previous, FixedPoint corner, FixedPoint next)
    {
        // A null point or a zero-length leg leaves nothing to join.
        if (previous == null || corner == null || next == null || next.Equals(corner) || previous.Equals(corner))
        {
            return;
        }
        FixedPoint incomingEnd = null;
        FixedPoint outgoingStart = null;
        LineSegment outStart, outEnd;
        this.ComputeSection(corner, next, outStart = new LineSegment(), outEnd = new LineSegment());
        LineSegment inStart, inEnd;
        this.ComputeSection(previous, corner, inStart = new LineSegment(), inEnd = new LineSegment());
        bool firstHit;
        bool secondHit;
        bool hasJoin = false;
        FixedPoint firstCross = new FixedPoint();
        FixedPoint secondCross = new FixedPoint();
        // firstCross comes from the two legs' Start-side edges and secondCross from their End-side
        // edges. A join is drawn only when exactly one of the two pairs is reported as crossing.
        firstHit = LineSegment.Intersect(new LineSegment(outStart.Start, outEnd.Start), new LineSegment(inStart.Start, inEnd.Start), firstCross);
        secondHit = LineSegment.Intersect(new LineSegment(outStart.End, outEnd.End), new LineSegment(inStart.End, inEnd.End), secondCross);
        // FixedPoint.Invalid's X value is checked as a marker that rules out the crossing found.
        if (firstHit && !secondHit && firstCross.X != FixedPoint.Invalid.X)
        {
            incomingEnd = inEnd.End;
            outgoingStart = outStart.End;
            hasJoin = true;
        }
        else if (!firstHit)
        {
            if (secondHit && secondCross.X != FixedPoint.Invalid.X)
            {
                incomingEnd = inEnd.Start;
                outgoingStart = outStart.Start;
                hasJoin = true;
            }
        }
        if (hasJoin)
        {
            // The polygon runs from the crossing found to one leg's corner on the opposite side.
            // For a miter it then passes through the other crossing point, and it ends at the
            // other leg's corner. A round join also gets a round cap at the corner, facing away
            // from the crossing.
            output.AddMoveTo(firstHit ? firstCross : secondCross);
            output.AddLineTo(firstHit ? outgoingStart : incomingEnd);
            if (joinType == 1)
            {
                output.AddLineTo(firstHit ? secondCross : firstCross);
            }
            output.AddLineTo(firstHit ? incomingEnd : outgoingStart);
            output.AddClose();
            if (joinType == 2)
            {
                this.DrawCap(secondHit ? secondCross : firstCross, corner, 2);
            }
        }
    }
    private void BeginCurve(FixedPoint next)
    {
        // The join treats the first control point as the curve's starting direction.
        this.DrawJoin(previousPoint, currentPoint, next);
        this.inCurve = true;
        this.leftEdge = new GeometryPath();
        this.rightEdge = new GeometryPath();
        this.curveStart = new FixedPoint(currentPoint);
    }
    private void EndCurve(FixedPoint first, FixedPoint control, FixedPoint end)
    {
        inCurve = false;
        if (this.firstSegment)
        {
            this.pathStart = new FixedPoint(this.curveStart);
            this.pathStartNext = new FixedPoint(first);
            this.firstSegment = false;
        }
        LineSegment startSection = new LineSegment();
        LineSegment endSection = new LineSegment();
        // The outline runs along the start section's Start side, then the left edge, across the
        // end section, back along the right edge in reverse, and finally the start section's End
        // side. This closes one polygon around the flattened curve.
        this.ComputeSection(this.curveStart, first, startSection, new LineSegment());
        output.AddMoveTo(startSection.Start);
        output.AppendPath(leftEdge);
        this.ComputeSection(control, end, new LineSegment(), endSection);
        output.AddLineTo(endSection.Start);
        output.AddLineTo(endSection.End);
        output.EnsureCapacity(leftEdge.verbCount, leftEdge.pointCount);
        // The right edge holds only LineTo verbs with one point each, so stepping backwards
        // through its verbs also steps backwards through its points.
        int pointIndex = rightEdge.pointCount - 1;
        for (int verbIndex = rightEdge.verbCount - 1; verbIndex >= 0; verbIndex--)
        {
            output.AddLineTo(rightEdge.points[pointIndex--]);
        }
        output.AddLineTo(startSection.End);
        output.AddClose();
        leftEdge = null;
        rightEdge = null;
        pendingSection = null;
        // The last control point becomes previousPoint, so the next join follows the curve's
        // ending direction.
        previousPoint = new FixedPoint(control);
        this.inCurve = false;
    }
    public override void QuadTo(FixedPoint control, FixedPoint end)
    {
        this.BeginCurve(control);
        base.QuadTo(control, end);
        EndCurve(control, control, end);
    }
    public override void CubicTo(FixedPoint control1, FixedPoint control2, FixedPoint end)
    {
        this.BeginCurve(control1);
        base.CubicTo(control1, control2, end);
        this.EndCurve(control1, control2, end);
    }
    public override void ClosePath()
    {
        closed = true;
        if (pathStart != null && pathStartNext != null && previousPoint != null && currentPoint != null)
        {
            // If the last point already sits on pathStart, previousPoint supplies the incoming
            // direction for the join.
            this.DrawJoin(pathStart.Equals(currentPoint) ? previousPoint : currentPoint, pathStart, pathStartNext);
        }
        LineTo(startPoint);
        started = false;
    }
    public override void LineTo(FixedPoint point)
    {
        // Zero-length segments are dropped before any state changes.
        if (point.Equals(currentPoint))
        {
            return;
        }
        LineSegment startSection, endSection;
        this.ComputeSection(currentPoint, point, startSection = new LineSegment(), endSection = new LineSegment());
        // Inside a curve nothing is drawn yet; the pieces only build the edges that EndCurve
        // outlines.
        if (inCurve)
        {
            if (pendingSection != null)
            {
                leftEdge.AddLineTo(pendingSection.Start);
                rightEdge.AddLineTo(pendingSection.End);
            }
            pendingSection = new LineSegment(endSection);
        }
        else
        {
            if (firstSegment)
            {
                pathStart = new FixedPoint(currentPoint);
                pathStartNext = new FixedPoint(point);
                firstSegment = false;
            }
            // The join to the previous leg is written before this segment's own quadrilateral.
            this.DrawJoin(previousPoint, currentPoint, point);
            output.AddMoveTo(startSection.Start);
            output.AddLineTo(endSection.Start);
            output.AddLineTo(endSection.End);
            output.AddLineTo(startSection.End);
            output.AddLineTo(startSection.Start);
            output.AddClose();
            previousPoint = new FixedPoint(currentPoint);
        }
        base.LineTo(point);
    }
}
