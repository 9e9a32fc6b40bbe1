/*
 * Keeps a PenSettings record behind a getter and setter API and turns each public value into the
 * record's form: a float width into FixedNumber, a brush into its raster source, and cap and join
 * enums into the integer codes PathRenderer reads. The chosen enums are also kept in fields,
 * because the record holds only the codes while the getters return the enum as it was given.
 * FromSettings wraps an existing record, and ToSettings hands it back in the form
 * GeometryPath.Stroke takes.
 */
using System.Drawing;

public sealed class ChartPen
{
    private PenSettings settings;
    private LineCapType startCap;
    private LineCapType endCap;
    private LineJoinType joinType;
    /// <summary>
    /// Both the brush pen and the colour pen get a default width of 1.
    /// </summary>
    public ChartPen(BrushBase brush) : this(brush, 1f)
    {
    }
    public ChartPen(Color color) : this(color, 1f)
    {
    }
    public ChartPen(BrushBase brush, float width)
    {
        settings = new PenSettings(brush.AsRasterSource(), FixedNumber.FromFloat(width), 1, 1);
    }
    public ChartPen(Color color, float width)
    {
        settings = new PenSettings(color.ToArgb(), FixedNumber.FromFloat(width), 1, 1);
    }
    private ChartPen(PenSettings settings)
    {
        this.settings = settings;
    }
    public static ChartPen FromSettings(PenSettings settings)
    {
        return new ChartPen(settings);
    }
    public static PenSettings ToSettings(ChartPen pen)
    {
        return pen.settings;
    }
    public BrushBase GetBrush()
    {
        return null;
    }
    public void SetBrush(BrushBase brush)
    {
        settings.Fill = brush.AsRasterSource();
    }
    public Color GetColor()
    {
        // Only a solid fill has a single colour; any other fill reports ARGB 0, which is
        // transparent black.
        if (settings.Fill is SolidColorBrush)
        {
            return Color.FromArgb(((SolidColorBrush) settings.Fill).Argb);
        }
        return Color.FromArgb(0);
    }
    public void SetColor(Color color)
    {
        // A fill that isn't solid is left as it is, so in that case the colour is not applied.
        if (settings.Fill is SolidColorBrush)
        {
            ((SolidColorBrush) settings.Fill).Argb = color.ToArgb();
        }
    }
    public LineCapType GetStartCap()
    {
        return startCap;
    }
    public void SetStartCap(LineCapType cap)
    {
        // The record gets Flat 1, Round 2, Square 3 and Triangle 4. These are the codes
        // PathRenderer.DrawCap uses to choose no cap, the round outline, the square corners or the
        // triangle tip. Any other value updates the enum but leaves the code unchanged.
        startCap = cap;
        switch (cap)
        {
        case LineCapType.Flat:
            settings.StartCap = 1;
            return;
        case LineCapType.Square:
            settings.StartCap = 3;
            return;
        case LineCapType.Round:
            settings.StartCap = 2;
            return;
        case LineCapType.Triangle:
            settings.StartCap = 4;
            return;
        default:
            return;
        }
    }
    public LineCapType GetEndCap()
    {
        return this.endCap;
    }
    public void SetEndCap(LineCapType cap)
    {
        // Uses the same code mapping as SetStartCap, for the end of an open subpath.
        this.endCap = cap;
        switch (cap)
        {
        case LineCapType.Flat:
            settings.EndCap = 1;
            return;
        case LineCapType.Square:
            settings.EndCap = 3;
            return;
        case LineCapType.Round:
            settings.EndCap = 2;
            return;
        case LineCapType.Triangle:
            settings.EndCap = 4;
            return;
        default:
            return;
        }
    }
    public LineJoinType GetJoinType()
    {
        return this.joinType;
    }
    public void SetJoinType(LineJoinType join)
    {
        // The codes are Miter 1, Round 2 and Bevel 3. PathRenderer.DrawJoin adds an extra corner
        // point for 1 and a round cap at the corner for 2. An unlisted value changes only the
        // enum.
        this.joinType = join;
        switch (join)
        {
        case LineJoinType.Miter:
            settings.Join = 1;
            return;
        case LineJoinType.Bevel:
            settings.Join = 3;
            return;
        case LineJoinType.Round:
            settings.Join = 2;
            return;
        default:
            return;
        }
    }
    public PenType GetPenType()
    {
        // Any fill that isn't solid is reported as LinearGradient.
        if (settings.Fill is SolidColorBrush)
        {
            return PenType.SolidColor;
        }
        return PenType.LinearGradient;
    }
    public AffineMatrix GetTransform()
    {
        // The transform is stored on the fill, so both transform accessors act on whatever brush
        // is current.
        return settings.Fill.GetTransform();
    }
    public void SetTransform(AffineMatrix matrix)
    {
        settings.Fill.SetTransform(matrix);
    }
    public float GetWidth()
    {
        return FixedNumber.ToFloat(settings.Width);
    }
    public void SetWidth(float width)
    {
        settings.Width = FixedNumber.FromFloat(width);
    }
    public void SetCaps(LineCapType start, LineCapType end)
    {
        this.SetStartCap(start);
        this.SetEndCap(end);
    }
}
