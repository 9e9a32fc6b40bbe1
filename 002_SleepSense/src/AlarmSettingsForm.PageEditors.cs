using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EvreRex;
using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;
using SleepSense;

public sealed partial class AlarmSettingsForm : TForm
{
	#region Alarm and settings pages
	/// <summary>
	/// Picks the file of an alarm whose picture or sound is left to chance.
	/// </summary>
	private static Random mediaRandom = new Random();

	/// <summary>
	/// The setting each row of the settings page edits, by field id (BuildSettingsList).
	/// </summary>
	private static readonly string[] settingNames = { "Interface", "LowBatteryLevel", "DebugLevel", "TimeOutMinutes", "VibrateLedID", "GSensorID", "GSensorSensitivityLevel", "GSensorAdjustment", "PhonePlacementFaceDown", "MenuItems", "StartPage", "TimeOutWithMovement", "PowerUsage" };

	/// <summary>
	/// Shows the current page's list: the alarm's options (pages 2 and 100), the settings (4) or
	/// the settings file's entries (102). The alarm page opened at start (100) goes on to the
	/// wheels of the alarm's time.
	/// </summary>
	private void OpenSettingsPage()
	{
		bool fromHome = this.screenMode == 1;
		int page = this.pageIds[this.currentPage];
		this.screenMode = 2;
		this.pageState = 1;
		this.SecondaryList.Visible = false;
		this.SetDefaultTextColor();
		if (page == 2 || page == 100)
		{
			this.EditedAlarm = (ApplicationSettings.AlarmControl)AppState.GetSettings().Alarms[this.alarmIndex].Clone();
			this.Text = ApplicationSettings.GetAlarmDescription(this.alarmIndex, false);
			this.BuildAlarmList();
			this.SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnHome, -1, string.Empty);
			this.viewHomeItem.Text = AppState.GetStrings().BtnHome;
			this.viewFirstItem.Text = AppState.GetStrings().Remove;
			this.viewSecondItem.Text = AppState.GetStrings().Add;
			base.Menu = this.viewMainMenu;
			this.UpdateButtons();
			int timeRow = Array.IndexOf(this.RowFieldIds, 3, 0, this.PrimaryList.Items.Count);
			if (page == 100 && fromHome && timeRow >= 0)
			{
				this.ListSelectedIndex = timeRow;
				this.TitleText = this.PrimaryList.Items[timeRow].Text;
				this.TitleSuffix = this.PrimaryList.Items[timeRow].SubText;
				this.OpenSelectedItem();
			}
			return;
		}
		this.IconButton.Visible = false;
		if (page == 4)
		{
			this.Text = AppState.GetStrings().Settings;
			this.BuildSettingsList();
			this.SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnHome, -1, string.Empty);
		}
		else
		{
			this.Text = AppState.GetStrings().AdvancedSettings;
			this.BuildAdvancedList();
			this.SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnCancel, 2, AppState.GetStrings().BtnSave);
		}
		this.alarmsFirstItem.Text = this.LeftButton.Text;
		this.alarmsSecondItem.Text = this.RightButton.Text;
		base.Menu = this.alarmsMainMenu;
		this.UpdateButtons();
	}

	/// <summary>
	/// Lists the settings file's entries (AppState.AdvancedSettings, "Parent.Name=Value"): the
	/// name as the row's text, the value below it.
	/// </summary>
	private void BuildAdvancedList()
	{
		this.CalculateVisibleItems();
		base.SuspendLayout();
		this.ContentPanel.Visible = false;
		this.PrimaryList.Visible = false;
		this.PrimaryList.Items.Clear();
		this.PrimaryList.HorizontalAlignment = StringAlignment.Near;
		this.PrimaryList.ShowSubText = true;
		this.PrimaryList.SpaceLeft = 20;
		foreach (string entry in AppState.AdvancedSettings)
		{
			TouchListBox.TouchListItem item = new TouchListBox.TouchListItem();
			item.Text = entry.Substring(0, entry.IndexOf('='));
			item.SubText = entry.Substring(entry.IndexOf('=') + 1);
			this.PrimaryList.Items.Add(item);
		}
		this.PrimaryList.Height = Math.Max(1, Math.Min(this.PrimaryList.Items.Count, this.maxMainItems)) * this.itemHeight;
		this.ContentPanel.Size = new Size(this.ContentPanel.Size.Width, this.PrimaryList.Height + this.ListPadding);
		this.PrimaryList.UpdateList();
		if (this.ListSelectedIndex >= 0)
		{
			this.PrimaryList.SelectedIndex = this.ListSelectedIndex;
		}
		this.ContentPanel.Visible = true;
		this.RefreshContentPanel();
		this.PrimaryList.Visible = true;
		base.ResumeLayout(false);
	}

	/// <summary>
	/// Opens the chosen row's editor: the alarm option's choices, wheels or text box, the
	/// setting's choices, or the text box with a settings file entry's value.
	/// </summary>
	private void OpenSelectedItem()
	{
		this.screenMode = 3;
		switch (this.pageIds[this.currentPage])
		{
		case 2:
		case 100:
			this.BuildAlarmDetailList();
			break;
		case 4:
			this.BuildSettingDetailList();
			break;
		case 102:
			string entry = AppState.AdvancedSettings[this.ListSelectedIndex];
			this.Text = this.TitleText;
			this.PrimaryList.Items.Clear();
			this.PrimaryList.Height = this.itemHeight;
			this.ContentPanel.Size = new Size(this.ContentPanel.Size.Width, this.PrimaryList.Height + this.ListPadding);
			this.PrimaryList.UpdateList();
			this.descriptionBox.TextBoxText = entry.Substring(entry.IndexOf('=') + 1);
			this.IsEditing = true;
			AlarmSelector.SetShellVisible(this.IsEditing);
			AlarmSelector.SetTaskBarVisible(this.IsEditing);
			this.descriptionBox.Visible = true;
			this.descriptionBox.Focus();
			break;
		}
		this.IconButton.Visible = false;
		this.SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnCancel, 2, AppState.GetStrings().BtnOK);
		this.alarmsFirstItem.Text = AppState.GetStrings().BtnCancel;
		this.alarmsSecondItem.Text = AppState.GetStrings().BtnOK;
		base.Menu = this.alarmsMainMenu;
		this.UpdateButtons();
	}

	/// <summary>
	/// Cancel or back: an editor closes without its choice, the alarms list goes back to the
	/// alarm page, the advanced settings go home without writing their entries, any other page
	/// goes home.
	/// </summary>
	private void OnCancelClicked(object sender, EventArgs e)
	{
		int page = this.pageIds[this.currentPage];
		if (this.screenMode == 3)
		{
			this.CloseEditor(false);
		}
		else if (this.pageState == 2 && (page == 2 || page == 100))
		{
			this.OpenSettingsPage();
		}
		else if (page == 102)
		{
			this.ClearContent();
			this.LoadMainScreen(false);
		}
		else
		{
			this.OnDoneClicked(sender, e);
		}
	}

	/// <summary>
	/// Leaves a row's editor for its page's list. With keep the choice is stored first: the
	/// alarm option into the alarm, the text into the settings file entry; a setting already took
	/// its choice and without keep goes back to its value from when the editor opened.
	/// </summary>
	private void CloseEditor(bool keep)
	{
		int page = this.pageIds[this.currentPage];
		this.mediaPlayer.StopMedia();
		if (this.IsEditing)
		{
			this.IsEditing = false;
			AlarmSelector.SetShellVisible(this.IsEditing);
			AlarmSelector.SetTaskBarVisible(this.IsEditing);
		}
		this.descriptionBox.Visible = false;
		this.TimePanel.Visible = false;
		if ((page == 2 || page == 100) && keep)
		{
			this.SaveAlarmRow();
		}
		else if (page == 4 && !keep)
		{
			PropertyInfo setting = typeof(ApplicationSettings).GetProperty(settingNames[this.RowFieldIds[this.ListSelectedIndex]]);
			setting.SetValue(AppState.GetSettings(), setting.GetValue(this.settingsSnapshot, null), null);
		}
		else if (page == 102 && keep)
		{
			string entry = AppState.AdvancedSettings[this.ListSelectedIndex];
			AppState.AdvancedSettings[this.ListSelectedIndex] = entry.Substring(0, entry.IndexOf('=') + 1) + this.descriptionBox.TextBoxText;
		}
		this.DetailSelectedIndex = -1;
		this.OpenSettingsPage();
	}

	/// <summary>
	/// Stores the edited option into the alarm. The date and time are read off the wheels first;
	/// an active alarm then moves to its next occurrence (with the warning when that is far away)
	/// and the alarm the program runs is chosen again.
	/// </summary>
	private void SaveAlarmRow()
	{
		int field = this.RowFieldIds[this.ListSelectedIndex];
		if (field == 2 || field == 3)
		{
			if (field == 2)
			{
				this.ReadDateWheel();
			}
			else
			{
				this.ReadTimeWheel();
			}
			this.DetailSelectedIndex = 0;
			this.ApplySelection();
		}
		this.SaveRowValue();
		if ((field == 2 || field == 3) && AppState.GetSettings().Alarms[this.alarmIndex].Status == 1)
		{
			this.AdvanceAlarmTime(this.alarmIndex, true);
			AppState.GetSettings().GetGlobalAlarm();
		}
	}

	/// <summary>
	/// After a layout change: the alarm's options again, unless the alarms list is shown.
	/// </summary>
	private void RefreshAlarmPage(bool firstLoad)
	{
		if (this.pageState != 2)
		{
			this.BuildAlarmList();
		}
	}

	/// <summary>
	/// After a layout change: the row's editor again.
	/// </summary>
	private void RefreshEditor(bool firstLoad)
	{
		this.OpenSelectedItem();
	}

	/// <summary>
	/// Places the time panel in the popup area, the date wheel filling it.
	/// </summary>
	private void PlaceDateWheel()
	{
		this.TimePanel.Bounds = new Rectangle(this.PopupX, this.PopupY, this.PopupWidth, this.PopupHeight);
		this.DateWheel.Bounds = new Rectangle(this.PopupOffsetX, this.PopupOffsetY, this.PopupWidth - 2 * this.PopupOffsetX, this.PopupHeight - 2 * this.PopupOffsetY);
		this.TimePanel.BringToFront();
	}

	/// <summary>
	/// Places the time panel in the popup area, the time wheel in its middle and the given
	/// percentage of its width wide.
	/// </summary>
	private void PlaceTimeWheel(int percent)
	{
		this.TimePanel.Bounds = new Rectangle(this.PopupX, this.PopupY, this.PopupWidth, this.PopupHeight);
		int width = (this.PopupWidth - 2 * this.PopupOffsetX) * percent / 100;
		this.RightWheel.Bounds = new Rectangle((this.PopupWidth - width) / 2, this.PopupOffsetY, width, this.PopupHeight - 2 * this.PopupOffsetY);
		this.TimePanel.BringToFront();
	}

	/// <summary>
	/// Fills the date wheel with day, month and year drums turned to PickerDate.
	/// </summary>
	private void FillDateWheel()
	{
		int firstYear = Math.Min(DateTime.Now.Year, this.PickerDate.Year);
		string[] days = new string[31];
		for (int i = 0; i < days.Length; i++)
		{
			days[i] = (i + 1).ToString();
		}
		string[] months = new string[12];
		Array.Copy(CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames, months, 12);
		string[] years = new string[5];
		for (int i = 0; i < years.Length; i++)
		{
			years[i] = (firstYear + i).ToString();
		}
		this.FillWheel(this.DateWheel, new string[][] { days, months, years }, new int[] { this.PickerDate.Day - 1, this.PickerDate.Month - 1, this.PickerDate.Year - firstYear });
		this.pickedYear = this.PickerDate.Year;
		this.pickedMonth = this.PickerDate.Month;
		this.pickedDay = this.PickerDate.Day;
	}

	/// <summary>
	/// Fills the time wheel with an hour drum and a minute drum in steps of MinutesInWheel,
	/// turned to PickerDate (a minute between two steps to the step before it).
	/// </summary>
	private void FillTimeWheel()
	{
		int step = AppState.GetSettings().MinutesInWheel;
		string[] hours = new string[24];
		for (int i = 0; i < hours.Length; i++)
		{
			hours[i] = i.ToString("00");
		}
		string[] minutes = new string[59 / step + 1];
		for (int i = 0; i < minutes.Length; i++)
		{
			minutes[i] = (i * step).ToString("00");
		}
		this.FillWheel(this.RightWheel, new string[][] { hours, minutes }, new int[] { this.PickerDate.Hour, this.PickerDate.Minute / step });
		this.alarmHour = this.PickerDate.Hour;
		this.alarmMinute = this.PickerDate.Minute / step * step;
	}

	/// <summary>
	/// Replaces a wheel's drums by one text drum per list, sharing the wheel's width, each
	/// turned to its item.
	/// </summary>
	private void FillWheel(EvreRex.iWheel wheel, string[][] drums, int[] selected)
	{
		wheel.Cylinders.Clear();
		int width = (int)((wheel.Width - 20 - drums.Length) / drums.Length / Cylinder.screenDPI.Width);
		for (int i = 0; i < drums.Length; i++)
		{
			TextCylinder drum = new TextCylinder(drums[i]);
			drum.Width = width;
			drum.ScrollTo(selected[i]);
			wheel.Cylinders.Add(drum);
		}
	}

	/// <summary>
	/// The item a wheel's drum shows in its cursor band.
	/// </summary>
	private static string DrumText(EvreRex.iWheel wheel, int drum)
	{
		return ((TextCylinder)wheel.Cylinders[drum]).Strings[wheel.Cylinders[drum].SelectedIndex];
	}

	/// <summary>
	/// Clears the marks of all rows before the chosen row is marked.
	/// </summary>
	private void ClearOptionMarks()
	{
		foreach (TouchListBox.TouchListItem item in this.PrimaryList.Items)
		{
			item.ShowCategoryIcon = false;
		}
	}

	/// <summary>
	/// Reads the hour and minute off the time wheel.
	/// </summary>
	private void ReadTimeWheel()
	{
		this.alarmHour = int.Parse(DrumText(this.RightWheel, 0));
		this.alarmMinute = int.Parse(DrumText(this.RightWheel, 1));
	}

	/// <summary>
	/// Reads the date off the date wheel; a day the month hasn't got (31 April) becomes its last.
	/// </summary>
	private void ReadDateWheel()
	{
		this.pickedYear = int.Parse(DrumText(this.DateWheel, 2));
		this.pickedMonth = this.DateWheel.Cylinders[1].SelectedIndex + 1;
		this.pickedDay = Math.Min(int.Parse(DrumText(this.DateWheel, 0)), DateTime.DaysInMonth(this.pickedYear, this.pickedMonth));
	}

	/// <summary>
	/// Moves the alarm's time on by whole days until it lies ahead (an alarm at 07:00 set at 09:00
	/// rings tomorrow); with warn, a time farther away than AlarmToFarWayInHours is warned about.
	/// False when the alarm has no time.
	/// </summary>
	private bool AdvanceAlarmTime(int index, bool warn)
	{
		ApplicationSettings settings = AppState.GetSettings();
		DateTime? next = FileSizeFormatter.ToAlarmTime(settings.Alarms[index].AlarmTime, true);
		if (!next.HasValue)
		{
			return false;
		}
		settings.Alarms[index].AlarmTime = next.Value;
		if (warn && next.Value.Subtract(DateTime.Now).TotalHours > settings.AlarmToFarWayInHours)
		{
			string text = settings.GSensorID >= 0 ? AppState.GetStrings().xAlarmToFarWayAndSensor : AppState.GetStrings().xAlarmToFarWay;
			MessageBox.Show(string.Format(text, settings.AlarmToFarWayInHours), AppState.GetStrings().Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}
		return true;
	}

	/// <summary>
	/// An alarm's picture or sound as a full path: a name in the folder, a name in brackets
	/// (wSBracket) in the second folder (PicturesPath for pictures, SoundsPath for
	/// sounds), no name a random picture or sound of the folder (empty when it has none).
	/// </summary>
	private string ResolveMediaFile(string folder, string file)
	{
		bool sound = folder == AppState.AlarmSoundPath() || folder == AppState.WakeUpSoundPath();
		if (file.Length == 0)
		{
			List<string> files = new List<string>();
			foreach (string path in Directory.GetFiles(folder))
			{
				if (sound ? FileSizeFormatter.IsMedia(path) : FileSizeFormatter.IsBitmap(path))
				{
					files.Add(path);
				}
			}
			return files.Count == 0 ? string.Empty : files[mediaRandom.Next(files.Count)];
		}
		string bracket = AppState.GetStrings().wSBracket;
		int at = bracket.IndexOf("{0}");
		if (at >= 0 && file.Length >= bracket.Length - 3 && file.StartsWith(bracket.Substring(0, at)) && file.EndsWith(bracket.Substring(at + 3)))
		{
			return (sound ? AppState.SoundsPath() : AppState.PicturesPath()) + file.Substring(at, file.Length - bracket.Length + 3);
		}
		return folder + file;
	}

	/// <summary>
	/// After an alarm was removed: the alarm to show is chosen again and the alarms are written.
	/// </summary>
	private void SaveAlarmChanges()
	{
		this.alarmIndex = AppState.GetSettings().GetGlobalAlarm();
		AppState.GetSettings().Save();
		this.hasChanges = false;
	}

	/// <summary>
	/// Puts the alarm being edited back into the alarms.
	/// </summary>
	private void StoreEditedAlarm()
	{
		AppState.GetSettings().Alarms[this.alarmIndex] = (ApplicationSettings.AlarmControl)this.EditedAlarm.Clone();
	}

	/// <summary>
	/// Opens the alarm page on alarmIndex (the alarm just added).
	/// </summary>
	private void OpenAlarmEditor(object sender, EventArgs e)
	{
		this.ListSelectedIndex = -1;
		this.OpenSettingsPage();
	}

	/// <summary>
	/// The tools menu's alarm items, in the order of the alarms.
	/// </summary>
	private MenuItem[] AlarmMenuItems()
	{
		return new MenuItem[] { this.toolsAlarmItemOne, this.toolsAlarmItemTwo, this.toolsAlarmItemThree, this.toolsAlarmItemFour, this.toolsAlarmItemFive, this.toolsAlarmItemSix, this.toolsAlarmItemSeven, this.toolsAlarmItemEight };
	}

	/// <summary>
	/// Shows the first eight alarms in the tools menu, the active ones checked.
	/// </summary>
	private void OnAlarmsMenuPopup(object sender, EventArgs e)
	{
		MenuItem[] items = this.AlarmMenuItems();
		for (int i = 0; i < items.Length; i++)
		{
			items[i].Visible = i < AppState.GetSettings().Alarms.Count;
			if (items[i].Visible)
			{
				items[i].Text = ApplicationSettings.GetAlarmDescription(i, true);
				items[i].Checked = AppState.GetSettings().Alarms[i].Status == 1;
			}
		}
	}

	/// <summary>
	/// Switches the chosen alarm off or on (on at its next occurrence); the program then runs the
	/// alarm that comes first.
	/// </summary>
	private void OnAlarmItemClick(object sender, EventArgs e)
	{
		int index = Array.IndexOf(this.AlarmMenuItems(), sender);
		ApplicationSettings.AlarmControl alarm = AppState.GetSettings().Alarms[index];
		if (alarm.Status == 1)
		{
			alarm.Status = 0;
		}
		else if (this.AdvanceAlarmTime(index, true))
		{
			alarm.Status = 1;
		}
		AppState.GetSettings().Save();
		AppState.GetSettings().GetGlobalAlarm();
		this.RefreshAlarmDisplay(true);
	}

	/// <summary>
	/// The running alarm repeats on every day.
	/// </summary>
	private void OnRepeatOptionOneClick(object sender, EventArgs e)
	{
		this.SetRepeatDays(StringTable.Get(746934490));
	}

	/// <summary>
	/// The running alarm rings once.
	/// </summary>
	private void OnRepeatOptionTwoClick(object sender, EventArgs e)
	{
		this.SetRepeatDays(StringTable.Get(746931048));
	}

	/// <summary>
	/// Marks all seven days of the running alarm's repeat days with one marker and writes it.
	/// </summary>
	private void SetRepeatDays(string marker)
	{
		string repeatOn = string.Empty;
		for (int i = 0; i < 7; i++)
		{
			repeatOn += marker;
		}
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].RepeatOn = repeatOn;
		AppState.GetSettings().Save();
	}

	/// <summary>
	/// The running alarm rings one step of the time wheel later.
	/// </summary>
	private void OnTimeOptionOneClick(object sender, EventArgs e)
	{
		this.MoveRunningAlarm(AppState.GetSettings().MinutesInWheel);
	}

	/// <summary>
	/// The running alarm rings one step of the time wheel earlier.
	/// </summary>
	private void OnTimeOptionTwoClick(object sender, EventArgs e)
	{
		this.MoveRunningAlarm(-AppState.GetSettings().MinutesInWheel);
	}

	/// <summary>
	/// Moves the running alarm and its ring target by the minutes, writes the alarm and schedules
	/// the program's start at its new wake-up.
	/// </summary>
	private void MoveRunningAlarm(int minutes)
	{
		ApplicationSettings.AlarmControl alarm = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo];
		alarm.AlarmTime = alarm.AlarmTime.AddMinutes(minutes);
		if (AppState.RingTime.HasValue)
		{
			AppState.RingTime = AppState.RingTime.Value.AddMinutes(minutes);
		}
		AppState.GetSettings().Save();
		AppState.GetSettings().GetGlobalAlarm();
		this.RefreshAlarmDisplay(true);
	}

	/// <summary>
	/// A tap on one of a setting's choices: the setting takes that row's value (settingsSnapshot
	/// keeps the value from when the list opened) and the row is marked.
	/// </summary>
	private void ApplySettingChoice()
	{
		if (this.DetailSelectedIndex <= 0)
		{
			return;
		}
		int field = this.RowFieldIds[this.ListSelectedIndex];
		PropertyInfo setting = typeof(ApplicationSettings).GetProperty(settingNames[field]);
		int value = this.SettingChoices(field)[this.DetailSelectedIndex - 1];
		setting.SetValue(AppState.GetSettings(), setting.PropertyType == typeof(bool) ? (object)(value != 0) : value, null);
		this.hasChanges = true;
		this.ClearOptionMarks();
		this.PrimaryList.Items[this.DetailSelectedIndex].ShowCategoryIcon = true;
		this.PrimaryList.UpdateList(true);
	}

	/// <summary>
	/// The values of a setting's choice rows in the order PopulateSettingOptions lists them, read
	/// from the same lists and tokens.
	/// </summary>
	private List<int> SettingChoices(int field)
	{
		ApplicationSettings settings = AppState.GetSettings();
		List<int> values = new List<int>();
		string list;
		switch (field)
		{
		case 0:
		case 7:
			values.AddRange(new int[] { 0, 1 });
			return values;
		case 2:
			values.AddRange(new int[] { 0, 1, 2 });
			return values;
		case 8:
			values.AddRange(new int[] { 1, 0 });
			return values;
		case 1:
			list = settings.LowBatteryArray;
			break;
		case 3:
			list = settings.SleepTimerMinutesArray;
			break;
		case 4:
			list = settings.VibrateLedArray;
			break;
		case 5:
			list = StringTable.Get(746932397);
			break;
		case 6:
			list = settings.GSensorSensitivityLevelsArray;
			break;
		case 9:
			list = StringTable.Get(746932382);
			break;
		case 10:
			list = StringTable.Get(746932363);
			break;
		default:
			list = StringTable.Get(746932477);
			break;
		}
		if (field != 9)
		{
			list = list.Replace(StringTable.Get(746935796), string.Empty);
		}
		string[] tokens = list.Split(',');
		// The sensors, start pages and movement modes are listed front to back and know only
		// their own tokens (an unknown one repeats the value before it); the others back to front.
		bool tokensOnly = field == 5 || field == 10 || field == 11;
		string[] numbers = { StringTable.Get(746934490), StringTable.Get(746934482), StringTable.Get(746934474), StringTable.Get(746934466) };
		int v = 0;
		for (int i = 0; i < tokens.Length; i++)
		{
			string token = tokens[tokensOnly || field == 12 ? i : tokens.Length - 1 - i];
			if (token.Equals(StringTable.Get(746931057)) && (field == 4 || field == 5))
			{
				v = -1;
			}
			else if (token.Equals(StringTable.Get(746931048)) && (field == 1 || field >= 10 || field == 5))
			{
				v = 0;
			}
			else if (tokensOnly)
			{
				int number = Array.IndexOf(numbers, token);
				if (number >= 0 && number < (field == 5 ? 4 : (field == 10 ? 1 : 3)))
				{
					v = number + 1;
				}
			}
			else
			{
				v = int.Parse(token);
			}
			values.Add(v);
		}
		return values;
	}

	/// <summary>
	/// The advanced settings' entry editor is left with its text kept.
	/// </summary>
	private void SaveAndClose()
	{
		this.CloseEditor(true);
	}

	/// <summary>
	/// Before the advanced settings open: the settings are written, after the reset question with
	/// the top-level ones back at their defaults; then the settings file's entries are read.
	/// </summary>
	private void ResetAdvancedSettings()
	{
		if (MessageBox.Show(AppState.GetStrings().qResetToDefaultSettings, AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
		{
			AppState.GetSettings().InitParentValues();
		}
		AppState.GetSettings().Save();
		ApplicationSettings.GetAdvancedSettings();
		this.ListSelectedIndex = -1;
	}

	/// <summary>
	/// Save on the advanced settings page: the entries go into the settings file, which is then
	/// read again, so they take effect (the theme and layout on the way home).
	/// </summary>
	private void ApplyAdvancedSettings()
	{
		ApplicationSettings.SetAdvancedSettings();
		AppState.ReloadSettings();
		this.alarmsDirty = true;
	}

	/// <summary>
	/// After an alarm option was stored: the alarm the program runs is chosen again (its start
	/// scheduled); when that alarm's theme changed, it is applied on the way home.
	/// </summary>
	private void RefreshActiveAlarm()
	{
		AppState.GetSettings().GetGlobalAlarm();
		if (AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ThemeFolder != this.appliedThemeFolder)
		{
			this.alarmsDirty = true;
		}
	}

	/// <summary>
	/// After an alarm option was stored: the page's title shows the alarm's description, the log
	/// the alarm.
	/// </summary>
	private void ShowAlarmDescription()
	{
		this.Text = ApplicationSettings.GetAlarmDescription(this.alarmIndex, false);
		Logger.LogWarning(ApplicationSettings.GetAlarmDescription(this.alarmIndex, true));
	}
	#endregion
}
