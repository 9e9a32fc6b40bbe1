// Tests of a recorded night and the test screen through the main form: the sample tick's rules
// (movement, time-out, pick-up, face down and up, wake-up in the window, the alarm and snooze),
// dismissing and the low battery. The sample timer is stopped and its tick driven by hand, one
// sensor file line per tick; the per-minute state is set by reflection instead of waiting.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using SleepSense;
using WMPLib;
using Xunit;

public class NightTests
{
	private const string Still = "0 0 9.8", FaceDown = "0 0 -9.8";

	/// <summary>
	/// Lines of the sensor file; StartMonitoring reads the first one for its log.
	/// </summary>
	private static void Sensor(params string[] lines)
	{
		string path = Path.Combine(Path.GetTempPath(), "night-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllLines(path, new[] { Still }.Concat(lines));
		Environment.SetEnvironmentVariable("SLEEPSENSE_SENSOR_FILE", path);
	}

	private static string[] Repeat(int count, params string[] lines)
	{
		return Enumerable.Repeat(lines, count).SelectMany(l => l).ToArray();
	}

	private static string[] Shake(int count)
	{
		return Repeat(count / 2, "3 1.5 9.5", "-3 -1.5 9.5");
	}

	/// <summary>
	/// Starts the night from home's Start with the active alarm at this time (a stored night of
	/// the same date is deleted when asked); the timers stop so the test drives the ticks.
	/// </summary>
	private static AlarmSettingsForm StartNight(DateTime alarm)
	{
		while (DateTime.Now.Second >= 55)
		{
			System.Threading.Thread.Sleep(200);
		}
		AlarmSettingsForm form = FormDriver.Start();
		AppState.GetSettings().GSensorID = 0;
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime = alarm;
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].PhaseMinutes = 30;
		FormDriver.Answer(DialogResult.No, () => FormDriver.Press(form, "RightButton"));
		FormDriver.Get<Timer>(form, "sampleTimer").Enabled = false;
		FormDriver.Call(form, "EnableTimers", false);
		Assert.Equal(100, FormDriver.Get<int>(form, "screenMode"));
		Assert.True(FormDriver.Get<bool>(form, "isRecording"));
		return form;
	}

	/// <summary>
	/// Sample ticks, each in a new second (so the sound rises once per tick).
	/// </summary>
	private static void Tick(AlarmSettingsForm form, int count = 1)
	{
		for (int i = 0; i < count; i++)
		{
			FormDriver.Set(form, "lastSecond", -1);
			FormDriver.Call(form, "OnSampleTimerTick", form, EventArgs.Empty);
		}
	}

	private static SensorItems.SensorItem Minute(AlarmSettingsForm form)
	{
		return FormDriver.Get<SensorItems>(form, "sleepData").LastMove;
	}

	private static WindowsMediaPlayer Player(AlarmSettingsForm form)
	{
		return FormDriver.Get<WindowsMediaPlayer>(FormDriver.Get<MediaPlayer>(form, "mediaPlayer"), "player");
	}

	private static DateTime ThisMinute
	{
		get { return SensorItems.GetDateTimeMinute(DateTime.Now); }
	}

	private static void End(AlarmSettingsForm form)
	{
		AppState.AlarmTriggered = false;
		form.Dispose();
		Environment.SetEnvironmentVariable("SLEEPSENSE_SENSOR_FILE", null);
	}

	[Fact]
	public void TestScreenFollowsTheFileAndItsSoundRisesOnMovement()
	{
		// The first read counts as movement (the long filter is still empty); five still reads
		// take the test sound back to silence.
		Sensor(Repeat(6, Still).Concat(Shake(4)).Concat(Repeat(2, FaceDown)).ToArray());
		AlarmSettingsForm form = FormDriver.Start();
		FormDriver.Choose(form, "PrimaryList", 1);
		FormDriver.Press(form, "RightButton");
		FormDriver.Get<Timer>(form, "sampleTimer").Enabled = false;
		Assert.True(Player(form).playState == WMPPlayState.wmppsPlaying);

		Tick(form, 6);
		Assert.Equal(0, Player(form).settings.volume);
		Assert.Equal(AppState.GetStrings().BtnHome, FormDriver.Get<Control>(form, "LeftButton").Text);
		Tick(form, 4);
		Assert.Equal(100, Player(form).settings.volume);
		Assert.NotEqual(AppState.GetStrings().BtnHome, FormDriver.Get<Control>(form, "LeftButton").Text);
		Tick(form, 2);
		Assert.Equal(FileSizeFormatter.PlacementText(true), FormDriver.Get<Control>(form, "UpperPicture").Text);

		// Home: the sound stops and the keys are back in their own colour.
		FormDriver.Press(form, "LeftButton");
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		Assert.False(Player(form).playState == WMPPlayState.wmppsPlaying);
		Assert.Equal(FormDriver.Get<Color>(form, "buttonTextColor"), FormDriver.Get<Control>(form, "LeftButton").ForeColor);
		End(form);
	}

