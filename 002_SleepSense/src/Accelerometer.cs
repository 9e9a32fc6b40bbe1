using System;

/// <summary>
/// An accelerometer the program can read: AccelerometerSensor (Axcon) and Accelerometer2 (Samsung
/// Mobile SDK), handed out by SensorRegistry.
/// </summary>
public interface Accelerometer : IDisposable
{
    /// <summary>
    /// The current reading in m/s².
    /// </summary>
    Acceleration GetAcceleration();
}
