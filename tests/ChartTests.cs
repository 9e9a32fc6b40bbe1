using System;
using System.Drawing;
using SleepSense;
using Xunit;

/// <summary>
/// The fixed-point drawing engine as SleepChartPainter uses it (ChartCanvas over BufferedPainter
/// and SpanRenderer), and a night's chart written by SaveSleepChart.
/// </summary>
public class ChartTests
{
    private const int Black = -16777216;

    /// <summary>
    /// Draws on a 30×20 black ChartCanvas and copies it onto a bitmap, as the chart does.
    /// </summary>
    private static Bitmap Render(Action<ChartCanvas> draw)
    {
        ChartCanvas canvas = new ChartCanvas(30, 20);
        canvas.Clear(Color.Black);
        draw(canvas);
        Bitmap bitmap = new Bitmap(30, 20);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            canvas.DrawTo(graphics, 0, 0);
        }
        return bitmap;
    }

    /// <summary>
    /// A white polyline 6 px wide; pixel centres sit on whole coordinates.
    /// </summary>
    private static Bitmap Stroke(LineCapType cap, LineJoinType join, params Point[] points)
    {
        ChartPen pen = new ChartPen(Color.White, 6f);
        pen.SetStartCap(cap);
        pen.SetEndCap(cap);
        pen.SetJoinType(join);
        return Render(canvas => canvas.DrawLines(pen, points));
    }

    [Fact]
    public void FilledRectangleCoversExactlyItsPixels()
    {
        BufferedPainter painter = new BufferedPainter(16, 12);
        painter.PaintSolid(Black);
        painter.SetSource(new SolidColorBrush(-1));
        painter.PaintRectangleFilled(2 << 16, 3 << 16, 12 << 16, 9 << 16);
        for (int y = 0; y < 12; y++)
        {
            for (int x = 0; x < 16; x++)
            {
                bool inside = x >= 2 && x < 12 && y >= 3 && y < 9;
                Assert.Equal(inside ? -1 : Black, painter.GetTarget()[x, y]);
            }
        }
    }

    [Theory]
    [InlineData(LineCapType.Flat, 0, 0)]
    [InlineData(LineCapType.Round, 255, -1)]
    [InlineData(LineCapType.Square, 255, 255)]
    [InlineData(LineCapType.Triangle, 255, 0)]
    public void CapsReachPastBothEnds(LineCapType cap, int onAxis, int atCorner)
    {
        Bitmap bitmap = Stroke(cap, LineJoinType.Miter, new Point(5, 5), new Point(20, 5));
        // Two pixels beyond each end: on the line's axis and level with its edge (-1: partly).
        foreach (int x in new[] { 3, 22 })
        {
            Assert.Equal(onAxis, bitmap.GetPixel(x, 5).R);
            int corner = bitmap.GetPixel(x, 3).R;
            if (atCorner < 0)
            {
                Assert.InRange(corner, 1, 254);
            }
            else
            {
                Assert.Equal(atCorner, corner);
            }
        }
    }

    [Theory]
    [InlineData(LineJoinType.Miter, 255)]
    [InlineData(LineJoinType.Round, -1)]
    [InlineData(LineJoinType.Bevel, 0)]
    public void JoinsFillTheOuterCorner(LineJoinType join, int outerCorner)
    {
        Bitmap bitmap = Stroke(LineCapType.Flat, join, new Point(5, 5), new Point(20, 5), new Point(20, 17));
        int corner = bitmap.GetPixel(22, 3).R;
        if (outerCorner < 0)
        {
            Assert.InRange(corner, 1, 254);
        }
        else
        {
            Assert.Equal(outerCorner, corner);
        }
        // Where the join overlaps both segments the stroke stays solid.
        Assert.Equal(255, bitmap.GetPixel(21, 4).R);
        Assert.Equal(255, bitmap.GetPixel(20, 5).R);
    }

    [Fact]
    public void EdgesAreAntiAliased()
    {
        Bitmap line = Stroke(LineCapType.Flat, LineJoinType.Miter, new Point(5, 5), new Point(20, 5));
        // The stroke spans y 2..8: rows 2 and 8 are half covered.
        Assert.Equal(0, line.GetPixel(10, 1).R);
        Assert.Equal(128, line.GetPixel(10, 2).R);
        Assert.Equal(255, line.GetPixel(10, 5).R);
        Assert.Equal(128, line.GetPixel(10, 8).R);
        Bitmap ellipse = Render(canvas => canvas.DrawEllipse(new ChartPen(Color.White), 5f, 2f, 16f, 16f));
        Assert.Equal(0, ellipse.GetPixel(13, 10).R);
        Assert.InRange(ellipse.GetPixel(5, 10).R, 128, 255);
        int partly = 0;
        for (int y = 0; y < 20; y++)
        {
            for (int x = 0; x < 30; x++)
            {
                int value = ellipse.GetPixel(x, y).R;
                if (value > 0 && value < 255)
                {
                    partly++;
                }
            }
        }
        Assert.True(partly > 8);
    }

    [Fact]
    public void ArcCosGivesTheAngle()
    {
        // 16.16 in and out: arccos of 0, 0.5 and -1 is pi/2, pi/3 and pi.
        Assert.InRange(FixedMath.ArcCos(0), 102900, 102990);
        Assert.InRange(FixedMath.ArcCos(32768), 68580, 68680);
        Assert.InRange(FixedMath.ArcCos(-65536), 205840, 205930);
    }

    private static string Outline(GeometryPath path)
    {
        string text = string.Empty;
        for (int index = 0; index < path.verbCount; index++)
        {
            text += path.verbs[index] + ",";
        }
        text += ":";
        for (int index = 0; index < path.pointCount; index++)
        {
            text += " " + path.points[index].X + " " + path.points[index].Y;
        }
        return text;
    }

    [Fact]
    public void PiesAndClosedCurvesAreTheFiguresAsked()
    {
        // A pie from float coordinates is the same sector as from int ones, begun at the centre.
        PathBuilder floatPie = new PathBuilder();
        floatPie.AddPie(new RectangleF(0, 0, 20, 20), 0, 90);
        PathBuilder intPie = new PathBuilder();
        intPie.AddPie(0, 0, 20, 20, 0, 90);
        Assert.Equal(Outline(intPie.path), Outline(floatPie.path));
        Assert.Equal(new FixedPoint(10 << 16, 10 << 16), floatPie.path.points[0]);
        // A closed curve through four points: four cubics back to the first point.
        PathBuilder curve = new PathBuilder();
        curve.AddClosedCurve(new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) });
        Assert.StartsWith("1,4,4,4,4,6,: 0 0", Outline(curve.path));
        Assert.EndsWith(" 0 0", Outline(curve.path));
        // Closed over points 1 to 3 of five, it ends on point 1.
        FixedPoint[] points = new FixedPoint[5];
        for (int index = 0; index < 5; index++)
        {
            points[index] = new FixedPoint(index << 20, (index % 2) << 20);
        }
        GeometryPath part = GeometryPath.CreateSmoothCurve(points, 1, 2, 65536, true);
        Assert.Equal(points[1], part.points[part.pointCount - 1]);
    }

    [Fact]
    public void SolidPenIsSolidColour()
    {
        Assert.Equal(PenType.SolidColor, new ChartPen(Color.White).GetPenType());
        Assert.Equal(PenType.LinearGradient, new ChartPen(new GradientBrush(new Rectangle(0, 0, 10, 10), Color.White, Color.Black)).GetPenType());
    }

    [Fact]
    public void SimplifyingAClosedSquareKeepsItsCorners()
    {
        var square = new System.Collections.Generic.List<PathSimplifier.PathPoint>();
        foreach (Point corner in new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10), new Point(0, 0) })
        {
            square.Add(new PathSimplifier.PathPoint(corner.X, corner.Y, square.Count));
        }
        Assert.Equal(square, PathSimplifier.Simplify(square, 1));
    }

    /// <summary>
    /// 22:30 to 02:30, one entry a minute: awake, deep sleep, dreaming, deep sleep, dreaming,
    /// awake; woken at 02:05, the alarm at 02:15.
    /// </summary>
    private static SensorItems Night()
    {
        DateTime start = new DateTime(2024, 3, 1, 22, 30, 0);
        SensorItems night = new SensorItems(start.AddHours(4));
        night.StartTime = start;
        night.EndTime = start.AddMinutes(239);
        for (int minute = 0; minute < 240; minute++)
        {
            SensorItems.SensorItem item = new SensorItems.SensorItem();
            item.Period = start.AddMinutes(minute);
            item.Phase = minute < 20 || minute >= 220 ? 5000 : (minute < 80 || (minute >= 120 && minute < 180)) ? 400 : 2500;
            night.Entries.Add(item);
        }
        night.Entries[215].Event = StringExtensions.AppendListItem(null, AppState.SleepEvent.WakeUp.ToString());
        night.Entries[225].Event = StringExtensions.AppendListItem(null, AppState.SleepEvent.Alarm.ToString());
        return night;
    }

    private static bool Is(Color pixel, Color color)
    {
        return Math.Abs(pixel.R - color.R) < 30 && Math.Abs(pixel.G - color.G) < 30 && Math.Abs(pixel.B - color.B) < 30;
    }

    private static double Distance(Color a, Color b)
    {
        return Math.Sqrt((a.R - b.R) * (a.R - b.R) + (a.G - b.G) * (a.G - b.G) + (a.B - b.B) * (a.B - b.B));
    }

    /// <summary>
    /// The first and the mean row of a plot column's pixels at least half covered by the colour
    /// over the light grey canvas, or -1s.
    /// </summary>
    private static double[] CurveRows(Bitmap chart, Color color, int x, int top, int height)
    {
        double limit = Distance(Color.LightGray, color) * 0.55;
        double sum = 0;
        int count = 0;
        int first = -1;
        for (int y = top; y < top + height; y++)
        {
            if (Distance(chart.GetPixel(x, y), color) < limit)
            {
                first = first < 0 ? y : first;
                sum += y;
                count++;
            }
        }
        return new double[] { first, count == 0 ? -1 : sum / count };
    }

    [Theory]
    [InlineData((int)AppState.ChartKind.Sensor, (int)AppState.ChartDetail.Normal)]
    [InlineData((int)AppState.ChartKind.Sensor, (int)AppState.ChartDetail.Detailed)]
    [InlineData((int)AppState.ChartKind.Sleep, (int)AppState.ChartDetail.Normal)]
    [InlineData((int)AppState.ChartKind.Sleep, (int)AppState.ChartDetail.Detailed)]
    public void SaveSleepChartDrawsTheNight(int kind, int detail)
    {
        FormDriver.Answer(System.Windows.Forms.DialogResult.OK, () => AppState.Startup());
        SensorItems night = Night();
        SleepChartPainter.SaveSleepChart(night, kind, detail, false);
        using (Bitmap chart = new Bitmap(night.FileNamePNG))
        {
            // The 380 px background: the chart box is (20, 44) 340×270 with a 245 px plot; the
            // curve's canvas starts right of the legend.
            Assert.Equal(380, chart.Width);
            int top = 44;
            int plotHeight = 245;
            int canvasLeft = 21;
            while (!Is(chart.GetPixel(canvasLeft, top + 1), Color.LightGray))
            {
                canvasLeft++;
            }
            int legendWidth = canvasLeft - 21;
            int plotWidth = 340 - legendWidth;
            Assert.InRange(legendWidth, 10, 200);
            Func<int, int> canvasX = index => canvasLeft + (int)((float)index / 240 * (plotWidth - 1));
            Func<int, int> lineX = index => (int)((float)index / 240 * plotWidth) + legendWidth + 20;
            // The polyline (the Sensor chart's entries, the detailed Sleep chart's simplified
            // points) on the rows the phases give: deep sleep low, awake near the top, dreaming
            // halfway.
            if (kind == 0 || detail == 1)
            {
                Assert.InRange(CurveRows(chart, Color.White, canvasX(50), top, plotHeight)[1], top + 225, top + 227);
            }
            if (kind == 0)
            {
                Assert.InRange(CurveRows(chart, Color.White, canvasX(10), top, plotHeight)[1], top + 9, top + 11);
                Assert.InRange(CurveRows(chart, Color.White, canvasX(100), top, plotHeight)[1], top + 122, top + 124);
            }
            // The spline (the Sleep chart, and the thin overlay of detailed charts) starts and
            // ends on ChartSleepPeakMin (row 40) and dips into the first deep sleep.
            if (kind == 1 || detail == 1)
            {
                Color spline = detail == 1 ? Color.Green : Color.White;
                Assert.InRange(CurveRows(chart, spline, canvasLeft, top, plotHeight)[0], top + 38, top + 42);
                Assert.InRange(CurveRows(chart, spline, canvasLeft + plotWidth - 2, top, plotHeight)[0], top + 38, top + 42);
                Assert.InRange(CurveRows(chart, spline, canvasX(50), top, plotHeight)[1], top + 163, top + plotHeight);
            }
            else
            {
                Assert.Equal(-1, CurveRows(chart, Color.Green, canvasX(50), top, plotHeight)[0]);
            }
            // Hour lines at 23:00, 00:00, 01:00 and 02:00 run the plot's height.
            foreach (int index in new[] { 30, 90, 150, 210 })
            {
                Assert.True(Is(chart.GetPixel(lineX(index), top + 4), Color.White));
                Assert.True(Is(chart.GetPixel(lineX(index), top + plotHeight - 4), Color.White));
            }
            // The wake-up (green, dashed) and alarm (red, solid) markers reach down to the time bar.
            int green = 0;
            int red = 0;
            for (int y = top + plotHeight - 20; y < top + plotHeight - 3; y++)
            {
                green += Is(chart.GetPixel(lineX(215), y), Color.Green) ? 1 : 0;
                red += Is(chart.GetPixel(lineX(225), y), Color.Red) ? 1 : 0;
            }
            Assert.InRange(green, 3, 14);
            Assert.Equal(17, red);
        }
    }
}