	[Fact]
	public void MovementAddsReadsToTheMinuteAndAPickUpMarksItAwake()
	{
		Sensor(Repeat(3, Still).Concat(Shake(6)).Concat(new[] { "0 7 6" }).ToArray());
		AlarmSettingsForm form = StartNight(ThisMinute.AddHours(1));
		Tick(form);
		Assert.Contains(AppState.SleepEvent.Start.ToString(), Minute(form).Event);
		FormDriver.Set(form, "timeoutMinutes", 0);
		FormDriver.Set(form, "extraMinutes", 0);
		Minute(form).Phase = 0;

		Tick(form, 2);
		Assert.Equal(0, Minute(form).Phase);
		Tick(form, 6);
		Assert.True(Minute(form).Phase > 0);
		Assert.Equal(0, Minute(form).Phase % AppState.GetSettings().SensorReadInMs);

		// A pick-up marks the minute awake and, with TimeOutWithMovement 1, restarts the time-out.
		FormDriver.Set(form, "timeoutMinutes", 2);
		FormDriver.Set(form, "nextCheckTick", 0);
		Tick(form);
		Assert.Equal(AppState.GetSettings().AwakeInMs, Minute(form).Phase);
		Assert.Contains(AppState.SleepEvent.IsPickedUp.ToString(), Minute(form).Event);
		Assert.Equal(AppState.GetSettings().TimeOutMinutes, FormDriver.Get<int>(form, "timeoutMinutes"));
		End(form);
	}

	[Fact]
	public void TheTimeOutKeepsTheMinuteAwakeUntilItsCountdownEndsAndClosesTheChosenPrograms()
	{
		Sensor(Repeat(4, Still));
		AlarmSettingsForm form = StartNight(ThisMinute.AddHours(1));
		Assert.True(FormDriver.Get<MenuItem>(form, "applicationsMenuItem").Enabled);
		Tick(form);
		FormDriver.Set(form, "timeoutMinutes", 1);
		FormDriver.Set(form, "extraMinutes", 1);
		Tick(form);
		Assert.Equal(AppState.GetSettings().AwakeInMs, Minute(form).Phase);
		Assert.Contains(AppState.SleepEvent.Timeout.ToString(), Minute(form).Event);

		// The update tick counts both down in a new minute; the sleep timer's end closes the
		// chosen programs (none here) and empties their menu.
		FormDriver.Set(form, "countdownMinute", ThisMinute.AddMinutes(-1));
		FormDriver.Call(form, "OnUpdateTimerTick", form, EventArgs.Empty);
		Assert.Equal(0, FormDriver.Get<int>(form, "timeoutMinutes"));
		Assert.Equal(0, FormDriver.Get<int>(form, "extraMinutes"));
		Assert.False(FormDriver.Get<MenuItem>(form, "applicationsMenuItem").Enabled);
		Tick(form);
		Assert.Equal(AppState.GetSettings().SensorReadInMs, Minute(form).Phase);
		End(form);
	}

