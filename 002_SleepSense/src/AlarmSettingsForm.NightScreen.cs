// The night's monitor and alarm: the screen of a recorded night (screenMode 100), the wake-up and
// the alarm with their rising sound, snooze and dismiss, the sleep timer's countdown and the status
// icons; the sample tick (AlarmSettingsForm.cs) calls into it.
using System;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;
using SleepSense;

public sealed partial class AlarmSettingsForm : TForm
{
	#region Night monitor and alarm
	/// <summary>
	/// The minute the sleep timer last counted down in.
	/// </summary>
	private DateTime countdownMinute;

	/// <summary>
	/// Every second: resumes after a pause, keeps the phone awake after the user's input on the
	/// night's screen and shows the status icons. On the night's screen it also checks the battery,
	/// counts the time-out and the sleep timer down once a minute (the chosen programs close when
	/// the sleep timer ends), rings the alarm on time when the sensor no longer runs, and shows
	/// the clock.
	/// </summary>
	private void OnUpdateTimerTick(object sender, EventArgs e)
	{
		if (this.isSuspended && this.isForeground)
		{
			this.PauseSensors(false);
		}
		if (this.userInputPending)
		{
			this.userInputPending = false;
			if (this.screenMode == 100)
			{
				AlarmSelector.ResetIdleTimer();
				AlarmSelector.ResetShellIdleTimer();
			}
		}
		this.UpdateStatusIcons(true);
		if (this.screenMode != 100)
		{
			return;
		}
		DateTime minute = SensorItems.GetDateTimeMinute(DateTime.Now);
		if (this.isRunning)
		{
			// The battery monitor's Changed may never come: the level is checked here while the
			// night is recorded, and the next sample tick stops the recording when it is low.
			if (this.isRecording && this.batteryState == 0)
			{
				this.CheckLowBattery();
			}
			if (minute != this.countdownMinute)
			{
				if (this.timeoutMinutes > 0)
				{
					this.timeoutMinutes--;
				}
				if (this.extraMinutes > 0)
				{
					this.extraMinutes--;
					if (this.extraMinutes == 0)
					{
						this.CloseSelectedApplications();
					}
				}
			}
		}
		else
		{
			// Without the sample tick, this tick raises the ringing sound.
			this.RaiseSoundLevel(true);
			this.ProcessAlarmTime();
		}
		this.countdownMinute = minute;
		this.RefreshAlarmDisplay(false);
	}

	/// <summary>
	/// The phone was turned face down: with TimeOutWithMovement 1 (turn and shake) or 2 (turn
	/// only) the user counts as awake for another time-out.
	/// </summary>
	private void HandleFacingDown()
	{
		if (AppState.GetSettings().TimeOutWithMovement == 1 || AppState.GetSettings().TimeOutWithMovement == 2)
		{
			this.timeoutMinutes = AppState.GetSettings().TimeOutMinutes;
		}
	}

	/// <summary>
	/// The phone was picked up: with TimeOutWithMovement 1 (turn and shake) or 3 (shake only) the
	/// user counts as awake for another time-out.
	/// </summary>
	private void HandlePickedUp()
	{
		if (AppState.GetSettings().TimeOutWithMovement == 1 || AppState.GetSettings().TimeOutWithMovement == 3)
		{
			this.timeoutMinutes = AppState.GetSettings().TimeOutMinutes;
		}
	}

	/// <summary>
	/// On the night's screen: once the ring target (AppState.RingTime) is reached, the alarm rings (a
	/// wake-up sound or a snooze gives way to it). An alarm nobody stops ends the night after
	/// AlarmExpireInMinutes; then true is returned, as the monitoring has stopped.
	/// </summary>
	private bool ProcessAlarmTime()
	{
		if (this.screenMode != 100 || !AppState.RingTime.HasValue)
		{
			return false;
		}
		DateTime now = DateTime.Now;
		if (AppState.AlarmTriggered && this.alarmPhase == 2)
		{
			if (AppState.GetSettings().AlarmExpireInMinutes > 0 && now >= AppState.RingTime.Value.AddMinutes(AppState.GetSettings().AlarmExpireInMinutes))
			{
				this.EndNight(false);
				return true;
			}
			return false;
		}
		if (now < AppState.RingTime.Value)
		{
			return false;
		}
		this.alarmPhase = 2;
		this.TriggerWakeUp();
		return false;
	}

