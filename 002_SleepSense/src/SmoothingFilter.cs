using System.Collections.Generic;

/// <summary>
/// Moving average over the last n values.
/// </summary>
public sealed class SmoothingFilter
{
	private readonly Queue<float> values = new Queue<float>();
	private readonly int size;
	private float sum;

	public SmoothingFilter(int size)
	{
		this.size = size;
	}

	public void AddValue(float value)
	{
		if (this.values.Count == this.size)
		{
			this.sum -= this.values.Dequeue();
		}
		this.values.Enqueue(value);
		this.sum += value;
	}

	/// <summary>
	/// The mean of the values held; 0 before the first value.
	/// </summary>
	public float Avg()
	{
		return this.values.Count == 0 ? 0f : this.sum / this.values.Count;
	}
}
