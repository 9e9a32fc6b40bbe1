using System;
using System.Collections.Generic;

/// <summary>
/// The rasteriser under BufferedPainter: scan-converts a GeometryPath into an ISurface and blends
/// the source's colours in, anti-aliased with samples × samples points per pixel. Pixel (x, y) is
/// centred on the fixed-point coordinate (x &lt;&lt; 16, y &lt;&lt; 16), as the raster sources
/// read it. A point is painted when it lies inside any figure of the path by the non-zero rule:
/// the stroker emits every segment, join and cap as a figure of its own, turning either way, so
/// the figures are united rather than their windings added. Open figures are closed.
/// </summary>
public sealed class SpanRenderer
{
    private ISurface surface;

    public SpanRenderer(ISurface surface)
    {
        this.surface = surface;
    }

    public ISurface GetSurface()
    {
        return this.surface;
    }

    public void Fill(int color)
    {
        this.surface.Fill(color);
    }

    public void FillPath(GeometryPath path, AffineMatrix matrix, RasterSource source, int samples)
    {
        if (samples < 1)
        {
            samples = 1;
        }
        if (matrix != null)
        {
            path = new GeometryPath(path, matrix);
        }
        // Curves are flattened into line edges by PathSmoother.
        EdgeCollector collector = new EdgeCollector();
        path.Replay(collector);
        collector.CloseFigure();
        List<Figure> figures = collector.Figures;
        if (figures.Count == 0)
        {
            return;
        }
        int minX = int.MaxValue;
        int minY = int.MaxValue;
        int maxX = int.MinValue;
        int maxY = int.MinValue;
        foreach (Figure figure in figures)
        {
            minX = Math.Min(minX, figure.Left);
            maxX = Math.Max(maxX, figure.Right);
            minY = Math.Min(minY, figure.Top);
            maxY = Math.Max(maxY, figure.Bottom);
        }
        int firstColumn = Math.Max(0, (minX >> 16) - 1);
        int lastColumn = Math.Min(this.surface.Width - 1, (maxX >> 16) + 1);
        int firstRow = Math.Max(0, (minY >> 16) - 1);
        int lastRow = Math.Min(this.surface.Height - 1, (maxY >> 16) + 1);
        if (firstColumn > lastColumn || firstRow > lastRow)
        {
            return;
        }
        int columns = lastColumn - firstColumn + 1;
        int[] coverage = new int[columns];
        int[] colors = new int[columns];
        int full = samples * samples;
        List<double> crossings = new List<double>();
        List<int> directions = new List<int>();
        List<double[]> spans = new List<double[]>();
        for (int row = firstRow; row <= lastRow; row++)
        {
            Array.Clear(coverage, 0, columns);
            for (int subRow = 0; subRow < samples; subRow++)
            {
                double sampleY = row * 65536.0 - 32768.0 + (2 * subRow + 1) * 32768.0 / samples;
                spans.Clear();
                foreach (Figure figure in figures)
                {
                    if (sampleY < figure.Top || sampleY >= figure.Bottom)
                    {
                        continue;
                    }
                    figure.Spans(sampleY, crossings, directions, spans);
                }
                this.Cover(spans, samples, firstColumn, lastColumn, coverage);
            }
            this.Blend(row, firstColumn, coverage, colors, full, source);
        }
    }

    /// <summary>
    /// Counts, per pixel, the sample points of one sample row that the spans cover; sample k of the
    /// row sits at (2k + 1) / (2·samples) − 0.5 pixels.
    /// </summary>
    private void Cover(List<double[]> spans, int samples, int firstColumn, int lastColumn, int[] coverage)
    {
        if (spans.Count == 0)
        {
            return;
        }
        spans.Sort((x, y) => x[0].CompareTo(y[0]));
        int firstSample = firstColumn * samples;
        int endSample = (lastColumn + 1) * samples;
        double start = spans[0][0];
        double end = spans[0][1];
        for (int index = 1; index <= spans.Count; index++)
        {
            if (index < spans.Count && spans[index][0] <= end)
            {
                end = Math.Max(end, spans[index][1]);
                continue;
            }
            int from = (int)Math.Ceiling((start / 65536.0 + 0.5) * samples - 0.5);
            int to = (int)Math.Ceiling((end / 65536.0 + 0.5) * samples - 0.5);
            from = Math.Max(from, firstSample);
            to = Math.Min(to, endSample);
            for (int sample = from; sample < to; sample++)
            {
                coverage[sample / samples - firstColumn]++;
            }
            if (index < spans.Count)
            {
                start = spans[index][0];
                end = spans[index][1];
            }
        }
    }

