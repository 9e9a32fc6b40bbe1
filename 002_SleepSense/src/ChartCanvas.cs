using System.Drawing;

/// <summary>
/// Off-screen canvas the sleep chart's curve is drawn on: ChartPen strokes rendered by a
/// BufferedPainter, then copied onto a Graphics.
/// </summary>
public sealed class ChartCanvas
{
    private BufferedPainter painter;

    public ChartCanvas(int width, int height)
    {
        this.painter = new BufferedPainter(width, height);
    }

    public void Clear(Color color)
    {
        this.painter.PaintSolid(color.ToArgb());
    }

    /// <summary>
    /// An open polyline through the points.
    /// </summary>
    public void DrawLines(ChartPen pen, Point[] points)
    {
        this.painter.SetLineStyle(ChartPen.ToSettings(pen));
        this.painter.PaintLines(GeometryConverter.ToFixedPoints(points));
    }

    public void DrawLine(ChartPen pen, int x1, int y1, int x2, int y2)
    {
        this.painter.SetLineStyle(ChartPen.ToSettings(pen));
        this.painter.PaintLine(x1 << 16, y1 << 16, x2 << 16, y2 << 16);
    }

    /// <summary>
    /// The outline of the ellipse inside the box at (x, y) of the given size.
    /// </summary>
    public void DrawEllipse(ChartPen pen, float x, float y, float width, float height)
    {
        this.painter.SetLineStyle(ChartPen.ToSettings(pen));
        this.painter.PaintEllipse(FixedNumber.FromFloat(x), FixedNumber.FromFloat(y), FixedNumber.FromFloat(x + width), FixedNumber.FromFloat(y + height));
    }

    public void DrawTo(Graphics graphics, int x, int y)
    {
        Bitmap bitmap = this.painter.GetTarget().GetBitmap();
        graphics.DrawImage(bitmap, x, y, bitmap.Width, bitmap.Height);
    }
}
