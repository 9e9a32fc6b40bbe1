/// <summary>
/// How a gradient brush repeats outside its bounds. GradientBrush only stores it.
/// </summary>
public enum WrapKind
{
}
