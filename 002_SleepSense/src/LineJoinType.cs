/// <summary>
/// Pen corner joins.
/// </summary>
public enum LineJoinType
{
    Miter,
    Bevel,
    Round
}
