/*
 * Reads a native acceleration service through P/Invoke. Open registers the calling process's
 * module with an interval of 100 and keeps the handle the service returns. GetAcceleration reads
 * raw X, Y and Z counts through that handle into a shared buffer and scales them. Dispose
 * deregisters the handle. Reads depend on a handle registered by Open and not yet released by
 * Dispose, and Status always reports Ready.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

public sealed class AccelerometerSensor : Accelerometer, IDisposable
{
    /// <summary>
    /// TSGetAcceleration is passed this struct by ref and fills it in place, so the field order and
    /// types set the layout that the native side writes into.
    /// </summary>
    public struct AccelerationReading
    {
        public short X;
        public short Y;
        public short Z;
        public ReadingHeader Header;
    }
    /// <summary>
    /// Holds two ints that no shown code reads.
    /// </summary>
    public struct ReadingHeader
    {
        private int reserved0;
        private int reserved1;
    }
    private SensorChangedHandler accelerationChanged;
    /// <summary>
    /// Static, so every instance shares this buffer. Concurrent reads overwrite each other.
    /// </summary>
    private static AccelerometerSensor.AccelerationReading lastReading;
    [DllImport("CoreDll.dll", SetLastError = true)]
    public static extern IntPtr GetModuleHandle(IntPtr moduleName);
    [DllImport("CoreDll.dll", SetLastError = true)]
    public static extern int GetModuleFileName(IntPtr module, StringBuilder fileName, int size);
    [DllImport("Axcon.dll", SetLastError = true)]
    public static extern int TSRegisterAcceleration(IntPtr module, uint interval, out uint handle);
    [DllImport("Axcon.dll", SetLastError = true)]
    public static extern int TSDeregisterAcceleration(uint handle);
    [DllImport("Axcon.dll", SetLastError = true)]
    public static extern int TSGetAcceleration(uint handle, ref AccelerometerSensor.AccelerationReading reading);
    /// <summary>
    /// The constructor is private so that every instance comes from Open and has gone through
    /// registration.
    /// </summary>
    private AccelerometerSensor()
    {
    }
    private uint registrationHandle = 0u;
    /// <summary>
    /// Synchronized locks on the instance, so an add and a remove running at the same time can't
    /// lose a handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddAccelerationChanged(SensorChangedHandler handler)
    {
        accelerationChanged += handler;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveAccelerationChanged(SensorChangedHandler handler)
    {
        accelerationChanged -= handler;
    }
    public static AccelerometerSensor Open()
    {
        // With a null module name, GetModuleHandle returns the handle of the process's own
        // executable, which registration then takes.
        IntPtr moduleHandle = AccelerometerSensor.GetModuleHandle(IntPtr.Zero);
        AccelerometerSensor sensor = new AccelerometerSensor();
        // A failed registration throws, as a failed read of Accelerometer2 does, so SensorRegistry
        // hands out no instance that reads through an invalid handle.
        int result = AccelerometerSensor.TSRegisterAcceleration(moduleHandle, 100u, out sensor.registrationHandle);
        if (result != 0)
        {
            throw new InvalidOperationException(string.Format(StringTable.Get(746934901), result.ToString()));
        }
        return sensor;
    }
    public Acceleration GetAcceleration()
    {
        AccelerometerSensor.TSGetAcceleration(registrationHandle, ref lastReading);
        // Each raw count is scaled by 0.0098, so X = 1000 gives 9.8 and Z = -500 gives -4.9.
        double scale = 0.0098;
        return new Acceleration(lastReading.X * scale, lastReading.Y * scale, lastReading.Z * scale);
    }
    public void Dispose()
    {
        AccelerometerSensor.TSDeregisterAcceleration(registrationHandle);
    }
    public SensorStatus Status()
    {
        return SensorStatus.Ready;
    }
    public string Name()
    {
        return StringTable.Get(746927511);
    }
}
