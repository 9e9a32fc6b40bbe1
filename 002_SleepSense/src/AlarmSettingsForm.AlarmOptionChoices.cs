/*
 * Builds and applies the choice lists for one setting of the alarm being edited. PopulateOptions
 * takes the field id that RowFieldIds gives for ListSelectedIndex and fills PrimaryList with one
 * row per choice. The choices are on/off pairs, the seven weekdays, files from two folders, values
 * from comma lists in the settings, or theme folders. It marks the rows that match EditedAlarm and
 * records DetailSelectedIndex, defaultIndex and automaticIndex. ApplySelection switches on the
 * same id, writes the picked row back into EditedAlarm, moves the mark and previews sounds,
 * pictures or vibration. It relies on the row positions and recorded indices left by
 * PopulateOptions for that same id.
 */
using System;
using System.IO;
using mirabyte.Mobile.TouchControls;
using SleepSense;

public sealed partial class AlarmSettingsForm : EvreRex.TransparentControls.TForm
{
    /// <summary>
    /// Each row gets the category icon through ApplicationTheme, and ShowCategoryIcon is then
    /// turned off on rows that don't match the alarm's value, so only matching rows stay marked.
    /// The row position of a match goes into DetailSelectedIndex, which ApplySelection later reads
    /// as the picked row.
    /// </summary>
    private void PopulateOptions()
    {
        // All three are reset to -1 before each fill. A case without a random, off or system row
        // leaves its index at -1, and ApplySelection only acts when DetailSelectedIndex is above
        // 0, so -1 never equals a picked row. DetailSelectedIndex also stays -1 when no row
        // matches the alarm.
        automaticIndex = -1;
        defaultIndex = -1;
        DetailSelectedIndex = -1;
        TouchListBox.TouchListItem newItem;
        // Row numbers start at 1, and ApplySelection uses the same numbering through Items[1],
        // Items[2] and Items[DetailSelectedIndex]. The recorded indices therefore match item
        // positions only when one item already sits at index 0 before these rows are added.
        int counterItem = 1;
        string[] dirs;
        // One value is shared by the volume and minutes loops; it holds the number of the current
        // row for the comparison with the alarm's stored setting.
        int value = 0;
        // Field ids 2 and 3 and any other unlisted id add no rows here and fall to default;
        // ApplySelection handles 2 and 3 with the wheels instead.
        switch (RowFieldIds[ListSelectedIndex])
        {
            case 0:
                // status
                newItem = new TouchListBox.TouchListItem();
                // Status 0 is row 1 and status 1 is row 2. ApplySelection writes 0 for row 1 and 1
                // for row 2, so this order has to stay.
                newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.GetStatusText(0));

                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                if (EditedAlarm.Status != 0)
                    newItem.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = counterItem;

                PrimaryList.Items.Add(newItem);
                counterItem = counterItem + 1;

                newItem = new TouchListBox.TouchListItem();
                newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.GetStatusText(1));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                if (EditedAlarm.Status != 1)
                    newItem.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = counterItem;

                PrimaryList.Items.Add(newItem);
                counterItem = counterItem + 1;

                break;

            case 1:
                // description
                if (EditedAlarm.Description.Length == 0)
                {
                    // An empty description is replaced in EditedAlarm itself, not only in the box,
                    // so the placeholder becomes the stored text unless the user edits it.
                    EditedAlarm.Description = AppState.GetStrings().TypeHere;
                }
                descriptionBox.TextBoxText = EditedAlarm.Description;

                break;

            case 4:
                // repeat days
                int wDay = 0;
                int wDate = 1;
                // Finds the first date in January of the current year that falls on the culture's
                // first day of the week; it ends within seven steps. For example, if 1 January is
                // a Wednesday and the week starts on Monday, wDate stops at 6.
                for (; ; )
                {
                    DateTime wDateTime = DateTime.Now;
                    wDateTime = new DateTime(wDateTime.Year, 1, wDate);
                    if (wDateTime.DayOfWeek == System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek)
                    {
                        break;
                    }
                    else
                    {
                        wDate = wDate + 1;
                    }
                }

                // Walks seven days in a row from that date, so row 1 is the culture's first
                // weekday and row 7 the last. wDay indexes RepeatOn, so its characters count from
                // the culture's first day of the week, not from a fixed weekday.
                do
                {
                    DateTime now = DateTime.Now;
                    DateTime wDateTime = new DateTime(now.Year, 1, wDate);
                    newItem = new TouchListBox.TouchListItem();
                    string wFormattedDate = wDateTime.ToString(StringTable.Get(746932697), System.Globalization.CultureInfo.CurrentCulture);
                    // The day text is lower-cased and then title-cased in the current culture, so
                    // each name gets a leading capital whatever casing the format gave.
                    wFormattedDate = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(wFormattedDate.ToLower());

                    newItem.Text = string.Format(StringTable.Get(746934901), wFormattedDate);
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    // A day row stays marked only when its RepeatOn character equals StringTable
                    // entry 746934490, the same mark that ApplySelection toggles.
                    if (EditedAlarm.RepeatOn[wDay].ToString() != StringTable.Get(746934490))
                        newItem.ShowCategoryIcon = false;

                    PrimaryList.Items.Add(newItem);
                    counterItem = counterItem + 1;

                    wDate = wDate + 1;
                    wDay = wDay + 1;
                }
                while (wDay <= 6);

