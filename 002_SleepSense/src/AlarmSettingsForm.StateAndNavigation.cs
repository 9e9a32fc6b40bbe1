using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;
using SleepSense;

public sealed partial class AlarmSettingsForm : TForm
{
	#region Controls and menus
	private TVistaButton LeftButton;
	private TVistaButton RightButton;
	private TVistaButton IconButton;
	/// <summary>
	/// Never shown: it carries the theme's button colours and font for the labels.
	/// </summary>
	private TVistaButton themeTemplateButton;
	private TPanelVista TimePanel;
	private TPanelVista ContentPanel;
	private EvreRex.iWheel RightWheel;
	private EvreRex.iWheel DateWheel;
	private TouchListBox PrimaryList;
	private TouchListBox SecondaryList;
	private TPictureBox LowerPicture;
	private TPictureBox UpperPicture;
	private TouchTextBox descriptionBox;
	private TLabel SideLabel;
	private TLabel NameLabel;
	private TLabel HeaderLabel;
	private MainMenu AppMenu;

	private MainMenu mainMenuBar;
	private MenuItem fileMenu, exitMenuItem, instructionsMenuItem, testMenuItem, alarmMenuItem, statisticsMenuItem, settingsMenuItem, fileSeparatorItem, startMenuItem;
	private MainMenu alarmsMainMenu;
	private MenuItem alarmsMenu, alarmsFirstItem, alarmsSecondItem, alarmsExitItem;
	private MainMenu testMainMenu;
	private MenuItem testMenu, homeItem, testItem;
	private MainMenu backMainMenu;
	private MenuItem backItem;
	private MainMenu statisticsMainMenu;
	private MenuItem statisticsMenu, chartMenu, wakeUpChartItem, sleepChartItem, sensorChartItem, chartSeparatorItem, detailedItem, colorsItem, chartSeparatorItem2, simulateItem, zoomItem;
	private MenuItem removeMenu, removeAverageItem, removeFilesItem, statisticsSeparatorItem2, sendMenu, emailItem, statisticsSeparatorItem, statisticsFirstItem, statisticsSecondItem, statisticsExitItem;
	private MainMenu viewMainMenu;
	private MenuItem viewMenu, viewSubMenu, viewFirstItem, viewSecondItem, viewSeparatorItem, viewHomeItem, viewDoneItem, viewExitItem;
	private MainMenu toolsMainMenu;
	private MenuItem toolsMenu, toolsExitItem, toolsAlarmsMenu, applicationsMenuItem, toolsSeparatorItem, toolsLogItem, toolsHelpItem;
	private MenuItem toolsAlarmItemOne, toolsAlarmItemTwo, toolsAlarmItemThree, toolsAlarmItemFour, toolsAlarmItemFive, toolsAlarmItemSix, toolsAlarmItemSeven, toolsAlarmItemEight;
	private MenuItem toolsSnoozeMenu, toolsSnoozeItemOne, toolsSnoozeItemTwo, toolsRepeatMenu, toolsRepeatItemOne, toolsRepeatItemTwo, toolsTimeMenu, toolsTimeItemOne, toolsTimeItemTwo;
	#endregion

	#region Timers, devices and state
	private Timer sampleTimer;
	private Timer updateTimer;
	private Timer actionTimer;
	private IDisposable helperResource;
	private SystemState cradleState;
	private SystemState batteryStateMonitor;
	private Notification balloonNotification;
	/// <summary>
	/// The sound player (alarm, wake-up and test sounds).
	/// </summary>
	private MediaPlayer mediaPlayer;
	private Accelerometer sensor;
	private SmoothingFilter shortFilter;
	private SmoothingFilter longFilter;
	private IntPtr powerRequirementHandle, secondPowerRequirementHandle, thirdPowerRequirementHandle;
	private IntPtr notificationWindow = IntPtr.Zero;
	private IntPtr nativeHandle;
	private uint powerState;

