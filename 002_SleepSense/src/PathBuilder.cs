/*
 * Collects drawing commands into the GeometryPath held in path, converting every input to
 * fixed-point values through FixedNumber.FromFloat or GeometryConverter. Most overloads only widen
 * or unpack their arguments (ints, floats, Point, Rectangle, FloatPoint) and forward to one float
 * or array version. That version either appends move, line and cubic commands directly or builds a
 * shape with a GeometryPath factory and appends it. Reset empties the path by zeroing its
 * counters, and Transform builds up a TransformState kept apart from the path.
 */
using System;

sealed public class PathBuilder {
    /// <summary>
    /// Read and written only through the two Target methods; none of the drawing methods use it.
    /// </summary>
    private Canvas canvas;
    /// <summary>
    /// Starts as null. The first Transform call stores the passed object here, and every later call
    /// multiplies into that same object.
    /// </summary>
    internal TransformState transform;
    internal GeometryPath path = new GeometryPath();
    public PathBuilder() {
    }
    public PathBuilder(Canvas canvas) {
        this.Target(canvas);
    }
    public Canvas Target() {
        return canvas;
    }
    public void Target(Canvas value) {
        canvas = value;
    }
    public void AddArc(System.Drawing.Rectangle rect, float startAngle, float sweepAngle) {
        this.AddArc((float)rect.Left, (float)rect.Top, (float)rect.Width, (float)rect.Height, startAngle, sweepAngle);
    }
    public void AddArc(System.Drawing.RectangleF rect, float startAngle, float sweepAngle) {
        this.AddArc(rect.Left, rect.Top, rect.Width, rect.Height, startAngle, sweepAngle);
    }
    public void AddArc(int x, int y, int width, int height, float startAngle, float sweepAngle) {
        this.AddArc((float)x, (float)y, (float)width, (float)height, startAngle, sweepAngle);
    }
    public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle) {
        // The sign of the requested sweep is recorded before the angles are converted, so the
        // original direction can be restored afterwards.
        bool positive = sweepAngle >= 0;
        float endAngle = startAngle + sweepAngle;
        // Both ends are passed through GeometryConverter.ToParametricAngle with the width and
        // height, and the sweep is then rebuilt from them.
        startAngle = (float)GeometryConverter.ToParametricAngle(startAngle, width, height);
        sweepAngle = (float)GeometryConverter.ToParametricAngle(endAngle, width, height) - startAngle;
        // Keeps the rebuilt sweep in the original direction. A positive sweep that comes back
        // negative gets 360 added, and a negative sweep that comes back zero or positive has 360
        // taken off. For example, converted angles of 350 and 10 give -340, which becomes 20.
        if (positive && sweepAngle < 0) {
            sweepAngle += 360;
        } else if (!positive && sweepAngle >= 0) {
            sweepAngle -= 360;
        }
        // The last argument is false here, while AddPie passes true for the same arc.
        path.AppendPath(GeometryPath.CreateArc(FixedNumber.FromFloat(x), FixedNumber.FromFloat(y), FixedNumber.FromFloat(x + width), FixedNumber.FromFloat(y + height), FixedMath.ToRadians(FixedNumber.FromFloat(startAngle)), FixedMath.ToRadians(FixedNumber.FromFloat(sweepAngle)), false));
    }
    public void AddBezier(System.Drawing.Point p1, System.Drawing.Point p2, System.Drawing.Point p3, System.Drawing.Point p4) {
        this.AddBezier(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y, p4.X, p4.Y);
    }
    public void AddBezier(FloatPoint p1, FloatPoint p2, FloatPoint p3, FloatPoint p4) {
        this.AddBezier(p1.GetX(), p1.GetY(), p2.GetX(), p2.GetY(), p3.GetX(), p3.GetY(), p4.GetX(), p4.GetY());
    }
    public void AddBezier(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4) {
        this.AddBezier((float)x1, (float)y1, (float)x2, (float)y2, (float)x3, (float)y3, (float)x4, (float)y4);
    }
    /// <summary>
    /// Starts a new figure at the first point with AddMoveTo, then adds one cubic segment that uses
    /// the middle two points as control points and the last as its end.
    /// </summary>
    public void AddBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) {
        path.AddMoveTo(new FixedPoint(FixedNumber.FromFloat(x1), FixedNumber.FromFloat(y1)));
        path.AddCubicTo(new FixedPoint(FixedNumber.FromFloat(x2), FixedNumber.FromFloat(y2)), new FixedPoint(FixedNumber.FromFloat(x3), FixedNumber.FromFloat(y3)), new FixedPoint(FixedNumber.FromFloat(x4), FixedNumber.FromFloat(y4)));
    }
    public void AddBeziers(System.Drawing.Point[] points) {
        int count = points.Length;
        // A run needs one start point plus three points per curve, so fewer than four points add
        // nothing.
        if (count < 4) {
            return;
        }
        path.AddMoveTo(GeometryConverter.ToFixedPoint(points[0]));
        // Each step uses the next three points, and each curve starts where the one before it
        // ended. With 7 points the loop runs at index 1 and 4, giving two curves. With 6 points
        // only index 1 passes the test, so the last two points are not used.
        for (int index = 1; index <= count - 3; index += 3) {
            path.AddCubicTo(GeometryConverter.ToFixedPoint(points[index]), GeometryConverter.ToFixedPoint(points[index + 1]), GeometryConverter.ToFixedPoint(points[index + 2]));
        }
    }
    public void AddBeziers(FloatPoint[] points) {
        int count = points.Length;
        if (count < 4) {
            return;
        }
        path.AddMoveTo(GeometryConverter.ToFixedPoint(points[0]));
        for (int index = 1; index <= count - 3; index += 3) {
            path.AddCubicTo(GeometryConverter.ToFixedPoint(points[index]), GeometryConverter.ToFixedPoint(points[index + 1]), GeometryConverter.ToFixedPoint(points[index + 2]));
        }
    }
    public void AddEllipse(System.Drawing.RectangleF rect) {
        this.AddEllipse(rect.X, rect.Y, rect.Width, rect.Height);
    }
    public void AddPie(System.Drawing.RectangleF rect, float startAngle, float sweepAngle) {
        this.AddPie(rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle);
    }
    /// <summary>
    /// CreateEllipse takes left, top, right and bottom edges, so right and bottom are computed as x
    /// + width and y + height.
    /// </summary>
    public void AddEllipse(float x, float y, float width, float height) {
        path.AppendPath(GeometryPath.CreateEllipse(FixedNumber.FromFloat(x), FixedNumber.FromFloat(y), FixedNumber.FromFloat(x + width), FixedNumber.FromFloat(y + height)));
    }
    public void AddEllipse(System.Drawing.Rectangle rect) {
        this.AddEllipse((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
    }
    public void AddEllipse(int x, int y, int width, int height) {
        this.AddEllipse((float)x, (float)y, (float)width, (float)height);
    }
    public void AddLine(System.Drawing.Point start, System.Drawing.Point end) {
        this.AddLine((float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
    }
    public void AddLine(FloatPoint start, FloatPoint end) {
        this.AddLine(start.GetX(), start.GetY(), end.GetX(), end.GetY());
    }
    public void AddLine(int x1, int y1, int x2, int y2) {
        this.AddLine((float)x1, (float)y1, (float)x2, (float)y2);
    }
    /// <summary>
    /// Each line begins with its own AddMoveTo, so successive AddLine calls make separate figures
    /// rather than one joined polyline.
    /// </summary>
    public void AddLine(float x1, float y1, float x2, float y2) {
        path.AddMoveTo(GeometryConverter.ToFixedPoint(x1, y1));
        path.AddLineTo(GeometryConverter.ToFixedPoint(x2, y2));
    }
    public void AddLines(System.Drawing.Point[] points) {
        // With fewer than two points nothing is added. With three points the result is one move
        // followed by two line segments.
        if (points.Length < 2) {
            return;
        }
        path.AddMoveTo(GeometryConverter.ToFixedPoint(points[0]));
        for (int index = 1; index < points.Length; index++) {
            path.AddLineTo(GeometryConverter.ToFixedPoint(points[index]));
        }
    }
    public void AddLines(FloatPoint[] points) {
        if (points.Length < 2) {
            return;
        }
        path.AddMoveTo(GeometryConverter.ToFixedPoint(points[0]));
        for (int index = 1; index < points.Length; index++) {
            path.AddLineTo(GeometryConverter.ToFixedPoint(points[index]));
        }
    }
    public void AddPie(System.Drawing.Rectangle rect, float startAngle, float sweepAngle) {
        this.AddPie((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height, startAngle, sweepAngle);
    }
    public void AddPie(int x, int y, int width, int height, float startAngle, float sweepAngle) {
        this.AddPie((float)x, (float)y, (float)width, (float)height, startAngle, sweepAngle);
    }
    /// <summary>
    /// Uses the same angle conversion and sweep correction as AddArc; only the last CreateArc
    /// argument differs.
    /// </summary>
    public void AddPie(float x, float y, float width, float height, float startAngle, float sweepAngle) {
        bool positive = sweepAngle >= 0;
        float endAngle = startAngle + sweepAngle;
        startAngle = (float)GeometryConverter.ToParametricAngle(startAngle, width, height);
        sweepAngle = (float)GeometryConverter.ToParametricAngle(endAngle, width, height) - startAngle;
        if (positive && sweepAngle < 0) {
            sweepAngle += 360;
        } else if (!positive && sweepAngle >= 0) {
            sweepAngle -= 360;
        }
        path.AppendPath(GeometryPath.CreateArc(FixedNumber.FromFloat(x), FixedNumber.FromFloat(y), FixedNumber.FromFloat(x + width), FixedNumber.FromFloat(y + height), FixedMath.ToRadians(FixedNumber.FromFloat(startAngle)), FixedMath.ToRadians(FixedNumber.FromFloat(sweepAngle)), true));
    }
    public void AddPolygon(System.Drawing.Point[] points) {
        // The point array is converted to fixed points and passed to CreateClosedPolyline, and the
        // result goes through the private AppendPath.
        this.AppendPath(GeometryPath.CreateClosedPolyline(GeometryConverter.ToFixedPoints(points)), false);
    }
    public void AddPolygon(FloatPoint[] points) {
        this.AppendPath(GeometryPath.CreateClosedPolyline(GeometryConverter.ToFixedPoints(points)), false);
    }
    public void AddRectangle(System.Drawing.Rectangle rect) {
        // The rectangle is converted to a FixedRect, and its edges are passed as left, top, right
        // and bottom.
        FixedRect fixedRect = GeometryConverter.ToFixedRect(rect);
        this.AppendPath(GeometryPath.CreateRectangle(fixedRect.GetLeft(), fixedRect.GetTop(), fixedRect.GetRight(), fixedRect.GetBottom()), false);
    }
    public void AddRectangle(System.Drawing.RectangleF rect) {
        FixedRect fixedRect = GeometryConverter.ToFixedRect(rect);
        this.AppendPath(GeometryPath.CreateRectangle(fixedRect.GetLeft(), fixedRect.GetTop(), fixedRect.GetRight(), fixedRect.GetBottom()), false);
    }
    /// <summary>
    /// Each rectangle is appended on its own through AddRectangle, in array order.
    /// </summary>
    public void AddRectangles(System.Drawing.Rectangle[] rects) {
        for (int index = 0; index < rects.Length; index++) {
            this.AddRectangle(rects[index]);
        }
    }
    public void AddRectangles(System.Drawing.RectangleF[] rects) {
        for (int index = 0; index < rects.Length; index++) {
            this.AddRectangle(rects[index]);
        }
    }
    /// <summary>
    /// A source with no verbs adds nothing. Otherwise the method appends a new GeometryPath
    /// constructed from source, not source itself.
    /// </summary>
    private void AppendPath(GeometryPath source, bool connect) {
        if (source.verbCount > 0) {
            GeometryPath copy = new GeometryPath(source);
            path.AppendPath(copy);
        }
    }
    public void AppendPath(PathBuilder source, bool connect) {
        // Appends the other builder's path field; that builder's transform is not used.
        this.AppendPath(source.path, connect);
    }
    public FloatPoint LastPoint() {
        // Returns the last stored point converted back to a FloatPoint, or FloatPoint.Zero when
        // the path holds no points.
        if (path.pointCount > 0) {
            return GeometryConverter.ToFloatPoint(path.points[path.pointCount - 1]);
        }
        return FloatPoint.Zero;
    }
    public void AddClosedCurve(System.Drawing.Point[] points) {
        // 65536 goes in the tension argument, the slot the tension overloads fill with
        // FixedNumber.FromFloat(tension). The range passed is 0 to points.Length - 1, and the last
        // argument is true here but false in AddCurve.
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, 65536, true), false);
    }
    public void AddClosedCurve(FloatPoint[] points) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, 65536, true), false);
    }
    public void AddClosedCurve(System.Drawing.Point[] points, float tension) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, FixedNumber.FromFloat(tension), true), false);
    }
    public void AddClosedCurve(FloatPoint[] points, float tension) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, FixedNumber.FromFloat(tension), true), false);
    }
    public void AddCurve(System.Drawing.Point[] points) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, 65536, false), false);
    }
    public void AddCurve(FloatPoint[] points) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, 65536, false), false);
    }
    public void AddCurve(System.Drawing.Point[] points, float tension) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, FixedNumber.FromFloat(tension), false), false);
    }
    public void AddCurve(FloatPoint[] points, float tension) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), 0, points.Length - 1, FixedNumber.FromFloat(tension), false), false);
    }
    /// <summary>
    /// offset and count are passed straight to CreateSmoothCurve, whereas the other curve overloads
    /// pass 0 and points.Length - 1.
    /// </summary>
    public void AddCurveSegment(System.Drawing.Point[] points, int offset, int count, float tension) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), offset, count, FixedNumber.FromFloat(tension), false), false);
    }
    public void AddCurveSegment(FloatPoint[] points, int offset, int count, float tension) {
        this.AppendPath(GeometryPath.CreateSmoothCurve(GeometryConverter.ToFixedPoints(points), offset, count, FixedNumber.FromFloat(tension), false), false);
    }
    /// <summary>
    /// Only the counters are zeroed, and the path object stays in place. With pointCount at 0,
    /// LastPoint returns FloatPoint.Zero.
    /// </summary>
    public void Reset() {
        path.verbCount = 0;
        path.pointCount = 0;
    }
    public void ThrowNotSupported() {
        throw new Exception(StringTable.Get(746916391));
    }
    /// <summary>
    /// With no transform yet, the passed matrix itself becomes the stored transform. From the
    /// second call on, each matrix is multiplied into that object, so the matrix passed on the
    /// first call keeps changing.
    /// </summary>
    public void Transform(TransformState matrix) {
        if (transform == null) {
            transform = matrix;
            return;
        }
        transform.Multiply(matrix);
    }
    public System.Drawing.RectangleF GetBounds() {
        return this.GetBounds(null, null);
    }
    public System.Drawing.RectangleF GetBounds(TransformState matrix) {
        return this.GetBounds(matrix, null);
    }
    public System.Drawing.RectangleF GetBounds(TransformState matrix, System.Drawing.Pen pen) {
        throw new Exception(StringTable.Get(746916391));
    }
}