                // Several days can be marked at once, so no single match is recorded;
                // DetailSelectedIndex is set to 1 whatever days are on.
                DetailSelectedIndex = 1;
                break;
            #region file list
            case 5:
                // alarm backgrounds
                try
                {
                    dirs = null;
                    // The alarm background folder is read first, and only files that IsBitmap
                    // accepts get a row. If this GetFiles throws, the outer catch runs and neither
                    // the random row nor any picture-folder row is added.
                    dirs = Directory.GetFiles(AppState.AlarmBackgroundPath());
                    foreach (string dir in dirs)
                    {
                        if (FileSizeFormatter.IsBitmap(dir) == true)
                        {
                            newItem = new TouchListBox.TouchListItem();

                            // The row name is the text after the last occurrence of StringTable
                            // entry 746930943. If that string isn't in the path, LastIndexOf
                            // returns -1, the start becomes 0 and the whole path is kept.
                            string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                            newItem.Text = string.Format(StringTable.Get(746934901), (upath).ToString());

                            ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                            // Files from this folder are matched against AlarmBackgroundFile by
                            // bare name, while picture-folder rows below are matched by their
                            // formatted row text.
                            if (upath.Equals(EditedAlarm.AlarmBackgroundFile) == false)
                                newItem.ShowCategoryIcon = false;
                            else
                                DetailSelectedIndex = counterItem;

                            PrimaryList.Items.Add(newItem);
                            counterItem = counterItem + 1;
                        }
                    }

                    newItem = new TouchListBox.TouchListItem();

                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    // The random row comes after the folder's files and is marked when no
                    // background file is stored. Its position becomes defaultIndex, which
                    // ApplySelection turns back into an empty file name.
                    if (EditedAlarm.AlarmBackgroundFile.Length != 0)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    newItem.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
                    PrimaryList.Items.Add(newItem);

                    defaultIndex = counterItem;
                    counterItem = counterItem + 1;

                    string filePath = AppState.PicturesPath();
                    // A failing picture folder is only logged. filePath is cleared so the loop
                    // below is skipped, and the rows already added stay in the list.
                    try
                    {
                        dirs = Directory.GetFiles(filePath);
                    }
                    catch (Exception exFilePath)
                    {
                        Logger.LogExceptionDetails(exFilePath, string.Format(StringTable.Get(746932690), filePath));
                        filePath = string.Empty;
                    }

                    if (filePath.Length != 0)
                    {
                        foreach (string dir in dirs)
                        {
                            if (FileSizeFormatter.IsBitmap(dir) == true)
                            {
                                newItem = new TouchListBox.TouchListItem();

                                string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                                // Picture-folder rows use the wSBracket format, so their text
                                // differs from rows of the first folder. This formatted text is
                                // what is compared here and what ApplySelection stores.
                                newItem.Text = string.Format(AppState.GetStrings().wSBracket, (upath).ToString());

                                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                                if (newItem.Text.Equals(EditedAlarm.AlarmBackgroundFile) == false)
                                    newItem.ShowCategoryIcon = false;
                                else
                                    DetailSelectedIndex = counterItem;

                                PrimaryList.Items.Add(newItem);
                                counterItem = counterItem + 1;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs and shows the error together with the alarm background path; rows added
                    // before the failure stay in the list.
                    Logger.LogExceptionAndShowFormatted(ex, StringTable.Get(746932539), ex.Message.ToString(), AppState.AlarmBackgroundPath());
                }
                break;

            case 6:
                // alarm sounds
                try
                {
                    dirs = null;
                    // Same layout as the background case, but files are filtered by IsMedia and
                    // the list is capped by counterItem.
                    dirs = Directory.GetFiles(AppState.AlarmSoundPath());

                    foreach (string dir in dirs)
                    {
                        if (FileSizeFormatter.IsMedia(dir) == true)
                        {
                            newItem = new TouchListBox.TouchListItem();

                            string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                            newItem.Text = string.Format(StringTable.Get(746934901), (upath).ToString());

                            ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                            if (upath.Equals(EditedAlarm.AlarmSoundFile) == false)
                                newItem.ShowCategoryIcon = false;
                            else
                                DetailSelectedIndex = counterItem;

                            PrimaryList.Items.Add(newItem);
                            counterItem = counterItem + 1;
                            // The break leaves only this foreach. With counterItem starting at 1,
                            // this folder stops after 100 files (counter 101); the random row then
                            // takes index 101 and counter becomes 102. The second folder then adds
                            // one file (counter 103) before its own check stops it.
                            if (counterItem > 100)
                                break;
                        }
                    }

                    newItem = new TouchListBox.TouchListItem();

                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    if (EditedAlarm.AlarmSoundFile.Length != 0)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    newItem.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
                    PrimaryList.Items.Add(newItem);

                    defaultIndex = counterItem;
                    counterItem = counterItem + 1;

                    // The same sounds folder is read here and in the wake-up sound case.
                    string filePath = AppState.SoundsPath();
                    try
                    {
                        dirs = Directory.GetFiles(filePath);
                    }
                    catch (Exception exFilePath)
                    {
                        Logger.LogExceptionDetails(exFilePath, string.Format(StringTable.Get(746932509), filePath));
                        filePath = string.Empty;
                    }

                    if (filePath.Length != 0)
                    {
                        foreach (string dir in dirs)
                        {
                            if (FileSizeFormatter.IsMedia(dir) == true)
                            {
                                newItem = new TouchListBox.TouchListItem();

                                string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                                newItem.Text = string.Format(AppState.GetStrings().wSBracket, (upath).ToString());

                                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                                if (newItem.Text.Equals(EditedAlarm.AlarmSoundFile) == false)
                                    newItem.ShowCategoryIcon = false;
                                else
                                    DetailSelectedIndex = counterItem;

                                PrimaryList.Items.Add(newItem);
                                counterItem = counterItem + 1;
                                // Because counterItem carries over from the first folder and the
                                // random row, this cap counts all rows so far, not only files from
                                // this folder.
                                if (counterItem > 100)
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogExceptionAndShowFormatted(ex, StringTable.Get(746932485), ex.Message.ToString(), AppState.AlarmSoundPath());
                }
                break;

            case 7:
                // alarm volumes
                string[] wVolumesSplit = AppState.GetSettings().VolumeLevelsArray.Replace(StringTable.Get(746935796), string.Empty).Split(char.Parse(","));
                // The settings string has StringTable entry 746935796 removed and is then split on
                // commas. The loop runs from the last token to the first, so tokens 25,50,100 give
                // rows for 100, 50 and 25 at positions 1, 2 and 3.
                for (int wLoop = wVolumesSplit.Length - 1; wLoop >= 0; wLoop--)
                {
                    newItem = new TouchListBox.TouchListItem();

                    // Entry 746931057 is the system-level token (value -1, stored in
                    // automaticIndex) and entry 746931048 the off token (value 0, stored in
                    // defaultIndex). Any other token must parse as an integer, or int.Parse throws
                    // and this case has no catch.
                    if (wVolumesSplit[wLoop].Equals(StringTable.Get(746931057)))
                    {
                        newItem.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().SystemLevel);
                        value = -1;
                        automaticIndex = counterItem;
                    }
                    else if (wVolumesSplit[wLoop].Equals(StringTable.Get(746931048)))
                    {
                        newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                        value = 0;
                        defaultIndex = counterItem;
                    }
                    else
                    {
                        value = int.Parse((wVolumesSplit[wLoop]).ToString());
                        newItem.Text = string.Format(AppState.GetStrings().wPercentage, value.ToString());
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    // A row is marked when its value equals AlarmVolumeLevel, so a stored -1 or 0
                    // selects the system or off row.
                    if (value != EditedAlarm.AlarmVolumeLevel)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    PrimaryList.Items.Add(newItem);
                    counterItem = counterItem + 1;
                }
                break;

            case 8:
                // alarm vibrate
                newItem = new TouchListBox.TouchListItem();
                // On is row 1 and off is row 2, the order ApplySelection assumes when it maps row
                // 1 to true and row 2 to false.
                newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(true));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                if (EditedAlarm.AlarmVibrate == false)
                    newItem.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = counterItem;

                PrimaryList.Items.Add(newItem);
                counterItem = counterItem + 1;


                newItem = new TouchListBox.TouchListItem();
                newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                if (EditedAlarm.AlarmVibrate == true)
                    newItem.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = counterItem;

                PrimaryList.Items.Add(newItem);
                counterItem = counterItem + 1;
                break;

            case 9:
                // wake-up backgrounds
                try
                {
                    dirs = null;
                    // Same steps as the alarm backgrounds, but read from the wake-up background
                    // folder and compared with WakeUpBackgroundFile; the picture folder is shared
                    // with that case.
                    dirs = Directory.GetFiles(AppState.WakeUpBackgroundPath());
                    foreach (string dir in dirs)
                    {
                        if (FileSizeFormatter.IsBitmap(dir) == true)
                        {
                            newItem = new TouchListBox.TouchListItem();

                            string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                            newItem.Text = string.Format(StringTable.Get(746934901), (upath).ToString());

                            ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                            if (upath.Equals(EditedAlarm.WakeUpBackgroundFile) == false)
                                newItem.ShowCategoryIcon = false;
                            else
                                DetailSelectedIndex = counterItem;

                            PrimaryList.Items.Add(newItem);
                            counterItem = counterItem + 1;
                        }
                    }

                    newItem = new TouchListBox.TouchListItem();

                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    if (EditedAlarm.WakeUpBackgroundFile.Length != 0)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    newItem.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
                    PrimaryList.Items.Add(newItem);

                    defaultIndex = counterItem;
                    counterItem = counterItem + 1;

                    string filePath = AppState.PicturesPath();
                    try
                    {
                        dirs = Directory.GetFiles(filePath);
                    }
                    catch (Exception exFilePath)
                    {
                        Logger.LogExceptionDetails(exFilePath, string.Format(StringTable.Get(746932690), filePath));
                        filePath = string.Empty;
                    }

                    if (filePath.Length != 0)
                    {
                        foreach (string dir in dirs)
                        {
                            if (FileSizeFormatter.IsBitmap(dir) == true)
                            {
                                newItem = new TouchListBox.TouchListItem();

                                string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                                newItem.Text = string.Format(AppState.GetStrings().wSBracket, (upath).ToString());

                                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                                if (newItem.Text.Equals(EditedAlarm.WakeUpBackgroundFile) == false)
                                    newItem.ShowCategoryIcon = false;
                                else
                                    DetailSelectedIndex = counterItem;

                                PrimaryList.Items.Add(newItem);
                                counterItem = counterItem + 1;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogExceptionAndShowFormatted(ex, StringTable.Get(746932592), ex.Message.ToString(), AppState.WakeUpBackgroundPath());
                }
                break;

            case 10:
                // wake-up sounds
                try
                {
                    dirs = null;
                    // Same steps as the alarm sounds, read from the wake-up sound folder and
                    // compared with WakeUpSoundFile, with the same cap on counterItem.
                    dirs = Directory.GetFiles(AppState.WakeUpSoundPath());

                    foreach (string dir in dirs)
                    {
                        if (FileSizeFormatter.IsMedia(dir) == true)
                        {
                            newItem = new TouchListBox.TouchListItem();

                            string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                            newItem.Text = string.Format(StringTable.Get(746934901), (upath).ToString());

                            ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                            if (upath.Equals(EditedAlarm.WakeUpSoundFile) == false)
                                newItem.ShowCategoryIcon = false;
                            else
                                DetailSelectedIndex = counterItem;

                            PrimaryList.Items.Add(newItem);
                            counterItem = counterItem + 1;
                            // As in the alarm sounds, the file count stops at 100 rows, counted
                            // from 1 across both folders and the random row.
                            if (counterItem > 100)
                                break;
                        }
                    }

                    newItem = new TouchListBox.TouchListItem();

                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    if (EditedAlarm.WakeUpSoundFile.Length != 0)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    newItem.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
                    PrimaryList.Items.Add(newItem);

                    defaultIndex = counterItem;
                    counterItem = counterItem + 1;

                    string filePath = AppState.SoundsPath();
                    try
                    {
                        dirs = Directory.GetFiles(filePath);
                    }
                    catch (Exception exFilePath)
                    {
                        Logger.LogExceptionDetails(exFilePath, string.Format(StringTable.Get(746932509), filePath));
                        filePath = string.Empty;
                    }

                    if (filePath.Length != 0)
                    {
                        foreach (string dir in dirs)
                        {
                            if (FileSizeFormatter.IsMedia(dir) == true)
                            {
                                newItem = new TouchListBox.TouchListItem();

                                string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                                newItem.Text = string.Format(AppState.GetStrings().wSBracket, (upath).ToString());

                                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                                if (newItem.Text.Equals(EditedAlarm.WakeUpSoundFile) == false)
                                    newItem.ShowCategoryIcon = false;
                                else
                                    DetailSelectedIndex = counterItem;

                                PrimaryList.Items.Add(newItem);
                                counterItem = counterItem + 1;
                                if (counterItem > 100)
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogExceptionAndShowFormatted(ex, StringTable.Get(746932565), ex.Message.ToString(), AppState.WakeUpSoundPath());
                }
                break;

            case 11:
                // wake-up volumes
                wVolumesSplit = AppState.GetSettings().VolumeLevelsArray.Replace(StringTable.Get(746935796), string.Empty).Split(char.Parse(","));
                // wVolumesSplit is reused from the alarm-volume case because all switch sections
                // share one scope, so it is assigned here rather than declared.
                for (int wLoop = wVolumesSplit.Length - 1; wLoop >= 0; wLoop--)
                {
                    newItem = new TouchListBox.TouchListItem();

                    if (wVolumesSplit[wLoop].Equals(StringTable.Get(746931057)))
                    {
                        newItem.Text = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().SystemLevel);
                        value = -1;
                        automaticIndex = counterItem;
                    }
                    else if (wVolumesSplit[wLoop].Equals(StringTable.Get(746931048)))
                    {
                        newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                        value = 0;
                        defaultIndex = counterItem;
                    }
                    else
                    {
                        value = int.Parse((wVolumesSplit[wLoop]).ToString());
                        newItem.Text = string.Format(AppState.GetStrings().wPercentage, value.ToString());
                    }
                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    // Matches against WakeUpVolumeLevel, so -1 and 0 select the system and off
                    // rows as in the alarm-volume list.
                    if (value != EditedAlarm.WakeUpVolumeLevel)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    PrimaryList.Items.Add(newItem);
                    counterItem = counterItem + 1;
                }

                break;

            case 12:
                // wake-up vibrate
                newItem = new TouchListBox.TouchListItem();
                // On is row 1 and off is row 2, matching the mapping in ApplySelection's wake-up
                // vibrate case.
                newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(true));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                if (EditedAlarm.WakeUpVibrate == false)
                    newItem.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = counterItem;

                PrimaryList.Items.Add(newItem);
                counterItem = counterItem + 1;

                newItem = new TouchListBox.TouchListItem();
                newItem.Text = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
                ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                if (EditedAlarm.WakeUpVibrate == true)
                    newItem.ShowCategoryIcon = false;
                else
                    DetailSelectedIndex = counterItem;

                PrimaryList.Items.Add(newItem);
                counterItem = counterItem + 1;
                break;

            case 13:
                // themes
                try
                {
                    // Each subfolder of the skin path becomes a row, with no filter. The stored
                    // ThemeFolder is compared with the bare folder name.
                    dirs = Directory.GetDirectories(AppState.GetSkinPath());

                    foreach (string dir in dirs)
                    {
                        newItem = new TouchListBox.TouchListItem();

                        string upath = dir.Substring(dir.LastIndexOf(StringTable.Get(746930943)) + 1);
                        newItem.Text = string.Format(StringTable.Get(746934901), upath);

                        ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                        if (upath.Equals(EditedAlarm.ThemeFolder) == false)
                            newItem.ShowCategoryIcon = false;
                        else
                            DetailSelectedIndex = counterItem;

                        PrimaryList.Items.Add(newItem);
                        counterItem = counterItem + 1;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogExceptionAndShowFormatted(ex, StringTable.Get(746932547), ex.Message.ToString(), AppState.GetSkinPath());
                }
                break;

            case 14:
                // snooze minutes
                string[] wSnoozeMinutesSplit = AppState.GetSettings().SnoozeMinutesArray.Replace(StringTable.Get(746935796), string.Empty).Split(char.Parse(","));
                // Same reverse order as the volumes, but every token must be an integer. The
                // number is the first argument of the row format so that ApplySelection can read
                // it back.
                for (int wLoop = wSnoozeMinutesSplit.Length - 1; wLoop >= 0; wLoop--)
                {
                    newItem = new TouchListBox.TouchListItem();

                    value = int.Parse((wSnoozeMinutesSplit[wLoop]).ToString());
                    newItem.Text = string.Format(StringTable.Get(746934802), value.ToString(), AppState.GetStrings().Minutes);

                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    if (value != EditedAlarm.SnoozeMinutes)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    PrimaryList.Items.Add(newItem);
                    counterItem = counterItem + 1;
                }
                break;

            case 15:
                // phase minutes
                string[] wPhaseMinutesSplit = AppState.GetSettings().PhaseMinutesArray.Replace(StringTable.Get(746935796), string.Empty).Split(char.Parse(","));
                // Phase minutes use the same layout and parsing as the snooze minutes, taken from
                // PhaseMinutesArray and matched against PhaseMinutes.
                for (int wLoop = wPhaseMinutesSplit.Length - 1; wLoop >= 0; wLoop--)
                {
                    newItem = new TouchListBox.TouchListItem();

                    value = int.Parse((wPhaseMinutesSplit[wLoop]).ToString());
                    newItem.Text = string.Format(StringTable.Get(746934802), value.ToString(), AppState.GetStrings().Minutes);

                    ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931040), ref newItem);
                    if (value != EditedAlarm.PhaseMinutes)
                        newItem.ShowCategoryIcon = false;
                    else
                        DetailSelectedIndex = counterItem;

                    PrimaryList.Items.Add(newItem);
                    counterItem = counterItem + 1;
                }
                break;
            #endregion
            default:
                break;
        }
    }

    /// <summary>
    /// Reads DetailSelectedIndex as the row picked in PrimaryList and applies it to EditedAlarm for
    /// the field that RowFieldIds gives for ListSelectedIndex. The list cases act only when
    /// DetailSelectedIndex is above 0, so a -1 left by PopulateOptions does nothing; the date and
    /// time cases act only on 0.
    /// </summary>
    private void ApplySelection()
    {
        DateTime? wTime;
        string wRepeat;
        int wLoop;
        string wFileName;
        BackgroundPickerForm form;
        string levelText;

        switch (RowFieldIds[ListSelectedIndex])
        {
            case 0:
                // status
                if (DetailSelectedIndex > 0)
                {
                    // ClearOptionMarks runs before each change and before the new row is marked.
                    // It is expected to clear the earlier mark, because the code below only sets
                    // the new one.
                    ClearOptionMarks();
                    if (DetailSelectedIndex == 1)
                    {
                        EditedAlarm.Status = 0;
                        PrimaryList.Items[1].ShowCategoryIcon = true;
                    }

                    if (DetailSelectedIndex == 2)
                    {
                        // Switching on needs a time that can be parsed and a next alarm from
                        // AdvanceAlarmTime. If the time can't be parsed, the "off" row is marked
                        // again and Status is left unchanged. If AdvanceAlarmTime says no,
                        // nothing is marked.
                        wTime = FileSizeFormatter.ToAlarmTime(AppState.GetSettings().Alarms[alarmIndex].AlarmTime, false);

                        if (wTime != null)
                        {
                            if (AdvanceAlarmTime(alarmIndex, false) == true)
                            {
                                EditedAlarm.Status = 1;
                                PrimaryList.Items[2].ShowCategoryIcon = true;
                            }
                        }
                        else
                        {
                            PrimaryList.Items[1].ShowCategoryIcon = true;
                        }
                    }
                    PrimaryList.UpdateList(true);
                }
                break;

            case 3:
                // time
                if (DetailSelectedIndex == 0)
                {
                    DateTime wDateTime = EditedAlarm.AlarmTime;
                    // Time and date rows are picked with index 0, unlike the list settings. The
                    // time keeps the alarm's date and the date keeps the alarm's hour and minute,
                    // each with seconds set to 0.
                    PickerDate = new DateTime(wDateTime.Year, wDateTime.Month, wDateTime.Day, alarmHour, alarmMinute, 0);

                    ReadTimeWheel();
                }
                break;

            case 2:
                // date
                if (DetailSelectedIndex == 0)
                {
                    PickerDate = new DateTime(pickedYear, pickedMonth, pickedDay, EditedAlarm.AlarmTime.Hour, EditedAlarm.AlarmTime.Minute, 0);

                    ReadDateWheel();
                }
                break;

            case 4:
                // repeat days
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    // Rebuilds RepeatOn one character at a time and flips only the day of the
                    // picked row. Row n maps to character n-1, matching the order PopulateOptions
                    // listed them in. A character equal to entry 746934490 becomes entry
                    // 746931048, and any other becomes 746934490; for example, picking row 3 flips
                    // character 2 and copies the other six.
                    wRepeat = string.Empty;
                    for (wLoop = 0; wLoop < EditedAlarm.RepeatOn.Length; wLoop++)
                    {
                        if (wLoop == DetailSelectedIndex - 1)
                        {
                            char dayMark = (EditedAlarm.RepeatOn[wLoop]);
                            if ((dayMark.ToString()) == StringTable.Get(746934490))
                            {
                                wRepeat = wRepeat + (StringTable.Get(746931048));
                            }
                            else
                            {
                                wRepeat = wRepeat + (StringTable.Get(746934490));
                            }
                        }
                        else
                        {
                            wRepeat = wRepeat + (EditedAlarm.RepeatOn[wLoop].ToString());
                        }
                    }

                    // Marks every row whose day is on. Rows that were turned off are left for
                    // ClearOptionMarks to clear.
                    for (wLoop = 0; wLoop < wRepeat.Length; wLoop++)
                    {
                        if ((wRepeat[wLoop].ToString()) == StringTable.Get(746934490))
                        {
                            PrimaryList.Items[wLoop + 1].ShowCategoryIcon = true;
                        }
                    }

                    // RepeatOn is replaced only after the marking loop, which reads the rebuilt
                    // string; the next PopulateOptions marks the same days from it.
                    EditedAlarm.RepeatOn = wRepeat;
                    PrimaryList.UpdateList(true);
                }
                break;

            case 5:
                // alarm backgrounds
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    // The random row at defaultIndex stores an empty name, which PopulateOptions
                    // reads back as random. Any other row stores its full row text, which is
                    // bracketed for picture-folder files.
                    if (DetailSelectedIndex == defaultIndex)
                    {
                        wFileName = string.Empty;
                    }
                    else
                    {
                        wFileName = PrimaryList.Items[DetailSelectedIndex].Text;
                    }

                    EditedAlarm.AlarmBackgroundFile = wFileName;

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);

                    // Previews the picked picture in a modal BackgroundPickerForm. It then
                    // brings the form to the front and refreshes the title, because the dialog may
                    // have changed the shared state.
                    AppState.SelectedAlarmFullPathFile = ResolveMediaFile(AppState.AlarmBackgroundPath(), wFileName);
                    AppState.IsWorkoutScreenFormUsed = false;
                    form = new BackgroundPickerForm();
                    form.ShowDialog();
                    form.Dispose();
                    AlarmSelector.Activate(nativeHandle);
                    this.Text = ApplicationSettings.GetAlarmDescription(alarmIndex, false);
                }

                break;

            case 6:
                // alarm sounds
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    if (DetailSelectedIndex == defaultIndex)
                    {
                        wFileName = string.Empty;
                    }
                    else
                    {
                        wFileName = PrimaryList.Items[DetailSelectedIndex].Text;
                    }

                    EditedAlarm.AlarmSoundFile = wFileName;

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);

                    // The volume is set before the file is opened and started, so the preview
                    // plays at the alarm's stored level. ResolveMediaFile gets the alarm sound
                    // folder and the stored name, which is empty when random was picked.
                    mediaPlayer.SetVolume(EditedAlarm.AlarmVolumeLevel);
                    mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.AlarmSoundPath(), wFileName));
                    mediaPlayer.StartMedia();
                }
                break;

            case 7:
                // alarm volumes
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();
                    // The system-level row always reopens and restarts the sound. The off and
                    // percentage rows start it only when nothing is playing, so changing the level
                    // during a preview just changes the volume.
                    if (DetailSelectedIndex == automaticIndex)
                    {
                        EditedAlarm.AlarmVolumeLevel = -1;

                        mediaPlayer.SetVolume(EditedAlarm.AlarmVolumeLevel);
                        mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.AlarmSoundPath(), EditedAlarm.AlarmSoundFile));
                        mediaPlayer.StartMedia();
                    }
                    else if (DetailSelectedIndex == defaultIndex)
                    {
                        EditedAlarm.AlarmVolumeLevel = 0;

                        mediaPlayer.SetVolume(EditedAlarm.AlarmVolumeLevel);
                        if (mediaPlayer.MediaIsPlaying() == false)
                        {
                            mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.AlarmSoundPath(), EditedAlarm.AlarmSoundFile));
                            mediaPlayer.StartMedia();
                        }
                    }
                    else
                    {
                        // The level is the row text up to cPercentage, so the wPercentage format
                        // must put that string after the number. If it is missing, IndexOf gives
                        // -1 and Substring throws.
                        levelText = ((PrimaryList.Items[DetailSelectedIndex].Text).ToString());

                        levelText = levelText.Substring(0, levelText.IndexOf(AppState.GetStrings().cPercentage));
                        EditedAlarm.AlarmVolumeLevel = int.Parse(levelText);

                        mediaPlayer.SetVolume(EditedAlarm.AlarmVolumeLevel);
                        if (mediaPlayer.MediaIsPlaying() == false)
                        {
                            mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.AlarmSoundPath(), EditedAlarm.AlarmSoundFile));
                            mediaPlayer.StartMedia();
                        }
                    }

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);
                }
                break;

            case 8:
                // alarm vibrate
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();
                    // Row 1 means on and row 2 off, as PopulateOptions added them. Only the picked
                    // row is marked again, after ClearOptionMarks.
                    if (DetailSelectedIndex == 1)
                    {
                        EditedAlarm.AlarmVibrate = true;
                        PrimaryList.Items[1].ShowCategoryIcon = true;
                    }
                    if (DetailSelectedIndex == 2)
                    {
                        EditedAlarm.AlarmVibrate = false;
                        PrimaryList.Items[2].ShowCategoryIcon = true;
                    }

                    PrimaryList.UpdateList(true);

                    // Vibration is tried only for the on row, and only after the list has been
                    // refreshed.
                    if (DetailSelectedIndex == 1)
                    {
                        Vibrator.TryToVibrate();
                    }
                }
                break;

            case 9:
                // wake-up backgrounds
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    if (DetailSelectedIndex == defaultIndex)
                    {
                        wFileName = string.Empty;
                    }
                    else
                    {
                        wFileName = PrimaryList.Items[DetailSelectedIndex].Text;
                    }

                    EditedAlarm.WakeUpBackgroundFile = wFileName;

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);

                    AppState.SelectedAlarmFullPathFile = ResolveMediaFile(AppState.WakeUpBackgroundPath(), wFileName);
                    AppState.IsWorkoutScreenFormUsed = false;
                    form = new BackgroundPickerForm();
                    form.ShowDialog();
                    form.Dispose();
                    AlarmSelector.Activate(nativeHandle);
                    this.Text = ApplicationSettings.GetAlarmDescription(alarmIndex, false);
                }

                break;

            case 10:
                // wake-up sounds
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    if (DetailSelectedIndex == defaultIndex)
                    {
                        wFileName = string.Empty;
                    }
                    else
                    {
                        wFileName = PrimaryList.Items[DetailSelectedIndex].Text;
                    }

                    EditedAlarm.WakeUpSoundFile = wFileName;

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);

                    // The preview uses WakeUpVolumeLevel and the wake-up sound folder, not the
                    // alarm's settings.
                    mediaPlayer.SetVolume(EditedAlarm.WakeUpVolumeLevel);
                    mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.WakeUpSoundPath(), wFileName));
                    mediaPlayer.StartMedia();
                }
                break;

            case 11:
                // wake-up volumes
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();
                    // Same rules as the alarm volumes: the system row always restarts the wake-up
                    // sound, and the other rows start it only when nothing is playing.
                    if (DetailSelectedIndex == automaticIndex)
                    {
                        EditedAlarm.WakeUpVolumeLevel = -1;

                        mediaPlayer.SetVolume(EditedAlarm.WakeUpVolumeLevel);
                        mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.WakeUpSoundPath(), EditedAlarm.WakeUpSoundFile));
                        mediaPlayer.StartMedia();
                    }
                    else if (DetailSelectedIndex == defaultIndex)
                    {
                        EditedAlarm.WakeUpVolumeLevel = 0;

                        mediaPlayer.SetVolume(EditedAlarm.WakeUpVolumeLevel);
                        if (mediaPlayer.MediaIsPlaying() == false)
                        {
                            mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.WakeUpSoundPath(), EditedAlarm.WakeUpSoundFile));
                            mediaPlayer.StartMedia();
                        }
                    }
                    else
                    {
                        levelText = ((PrimaryList.Items[DetailSelectedIndex].Text).ToString());

                        // As in the alarm volumes, the number is the text before cPercentage; if
                        // that string is missing, Substring throws.
                        levelText = levelText.Substring(0, levelText.IndexOf(AppState.GetStrings().cPercentage));
                        EditedAlarm.WakeUpVolumeLevel = int.Parse(levelText);

                        mediaPlayer.SetVolume(EditedAlarm.WakeUpVolumeLevel);
                        if (mediaPlayer.MediaIsPlaying() == false)
                        {
                            mediaPlayer.OpenFileMedia(ResolveMediaFile(AppState.WakeUpSoundPath(), EditedAlarm.WakeUpSoundFile));
                            mediaPlayer.StartMedia();
                        }
                    }

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);
                }
                break;

            case 12:
                // wake-up vibrate
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();
                    if (DetailSelectedIndex == 1)
                    {
                        EditedAlarm.WakeUpVibrate = true;
                        PrimaryList.Items[1].ShowCategoryIcon = true;
                    }
                    if (DetailSelectedIndex == 2)
                    {
                        EditedAlarm.WakeUpVibrate = false;
                        PrimaryList.Items[2].ShowCategoryIcon = true;
                    }

                    PrimaryList.UpdateList(true);

                    if (DetailSelectedIndex == 1)
                    {
                        Vibrator.TryToVibrate();
                    }
                }
                break;

            case 13:
                // themes
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    // ThemeFolder takes the text of the picked row.
                    EditedAlarm.ThemeFolder = PrimaryList.Items[DetailSelectedIndex].Text;
                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                }
                // Unlike the other list cases, the refresh runs even when DetailSelectedIndex is
                // not above 0.
                PrimaryList.UpdateList(true);
                break;

            case 14:
                // snooze minutes
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    wFileName = (PrimaryList.Items[DetailSelectedIndex].Text).ToString();
                    // The minutes are the text before the first occurrence of StringTable entry
                    // 746935796, the same string removed from the settings arrays. The row format
                    // must place it after the number; otherwise IndexOf gives -1 and Substring
                    // throws.
                    wFileName = wFileName.Substring(0, wFileName.IndexOf(StringTable.Get(746935796)));

                    EditedAlarm.SnoozeMinutes = int.Parse(wFileName);

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);
                }
                break;

            case 15:
                // phase minutes
                if (DetailSelectedIndex > 0)
                {
                    ClearOptionMarks();

                    wFileName = (PrimaryList.Items[DetailSelectedIndex].Text).ToString();
                    wFileName = wFileName.Substring(0, wFileName.IndexOf(StringTable.Get(746935796)));

                    // Phase minutes are parsed from the row text the same way as the snooze
                    // minutes, so the same rule on the row format holds.
                    EditedAlarm.PhaseMinutes = int.Parse(wFileName);

                    PrimaryList.Items[DetailSelectedIndex].ShowCategoryIcon = true;
                    PrimaryList.UpdateList(true);
                }
                break;
            default:
                break;
        }
    }
}
