using System;

/// <summary>
/// A source of one device value (SpeedSensor's speed, or FallbackInfoSource when the HTC sensor is
/// missing); SystemInfoFactory hands one out.
/// </summary>
public interface DeviceInfo : IDisposable
{
    double GetValue();
}
