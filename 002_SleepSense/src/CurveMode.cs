/// <summary>
/// How the chart's curve runs through its points: one interpolating polynomial or a natural
/// cubic spline.
/// </summary>
public enum CurveMode
{
    Polynomial,
    Spline
}
