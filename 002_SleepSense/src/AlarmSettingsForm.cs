/*
 * Monitors an accelerometer during the night, handles snoozing and dismissing a ringing alarm, and
 * closes chosen applications when the alarm fires. StartMonitoring resets the tick counters, opens
 * the sensor, holds device power requirements and starts a timer that calls OnSampleTimerTick
 * every SensorReadInMs. Each tick turns the X and Y reading into a magnitude and feeds two
 * smoothing filters. It treats face-down/face-up flips and strong tilts as snooze gestures, and
 * records the current minute's phase and events. In wake-up mode 1 it may trigger an early wake-up
 * inside the phase window. OnSnoozeClicked either adds to extraMinutes or moves AppState.RingTime,
 * depending on IsInSnoozeWindow, and StopMonitoring releases everything and saves the recording
 * and its chart.
 */
using EvreRex.TransparentControls;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using SleepSense;
using System;
using System.Windows.Forms;

public sealed partial class AlarmSettingsForm : TForm
{
    /// <summary>
    /// Called from OnSampleTimerTick when X or Y exceeds 15 in magnitude. A true result makes the
    /// tick return at once. The reason is logged before the state checks, so it is logged even when
    /// no snooze follows.
    /// </summary>
    private bool TrySnoozeOnTilt(string reason)
    {
        Logger.LogWarning(string.Format(StringTable.Get(746937803), reason));
        // A tilt only counts while AppState.AlarmTriggered is set, screenMode is 100 and pageState is 2. In
        // every other state this returns false and the tick goes on as usual.
        if (!AppState.AlarmTriggered)
        {
            return false;
        }
        if (this.screenMode != 100)
        {
            return false;
        }
        if (this.pageState != 2)
        {
            return false;
        }
        return this.ApplySnooze();
    }

    /// <summary>
    /// Same gate as TrySnoozeOnTilt, for a flip back within longIntervalTicks of the opposite flip.
    /// OnSampleTimerTick returns at once when this yields true.
    /// </summary>
    private bool TrySnoozeOnFlip(string reason)
    {
        Logger.LogWarning(string.Format(StringTable.Get(746937650), reason));
        if (!AppState.AlarmTriggered)
        {
            return false;
        }
        if (this.screenMode != 100)
        {
            return false;
        }
        if (this.pageState != 2)
        {
            return false;
        }
        return this.ApplySnooze();
    }

    /// <summary>
    /// Presets snoozeMinutes and calls OnSnoozeClicked with a null sender, so the preset is the
    /// snooze amount. Returns true when isRunning is false afterwards, which tells the tick handler
    /// to stop.
    /// </summary>
    private bool ApplySnooze()
    {
        if (AppState.AlarmTriggered)
        {
            // In alarmPhase 1, IsInSnoozeWindow is true, so OnSnoozeClicked takes its snooze
            // branch with 0 minutes. RingTime then becomes the current minute, or the alarm time
            // if that is still later, with no delay, and extraMinutes and timeoutMinutes are
            // cleared.
            if (this.alarmPhase == 1)
            {
                this.snoozeMinutes = 0;
                this.OnSnoozeClicked(null, null);
            }
            else
            {
                this.snoozeMinutes = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].SnoozeMinutes;
                this.OnSnoozeClicked(null, null);
            }
        }
        if (this.isRunning)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Serves menu clicks and direct calls with a null sender. A menu item's amount is the number
    /// before a marker string in its Text. If the marker is missing or the parse fails, the amount
    /// is 0.
    /// </summary>
    private void OnSnoozeClicked(object sender, EventArgs e)
    {
        MenuItem menuItem = sender as MenuItem;
        int minutes = 0;
        if (menuItem != null && menuItem.Text.IndexOf(StringTable.Get(746935796)) > -1)
        {
            try
            {
                minutes = int.Parse(menuItem.Text.Substring(0, menuItem.Text.IndexOf(StringTable.Get(746935796))));
            }
            catch
            {
            }
        }
        // Before the snooze window the amount goes into extraMinutes, and the ring time stays as
        // it is.
        if (!this.IsInSnoozeWindow())
        {
            if (this.extraMinutes < 0)
            {
                this.extraMinutes = 0;
            }
            // Amounts at or above AddToTimerInMinutes add to the total, while smaller ones replace
            // it. For example, with AddToTimerInMinutes 5 and extraMinutes 10, a 15-minute item
            // gives 25 and a 3-minute item gives 3.
            if (minutes >= AppState.GetSettings().AddToTimerInMinutes)
            {
                this.extraMinutes += minutes;
            }
            else
            {
                this.extraMinutes = minutes;
            }
            Logger.LogWarning(string.Format(StringTable.Get(746937626), this.extraMinutes));
            // A total of zero is handled as a dismiss instead of an extension.
            if (this.extraMinutes == 0)
            {
                this.OnDismissClicked(sender, e);
            }
            else
            {
                this.userInputPending = true;
                if (this.extraMinutes == 0)
                {
                    this.snoozeMinutes = 0;
                    this.timeoutMinutes = 0;
                }
                this.RefreshMenu();
            }
            return;
        }
        // Gesture and ApplySnooze callers have no menu text, so the preset snoozeMinutes is used
        // as the amount, and it takes the place of the total instead of adding to itself.
        if (menuItem == null)
        {
            minutes = this.snoozeMinutes;
            this.snoozeMinutes = 0;
        }
        // A negative total is reset first, so adding starts from 0.
        if (this.snoozeMinutes < 0)
        {
            this.snoozeMinutes = 0;
        }
        // Same add-or-replace rule, now on snoozeMinutes. A menu click adds to the existing
        // snooze, for example 10 plus a 10-minute item gives 20 when the threshold is 5. The
        // gesture path zeroed snoozeMinutes above, so its preset simply becomes the new value.
        if (minutes >= AppState.GetSettings().AddToTimerInMinutes)
        {
            this.snoozeMinutes += minutes;
        }
        else
        {
            this.snoozeMinutes = minutes;
        }
        // A zero snooze also clears timeoutMinutes, so later ticks stop tagging minutes with
        // Timeout.
        if (this.snoozeMinutes == 0)
        {
            this.extraMinutes = 0;
            this.timeoutMinutes = 0;
        }
        // Counts from the current minute once the alarm time has passed, otherwise from the alarm
        // time. With an alarm at 7:00 and a 9-minute snooze, pressing at 7:03 rings at 7:12, while
        // pressing at 6:50 rings at 7:09.
        DateTime other = SensorItems.GetDateTimeMinute(DateTime.Now);
        if (other.CompareTo(AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime) >= 0)
        {
            AppState.RingTime = other.AddMinutes(this.snoozeMinutes);
        }
        else
        {
            AppState.RingTime = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime.AddMinutes(this.snoozeMinutes);
        }
        Logger.LogWarning(string.Format(StringTable.Get(746937600), this.snoozeMinutes, AppState.RingTime.Value));
        this.RefreshMenu();
        this.RefreshAlarmDisplay(true);
        this.userInputPending = true;
    }

