using System;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Runs the phone's vibrator, which Windows Mobile drives as one of its notification LEDs: the
/// one the settings name (VibrateLedID), or the last LED when the setting is automatic (-1).
/// </summary>
public static class Vibrator
{
    [StructLayout(LayoutKind.Sequential)]
    private struct LedCount
    {
        public uint Count;
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct LedSettings
    {
        public uint LedNum;
        public uint OffOnBlink;
        public int TotalCycleTime;
        public int OnTime;
        public int OffTime;
        public int MetaCycleOn;
        public int MetaCycleOff;
    }
    private const int NLED_COUNT_INFO_ID = 0;
    private const int NLED_SETTINGS_INFO_ID = 2;
    [DllImport("coredll.dll")]
    private static extern bool NLedGetDeviceInfo(int infoId, ref Vibrator.LedCount info);
    [DllImport("coredll.dll")]
    private static extern bool NLedSetDevice(int infoId, ref Vibrator.LedSettings info);

    /// <summary>
    /// Vibrates once for half a second; false when the phone refused.
    /// </summary>
    public static bool TryToVibrate()
    {
        int led = AppState.GetSettings().VibrateLedID;
        if (led < 0)
        {
            Vibrator.LedCount count = default(Vibrator.LedCount);
            if (!Vibrator.NLedGetDeviceInfo(NLED_COUNT_INFO_ID, ref count) || count.Count == 0)
            {
                return false;
            }
            led = (int)count.Count - 1;
        }
        Vibrator.LedSettings settings = default(Vibrator.LedSettings);
        settings.LedNum = (uint)led;
        settings.OffOnBlink = 1;
        if (!Vibrator.NLedSetDevice(NLED_SETTINGS_INFO_ID, ref settings))
        {
            return false;
        }
        Thread.Sleep(500);
        settings.OffOnBlink = 0;
        return Vibrator.NLedSetDevice(NLED_SETTINGS_INFO_ID, ref settings);
    }
}