	[Fact]
	public void WakeUpRingsInTheWindowWhenTheLastMinuteMovedMoreThanTheLastPeakAndItsSoundRises()
	{
		Sensor(Repeat(5, Still));
		DateTime alarm = ThisMinute.AddMinutes(10);
		AlarmSettingsForm form = StartNight(alarm);
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].WakeUpVolumeLevel = 60;
		AppState.GetSettings().WakeUpToMaximumSoundLevelInSeconds = 3;
		Tick(form);
		// 100 minutes up to now: awake at the start, a peak of movement an hour ago, the window
		// (the last 30 minutes before the alarm) begins 20 minutes ago.
		SensorItems night = FormDriver.Get<SensorItems>(form, "sleepData");
		night.Entries.Clear();
		for (int i = 0; i < 100; i++)
		{
			SensorItems.SensorItem entry = new SensorItems.SensorItem();
			entry.Period = ThisMinute.AddMinutes(i - 99);
			entry.Phase = i < 5 ? 5000 : (i >= 40 && i < 50 ? 3000 : 150);
			night.Entries.Add(entry);
		}
		night.Entries[99].Phase = 0;

		// The last full minute moved less than the smoothed peak: no wake-up.
		night.Entries[98].Phase = 900;
		Tick(form);
		Assert.False(AppState.AlarmTriggered);
		Assert.Equal(0, FormDriver.Get<int>(form, "alarmPhase"));

