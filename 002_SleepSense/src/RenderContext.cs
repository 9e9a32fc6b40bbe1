/// <summary>
/// The drawing context a gradient brush is tied to. GradientBrush only stores it.
/// </summary>
public sealed class RenderContext
{
}