	/// <summary>
	/// Rings for the current alarmPhase (1 the wake-up, 2 the alarm) with that phase's sound,
	/// vibration and volume: the sound starts silent and the sample tick (without the sensor the
	/// update tick) raises it each second by levelTarget / rampSteps, reaching the phase's volume
	/// (-1: full) after its ...ToMaximumSoundLevelInSeconds.
	/// </summary>
	private void TriggerWakeUp()
	{
		ApplicationSettings.AlarmControl alarm = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo];
		int level;
		string sound;
		bool vibrate;
		if (this.alarmPhase == 1)
		{
			level = alarm.WakeUpVolumeLevel;
			this.rampSteps = AppState.GetSettings().WakeUpToMaximumSoundLevelInSeconds;
			sound = this.ResolveMediaFile(AppState.WakeUpSoundPath(), alarm.WakeUpSoundFile);
			vibrate = alarm.WakeUpVibrate;
		}
		else
		{
			level = alarm.AlarmVolumeLevel;
			this.rampSteps = AppState.GetSettings().AlarmToMaximumSoundLevelInSeconds;
			sound = this.ResolveMediaFile(AppState.AlarmSoundPath(), alarm.AlarmSoundFile);
			vibrate = alarm.AlarmVibrate;
		}
		AppState.AlarmTriggered = true;
		this.alarmSuppressed = false;
		this.pageState = 2;
		this.levelTarget = level < 0 ? 100.0 : level;
		this.levelCurrent = 0.0;
		this.mediaPlayer.SetVolume(0);
		this.mediaPlayer.OpenFileMedia(sound);
		this.mediaPlayer.StartMedia();
		AlarmSelector.ForcePowerOn();
		if (vibrate)
		{
			Vibrator.TryToVibrate();
		}
		this.ShowAlarmScreen();
	}

	/// <summary>
	/// The night's screen (screenMode 100): one row with the clock, the state and the ring target,
	/// the tools menu, and the soft keys of the state (RefreshMenu). Opened for a new night it
	/// begins a new record aimed at the active alarm.
	/// </summary>
	private void ShowAlarmScreen()
	{
		if (!this.isRunning && !AppState.AlarmTriggered && !this.alarmSuppressed)
		{
			this.sleepData = null;
			this.alarmPhase = 0;
			this.snoozeMinutes = 0;
			this.lastPeriod = DateTime.MinValue;
			this.countdownMinute = SensorItems.GetDateTimeMinute(DateTime.Now);
			this.StopAlarm();
			AppState.RingTime = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime;
		}
		this.screenMode = 100;
		if (!AppState.AlarmTriggered)
		{
			this.pageState = 1;
		}
		this.SuspendLayout();
		this.ClearContent();
		this.CalculateVisibleItems();
		this.LoadBackgroundImage(false);
		int listHeight = (this.MaxVisibleItems <= 3 ? 3 : this.MaxVisibleItems) * this.itemHeight;
		this.ContentPanel.Size = new Size(this.ContentPanel.Size.Width, listHeight + this.ListPadding);
		this.SecondaryList.Location = new Point(this.PrimaryList.Location.X, this.PrimaryList.Location.Y);
		this.SecondaryList.Size = new Size(this.PrimaryList.Size.Width, listHeight);
		this.SecondaryList.HorizontalAlignment = StringAlignment.Center;
		this.SecondaryList.ShowSubText = true;
		this.SecondaryList.SpaceLeft = 0;
		this.SecondaryList.ItemHeight = listHeight;
		TouchListBox.TouchListItem item = new TouchListBox.TouchListItem();
		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931587), ref item);
		this.SecondaryList.Items.Add(item);
		this.RefreshAlarmDisplay(false);
		this.ContentPanel.Visible = true;
		this.RefreshContentPanel();
		this.SecondaryList.Visible = true;
		this.IconButton.Visible = false;
		this.SetDefaultTextColor();
		base.Menu = this.toolsMainMenu;
		this.RefreshMenu();
		this.UpdateStatusIcons(true);
		this.Text = ApplicationSettings.GetAlarmDescription(AppState.GlobalAlarmNo, false);
		this.ResumeLayout(false);
		this.EnableTimers(true);
	}

	/// <summary>
	/// Silences the ringing sound and ends its rise.
	/// </summary>
	private void StopAlarm()
	{
		this.levelTarget = 0.0;
		this.levelCurrent = 0.0;
		this.rampSteps = 0;
		this.mediaPlayer.StopMedia();
	}

	/// <summary>
	/// Second key: the alarm is dismissed and the night ends, saved with the user awake.
	/// </summary>
	private void OnDismissClicked(object sender, EventArgs e)
	{
		this.EndNight(false);
	}

	/// <summary>
	/// First key and the back/close request: while the alarm rings it snoozes it as the gestures
	/// do; otherwise the night ends, saved as stopped by the user.
	/// </summary>
	private void OnAlarmCloseClicked(object sender, EventArgs e)
	{
		if (AppState.AlarmTriggered)
		{
			this.ApplySnooze();
			return;
		}
		this.EndNight(true);
	}

	/// <summary>
	/// Ends the night: the alarm falls silent and is done, the recording stops (StopMonitoring
	/// saves the night's data and chart) and the home list shows.
	/// </summary>
	private void EndNight(bool stoppedByUser)
	{
		this.StopAlarm();
		AppState.AlarmTriggered = false;
		this.alarmSuppressed = false;
		this.alarmPhase = 0;
		this.pageState = 1;
		this.StopMonitoring(stoppedByUser);
		this.isRecording = false;
		this.ClearContent();
		this.LoadMainScreen(false);
		this.LoadBackgroundImage(false);
	}

	/// <summary>
	/// The tools menu and soft keys of the night's state. Before the snooze window the snooze menu
	/// is the sleep timer (TimeOutMinutes), inside it the snooze (the alarm's SnoozeMinutes); its
	/// second item adds AddToTimerInMinutes. Item texts start with the minutes and the marker
	/// OnSnoozeClicked reads them by. While it rings: Snooze and Stop (dismiss), otherwise Stop.
	/// </summary>
	private void RefreshMenu()
	{
		bool snooze = this.IsInSnoozeWindow();
		int minutes = snooze ? AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].SnoozeMinutes : AppState.GetSettings().TimeOutMinutes;
		this.toolsMenu.Text = AppState.GetStrings().Menu;
		this.toolsAlarmsMenu.Text = AppState.GetStrings().Alarms;
		this.applicationsMenuItem.Text = AppState.GetStrings().CloseApplication;
		this.toolsSnoozeMenu.Text = snooze ? AppState.GetStrings().Snooze : AppState.GetStrings().SleepTimer;
		this.toolsSnoozeItemOne.Text = minutes.ToString() + StringTable.Get(746935796) + AppState.GetStrings().Minutes;
		this.toolsSnoozeItemTwo.Text = AppState.GetSettings().AddToTimerInMinutes.ToString() + StringTable.Get(746935796) + AppState.GetStrings().Minutes;
		// The programs the sleep timer closes are chosen among those running now.
		if (!AppState.AlarmTriggered)
		{
			this.applicationsMenuItem.Enabled = true;
			this.OnApplicationsMenuPopup(this, EventArgs.Empty);
		}
		if (AppState.AlarmTriggered)
		{
			this.SetSoftKeyLabels(true, 1, AppState.GetStrings().Snooze, 2, AppState.GetStrings().BtnStop);
		}
		else
		{
			this.SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnStop, -1, string.Empty);
		}
		this.toolsExitItem.Text = this.LeftButton.Text;
	}

	/// <summary>
	/// Shows the clock, the night's state and the ring target in the night screen's row. force:
	/// the ring target was just set anew (a snooze), so a ringing alarm falls silent and waits for
	/// it.
	/// </summary>
	private void RefreshAlarmDisplay(bool force)
	{
		if (force && AppState.AlarmTriggered)
		{
			this.StopAlarm();
			AppState.AlarmTriggered = false;
			this.pageState = 1;
			this.alarmSuppressed = true;
			this.RefreshMenu();
		}
		if (this.screenMode != 100 || this.SecondaryList.Items.Count == 0)
		{
			return;
		}
		string state = AppState.GetStrings().SensorStatus;
		if (AppState.AlarmTriggered)
		{
			state = this.alarmPhase == 1 ? AppState.GetStrings().WakeUpStatus : AppState.GetStrings().AlarmStatus;
		}
		else if (this.alarmSuppressed)
		{
			state = AppState.GetStrings().Snooze;
		}
		else if (this.batteryState > 0)
		{
			state = AppState.GetStrings().LowBattery;
		}
		DateTime target = AppState.RingTime.HasValue ? AppState.RingTime.Value : AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime;
		string text = string.Format(AppState.GetStrings().DisplayTime, DateTime.Now);
		string subText = state + " " + string.Format(AppState.GetStrings().DisplayTime, target);
		TouchListBox.TouchListItem item = this.SecondaryList.Items[0];
		if (force || item.Text != text || item.SubText != subText)
		{
			item.Text = text;
			item.SubText = subText;
			this.SecondaryList.UpdateList();
		}
	}

	/// <summary>
	/// The status icons: the lower one the battery's charge (on the night's screen and while the
	/// sensor runs), the upper one how the phone lies while the sensor runs (face down or up, or
	/// awake when it is picked up or rolled). force: the battery is read anew.
	/// </summary>
	private void UpdateStatusIcons(bool force)
	{
		bool shown = this.isRunning || this.screenMode == 100;
		if (this.LowerPicture.Visible != shown)
		{
			this.LowerPicture.Visible = shown;
			force = true;
		}
		if (force && shown)
		{
			string battery = string.Format(AppState.GetStrings().wPercentage, AlarmSelector.GetBatteryLevel());
			if (this.LowerPicture.Text != battery)
			{
				this.LowerPicture.Text = battery;
			}
		}
		if (this.UpperPicture.Visible != this.isRunning)
		{
			this.UpperPicture.Visible = this.isRunning;
		}
		if (this.isRunning)
		{
			string lying = (this.isPickedUp || this.isRolling) ? AppState.GetStrings().Awake : FileSizeFormatter.PlacementText(this.isFacingDown);
			if (this.UpperPicture.Text != lying)
			{
				this.UpperPicture.Text = lying;
			}
		}
	}

	/// <summary>
	/// The test screen's keys and menu for its state.
	/// </summary>
	private void ApplyTestMenu()
	{
		this.RefreshMenuLabels(false);
	}
	#endregion
}
