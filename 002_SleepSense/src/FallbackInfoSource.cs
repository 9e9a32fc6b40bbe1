using System;

/// <summary>
/// The DeviceInfo used when no HTC sensor opens: it has no sensor behind it and reports 0.
/// </summary>
internal sealed class FallbackInfoSource : DeviceInfo
{
    private FallbackInfoSource()
    {
    }
    public static DeviceInfo Open()
    {
        return new FallbackInfoSource();
    }
    public double GetValue()
    {
        return 0.0;
    }
    public void Dispose()
    {
    }
}
