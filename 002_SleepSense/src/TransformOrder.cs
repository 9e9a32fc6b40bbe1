/// <summary>
/// Whether a new transform step runs before (Prepend) or after (Append) the steps already held.
/// </summary>
public enum TransformOrder
{
    Prepend,
    Append
}
