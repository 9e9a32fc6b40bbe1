// WheelControlI is the secondary interface of the wheel that allows it to
// notify its user about events that occur within the wheel.
interface WheelControlI
{
	void OnIndexChanged(int index);

	/// <summary>
	/// Receives an integer value rather than a typed change description.
	/// </summary>
	void OnDecorationChanged(int value);

	void OnIndexChanged(IndexChange change);
}
