/*
 * Builds the form's menus and runs the handlers behind them. BuildMenus creates seven separate
 * MainMenu objects at once, and later code picks which one the form shows. Many items in different
 * menus attach the same handlers, so one handler can be reached from several screens. The integer
 * pageState holds the shared state: the screen methods set it, and RefreshMenuLabels,
 * OnStopClicked and OnToggleClicked read it to decide what a click does. The alarm handlers at the
 * end change the alarm list in AppState settings, save it, and then reload the main screen or open
 * the editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;

public sealed partial class AlarmSettingsForm : TForm
{
    /// <summary>
    /// Updates the home and test soft keys for the current pageState. Status 1 shows Test with
    /// warning colours, and status 2 shows Stop with highlight colours. Any other value leaves the
    /// labels unchanged, and force is not read.
    /// </summary>
    private void RefreshMenuLabels(bool force)
    {
        // Both branches wrap their changes in SuspendLayout and ResumeLayout(false), so the item
        // text, the colour and both soft-key labels change together without forcing a layout pass
        // at once.
        if (pageState == 1)
        {
            SuspendLayout();
            homeItem.Text = AppState.GetStrings().BtnHome;
            testItem.Text = AppState.GetStrings().BtnTest;
            SetWarningTextColor();
            // Soft key 1 gets the home label, and soft key 2 gets the same text just put on
            // testItem, so the on-screen keys match the menu items.
            SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnHome, 2, AppState.GetStrings().BtnTest);
            ResumeLayout(false);
        }
        else if (pageState == 2)
        {
            SuspendLayout();
            homeItem.Text = AppState.GetStrings().BtnHome;
            testItem.Text = AppState.GetStrings().BtnStop;
            SetSelectedTextColor();
            SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnHome, 2, AppState.GetStrings().BtnStop);
            ResumeLayout(false);
        }
    }

    private void RefreshTestPage(bool firstLoad)
    {
    }

    private void OnStopClicked(object sender, EventArgs e)
    {
        // State 1 skips StopMonitoring. It only leaves the test screen and reloads the main
        // screen. A pageState other than 1 or 2 makes this click do nothing.
        if (pageState == 1)
        {
            ExitTestScreen();
            LoadMainScreen(false);
        }
        else if (pageState == 2)
        {
            // State 2 is the state OnToggleClicked enters when it calls StartMonitoring. So
            // monitoring stops before the screen is closed, and the logger's same-second
            // suppression is turned off again before the main screen loads.
            StopMonitoring(true);
            Logger.SuppressSameSecondRepeats = false;
            ExitTestScreen();
            LoadMainScreen(false);
        }
    }

    private void OnToggleClicked(object sender, EventArgs e)
    {
        // Acts as a two-state switch. Each click flips pageState between 1 and 2, and any other
        // value makes the click do nothing.
        if (pageState == 1)
        {
            // pageState changes before RefreshMenuLabels so the labels switch to the Stop text. If
            // these two lines were swapped, the labels would still read Test while monitoring
            // runs.
            pageState = 2;
            RefreshMenuLabels(false);
            Logger.LogWarning(string.Format(StringTable.Get(746933502), new object[0]));
            Logger.SuppressSameSecondRepeats = false;
            StartMonitoring();
        }
        else if (pageState == 2)
        {
            // On the way back the log line comes first, then the state change. The labels go back
            // to Test before StopMonitoring runs.
            Logger.LogWarning(string.Format(StringTable.Get(746933481), new object[0]));
            pageState = 1;
            RefreshMenuLabels(false);
            StopMonitoring(true);
            Logger.SuppressSameSecondRepeats = false;
        }
    }

    /// <summary>
    /// Each builder creates its own MainMenu instance. The form switches between them by assigning
    /// Menu, for example backMainMenu in ShowStoredAlarmList.
    /// </summary>
    private void BuildMenus()
    {
        BuildMainMenuBar();
        BuildAlarmsMenu();
        BuildTestMainMenu();
        BuildBackMenu();
        BuildStatisticsMenu();
        BuildViewMenu();
        BuildToolsSubMenus();
    }

    private void BuildMainMenuBar()
    {
        // The bar gets two top-level entries, fileMenu and then exitMenuItem. Every other item
        // built here goes into fileMenu in the order it is added: instructions, test, alarm,
        // statistics, settings, separator, start.
        mainMenuBar = new System.Windows.Forms.MainMenu();
        fileMenu = new System.Windows.Forms.MenuItem();
        fileMenu.Text = StringTable.Get(746933465);
        exitMenuItem = new System.Windows.Forms.MenuItem();
        // exitMenuItem is never added to fileMenu. It becomes the bar's second top-level entry at
        // the end of this method.
        exitMenuItem.Click += new System.EventHandler(this.OnExitMenuClick);
        exitMenuItem.Text = StringTable.Get(746933456);
        instructionsMenuItem = new System.Windows.Forms.MenuItem();
        fileMenu.MenuItems.Add(instructionsMenuItem);
        instructionsMenuItem.Text = StringTable.Get(746933451);
        instructionsMenuItem.Click += new System.EventHandler(this.OnInstructionsClicked);
        testMenuItem = new System.Windows.Forms.MenuItem();
        fileMenu.MenuItems.Add(testMenuItem);
        testMenuItem.Text = StringTable.Get(746933442);
        testMenuItem.Click += new System.EventHandler(this.OnTestClicked);
        alarmMenuItem = new System.Windows.Forms.MenuItem();
        alarmMenuItem.Text = StringTable.Get(746933302);
        alarmMenuItem.Click += new System.EventHandler(this.OnAlarmClicked);
        fileMenu.MenuItems.Add(alarmMenuItem);
        statisticsMenuItem = new System.Windows.Forms.MenuItem();
        fileMenu.MenuItems.Add(statisticsMenuItem);
        statisticsMenuItem.Text = StringTable.Get(746933284);
        statisticsMenuItem.Click += new System.EventHandler(this.OnStatisticsClicked);
        settingsMenuItem = new System.Windows.Forms.MenuItem();
        fileMenu.MenuItems.Add(settingsMenuItem);
        settingsMenuItem.Text = StringTable.Get(746933272);
        settingsMenuItem.Click += new System.EventHandler(this.OnSettingsClicked);
        fileSeparatorItem = new System.Windows.Forms.MenuItem();
        fileMenu.MenuItems.Add(fileSeparatorItem);
        fileSeparatorItem.Text = StringTable.Get(746933260);
        startMenuItem = new System.Windows.Forms.MenuItem();
        fileMenu.MenuItems.Add(startMenuItem);
        startMenuItem.Text = StringTable.Get(746933252);
        startMenuItem.Click += new System.EventHandler(this.OnStartClicked);
        // The top-level entries are added only after fileMenu is filled. The order of these two
        // lines sets fileMenu first and exitMenuItem second in MenuItems.
        mainMenuBar.MenuItems.Add(fileMenu);
        mainMenuBar.MenuItems.Add(exitMenuItem);
    }

    private void BuildAlarmsMenu()
    {
        alarmsMainMenu = new System.Windows.Forms.MainMenu();
        alarmsMenu = new System.Windows.Forms.MenuItem();
        alarmsMenu.Text = StringTable.Get(746933374);
        alarmsMainMenu.MenuItems.Add(alarmsMenu);
        // The alarms, test, statistics and view menus all attach OnFirstItemClicked and
        // OnSecondItemClicked to their first and second items. A change to either handler
        // therefore affects all four menus.
        alarmsFirstItem = new System.Windows.Forms.MenuItem();
        alarmsFirstItem.Text = StringTable.Get(746933361);
        alarmsMenu.MenuItems.Add(alarmsFirstItem);
        alarmsFirstItem.Click += new System.EventHandler(this.OnFirstItemClicked);
        alarmsSecondItem = new System.Windows.Forms.MenuItem();
        alarmsSecondItem.Text = StringTable.Get(746933355);
        alarmsMenu.MenuItems.Add(alarmsSecondItem);
        alarmsSecondItem.Click += new System.EventHandler(this.OnSecondItemClicked);
        // alarmsExitItem sits at the top level beside alarmsMenu. It shares OnExitMenuClick with
        // the exit or back items of the main, back, statistics, view and tools menus.
        alarmsExitItem = new System.Windows.Forms.MenuItem();
        alarmsExitItem.Text = StringTable.Get(746933341);
        alarmsMainMenu.MenuItems.Add(alarmsExitItem);
        alarmsExitItem.Click += new System.EventHandler(this.OnExitMenuClick);
    }

    private void BuildTestMainMenu()
    {
        // testMainMenu has one top-level entry and no exit item. RefreshMenuLabels later replaces
        // the StringTable text set here on homeItem and testItem with BtnHome, BtnTest or BtnStop.
        testMainMenu = new System.Windows.Forms.MainMenu();
        testMenu = new System.Windows.Forms.MenuItem();
        testMenu.Text = StringTable.Get(746933332);
        testMainMenu.MenuItems.Add(testMenu);
        homeItem = new System.Windows.Forms.MenuItem();
        homeItem.Text = StringTable.Get(746933327);
        testMenu.MenuItems.Add(homeItem);
        homeItem.Click += new System.EventHandler(this.OnFirstItemClicked);
        testItem = new System.Windows.Forms.MenuItem();
        testItem.Text = StringTable.Get(746933313);
        testMenu.MenuItems.Add(testItem);
        testItem.Click += new System.EventHandler(this.OnSecondItemClicked);
    }

    private void BuildBackMenu()
    {
        // backMainMenu holds one item. ShowStoredAlarmList gives it the BtnBack text before
        // assigning this menu to the form.
        backMainMenu = new System.Windows.Forms.MainMenu();
        backItem = new System.Windows.Forms.MenuItem();
        backItem.Text = StringTable.Get(746934203);
        backItem.Click += new System.EventHandler(this.OnExitMenuClick);
        backMainMenu.MenuItems.Add(backItem);
    }

    private void BuildStatisticsMenu()
    {
        // statisticsMenu holds three submenus, chartMenu, removeMenu and sendMenu, followed by the
        // shared first and second items. statisticsExitItem sits beside it at the top level.
        statisticsMainMenu = new System.Windows.Forms.MainMenu();
        statisticsMenu = new System.Windows.Forms.MenuItem();
        statisticsMenu.Text = StringTable.Get(746934194);
        statisticsMainMenu.MenuItems.Add(statisticsMenu);
        chartMenu = new System.Windows.Forms.MenuItem();
        chartMenu.Text = StringTable.Get(746934181);
        statisticsMenu.MenuItems.Add(chartMenu);
        wakeUpChartItem = new System.Windows.Forms.MenuItem();
        wakeUpChartItem.Text = StringTable.Get(746934175);
        chartMenu.MenuItems.Add(wakeUpChartItem);
        wakeUpChartItem.Click += new System.EventHandler(this.OnWakeUpChartClick);
        sleepChartItem = new System.Windows.Forms.MenuItem();
        sleepChartItem.Text = StringTable.Get(746934163);
        chartMenu.MenuItems.Add(sleepChartItem);
        sleepChartItem.Click += new System.EventHandler(this.OnSleepChartClick);
        sensorChartItem = new System.Windows.Forms.MenuItem();
        sensorChartItem.Text = StringTable.Get(746934151);
        chartMenu.MenuItems.Add(sensorChartItem);
        sensorChartItem.Click += new System.EventHandler(this.OnSensorChartClick);
        chartSeparatorItem = new System.Windows.Forms.MenuItem();
        chartMenu.MenuItems.Add(chartSeparatorItem);
        chartSeparatorItem.Text = StringTable.Get(746933260);
        detailedItem = new System.Windows.Forms.MenuItem();
        detailedItem.Text = StringTable.Get(746934267);
        chartMenu.MenuItems.Add(detailedItem);
        detailedItem.Click += new System.EventHandler(this.OnDetailedToggled);
        colorsItem = new System.Windows.Forms.MenuItem();
        colorsItem.Text = StringTable.Get(746934255);
        chartMenu.MenuItems.Add(colorsItem);
        colorsItem.Click += new System.EventHandler(this.OnColorsToggled);
        chartSeparatorItem2 = new System.Windows.Forms.MenuItem();
        chartMenu.MenuItems.Add(chartSeparatorItem2);
        chartSeparatorItem2.Text = StringTable.Get(746933260);
        // simulateItem runs OnLoadDataClicked and zoomItem runs OnShowImageClicked. Trace clicks
        // by handler, because the field names and handler names do not match.
        simulateItem = new System.Windows.Forms.MenuItem();
        simulateItem.Text = StringTable.Get(746934243);
        chartMenu.MenuItems.Add(simulateItem);
        simulateItem.Click += new System.EventHandler(this.OnLoadDataClicked);
        zoomItem = new System.Windows.Forms.MenuItem();
        zoomItem.Text = StringTable.Get(746934231);
        chartMenu.MenuItems.Add(zoomItem);
        zoomItem.Click += new System.EventHandler(this.OnShowImageClicked);
        removeMenu = new System.Windows.Forms.MenuItem();
        removeMenu.Text = StringTable.Get(746934219);
        statisticsMenu.MenuItems.Add(removeMenu);
        // The two remove entries run separate handlers, OnRemoveAverageClicked and
        // OnRemoveFilesClicked.
        removeAverageItem = new System.Windows.Forms.MenuItem();
        removeAverageItem.Text = StringTable.Get(746934077);
        removeMenu.MenuItems.Add(removeAverageItem);
        removeAverageItem.Click += new System.EventHandler(this.OnRemoveAverageClicked);
        removeFilesItem = new System.Windows.Forms.MenuItem();
        removeFilesItem.Text = StringTable.Get(746934065);
        removeMenu.MenuItems.Add(removeFilesItem);
        removeFilesItem.Click += new System.EventHandler(this.OnRemoveFilesClicked);
        statisticsSeparatorItem2 = new System.Windows.Forms.MenuItem();
        statisticsMenu.MenuItems.Add(statisticsSeparatorItem2);
        statisticsSeparatorItem2.Text = StringTable.Get(746933260);
        sendMenu = new System.Windows.Forms.MenuItem();
        sendMenu.Text = StringTable.Get(746934053);
        statisticsMenu.MenuItems.Add(sendMenu);
        emailItem = new System.Windows.Forms.MenuItem();
        emailItem.Text = StringTable.Get(746934047);
        sendMenu.MenuItems.Add(emailItem);
        emailItem.Click += new System.EventHandler(this.OnEmailClicked);
        statisticsSeparatorItem = new System.Windows.Forms.MenuItem();
        statisticsMenu.MenuItems.Add(statisticsSeparatorItem);
        statisticsSeparatorItem.Text = StringTable.Get(746933260);
        statisticsFirstItem = new System.Windows.Forms.MenuItem();
        statisticsFirstItem.Text = StringTable.Get(746934035);
        statisticsMenu.MenuItems.Add(statisticsFirstItem);
        statisticsFirstItem.Click += new System.EventHandler(this.OnFirstItemClicked);
        statisticsSecondItem = new System.Windows.Forms.MenuItem();
        statisticsSecondItem.Text = StringTable.Get(746934021);
        statisticsMenu.MenuItems.Add(statisticsSecondItem);
        statisticsSecondItem.Click += new System.EventHandler(this.OnSecondItemClicked);
        statisticsExitItem = new System.Windows.Forms.MenuItem();
        statisticsExitItem.Text = StringTable.Get(746934143);
        statisticsMainMenu.MenuItems.Add(statisticsExitItem);
        statisticsExitItem.Click += new System.EventHandler(this.OnExitMenuClick);
    }

    private void BuildViewMenu()
    {
        viewMainMenu = new System.Windows.Forms.MainMenu();
        viewMenu = new System.Windows.Forms.MenuItem();
        viewMenu.Text = StringTable.Get(746934134);
        viewMainMenu.MenuItems.Add(viewMenu);
        // viewFirstItem and viewSecondItem sit in viewSubMenu and run OnRemoveAlarmClicked and
        // OnAddAlarmClicked, which are defined at the end of this file.
        viewSubMenu = new System.Windows.Forms.MenuItem();
        viewSubMenu.Text = StringTable.Get(746934121);
        viewMenu.MenuItems.Add(viewSubMenu);
        viewFirstItem = new System.Windows.Forms.MenuItem();
        viewFirstItem.Text = StringTable.Get(746934115);
        viewSubMenu.MenuItems.Add(viewFirstItem);
        viewFirstItem.Click += new System.EventHandler(this.OnRemoveAlarmClicked);
        viewSecondItem = new System.Windows.Forms.MenuItem();
        viewSecondItem.Text = StringTable.Get(746934103);
        viewSubMenu.MenuItems.Add(viewSecondItem);
        viewSecondItem.Click += new System.EventHandler(this.OnAddAlarmClicked);
        viewSeparatorItem = new System.Windows.Forms.MenuItem();
        viewMenu.MenuItems.Add(viewSeparatorItem);
        viewSeparatorItem.Text = StringTable.Get(746933260);
        viewHomeItem = new System.Windows.Forms.MenuItem();
        viewHomeItem.Text = StringTable.Get(746934091);
        viewMenu.MenuItems.Add(viewHomeItem);
        viewHomeItem.Click += new System.EventHandler(this.OnFirstItemClicked);
        viewDoneItem = new System.Windows.Forms.MenuItem();
        viewDoneItem.Text = StringTable.Get(746933949);
        viewMenu.MenuItems.Add(viewDoneItem);
        viewDoneItem.Click += new System.EventHandler(this.OnSecondItemClicked);
        viewExitItem = new System.Windows.Forms.MenuItem();
        viewExitItem.Text = StringTable.Get(746933943);
        viewMainMenu.MenuItems.Add(viewExitItem);
        viewExitItem.Click += new System.EventHandler(this.OnExitMenuClick);
    }

    private void BuildToolsSubMenus()
    {
        // toolsMenu is added to the bar before toolsExitItem, so the bar holds the menu first and
        // the exit entry second. The submenus are filled under toolsMenu afterwards.
        toolsMainMenu = new System.Windows.Forms.MainMenu();
        toolsMenu = new System.Windows.Forms.MenuItem();
        toolsMenu.Text = StringTable.Get(746933934);
        toolsMainMenu.MenuItems.Add(toolsMenu);
        toolsExitItem = new System.Windows.Forms.MenuItem();
        toolsExitItem.Text = StringTable.Get(746933921);
        toolsMainMenu.MenuItems.Add(toolsExitItem);
        toolsExitItem.Click += new System.EventHandler(OnExitMenuClick);
        toolsAlarmsMenu = new System.Windows.Forms.MenuItem();
        toolsAlarmsMenu.Text = StringTable.Get(746933912);
        toolsMenu.MenuItems.Add(toolsAlarmsMenu);
        // Popup is raised each time toolsAlarmsMenu is about to open, so OnAlarmsMenuPopup runs
        // before its items are shown.
        toolsAlarmsMenu.Popup += new System.EventHandler(this.OnAlarmsMenuPopup);
        toolsAlarmItemOne = new System.Windows.Forms.MenuItem();
        toolsAlarmItemOne.Text = StringTable.Get(746933906);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemOne);
        // All eight alarm items share OnAlarmItemClick, which receives the clicked MenuItem as
        // sender. Adding, removing or reordering items here changes what that handler is given.
        toolsAlarmItemOne.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemTwo = new System.Windows.Forms.MenuItem();
        toolsAlarmItemTwo.Text = StringTable.Get(746933894);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemTwo);
        toolsAlarmItemTwo.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemThree = new System.Windows.Forms.MenuItem();
        toolsAlarmItemThree.Text = StringTable.Get(746934010);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemThree);
        toolsAlarmItemThree.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemFour = new System.Windows.Forms.MenuItem();
        toolsAlarmItemFour.Text = StringTable.Get(746933998);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemFour);
        toolsAlarmItemFour.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemFive = new System.Windows.Forms.MenuItem();
        toolsAlarmItemFive.Text = StringTable.Get(746933986);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemFive);
        toolsAlarmItemFive.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemSix = new System.Windows.Forms.MenuItem();
        toolsAlarmItemSix.Text = StringTable.Get(746933974);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemSix);
        toolsAlarmItemSix.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemSeven = new System.Windows.Forms.MenuItem();
        toolsAlarmItemSeven.Text = StringTable.Get(746933962);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemSeven);
        toolsAlarmItemSeven.Click += new System.EventHandler(this.OnAlarmItemClick);
        toolsAlarmItemEight = new System.Windows.Forms.MenuItem();
        toolsAlarmItemEight.Text = StringTable.Get(746933822);
        toolsAlarmsMenu.MenuItems.Add(toolsAlarmItemEight);
        toolsAlarmItemEight.Click += new System.EventHandler(this.OnAlarmItemClick);
        // applicationsMenuItem is added to the alarms submenu with no Click handler attached.
        applicationsMenuItem = new System.Windows.Forms.MenuItem();
        applicationsMenuItem.Text = StringTable.Get(746933810);
        toolsAlarmsMenu.MenuItems.Add(applicationsMenuItem);
        // toolsSeparatorItem is assigned a new item three times in this method. Each instance
        // stays in toolsMenu, but the field ends up holding only the last one.
        toolsSeparatorItem = new System.Windows.Forms.MenuItem();
        toolsMenu.MenuItems.Add(toolsSeparatorItem);
        toolsSeparatorItem.Text = StringTable.Get(746933260);
        toolsSnoozeMenu = new System.Windows.Forms.MenuItem();
        toolsSnoozeMenu.Text = StringTable.Get(746933798);
        toolsMenu.MenuItems.Add(toolsSnoozeMenu);
        toolsSnoozeItemOne = new System.Windows.Forms.MenuItem();
        toolsSnoozeItemOne.Text = StringTable.Get(746933784);
        toolsSnoozeMenu.MenuItems.Add(toolsSnoozeItemOne);
        // Both snooze items share OnSnoozeClicked. The repeat and time groups below use a separate
        // handler for each option instead.
        toolsSnoozeItemOne.Click += new System.EventHandler(this.OnSnoozeClicked);
        toolsSnoozeItemTwo = new System.Windows.Forms.MenuItem();
        toolsSnoozeItemTwo.Text = StringTable.Get(746933772);
        toolsSnoozeMenu.MenuItems.Add(toolsSnoozeItemTwo);
        toolsSnoozeItemTwo.Click += new System.EventHandler(this.OnSnoozeClicked);
        toolsRepeatMenu = new System.Windows.Forms.MenuItem();
        toolsRepeatMenu.Text = StringTable.Get(746933760);
        toolsMenu.MenuItems.Add(toolsRepeatMenu);
        toolsRepeatItemOne = new System.Windows.Forms.MenuItem();
        toolsRepeatItemOne.Text = StringTable.Get(746933882);
        toolsRepeatMenu.MenuItems.Add(toolsRepeatItemOne);
        toolsRepeatItemOne.Click += new System.EventHandler(this.OnRepeatOptionOneClick);
        toolsRepeatItemTwo = new System.Windows.Forms.MenuItem();
        toolsRepeatItemTwo.Text = StringTable.Get(746933870);
        toolsRepeatMenu.MenuItems.Add(toolsRepeatItemTwo);
        toolsRepeatItemTwo.Click += new System.EventHandler(this.OnRepeatOptionTwoClick);
        toolsTimeMenu = new System.Windows.Forms.MenuItem();
        toolsTimeMenu.Text = StringTable.Get(746933858);
        toolsMenu.MenuItems.Add(toolsTimeMenu);
        toolsTimeItemOne = new System.Windows.Forms.MenuItem();
        toolsTimeItemOne.Text = StringTable.Get(746933844);
        toolsTimeMenu.MenuItems.Add(toolsTimeItemOne);
        toolsTimeItemOne.Click += new System.EventHandler(this.OnTimeOptionOneClick);
        toolsTimeItemTwo = new System.Windows.Forms.MenuItem();
        toolsTimeItemTwo.Text = StringTable.Get(746933832);
        toolsTimeMenu.MenuItems.Add(toolsTimeItemTwo);
        toolsTimeItemTwo.Click += new System.EventHandler(this.OnTimeOptionTwoClick);
        toolsSeparatorItem = new System.Windows.Forms.MenuItem();
        toolsMenu.MenuItems.Add(toolsSeparatorItem);
        toolsSeparatorItem.Text = StringTable.Get(746933260);
        toolsLogItem = new System.Windows.Forms.MenuItem();
        toolsLogItem.Text = StringTable.Get(746932668);
        toolsMenu.MenuItems.Add(toolsLogItem);
        toolsLogItem.Click += new System.EventHandler(this.OnLogClick);
        toolsSeparatorItem = new System.Windows.Forms.MenuItem();
        toolsMenu.MenuItems.Add(toolsSeparatorItem);
        toolsSeparatorItem.Text = StringTable.Get(746933260);
        toolsHelpItem = new System.Windows.Forms.MenuItem();
        toolsHelpItem.Text = StringTable.Get(746932662);
        toolsMenu.MenuItems.Add(toolsHelpItem);
        toolsHelpItem.Click += new System.EventHandler(this.OnHelpClick);
    }

    private void ShowEmptyState()
    {
        // IconButton replaces both lists. pageState becomes 1 before ApplyTestMenu, so the next
        // OnToggleClicked press starts monitoring.
        SecondaryList.Items.Clear();
        Logger.LogWarning(StringTable.Get(746932648));
        IconButton.Visible = true;
        IconButton.Enabled = true;
        SecondaryList.Visible = false;
        PrimaryList.Visible = false;
        pageState = 1;
        ApplyTestMenu();
    }

    private void ShowStoredAlarmList()
    {
        Logger.LogWarning(StringTable.Get(746932630));
        // pageState is set to 2 before RefreshCurrentPage, so that call and anything it reaches
        // see the list state.
        pageState = 2;
        RefreshCurrentPage(false);
        CalculateVisibleItems();
        // Layout is suspended only after RefreshCurrentPage and CalculateVisibleItems.
        // SecondaryList stays hidden and empty while it is rebuilt, and ResumeLayout(false) at the
        // end applies all the changes without forcing a layout at once.
        SuspendLayout();
        SecondaryList.Visible = false;
        SecondaryList.Items.Clear();
        SecondaryList.HorizontalAlignment = StringAlignment.Center;
        SecondaryList.ShowSubText = true;
        SecondaryList.SpaceLeft = 0;
        SecondaryList.ItemHeight = itemHeight;
        // Adds one row per stored alarm, in list order, so row i always matches Alarms[i]. With
        // three alarms, rows 0, 1 and 2 get their text from GetAlarmDescription(0, true) through
        // GetAlarmDescription(2, true). The SelectedIndex restore below relies on this match.
        for (int index = 0; index < AppState.GetSettings().Alarms.Count; index++)
        {
            TouchListBox.TouchListItem item = new TouchListBox.TouchListItem();
            item.Text = SleepSense.ApplicationSettings.GetAlarmDescription(index, true);
            // Status 0 picks one theme icon, and any other status picks the second icon.
            if (AppState.GetSettings().Alarms[index].Status == 0)
            {
                SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931600), ref item);
            }
            else
            {
                SleepSense.ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931587), ref item);
            }
            SecondaryList.Items.Add(item);
        }
        // SecondaryList takes PrimaryList's exact place. The Size assignment sets the height
        // again, so it replaces the Height line above it.
        SecondaryList.Height = PrimaryList.Height;
        SecondaryList.Location = new Point(PrimaryList.Location.X, PrimaryList.Location.Y);
        SecondaryList.Size = new Size(PrimaryList.Size.Width, PrimaryList.Size.Height);
        SecondaryList.UpdateList();
        IconButton.Visible = false;
        PrimaryList.Visible = false;
        SecondaryList.Visible = true;
        // Only soft key 1 gets a label. The second key is passed -1 with an empty string.
        SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnBack, -1, string.Empty);
        backItem.Text = AppState.GetStrings().BtnBack;
        Menu = backMainMenu;
        Text = AppState.GetStrings().SelectAlarm;
        // With alarmIndex -1 no row is selected in the rebuilt list. A value of 0 or more selects
        // the row for that alarm.
        if (alarmIndex >= 0)
        {
            SecondaryList.SelectedIndex = alarmIndex;
        }
        ResumeLayout(false);
    }

    private void OnAlarmClicked(object sender, EventArgs e)
    {
        ShowPage(2);
    }

    private void OnRemoveAlarmClicked(object sender, EventArgs e)
    {
        // The log line is formatted with the current alarmIndex before any check runs.
        Logger.LogWarning(string.Format(StringTable.Get(746932609), alarmIndex.ToString()));
        // With only one alarm left, removal is refused before any dialog opens, so this handler
        // never empties the list.
        if (AppState.GetSettings().Alarms.Count == 1)
        {
            return;
        }
        // Stamp the moment the confirmation opens. Another dialog that restamps DialogTimestamp while
        // this one is up makes the check after the box abort the removal.
        AppState.DialogTimestamp = DateTime.Now.Ticks;
        long dialogTicks = AppState.DialogTimestamp;
        // Button2 makes No the default choice, so confirming without moving the focus cancels the
        // removal.
        if (MessageBox.Show(AppState.GetStrings().qRemoveAlarm, AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
        {
            return;
        }
        if (dialogTicks != AppState.DialogTimestamp)
        {
            return;
        }
        // From here on, alarmsDirty is set and SaveAlarmChanges and LoadMainScreen run even when
        // the bounds check skips RemoveAt. For example, alarmIndex -1 removes nothing but still
        // saves and reloads.
        alarmsDirty = true;
        // Count is checked again after the dialog. With three alarms and alarmIndex 1, entry 1 is
        // removed, two remain, and the old entry 2 moves down to index 1.
        if (AppState.GetSettings().Alarms.Count > 1 && alarmIndex >= 0 && alarmIndex < AppState.GetSettings().Alarms.Count)
        {
            AppState.GetSettings().Alarms.RemoveAt(alarmIndex);
        }
        SaveAlarmChanges();
        LoadMainScreen(false);
    }

    private void OnAddAlarmClicked(object sender, EventArgs e)
    {
        Logger.LogWarning(string.Format(StringTable.Get(746932713), new object[0]));
        // StoreEditedAlarm runs before the list grows, while alarmIndex still refers to the alarm
        // being left.
        StoreEditedAlarm();
        // The new alarm is built from DefaultAlarmInHours, appended, and the settings are saved at
        // once, before the editor opens.
        AppState.GetSettings().Alarms.Add(SleepSense.ApplicationSettings.InitializeAlarmControl(AppState.GetSettings().DefaultAlarmInHours));
        AppState.GetSettings().Save();
        // The new alarm is last in the list. With four alarms after the add, alarmIndex becomes 3,
        // and AppState.SelectedAlarmIndex is set to the same value.
        alarmIndex = AppState.GetSettings().Alarms.Count - 1;
        AppState.SelectedAlarmIndex = alarmIndex;
        // When UseEditCopy is false, EditedAlarm is left as it was. When true, it gets the object
        // returned by Clone instead of the list entry itself.
        if (AppState.UseEditCopy())
        {
            EditedAlarm = (SleepSense.ApplicationSettings.AlarmControl)AppState.GetSettings().Alarms[alarmIndex].Clone();
        }
        alarmsDirty = true;
        // The original sender and event arguments are passed straight on to OpenAlarmEditor.
        OpenAlarmEditor(sender, e);
    }
}
