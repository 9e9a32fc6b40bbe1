/// <summary>
/// Wraps a span renderer over a surface; outline shapes are stroked with the line style, filled
/// shapes use the raster source.
/// </summary>
public sealed class BufferedPainter
{
	private PenSettings lineStyle;
	private RasterSource source;
	internal SpanRenderer canvas;
	private int sampleCount = 1;
	private AffineMatrix clipRegion;
	public BufferedPainter(int width, int height) : this(new AlphaImage(width, height))
	{
	}
	public BufferedPainter(ISurface surface)
	{
		this.canvas = new SpanRenderer(surface);
	}
	public ISurface GetTarget()
	{
		return this.canvas.a();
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
	public AffineMatrix GetClipRegion()
	{
		return this.clipRegion;
	}
	public void SetClipRegion(AffineMatrix value)
	{
		// The clip matrix is copied so later changes to the caller's matrix do not affect
		// painting.
		this.clipRegion = ((value == null) ? null : new AffineMatrix(value));
	}
	public void SetFillValue(int value)
	{
		this.GetTarget().Fill(value);
	}
	public void PaintRectangle(int x, int y, int width, int height)
	{
		this.PaintPath(GeometryPath.CreateSegment(x, y, width, height));
	}
	public void PaintPolygon(FixedPoint[] points)
	{
		this.PaintPath(GeometryPath.CreatePolyline(points));
	}
	public void PaintPolyline(FixedPoint[] points)
	{
		this.PaintPath(GeometryPath.CreateClosedPolyline(points));
	}
	public void PaintSpan(FixedPoint[] points, int offset, int count, int tension)
	{
		this.PaintPath(GeometryPath.CreateSmoothCurve(points, offset, count, tension, false));
	}
	public void PaintSpanInverted(FixedPoint[] points, int offset, int count, int tension)
	{
		this.PaintPath(GeometryPath.CreateSmoothCurve(points, offset, count, tension, true));
	}
	public void PaintBezier(int x, int y, int width, int height, int radiusX, int radiusY)
	{
		this.PaintPath(GeometryPath.CreateRoundedRect(x, y, width, height, radiusX, radiusY));
	}
	public void PaintEllipse(int x, int y, int width, int height)
	{
		this.PaintPath(GeometryPath.CreateRectangle(x, y, width, height));
	}
	public void PaintArc(int x, int y, int width, int height)
	{
		this.PaintPath(GeometryPath.CreateClosedSegment(x, y, width, height));
	}
	public void PaintCurve(int x, int y, int width, int height, int startAngle, int sweepAngle)
	{
		this.PaintPath(GeometryPath.CreateArc(x, y, width, height, startAngle, sweepAngle, false));
	}
	public void PaintCurveClosed(int x, int y, int width, int height, int startAngle, int sweepAngle)
	{
		this.PaintPath(GeometryPath.CreateArc(x, y, width, height, startAngle, sweepAngle, true));
	}
	/// <summary>
	/// Needs a line style set first; the stroke reads it directly.
	/// </summary>
	public void PaintPath(GeometryPath path)
	{
		this.GetTarget().IsDirty = true;
		// Stroked paths always use 2 samples and the pen's colour, ignoring the sample count and
		// source set here.
		this.canvas.a(path.Stroke(this.lineStyle), this.clipRegion, this.lineStyle.c, 2);
	}
	public void PaintSpanFilled(FixedPoint[] points, int offset, int count, int tension)
	{
		this.PaintPathFilled(GeometryPath.CreateSmoothCurve(points, offset, count, tension, true));
	}
	public void PaintPointsFilled(FixedPoint[] points)
	{
		this.PaintPathFilled(GeometryPath.CreateClosedPolyline(points));
	}
	public void PaintPolyBezier(int x, int y, int width, int height, int radiusX, int radiusY)
	{
		this.PaintPathFilled(GeometryPath.CreateRoundedRect(x, y, width, height, radiusX, radiusY));
	}
	public void PaintRectangleFilled(int x, int y, int width, int height)
	{
		// The path is closed before filling so the last edge joins the first.
		GeometryPath path = GeometryPath.CreateRectangle(x, y, width, height);
		path.AddClose();
		this.PaintPathFilled(path);
	}
	public void PaintEllipseFilled(int x, int y, int width, int height)
	{
		GeometryPath path = GeometryPath.CreateClosedSegment(x, y, width, height);
		path.AddClose();
		this.PaintPathFilled(path);
	}
	public void PaintCurveFilled(int x, int y, int width, int height, int startAngle, int sweepAngle)
	{
		this.PaintPathFilled(GeometryPath.CreateArc(x, y, width, height, startAngle, sweepAngle, true));
	}
	public void PaintPathFilled(GeometryPath path)
	{
		this.GetTarget().IsDirty = true;
		// Filling needs a source set; it uses the configured sample count.
		this.canvas.a(path, this.clipRegion, this.source, this.sampleCount);
	}
	public void PaintSolid(int color)
	{
		this.GetTarget().IsDirty = true;
		this.canvas.a(color);
	}
}
