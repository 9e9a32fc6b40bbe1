// Tests of the device layer on the phone libraries' stand-ins (stubs/native): the accelerometers
// reading SLEEPSENSE_SENSOR_FILE, the scheduled start of the next alarm, the log's suppression
// and size check, and the single-instance guard. They need the native stand-ins and
// SleepSense.exe.config (the dllmap) beside the test assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using SleepSense;
using Xunit;

public class DeviceTests
{
    private static string SensorFile(params string[] lines)
    {
        // Each call writes a new temporary file with a unique name and points
        // SLEEPSENSE_SENSOR_FILE at it; every line holds one reading as x, y and z.
        string path = Path.Combine(Path.GetTempPath(), "sensor-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllLines(path, lines);
        Environment.SetEnvironmentVariable("SLEEPSENSE_SENSOR_FILE", path);
        return path;
    }

    [Fact]
    public void Named_ids_open_their_sensor_classes_and_minus_one_none()
    {
        // The first line is a reading with y = 2, and the second is a reading with z = -9.80665,
        // lying face down.
        SensorFile("1 2 9.80665", "0 0 -9.80665");
        using (Accelerometer axcon = SensorRegistry.Open(1))
        {
            Assert.IsType<AccelerometerSensor>(axcon);
            // The sensor for id 1 returns the first line, so y reads as 2.
            Assert.Equal(2.0, axcon.GetAcceleration().GetY(), 2);
        }
        // The Samsung SDK reports g; Accelerometer2 scales it by 10. Its constructor takes the
        // first reading.
        using (Accelerometer samsung = SensorRegistry.Open(2))
        {
            Assert.IsType<Accelerometer2>(samsung);
            // Because the constructor has already consumed the first line, this call returns the
            // second line, expected as z = -10, which counts as face down.
            Acceleration down = samsung.GetAcceleration();
            Assert.Equal(-10.0, down.GetZ(), 3);
            Assert.Equal(SensorStatus.FaceDown, down.ToStatus());
        }
        // Id -1 opens no sensor at all.
        Assert.Null(SensorRegistry.Open(-1));
        // With the variable cleared there is no sensor file, and a sensor for id 0 reports face
        // up.
        Environment.SetEnvironmentVariable("SLEEPSENSE_SENSOR_FILE", null);
        using (Accelerometer still = SensorRegistry.Open(0))
        {
            Assert.Equal(SensorStatus.FaceUp, still.GetAcceleration().ToStatus());
        }
    }

    /// <summary>
    /// The scheduled starts the coredll stand-in keeps: program, arguments and start time, read
    /// through ScheduledNotifier's own imports and structs.
    /// </summary>
    private static List<Tuple<string, string, DateTime>> ScheduledStarts()
    {
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance;
        Type notifier = typeof(ScheduledNotifier);
        // The argument array holds the handle buffer, its capacity of 100, and the count;
        // reflection writes the out values back into this array, so handles[2] holds the number of
        // handles found.
        object[] handles = { new IntPtr[100], 100, 0 };
        notifier.GetMethod("CeGetUserNotificationHandles", flags).Invoke(null, handles);
        List<Tuple<string, string, DateTime>> starts = new List<Tuple<string, string, DateTime>>();
        for (int i = 0; i < (int)handles[2]; i++)
        {
            IntPtr handle = ((IntPtr[])handles[0])[i];
            // The first call passes a size of 0 only to learn the size the buffer needs, which
            // comes back in query[2]; the second call then fills a buffer of that size.
            object[] query = { handle, 0, 0, IntPtr.Zero };
            notifier.GetMethod("CeGetUserNotification", flags).Invoke(null, query);
            IntPtr buffer = Marshal.AllocHGlobal((int)query[2]);
            notifier.GetMethod("CeGetUserNotification", flags).Invoke(null, new object[] { handle, query[2], 0, buffer });
            Type infoType = notifier.GetNestedType("NotificationHandleInfo", flags);
            Type settingsType = notifier.GetNestedType("NotificationSettings", flags);
            object info = Marshal.PtrToStructure(buffer, infoType);
            // The handle info points to the notification settings, which hold the program, the
            // arguments and the start time.
            object settings = Marshal.PtrToStructure((IntPtr)infoType.GetField("TriggerPointer").GetValue(info), settingsType);
            object time = settingsType.GetField("StartTime").GetValue(settings);
            // The start time's fields are unsigned 16-bit values, cast to int to build the
            // DateTime.
            Func<string, int> part = name => (ushort)time.GetType().GetField(name).GetValue(time);
            starts.Add(Tuple.Create(
                Marshal.PtrToStringUni((IntPtr)settingsType.GetField("Application").GetValue(settings)),
                Marshal.PtrToStringUni((IntPtr)settingsType.GetField("Arguments").GetValue(settings)),
                new DateTime(part("Year"), part("Month"), part("Day"), part("Hour"), part("Minute"), part("Second"))));
            // The buffer is unmanaged memory and is freed for each handle.
            Marshal.FreeHGlobal(buffer);
        }
        return starts;
    }

    [Fact]
    public void Choosing_the_next_alarm_keeps_exactly_one_scheduled_start_at_its_wake_up()
    {
        ApplicationSettings settings = new ApplicationSettings();
        ApplicationSettings.AlarmControl alarm = ApplicationSettings.InitializeAlarmControl(8);
        DateTime now = DateTime.Now;
        // Seconds are cut off so the scheduled time can be compared exactly.
        alarm.AlarmTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddHours(2);
        alarm.PhaseMinutes = 30;
        alarm.Status = 1;
        settings.Alarms.Add(alarm);
        // The settings are placed in AppState's private static field, so anything that reads
        // AppState's settings sees this alarm.
        typeof(AppState).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, settings);
        string program = typeof(AlarmSelector).Assembly.Location;

        // The start is scheduled PhaseMinutes before the alarm: an alarm at 10:00 with 30 phase
        // minutes starts the program at 09:30.
        settings.GetGlobalAlarm();
        List<Tuple<string, string, DateTime>> starts = ScheduledStarts();
        Assert.Single(starts);
        Assert.Equal(program, starts[0].Item1);
        Assert.Equal("0", starts[0].Item2);
        Assert.Equal(alarm.AlarmTime.AddMinutes(-30), starts[0].Item3);

        alarm.AlarmTime = alarm.AlarmTime.AddHours(1);
        settings.GetGlobalAlarm();
        starts = ScheduledStarts();
        // After the alarm moves, there is still exactly one start, now at the new time.
        Assert.Single(starts);
        Assert.Equal(alarm.AlarmTime.AddMinutes(-30), starts[0].Item3);

        // An alarm switched off leaves no start behind.
        alarm.Status = 0;
        settings.GetGlobalAlarm();
        Assert.Empty(ScheduledStarts());
    }

