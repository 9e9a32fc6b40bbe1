/// <summary>
/// A change of a drum's selected index, as WheelControlI.OnIndexChanged receives it.
/// </summary>
internal class IndexChange
{
}