    /// <summary>
    /// True means a snooze moves RingTime, and false means the amount only goes into extraMinutes.
    /// A missing RingTime is filled from the current alarm's AlarmTime first.
    /// </summary>
    private bool IsInSnoozeWindow()
    {
        if (!AppState.RingTime.HasValue)
        {
            AppState.RingTime = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime;
        }
        // Any nonzero alarm phase, or a suppressed alarm, counts as being inside the window.
        if (this.alarmPhase > 0)
        {
            return true;
        }
        if (!AppState.RingTime.HasValue)
        {
            return false;
        }
        if (this.alarmSuppressed)
        {
            return true;
        }
        // Otherwise the window opens SnoozePeriodInHours before the ring time, taken to the
        // minute. With a ring time of 7:00 and a period of 2, the result is true after 5:00.
        DateTime dateTime = SensorItems.GetDateTimeMinute(AppState.RingTime.Value);
        dateTime = dateTime.AddHours(-AppState.GetSettings().SnoozePeriodInHours);
        if (dateTime.Ticks < DateTime.Now.Ticks)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the submenu only when the cached application list is null or empty, so later pop-ups
    /// reuse it until ClearApplicationsMenu drops it. Only the first 10 applications get items, and
    /// enabled ones are shown checked. Errors are logged, and the menu keeps whatever was built
    /// before the error.
    /// </summary>
    private void OnApplicationsMenuPopup(object sender, EventArgs e)
    {
        if (!this.applicationsMenuItem.Enabled)
        {
            return;
        }
        try
        {
            if (this.applicationItems == null || this.applicationItems.Count == 0)
            {
                this.ClearApplicationsMenu(true);
                this.applicationItems = AppManager.GetInstance().GetRunningApplications();
                for (int i = 0; i < this.applicationItems.Count; i++)
                {
                    if (i < 10)
                    {
                        MenuItem menuItem = new MenuItem();
                        menuItem.Text = this.applicationItems[i].Name;
                        if (this.applicationItems[i].Enabled)
                        {
                            menuItem.Checked = true;
                        }
                        this.applicationsMenuItem.MenuItems.Add(menuItem);
                        menuItem.Click += new EventHandler(this.OnApplicationItemClicked);
                        this.applicationsMenuItem.Enabled = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionDetails(ex, StringTable.Get(746937694));
        }
    }

    /// <summary>
    /// Toggles the clicked application by matching its name against the cached list. It then
    /// rebuilds ApplicationsToTimeOut from every enabled entry in list order.
    /// </summary>
    private void OnApplicationItemClicked(object sender, EventArgs e)
    {
        try
        {
            // Cleared before anything else, so an empty or missing list leaves no applications
            // selected.
            AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ApplicationsToTimeOut = string.Empty;
            if (this.applicationItems == null || this.applicationItems.Count == 0)
            {
                return;
            }
            string text = string.Empty;
            MenuItem menuItem = sender as MenuItem;
            for (int i = 0; i < this.applicationItems.Count; i++)
            {
                if (this.applicationItems[i].Name.Equals(menuItem.Text))
                {
                    menuItem.Checked = !menuItem.Checked;
                    this.applicationItems[i].Enabled = menuItem.Checked;
                }
                if (this.applicationItems[i].Enabled)
                {
                    // The first name uses one format string and later names use another. Each step
                    // formats the text built so far together with the next name.
                    if (text.Length == 0)
                    {
                        text = StringTable.Get(746937524);
                    }
                    else
                    {
                        text = StringTable.Get(746937509);
                    }
                    AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ApplicationsToTimeOut = string.Format(text, AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ApplicationsToTimeOut, this.applicationItems[i].Name);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionDetails(ex, StringTable.Get(746937493));
        }
    }

    /// <summary>
    /// Drops the menu and the cache, and returns when the current alarm has no stored selection.
    /// Otherwise it reads the running applications again and closes each one whose formatted name
    /// occurs in the stored text plus a suffix. A formatted name that contains the program's own
    /// Title is skipped.
    /// </summary>
    private void CloseSelectedApplications()
    {
        try
        {
            this.ClearApplicationsMenu(true);
            if (AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ApplicationsToTimeOut.Length == 0)
            {
                return;
            }
            Logger.LogWarning(string.Format(StringTable.Get(746937580), AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ApplicationsToTimeOut));
            this.applicationItems = AppManager.GetInstance().GetRunningApplications();
            if (this.applicationItems == null || this.applicationItems.Count == 0)
            {
                return;
            }
            string value = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ApplicationsToTimeOut + StringTable.Get(746935706);
            for (int i = 0; i < this.applicationItems.Count; i++)
            {
                string text = string.Format(StringTable.Get(746937551), this.applicationItems[i].Name);
                if (value.Contains(text) && !text.Contains(AppState.GetStrings().Title))
                {
                    Logger.LogWarning(string.Format(StringTable.Get(746937538), this.applicationItems[i].Name, this.applicationItems[i].Description));
                    lock (this)
                    {
                        AppManager.GetInstance().CloseApplication(this.applicationItems[i].Handle);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionDetails(ex, StringTable.Get(746937374));
        }
    }

    /// <summary>
    /// Removes the submenu items from the last one backward, unhooking the click handler from each,
    /// and disables the menu. With clearItems true it also drops the cached list, so the next
    /// pop-up reads the running applications again.
    /// </summary>
    private void ClearApplicationsMenu(bool clearItems)
    {
        try
        {
            if (this.applicationsMenuItem != null)
            {
                while (this.applicationsMenuItem.MenuItems.Count > 0)
                {
                    this.applicationsMenuItem.MenuItems[this.applicationsMenuItem.MenuItems.Count - 1].Click -= new EventHandler(this.OnApplicationItemClicked);
                    this.applicationsMenuItem.MenuItems.RemoveAt(this.applicationsMenuItem.MenuItems.Count - 1);
                }
            }
            this.applicationsMenuItem.Enabled = false;
            if (clearItems)
            {
                this.applicationItems = null;
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionDetails(ex, StringTable.Get(746937468));
        }
    }

    /// <summary>
    /// Returns without action when already running, or when batteryState is nonzero, in which case
    /// the battery level is logged.
    /// </summary>
    private void StartMonitoring()
    {
        if (this.isRunning)
        {
            return;
        }
        if (this.batteryState != 0)
        {
            Logger.LogInfo(string.Format(StringTable.Get(746937436), AlarmSelector.GetBatteryLevel()));
            return;
        }
        this.tickCount = 0;
        // Gesture intervals in ticks, by integer division. With SensorReadInMs 100 they are 20
        // ticks (2 s) and 25 ticks (2.5 s); with 300 they are 6 and 8. A SensorReadInMs of 0
        // throws DivideByZeroException here.
        this.shortIntervalTicks = 2000 / AppState.GetSettings().SensorReadInMs;
        this.longIntervalTicks = 2500 / AppState.GetSettings().SensorReadInMs;
        this.flipUpUntilTick = 0;
        this.flipDownUntilTick = 0;
        // While timeoutMinutes stays positive, each recorded minute is tagged Timeout and marked
        // awake.
        this.timeoutMinutes = AppState.GetSettings().TimeOutMinutes;
        this.elapsedTime = TimeSpan.Zero;
        this.skipDriftCheck = false;
        this.isFirstSample = true;
        // An existing sleepData is kept, so a restart continues the same recording. In mode 100
        // InitXML replaces it, and a null result ends the start here. StopMonitoring returns at
        // once in that case, since isRunning is still false.
        if (this.sleepData == null)
        {
            this.sleepData = new SensorItems(AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime);
            this.sleepData.StartTime = DateTime.Now;
            if (this.screenMode == 100)
            {
                this.sleepData = this.sleepData.InitXML(this.isRecording);
                if (this.sleepData == null)
                {
                    this.StopMonitoring(false);
                    return;
                }
            }
        }
        // Outside mode 100 the current power state flags are kept and power is forced on.
        if (this.screenMode != 100)
        {
            this.powerState = AlarmSelector.GetPowerStateFlags();
            AlarmSelector.ForcePowerOn();
        }
        Logger.LogWarning(StringTable.Get(746938289));
        // When no sensor opens, the error count rises and three beeps sound. Outside mode 100 the
        // user is told, and unless GSensorID is already -1 is asked whether to disable it
        // (GSensorID -1, then saved). Monitoring still starts, and each tick then reads zero
        // acceleration.
        this.sensor = SensorRegistry.Open(AppState.GetSettings().GSensorID);
        if (this.sensor == null)
        {
            Logger.ErrorCount++;
            AlarmSelector.Beep();
            AlarmSelector.Beep();
            AlarmSelector.Beep();
            Logger.LogInfo(StringTable.Get(746938275));
            if (this.screenMode != 100)
            {
                AppState.DialogTimestamp = DateTime.Now.Ticks;
                long stamp = AppState.DialogTimestamp;
                MessageBox.Show(string.Format(AppState.GetStrings().xNoSensorFound, AppState.GetSettings().GSensorID), AppState.GetStrings().Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                // AppState.DialogTimestamp is stamped before each dialog. If the stamp changed while a
                // dialog was open, another dialog was shown over this one, so the sensor is not
                // disabled and monitoring stops instead.
                if (stamp == AppState.DialogTimestamp && AppState.GetSettings().GSensorID != -1)
                {
                    AppState.DialogTimestamp = DateTime.Now.Ticks;
                    stamp = AppState.DialogTimestamp;
                    if (MessageBox.Show(AppState.GetStrings().qDisableSensor, AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        if (stamp == AppState.DialogTimestamp)
                        {
                            AppState.GetSettings().GSensorID = -1;
                            AppState.GetSettings().Save();
                        }
                        else
                        {
                            this.StopMonitoring(false);
                            return;
                        }
                    }
                }
            }
        }
        else
        {
            Logger.LogInfo(string.Format(StringTable.Get(746938244), this.sensor.GetAcceleration().ToString()));
        }
        // Any earlier timer is disposed so that only one timer drives OnSampleTimerTick.
        DisposeExtensions.DisposeIfNeeded(this.sampleTimer);
        this.sampleTimer = new Timer();
        this.sampleTimer.Interval = AppState.GetSettings().SensorReadInMs;
        this.sampleTimer.Tick += new EventHandler(this.OnSampleTimerTick);
        this.sampleTimer.Enabled = true;
        RegistryKey registryKey = null;
        object keyValue = null;
        // The device name is built from two values of the first registry key plus a suffix. A
        // result other than 5 characters is replaced by a fixed name. The D0 requirement keeps
        // that device at full power until StopMonitoring releases the handle.
        registryKey = Registry.LocalMachine.OpenSubKey(StringTable.Get(746938353));
        if (registryKey != null)
        {
            string deviceName = string.Empty;
            keyValue = registryKey.GetValue(StringTable.Get(746938326));
            Logger.LogWarning(string.Format(StringTable.Get(746938309), keyValue.ToString()));
            deviceName += keyValue.ToString();
            keyValue = registryKey.GetValue(StringTable.Get(746938138));
            Logger.LogWarning(string.Format(StringTable.Get(746938126), keyValue.ToString()));
            deviceName += keyValue.ToString();
            deviceName += StringTable.Get(746938204);
            if (deviceName.Length != 5)
            {
                Logger.LogWarning(string.Format(StringTable.Get(746938196), deviceName));
                deviceName = StringTable.Get(746938042);
            }
            this.powerRequirementHandle = AlarmSelector.SetPowerRequirement(deviceName, AlarmSelector.DevicePowerState.D0, 4097u, null, 0ul);
            Logger.LogWarning(string.Format(StringTable.Get(746938030), this.powerRequirementHandle.ToString(), deviceName));
            registryKey.Close();
        }
        else
        {
            // Without the first key, a second key is tried, and its first value is upper-cased.
            // When the built name differs from a fixed name, a third requirement is added for that
            // fixed name. Without either key, only the fallback name is requested.
            registryKey = Registry.LocalMachine.OpenSubKey(StringTable.Get(746938003));
            if (registryKey != null)
            {
                string deviceName = string.Empty;
                keyValue = registryKey.GetValue(StringTable.Get(746938326));
                Logger.LogWarning(string.Format(StringTable.Get(746938100), keyValue.ToString()));
                deviceName += keyValue.ToString();
                keyValue = registryKey.GetValue(StringTable.Get(746938138));
                Logger.LogWarning(string.Format(StringTable.Get(746938057), keyValue.ToString()));
                deviceName = string.Concat(deviceName.ToUpper(), keyValue.ToString());
                deviceName += StringTable.Get(746938204);
                if (deviceName.Length != 5)
                {
                    Logger.LogWarning(string.Format(StringTable.Get(746937891), deviceName));
                    deviceName = StringTable.Get(746937857);
                }
                this.secondPowerRequirementHandle = AlarmSelector.SetPowerRequirement(deviceName, AlarmSelector.DevicePowerState.D0, 4097u, null, 0ul);
                Logger.LogWarning(string.Format(StringTable.Get(746937973), this.secondPowerRequirementHandle.ToString(), deviceName));
                if (!deviceName.Equals(StringTable.Get(746937941)))
                {
                    Logger.LogWarning(string.Format(StringTable.Get(746937929), deviceName));
                    deviceName = StringTable.Get(746937941);
                    this.thirdPowerRequirementHandle = AlarmSelector.SetPowerRequirement(deviceName, AlarmSelector.DevicePowerState.D0, 4097u, null, 0ul);
                    Logger.LogWarning(string.Format(StringTable.Get(746936745), this.thirdPowerRequirementHandle.ToString(), deviceName));
                }
                registryKey.Close();
            }
            else
            {
                string deviceName = StringTable.Get(746937857);
                this.secondPowerRequirementHandle = AlarmSelector.SetPowerRequirement(deviceName, AlarmSelector.DevicePowerState.D0, 4097u, null, 0ul);
                Logger.LogWarning(string.Format(StringTable.Get(746936713), this.secondPowerRequirementHandle.ToString(), deviceName));
            }
        }
        // Sizes 2 and 9. The gap between their averages becomes the motion level on each tick.
        this.shortFilter = new SmoothingFilter(2);
        this.longFilter = new SmoothingFilter(9);
        // Outside mode 100 a media file is opened and played at volume 0.
        if (this.screenMode != 100)
        {
            this.mediaPlayer.SetVolume(0);
            this.mediaPlayer.OpenFileMedia(string.Concat(AppState.GetApplicationPath(), StringTable.Get(746936812)));
            this.mediaPlayer.StartMedia();
        }
        this.isRunning = true;
        this.isPickedUp = false;
        this.isRolling = false;
        this.UpdateStatusIcons(true);
        Logger.LogWarning(StringTable.Get(746936780));
        // The balloon is shown once at start, only while recording in mode 100 with interface 0
        // and the warning enabled. It appears when the alarm is at least
        // PowerWarningWhenAlarmInHours away and AlarmSelector.IsExternalPower() returns false.
        if (AppState.GetSettings().Interface == 0 && this.screenMode == 100 && !AppState.AlarmTriggered && this.isRecording && AppState.GetSettings().PowerWarningWhenAlarmInHours > 0 && AppState.GetSettings().LowBatteryLevel != 0)
        {
            // value.Hours is only the hours component, so an alarm 30 hours away gives 6.
            TimeSpan value = AppState.RingTime.Value - DateTime.Now;
            if (value.Hours >= AppState.GetSettings().PowerWarningWhenAlarmInHours && !AlarmSelector.IsExternalPower())
            {
                this.ShowBalloon(string.Format(AppState.GetStrings().nNoPowerLine, AppState.GetSettings().LowBatteryLevel, value.Hours), 180);
            }
        }
    }

    /// <summary>
    /// Replaces any earlier notification with a new non-critical one, shown for duration seconds
    /// (180 from StartMonitoring). Exceptions are swallowed.
    /// </summary>
    private void ShowBalloon(string text, int duration)
    {
        try
        {
            DisposeExtensions.DisposeIfNeeded(this.balloonNotification);
            this.balloonNotification = new Notification();
            this.balloonNotification.Caption = AppState.GetStrings().Title;
            this.balloonNotification.Text = text;
            this.balloonNotification.InitialDuration = duration;
            this.balloonNotification.Critical = false;
            this.balloonNotification.Visible = true;
            this.balloonNotification.BalloonChanged += new BalloonChangedEventHandler(this.OnBalloonChanged);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Hides the notification once its balloon is no longer shown.
    /// </summary>
    private void OnBalloonChanged(object sender, BalloonChangedEventArgs e)
    {
        try
        {
            if (!e.Visible)
            {
                this.balloonNotification.Visible = false;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Writes the message under a current-user key made from a prefix and AppState.ProgramId. An
    /// empty string clears it.
    /// </summary>
    private void SetPendingMessage(string message)
    {
        AlarmSelector.WriteRegistryString(Registry.CurrentUser, StringTable.Get(746934753) + AppState.ProgramId, StringTable.Get(746936632), ref message);
    }

    /// <summary>
    /// Reads the pending message into pendingMessage and clears it in the registry, so the message
    /// is shown only once.
    /// </summary>
    private void LoadPendingMessage()
    {
        this.pendingMessage = string.Empty;
        AlarmSelector.ReadRegistryString(Registry.CurrentUser, StringTable.Get(746934753) + AppState.ProgramId, StringTable.Get(746936632), ref this.pendingMessage);
        if (this.pendingMessage.Length > 0)
        {
            this.SetPendingMessage(string.Empty);
        }
    }

    /// <summary>
    /// Runs every SensorReadInMs while monitoring, in this order. First come the timing checks, the
    /// sensor read and the optional drift skip. Then orientation and tilt gestures run, which may
    /// snooze and end the tick. Next are the motion level, the sound ramp and ProcessAlarmTime,
    /// then recording of the current minute and the smart wake-up check. The low-battery stop comes
    /// last.
    /// </summary>
    private void OnSampleTimerTick(object sender, EventArgs e)
    {
        if (this.isSuspended)
        {
            Logger.LogDebug(string.Format(StringTable.Get(746936608), this.errorCode));
            return;
        }
        if (!this.isRunning)
        {
            return;
        }
        bool secondChanged = false;
        int second = DateTime.Now.Second;
        // After nextCheckTick, a jump of more than one second between ticks (a 59 to 0 step
        // excepted) is taken as a gap. Its length since the last tick is added to elapsedTime and
        // logged; for example, second 10 followed by second 13 is logged.
        if (second != this.lastSecond)
        {
            if (this.tickCount > this.nextCheckTick)
            {
                if (this.lastSecond != 59 || second != 0)
                {
                    if (second - 1 != this.lastSecond)
                    {
                        TimeSpan timeSpan = DateTime.Now - this.lastSampleTime;
                        this.elapsedTime += timeSpan;
                        Logger.LogInfo(string.Format(StringTable.Get(746936581), timeSpan, this.tickCount.ToString()));
                    }
                }
            }
            secondChanged = true;
        }
        this.lastSecond = second;
        this.lastSampleTime = DateTime.Now;
        this.tickCount++;
        // Wraps after 1,000,000 ticks and moves nextCheckTick to shortIntervalTicks, so gesture
        // handling waits until the count passes it again.
        if (this.tickCount > 1000000)
        {
            this.tickCount = 0;
            this.nextCheckTick = this.shortIntervalTicks;
        }
        this.eventKind = AppState.SleepEvent.None;
        this.motionLevel = 0;
        // Outside mode 100 the system and shell idle timers are reset once per new second.
        if (this.screenMode != 100)
        {
            if (secondChanged)
            {
                AlarmSelector.ResetIdleTimer();
                AlarmSelector.ResetShellIdleTimer();
            }
        }
        Acceleration reading;
        if (this.sensor != null)
        {
            reading = this.sensor.GetAcceleration();
        }
        else
        {
            reading = new Acceleration(0d, 0d, 0d);
        }
        // Offsets X and Y by 11 each and sums them, so Z plays no part. For example, X 1.5 and Y
        // -2.0 give 21.5.
        float magnitude = (float)reading.GetX() + 11f + (float)reading.GetY() + 11f;
        // When GSensorAdjustment is 1, the sensor is read two more times. If the first magnitude
        // exceeds both later ones, the drift is logged and the tick is skipped. skipDriftCheck is set
        // afterwards, so this test runs at most once until it is reset.
        if (!this.skipDriftCheck && this.sensor != null && AppState.GetSettings().GSensorAdjustment == 1)
        {
            Acceleration secondReading = this.sensor.GetAcceleration();
            float secondMagnitude = (float)secondReading.GetX() + 11f + (float)secondReading.GetY() + 11f;
            float drift = 0f;
            if (magnitude > secondMagnitude)
            {
                drift = drift + magnitude - secondMagnitude;
                Acceleration thirdReading = this.sensor.GetAcceleration();
                float thirdMagnitude = (float)thirdReading.GetX() + 11f + (float)thirdReading.GetY() + 11f;
                if (magnitude > thirdMagnitude)
                {
                    drift = drift + magnitude - thirdMagnitude;
                    Logger.LogWarning(string.Format(StringTable.Get(746936674), drift.ToString(StringTable.Get(746936651))));
                    this.skipDriftCheck = true;
                    return;
                }
            }
        }
        // Only the short filter takes every tick. The long filter is fed further down, on the
        // recording path only.
        if (this.shortFilter != null && this.longFilter != null)
        {
            this.shortFilter.AddValue(magnitude);
        }
        SensorItems.SensorItem sensorItem = null;
        // The minute's item is fetched only when recording or outside mode 100, the same condition
        // as the recording block below.
        if (this.isRecording || this.screenMode != 100)
        {
            sensorItem = this.GetCurrentSensorItem();
        }
        bool pickedUp = false;
        this.isRolling = false;
        // Z above 3 means face up and below -3 means face down. Between those values the last
        // orientation is kept.
        if (reading.GetZ() > 3d)
        {
            this.isFacingDown = false;
        }
        if (reading.GetZ() < -3d)
        {
            this.isFacingDown = true;
        }
        // A change is acted on only after nextCheckTick, or on the first sample. With 100 ms
        // ticks, a face-down at tick 0 sets nextCheckTick to 20 and flipUpUntilTick to 25. Turning
        // back up by tick 25 is then handled at tick 21 as a flip gesture.
        if (this.isFacingDown != this.wasFacingDown || this.isFirstSample)
        {
            if (this.tickCount > this.nextCheckTick || this.isFirstSample)
            {
                if (this.isFacingDown)
                {
                    Logger.LogWarning(StringTable.Get(746936503));
                    if (this.tickCount <= this.flipDownUntilTick && this.TrySnoozeOnFlip(StringTable.Get(746936482)))
                    {
                        return;
                    }
                    this.flipUpUntilTick = this.tickCount + this.longIntervalTicks;
                    if (this.screenMode == 100)
                    {
                        this.HandleFacingDown();
                    }
                    this.nextCheckTick = this.tickCount + this.shortIntervalTicks;
                }
                else
                {
                    Logger.LogWarning(StringTable.Get(746936457));
                    if (this.tickCount <= this.flipUpUntilTick && this.TrySnoozeOnFlip(StringTable.Get(746936570)))
                    {
                        return;
                    }
                    this.flipDownUntilTick = this.tickCount + this.longIntervalTicks;
                }
                // Updated only when the change was acted on, so a change seen before nextCheckTick
                // is handled on a later tick.
                this.wasFacingDown = this.isFacingDown;
            }
        }
        // Rolling means X above 5 while face up.
        if (!this.isFacingDown && reading.GetX() > 5d)
        {
            this.isRolling = true;
        }
        else
        {
            this.isRolling = false;
        }
        if (Math.Abs(reading.GetX()) > 15d && this.TrySnoozeOnTilt(StringTable.Get(746936545)))
        {
            return;
        }
        if (Math.Abs(reading.GetY()) > 15d && this.TrySnoozeOnTilt(StringTable.Get(746936528)))
        {
            return;
        }
        // Y above 5 while face up counts as picked up. The log and HandlePickedUp then wait three
        // short intervals, which is 60 ticks (6 s) at 100 ms.
        if (!this.isFacingDown && reading.GetY() > 5d)
        {
            pickedUp = true;
            this.isPickedUp = true;
            if (this.tickCount > this.nextCheckTick)
            {
                Logger.LogWarning(StringTable.Get(746936518));
                if (this.screenMode == 100)
                {
                    this.HandlePickedUp();
                }
                this.nextCheckTick = this.tickCount + 3 * this.shortIntervalTicks;
            }
        }
        else
        {
            this.isPickedUp = false;
        }
        this.UpdateStatusIcons(false);
        // The gap between the two filter averages, times 100 and truncated; averages of 22.5 and
        // 22.25 give 25. It counts as movement only when above GSensorSensitivityLevel.
        float difference = Math.Abs(this.shortFilter.Avg() - this.longFilter.Avg()) * 100f;
        this.motionLevel = (int)difference;
        int excess = this.motionLevel - AppState.GetSettings().GSensorSensitivityLevel;
        bool isMoving = excess > 0;
        // skipDriftCheck follows the movement result, so the drift check above runs again only after a
        // tick with no movement.
        this.skipDriftCheck = isMoving;
        if (this.eventKind == AppState.SleepEvent.None)
        {
            if (isMoving)
            {
                this.eventKind = AppState.SleepEvent.IsMoving;
            }
        }
        // motionScore rises by 5 per moving tick up to 10 and falls by 1 otherwise. The button
        // text, volume and colour return only at 0, so after a peak of 10 it takes ten still
        // ticks.
        if (this.screenMode != 100)
        {
            if (isMoving || pickedUp)
            {
                this.LeftButton.Text = string.Format(StringTable.Get(746936365), this.motionLevel, AppState.GetStrings().cGreatherThen, AppState.GetSettings().GSensorSensitivityLevel);
                this.mediaPlayer.SetVolume(-1);
                this.SetDefaultTextColor();
                this.motionScore += 5;
                if (this.motionScore > 10)
                {
                    this.motionScore = 10;
                }
            }
            else
            {
                this.motionScore--;
                if (this.motionScore <= 0)
                {
                    this.LeftButton.Text = AppState.GetStrings().BtnHome;
                    this.mediaPlayer.SetVolume(0);
                    this.SetSelectedTextColor();
                    this.motionScore = 0;
                }
            }
        }
        this.RaiseSoundLevel(secondChanged);
        // A pick-up in mode 100 restores timeoutMinutes from settings when it is 0 or less.
        if (this.screenMode == 100)
        {
            if (pickedUp)
            {
                this.userInputPending = true;
                if (this.timeoutMinutes <= 0)
                {
                    this.timeoutMinutes = AppState.GetSettings().TimeOutMinutes;
                }
            }
        }
        // A true result ends the tick before anything is recorded.
        if (this.ProcessAlarmTime())
        {
            Logger.LogWarning(StringTable.Get(746936326));
            return;
        }
        if (this.isRecording || this.screenMode != 100)
        {
            if (AppState.AlarmTriggered)
            {
                if (this.alarmPhase == 1)
                {
                    this.eventKind = AppState.SleepEvent.WakeUp;
                    sensorItem.Event = StringExtensions.AppendListItem(sensorItem.Event, this.eventKind.ToString());
                }
                if (this.alarmPhase == 2)
                {
                    this.eventKind = AppState.SleepEvent.Alarm;
                    sensorItem.Event = StringExtensions.AppendListItem(sensorItem.Event, this.eventKind.ToString());
                }
            }
            // The first sample, a pick-up or a positive timeoutMinutes mark the minute fully awake
            // (Phase = AwakeInMs) and append the matching event.
            if (this.isFirstSample)
            {
                sensorItem.Phase = AppState.GetSettings().AwakeInMs;
                this.eventKind = AppState.SleepEvent.Start;
                sensorItem.Event = StringExtensions.AppendListItem(sensorItem.Event, this.eventKind.ToString());
            }
            if (pickedUp)
            {
                sensorItem.Phase = AppState.GetSettings().AwakeInMs;
                this.eventKind = AppState.SleepEvent.IsPickedUp;
                sensorItem.Event = StringExtensions.AppendListItem(sensorItem.Event, this.eventKind.ToString());
            }
            if (this.timeoutMinutes > 0)
            {
                sensorItem.Phase = AppState.GetSettings().AwakeInMs;
                this.eventKind = AppState.SleepEvent.Timeout;
                sensorItem.Event = StringExtensions.AppendListItem(sensorItem.Event, this.eventKind.ToString());
            }
            // Once the timeout and extra minutes are both over, a minute at AwakeInMs that lists
            // Timeout drops back to SensorReadInMs.
            if (this.extraMinutes == 0 && this.timeoutMinutes == 0 && sensorItem.Phase == AppState.GetSettings().AwakeInMs && StringExtensions.ContainsListItem(sensorItem.Event, AppState.SleepEvent.Timeout.ToString()))
            {
                sensorItem.Phase = AppState.GetSettings().SensorReadInMs;
            }
            // Each moving tick adds SensorReadInMs while the phase is below AwakeInMs, and feeds
            // the long filter one extra value.
            if (isMoving && sensorItem.Phase < AppState.GetSettings().AwakeInMs)
            {
                sensorItem.Phase += AppState.GetSettings().SensorReadInMs;
                this.longFilter.AddValue(magnitude);
            }
            // The clamp keeps a grown phase just under fully awake. With AwakeInMs 3000 and 100 ms
            // reads, 2950 becomes 3050 and is set to 2990. A phase of exactly AwakeInMs is left as
            // it is.
            if (sensorItem.Phase > AppState.GetSettings().AwakeInMs)
            {
                sensorItem.Phase = AppState.GetSettings().AwakeInMs - 10;
            }
            this.longFilter.AddValue(magnitude);
            // In phaseStage 1 this sets lastPeriod to the first entry's minute, so it differs from
            // the current minute and the check below runs.
            if (this.sleepData.Entries.Count > 2 && this.phaseStage == 1)
            {
                this.lastPeriod = this.sleepData.Entries[0].Period;
            }
            // Smart wake-up runs once per new minute. It needs mode 100, recording, no alarm yet,
            // batteryState 0, more than two entries and WakeUpMode 1. The entry before the last is
            // the one examined.
            if (this.screenMode == 100 && this.lastPeriod != sensorItem.Period && this.alarmPhase == 0 && !AppState.AlarmTriggered && this.isRecording && this.batteryState == 0 && this.sleepData.Entries.Count > 2 && AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].WakeUpMode == 1)
            {
                int lastIndex = this.sleepData.Entries.Count - 2;
                // Stage 1 moves the alarm to four minutes from now, to the minute, in RingTime, in
                // the recording and in the saved alarm, then goes on to stage 2.
                if (this.phaseStage == 1)
                {
                    this.phaseStage = 2;
                    AppState.RingTime = SensorItems.GetDateTimeMinute(DateTime.Now.AddMinutes(4.0));
                    this.sleepData.AlarmTime = SensorItems.GetDateTimeMinute(DateTime.Now.AddMinutes(4.0));
                    AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime = SensorItems.GetDateTimeMinute(DateTime.Now.AddMinutes(4.0));
                }
                // The window runs from PhaseMinutes before the alarm up to, but not including, the
                // alarm. For an alarm at 7:00 with PhaseMinutes 30, the examined entry must fall
                // between 6:30 and 6:59.
                DateTime phaseStart = this.sleepData.AlarmTime.AddMinutes(-AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].PhaseMinutes);
                if (this.sleepData.Entries[lastIndex].Period.CompareTo(phaseStart) >= 0)
                {
                    if (this.sleepData.Entries[lastIndex].Period.CompareTo(this.sleepData.AlarmTime) < 0)
                    {
                        // The smoothed copy supplies the mean phase, the fall-asleep index and the
                        // last-peak index. A negative index skips the wake-up test.
                        SensorItems sensorItems = this.sleepData.Smooth();
                        this.sleepData.MeanPhaseInMs = sensorItems.MeanPhaseInMs;
                        int itmFellASleep = sensorItems.GetItmFellASleep();
                        int itmLastPeak = sensorItems.GetItmLastPeak();
                        // In stage 2 with more than three entries, the indexes are forced to 0 and
                        // three from the end of the smoothed copy. Their phases are set to 3000
                        // and 3001, and entry 0 is tagged Sleep. With three entries or fewer,
                        // three beeps sound instead.
                        if (this.phaseStage == 2)
                        {
                            if (this.sleepData.Entries.Count > 3)
                            {
                                itmFellASleep = 0;
                                itmLastPeak = sensorItems.Entries.Count - 3;
                                sensorItems.Entries[itmLastPeak].Phase = 3000;
                                this.sleepData.Entries[lastIndex].Phase = 3001;
                                this.sleepData.Entries[itmFellASleep].Event = StringExtensions.AppendListItem(this.sleepData.Entries[itmFellASleep].Event, AppState.SleepEvent.Sleep.ToString());
                            }
                            else
                            {
                                AlarmSelector.Beep();
                                AlarmSelector.Beep();
                                AlarmSelector.Beep();
                            }
                        }
                        // At the first minute of the window, the fall-asleep entry is tagged Sleep
                        // and the examined entry WakeUpStart.
                        if (this.sleepData.Entries[lastIndex].Period.CompareTo(phaseStart) == 0)
                        {
                            if (itmFellASleep != -1)
                            {
                                this.sleepData.Entries[itmFellASleep].Event = StringExtensions.AppendListItem(this.sleepData.Entries[itmFellASleep].Event, AppState.SleepEvent.Sleep.ToString());
                            }
                            this.sleepData.Entries[lastIndex].Event = StringExtensions.AppendListItem(this.sleepData.Entries[lastIndex].Event, AppState.SleepEvent.WakeUpStart.ToString());
                        }
                        if (itmFellASleep >= 0 && itmLastPeak >= 0)
                        {
                            // Wake-up fires when the examined minute's phase is above the last
                            // peak's and below AwakeInMs. alarmPhase becomes 1, the snooze is
                            // zeroed and TriggerWakeUp runs, and the tick ends there.
                            if (this.sleepData.Entries[lastIndex].Phase > sensorItems.Entries[itmLastPeak].Phase && this.sleepData.Entries[lastIndex].Phase < AppState.GetSettings().AwakeInMs)
                            {
                                this.sleepData.Entries[lastIndex].Event = StringExtensions.AppendListItem(this.sleepData.Entries[lastIndex].Event, AppState.SleepEvent.WakeUp.ToString());
                                Logger.LogDebug(string.Format(StringTable.Get(746936424), lastIndex, this.sleepData.Entries[lastIndex].ToString(), itmLastPeak, sensorItems.Entries[itmLastPeak].ToString()));
                                this.alarmPhase = 1;
                                this.snoozeMinutes = 0;
                                this.TriggerWakeUp();
                                return;
                            }
                            Logger.LogDebug(string.Format(StringTable.Get(746937269), lastIndex, this.sleepData.Entries[lastIndex].ToString(), itmLastPeak, sensorItems.Entries[itmLastPeak].ToString()));
                        }
                        else
                        {
                            Logger.LogDebug(string.Format(StringTable.Get(746937216), itmFellASleep, itmLastPeak));
                        }
                    }
                }
                // Storing the minute limits the check to once per minute.
                this.lastPeriod = sensorItem.Period;
            }
            // One line per tick, logged at info level outside mode 100 and at trace level in mode
            // 100.
            string text = string.Format(StringTable.Get(746937297), new object[]
            {
                this.tickCount.ToString(StringTable.Get(746937122)),
                reading.GetX().ToString(StringTable.Get(746936651)),
                reading.GetY().ToString(StringTable.Get(746936651)),
                reading.GetZ().ToString(StringTable.Get(746936651)),
                this.motionLevel.ToString(),
                sensorItem.Phase.ToString(),
                (sensorItem.Event == null) ? string.Empty : sensorItem.Event.ToString()
            });
            if (this.screenMode != 100)
            {
                Logger.LogInfo(text);
            }
            else
            {
                Logger.LogTrace(text);
            }
        }
        // Cleared only when the tick reaches this point, so an early return marks the next tick as
        // the start again.
        this.isFirstSample = false;
        // batteryState 1 stops monitoring, ends recording and leaves a pending low-battery
        // message. Setting it to 2 stops this from repeating, and StartMonitoring refuses to start
        // while it is nonzero.
        if (this.batteryState == 1)
        {
            this.StopMonitoring(false);
            this.isRecording = false;
            this.SetPendingMessage(string.Format(AppState.GetStrings().nBatteryLow, AppState.GetSettings().LowBatteryLevel, DateTime.Now));
            this.batteryState = 2;
        }
    }

    /// <summary>
    /// Raises the ringing sound's level by one step in a new second.
    /// </summary>
    private void RaiseSoundLevel(bool secondChanged)
    {
        // Acts only in mode 100 below a nonzero target. Each new second adds levelTarget /
        // rampSteps, capped at the target, so a target of 100 with 4 steps goes 25, 50, 75, 100. A
        // rampSteps of 0 or less jumps straight to the target.
        if (this.screenMode == 100 && this.levelCurrent < this.levelTarget)
        {
            if (secondChanged && this.levelTarget != 0.0)
            {
                if (this.rampSteps > 0)
                {
                    this.levelCurrent += this.levelTarget / this.rampSteps;
                }
                else
                {
                    this.levelCurrent = this.levelTarget;
                }
                Logger.LogDebug(string.Format(StringTable.Get(746936349), this.levelCurrent, this.levelTarget));
                if (this.levelCurrent > this.levelTarget)
                {
                    this.levelCurrent = this.levelTarget;
                }
                this.mediaPlayer.SetVolume((int)this.levelCurrent);
            }
        }
    }

    /// <summary>
    /// Finds the current minute's item in sleepData. When there is none, a new item with Phase 0
    /// for that minute is appended and LastMove is returned.
    /// </summary>
    private SensorItems.SensorItem GetCurrentSensorItem()
    {
        SensorItems.SensorItem sensorItem = null;
        DateTime minute = SensorItems.GetDateTimeMinute(DateTime.Now);
        if (this.sleepData != null)
        {
            sensorItem = this.sleepData.Find(minute);
        }
        if (sensorItem == null)
        {
            sensorItem = new SensorItems.SensorItem();
            sensorItem.Period = minute;
            sensorItem.Phase = 0;
            this.sleepData.Entries.Add(sensorItem);
            sensorItem = this.sleepData.LastMove;
        }
        return sensorItem;
    }

    /// <summary>
    /// Returns unless running. Releases the sensor, the timer and each power requirement handle,
    /// logging any release error. In mode 100 while recording, it finalizes and charts the data
    /// when there is more than one entry, then clears sleepData.
    /// </summary>
    private void StopMonitoring(bool stoppedByUser)
    {
        if (!this.isRunning)
        {
            return;
        }
        this.isPickedUp = false;
        this.isRolling = false;
        this.UpdateStatusIcons(true);
        Logger.LogWarning(StringTable.Get(746937110));
        if (this.elapsedTime != TimeSpan.Zero)
        {
            Logger.LogInfo(string.Format(StringTable.Get(746937213), this.elapsedTime));
        }
        if (this.screenMode != 100)
        {
            this.mediaPlayer.StopMedia();
        }
        if (this.sensor != null)
        {
            this.sensor.Dispose();
            this.sensor = null;
        }
        if (this.sampleTimer != null)
        {
            // Unhooked before disposal so no further tick reaches OnSampleTimerTick.
            this.sampleTimer.Tick -= new EventHandler(this.OnSampleTimerTick);
            this.sampleTimer.Enabled = false;
            this.sampleTimer.Dispose();
            this.sampleTimer = null;
        }
        this.isRunning = false;
        try
        {
            if (this.powerRequirementHandle != IntPtr.Zero)
            {
                AlarmSelector.ReleasePowerRequirement(this.powerRequirementHandle);
                this.powerRequirementHandle = IntPtr.Zero;
            }
            if (this.secondPowerRequirementHandle != IntPtr.Zero)
            {
                AlarmSelector.ReleasePowerRequirement(this.secondPowerRequirementHandle);
                this.secondPowerRequirementHandle = IntPtr.Zero;
            }
            if (this.thirdPowerRequirementHandle != IntPtr.Zero)
            {
                AlarmSelector.ReleasePowerRequirement(this.thirdPowerRequirementHandle);
                this.thirdPowerRequirementHandle = IntPtr.Zero;
            }
        }
        catch (Exception ex)
        {
            Logger.LogInfo(string.Format(StringTable.Get(746937180), ex.Message));
        }
        if (this.screenMode == 100 && this.sleepData != null && this.isRecording)
        {
            if (this.sleepData.Entries.Count > 1)
            {
                this.sleepData.Entries[this.sleepData.Entries.Count - 1].Phase = AppState.GetSettings().AwakeInMs;
                // Low battery takes precedence over a user stop. The chosen event replaces the
                // last entry's event list.
                if (this.batteryState > 0)
                {
                    this.sleepData.Entries[this.sleepData.Entries.Count - 1].Event = AppState.SleepEvent.LowBatteryLevel.ToString();
                }
                else if (stoppedByUser)
                {
                    this.sleepData.Entries[this.sleepData.Entries.Count - 1].Event = AppState.SleepEvent.Stop.ToString();
                }
                else
                {
                    this.sleepData.Entries[this.sleepData.Entries.Count - 1].Event = AppState.SleepEvent.Awake.ToString();
                }
                this.sleepData.SaveAsXML(true, DateTime.Now);
                // The chart kind comes from DefaultChart. Sensor overrides Sleep, and WakeUp wins
                // when neither is listed or when WakeUp itself is listed, and only then is the
                // data smoothed. For example, a list with both Sleep and WakeUp charts WakeUp.
                bool hideTop = false;
                bool chartChosen = false;
                this.chartDetail = AppState.ChartDetail.Normal;
                this.chartKind = AppState.ChartKind.WakeUp;
                if (StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937010) + AppState.ChartKind.Sleep.ToString()))
                {
                    chartChosen = true;
                    this.chartKind = AppState.ChartKind.Sleep;
                }
                if (StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937010) + AppState.ChartKind.Sensor.ToString()))
                {
                    chartChosen = true;
                    this.chartKind = AppState.ChartKind.Sensor;
                }
                if (!chartChosen || StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937010) + AppState.ChartKind.WakeUp.ToString()))
                {
                    chartChosen = true;
                    this.chartKind = AppState.ChartKind.WakeUp;
                    this.sleepData = this.sleepData.Smooth();
                }
                if (StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937010) + AppState.ChartDetail.Detailed.ToString()))
                {
                    this.chartDetail = AppState.ChartDetail.Detailed;
                }
                // A separate list entry sets hideTop for SaveSleepChart.
                if (StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937002)))
                {
                    hideTop = true;
                }
                SleepChartPainter.SaveSleepChart(this.sleepData, (int)this.chartKind, (int)this.chartDetail, hideTop);
            }
            this.sleepData = null;
        }
        // The filters are dropped here, and StartMonitoring creates new ones.
        this.shortFilter = null;
        this.longFilter = null;
        Logger.LogWarning(StringTable.Get(746936984));
    }
}
