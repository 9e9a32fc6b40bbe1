/// <summary>
/// Draws shapes onto a surface by building a GeometryPath for each shape and handing it to a
/// SpanRenderer. Outline calls stroke the path with the current PenSettings and fill that stroke
/// with the pen's Fill. Filled calls pass the path itself with the current RasterSource and sample
/// count. Every paint call first marks the target surface dirty. Line style, source and transform
/// are plain fields read at paint time, so each must be set before the calls that use it; PaintPath
/// reads lineStyle.Fill directly.
/// </summary>
public sealed class BufferedPainter
{
	private PenSettings lineStyle;
	private RasterSource source;
	internal SpanRenderer renderer;
	/// <summary>
	/// Used only by the filled-shape calls; outline calls always pass 2 to the renderer, whatever
	/// this holds.
	/// </summary>
	private int sampleCount = 1;
	/// <summary>
	/// Stays null until SetTransform is called, and is handed to the renderer unchanged on every
	/// paint call.
	/// </summary>
	private AffineMatrix transform;
	/// <summary>
	/// Creates an AlphaImage of the given size and uses it as the render target.
	/// </summary>
	public BufferedPainter(int width, int height) : this(new AlphaImage(width, height))
	{
	}
	public BufferedPainter(ISurface surface)
	{
		this.renderer = new SpanRenderer(surface);
	}
	public ISurface GetTarget()
	{
		return this.renderer.GetSurface();
	}
	public RasterSource GetSource()
	{
		return this.source;
	}
	public void SetSource(RasterSource value)
	{
		this.source = value;
	}
	public PenSettings GetLineStyle()
	{
		return this.lineStyle;
	}
	public void SetLineStyle(PenSettings value)
	{
		this.lineStyle = value;
	}
	public int GetSampleCount()
	{
		return this.sampleCount;
	}
	public void SetSampleCount(int value)
	{
		this.sampleCount = value;
	}
	public AffineMatrix GetTransform()
	{
		return this.transform;
	}
	public void SetTransform(AffineMatrix value)
	{
		// The matrix is copied so later changes to the caller's matrix do not affect
		// painting.
		this.transform = ((value == null) ? null : new AffineMatrix(value));
	}
	/// <summary>
	/// Writes the color straight to the surface, without setting IsDirty; PaintSolid fills through
	/// the renderer and marks the surface dirty.
	/// </summary>
	public void Fill(int color)
	{
		this.GetTarget().Fill(color);
	}
	public void PaintLine(int x1, int y1, int x2, int y2)
	{
		this.PaintPath(GeometryPath.CreateSegment(x1, y1, x2, y2));
	}
	public void PaintLines(FixedPoint[] points)
	{
		this.PaintPath(GeometryPath.CreatePolyline(points));
	}
	public void PaintPolygon(FixedPoint[] points)
	{
		this.PaintPath(GeometryPath.CreateClosedPolyline(points));
	}
	public void PaintCurve(FixedPoint[] points, int offset, int count, int tension)
	{
		this.PaintPath(GeometryPath.CreateSmoothCurve(points, offset, count, tension, false));
	}
	public void PaintClosedCurve(FixedPoint[] points, int offset, int count, int tension)
	{
		this.PaintPath(GeometryPath.CreateSmoothCurve(points, offset, count, tension, true));
	}
	public void PaintRoundedRect(int left, int top, int right, int bottom, int radiusX, int radiusY)
	{
		this.PaintPath(GeometryPath.CreateRoundedRect(left, top, right, bottom, radiusX, radiusY));
	}
	public void PaintRectangle(int left, int top, int right, int bottom)
	{
		this.PaintPath(GeometryPath.CreateRectangle(left, top, right, bottom));
	}
	public void PaintEllipse(int left, int top, int right, int bottom)
	{
		this.PaintPath(GeometryPath.CreateEllipse(left, top, right, bottom));
	}
	public void PaintArc(int left, int top, int right, int bottom, int startAngle, int sweepAngle)
	{
		this.PaintPath(GeometryPath.CreateArc(left, top, right, bottom, startAngle, sweepAngle, false));
	}
	public void PaintPie(int left, int top, int right, int bottom, int startAngle, int sweepAngle)
	{
		this.PaintPath(GeometryPath.CreateArc(left, top, right, bottom, startAngle, sweepAngle, true));
	}
	public void PaintPath(GeometryPath path)
	{
		this.GetTarget().IsDirty = true;
		// The path is first turned into its stroke outline, then filled with the pen's own Fill at
		// a sample count of 2, so neither the current source nor sampleCount affects outlines.
		this.renderer.FillPath(path.Stroke(this.lineStyle), this.transform, this.lineStyle.Fill, 2);
	}
	public void PaintClosedCurveFilled(FixedPoint[] points, int offset, int count, int tension)
	{
		this.PaintPathFilled(GeometryPath.CreateSmoothCurve(points, offset, count, tension, true));
	}
	public void PaintPolygonFilled(FixedPoint[] points)
	{
		this.PaintPathFilled(GeometryPath.CreateClosedPolyline(points));
	}
	public void PaintRoundedRectFilled(int left, int top, int right, int bottom, int radiusX, int radiusY)
	{
		this.PaintPathFilled(GeometryPath.CreateRoundedRect(left, top, right, bottom, radiusX, radiusY));
	}
	public void PaintRectangleFilled(int left, int top, int right, int bottom)
	{
		GeometryPath path = GeometryPath.CreateRectangle(left, top, right, bottom);
		// The rectangle path gets an explicit close before filling; the outline PaintRectangle
		// does not add it.
		path.AddClose();
		this.PaintPathFilled(path);
	}
	public void PaintEllipseFilled(int left, int top, int right, int bottom)
	{
		GeometryPath path = GeometryPath.CreateEllipse(left, top, right, bottom);
		// Closed the same way as the filled rectangle before being filled.
		path.AddClose();
		this.PaintPathFilled(path);
	}
	public void PaintPieFilled(int left, int top, int right, int bottom, int startAngle, int sweepAngle)
	{
		// Builds the same pie geometry as PaintPie, so outline and fill line up.
		this.PaintPathFilled(GeometryPath.CreateArc(left, top, right, bottom, startAngle, sweepAngle, true));
	}
	public void PaintPathFilled(GeometryPath path)
	{
		this.GetTarget().IsDirty = true;
		// Fills with the current source and sampleCount rather than the pen.
		this.renderer.FillPath(path, this.transform, this.source, this.sampleCount);
	}
	public void PaintSolid(int color)
	{
		this.GetTarget().IsDirty = true;
		this.renderer.Fill(color);
	}
}
