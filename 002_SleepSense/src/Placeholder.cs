/// <summary>
/// Empty sealed class with a parameterless constructor that does nothing.
/// </summary>
public sealed class Placeholder
{
	public Placeholder()
	{
	}
}
