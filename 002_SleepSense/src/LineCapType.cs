/// <summary>
/// Pen end caps.
/// </summary>
public enum LineCapType
{
    Flat,
    Square,
    Round,
    Triangle
}
