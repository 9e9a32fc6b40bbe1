/*
 * Wraps a native sensor handle and turns one field of its data into a reading. GetValue asks the
 * native library for fresh data on every call and scales the Y field by a fixed factor. Dispose
 * closes the handle once and zeroes it, so later calls skip the close.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Класс для работы с датчиком, выводящий значение скорости
/// </summary>
internal sealed class SpeedSensor : SensorBase
{
    private IntPtr handle;
    [DllImport("HTCSensorSDK", EntryPoint = "HTCSensorGetDataOutput")]
    private static extern IntPtr HTCSensorGetDataOutput(IntPtr handle, out SensorData data);

    private SpeedSensor(IntPtr handle)
    {
        this.handle = handle;
    }

    /// <summary>
    /// Открытие датчика
    /// </summary>
    /// <returns>Экземпляр датчика</returns>
    public static SpeedSensor Open()
    {
        // The private constructor only stores the handle, so instances come from Open.
        return new SpeedSensor(HtcNative.HTCSensorOpen(SensorType.Light));
    }
    public SensorData ReadData()
    {
        SensorData result;
        HTCSensorGetDataOutput(this.handle, out result);
        return result;
    }
    public override double GetValue()
    {
        return this.ReadData().Y * 3.6298076923076925;
    }
    /// <summary>
    /// Освобождение ресурса управления датчиком
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Base cleanup runs first; zeroing the handle afterwards keeps a repeated Dispose from
        // closing it twice.
        if (this.handle != IntPtr.Zero)
        {
            HtcNative.HTCSensorClose(this.handle);
            this.handle = IntPtr.Zero;
        }
    }
}
