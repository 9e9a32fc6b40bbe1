/// <summary>
/// A change of a drum's selected index, as WheelControlI.OnIndexChanged receives it; nothing in
/// the tree creates one.
/// </summary>
internal class IndexChange
{
}
