/*
 * Builds the touch-list screens for application settings and saves edited alarm values back to the
 * shared settings. BuildSettingsList fills PrimaryList with one row per visible setting and
 * records each row's field id in RowFieldIds. BuildSettingDetailList then reads
 * RowFieldIds[ListSelectedIndex], and PopulateSettingOptions turns that id into a list of choices
 * with a checkmark on the current one. SaveRowValue also reads RowFieldIds[ListSelectedIndex], but
 * treats the ids as alarm fields and copies one edited value into settings.Alarms[alarmIndex]. All
 * of these depend on ListSelectedIndex pointing at a filled entry of RowFieldIds.
 */
using System;
using System.Drawing;

using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;

using SleepSense;


public sealed partial class AlarmSettingsForm : TForm
{
    #region Alarm Clock Settings

    /// <summary>
    /// Writes back only the field of the selected row. It maps RowFieldIds[ListSelectedIndex] to
    /// one alarm property and copies it from EditedAlarm, descriptionBox or PickerDate into
    /// settings.Alarms[alarmIndex]. ListSelectedIndex must be a valid row, and alarmIndex a valid
    /// index into Alarms.
    /// </summary>
    private void SaveRowValue()
    {
        // The flag is set before the switch, so a row id that matches no case still counts as a
        // change.
        hasChanges = true;

        // The write goes into the object returned by GetSettings, so the change reaches whatever
        // else reads that same settings object.
        ApplicationSettings settings = AppState.GetSettings();

        switch (RowFieldIds[ListSelectedIndex])
        {
            case 0: //Alarm status (ON/OFF)
                settings.Alarms[alarmIndex].Status = EditedAlarm.Status;
                break;

            case 1: //Description
                // Any text that contains the placeholder anywhere clears the whole box. For
                // example, text made of the placeholder plus a typed word still ends up saved as
                // an empty description.
                if (descriptionBox.TextBoxText.Contains(AppState.GetStrings().TypeHere))
                {
                    descriptionBox.TextBoxText = string.Empty;
                }

                settings.Alarms[alarmIndex].Description = descriptionBox.TextBoxText;
                break;

            case 2: //Alarm date
                settings.Alarms[alarmIndex].AlarmTime = PickerDate;
                break;

            // Has no label, but writes the same AlarmTime field from PickerDate as case 2.
            case 3:
                settings.Alarms[alarmIndex].AlarmTime = PickerDate;
                break;

            case 4: //Repeat on days
                settings.Alarms[alarmIndex].RepeatOn = EditedAlarm.RepeatOn;
                break;

            case 5: //Alarm Background Image
                settings.Alarms[alarmIndex].AlarmBackgroundFile = EditedAlarm.AlarmBackgroundFile;
                break;

            case 6: //Alarm Sound file
                settings.Alarms[alarmIndex].AlarmSoundFile = EditedAlarm.AlarmSoundFile;
                break;

            case 7: //Alarm Volume level
                settings.Alarms[alarmIndex].AlarmVolumeLevel = EditedAlarm.AlarmVolumeLevel;
                // Copies the volume to the wake-up volume as well, unless EasyItems contains the
                // looked-up item. While that item is absent, the two levels stay in step.
                if (!StringExtensions.ContainsListItem(settings.EasyItems, StringTable.Get(746934314)))
                    settings.Alarms[alarmIndex].WakeUpVolumeLevel = EditedAlarm.AlarmVolumeLevel;
                break;

            case 8: //Alarm Vibrate (ON/OFF)
                settings.Alarms[alarmIndex].AlarmVibrate = EditedAlarm.AlarmVibrate;
                // Mirrors vibrate into wake-up vibrate in the same way, keyed on a different
                // EasyItems entry.
                if (!StringExtensions.ContainsListItem(settings.EasyItems, StringTable.Get(746934306)))
                    settings.Alarms[alarmIndex].WakeUpVibrate = EditedAlarm.AlarmVibrate;
                break;

            case 9: //WakeUp BackgroundImage
                settings.Alarms[alarmIndex].WakeUpBackgroundFile = EditedAlarm.WakeUpBackgroundFile;
                break;

            case 10: //WakeUp Sound file
                settings.Alarms[alarmIndex].WakeUpSoundFile = EditedAlarm.WakeUpSoundFile;
                break;

            case 11: //WakeUp Volume level
                settings.Alarms[alarmIndex].WakeUpVolumeLevel = EditedAlarm.WakeUpVolumeLevel;
                break;

            case 12: //WakeUp Vibrate (ON/OFF)
                settings.Alarms[alarmIndex].WakeUpVibrate = EditedAlarm.WakeUpVibrate;
                break;

            case 13: //Theme
                settings.Alarms[alarmIndex].ThemeFolder = EditedAlarm.ThemeFolder;
                break;

            case 14: //SnoozeTime
                settings.Alarms[alarmIndex].SnoozeMinutes = EditedAlarm.SnoozeMinutes;
                break;

            case 15: //PhaseMinutes
                settings.Alarms[alarmIndex].PhaseMinutes = EditedAlarm.PhaseMinutes;
                break;

            default:
                break;
        }

        // Refreshes the shown description and the active alarm after the write, so the screen
        // reflects the new value.
        this.ShowAlarmDescription();
        this.RefreshActiveAlarm();
    }

