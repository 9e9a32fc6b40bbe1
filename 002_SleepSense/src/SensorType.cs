/// <summary>
/// The HTC sensor SDK's sensor kinds, as HTCSensorOpen takes them.
/// </summary>
public enum SensorType
{
    Tilt = 1,
    Light = 2
}