    [Fact]
    public void The_log_drops_only_true_repeats_and_warns_of_a_file_over_its_byte_limit()
    {
        // The form is started before the log is used and checked.
        FormDriver.Start();
        string log = Logger.GetLogFilePath();
        try
        {
            // Two messages with the same first letter in one second are both written; a true
            // repeat is not.
            Logger.SuppressSameSecondRepeats = true;
            // The test waits until the clock is in the first 700 ms of a second, so the messages
            // that follow fall within the same second.
            while (DateTime.Now.Millisecond > 700)
            {
                System.Threading.Thread.Sleep(50);
            }
            Logger.LogInfo("Sensor opened");
            int lines = File.ReadAllLines(log).Length;
            Logger.LogInfo("Sensor closed");
            Logger.LogInfo("Sensor closed");
            // Of the two identical lines, only one is added.
            Assert.Equal(lines + 1, File.ReadAllLines(log).Length);

            // The default limit is 20000 bytes: a longer log is reported (and removed on Yes).
            File.AppendAllText(log, new string('.', 20000));
            Logger.CheckLogSize = true;
            Logger.LogSizeChecked = false;
            // Answering Yes to the single size warning removes the log, which then holds only the
            // new line.
            Assert.Single(FormDriver.Answer(System.Windows.Forms.DialogResult.Yes, () => Logger.LogInfo("Night started")));
            Assert.Single(File.ReadAllLines(log));
        }
        finally
        {
            // The logger's static switches are restored so later tests log as before.
            Logger.SuppressSameSecondRepeats = false;
            Logger.CheckLogSize = false;
            Logger.LogSizeChecked = true;
        }
    }

    [Fact]
    public void A_second_guard_of_the_same_name_says_no_until_the_first_is_gone()
    {
        // A unique name keeps this guard apart from any other guard in the process.
        string name = "SleepSenseGuard" + Guid.NewGuid().ToString("N");
        using (SingleInstanceGuard first = new SingleInstanceGuard(name))
        {
            Assert.True(first.IsFirstInstance());
            using (SingleInstanceGuard second = new SingleInstanceGuard(name))
            {
                Assert.False(second.IsFirstInstance());
            }
        }
        // Once both guards are disposed, the name is free again and a new guard is first.
        using (SingleInstanceGuard again = new SingleInstanceGuard(name))
        {
            Assert.True(again.IsFirstInstance());
        }
    }
}
