/*
 * Runs the home screen of the alarm settings form. It rebuilds the main touch list and the page-id
 * table, themes and sizes the controls, and handles app activation, deactivation, closing and
 * resource release. Most branches key off shared state: screenMode (1 main list, 2 a page, 3 an
 * editor, 100 the alarm screen), pageIds, which maps a row or currentPage to a page id, and
 * pageState. List selections only record an index and start actionTimer, and OnActionTimerTick
 * then opens the page. Modal prompts save AppState.DialogTimestamp and compare it afterwards, so a
 * prompt whose stamp was replaced does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.TransparentControls;
using Ionic.Zip;
using mirabyte.Mobile.TouchControls;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Status;
using SleepSense;
using WMPLib;
using System.IO;

public sealed partial class AlarmSettingsForm : TForm
{
	/// <summary>
	/// Timers are off while the screen is rebuilt. The paths that finish in this method turn them
	/// back on, while the alarm-screen paths return through ShowAlarmScreen without doing so here.
	/// </summary>
	private void LoadMainScreen(bool firstLoad)
	{
		this.EnableTimers(false);
		bool showList = true;
		// Reloads extraMinutes from TimeOutMinutes and sets userInputPending. The selection
		// handlers and the action timer set the same pair on each user action.
		extraMinutes = global::AppState.GetSettings().TimeOutMinutes;
		this.userInputPending = true;
		// Zeroing DialogTimestamp voids any prompt still open. Its caller compares the stamp it
		// saved with this value once the box returns, and stops if they differ (see the exit
		// prompt at the end).
		global::AppState.DialogTimestamp = 0L;
		// A triggered or suppressed alarm diverts to the alarm screen instead of the list. If the
		// alarm screen (mode 100) is already showing, the main screen is rebuilt normally.
		if (global::AppState.AlarmTriggered || alarmSuppressed)
		{
			if (screenMode != 100)
			{
				this.ShowAlarmScreen();
				return;
			}
		}
		// Skipped on the first call, since isInitialized is still false. Later calls compare the
		// global alarm stored in settings with AppState.GlobalAlarmNo, and a mismatch sets
		// alarmsDirty so RefreshLayout re-themes below.
		if (isInitialized)
		{
			int activeAlarm = global::AppState.GlobalAlarmNo;
			alarmIndex = global::AppState.GetSettings().GetGlobalAlarm();
			if (alarmIndex != activeAlarm)
			{
				alarmsDirty = true;
			}
		}
		isInitialized = true;
		// When starting straight into the alarm page, the menu is built hidden because page 100 is
		// shown instead.
		if (startWithAlarm)
		{
			showList = false;
		}
		this.CalculateVisibleItems();
		global::Logger.LogWarning(global::StringTable.Get(746936964));
		// screenMode 1 is the main list and pageState 1 its default sub-state. These are set
		// before BuildMainMenu and RefreshCurrentPage, which branch on screenMode.
		screenMode = 1;
		pageState = 1;
		ListSelectedIndex = -1;
		this.SuspendLayout();
		// Passing -1 and empty texts hides, clears and disables both soft-key buttons until the
		// real labels are set near the end.
		this.SetSoftKeyLabels(true, -1, string.Empty, -1, string.Empty);
		// RefreshLayout also clears alarmsDirty, so the re-theme runs once per change.
		if (alarmsDirty)
		{
			this.RefreshLayout(firstLoad);
		}
		this.BuildMainMenu(showList);
		// Checked again after the menu is built, because an alarm can trigger during the rebuild.
		// Layout is resumed before leaving.
		if (global::AppState.AlarmTriggered && screenMode != 100)
		{
			global::Logger.LogWarning(global::StringTable.Get(746937079));
			this.ShowAlarmScreen();
			base.ResumeLayout(false);
			return;
		}
		// startWithAlarm is one-shot. It is cleared, and page 100 opens directly, skipping the
		// page refresh, menu texts and soft keys below.
		if (startWithAlarm)
		{
			startWithAlarm = false;
			global::Logger.LogWarning(global::StringTable.Get(746937051));
			this.ShowPage(100);
			Cursor.Current = Cursors.Default;
			this.EnableTimers(true);
			base.ResumeLayout(false);
			return;
		}
		refreshCount = 0;
		this.RefreshCurrentPage(firstLoad);
		// Menu texts are reloaded from the string set on every pass, so a change of strings shows
		// up the next time the main screen loads.
		this.fileMenu.Text = global::AppState.GetStrings().Menu;
		this.exitMenuItem.Text = global::AppState.GetStrings().Exit;
		this.instructionsMenuItem.Text = global::AppState.GetStrings().Instructions;
		this.testMenuItem.Text = global::AppState.GetStrings().Test;
		this.alarmMenuItem.Text = global::AppState.GetStrings().Alarm;
		this.statisticsMenuItem.Text = global::AppState.GetStrings().Statistics;
		this.settingsMenuItem.Text = global::AppState.GetStrings().Settings;
		this.startMenuItem.Text = global::AppState.GetStrings().Start;
		this.Text = global::AppState.GetStrings().Title;
		base.Menu = this.mainMenuBar;
		// Exit gets tab index 1 and Start gets 2. Both are above 0, so SetSoftKeyLabels enables
		// and shows both buttons.
		this.SetSoftKeyLabels(true, 1, global::AppState.GetStrings().Exit, 2, global::AppState.GetStrings().Start);
		string iconFile = string.Empty;
		global::SleepSense.ApplicationTheme.SetThemeImageFile1(global::StringTable.Get(746936890), ref iconFile, true);
		this.IconButton.ImageFileIcon = iconFile;
		this.IconButton.Visible = true;
		this.IconButton.Enabled = true;
		base.ResumeLayout(false);
		// Reads Length directly, so pendingMessage must never be null; an empty string means no
		// message.
		if (pendingMessage.Length > 0)
		{
			// Clearing pendingMessage afterwards makes the message show only once.
			this.ShowBalloon(pendingMessage, 600);
			pendingMessage = string.Empty;
		}
		// The exit prompt is kept only when no alarm is triggered and AppState.RestartRequired is
		// set. Otherwise requireExit is cleared, and ReleaseResources later reads it too.
		if (global::AppState.AlarmTriggered || !global::AppState.RestartRequired)
		{
			requireExit = false;
		}
		Cursor.Current = Cursors.Default;
		this.EnableTimers(true);
		// The stamp guard covers a reload during the prompt. For example, the stamp T is saved and
		// the box opens; another LoadMainScreen sets the stamp to 0. When the box returns, T
		// differs from 0, so the form is neither saved nor closed.
		if (requireExit)
		{
			global::AppState.DialogTimestamp = DateTime.Now.Ticks;
			long timestamp = global::AppState.DialogTimestamp;
			MessageBox.Show(global::AppState.GetStrings().xRequireExit, global::AppState.GetStrings().Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			if (timestamp != global::AppState.DialogTimestamp)
			{
				return;
			}
			this.SaveCurrentState();
			base.Close();
		}
	}

	private void RefreshHomePage(bool firstLoad)
	{
	}

	/// <summary>
	/// Runs when the app comes to the foreground. Shell visibility follows IsEditing, the task bar
	/// is hidden, and the next check is scheduled shortIntervalTicks after the current tickCount.
	/// </summary>
	private void OnAppActivated(object sender, EventArgs e)
	{
		isForeground = true;
		// Everything below runs only while activationSuppressed is false.
		if (!activationSuppressed)
		{
			activationSuppressed = false;
			global::Logger.LogWarning(string.Format(global::StringTable.Get(746936874), global::AppState.GetStrings().Title));
			global::AlarmSelector.SetShellVisible(IsEditing);
			global::AlarmSelector.SetTaskBarVisible(false);
			this.userInputPending = true;
			this.nextCheckTick = this.tickCount + this.shortIntervalTicks;
			// A stored notification window is sent message 2, then passed to ShowWindow with 0,
			// and its handle is cleared. This happens once per stored handle.
			if (notificationWindow != System.IntPtr.Zero)
			{
				Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create(notificationWindow, 2, System.IntPtr.Zero, System.IntPtr.Zero);
				Microsoft.WindowsCE.Forms.MessageWindow.SendMessage(ref message);
				global::AlarmSelector.ShowWindow(notificationWindow, 0);
				notificationWindow = System.IntPtr.Zero;
			}
		}
	}

	/// <summary>
	/// Runs when the app loses the foreground. It pauses the sensors, makes the shell visible and
	/// schedules the next check the same way activation does.
	/// </summary>
	private void OnAppDeactivated(object sender, EventArgs e)
	{
		isForeground = false;
		this.PauseSensors(true);
		global::Logger.LogWarning(string.Format(global::StringTable.Get(746936845), global::AppState.GetStrings().Title));
		global::AlarmSelector.SetShellVisible(true);
		this.nextCheckTick = this.tickCount + this.shortIntervalTicks;
	}

	/// <summary>
	/// Subscribes to cradle-present changes. Each change runs RefreshLayout(false) through
	/// OnSystemStateChanged until ReleaseResources unhooks and disposes the monitor.
	/// </summary>
	private void InitSystemStateMonitor(object sender, EventArgs e)
	{
		this.cradleState = new SystemState(SystemProperty.CradlePresent);
		this.cradleState.Changed += new ChangeEventHandler(this.OnSystemStateChanged);
	}

	/// <summary>
	/// When isClosing is set, the timers and helper are torn down and the close goes ahead.
	/// Otherwise the close is cancelled and treated as the back action for the current screen. Only
	/// the main list (mode 1) saves its state and lets the close proceed. Other screen modes stay
	/// cancelled and nothing else happens.
	/// </summary>
	private void HandleFormClosing(object sender, CancelEventArgs e)
	{
		if (isClosing)
		{
			this.EnableTimers(false);
			// Each resource is unhooked and disposed, then set to null, so ReleaseResources skips
			// it later.
			if (updateTimer != null)
			{
				this.EnableTimers(false);
				updateTimer.Tick -= new System.EventHandler(this.OnUpdateTimerTick);
				updateTimer.Dispose();
				updateTimer = null;
			}
			if (helperResource != null)
			{
				helperResource.Dispose();
				helperResource = null;
			}
			if (actionTimer != null)
			{
				actionTimer.Enabled = false;
				actionTimer.Tick -= new System.EventHandler(this.OnActionTimerTick);
				actionTimer.Dispose();
				actionTimer = null;
			}
		}
		if (!isClosing)
		{
			e.Cancel = true;
			// For a page (mode 2): page ids 100, 101, 2 and 4 map to OnTestClicked, and 0 and 3 to
			// OnDoneClicked. Page 1 maps to OnStopClicked when pageState is 1, and to
			// OnToggleClicked otherwise.
			if (screenMode == 1)
			{
				this.SaveCurrentState();
				e.Cancel = false;
			}
			else if (screenMode == 2)
			{
				if (pageIds[currentPage] == 101)
				{
					this.OnTestClicked(sender, e);
				}
				if (pageIds[currentPage] == 100)
				{
					this.OnTestClicked(sender, e);
				}
				if (pageIds[currentPage] == 0)
				{
					this.OnDoneClicked(sender, e);
				}
				if (pageIds[currentPage] == 1)
				{
					if (pageState == 1)
					{
						this.OnStopClicked(sender, e);
					}
					else
					{
						this.OnToggleClicked(sender, e);
					}
				}
				if (pageIds[currentPage] == 2)
				{
					this.OnTestClicked(sender, e);
				}
				if (pageIds[currentPage] == 3)
				{
					this.OnDoneClicked(sender, e);
				}
				if (pageIds[currentPage] == 4)
				{
					this.OnTestClicked(sender, e);
				}
			}
			else if (screenMode == 3)
			{
				this.OnCancelClicked(sender, e);
			}
			else if (screenMode == 100)
			{
				this.OnAlarmCloseClicked(sender, e);
			}
		}
		// Logged on every close request, whether it was cancelled or not.
		global::Logger.LogWarning(global::StringTable.Get(746936950) + base.Name.ToString());
	}

	/// <summary>
	/// Every resource is null-checked before disposal and nulled afterwards, so a repeat call only
	/// redoes the power, key and shell steps at the end. The power mode from the PowerUsage setting
	/// is restored unless requireExit is still set. A pending RingTime then sets a second mode with
	/// -2.
	/// </summary>
	private void ReleaseResources(object sender, EventArgs e)
	{
		Cursor.Current = Cursors.WaitCursor;
		global::Logger.LogWarning(base.Name.ToString() + global::StringTable.Get(746936935));
		if (mediaPlayer != null)
		{
			mediaPlayer.Dispose();
			mediaPlayer = null;
		}
		if (this.cradleState != null)
		{
			this.cradleState.Changed -= new ChangeEventHandler(this.OnSystemStateChanged);
			this.cradleState.Dispose();
			this.cradleState = null;
		}
		if (updateTimer != null)
		{
			updateTimer.Tick -= new System.EventHandler(this.OnUpdateTimerTick);
			this.EnableTimers(false);
			updateTimer.Dispose();
			updateTimer = null;
		}
		if (helperResource != null)
		{
			helperResource.Dispose();
			helperResource = null;
		}
		if (actionTimer != null)
		{
			actionTimer.Enabled = false;
			actionTimer.Tick -= new System.EventHandler(this.OnActionTimerTick);
			actionTimer.Dispose();
			actionTimer = null;
		}
		if (batteryStateMonitor != null)
		{
			batteryStateMonitor.Changed -= new ChangeEventHandler(this.OnBatteryLevelChanged);
			batteryStateMonitor.Dispose();
			batteryStateMonitor = null;
		}
		if (!requireExit)
		{
			global::PowerController.SetPowerMode(false, global::AppState.GetSettings().PowerUsage);
		}
		// alarmIndex is reloaded from the settings' global alarm on teardown.
		alarmIndex = global::AppState.GetSettings().GetGlobalAlarm();
		global::AlarmSelector.SetKeysLocked(false);
		global::AlarmSelector.SetShellVisible(true);
		if (global::AppState.RingTime.HasValue)
		{
			global::PowerController.SetPowerMode(true, -2);
		}
	}

	private void OnBatteryLevelChanged(object sender, ChangeEventArgs e)
	{
		// NewValue from the battery monitor is cast to int and stored. It is logged, and then
		// CheckLowBattery decides the state.
		batteryLevel = (int)e.NewValue;
		global::Logger.LogWarning(string.Format(global::StringTable.Get(746935560), batteryLevel.ToString()));
		this.CheckLowBattery();
	}

	/// <summary>
	/// A LowBatteryLevel of 0 turns the check off. The check is also skipped on external power. At
	/// or below the threshold, batteryState becomes 1 while running and 2 otherwise; for example, a
	/// threshold of 10, a level of 8 and not running gives 2. Above the threshold, batteryState is
	/// left unchanged. The level is read fresh from AlarmSelector, not from the batteryLevel field.
	/// </summary>
	private void CheckLowBattery()
	{
		if (global::AppState.GetSettings().LowBatteryLevel != 0)
		{
			int level = global::AlarmSelector.GetBatteryLevel();
			if (global::AlarmSelector.IsExternalPower())
			{
				return;
			}
			if (level <= global::AppState.GetSettings().LowBatteryLevel)
			{
				global::Logger.LogInfo(string.Format(global::StringTable.Get(746936923), level, global::AppState.GetSettings().LowBatteryLevel));
				batteryState = 1;
				if (!this.isRunning)
				{
					batteryState = 2;
				}
			}
		}
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
		base.OnPaintBackground(e);
	}

	/// <summary>
	/// Rebuilds PrimaryList and pageIds together. The Instructions, Test and Statistics rows, and
	/// their menu items, exist only when GSensorID is 0 or more or ShowSensorRelatedItems is set.
	/// Alarm and Settings are always added. Ids 100, 101 and 102 are appended to pageIds without
	/// list rows. With sensor items, pageIds becomes 0,1,2,3,4,100,101,102 over 5 rows; without
	/// them it becomes 2,4,100,101,102 over 2 rows.
	/// </summary>
	private void BuildMainMenu(bool visible)
	{
		this.CalculateVisibleItems();
		int count = 0;
		this.PrimaryList.Items.Clear();
		this.PrimaryList.HorizontalAlignment = StringAlignment.Near;
		this.PrimaryList.ShowSubText = true;
		this.PrimaryList.SpaceLeft = 0;
		this.PrimaryList.ItemHeight = itemHeight;
		// Both are hidden while items change. The visible flag decides what is shown again at the
		// end.
		this.ContentPanel.Visible = false;
		this.PrimaryList.Visible = false;
		this.instructionsMenuItem.Enabled = false;
		if (global::AppState.GetSettings().GSensorID >= 0 || global::AppState.GetSettings().ShowSensorRelatedItems)
		{
			global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem touchListItem = new global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem();
			touchListItem.Text = global::AppState.GetStrings().Instructions;
			touchListItem.SubText = global::AppState.GetStrings().SubInstructions;
			global::SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(global::StringTable.Get(746935159), ref touchListItem);
			this.PrimaryList.Items.Add(touchListItem);
			pageIds[count++] = 0;
			this.instructionsMenuItem.Enabled = true;
		}
		this.testMenuItem.Enabled = false;
		if (global::AppState.GetSettings().GSensorID >= 0 || global::AppState.GetSettings().ShowSensorRelatedItems)
		{
			global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem touchListItem2 = new global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem();
			touchListItem2.Text = global::AppState.GetStrings().Test;
			touchListItem2.SubText = global::AppState.GetStrings().SubTest;
			global::SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(global::StringTable.Get(746931616), ref touchListItem2);
			this.PrimaryList.Items.Add(touchListItem2);
			pageIds[count++] = 1;
			this.testMenuItem.Enabled = true;
		}
		global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem touchListItem3 = new global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem();
		touchListItem3.Text = SleepSense.ApplicationSettings.GetAlarmDescription(global::AppState.GlobalAlarmNo, true);
		touchListItem3.SubText = global::AppState.GetStrings().SubAlarmSettings;
		// This uses alarmIndex, while the text and date use GlobalAlarmNo. The icon follows the
		// selected alarm, and the date shows only when that alarm's status is not 0.
		if (global::AppState.GetSettings().Alarms[alarmIndex].Status == 0)
		{
			global::SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(global::StringTable.Get(746931600), ref touchListItem3);
		}
		else
		{
			global::SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(global::StringTable.Get(746931587), ref touchListItem3);
			touchListItem3.SubText = string.Format(global::AppState.GetStrings().DisplayDate, global::AppState.GetSettings().Alarms[global::AppState.GlobalAlarmNo].AlarmTime);
		}
		this.PrimaryList.Items.Add(touchListItem3);
		pageIds[count++] = 2;
		this.alarmMenuItem.Enabled = true;
		this.statisticsMenuItem.Enabled = false;
		if (global::AppState.GetSettings().GSensorID >= 0 || global::AppState.GetSettings().ShowSensorRelatedItems)
		{
			global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem touchListItem4 = new global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem();
			touchListItem4.Text = global::AppState.GetStrings().Statistics;
			touchListItem4.SubText = global::AppState.GetStrings().SubStatistics;
			global::SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(global::StringTable.Get(746931698), ref touchListItem4);
			global::SleepSense.ApplicationTheme.SetThemeTouchListCategoryIcon(global::StringTable.Get(746931672), ref touchListItem4);
			this.PrimaryList.Items.Add(touchListItem4);
			pageIds[count++] = 3;
			this.statisticsMenuItem.Enabled = true;
		}
		global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem touchListItem5 = new global::mirabyte.Mobile.TouchControls.TouchListBox.TouchListItem();
		touchListItem5.Text = global::AppState.GetStrings().Settings;
		touchListItem5.SubText = global::AppState.GetStrings().SubSettings;
		global::SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(global::StringTable.Get(746931656), ref touchListItem5);
		global::SleepSense.ApplicationTheme.SetThemeTouchListCategoryIcon(global::StringTable.Get(746931672), ref touchListItem5);
		this.PrimaryList.Items.Add(touchListItem5);
		pageIds[count++] = 4;
		this.settingsMenuItem.Enabled = true;
		pageIds[count++] = 100;
		this.startMenuItem.Enabled = true;
		pageIds[count++] = 101;
		pageIds[count++] = 102;
		// The list height is capped at visibleItemCount rows, and the panel adds ListPadding. For
		// example, 5 rows, 4 visible and an item height of 40 give a list of 160 and a panel of
		// 160 plus the padding.
		int rows = this.PrimaryList.Items.Count;
		if (rows > visibleItemCount)
		{
			rows = visibleItemCount;
		}
		this.PrimaryList.Height = rows * itemHeight;
		this.ContentPanel.Size = new System.Drawing.Size(this.ContentPanel.Size.Width, this.PrimaryList.Height + ListPadding);
		// SecondaryList takes the same size and row height, so either list fits the same panel.
		this.SecondaryList.Width = this.PrimaryList.Width;
		this.SecondaryList.Height = this.PrimaryList.Height;
		this.SecondaryList.ItemHeight = itemHeight;
		if (visible)
		{
			this.ContentPanel.Visible = true;
			this.UpdateButtons();
			if (!this.PrimaryList.Visible)
			{
				this.PrimaryList.Visible = true;
			}
			this.PrimaryList.UpdateList();
			// The selection is restored to the row of the current page.
			if (currentPage >= 0 && currentPage < this.PrimaryList.Items.Count)
			{
				this.PrimaryList.SelectedIndex = currentPage;
			}
		}
		else
		{
			this.ContentPanel.Visible = false;
			this.UpdateButtons();
			this.PrimaryList.Visible = false;
		}
	}

	/// <summary>
	/// The theme is keyed on the current alarm's ThemeFolder. When it matches appliedThemeFolder,
	/// nothing is redone, so repeated calls cost only a comparison. themeTemplateButton is themed
	/// first and used as the colour and font source for other controls.
	/// </summary>
	private void ApplyTheme()
	{
		if (this.appliedThemeFolder == global::AppState.GetSettings().Alarms[global::AppState.GlobalAlarmNo].ThemeFolder)
		{
			return;
		}
		this.appliedThemeFolder = global::AppState.GetSettings().Alarms[global::AppState.GlobalAlarmNo].ThemeFolder;
		global::SleepSense.ApplicationTheme.SetTheme_TVistaButton(global::StringTable.Get(746931508), ref this.LeftButton);
		global::SleepSense.ApplicationTheme.CopyColorsTheme_TVistaButton(ref this.LeftButton, ref this.RightButton);
		global::SleepSense.ApplicationTheme.CopyColorsTheme_TVistaButton(ref this.LeftButton, ref this.IconButton);
		global::SleepSense.ApplicationTheme.SetTheme_TPanelVista(global::StringTable.Get(746931498), ref this.ContentPanel);
		global::SleepSense.ApplicationTheme.SetTheme_TVistaButton(global::StringTable.Get(746931483), ref this.themeTemplateButton);
		// Colours 2 and 3 are saved before the lines below flatten the normal gradient to Color1.
		// After that, the original values survive only in these fields.
		gradientColor2 = this.themeTemplateButton.GradientBackground.Color2;
		gradientColor3 = this.themeTemplateButton.GradientBackground.Color3;
		// The pressed gradient becomes a solid border-pressed colour. The disabled and normal
		// gradients become solid Color1.
		this.themeTemplateButton.GradientBackgroundPressed.Color1 = this.themeTemplateButton.BorderColorPressed;
		this.themeTemplateButton.GradientBackgroundPressed.Color2 = this.themeTemplateButton.BorderColorPressed;
		this.themeTemplateButton.GradientBackgroundPressed.Color3 = this.themeTemplateButton.BorderColorPressed;
		this.themeTemplateButton.GradientBackgroundPressed.Color4 = this.themeTemplateButton.BorderColorPressed;
		this.themeTemplateButton.GradientBackgroundDisabled.Color1 = this.themeTemplateButton.GradientBackground.Color1;
		this.themeTemplateButton.GradientBackgroundDisabled.Color2 = this.themeTemplateButton.GradientBackground.Color1;
		this.themeTemplateButton.GradientBackgroundDisabled.Color3 = this.themeTemplateButton.GradientBackground.Color1;
		this.themeTemplateButton.GradientBackgroundDisabled.Color4 = this.themeTemplateButton.GradientBackground.Color1;
		this.themeTemplateButton.GradientBackground.Color2 = this.themeTemplateButton.GradientBackground.Color1;
		this.themeTemplateButton.GradientBackground.Color3 = this.themeTemplateButton.GradientBackground.Color1;
		this.themeTemplateButton.GradientBackground.Color4 = this.themeTemplateButton.GradientBackground.Color1;
		// Each old label font is released before being replaced. Header and side labels use the
		// template font 3 points smaller, and the name label 1 point larger; for example, 10 pt
		// gives 7 pt and 11 pt.
		global::DisposeExtensions.DisposeIfNeeded(this.HeaderLabel.Font);
		this.HeaderLabel.Font = new Font(this.themeTemplateButton.Font.Name, this.themeTemplateButton.Font.Size - 3f, this.themeTemplateButton.Font.Style);
		this.HeaderLabel.ForeColor = this.themeTemplateButton.ForeColor;
		global::DisposeExtensions.DisposeIfNeeded(this.SideLabel.Font);
		this.SideLabel.Font = new Font(this.themeTemplateButton.Font.Name, this.themeTemplateButton.Font.Size - 3f, this.themeTemplateButton.Font.Style);
		this.SideLabel.ForeColor = this.themeTemplateButton.BorderColor;
		global::DisposeExtensions.DisposeIfNeeded(this.NameLabel.Font);
		this.NameLabel.Font = new Font(this.themeTemplateButton.Font.Name, this.themeTemplateButton.Font.Size + 1f, this.themeTemplateButton.Font.Style);
		this.NameLabel.ForeColor = this.themeTemplateButton.BorderColor;
		global::SleepSense.ApplicationTheme.SetThemeTPictureBox(global::StringTable.Get(746931467), ref this.LowerPicture);
		global::SleepSense.ApplicationTheme.SetThemeTPictureBox(global::StringTable.Get(746931576), ref this.UpperPicture);
		// Items are cleared before the lists are re-themed. BuildMainMenu or a page refresh
		// refills them, and the IsDisposed checks avoid touching lists already torn down.
		if (!this.PrimaryList.IsDisposed)
		{
			this.PrimaryList.Items.Clear();
		}
		if (!this.SecondaryList.IsDisposed)
		{
			this.SecondaryList.Items.Clear();
		}
		global::SleepSense.ApplicationTheme.SetThemeTouchListBox(global::StringTable.Get(746931560), ref this.PrimaryList);
		global::SleepSense.ApplicationTheme.CopyColorsThemeTouchListBox(ref this.PrimaryList, ref this.SecondaryList);
		global::SleepSense.ApplicationTheme.SetTheme_TPanelVista(global::StringTable.Get(746931545), ref this.TimePanel);
		global::SleepSense.ApplicationTheme.SetTheme_Wheel(global::StringTable.Get(746931529), ref this.DateWheel);
		global::SleepSense.ApplicationTheme.SetTheme_Wheel(global::StringTable.Get(746931529), ref this.RightWheel);
		global::SleepSense.ApplicationTheme.SetThemeRedGreen(ref redColor, ref greenColor);
		this.descriptionBox.Font = this.PrimaryList.Font;
		this.descriptionBox.BackColor = this.PrimaryList.BackColor;
		this.descriptionBox.ForeColor = this.PrimaryList.TextColor;
		// These cached colours keep the themed values after the controls change later.
		buttonTextColor = this.LeftButton.ForeColor;
		primaryListBackColor = this.PrimaryList.BackColor;
		secondaryListBackColor = this.SecondaryList.BackColor;
	}

	private void OnSystemStateChanged(object sender, ChangeEventArgs e)
	{
		// A cradle change re-runs layout with firstLoad false, so DPI scaling is not applied
		// again.
		this.RefreshLayout(false);
	}

	/// <summary>
	/// Dispatches on screenMode. For pages (mode 2), page ids 0–3 each have a refresh. Other ids,
	/// the alarm screen (100) and unknown modes refresh nothing here.
	/// </summary>
	private void RefreshCurrentPage(bool firstLoad)
	{
		if (screenMode == 1)
		{
			this.RefreshHomePage(firstLoad);
			return;
		}
		if (screenMode == 2)
		{
			if (pageIds[currentPage] == 0)
			{
				this.RefreshInstructionsPage(firstLoad);
			}
			if (pageIds[currentPage] == 1)
			{
				this.RefreshTestPage(firstLoad);
			}
			if (pageIds[currentPage] == 2)
			{
				this.RefreshAlarmPage(firstLoad);
			}
			if (pageIds[currentPage] == 3)
			{
				this.RefreshStatisticsPage(firstLoad);
				return;
			}
		}
		else if (screenMode == 3)
		{
			this.RefreshEditor(firstLoad);
		}
	}

	/// <summary>
	/// The order matters. Theme first, then the background and screen layout, then the page
	/// refresh, all inside one suspended layout.
	/// </summary>
	private void RefreshLayout(bool firstLoad)
	{
		this.ApplyTheme();
		alarmsDirty = false;
		this.SuspendLayout();
		this.ApplyScreenLayout(firstLoad);
		this.RefreshCurrentPage(firstLoad);
		// Scaling runs only on the first load, so the factor is applied once. ListPadding is
		// measured after scaling as the panel height minus the list height; for example, 220 − 200
		// gives 20. BuildMainMenu and CalculateVisibleItems use that value.
		if (firstLoad)
		{
			base.Scale(global::DpiScaler.ScaleFactor(this));
			this.IconButton.IconPosition = new System.Drawing.Point(global::DpiScaler.ScaleX(this.IconButton.IconPosition.X), global::DpiScaler.ScaleY(this.IconButton.IconPosition.Y));
			this.PrimaryList.SpaceBetweenIconAndText = global::DpiScaler.ScaleX(this.PrimaryList.SpaceBetweenIconAndText);
			this.SecondaryList.SpaceBetweenIconAndText = global::DpiScaler.ScaleX(this.SecondaryList.SpaceBetweenIconAndText);
			this.PrimaryList.ItemHeight = global::DpiScaler.ScaleY(this.PrimaryList.ItemHeight);
			this.SecondaryList.ItemHeight = global::DpiScaler.ScaleY(this.SecondaryList.ItemHeight);
			itemHeight = this.PrimaryList.ItemHeight;
			ListPadding = this.ContentPanel.Size.Height - this.PrimaryList.Height;
		}
		this.AdjustButtonPosition(firstLoad);
		this.ResumeLayout();
		this.UpdateButtons();
	}

	/// <summary>
	/// On the alarm screen, phase 1 uses the alarm's wake-up background and phase 2 its alarm
	/// background, each resolved against its folder. Any other phase or screen uses a theme image.
	/// </summary>
	private void LoadBackgroundImage(bool firstLoad)
	{
		string backgroundFile = string.Empty;
		if (screenMode == 100)
		{
			if (alarmPhase == 1)
			{
				backgroundFile = global::AppState.GetSettings().Alarms[global::AppState.GlobalAlarmNo].WakeUpBackgroundFile;
				backgroundFile = this.ResolveMediaFile(global::AppState.WakeUpBackgroundPath(), backgroundFile);
			}
			else if (alarmPhase == 2)
			{
				backgroundFile = global::AppState.GetSettings().Alarms[global::AppState.GlobalAlarmNo].AlarmBackgroundFile;
				backgroundFile = this.ResolveMediaFile(global::AppState.AlarmBackgroundPath(), backgroundFile);
			}
			else
			{
				global::SleepSense.ApplicationTheme.SetThemeImageFile1(global::StringTable.Get(746931389), ref backgroundFile, false);
			}
		}
		else
		{
			global::SleepSense.ApplicationTheme.SetThemeImageFile1(global::StringTable.Get(746931373), ref backgroundFile, false);
		}
		try
		{
			// Empty paths and the last path that failed are skipped, so a broken file is reported
			// once and not on every refresh. The new bitmap is created before the old one is
			// disposed, so a load that throws keeps the current image.
			if (backgroundFile != global::AppState.FailedBackgroundFile && backgroundFile.Length != 0)
			{
				System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(backgroundFile);
				global::DisposeExtensions.DisposeIfNeeded(base.BackgroundImage);
				base.BackgroundImage = bitmap;
			}
		}
		catch (System.Exception ex)
		{
			global::Logger.LogExceptionAndShow(ex, ex.Message.ToString(), backgroundFile);
			global::AppState.FailedBackgroundFile = backgroundFile;
		}
	}

	/// <summary>
	/// Chooses the layout from the screen's width to height ratio. Below 0.8 (240×320 gives 0.75)
	/// or between 0.8 and 1.3 (480×480 gives 1.0), the small-screen fonts apply. Above 1.3 (320×240
	/// gives 1.33), the wide layout applies.
	/// </summary>
	private void ApplyScreenLayout(bool firstLoad)
	{
		this.LoadBackgroundImage(firstLoad);
		float width = (float)System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
		float height = (float)System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
		float ratio = width / height;
		if (ratio < 0.8)
		{
			this.ApplySmallScreenFonts();
			return;
		}
		if (ratio > 1.3)
		{
			this.ApplyWideScreenLayout();
			return;
		}
		this.ApplySmallScreenFonts();
	}

	private void AdjustButtonPosition(bool firstLoad)
	{
	}

	/// <summary>
	/// Fonts change only when 4 or fewer rows fit. Old fonts are disposed first. descriptionBox
	/// shares PrimaryList's font object, while SecondaryList gets its own instances.
	/// </summary>
	private void ApplySmallScreenFonts()
	{
		this.CalculateVisibleItems();
		if (visibleItemCount <= 4)
		{
			global::DisposeExtensions.DisposeIfNeeded(this.LowerPicture.Font);
			this.LowerPicture.Font = new Font(global::StringTable.Get(746931359), 5f, FontStyle.Bold);
			global::DisposeExtensions.DisposeIfNeeded(this.UpperPicture.Font);
			this.UpperPicture.Font = new Font(global::StringTable.Get(746931359), 5f, FontStyle.Bold);
			global::DisposeExtensions.DisposeIfNeeded(this.PrimaryList.Font);
			global::DisposeExtensions.DisposeIfNeeded(this.PrimaryList.SubTextFont);
			global::DisposeExtensions.DisposeIfNeeded(this.SecondaryList.Font);
			global::DisposeExtensions.DisposeIfNeeded(this.SecondaryList.SubTextFont);
			this.PrimaryList.Font = new Font(global::StringTable.Get(746931341), 7f, FontStyle.Bold);
			this.descriptionBox.Font = this.PrimaryList.Font;
			this.PrimaryList.SubTextFont = new Font(global::StringTable.Get(746931328), 6f, FontStyle.Regular);
			this.SecondaryList.Font = new Font(global::StringTable.Get(746931341), 7f, FontStyle.Bold);
			this.SecondaryList.SubTextFont = new Font(global::StringTable.Get(746931328), 6f, FontStyle.Regular);
		}
	}

	/// <summary>
	/// A MenuItems setting of -1 means automatic. The count starts at 5 and drops until the list's
	/// top, plus ListPadding, plus count × itemHeight fits the screen height. For example, with
	/// height 320, top 60, padding 20 and item height 60: 5 gives 380 and fails, and 4 gives 320
	/// and is kept. If nothing fits, the count ends at 0.
	/// </summary>
	private void CalculateVisibleItems()
	{
		visibleItemCount = global::AppState.GetSettings().MenuItems;
		if (visibleItemCount == -1)
		{
			int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
			int bottom = 0;
			visibleItemCount = 5;
			while (visibleItemCount >= 1)
			{
				bottom = this.PrimaryList.Location.Y + ListPadding + visibleItemCount * itemHeight;
				if (bottom <= height)
				{
					break;
				}
				visibleItemCount--;
			}
		}
		// The derived limits are count+1 and count+2, with both forced to 3 when the count is 3 or
		// less. A count of 4 gives 5 and 6; a count of 2 gives 3 and 3.
		maxMainItems = 1 + visibleItemCount;
		MaxVisibleItems = 2 + visibleItemCount;
		if (visibleItemCount <= 3)
		{
			maxMainItems = 3;
		}
		if (visibleItemCount <= 3)
		{
			MaxVisibleItems = 3;
		}
	}

	private void ApplyWideScreenLayout()
	{
	}

	/// <summary>
	/// Both tab indexes are first set to 100, so an index of -2 means keep the button unless its
	/// text differs. Any other index except 100 rebuilds it. A rebuilt button is hidden and
	/// cleared, takes the index as its tab index, and is enabled when the index is above 0 or
	/// disabled when it is negative; an index of 0 leaves Enabled as it was. It is shown when the
	/// text is non-empty or the index is 0 or more.
	/// </summary>
	private void SetSoftKeyLabels(bool enabled, int leftIndex, string leftText, int rightIndex, string rightText)
	{
		this.LeftButton.TabIndex = 100;
		this.RightButton.TabIndex = 100;
		if ((leftIndex != -2 && leftIndex != this.LeftButton.TabIndex) || !this.LeftButton.Text.Equals(leftText))
		{
			this.LeftButton.TabIndex = 0;
			this.LeftButton.TabStop = false;
			this.LeftButton.Visible = false;
			this.LeftButton.Text = string.Empty;
			if (leftIndex >= 0)
			{
				this.LeftButton.TabIndex = leftIndex;
				this.LeftButton.TabStop = true;
				if (leftIndex > 0)
				{
					this.LeftButton.Enabled = true;
				}
			}
			else
			{
				this.LeftButton.Enabled = false;
			}
			this.LeftButton.Text = leftText;
			if (leftText.Length > 0 || leftIndex >= 0)
			{
				this.LeftButton.Visible = true;
			}
		}
		if ((rightIndex != -2 && rightIndex != this.RightButton.TabIndex) || !this.RightButton.Text.Equals(rightText))
		{
			this.RightButton.TabIndex = 0;
			this.RightButton.TabStop = false;
			this.RightButton.Visible = false;
			this.RightButton.Text = string.Empty;
			if (rightIndex >= 0)
			{
				this.RightButton.TabIndex = rightIndex;
				this.RightButton.TabStop = true;
				if (rightIndex > 0)
				{
					this.RightButton.Enabled = true;
				}
			}
			else
			{
				this.RightButton.Enabled = false;
			}
			this.RightButton.Text = rightText;
			if (rightText.Length > 0 || rightIndex >= 0)
			{
				this.RightButton.Visible = true;
			}
		}
	}

	/// <summary>
	/// Acts at once, unlike the main list. It is ignored while suspended or when the index is past
	/// the last row. On the alarm screen, pageState 1 stops the alarm. On page 2 the row picks
	/// alarmIndex and opens settings. On page 3, pageState 1 shows an image and pageState 2 picks
	/// the date. Exceptions are logged, not rethrown.
	/// </summary>
	private void OnSubListItemSelected(object sender, int index)
	{
		if (isSuspended)
		{
			global::Logger.LogDebug(string.Format(global::StringTable.Get(746931429), new object[0]));
			return;
		}
		try
		{
			if (index > this.SecondaryList.Items.Count - 1)
			{
				global::Logger.LogWarning(string.Format(global::StringTable.Get(746931404), index));
				return;
			}
			global::Logger.LogWarning(string.Format(global::StringTable.Get(746931251), new object[]
			{
				this.SecondaryList.Items[index].Text,
				index,
				this.SecondaryList.Items[index].SubText
			}));
			extraMinutes = global::AppState.GetSettings().TimeOutMinutes;
			this.userInputPending = true;
			if (screenMode == 100)
			{
				if (pageState == 1)
				{
					this.StopAlarm();
				}
			}
			else if (screenMode == 2)
			{
				selectedDetailItem = index;
				if (pageIds[currentPage] == 101)
				{
					this.StopAlarm();
				}
				if (pageIds[currentPage] == 2)
				{
					alarmIndex = index;
					this.ShowEmptyState();
					this.OpenSettingsPage();
				}
				if (pageIds[currentPage] == 3)
				{
					if (pageState == 1)
					{
						this.OnShowImageClicked(sender, null);
					}
					if (pageState == 2)
					{
						currentDateIndex = index;
						this.ShowSingleEntry();
					}
				}
			}
		}
		catch (System.Exception ex)
		{
			global::Logger.LogExceptionWithContext(ex, global::StringTable.Get(746931429));
		}
	}

	/// <summary>
	/// Returns true, after telling the user, when the app was not launched from the Start menu.
	/// Callers treat true as a reason to stop.
	/// </summary>
	private bool ShowStartMenuWarning()
	{
		if (global::AppState.LaunchedFromStartMenu)
		{
			return false;
		}
		MessageBox.Show(global::AppState.GetStrings().qFromStartMenu, global::AppState.GetStrings().Title);
		return true;
	}

	/// <summary>
	/// Only records the selection and starts actionTimer; OnActionTimerTick does the work. The
	/// returns inside the try skip the timer, so suspended, out-of-range and advanced-settings
	/// selections open nothing through it. A caught exception still reaches the timer line.
	/// </summary>
	private void OnMainListItemSelected(object sender, int index)
	{
		if (isSuspended)
		{
			global::Logger.LogDebug(string.Format(global::StringTable.Get(746931228), new object[0]));
			return;
		}
		try
		{
			if (index > this.PrimaryList.Items.Count - 1)
			{
				global::Logger.LogWarning(string.Format(global::StringTable.Get(746931207), index));
				return;
			}
			global::Logger.LogWarning(string.Format(global::StringTable.Get(746931251), new object[]
			{
				this.PrimaryList.Items[index].Text,
				index,
				this.PrimaryList.Items[index].SubText
			}));
			if (screenMode == 1)
			{
				this.SaveCurrentState();
				currentPage = index;
			}
			else if (screenMode == 2)
			{
				// The advanced-settings row (field id 20 on page 4) is blocked while alarmsDirty
				// is set or when the app was not started from the Start menu. A Yes answer is
				// honoured only if the dialog stamp is unchanged; it then resets the settings,
				// shows page 102 and sets the screen mode to 1.
				if (pageIds[currentPage] == 4 && RowFieldIds[index] == 20)
				{
					if (alarmsDirty)
					{
						return;
					}
					if (this.ShowStartMenuWarning())
					{
						return;
					}
					global::AppState.DialogTimestamp = DateTime.Now.Ticks;
					long timestamp = global::AppState.DialogTimestamp;
					if (MessageBox.Show(global::AppState.GetStrings().qAdvancedSettings, global::AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
					{
						if (timestamp != global::AppState.DialogTimestamp)
						{
							return;
						}
						this.ResetAdvancedSettings();
						this.ShowPage(102);
						screenMode = 1;
					}
					return;
				}
				TitleText = this.PrimaryList.Items[index].Text;
				TitleSuffix = this.PrimaryList.Items[index].SubText;
				selectedMainItem = index;
				// Page 101 skips SaveCurrentState; every other page saves before the index is
				// recorded.
				if (pageIds[currentPage] == 101)
				{
					ListSelectedIndex = index;
				}
				else
				{
					this.SaveCurrentState();
					ListSelectedIndex = index;
				}
			}
			else if (screenMode == 3)
			{
				DetailSelectedIndex = index;
			}
		}
		catch (System.Exception ex)
		{
			global::Logger.LogExceptionWithContext(ex, global::StringTable.Get(746931228));
		}
		// The one-shot timer makes the action run on a later tick, after this handler has
		// returned.
		actionTimer.Enabled = true;
	}

	/// <summary>
	/// While suspended, the tick returns before disabling the timer, so the action retries on later
	/// ticks. Otherwise the timer is disabled first, so one selection gives one action. Mode 1
	/// opens the page for pageIds[currentPage]. Alarm ids 2 and 100 edit a clone of the alarm at
	/// alarmIndex, and id 4 a clone of all settings, with hasChanges cleared. Mode 2 opens the
	/// selected item except on page 101, and mode 3 applies the edit.
	/// </summary>
	private void OnActionTimerTick(object sender, EventArgs e)
	{
		if (isSuspended)
		{
			global::Logger.LogDebug(string.Format(global::StringTable.Get(746931306), new object[0]));
			return;
		}
		try
		{
			extraMinutes = global::AppState.GetSettings().TimeOutMinutes;
			this.userInputPending = true;
			actionTimer.Enabled = false;
			if (screenMode == 1)
			{
				switch (pageIds[currentPage])
				{
				case 0:
					Cursor.Current = Cursors.WaitCursor;
					global::Logger.LogWarning(global::StringTable.Get(746932151));
					this.ShowInstructions();
					break;
				case 1:
					global::Logger.LogWarning(global::StringTable.Get(746932126));
					this.ShowTestScreen();
					break;
				case 2:
					global::Logger.LogWarning(global::StringTable.Get(746932105));
					hasChanges = false;
					EditedAlarm = (ApplicationSettings.AlarmControl)global::AppState.GetSettings().Alarms[alarmIndex].Clone();
					this.OpenSettingsPage();
					break;
				case 3:
					global::Logger.LogWarning(global::StringTable.Get(746932211));
					this.LoadAlarmDates();
					break;
				case 4:
					global::Logger.LogWarning(global::StringTable.Get(746932184));
					hasChanges = false;
					settingsSnapshot = (ApplicationSettings)global::AppState.GetSettings().Clone();
					this.OpenSettingsPage();
					break;
				case 100:
					global::Logger.LogWarning(global::StringTable.Get(746931278));
					hasChanges = false;
					EditedAlarm = (ApplicationSettings.AlarmControl)global::AppState.GetSettings().Alarms[alarmIndex].Clone();
					this.OpenSettingsPage();
					break;
				case 101:
					Cursor.Current = Cursors.WaitCursor;
					this.ShowPage(101);
					this.StartMonitoring();
					break;
				case 102:
					this.OpenSettingsPage();
					break;
				default:
					// An id outside the handled set, which should not come from BuildMainMenu's
					// table, reports currentPage in a message box.
					MessageBox.Show(global::StringTable.Get(746932167) + currentPage.ToString() + global::StringTable.Get(746932023));
					break;
				}
			}
			else if (screenMode == 2)
			{
				if (pageIds[currentPage] == 101)
				{
					return;
				}
				this.OpenSelectedItem();
			}
			else if (screenMode == 3)
			{
				switch (pageIds[currentPage])
				{
				// Instructions, test and statistics editors have no apply step. Alarm pages 2 and
				// 100 apply the selection, settings (4) applies the choice, and page 102 saves and
				// closes.
				case 0:
				case 1:
				case 3:
					break;
				case 2:
					this.ApplySelection();
					break;
				case 4:
					this.ApplySettingChoice();
					break;
				case 100:
					this.ApplySelection();
					break;
				case 102:
					this.SaveAndClose();
					break;
				}
			}
		}
		catch (System.Exception ex)
		{
			global::Logger.LogExceptionWithContext(ex, global::StringTable.Get(746932003));
		}
	}
}
