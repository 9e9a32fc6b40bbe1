using System;

/// <summary>
/// Base of the HTC sensor classes: the value they report and the dispose pattern they override
/// (TyghOb is the Dispose(bool) of this family).
/// </summary>
internal abstract class SensorBase : DeviceInfo
{
    public abstract double wayghOa();
    public void Dispose()
    {
        this.TyghOb(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void TyghOb(bool disposing)
    {
    }
    ~SensorBase()
    {
        this.TyghOb(false);
    }
}
