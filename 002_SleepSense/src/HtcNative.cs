using System;
using System.Runtime.InteropServices;

/// <summary>
/// HTC's sensor SDK and navigation-wheel calls.
/// </summary>
internal static class HtcNative
{
    [DllImport("HTCSensorSDK")]
    public static extern IntPtr HTCSensorOpen(SensorType type);
    [DllImport("HTCSensorSDK")]
    public static extern void HTCSensorClose(IntPtr handle);
    [DllImport("HTCAPI")]
    public static extern int HTCNavOpen(IntPtr hWnd, uint mode);
    [DllImport("HTCAPI")]
    public static extern int HTCNavSetMode(IntPtr hWnd, NavMode mode);
    [DllImport("HTCAPI")]
    public static extern int HTCNavClose(uint mode);
}