		night.Entries[98].Phase = 2000;
		FormDriver.Set(form, "lastPeriod", DateTime.MinValue);
		Tick(form);
		Assert.True(AppState.AlarmTriggered);
		Assert.Equal(1, FormDriver.Get<int>(form, "alarmPhase"));
		Assert.Contains(AppState.SleepEvent.WakeUp.ToString(), night.Entries[98].Event);
		List<int> volumes = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			Tick(form);
			volumes.Add(Player(form).settings.volume);
		}
		Assert.Equal(new[] { 20, 40, 60, 60 }, volumes);
		Assert.Equal(AppState.GetStrings().Snooze, FormDriver.Get<Control>(form, "LeftButton").Text);
		End(form);
	}

	[Fact]
	public void TheAlarmRingsOnTimeSnoozeDelaysItAndDismissSavesTheNight()
	{
		Sensor(Repeat(8, Still));
		AlarmSettingsForm form = StartNight(ThisMinute.AddMinutes(-1));
		string xml = FormDriver.Get<SensorItems>(form, "sleepData").FileNameXML;
		string png = FormDriver.Get<SensorItems>(form, "sleepData").FileNamePNG;
		File.Delete(png);
		// The alarm's background is missing: the error shows and the background shown stays.
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmBackgroundFile = "missing.png";
		Assert.Single(FormDriver.Answer(DialogResult.OK, () => Tick(form, 3)));
		Assert.True(form.BackgroundImage.Width > 0);
		Assert.True(AppState.AlarmTriggered);
		Assert.Equal(2, FormDriver.Get<int>(form, "alarmPhase"));
		Assert.Equal(8, Player(form).settings.volume);

		// The snooze menu's first item: the alarm's snooze minutes from now.
		FormDriver.Call(form, "OnSnoozeClicked", FormDriver.Get<MenuItem>(form, "toolsSnoozeItemOne"), EventArgs.Empty);
		Assert.False(AppState.AlarmTriggered);
		Assert.Equal(ThisMinute.AddMinutes(AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].SnoozeMinutes), AppState.RingTime);
		Assert.False(Player(form).playState == WMPPlayState.wmppsPlaying);
		Tick(form);
		Assert.False(AppState.AlarmTriggered);

		AppState.RingTime = ThisMinute;
		Tick(form);
		Assert.True(AppState.AlarmTriggered);

		// The night before, with its running average over two nights: tonight makes it three.
		AppState.GetSettings().MinimalSleepTimeForAverageInHours = 0;
		DateTime yesterday = FormDriver.Get<SensorItems>(form, "sleepData").AlarmTime.AddDays(-1);
		SensorItems earlier = new SensorItems(yesterday);
		earlier.StartTime = yesterday.AddHours(-6);
		earlier.AverageTime = "6 h: 0 min";
		earlier.AveragePer = 2;
		earlier.SaveAsXML(false, yesterday);

		// A minute recorded before this one.
		SensorItems.SensorItem before = new SensorItems.SensorItem();
		before.Period = ThisMinute.AddMinutes(-1);
		before.Phase = 450;
		FormDriver.Get<SensorItems>(form, "sleepData").Entries.Insert(0, before);
		FormDriver.Press(form, "RightButton");
		Assert.False(AppState.AlarmTriggered);
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		string saved = File.ReadAllText(xml);
		Assert.Contains("<Phase>450</Phase>", saved);
		Assert.Contains(AppState.SleepEvent.Awake.ToString(), saved);
		Assert.Contains("<AverageTime>4 h: 0 min</AverageTime>", saved);
		Assert.Contains("<AveragePer>3</AveragePer>", saved);
		Assert.True(File.Exists(png));
		End(form);
	}

	[Fact]
	public void StartedWithTheAlarmsIndexTheNightIsRecordedAndTheAlarmRingsRising()
	{
		// As the scheduled start runs the program: the alarm's index as its argument.
		Sensor(Repeat(3, Still));
		FormDriver.Answer(DialogResult.OK, () => AppState.Startup());
		int index = AppState.GetSettings().GetGlobalAlarm();
		AppState.GetSettings().Alarms[index].Status = 1;
		AppState.GetSettings().Alarms[index].AlarmTime = ThisMinute.AddMinutes(-1);
		AppState.GetSettings().GSensorID = 0;
		AppState.GetSettings().Save();
		AlarmSettingsForm form = FormDriver.Start(index.ToString());
		FormDriver.Get<Timer>(form, "sampleTimer").Enabled = false;
		FormDriver.Call(form, "EnableTimers", false);
		Assert.Equal(100, FormDriver.Get<int>(form, "screenMode"));
		Assert.True(FormDriver.Get<bool>(form, "isRunning"));
		Tick(form, 2);
		Assert.Equal(2, FormDriver.Get<int>(form, "alarmPhase"));
		Assert.True(Player(form).settings.volume > 0);
		End(form);
	}

	[Fact]
	public void TurningTheRingingPhoneFaceDownAndBackSnoozesIt()
	{
		Sensor(Repeat(20, Still).Concat(Repeat(15, FaceDown)).Concat(Repeat(2, Still)).ToArray());
		AlarmSettingsForm form = StartNight(ThisMinute.AddMinutes(-1));
		// A snooze as long as the add-to-timer step is still one snooze.
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].SnoozeMinutes = AppState.GetSettings().AddToTimerInMinutes;
		Tick(form, 35);
		Assert.True(AppState.AlarmTriggered);
		DateTime snoozed = ThisMinute;
		Tick(form);
		Assert.False(AppState.AlarmTriggered);
		Assert.InRange(AppState.RingTime.Value, snoozed.AddMinutes(AppState.GetSettings().AddToTimerInMinutes), ThisMinute.AddMinutes(AppState.GetSettings().AddToTimerInMinutes));
		Assert.True(FormDriver.Get<bool>(form, "isRunning"));
		End(form);
	}

	[Fact]
	public void LowBatteryStopsTheRecordingAndTheMessageShowsAtTheNextStart()
	{
		Sensor(Repeat(3, Still));
		Environment.SetEnvironmentVariable("SLEEPSENSE_BATTERY", "10");
		try
		{
			AlarmSettingsForm form = StartNight(ThisMinute.AddHours(1));
			Tick(form);
			FormDriver.Call(form, "OnUpdateTimerTick", form, EventArgs.Empty);
			Tick(form);
			Assert.False(FormDriver.Get<bool>(form, "isRunning"));
			Assert.False(FormDriver.Get<bool>(form, "isRecording"));
			// Without the sensor the update tick rings the alarm on time and raises its sound.
			AppState.RingTime = ThisMinute;
			FormDriver.Call(form, "OnUpdateTimerTick", form, EventArgs.Empty);
			FormDriver.Call(form, "OnUpdateTimerTick", form, EventArgs.Empty);
			Assert.True(AppState.AlarmTriggered);
			Assert.True(Player(form).settings.volume > 0);
			End(form);

			AlarmSettingsForm next = FormDriver.Start();
			Notification balloon = FormDriver.Get<Notification>(next, "balloonNotification");
			Assert.Equal(string.Format(AppState.GetStrings().nBatteryLow, AppState.GetSettings().LowBatteryLevel, DateTime.Now), balloon.Text);
			Assert.True(balloon.Visible);
			next.Dispose();
		}
		finally
		{
			Environment.SetEnvironmentVariable("SLEEPSENSE_BATTERY", null);
		}
	}
}
