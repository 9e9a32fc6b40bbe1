using System.Runtime.InteropServices;

/// <summary>
/// One output of the HTC sensor SDK (HTCSensorGetDataOutput): three raw values.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SensorData
{
    public short X;
    public short Y;
    public short Z;
}