	/// <summary>
	/// 1 home list, 2 a page, 3 a page's detail editor, 100 the night's monitor and alarm.
	/// </summary>
	private int screenMode;
	private int pageState;
	private int alarmPhase;
	private int currentPage;
	/// <summary>
	/// Page id of each home list row; the ids 100 to 102 follow the visible rows.
	/// </summary>
	private int[] pageIds = new int[8];
	/// <summary>
	/// Field id of each row of an options list.
	/// </summary>
	private int[] RowFieldIds = new int[32];
	private int ListSelectedIndex = -1, DetailSelectedIndex = -1;
	private int selectedMainItem, selectedDetailItem;
	private int alarmIndex;
	private int defaultIndex = -1, automaticIndex = -1;
	private string TitleText = string.Empty, TitleSuffix = string.Empty;
	private int visibleItemCount, maxMainItems, MaxVisibleItems, itemHeight, ListPadding, refreshCount;
	private int PopupX, PopupY, PopupWidth, PopupHeight, PopupOffsetX, PopupOffsetY;
	private bool isInitialized, alarmsDirty, startWithAlarm, activationSuppressed, requireExit, IsEditing;
	private bool isRunning, isRecording, isForeground, hasChanges, dataLoaded, isClosing, isSuspended, alarmSuppressed;
	private int loadedMode;
	private bool userInputPending;

	private int tickCount, nextCheckTick, shortIntervalTicks, longIntervalTicks, flipUpUntilTick, flipDownUntilTick;
	private int lastSecond, motionLevel, motionScore, phaseStage, rampSteps;
	private double levelCurrent, levelTarget;
	private DateTime lastSampleTime, lastPeriod;
	private TimeSpan elapsedTime;
	private bool skipDriftCheck, isFirstSample, isFacingDown, wasFacingDown, isPickedUp, isRolling;
	private AppState.SleepEvent eventKind;
	private int snoozeMinutes, extraMinutes, timeoutMinutes, batteryState, batteryLevel, errorCode;

	private SensorItems sleepData;
	private List<DateTime> alarmDates = new List<DateTime>();
	private int currentDateIndex = -1, renderedDateIndex = -1;
	private List<NativeEntry> applicationItems;
	private AppState.ChartKind chartKind;
	private AppState.ChartDetail chartDetail;
	private ApplicationSettings.AlarmControl EditedAlarm;
	private ApplicationSettings settingsSnapshot;
	private DateTime PickerDate;
	private int alarmHour, alarmMinute, pickedYear, pickedMonth, pickedDay;
	private string pendingMessage = string.Empty;
	private string appliedThemeFolder;

	private Color gradientColor2, gradientColor3, redColor = Color.Red, greenColor = Color.Green, buttonTextColor = Color.White, primaryListBackColor, secondaryListBackColor;
	#endregion

	public AlarmSettingsForm(string[] args)
	{
		this.InitializeComponent();
		this.themeTemplateButton = new TVistaButton();
		this.BuildMenus();
		base.Closing += new CancelEventHandler(this.HandleFormClosing);
		base.Closed += new EventHandler(this.ReleaseResources);
		base.Load += new EventHandler(this.InitSystemStateMonitor);
		this.LeftButton.Click += new EventHandler(this.OnSoftKeyClick);
		this.RightButton.Click += new EventHandler(this.OnSoftKeyClick);
		this.IconButton.Click += new EventHandler(this.OnIconButtonClick);
		this.applicationsMenuItem.Popup += new EventHandler(this.OnApplicationsMenuPopup);
		// A list selection opens its page from this timer, once the list has finished its touch
		// handling.
		this.actionTimer = new Timer();
		this.actionTimer.Interval = 50;
		this.actionTimer.Tick += new EventHandler(this.OnActionTimerTick);
		this.updateTimer = new Timer();
		this.updateTimer.Interval = 1000;
		this.updateTimer.Tick += new EventHandler(this.OnUpdateTimerTick);
		this.batteryStateMonitor = new SystemState(SystemProperty.PowerBatteryStrength);
		this.batteryStateMonitor.Changed += new ChangeEventHandler(this.OnBatteryLevelChanged);
		this.mediaPlayer = new MediaPlayer();
		this.nativeHandle = base.Handle;
		this.LoadPendingMessage();
		this.alarmIndex = AppState.GetSettings().GetGlobalAlarm();
		this.currentPage = 0;
		// The start page setting 1 opens the alarm's time page instead of the home list.
		this.startWithAlarm = AppState.GetSettings().StartPage == 1;
		AppState.LaunchedFromStartMenu = args == null || args.Length == 0;
		this.alarmsDirty = true;
		this.LoadMainScreen(true);
		// Started at its scheduled start (with the alarm's index), the program opens the night's
		// screen from the action timer, as the Start key does.
		if (!AppState.LaunchedFromStartMenu)
		{
			this.currentPage = Array.IndexOf(this.pageIds, 101);
			this.actionTimer.Enabled = true;
		}
	}

