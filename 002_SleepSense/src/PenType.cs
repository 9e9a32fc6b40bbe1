/// <summary>
/// Kind of fill a pen draws with.
/// </summary>
public enum PenType
{
    SolidColor,
    LinearGradient
}
