/*
 * Builds the alarm editor's two list screens on a touch list: a summary of one alarm's settings
 * and a detail screen for the row the user picked. BuildAlarmList adds one row per field that the
 * interface mode or the EasyItems setting allows, and records in RowFieldIds which fixed field id
 * (0 to 15) each visible row stands for. PositionPopup, ActivateEditor and BuildAlarmDetailList
 * read RowFieldIds at ListSelectedIndex, so the summary list must be built and a row selected
 * before them. BuildAlarmDetailList takes a working copy of the alarm, sizes the list, places the
 * popup area below it and then opens the editor for the chosen field.
 */
using System;
using System.Drawing;
using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;
using SleepSense;

public sealed partial class AlarmSettingsForm : EvreRex.TransparentControls.TForm
{
	/// <summary>
	/// Fills PrimaryList with a centred, two-line row for each visible setting of the alarm at
	/// alarmIndex. It then sizes the list to at most MaxVisibleItems rows and restores the earlier
	/// selection.
	/// </summary>
	private void BuildAlarmList()
	{
		// Runs before the sizing at the end of this method, which reads MaxVisibleItems.
		this.CalculateVisibleItems();
		int row = 0;
		// Layout is suspended and every panel hidden while the rows are rebuilt;
		// ResumeLayout(false) at the end lifts this without forcing an immediate layout.
		base.SuspendLayout();
		this.ContentPanel.Visible = false;
		this.PrimaryList.Visible = false;
		this.TimePanel.Visible = false;
		this.descriptionBox.Visible = false;
		this.PrimaryList.Items.Clear();
		this.PrimaryList.HorizontalAlignment = StringAlignment.Center;
		this.PrimaryList.ShowSubText = true;
		this.PrimaryList.SpaceLeft = 0;
		TouchListBox.TouchListItem touchListItem;
		// The icon path is resolved once here; only the status row uses it.
		string itemIcon = FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746935049));
		// Every row uses the same test: Interface == 1 shows all sixteen rows, and otherwise a row
		// appears only if its string-table key is listed in EasyItems.
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746931048)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmStatus;
			touchListItem.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.GetStatusText(AppState.GetSettings().Alarms[this.alarmIndex].Status));
			touchListItem.ShowItemIcon = true;
			touchListItem.ItemIcon = itemIcon;
			// A status of 0 gets one category icon and any other status gets the other.
			if (AppState.GetSettings().Alarms[this.alarmIndex].Status == 0)
			{
				ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931600), ref touchListItem);
			}
			else
			{
				ApplicationTheme.SetThemeTouchListCategoryIcon(StringTable.Get(746931587), ref touchListItem);
			}
			this.PrimaryList.Items.Add(touchListItem);
			// RowFieldIds maps a visible row to a fixed field id. For example, if only the
			// description and time rows pass their tests, RowFieldIds[0] = 1 and RowFieldIds[1] =
			// 3. Slots past the last added row are not cleared here.
			this.RowFieldIds[row++] = 0;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934490)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().Description;
			// An empty description is shown as the localized "none" text instead of a blank
			// subtitle.
			if (AppState.GetSettings().Alarms[this.alarmIndex].Description.Length == 0)
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), AppState.GetStrings().None);
			}
			else
			{
				touchListItem.SubText = AppState.GetSettings().Alarms[this.alarmIndex].Description;
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 1;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934482)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmDate;
			DateTime alarmTime = AppState.GetSettings().Alarms[this.alarmIndex].AlarmTime;
			// An alarm time at or before now shows as not applicable; only a future time is
			// formatted as a date. The time row below formats the time in either case.
			if (alarmTime.Ticks <= DateTime.Now.Ticks)
			{
				touchListItem.SubText = AppState.GetStrings().NotApplicable;
			}
			else
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().DisplayDate, AppState.GetSettings().Alarms[this.alarmIndex].AlarmTime);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 2;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934474)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmTime;
			touchListItem.SubText = string.Format(AppState.GetStrings().DisplayTime, AppState.GetSettings().Alarms[this.alarmIndex].AlarmTime);
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 3;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934466)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().RepeatOn;
			touchListItem.SubText = FileSizeFormatter.RepeatDaysText(this.alarmIndex);
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 4;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934330)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmBackgroundImage;
			// An empty file name means a random choice, so the subtitle shows the "random" text in
			// the wParenThesis format. The sound and wake-up file rows below use the same rule.
			if (AppState.GetSettings().Alarms[this.alarmIndex].AlarmBackgroundFile.Length == 0)
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
			}
			else
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), AppState.GetSettings().Alarms[this.alarmIndex].AlarmBackgroundFile);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 5;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934322)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmSoundFile;
			if (AppState.GetSettings().Alarms[this.alarmIndex].AlarmSoundFile.Length == 0)
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
			}
			else
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), AppState.GetSettings().Alarms[this.alarmIndex].AlarmSoundFile);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 6;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934314)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmVolume;
			// The volume has three cases: below 0 means the system level, 0 shows the "off" text,
			// and anything above is a percentage, so 75 is passed to wPercentage as 75.
			if (AppState.GetSettings().Alarms[this.alarmIndex].AlarmVolumeLevel < 0)
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().SystemLevel);
			}
			else if (AppState.GetSettings().Alarms[this.alarmIndex].AlarmVolumeLevel == 0)
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
			}
			else
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wPercentage, AppState.GetSettings().Alarms[this.alarmIndex].AlarmVolumeLevel);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 7;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934306)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().AlarmVibrate;
			touchListItem.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(AppState.GetSettings().Alarms[this.alarmIndex].AlarmVibrate));
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 8;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934298)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().WakeUpBackgroundImage;
			if (AppState.GetSettings().Alarms[this.alarmIndex].WakeUpBackgroundFile.Length == 0)
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
			}
			else
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), AppState.GetSettings().Alarms[this.alarmIndex].WakeUpBackgroundFile);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 9;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934290)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().WakeUpSoundFile;
			if (AppState.GetSettings().Alarms[this.alarmIndex].WakeUpSoundFile.Length == 0)
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().Random.ToString());
			}
			else
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), AppState.GetSettings().Alarms[this.alarmIndex].WakeUpSoundFile);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 10;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934277)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().WakeUpVolume;
			if (AppState.GetSettings().Alarms[this.alarmIndex].WakeUpVolumeLevel < 0)
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wParenThesis, AppState.GetStrings().SystemLevel);
			}
			else if (AppState.GetSettings().Alarms[this.alarmIndex].WakeUpVolumeLevel == 0)
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(false));
			}
			else
			{
				touchListItem.SubText = string.Format(AppState.GetStrings().wPercentage, AppState.GetSettings().Alarms[this.alarmIndex].WakeUpVolumeLevel);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 11;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934396)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().WakeUpVibrate;
			touchListItem.SubText = string.Format(StringTable.Get(746934901), FileSizeFormatter.OnOffText(AppState.GetSettings().Alarms[this.alarmIndex].WakeUpVibrate));
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 12;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934391)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().Theme;
			// A theme folder chosen in EditedAlarm but not yet stored in settings is shown in
			// place of the stored one.
			if (!AppState.GetSettings().Alarms[this.alarmIndex].ThemeFolder.Equals(this.EditedAlarm.ThemeFolder))
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), this.EditedAlarm.ThemeFolder);
			}
			else
			{
				touchListItem.SubText = string.Format(StringTable.Get(746934901), AppState.GetSettings().Alarms[this.alarmIndex].ThemeFolder);
			}
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 13;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934382)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().SnoozeTime;
			// Snooze and phase rows share one format string, which takes the minute count and the
			// localized "minutes" word.
			touchListItem.SubText = string.Format(StringTable.Get(746934802), AppState.GetSettings().Alarms[this.alarmIndex].SnoozeMinutes, AppState.GetStrings().Minutes);
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 14;
		}
		if (AppState.GetSettings().Interface == 1 || StringExtensions.ContainsListItem(AppState.GetSettings().EasyItems, StringTable.Get(746934369)))
		{
			touchListItem = new TouchListBox.TouchListItem();
			touchListItem.Text = AppState.GetStrings().PhaseTime;
			touchListItem.SubText = string.Format(StringTable.Get(746934802), AppState.GetSettings().Alarms[this.alarmIndex].PhaseMinutes, AppState.GetStrings().Minutes);
			this.PrimaryList.Items.Add(touchListItem);
			this.RowFieldIds[row++] = 15;
		}
		// Only the visible part of the list is sized. For example, 16 rows with MaxVisibleItems 7
		// and itemHeight 40 give a list 280 high. The content panel adds ListPadding to that
		// height.
		int rows = this.PrimaryList.Items.Count;
		if (rows > this.MaxVisibleItems)
		{
			rows = this.MaxVisibleItems;
		}
		this.PrimaryList.Height = rows * this.itemHeight;
		this.ContentPanel.Size = new Size(this.ContentPanel.Size.Width, this.PrimaryList.Height + this.ListPadding);
		this.PrimaryList.UpdateList();
		// A negative ListSelectedIndex leaves the list without a selection.
		if (this.ListSelectedIndex >= 0)
		{
			this.PrimaryList.SelectedIndex = this.ListSelectedIndex;
		}
		this.ContentPanel.Visible = true;
		this.RefreshContentPanel();
		this.PrimaryList.Visible = true;
		string imageFile = string.Empty;
		ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930919), ref imageFile, true);
		this.IconButton.ImageFileIcon = imageFile;
		this.IconButton.Visible = true;
		this.IconButton.Enabled = true;
		base.ResumeLayout(false);
	}

	/// <summary>
	/// Rebuilds PrimaryList as the detail screen for the field behind the selected summary row:
	/// left-aligned rows with no subtitles, a header row, the options from PopulateOptions and then
	/// the matching editor.
	/// </summary>
	private void BuildAlarmDetailList()
	{
		this.CalculateVisibleItems();
		base.SuspendLayout();
		this.ContentPanel.Visible = false;
		this.PrimaryList.Visible = false;
		this.TimePanel.Visible = false;
		this.PrimaryList.HorizontalAlignment = StringAlignment.Near;
		this.PrimaryList.ShowSubText = false;
		this.PrimaryList.SpaceLeft = 20;
		// Edits made on this screen go to a clone of the stored alarm, so the alarm in settings is
		// not touched until that copy is written back.
		this.EditedAlarm = (ApplicationSettings.AlarmControl)AppState.GetSettings().Alarms[this.alarmIndex].Clone();
		this.PrimaryList.Items.Clear();
		TouchListBox.TouchListItem touchListItem = new TouchListBox.TouchListItem();
		touchListItem.Text = string.Format(StringTable.Get(746930950), this.TitleText, AppState.GetStrings().cColon, this.TitleSuffix);
		// The description field (id 1) gets no header row; it is edited in descriptionBox, which
		// ActivateEditor shows.
		if (this.RowFieldIds[this.ListSelectedIndex] != 1)
		{
			this.PrimaryList.Items.Add(touchListItem);
		}
		this.PopulateOptions();
		int rows = this.PrimaryList.Items.Count;
		// An empty list still gets one row of height so the panel keeps a visible size.
		if (rows == 0)
		{
			rows = 1;
		}
		if (rows > this.MaxVisibleItems)
		{
			rows = this.MaxVisibleItems;
		}
		this.PrimaryList.Height = rows * this.itemHeight;
		this.ContentPanel.Size = new Size(this.ContentPanel.Size.Width, this.PrimaryList.Height + this.ListPadding);
		// PositionPopup reads the list's bounds, so it runs only after the height has been set
		// above.
		this.PositionPopup();
		this.PrimaryList.UpdateList();
		if (this.DetailSelectedIndex >= 0)
		{
			this.PrimaryList.SelectedIndex = this.DetailSelectedIndex;
		}
		this.ActivateEditor();
		this.ContentPanel.Visible = true;
		this.RefreshContentPanel();
		this.PrimaryList.Visible = true;
		base.ResumeLayout(false);
	}

	/// <summary>
	/// Computes the popup area in form coordinates: it starts one gap below the list and ends where
	/// MaxVisibleItems rows from the list top would end. For the date and time fields it then
	/// places the matching wheel.
	/// </summary>
	private void PositionPopup()
	{
		this.CalculateVisibleItems();
		int rows = this.MaxVisibleItems;
		int gap = this.itemHeight;
		// Small screens are treated as four rows with half the gap. For example, with the content
		// panel at Y 40, the list at Y 0 in it, itemHeight 30 and two rows shown, gap = 15, so
		// PopupY = 40 + 60 + 15 = 115 and PopupHeight = 40 + 120 - 115 = 45.
		if (rows <= 3)
		{
			rows = 4;
			gap /= 2;
		}
		this.PopupX = this.ContentPanel.Bounds.Location.X + this.PrimaryList.Bounds.Location.X;
		this.PopupY = this.ContentPanel.Bounds.Location.Y + this.PrimaryList.Bounds.Location.Y + this.PrimaryList.Bounds.Size.Height + gap;
		this.PopupWidth = this.PrimaryList.Bounds.Width;
		// With MaxVisibleItems 6 and the same list, PopupY = 40 + 60 + 30 = 130 and PopupHeight =
		// 40 + 180 - 130 = 90.
		this.PopupHeight = this.ContentPanel.Bounds.Location.Y + this.PrimaryList.Bounds.Location.Y + rows * this.itemHeight - this.PopupY;
		this.PopupOffsetX = 0;
		this.PopupOffsetY = 0;
		// Fields other than 2 (date) and 3 (time) need no wheel placement.
		switch (this.RowFieldIds[this.ListSelectedIndex])
		{
		default:
			return;
		case 2:
			this.PlaceDateWheel();
			return;
		case 3:
			this.PlaceTimeWheel(100);
			return;
		}
	}

	/// <summary>
	/// Opens the in-place editor for the selected field: the text box for the description, or the
	/// shared TimePanel showing either the date wheel or the right-hand time wheel.
	/// </summary>
	private void ActivateEditor()
	{
		switch (this.RowFieldIds[this.ListSelectedIndex])
		{
		default:
			return;
		case 1:
			// The same IsEditing value drives both the shell and taskbar visibility calls, so
			// those calls follow the editing state.
			this.IsEditing = true;
			AlarmSelector.SetShellVisible(this.IsEditing);
			AlarmSelector.SetTaskBarVisible(this.IsEditing);
			this.descriptionBox.Visible = true;
			this.descriptionBox.Focus();
			return;
		case 2:
			base.SuspendLayout();
			// Both wheels start from EditedAlarm's time, not the stored alarm's, so a value
			// already changed on this screen is kept.
			PickerDate = this.EditedAlarm.AlarmTime;
			this.FillDateWheel();
			this.TimePanel.Visible = true;
			this.DateWheel.Visible = true;
			this.RightWheel.Visible = false;
			base.ResumeLayout(false);
			return;
		case 3:
			base.SuspendLayout();
			PickerDate = this.EditedAlarm.AlarmTime;
			this.FillTimeWheel();
			this.TimePanel.Visible = true;
			this.DateWheel.Visible = false;
			this.RightWheel.Visible = true;
			base.ResumeLayout(false);
			return;
		}
	}

	/// <summary>
	/// Looks up the field id of the selected row; an index outside RowFieldIds fails here as it
	/// does in the other lookups.
	/// </summary>
	private void ReadSelectedRowField()
	{
		int num = this.RowFieldIds[this.ListSelectedIndex];
	}
}