	/// <summary>
	/// Opens the page with this id: the night's monitor (101) at once, every other page from the
	/// action timer, as if its home list row had been chosen.
	/// </summary>
	private void ShowPage(int pageId)
	{
		this.currentPage = Array.IndexOf(this.pageIds, pageId);
		if (pageId == 101)
		{
			this.isRecording = true;
			this.ShowAlarmScreen();
			return;
		}
		this.screenMode = 1;
		this.actionTimer.Enabled = true;
	}

	private void EnableTimers(bool enabled)
	{
		if (this.updateTimer != null)
		{
			this.updateTimer.Enabled = enabled;
		}
	}

	/// <summary>
	/// Hides the page's panel, lists and editors and empties the lists.
	/// </summary>
	private void ClearContent()
	{
		this.ContentPanel.Visible = false;
		this.TimePanel.Visible = false;
		this.descriptionBox.Visible = false;
		this.PrimaryList.Visible = false;
		this.SecondaryList.Visible = false;
		this.PrimaryList.Items.Clear();
		this.SecondaryList.Items.Clear();
	}

	/// <summary>
	/// Brings the shown panel to the front and repaints it.
	/// </summary>
	private void RefreshContentPanel()
	{
		this.ContentPanel.BringToFront();
		this.ContentPanel.Refresh();
	}

	/// <summary>
	/// Keeps the soft keys and the icon button above the panels.
	/// </summary>
	private void UpdateButtons()
	{
		this.LeftButton.BringToFront();
		this.RightButton.BringToFront();
		this.IconButton.BringToFront();
	}

	/// <summary>
	/// Writes the settings when a page changed them.
	/// </summary>
	private void SaveCurrentState()
	{
		if (this.hasChanges || this.alarmsDirty)
		{
			AppState.GetSettings().Save();
			this.hasChanges = false;
		}
	}

	/// <summary>
	/// While paused, the lists and the sensor's ticks are ignored; the update timer resumes once
	/// the form is in front again.
	/// </summary>
	private void PauseSensors(bool pause)
	{
		this.isSuspended = pause;
	}