    /// <summary>
    /// Blends each covered run of the row, the source's alpha scaled by the covered share.
    /// </summary>
    private void Blend(int row, int firstColumn, int[] coverage, int[] colors, int full, RasterSource source)
    {
        int column = 0;
        while (column < coverage.Length)
        {
            if (coverage[column] == 0)
            {
                column++;
                continue;
            }
            int runStart = column;
            while (column < coverage.Length && coverage[column] != 0)
            {
                column++;
            }
            int count = column - runStart;
            source.FillScanline(firstColumn + runStart, row, colors, count);
            for (int index = 0; index < count; index++)
            {
                int color = colors[index];
                int alpha = ((color >> 24 & 255) * coverage[runStart + index] + full / 2) / full;
                if (alpha == 0)
                {
                    continue;
                }
                int x = firstColumn + runStart + index;
                this.surface[x, row] = SpanRenderer.Over(this.surface[x, row], color, alpha);
            }
        }
    }

    /// <summary>
    /// Source-over: color's RGB at the given alpha over the destination pixel.
    /// </summary>
    private static int Over(int destination, int color, int alpha)
    {
        if (alpha >= 255)
        {
            return color | -16777216;
        }
        int destinationAlpha = destination >> 24 & 255;
        int remaining = destinationAlpha * (255 - alpha) / 255;
        int outAlpha = alpha + remaining;
        if (outAlpha == 0)
        {
            return 0;
        }
        int result = outAlpha << 24;
        for (int shift = 0; shift <= 16; shift += 8)
        {
            int channel = ((color >> shift & 255) * alpha + (destination >> shift & 255) * remaining) / outAlpha;
            result |= channel << shift;
        }
        return result;
    }

    /// <summary>
    /// One closed figure's edges (x0, y0, x1, y1 each, fixed point) and its bounds.
    /// </summary>
    private sealed class Figure
    {
        internal int[] Edges;
        internal int Left = int.MaxValue;
        internal int Top = int.MaxValue;
        internal int Right = int.MinValue;
        internal int Bottom = int.MinValue;

        internal Figure(List<int> edges)
        {
            this.Edges = edges.ToArray();
            for (int index = 0; index < this.Edges.Length; index += 2)
            {
                this.Left = Math.Min(this.Left, this.Edges[index]);
                this.Right = Math.Max(this.Right, this.Edges[index]);
                this.Top = Math.Min(this.Top, this.Edges[index + 1]);
                this.Bottom = Math.Max(this.Bottom, this.Edges[index + 1]);
            }
        }

        /// <summary>
        /// Adds the stretches of the row y where this figure's winding number is not zero.
        /// </summary>
        internal void Spans(double y, List<double> crossings, List<int> directions, List<double[]> spans)
        {
            crossings.Clear();
            directions.Clear();
            for (int index = 0; index < this.Edges.Length; index += 4)
            {
                int x0 = this.Edges[index];
                int y0 = this.Edges[index + 1];
                int x1 = this.Edges[index + 2];
                int y1 = this.Edges[index + 3];
                int direction;
                if (y0 < y1 && y0 <= y && y < y1)
                {
                    direction = 1;
                }
                else if (y1 < y0 && y1 <= y && y < y0)
                {
                    direction = -1;
                }
                else
                {
                    continue;
                }
                crossings.Add(x0 + (y - y0) * (x1 - (double)x0) / (y1 - (double)y0));
                directions.Add(direction);
            }
            double[] xs = crossings.ToArray();
            int[] ds = directions.ToArray();
            Array.Sort(xs, ds);
            int winding = 0;
            double start = 0;
            for (int index = 0; index < xs.Length; index++)
            {
                int before = winding;
                winding += ds[index];
                if (before == 0 && winding != 0)
                {
                    start = xs[index];
                }
                else if (before != 0 && winding == 0 && xs[index] > start)
                {
                    spans.Add(new double[] { start, xs[index] });
                }
            }
        }
    }

    /// <summary>
    /// Collects the replayed path as figures of line edges; PathSmoother flattens the curves into
    /// LineTo calls.
    /// </summary>
    private sealed class EdgeCollector : PathSmoother
    {
        internal List<Figure> Figures = new List<Figure>();
        private List<int> edges;

        public override void MoveTo(FixedPoint point)
        {
            this.CloseFigure();
            this.edges = new List<int>();
            base.MoveTo(point);
        }

        public override void LineTo(FixedPoint point)
        {
            if (this.edges == null)
            {
                this.edges = new List<int>();
            }
            this.AddEdge(this.currentPoint, point);
            base.LineTo(point);
        }

        public override void End()
        {
            this.CloseFigure();
        }

        internal void CloseFigure()
        {
            if (this.edges == null)
            {
                return;
            }
            this.AddEdge(this.currentPoint, this.startPoint);
            if (this.edges.Count > 0)
            {
                this.Figures.Add(new Figure(this.edges));
            }
            this.edges = null;
        }

        private void AddEdge(FixedPoint from, FixedPoint to)
        {
            // Horizontal edges never cross a sample row.
            if (from.Y == to.Y)
            {
                return;
            }
            this.edges.Add(from.X);
            this.edges.Add(from.Y);
            this.edges.Add(to.X);
            this.edges.Add(to.Y);
        }
    }
}
