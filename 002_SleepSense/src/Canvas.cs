/// <summary>
/// The drawing target a PathBuilder is tied to. PathBuilder only stores it.
/// </summary>
public sealed class Canvas
{
}
