/*
 * Builds the views that share the form's SecondaryList: an instructions page of six themed items,
 * a one-item test page, and a statistics view. The statistics view scans the data folder, turns
 * each matching file name into a date, sorts the dates oldest first and shows one chart image per
 * date. Shared fields hold its state: alarmDates, currentDateIndex (-1 when there are no dates),
 * renderedDateIndex (the date whose chart is on screen) and pageState (1 for the single chart, 2
 * for the date list). UpdateNavigation draws the chart through RenderChart and sets the soft keys
 * for the current position. The Previous and Next handlers move the index or leave the view, and
 * the chart and remove handlers reset renderedDateIndex to force a redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using EvreRex.TransparentControls;
using mirabyte.Mobile.TouchControls;
using static mirabyte.Mobile.TouchControls.TouchListBox;

using Microsoft.WindowsMobile.PocketOutlook;
using SleepSense;

public sealed partial class AlarmSettingsForm : TForm
{
	#region Private views

	/// <summary>
	/// Hides the primary list and content panel, puts SecondaryList in their place and fills it
	/// with six title and subtext items, each with a themed icon. For every item added, RowFieldIds
	/// gets -1 at the same index, so rows and entries stay aligned.
	/// </summary>
	private void BuildInstructionsList()
	{
		CalculateVisibleItems();
		// Clears both selection indices so no selection from an earlier view carries over.
		ListSelectedIndex = -1;
		DetailSelectedIndex = -1;
		RowFieldIds.Initialize();

		int listHeight;
		int rowIndex = 0;

		SuspendLayout();

		ContentPanel.Visible = false;
		PrimaryList.Visible = false;

		int visibleItems;

		visibleItems = MaxVisibleItems;

		// At least three rows are used even when CalculateVisibleItems reports fewer.
		if (visibleItems <= 3)
			visibleItems = 3;

		// One row more than the visible count: with MaxVisibleItems 2, visibleItems becomes 3 and
		// the list is 4 * itemHeight tall.
		listHeight = (visibleItems + 1) * itemHeight;

		ContentPanel.Size = new Size(ContentPanel.Size.Width, listHeight + ListPadding);

		SecondaryList.Height = listHeight;
		// SecondaryList takes the primary list's position and width, so the swap does not move the
		// layout.
		SecondaryList.Location = new Point(PrimaryList.Location.X, PrimaryList.Location.Y);
		SecondaryList.Size = new Size(PrimaryList.Size.Width, listHeight);
		SecondaryList.Visible = true;

		SecondaryList.Items.Clear();

		SecondaryList.HorizontalAlignment = StringAlignment.Center;
		SecondaryList.ShowSubText = true;
		SecondaryList.SpaceLeft = 0;
		// Each instruction item is seven rows tall. With the minimum of three visible rows, the
		// list is only four rows tall, so the item must be scrolled to read it in full.
		SecondaryList.ItemHeight = 7 * itemHeight;

		RowFieldIds.Initialize();

		RowFieldIds[rowIndex++] = -1;

		TouchListItem item = new TouchListItem();

		item.Text = AppState.GetStrings().iTitle1;
		item.SubText = AppState.GetStrings().iPage1;
		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746935159), ref item);

		SecondaryList.Items.Add(item);

		RowFieldIds[rowIndex++] = -1;

		item = new TouchListItem();
		item.Text = AppState.GetStrings().iTitle2;
		item.SubText = AppState.GetStrings().iPage2;
		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931587), ref item);
		SecondaryList.Items.Add(item);

		RowFieldIds[rowIndex++] = -1;

		item = new TouchListItem();
		item.Text = AppState.GetStrings().iTitle3;
		item.SubText = AppState.GetStrings().iPage3;
		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746935159), ref item);
		SecondaryList.Items.Add(item);

		RowFieldIds[rowIndex++] = -1;

		item = new TouchListItem();
		item.Text = AppState.GetStrings().iTitle4;
		item.SubText = AppState.GetStrings().iPage4;
		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931027), ref item);
		SecondaryList.Items.Add(item);

		RowFieldIds[rowIndex++] = -1;

		item = new TouchListItem();
		item.Text = AppState.GetStrings().iTitle5;
		item.SubText = AppState.GetStrings().iPage5;

		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746930876), ref item);

		SecondaryList.Items.Add(item);

		RowFieldIds[rowIndex++] = -1;

		item = new TouchListItem();
		item.Text = AppState.GetStrings().iTitle6;
		item.SubText = AppState.GetStrings().iPage6;

		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931698), ref item);

		SecondaryList.Items.Add(item);

		SecondaryList.UpdateList();

		ContentPanel.Visible = true;

		RefreshContentPanel();

		Logger.LogWarning(StringTable.Get(746930857));

		SecondaryList.Visible = true;

		ResumeLayout(false);

		Logger.LogWarning(StringTable.Get(746930850));
	}

	/// <summary>
	/// Clears the current content inside one suspended layout pass. OnReloadClicked then rebuilds
	/// the main screen.
	/// </summary>
	private void ReloadLayout()
	{
		SuspendLayout();
		ClearContent();
		Logger.LogWarning(StringTable.Get(746930839));
		ResumeLayout(false);
	}

	private void RefreshInstructionsPage(bool firstLoad)
	{
	}

	private void OnReloadClicked(object sender, System.EventArgs e)
	{
		ReloadLayout();
		LoadMainScreen(false);
	}

	private void DimensionScaler(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// Asks ShowPage for page 3.
	/// </summary>
	private void OnStatisticsClicked(object sender, System.EventArgs e)
	{
		ShowPage(3);
	}
	#endregion
	#region Statistics views
	/// <summary>
	/// Enters the statistics view. It resets the chart state, collects dates from the data files
	/// and sorts them, and selects the newest. It then builds a single full-height list item with a
	/// placeholder icon, sets all menu labels and the chart options taken from the DefaultChart
	/// setting, and calls UpdateNavigation to draw the first chart.
	/// </summary>
	private void LoadAlarmDates()
	{
		alarmDates.Clear();
		currentDateIndex = -1;
		renderedDateIndex = -1;
		// pageState 1 is the single-chart page; ShowDateList switches to 2 and ShowSingleEntry
		// switches back.
		screenMode = 2;
		pageState = 1;
		chartDetail = AppState.ChartDetail.Normal;
		chartKind = AppState.ChartKind.WakeUp;

		SuspendLayout();

		string iconFile;
		int listHeight;

		IList<System.DateTime> dates = new List<System.DateTime>();
		string[] files;

		try
		{
			// Creates the data folder if it is missing, so that Directory.GetFiles does not throw
			// on an absent folder.
			if (!Directory.Exists(AppState.DataPath()))
				Directory.CreateDirectory(AppState.DataPath());

			files = Directory.GetFiles(AppState.DataPath());

			System.DateTime alarmDate;
			string fileName;

			foreach (string t in files)
			{
				// The full path is upper-cased before the suffix test, so the test is on the
				// upper-case form of the name.
				if (t.ToUpper().EndsWith(StringTable.Get(746934584)))
				{
					alarmDate = System.DateTime.MinValue;

					// Keeps the text after the last separator. If there is no separator,
					// LastIndexOf gives -1, the start is 0, and the whole string is used.
					fileName = t.Substring(t.LastIndexOf(StringTable.Get(746930943)) + 1);

					try
					{
						// Digits 0–1, 2–3 and 4–5 of the file name become year, month and day, and
						// the hour comes from DefaultAlarmInHours. For "240315", with a default of
						// 7, the date is 15 March 2024, 07:00: the two digits of the year are years
						// after 2000. A name that is too short or not numeric throws here; the
						// error is shown and only that file is skipped.
						alarmDate = new System.DateTime(
									2000 + int.Parse(fileName.Substring(0, 2)),
									int.Parse(fileName.Substring(2, 2)),
									int.Parse(fileName.Substring(4, 2)),
									AppState.GetSettings().DefaultAlarmInHours,
									0,
									0);

						// Two files whose names share the same first six digits give the same date
						// twice, and both stay in the list.
						dates.Add(alarmDate);
					}
					catch (Exception ex)
					{
						Logger.ShowErrorDialog(ex.Message.ToString());
					}
				}
			}

		}
		catch (Exception ex)
		{
			// A failure while listing the folder shows one formatted error. Any dates collected
			// before the failure are still used below.
			Logger.ShowErrorDialog(string.Format(StringTable.Get(746934551), ex.Message.ToString()));
		}

		files = null;

		alarmDates.Clear();

		if (dates.Count > 0)
		{
			// Sorted oldest first, so the last index is the newest date. With files "240301…" and
			// "240315…", index 1 is 15 March.
			alarmDates = dates.OrderBy(d => d).ToList();

			// With no dates, currentDateIndex stays -1. That makes RenderChart and most menu
			// handlers return at once.
			currentDateIndex = alarmDates.Count - 1;

			dates.Clear();
			dates = null;
		}

		RowFieldIds.Initialize();
		{
			int rowIndex = 0;

			SuspendLayout();

			ContentPanel.Visible = false;
			PrimaryList.Visible = false;

			// The list has a fixed height of 390, scaled for DPI. ItemHeight is set to the same
			// value below, so the one chart item fills the list.
			listHeight = DpiScaler.ScaleY(390);

			SuspendLayout();

			ContentPanel.Size = new Size(ContentPanel.Size.Width, listHeight + ListPadding);

			SecondaryList.Height = listHeight;
			SecondaryList.Location = new Point(PrimaryList.Location.X, PrimaryList.Location.Y);
			SecondaryList.Size = new Size(PrimaryList.Size.Width, listHeight);

			SecondaryList.Items.Clear();

			SecondaryList.HorizontalAlignment = StringAlignment.Center;
			SecondaryList.ShowSubText = true;
			SecondaryList.SpaceLeft = 0;
			SecondaryList.ItemHeight = listHeight;

			ResumeLayout(false);

			RowFieldIds.Initialize();

			// The statistics list has exactly one row, which holds the chart image for the current
			// date.
			RowFieldIds[rowIndex++] = -1;

			TouchListItem item = new TouchListItem();

			// A themed placeholder image stands in as the icon until RenderChart swaps in
			// the chart PNG.
			iconFile = string.Empty;

			ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930935), ref iconFile, false);

			item.ItemIcon = iconFile;
			item.ShowItemIcon = true;
			SecondaryList.Items.Add(item);

			SecondaryList.UpdateList();

			ContentPanel.Visible = true;
			RefreshContentPanel();

			SecondaryList.Visible = true;

			ResumeLayout(false);

			RefreshCurrentPage(false);
			statisticsFirstItem.Text = AppState.GetStrings().Previous;
			statisticsFirstItem.Enabled = true;

			chartMenu.Enabled = true;
			removeMenu.Enabled = true;
			sendMenu.Enabled = true;

			// With no dates, the Previous item and the chart, remove and send menus are disabled.
			// UpdateNavigation then offers only Home.
			if (alarmDates.Count == 0)
			{
				statisticsFirstItem.Enabled = false;

				chartMenu.Enabled = false;
				removeMenu.Enabled = false;
				sendMenu.Enabled = false;
			}

			statisticsSecondItem.Text = AppState.GetStrings().BtnHome;
			statisticsMenu.Text = AppState.GetStrings().Menu;
			statisticsExitItem.Text = AppState.GetStrings().BtnHome;

			chartMenu.Text = AppState.GetStrings().Chart;
			wakeUpChartItem.Text = AppState.GetStrings().WakeUp;
			sleepChartItem.Text = AppState.GetStrings().Sleep;
			sensorChartItem.Text = AppState.GetStrings().Sensor;
			detailedItem.Text = AppState.GetStrings().Detailed;
			colorsItem.Text = AppState.GetStrings().Colors;

			simulateItem.Text = AppState.GetStrings().Simulate;
			zoomItem.Text = AppState.GetStrings().Zoom;

			detailedItem.Checked = false;
			colorsItem.Checked = false;

			// DefaultChart is searched as a list. An entry made of a prefix plus the Detailed enum
			// name starts the view in detailed mode, and a second entry pre-checks the colors
			// option. Without them, both options stay off.
			if (StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937010) + AppState.ChartDetail.Detailed.ToString()))
			{
				chartDetail = AppState.ChartDetail.Detailed;
				detailedItem.Checked = true;
			}

			if (StringExtensions.ContainsListItem(AppState.GetSettings().DefaultChart, StringTable.Get(746937002)))
				colorsItem.Checked = true;

			removeMenu.Text = AppState.GetStrings().Remove;
			removeAverageItem.Text = AppState.GetStrings().Average;
			removeFilesItem.Text = AppState.GetStrings().DataAndChart;

			sendMenu.Text = AppState.GetStrings().Send;
			emailItem.Text = AppState.GetStrings().ByEmail;

			// This overwrites the BtnHome label set above. UpdateNavigation, called next, sets
			// this label again whenever there is at least one date.
			statisticsSecondItem.Text = AppState.GetStrings().Zoom;

			Text = AppState.GetStrings().Statistics;

			Menu = statisticsMainMenu;

			// For a non-empty list this draws the chart for the newest date, because
			// currentDateIndex is the last index.
			UpdateNavigation(false);

			iconFile = string.Empty;

			ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930919), ref iconFile, true);

			IconButton.ImageFileIcon = iconFile;

			IconButton.Visible = true;
			IconButton.Enabled = true;

			ResumeLayout(false);

			AppState.Cleanup();
		}
	}

	/// <summary>
	/// Leaves the statistics view. It hides the icon button, re-enables the menus so the next visit
	/// starts enabled, empties alarmDates and clears the content. Callers follow it with
	/// LoadMainScreen.
	/// </summary>
	private void CloseStatisticsView()
	{
		Logger.LogWarning(StringTable.Get(746930901));

		IconButton.Visible = false;

		statisticsFirstItem.Enabled = true;
		chartMenu.Enabled = true;

		removeMenu.Enabled = true;
		sendMenu.Enabled = true;

		alarmDates.Clear();

		SuspendLayout();

		ClearContent();

		ResumeLayout(false);

		AppState.Cleanup();
	}

	/// <summary>
	/// Shows the chart for currentDateIndex, but only when that date differs from
	/// renderedDateIndex. Callers set renderedDateIndex to -1 to force a redraw. It first shows a
	/// placeholder. If the date's XML file exists, it writes a new PNG when none exists or when
	/// regenerate or force is set, then shows that PNG. regenerate also re-saves the XML. Without
	/// an XML file, the placeholder stays.
	/// </summary>
	private void RenderChart(bool regenerate, bool force)
	{
		if (currentDateIndex == -1)
			return;

		string iconFile = string.Empty;

		if (renderedDateIndex != currentDateIndex && currentDateIndex != -1)
		{
			iconFile = string.Empty;

			ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930935), ref iconFile, false);
			SecondaryList.Items[0].ItemIcon = iconFile;

			SecondaryList.UpdateList(true);

			SecondaryList.Refresh();

			// The date is marked as rendered before its data loads. After an early return or an
			// error, the placeholder stays until a caller resets renderedDateIndex.
			renderedDateIndex = currentDateIndex;

			sleepData = new SensorItems(alarmDates[currentDateIndex]);

			Logger.LogWarning(string.Format(StringTable.Get(746930883), alarmDates[currentDateIndex]).ToString());

			try
			{
				if (File.Exists(sleepData.FileNameXML))
				{
					// An existing PNG is reused as-is unless one of the two flags asks for a
					// redraw.
					if (!File.Exists(sleepData.FileNamePNG) || regenerate || force)
					{
						sleepData = new SensorItems(alarmDates[currentDateIndex]).LoadXML(false);

						if (sleepData == null)
						{
							return;
						}

						if (regenerate)
							sleepData.SaveAsXML(true);

						// The detail level is re-read from the menu check here. That is how
						// OnDetailedToggled takes effect at the next redraw.
						if (detailedItem.Checked)
							chartDetail = AppState.ChartDetail.Detailed;
						else
							chartDetail = AppState.ChartDetail.Normal;

						// The wake-up chart is drawn from the smoothed data. The next two cases
						// pass the raw data. If chartKind matches none of the three tests, no new
						// PNG is written here.
						if (chartKind == AppState.ChartKind.WakeUp)
						{
							SleepChartPainter.SaveSleepChart(sleepData.Smooth(), (int)chartKind, (int)chartDetail, colorsItem.Checked);
						}

						if (chartKind == AppState.ChartKind.Sleep)
						{
							SleepChartPainter.SaveSleepChart(sleepData, (int)chartKind, (int)chartDetail, colorsItem.Checked);
						}

						if ((int)chartKind == 0)
						{
							SleepChartPainter.SaveSleepChart(sleepData, (int)chartKind, (int)chartDetail, colorsItem.Checked);
						}
					}

					// The list item now shows the chart PNG, whether it was just written or
					// already existed.
					SecondaryList.Items[0].ItemIcon = sleepData.FileNamePNG;

					SecondaryList.UpdateList(true);
					SecondaryList.Refresh();

					AppState.Cleanup();
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionAndShowFormatted(ex, StringTable.Get(746930735), ex.Message.ToString(), iconFile);
				AppState.HandleError(iconFile);
			}
		}
	}

	/// <summary>
	/// Switches to the wake-up chart. It resets renderedDateIndex and calls RenderChart with
	/// regenerate set, so the XML is re-saved and the PNG redrawn for the current date.
	/// </summary>
	private void OnWakeUpChartClick(object sender, System.EventArgs e)
	{
		if (currentDateIndex == -1)
		{
			return;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		chartKind = AppState.ChartKind.WakeUp;

		Logger.LogWarning(string.Format(StringTable.Get(746930705), chartKind.ToString(), chartDetail.ToString(), alarmDates[currentDateIndex]).ToString());

		renderedDateIndex = -1;

		RenderChart(true, false);
	}

	private void OnSleepChartClick(object sender, System.EventArgs e)
	{
		if (currentDateIndex == -1)
		{
			return;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		chartKind = AppState.ChartKind.Sleep;

		Logger.LogWarning(string.Format(StringTable.Get(746930705), chartKind.ToString(), chartDetail.ToString(), alarmDates[currentDateIndex]).ToString());

		renderedDateIndex = -1;

		RenderChart(true, false);
	}

	/// <summary>
	/// Switches to the sensor chart kind in the same way as the other chart handlers, forcing a
	/// redraw with regenerate set.
	/// </summary>
	private void OnSensorChartClick(object sender, System.EventArgs e)
	{
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		chartKind = AppState.ChartKind.Sensor;

		Logger.LogWarning(string.Format(StringTable.Get(746930705), chartKind.ToString(), chartDetail.ToString(), alarmDates[currentDateIndex]).ToString());

		renderedDateIndex = -1;

		RenderChart(true, false);
	}

	/// <summary>
	/// Flips the detailed check and chartDetail but does not redraw. The change appears the next
	/// time RenderChart writes a PNG.
	/// </summary>
	private void OnDetailedToggled(object sender, System.EventArgs e)
	{
		if (currentDateIndex == -1)
		{
			return;
		}

		detailedItem.Checked = !detailedItem.Checked;

		if (detailedItem.Checked)
			chartDetail = AppState.ChartDetail.Detailed;
		else
			chartDetail = AppState.ChartDetail.Normal;

		Logger.LogWarning(string.Format(StringTable.Get(746930808), chartDetail.ToString()));
	}

	/// <summary>
	/// Flips the colors check without redrawing. RenderChart reads it the next time it writes a
	/// PNG.
	/// </summary>
	private void OnColorsToggled(object sender, System.EventArgs e)
	{
		colorsItem.Checked = !colorsItem.Checked;

		Logger.LogWarning(string.Format(StringTable.Get(746930785), colorsItem.Checked.ToString()));
	}

	/// <summary>
	/// Loads the current date's data into sleepData. If that fails, the handler stays in the
	/// statistics view. Otherwise it leaves the view and sets dataLoaded and loadedMode before
	/// LoadMainScreen runs.
	/// </summary>
	private void OnLoadDataClicked(object sender, System.EventArgs e)
	{
		if (currentDateIndex == -1)
		{
			return;
		}

		sleepData = new SensorItems(alarmDates[currentDateIndex]).LoadXML(false);

		if (sleepData == null)
		{
			return;
		}

		CloseStatisticsView();
		dataLoaded = true;
		loadedMode = 1;

		LoadMainScreen(false);
	}

	/// <summary>
	/// Loads the current date's data to get its PNG path and passes it through AppState.ImagePath
	/// with ShowImage set. It then opens BackgroundPickerForm modally. After the form closes, it
	/// re-activates the window through nativeHandle and restores the title.
	/// </summary>
	private void OnShowImageClicked(object sender, System.EventArgs e)
	{
		if (currentDateIndex == -1)
		{
			return;
		}

		System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

		RefreshContentPanel();

		sleepData = new SensorItems(alarmDates[currentDateIndex]).LoadXML(false);

		System.Windows.Forms.Cursor.Current = Cursors.Default;

		if (sleepData == null)
		{
			return;
		}

		AppState.ImagePath = sleepData.FileNamePNG;
		AppState.ShowImage = true;

		Logger.LogWarning(string.Format(StringTable.Get(746930771), AppState.ImagePath));

		BackgroundPickerForm picker = new BackgroundPickerForm();
		picker.ShowDialog();
		picker.Dispose();

		AlarmSelector.Activate(nativeHandle);

		Text = AppState.GetStrings().Statistics;

	}

	/// <summary>
	/// Remove action
	/// </summary>
	private void OnRemoveAverageClicked(object sender, System.EventArgs e)
	{
		// Asks for confirmation, then clears the saved average time and percentage for the current
		// date and saves the XML. It redraws the chart with force set, so the PNG is rebuilt from
		// the changed data.
		if (currentDateIndex == -1)
		{
			return;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		Logger.LogWarning(string.Format(StringTable.Get(746933689), alarmDates[currentDateIndex]).ToString());

		// The timestamp is stored in shared AppState before the modal box opens. If other code
		// writes a new one while the box is open, the values differ afterwards and the handler
		// stops without acting.
		AppState.DialogTimestamp = System.DateTime.Now.Ticks;

		long ticks = AppState.DialogTimestamp;

		// The default button is the second one, No, so an accidental confirm does not remove
		// anything.
		DialogResult answer = MessageBox.Show(AppState.GetStrings().qRemoveAverage, AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

		if (answer == DialogResult.No)
			return;

		if (ticks != AppState.DialogTimestamp) return;

		sleepData = new SensorItems(alarmDates[currentDateIndex]).LoadXML(false);

		if (sleepData == null)
		{
			return;
		}

		sleepData.AverageTime = string.Empty;
		sleepData.AveragePer = 0;
		sleepData.SaveAsXML(false);

		renderedDateIndex = -1;

		// regenerate is false because the XML was just saved; force alone makes RenderChart write
		// a new PNG.
		RenderChart(false, true);
	}


	/// <summary>
	/// Remove action
	/// </summary>
	private void OnRemoveFilesClicked(object sender, System.EventArgs e)
	{
		// Removes the current date's files after confirmation. It loads the data first, so a
		// failed load does nothing. The PNG path is queued in AppState.FilesToDelete and the XML
		// is deleted at once. Only when that XML delete succeeds does the date leave the list.
		if (currentDateIndex == -1)
		{
			return;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		Logger.LogWarning(string.Format(StringTable.Get(746933667), alarmDates[currentDateIndex]).ToString());

		sleepData = new SensorItems(alarmDates[currentDateIndex]).LoadXML(false);

		if (sleepData == null)
		{
			return;
		}

		AppState.DialogTimestamp = System.DateTime.Now.Ticks;

		long ticks = AppState.DialogTimestamp;

		DialogResult answer = MessageBox.Show(AppState.GetStrings().qRemoveFiles, AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

		if (answer == DialogResult.No)
			return;

		if (ticks != AppState.DialogTimestamp) return;

		string iconFile = string.Empty;

		// The placeholder replaces the chart image before its PNG is queued for removal.
		ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930935), ref iconFile, false);

		SecondaryList.Items[0].ItemIcon = iconFile;
		SecondaryList.UpdateList(true);
		SecondaryList.Refresh();

		Logger.LogWarning(string.Format(StringTable.Get(746933634), sleepData.FileNamePNG));

		AppState.FilesToDelete.Add(sleepData.FileNamePNG);

		if (sleepData.DeleteExistingFileNameXML())
		{
			alarmDates.RemoveAt(currentDateIndex);

			// The index is kept in range. With three dates, removing index 2 leaves two, so the
			// index becomes 1. Removing index 0 keeps index 0, which now holds the next date.
			// Removing the only date gives -1.
			if (currentDateIndex > alarmDates.Count - 1)
				currentDateIndex--;

			if (alarmDates.Count == 0)
			{
				statisticsFirstItem.Enabled = false;

				chartMenu.Enabled = false;
				removeMenu.Enabled = false;
				sendMenu.Enabled = false;
			}

			// Forces UpdateNavigation to draw the chart at the new current index.
			renderedDateIndex = -1;

			UpdateNavigation(false);
		}
	}

	/// <summary>
	/// Send action
	/// </summary>
	private void OnEmailClicked(object sender, System.EventArgs e)
	{
		// Opens an e-mail compose form for the current date. The subject and body are formatted
		// with the start and end times, and the chart PNG is attached. The Pocket Outlook path
		// uses the only account directly, or asks about each account in turn until one is
		// accepted. Any exception on that path falls back to the compose overload that takes plain
		// strings.
		if (currentDateIndex == -1)
		{
			return;
		}

		System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		Logger.LogWarning(string.Format(StringTable.Get(746933729), alarmDates[currentDateIndex]).ToString());

		sleepData = new SensorItems(alarmDates[currentDateIndex]).LoadXML(false);

		if (sleepData == null)
		{
			System.Windows.Forms.Cursor.Current = Cursors.Default;
			return;
		}

		string recipientAddress = string.Empty;

		// A recipient is added only when the EmailTo string is not empty; otherwise the To list is
		// left empty.
		if (!string.IsNullOrEmpty(AppState.GetStrings().EmailTo))
			recipientAddress = AppState.GetStrings().EmailTo.ToString();

		string subject = string.Format(AppState.GetStrings().EmailSubject, sleepData.StartTime, sleepData.EndTime);
		string body = string.Format(AppState.GetStrings().EmailBody, sleepData.StartTime, sleepData.EndTime);

		string[] attachments = new string[1];

		attachments[0] = sleepData.FileNamePNG;

		try
		{
			EmailMessage message = new EmailMessage();

			if (recipientAddress.Length > 0)
			{
				Recipient recipient = new Recipient(AppState.GetStrings().Title, recipientAddress);
				message.To.Add(recipient);
			}

			message.Subject = subject;
			message.BodyText = body;
			Attachment attachment = new Attachment(attachments[0]);
			message.Attachments.Add(attachment);

			OutlookSession session = new OutlookSession();

			try
			{
				EmailAccount account = null;

				// With zero accounts the loop does not run, account stays null and no compose form
				// opens.
				if (session.EmailAccounts.Count == 1)
				{
					account = session.EmailAccounts[0];
				}
				else
				{
					for (int index = 0; index < session.EmailAccounts.Count; index++)
					{
						AppState.DialogTimestamp = System.DateTime.Now.Ticks;

						long ticks = AppState.DialogTimestamp;

						DialogResult answer = MessageBox.Show(string.Format(AppState.GetStrings().qUseEmailAccount, ((Microsoft.WindowsMobile.PocketOutlook.Account)session.EmailAccounts[index]).Name), AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

						if (answer == DialogResult.Yes)
						{
							account = session.EmailAccounts[index];
							break;
						}

						// A changed timestamp returns from the method. The finally block below
						// still disposes the session.
						if (ticks != AppState.DialogTimestamp) return;
					}
				}

				if (account != null)
					MessagingApplication.DisplayComposeForm(account, message);
			}
			finally
			{
				// The session is disposed through IDisposable in finally, whether or not a form
				// was shown.
				if (session != null)
					((IDisposable)session).Dispose();
			}
		}
		catch
		{
			// The fallback passes the recipient, subject, body and the attachment path array
			// directly.
			MessagingApplication.DisplayComposeForm(string.Empty, recipientAddress, subject, body, attachments);
		}

		System.Windows.Forms.Cursor.Current = Cursors.Default;
	}

	/// <summary>
	/// Draws the chart for currentDateIndex and sets the soft keys and menu items for its position.
	/// With three dates, index 2 gives Previous and Home, index 0 gives Home and Next, and index 1
	/// gives Previous and Next. An empty list gets only Home.
	/// </summary>
	private void UpdateNavigation(bool refresh)
	{
		if (alarmDates.Count == 0)
		{
			SetSoftKeyLabels(true, -1, string.Empty, 1, AppState.GetStrings().BtnHome);
			return;
		}

		if (currentDateIndex == alarmDates.Count - 1)
		{
			SuspendLayout();

			RenderChart(false, false);

			if (alarmDates.Count >= 1)
			{
				statisticsFirstItem.Text = AppState.GetStrings().Previous;
				statisticsSecondItem.Text = AppState.GetStrings().BtnHome;

				statisticsFirstItem.Enabled = true;

				chartMenu.Enabled = true;
				removeMenu.Enabled = true;
				sendMenu.Enabled = true;

				// A single date is both first and last. The last-index case handles it, so
				// Previous is disabled and only Home is offered.
				if (alarmDates.Count == 1)
				{
					statisticsFirstItem.Enabled = false;
					SetSoftKeyLabels(true, -1, string.Empty, 1, AppState.GetStrings().BtnHome);
				}
				else
				{
					SetSoftKeyLabels(true, 1, AppState.GetStrings().Previous, 2, AppState.GetStrings().BtnHome);
				}
			}
			else
			{
				statisticsFirstItem.Text = AppState.GetStrings().Previous;
				statisticsFirstItem.Enabled = false;

				chartMenu.Enabled = false;
				removeMenu.Enabled = false;
				sendMenu.Enabled = false;

				statisticsSecondItem.Text = AppState.GetStrings().BtnHome;
				SetSoftKeyLabels(true, -1, string.Empty, 1, AppState.GetStrings().BtnHome);
			}

			ResumeLayout(false);

			return;
		}

		if (currentDateIndex == 0)
		{
			RenderChart(false, false);

			statisticsFirstItem.Text = AppState.GetStrings().BtnHome;
			statisticsSecondItem.Text = AppState.GetStrings().Next;

			// Only the first and middle cases pass the caller's refresh flag on; the empty and
			// last cases always pass true.
			SetSoftKeyLabels(refresh, 1, AppState.GetStrings().BtnHome, 2, AppState.GetStrings().Next);

			return;
		}

		RenderChart(false, false);

		statisticsFirstItem.Text = AppState.GetStrings().Previous;
		statisticsSecondItem.Text = AppState.GetStrings().Next;

		SetSoftKeyLabels(refresh, 1, AppState.GetStrings().Previous, 2, AppState.GetStrings().Next);
	}

	private void RefreshStatisticsPage(bool firstLoad)
	{
	}

	/// <summary>
	/// On the chart page, index 0 or -1 leaves the view, which matches the Home label shown there.
	/// Any higher index steps back to the next older date.
	/// </summary>
	private void OnPreviousClicked(object sender, System.EventArgs e)
	{
		if (pageState == 1)
		{
			if (currentDateIndex <= 0)
			{
				CloseStatisticsView();
				LoadMainScreen(false);
			}
			else if (currentDateIndex > 0)
			{
				currentDateIndex--;
				UpdateNavigation(false);
			}
		}

		// pageState 2 is the date list page. Either soft key returns to the single chart view.
		if (pageState == 2)
		{
			ShowSingleEntry();
		}
	}

	/// <summary>
	/// On the chart page, an empty list or the newest date leaves the view, which matches the Home
	/// label on the right soft key. Otherwise the handler steps to the next newer date.
	/// </summary>
	private void OnNextClicked(object sender, System.EventArgs e)
	{
		if (pageState == 1)
		{
			if (alarmDates.Count == 0)
			{
				CloseStatisticsView();
				LoadMainScreen(false);
			}
			else if (currentDateIndex == alarmDates.Count - 1)
			{
				CloseStatisticsView();
				LoadMainScreen(false);
			}
			else
			{
				currentDateIndex++;
				UpdateNavigation(false);
			}
		}

		if (pageState == 2)
		{
			ShowSingleEntry();
		}
	}

	/// <summary>
	/// Rebuilds the one-item chart page with a placeholder and full-height item. Because
	/// renderedDateIndex is reset, UpdateNavigation draws the current chart again. It also restores
	/// pageState 1, the icon button, the title and the statistics menu.
	/// </summary>
	private void ShowSingleEntry()
	{
		SecondaryList.Items.Clear();
		SecondaryList.ItemHeight = SecondaryList.Height;

		RowFieldIds.Initialize();

		renderedDateIndex = -1;

		RowFieldIds[0] = -1;

		TouchListItem item = new TouchListItem();

		string iconFile = string.Empty;

		ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930935), ref iconFile, false);

		item.ItemIcon = iconFile;
		item.ShowItemIcon = true;
		SecondaryList.Items.Add(item);

		Logger.LogWarning(StringTable.Get(746933704));

		IconButton.Visible = true;
		IconButton.Enabled = true;

		SecondaryList.UpdateList();

		pageState = 1;

		UpdateNavigation(false);

		Text = AppState.GetStrings().Statistics;

		Menu = statisticsMainMenu;
	}

	/// <summary>
	/// Replaces the chart with a list that has one row per date, each formatted with ListAlarmDate
	/// and one itemHeight tall. Only a Back soft key is offered. The current date is pre-selected
	/// when there is one.
	/// </summary>
	private void ShowDateList()
	{
		Logger.LogWarning(StringTable.Get(746933549));

		pageState = 2;

		RefreshCurrentPage(false);

		SuspendLayout();

		SecondaryList.Visible = false;
		SecondaryList.Items.Clear();

		SecondaryList.HorizontalAlignment = StringAlignment.Center;
		SecondaryList.ShowSubText = true;
		SecondaryList.SpaceLeft = 0;
		SecondaryList.ItemHeight = itemHeight;

		for (int index = 0; index < alarmDates.Count; index++)
		{
			TouchListItem item = new TouchListItem();

			item.Text = string.Format(AppState.GetStrings().ListAlarmDate, alarmDates[index]);
			ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746931587), ref item);

			SecondaryList.Items.Add(item);
		}

		SecondaryList.UpdateList();

		IconButton.Visible = false;
		SecondaryList.Visible = true;

		SetSoftKeyLabels(true, 1, AppState.GetStrings().BtnBack, -1, string.Empty);

		backItem.Text = AppState.GetStrings().BtnBack;

		Menu = backMainMenu;

		Text = AppState.GetStrings().SelectView;

		// With no dates the index is -1, so the list's selection is left unchanged.
		if (currentDateIndex >= 0)
			SecondaryList.SelectedIndex = currentDateIndex;

		ResumeLayout(false);
	}

	/// <summary>
	/// Asks ShowPage for page 1.
	/// </summary>
	private void OnTestClicked(object sender, System.EventArgs e)
	{
		ShowPage(1);
	}
	#endregion
	#region Test view
	/// <summary>
	/// Opens the test page. Logger.ErrorCount is incremented here and decremented in
	/// ExitTestScreen, so the two calls must be paired. isRecording is cleared before the list is
	/// built.
	/// </summary>
	private void ShowTestScreen()
	{
		Logger.ErrorCount++;
		isRecording = false;
		CalculateVisibleItems();

		screenMode = 2;
		pageState = 1;

		SuspendLayout();

		BuildTestList();

		Logger.LogWarning(StringTable.Get(746933531));

		RefreshCurrentPage(false);

		Logger.LogWarning(StringTable.Get(746933517));

		homeItem.Text = AppState.GetStrings().BtnHome;
		testItem.Text = AppState.GetStrings().BtnTest;
		testMenu.Text = AppState.GetStrings().Menu;

		Text = AppState.GetStrings().Test;

		Menu = testMainMenu;

		RefreshMenuLabels(false);

		Logger.LogWarning(StringTable.Get(746933511));

		ResumeLayout(false);

		Logger.LogWarning(StringTable.Get(746933625));
	}

	/// <summary>
	/// Builds the one-item test page. Unlike the instructions page, the list is exactly
	/// visibleItems rows tall. The item is six rows tall but never shorter than the list. With 3
	/// visible rows, the list is 3 rows and the item 6. With 8 visible rows, the item is raised to
	/// 8.
	/// </summary>
	private void BuildTestList()
	{
		CalculateVisibleItems();

		RowFieldIds.Initialize();

		int listHeight;
		int rowIndex = 0;

		SuspendLayout();

		ContentPanel.Visible = false;
		PrimaryList.Visible = false;

		int visibleItems;

		visibleItems = MaxVisibleItems;

		if (visibleItems <= 3)
			visibleItems = 3;

		listHeight = visibleItems * itemHeight;

		ContentPanel.Size = new Size(ContentPanel.Size.Width, listHeight + ListPadding);

		Logger.LogWarning(StringTable.Get(746933619));

		SecondaryList.Height = listHeight;
		SecondaryList.Location = new Point(PrimaryList.Location.X, PrimaryList.Location.Y);
		SecondaryList.Size = new Size(PrimaryList.Size.Width, listHeight);
		SecondaryList.Visible = true;

		Logger.LogWarning(StringTable.Get(746933605));

		SecondaryList.Items.Clear();

		SecondaryList.HorizontalAlignment = StringAlignment.Center;
		SecondaryList.ShowSubText = true;
		SecondaryList.SpaceLeft = 0;

		Logger.LogWarning(StringTable.Get(746933599));

		SecondaryList.ItemHeight = 6 * itemHeight;

		if (SecondaryList.ItemHeight < SecondaryList.Height)
			SecondaryList.ItemHeight = SecondaryList.Height;

		Logger.LogWarning(StringTable.Get(746933585));

		RowFieldIds.Initialize();

		Logger.LogWarning(StringTable.Get(746933579));

		RowFieldIds[rowIndex++] = -1;

		TouchListItem item = new TouchListItem();

		item.Text = AppState.GetStrings().tTitle1;
		// The subtext inserts the placement text chosen by the PhonePlacementFaceDown setting.
		item.SubText = string.Format(AppState.GetStrings().tPage1, FileSizeFormatter.PlacementText(AppState.GetSettings().PhonePlacementFaceDown));

		ApplicationTheme.SetThemeTouchListItemIcon(StringTable.Get(746935159), ref item);

		SecondaryList.Items.Add(item);

		Logger.LogWarning(StringTable.Get(746933437));

		SecondaryList.UpdateList();

		Logger.LogWarning(StringTable.Get(746933431));

		ContentPanel.Visible = true;

		RefreshContentPanel();

		Logger.LogWarning(StringTable.Get(746933417));

		SecondaryList.Visible = true;

		Logger.LogWarning(StringTable.Get(746933411));

		ResumeLayout(false);

		Logger.LogWarning(StringTable.Get(746933397));
	}
	#endregion

	#region Helper
	/// <summary>
	/// Both buttons always share one text color; the three helpers switch it between the default,
	/// green and red.
	/// </summary>
	private void SetDefaultTextColor()
	{
		LeftButton.ForeColor = buttonTextColor;
		RightButton.ForeColor = buttonTextColor;
	}

	private void SetSelectedTextColor()
	{
		LeftButton.ForeColor = greenColor;
		RightButton.ForeColor = greenColor;
	}

	private void SetWarningTextColor()
	{
		LeftButton.ForeColor = redColor;
		RightButton.ForeColor = redColor;
	}
	#endregion

	private void ApplyDisplayMode(Acceleration acceleration)
	{
	}

	/// <summary>
	/// Undoes ShowTestScreen: decrements Logger.ErrorCount, restores the default button color and
	/// clears the content.
	/// </summary>
	private void ExitTestScreen()
	{
		Logger.ErrorCount--;

		Logger.LogWarning(StringTable.Get(746933390));

		SuspendLayout();

		SetDefaultTextColor();

		ClearContent();

		ResumeLayout(false);
	}
}
