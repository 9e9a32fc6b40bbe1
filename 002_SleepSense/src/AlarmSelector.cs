using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/// <summary>
/// The program's device, shell, power and registry helpers on the phone's system calls, and the
/// scheduled start of the program at the next alarm's wake-up.
/// </summary>
public static class AlarmSelector
{
    /// <summary>
    /// A device power state (CEDEVICE_POWER_STATE): D0 is full on, D4 off.
    /// </summary>
    public enum DevicePowerState
    {
        Unspecified = -1,
        D0 = 0,
        D1 = 1,
        D2 = 2,
        D3 = 3,
        D4 = 4
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct PowerStatus
    {
        public byte ACLineStatus;
        public byte BatteryFlag;
        public byte BatteryLifePercent;
        public byte Reserved1;
        public uint BatteryLifeTime;
        public uint BatteryFullLifeTime;
        public byte Reserved2;
        public byte BackupBatteryFlag;
        public byte BackupBatteryLifePercent;
        public byte Reserved3;
        public uint BackupBatteryLifeTime;
        public uint BackupBatteryFullLifeTime;
    }
    private const uint POWER_STATE_ON = 0x00010000;
    private const uint POWER_FORCE = 0x00001000;
    private const int SHFS_SHOWTASKBAR = 0x0001;
    private const int SHFS_HIDETASKBAR = 0x0002;
    private const int SHFS_SHOWSIPBUTTON = 0x0004;
    private const int SHFS_HIDESIPBUTTON = 0x0008;
    private const int SHFS_SHOWSTARTICON = 0x0010;
    private const int SHFS_HIDESTARTICON = 0x0020;
    private const int SW_HIDE = 0;
    private const int SW_SHOW = 5;

