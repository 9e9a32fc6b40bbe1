using System;

/// <summary>
/// Base of the HTC sensor classes: the value they report and the dispose pattern they override.
/// </summary>
internal abstract class SensorBase : DeviceInfo
{
    public abstract double GetValue();
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
    }
    ~SensorBase()
    {
        this.Dispose(false);
    }
}
