/// <summary>
/// Called with the sensor whose reading or status changed.
/// </summary>
public delegate void SensorChangedHandler(Accelerometer sensor);
