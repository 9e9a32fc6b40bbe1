/// <summary>
/// Modes of HTC's navigation wheel (HTCNavSetMode).
/// </summary>
public enum NavMode
{
    Rotation = 4
}