    /// <summary>
    /// Switches the form to page 4 through ShowPage.
    /// </summary>
    private void OnSettingsClicked(object sender, EventArgs e)
    {
        this.ShowPage(4);
    }

    #endregion


    #region Touch list

    /// <summary>
    /// Rebuilds the main settings list from the current settings. The RowFieldIds entry for each
    /// row is written in the same order the rows are added, so row n always maps to the id of the
    /// nth added item. With Interface 1, GSensorID -1 and ShowSensorRelatedItems false, the ids are
    /// 0, 2, 4, 5, 9, 10, 11, 12 and 20, which is 9 rows. With Interface 0, only ids 0 and 2
    /// appear.
    /// </summary>
    private void BuildSettingsList()
    {
        // Runs before any sizing, since maxMainItems and itemHeight are used further down.
        this.CalculateVisibleItems();

        // This counter indexes RowFieldIds and must move in step with every Items.Add. Skipping
        // the increment would shift every later id onto the wrong row.
        int row = 0;

        this.SuspendLayout();

        // All three panels stay hidden while the list is rebuilt and are shown again at the end.
        ContentPanel.Visible = false;
        PrimaryList.Visible = false;
        TimePanel.Visible = false;

        // Clearing the items here and rewriting RowFieldIds from row 0 means entries past the new
        // row count keep old ids. Only indexes below Items.Count are meaningful.
        PrimaryList.Items.Clear();
        PrimaryList.HorizontalAlignment = StringAlignment.Center;
        PrimaryList.ShowSubText = true;
        PrimaryList.SpaceLeft = 0;

        FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746935049));

        ApplicationSettings settings = AppState.GetSettings();
        TouchListBox.TouchListItem item;

        //Interface
        item = new TouchListBox.TouchListItem();
        item.Text = AppState.GetStrings().Interface;
        item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.InterfaceName(settings.Interface));
        PrimaryList.Items.Add(item);
        RowFieldIds[row++] = 0;

        //Low battery level
        if (settings.GSensorID >= 0 || settings.ShowSensorRelatedItems)
        {
            // The sensor-related rows need both conditions: a sensor id of 0 or more (or the
            // ShowSensorRelatedItems override), and Interface equal to 1.
            if (settings.Interface == 1)
            {
                item = new TouchListBox.TouchListItem();
                item.Text = AppState.GetStrings().LowBatteryLevel;
                // A level of 0 is shown as the always-on text rather than as a percentage.
                if (settings.LowBatteryLevel == 0)
                    item.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().SensorAlwaysOn);
                else
                    item.SubText = string.Format(AppState.GetStrings().wPercentage, settings.LowBatteryLevel);
                PrimaryList.Items.Add(item);
                RowFieldIds[row++] = 1;
            }
        }

        //Debug level
        item = new TouchListBox.TouchListItem();
        item.Text = AppState.GetStrings().DebugLogfile;
        // DebugLevel 0 shows off, 1 shows on, and any other value shows the detailed text.
        if (settings.DebugLevel == 0)
            item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
        else if (settings.DebugLevel == 1)
            item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(true));
        else
            item.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().DebugDetailed);
        PrimaryList.Items.Add(item);
        RowFieldIds[row++] = 2;

        //TimeOut
        if (settings.GSensorID >= 0 || settings.ShowSensorRelatedItems)
        {
            if (settings.Interface == 1)
            {
                item = new TouchListBox.TouchListItem();
                item.Text = AppState.GetStrings().TimeOut;
                item.SubText = string.Format(StringTable.Get(746934802), settings.TimeOutMinutes, AppState.GetStrings().Minutes);
                PrimaryList.Items.Add(item);
                RowFieldIds[row++] = 3;
            }
        }

        //Vibrate led id
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().VibrateLedNo;
            // The value -1 means automatic. Any other value is printed as a number.
            if (settings.VibrateLedID == -1)
                item.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Automatic);
            else
                item.SubText = string.Format(StringTable.Get(746934901), settings.VibrateLedID);
            PrimaryList.Items.Add(item);
            RowFieldIds[row++] = 4;
        }

        //GSensorID
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().GSensorID;
            // Maps -1 to off, 0 to automatic, and 1 to 4 to entries 0 to 3 of GetSensorNames. Any
            // other value leaves SubText unset.
            if (settings.GSensorID == -1)
                item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
            else if (settings.GSensorID == 0)
                item.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Automatic);
            else if (settings.GSensorID == 1)
                item.SubText = AppState.GetSensorNames()[0];
            else if (settings.GSensorID == 2)
                item.SubText = AppState.GetSensorNames()[1];
            else if (settings.GSensorID == 3)
                item.SubText = AppState.GetSensorNames()[2];
            else if (settings.GSensorID == 4)
                item.SubText = AppState.GetSensorNames()[3];
            PrimaryList.Items.Add(item);
            RowFieldIds[row++] = 5;
        }

        //GSensorSensitivityLevel and GSensorAdjustment
        if (settings.GSensorID >= 0 || settings.ShowSensorRelatedItems)
        {
            if (settings.Interface == 1)
            {
                item = new TouchListBox.TouchListItem();
                item.Text = AppState.GetStrings().GSensorSensitivityLevel;
                item.SubText = string.Format(StringTable.Get(746934901), settings.GSensorSensitivityLevel);
                PrimaryList.Items.Add(item);
                RowFieldIds[row++] = 6;

                item = new TouchListBox.TouchListItem();
                item.Text = AppState.GetStrings().GSensorAdjustment;
                item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(settings.GSensorAdjustment));
                PrimaryList.Items.Add(item);
                RowFieldIds[row++] = 7;
            }
        }

        //PhonePlacementFaceDown
        if (settings.GSensorID >= 0 || settings.ShowSensorRelatedItems)
        {
            if (settings.Interface == 1)
            {
                item = new TouchListBox.TouchListItem();
                item.Text = AppState.GetStrings().PhonePlacementFaceDown;
                // The false and true branches differ only in the argument passed to OnOffText.
                if (!settings.PhonePlacementFaceDown)
                    item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                else
                    item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(true));
                PrimaryList.Items.Add(item);
                RowFieldIds[row++] = 8;
            }
        }

        //MenuItem
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().MenuItems;
            // The value -1 is shown as automatic, the same value PopulateSettingOptions marks as
            // automaticIndex.
            if (settings.MenuItems == -1)
                item.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Automatic);
            else
                item.SubText = string.Format(StringTable.Get(746934901), settings.MenuItems);
            PrimaryList.Items.Add(item);
            RowFieldIds[row++] = 9;
        }

        //StartPage
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().StartPage;
            // Only the values 0 and 1 set a subtitle. Other values leave SubText unset.
            if (settings.StartPage == 0)
                item.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().StartPageHome);
            else if (settings.StartPage == 1)
                item.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().StartPageTime);
            PrimaryList.Items.Add(item);
            RowFieldIds[row++] = 10;
        }

        //TimeOutWithMovement
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().TimeOutWithMovement;
            // Values 0 to 3 map to disabled, turn and shake, turn only, and shake only. Other
            // values leave SubText unset.
            if (settings.TimeOutWithMovement == 0)
                item.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.EnabledText(false));
            else if (settings.TimeOutWithMovement == 1)
                item.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().TurnAndShake);
            else if (settings.TimeOutWithMovement == 2)
                item.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().TurnOnly);
            else if (settings.TimeOutWithMovement == 3)
                item.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().ShakeOnly);
            PrimaryList.Items.Add(item);
            RowFieldIds[row++] = 11;
        }

        //PowerUsage
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().PowerUsage;
            // The value 0 shows the no-change text. Any other value is formatted as a level.
            if (settings.PowerUsage == 0)
                item.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().NoChange);
            else
                item.SubText = string.Format(AppState.GetStrings().Level, settings.PowerUsage);
            PrimaryList.Items.Add(item);
            RowFieldIds[row++] = 12;
        }

        //Advanced settings...
        if (settings.Interface == 1)
        {
            item = new TouchListBox.TouchListItem();
            item.Text = AppState.GetStrings().AdvancedSettings;
            item.SubText = string.Empty;
            PrimaryList.Items.Add(item);
            // The advanced entry uses id 20, outside the 0 to 12 range handled by
            // PopulateSettingOptions, so it opens no checkmark list there.
            RowFieldIds[row++] = 20;
        }

        // Height is the row count capped at maxMainItems. For example, 9 rows with a cap of 7 give
        // 7 * itemHeight, and the remaining rows are reached by scrolling.
        int newTouchListHeight = PrimaryList.Items.Count;

        if (newTouchListHeight > maxMainItems)
            newTouchListHeight = maxMainItems;

        PrimaryList.Height = newTouchListHeight * itemHeight;
        // The panel is sized from the list height plus ListPadding, so it has to come after
        // PrimaryList.Height is set.
        ContentPanel.Size = new Size(ContentPanel.Size.Width, PrimaryList.Height + ListPadding);

        PrimaryList.UpdateList();

        // Restores the previous selection after UpdateList. A negative index leaves the list with
        // no selection.
        if (ListSelectedIndex >= 0)
        {
            PrimaryList.SelectedIndex = ListSelectedIndex;
        }

        // The panel is shown before RefreshContentPanel and the list after it, keeping this order on
        // every rebuild.
        ContentPanel.Visible = true;
        this.RefreshContentPanel();
        PrimaryList.Visible = true;

        // Passing false resumes layout without forcing an immediate layout pass.
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Builds the choice list for the row picked in the main list. The layout switches to
    /// left-aligned items without subtext, indented by 20. It differs from BuildSettingsList in
    /// capping rows at MaxVisibleItems and in calling the two hook methods around UpdateList.
    /// </summary>
    private void BuildSettingDetailList()
    {
        this.CalculateVisibleItems();

        this.SuspendLayout();

        ContentPanel.Visible = false;
        PrimaryList.Visible = false;
        TimePanel.Visible = false;

        PrimaryList.HorizontalAlignment = StringAlignment.Near;
        PrimaryList.ShowSubText = false;
        PrimaryList.SpaceLeft = 20;
        // The snapshot is taken before the options are populated, and most cases compare their
        // choices against it to place the checkmark.
        settingsSnapshot = (ApplicationSettings)AppState.GetSettings().Clone();

        PrimaryList.Items.Clear();

        TouchListBox.TouchListItem item;

        // Row 0 is always this title, built from TitleText, a colon string and TitleSuffix. The
        // options therefore start at row 1.
        item = new TouchListBox.TouchListItem();
        item.Text = string.Format(StringTable.Get(746930950), TitleText, AppState.GetStrings().cColon, TitleSuffix);
        PrimaryList.Items.Add(item);

        // Reads RowFieldIds[ListSelectedIndex], so ListSelectedIndex must still point at the
        // main-list row that was tapped.
        this.PopulateSettingOptions();

        int newTouchListHeight = PrimaryList.Items.Count;

        if (newTouchListHeight > MaxVisibleItems)
            newTouchListHeight = MaxVisibleItems;

        PrimaryList.Height = newTouchListHeight * itemHeight;
        ContentPanel.Size = new Size(ContentPanel.Size.Width, PrimaryList.Height + ListPadding);

        // Runs after sizing but before UpdateList and before the selection is restored.
        this.OnDetailListBuilding();

        PrimaryList.UpdateList();

        // DetailSelectedIndex is the row set by PopulateSettingOptions. If no choice matched, it
        // stays -1 and nothing is selected.
        if (DetailSelectedIndex >= 0)
        {
            PrimaryList.SelectedIndex = DetailSelectedIndex;
        }

        this.OnDetailListBuilt();

        ContentPanel.Visible = true;
        this.RefreshContentPanel();
        PrimaryList.Visible = true;

        this.ResumeLayout(false);
    }

    /// <summary>
    /// Has no statements. BuildSettingDetailList calls it after sizing the list and before
    /// UpdateList.
    /// </summary>
    private void OnDetailListBuilding()
    {
    }

    /// <summary>
    /// Has no statements. BuildSettingDetailList calls it after the selection is restored and
    /// before the panels are shown.
    /// </summary>
    private void OnDetailListBuilt()
    {
    }

    /// <summary>
    /// Appends one item per choice for the current field id and tracks three row indexes.
    /// DetailSelectedIndex is the checked row, automaticIndex the automatic choice, and
    /// defaultIndex the default choice. Every item gets the theme icon first. Items whose value
    /// differs from the compared setting then have ShowCategoryIcon turned off, so only matching
    /// rows show it. When several rows match, the last one sets DetailSelectedIndex.
    /// </summary>
    private void PopulateSettingOptions()
    {
        // All three indexes are reset on every call, so they stay -1 for fields with no such
        // choice. For example, ids 0, 2, 3 and 6 never set automaticIndex.
        automaticIndex = -1;
        defaultIndex = -1;
        DetailSelectedIndex = -1;

        TouchListBox.TouchListItem item;
        // Starts at 1 because row 0 is the title added by BuildSettingDetailList.
        int row = 1;
        string[] array;
        // Holds the numeric value of the current choice and is compared against the setting after
        // each item is built.
        int v = 0;

        ApplicationSettings settings = AppState.GetSettings();

        switch (RowFieldIds[ListSelectedIndex])
        {
            case 0: //Interface
                // Two fixed choices for Interface values 0 and 1. Whichever matches the snapshot
                // becomes the checked row, at row 1 or 2.
                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.InterfaceName(0));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.Interface == 0)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;

                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.InterfaceName(1));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.Interface == 1)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;
                break;

            case 1: //LowBatteryLevel
                // Lists are stored as comma-separated text; the looked-up token is stripped before
                // splitting. The loop runs from the last entry to the first, so stored "5,10,15"
                // shows as 15, 10, 5. The special token maps to 0, the level the main list shows as
                // always on, and marks the default row.
                array = settings.LowBatteryArray.Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = array.Length - 1; index >= 0; index--)
                {
                    item = new TouchListBox.TouchListItem();
                    if (array[index].Equals(StringTable.Get(746931048)))
                    {
                        item.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().SensorAlwaysOn);
                        v = 0;
                        defaultIndex = row;
                    }
                    else
                    {
                        // int.Parse throws FormatException if any entry, apart from the special
                        // token, is not an integer.
                        v = int.Parse(array[index]);
                        item.Text = string.Format(AppState.GetStrings().wPercentage, v.ToString());
                    }
                    // The icon is applied to every item, and the next check hides it again on rows
                    // that don't match the stored level.
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.LowBatteryLevel)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 2: //DebugLevel
                // Three fixed rows map DebugLevel 0, 1 and 2 to rows 1, 2 and 3, matching the
                // three subtitles the main list can show.
                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.DebugLevel == 0)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;

                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(true));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.DebugLevel == 1)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;

                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().DebugDetailed);
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.DebugLevel == 2)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;
                break;

            case 3: //TimeOut
                // Same reversed, comma-split pattern as the battery list, but with no special
                // token, so every entry must parse as an integer.
                array = settings.SleepTimerMinutesArray.Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = array.Length - 1; index >= 0; index--)
                {
                    item = new TouchListBox.TouchListItem();
                    v = int.Parse(array[index]);
                    item.Text = string.Format(StringTable.Get(746934802), v.ToString(), AppState.GetStrings().Minutes);
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.TimeOutMinutes)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 4: //VibrateLedID
                // The automatic token maps to -1, the same value BuildSettingsList shows as automatic,
                // and marks automaticIndex.
                array = settings.VibrateLedArray.Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = array.Length - 1; index >= 0; index--)
                {
                    item = new TouchListBox.TouchListItem();
                    if (array[index].Equals(StringTable.Get(746931057)))
                    {
                        item.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Automatic);
                        v = -1;
                        automaticIndex = row;
                    }
                    else
                    {
                        v = int.Parse(array[index]);
                        item.Text = string.Format(StringTable.Get(746934901), v.ToString());
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.VibrateLedID)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 5: //GSensorID
                // Unlike the settings-driven lists, the choices come from a looked-up string and
                // run first to last. Each recognised token sets v to -1 through 4, the same codes
                // the main list displays.
                array = StringTable.Get(746932397).Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = 0; index < array.Length; index++)
                {
                    item = new TouchListBox.TouchListItem();
                    if (array[index].Equals(StringTable.Get(746931057)))
                    {
                        v = -1;
                        item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.EnabledText(false));
                    }
                    else if (array[index].Equals(StringTable.Get(746931048)))
                    {
                        v = 0;
                        item.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Automatic);
                    }
                    else if (array[index].Equals(StringTable.Get(746934490)))
                    {
                        v = 1;
                        item.Text = AppState.GetSensorNames()[0];
                    }
                    else if (array[index].Equals(StringTable.Get(746934482)))
                    {
                        v = 2;
                        item.Text = AppState.GetSensorNames()[1];
                    }
                    else if (array[index].Equals(StringTable.Get(746934474)))
                    {
                        v = 3;
                        item.Text = AppState.GetSensorNames()[2];
                    }
                    else if (array[index].Equals(StringTable.Get(746934466)))
                    {
                        v = 4;
                        item.Text = AppState.GetSensorNames()[3];
                    }
                    // An entry that matches none of the tokens keeps the previous entry's v and
                    // leaves the text empty.
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.GSensorID)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 6: //GSensorSensitivityLevel
                // Sensitivity choices are listed from the last stored entry to the first, each
                // parsed as an integer.
                array = settings.GSensorSensitivityLevelsArray.Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = array.Length - 1; index >= 0; index--)
                {
                    item = new TouchListBox.TouchListItem();
                    v = int.Parse(array[index]);
                    item.Text = string.Format(StringTable.Get(746934901), v.ToString());
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.GSensorSensitivityLevel)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 7: //GSensorAdjustment
                item = new TouchListBox.TouchListItem();
                // Passes 0 and 1 to OnOffText and compares GSensorAdjustment with 0 and 1 to
                // choose the checked row.
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(0));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.GSensorAdjustment == 0)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;

                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(1));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.GSensorAdjustment == 1)
                    DetailSelectedIndex = row;
                else
                    item.ShowCategoryIcon = false;
                PrimaryList.Items.Add(item);
                row++;
                break;

            case 8: //PhonePlacementFaceDown
                // Row 1 is the on choice (face down true) and row 2 is off, the reverse of the
                // off-then-on order used for DebugLevel.
                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(true));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (!settingsSnapshot.PhonePlacementFaceDown)
                    item.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = row;
                PrimaryList.Items.Add(item);
                row++;

                item = new TouchListBox.TouchListItem();
                item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                if (settingsSnapshot.PhonePlacementFaceDown)
                    item.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = row;
                PrimaryList.Items.Add(item);
                row++;
                break;

            case 9: //MenuItems
                // This list is split without stripping the token first, and each entry is parsed
                // directly. An entry of -1 marks the automatic row.
                array = StringTable.Get(746932382).Split(',');
                for (int index = array.Length - 1; index >= 0; index--)
                {
                    item = new TouchListBox.TouchListItem();
                    v = int.Parse(array[index]);
                    if (v == -1)
                    {
                        automaticIndex = row;
                        item.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Automatic);
                    }
                    else
                    {
                        item.Text = string.Format(StringTable.Get(746934901), v.ToString());
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    // This case compares against the live settings value rather than
                    // settingsSnapshot.
                    if (v != settings.MenuItems)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 10: //StartPage
                // Runs first to last. One token maps to 0 and marks defaultIndex, and a second
                // maps to 1 through int.Parse.
                array = StringTable.Get(746932363).Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = 0; index < array.Length; index++)
                {
                    item = new TouchListBox.TouchListItem();
                    if (array[index].Equals(StringTable.Get(746931048)))
                    {
                        item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().StartPageHome);
                        v = 0;
                        defaultIndex = row;
                    }
                    else if (array[index].Equals(StringTable.Get(746934490)))
                    {
                        v = int.Parse(array[index]);
                        item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().StartPageTime);
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.StartPage)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 11: //TimeOutWithMovement
                // Four tokens map to values 0 to 3, in the same order as the subtitles
                // BuildSettingsList shows. The 0 entry is the default row.
                array = StringTable.Get(746932477).Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = 0; index < array.Length; index++)
                {
                    item = new TouchListBox.TouchListItem();
                    if (array[index].Equals(StringTable.Get(746931048)))
                    {
                        item.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.EnabledText(false));
                        v = 0;
                        defaultIndex = row;
                    }
                    else if (array[index].Equals(StringTable.Get(746934490)))
                    {
                        v = int.Parse(array[index]);
                        item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().TurnAndShake);
                    }
                    else if (array[index].Equals(StringTable.Get(746934482)))
                    {
                        v = int.Parse(array[index]);
                        item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().TurnOnly);
                    }
                    else if (array[index].Equals(StringTable.Get(746934474)))
                    {
                        v = int.Parse(array[index]);
                        item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().ShakeOnly);
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.TimeOutWithMovement)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            case 12: //PowerUsage
                // Reads the same looked-up list string as case 11. The token that maps to 0
                // becomes the no-change default row, and every other entry is parsed as a level.
                array = StringTable.Get(746932477).Replace(StringTable.Get(746935796), string.Empty).Split(',');
                for (int index = 0; index < array.Length; index++)
                {
                    item = new TouchListBox.TouchListItem();
                    if (array[index].Equals(StringTable.Get(746931048)))
                    {
                        item.Text = string.Format(StringTable.Get(746934901), AppState.GetStrings().NoChange);
                        v = 0;
                        defaultIndex = row;
                    }
                    else
                    {
                        v = int.Parse(array[index]);
                        item.Text = string.Format(AppState.GetStrings().Level, v.ToString());
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref item);
                    if (v != settingsSnapshot.PowerUsage)
                        item.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = row;
                    PrimaryList.Items.Add(item);
                    row++;
                }
                break;

            default:
                break;
        }
    }

    #endregion
}