    [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr SetPowerRequirement(string device, AlarmSelector.DevicePowerState deviceState, uint deviceFlags, string systemState, ulong stateFlags);
    [DllImport("coredll.dll", SetLastError = true)]
    public static extern uint ReleasePowerRequirement(IntPtr handle);
    [DllImport("coredll.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int command);
    [DllImport("coredll.dll")]
    private static extern void SystemIdleTimerReset();
    [DllImport("aygshell.dll")]
    private static extern void SHIdleTimerReset();
    [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
    private static extern uint GetSystemPowerState(System.Text.StringBuilder name, uint length, out uint flags);
    [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
    private static extern uint SetSystemPowerState(string name, uint state, uint options);
    [DllImport("coredll.dll")]
    private static extern bool GetSystemPowerStatusEx(ref AlarmSelector.PowerStatus status, bool update);
    [DllImport("coredll.dll")]
    private static extern bool MessageBeep(uint type);
    [DllImport("coredll.dll")]
    private static extern IntPtr GetForegroundWindow();
    [DllImport("coredll.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string className, string windowName);
    [DllImport("coredll.dll")]
    private static extern bool EnableHardwareKeyboard(bool enable);
    [DllImport("aygshell.dll")]
    private static extern bool SHFullScreen(IntPtr hWnd, int state);

    /// <summary>
    /// Resets the system's idle timer, so the phone does not suspend.
    /// </summary>
    public static void ResetIdleTimer()
    {
        AlarmSelector.SystemIdleTimerReset();
    }
    /// <summary>
    /// Resets the shell's idle timer, so the screen does not go to the lock or home screen.
    /// </summary>
    public static void ResetShellIdleTimer()
    {
        AlarmSelector.SHIdleTimerReset();
    }
    /// <summary>
    /// A short beep.
    /// </summary>
    public static void Beep()
    {
        AlarmSelector.MessageBeep(0u);
    }
    /// <summary>
    /// The flags of the system power state the phone is in now (POWER_STATE_ON, …).
    /// </summary>
    public static uint GetPowerStateFlags()
    {
        uint flags;
        System.Text.StringBuilder name = new System.Text.StringBuilder(32);
        AlarmSelector.GetSystemPowerState(name, (uint)name.Capacity, out flags);
        return flags;
    }
    /// <summary>
    /// Puts the phone into the full-on power state, display included.
    /// </summary>
    public static void ForcePowerOn()
    {
        AlarmSelector.SetSystemPowerState(null, POWER_STATE_ON, POWER_FORCE);
    }
    /// <summary>
    /// The main battery's charge in percent (255 when unknown).
    /// </summary>
    public static int GetBatteryLevel()
    {
        AlarmSelector.PowerStatus status = default(AlarmSelector.PowerStatus);
        AlarmSelector.GetSystemPowerStatusEx(ref status, true);
        return status.BatteryLifePercent;
    }
    /// <summary>
    /// Whether the phone runs on the power line (AC line status online).
    /// </summary>
    public static bool IsExternalPower()
    {
        AlarmSelector.PowerStatus status = default(AlarmSelector.PowerStatus);
        AlarmSelector.GetSystemPowerStatusEx(ref status, true);
        return status.ACLineStatus == 1;
    }
    /// <summary>
    /// Shows or hides the shell's start icon and input-panel button on the foreground window.
    /// </summary>
    public static void SetShellVisible(bool visible)
    {
        AlarmSelector.SHFullScreen(AlarmSelector.GetForegroundWindow(), visible ? (SHFS_SHOWSTARTICON | SHFS_SHOWSIPBUTTON) : (SHFS_HIDESTARTICON | SHFS_HIDESIPBUTTON));
    }
    /// <summary>
    /// Shows or hides the shell's task bar.
    /// </summary>
    public static void SetTaskBarVisible(bool visible)
    {
        IntPtr taskBar = AlarmSelector.FindWindow("HHTaskBar", null);
        if (taskBar != IntPtr.Zero)
        {
            AlarmSelector.ShowWindow(taskBar, visible ? SW_SHOW : SW_HIDE);
        }
    }
    /// <summary>
    /// Locks or unlocks the hardware keys.
    /// </summary>
    public static void SetKeysLocked(bool locked)
    {
        AlarmSelector.EnableHardwareKeyboard(!locked);
    }
    /// <summary>
    /// Brings the window to the front.
    /// </summary>
    public static void Activate(IntPtr hWnd)
    {
        AlarmSelector.SetForegroundWindow(hWnd);
    }
    /// <summary>
    /// Reads a string value; value is left as it is when the key or the value is missing.
    /// </summary>
    public static bool ReadRegistryString(RegistryKey root, string subKey, string name, ref string value)
    {
        using (RegistryKey key = root.OpenSubKey(subKey))
        {
            if (key == null)
            {
                return false;
            }
            object stored = key.GetValue(name);
            if (stored == null)
            {
                return false;
            }
            value = stored.ToString();
            return true;
        }
    }
    /// <summary>
    /// Writes a string value, creating the key when it is missing.
    /// </summary>
    public static bool WriteRegistryString(RegistryKey root, string subKey, string name, ref string value)
    {
        using (RegistryKey key = root.CreateSubKey(subKey))
        {
            key.SetValue(name, value);
            return true;
        }
    }
    /// <summary>
    /// Schedules the program's start at the wake-up of the alarm at this index (its time less its
    /// phase minutes), replacing the start scheduled before. An alarm that is off or already past
    /// leaves no start scheduled. The started program gets the alarm's index as its argument.
    /// </summary>
    public static void SetAlarm(int index)
    {
        string application = Assembly.GetExecutingAssembly().Location;
        ScheduledNotifier.ClearNotifications(application);
        if (index < 0 || index >= AppState.GetSettings().Alarms.Count)
        {
            return;
        }
        SleepSense.ApplicationSettings.AlarmControl alarm = AppState.GetSettings().Alarms[index];
        if (alarm.Status != 1 || alarm.AlarmTime.Ticks <= DateTime.Now.Ticks)
        {
            return;
        }
        DateTime wakeUp = alarm.AlarmTime.AddMinutes((double)(-alarm.PhaseMinutes));
        ScheduledNotifier.ScheduleLaunch(application, wakeUp, new string[] { index.ToString() });
    }
}