	private void ShowInstructions()
	{
		this.screenMode = 2;
		this.BuildInstructionsList();
		this.SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnBack, -1, string.Empty);
		this.backItem.Text = AppState.GetStrings().BtnBack;
		base.Menu = this.backMainMenu;
		this.Text = AppState.GetStrings().Instructions;
		Cursor.Current = Cursors.Default;
	}

	/// <summary>
	/// Leaves a page for the home list, saving what it changed. OK in a row's editor keeps the
	/// choice and goes back to the page's list; Save on the advanced settings writes their
	/// entries first.
	/// </summary>
	private void OnDoneClicked(object sender, EventArgs e)
	{
		if (this.screenMode == 3)
		{
			this.CloseEditor(true);
			return;
		}
		if (this.pageIds[this.currentPage] == 102)
		{
			this.ApplyAdvancedSettings();
		}
		if (this.pageIds[this.currentPage] == 3)
		{
			this.CloseStatisticsView();
		}
		else
		{
			this.ClearContent();
		}
		this.SaveCurrentState();
		this.LoadMainScreen(false);
	}

	/// <summary>
	/// The soft keys hold their action in TabIndex: 1 the first, 2 the second.
	/// </summary>
	private void OnSoftKeyClick(object sender, EventArgs e)
	{
		int action = ((Control)sender).TabIndex;
		if (action == 1)
		{
			this.OnFirstItemClicked(sender, e);
		}
		else if (action == 2)
		{
			this.OnSecondItemClicked(sender, e);
		}
	}

	private void OnFirstItemClicked(object sender, EventArgs e)
	{
		if (this.screenMode == 1)
		{
			this.OnExitMenuClick(sender, e);
		}
		else if (this.screenMode == 3)
		{
			this.OnCancelClicked(sender, e);
		}
		else if (this.screenMode == 100)
		{
			this.OnAlarmCloseClicked(sender, e);
		}
		else
		{
			switch (this.pageIds[this.currentPage])
			{
			case 1:
				this.OnStopClicked(sender, e);
				break;
			case 0:
				this.OnDoneClicked(sender, e);
				break;
			case 3:
				this.OnPreviousClicked(sender, e);
				break;
			default:
				this.OnCancelClicked(sender, e);
				break;
			}
		}
	}

	private void OnSecondItemClicked(object sender, EventArgs e)
	{
		if (this.screenMode == 1)
		{
			this.OnStartClicked(sender, e);
		}
		else if (this.screenMode == 3)
		{
			this.OnDoneClicked(sender, e);
		}
		else if (this.screenMode == 100)
		{
			this.OnDismissClicked(sender, e);
		}
		else
		{
			switch (this.pageIds[this.currentPage])
			{
			case 1:
				this.OnToggleClicked(sender, e);
				break;
			case 3:
				this.OnNextClicked(sender, e);
				break;
			default:
				this.OnDoneClicked(sender, e);
				break;
			}
		}
	}

	/// <summary>
	/// The icon button lists the alarms on the alarm page and the nights on the statistics page;
	/// on the home list it opens the alarm page.
	/// </summary>
	private void OnIconButtonClick(object sender, EventArgs e)
	{
		if (this.screenMode == 1)
		{
			this.ShowPage(2);
			return;
		}
		if (this.screenMode != 2)
		{
			return;
		}
		switch (this.pageIds[this.currentPage])
		{
		case 2:
		case 100:
			this.ShowStoredAlarmList();
			break;
		case 3:
			this.ShowDateList();
			break;
		}
	}

	/// <summary>
	/// Exit on the home list, back on a page: the close request goes through HandleFormClosing,
	/// which lets it through only on the home list.
	/// </summary>
	private void OnExitMenuClick(object sender, EventArgs e)
	{
		base.Close();
	}

	private void OnInstructionsClicked(object sender, EventArgs e)
	{
		this.ShowPage(0);
	}

	/// <summary>
	/// Start: begins the night's recording as the home list's Start does.
	/// </summary>
	private void OnStartClicked(object sender, EventArgs e)
	{
		this.currentPage = Array.IndexOf(this.pageIds, 101);
		this.screenMode = 1;
		this.OnActionTimerTick(sender, e);
	}

	private void OnHelpClick(object sender, EventArgs e)
	{
		MessageBox.Show(string.Format(AppState.GetStrings().About, AppState.GetCurrentVersion()), AppState.GetStrings().Title);
	}

	/// <summary>
	/// Removes the log file after the question.
	/// </summary>
	private void OnLogClick(object sender, EventArgs e)
	{
		if (MessageBox.Show(AppState.GetStrings().qRemoveLogFiles, AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
		{
			File.Delete(Logger.GetLogFilePath());
		}
	}
}
