/// <summary>
/// Holds one shared static string that starts empty and can be reassigned, since it is not
/// readonly.
/// </summary>
internal static class StringConstants
{
	public static string EmptyText = string.Empty;
}
