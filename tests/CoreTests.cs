/*
 * Exercises the core of the program through AppState and the form. The tests check that a start
 * without settings, texts or theme files recreates all three, and that a setting changed before
 * Shutdown is read back by the next Startup. They also check that the default theme builds the
 * form without error boxes, that a night saved as XML reloads with its entries, totals and
 * date-based file name, and that a theme naming a missing list picture still leaves the list
 * drawable. FormDriver.Answer runs each step, answers its message boxes and returns their texts
 * for the asserts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls;
using SleepSense;
using Xunit;

public class CoreTests
{
	[Fact]
	public void FirstStartWritesDefaultsAndAChangedSettingSurvivesARestart()
	{
		File.Delete(ApplicationSettings.ApplicationDataFile);
		File.Delete(ApplicationTexts.TextsFile);
		File.Delete(ApplicationTheme.ThemeFile);
		bool started = false;
		// Startup's message boxes are answered OK; with all three files missing there are exactly
		// three of them.
		List<string> notices = FormDriver.Answer(DialogResult.OK, () => started = AppState.Startup());
		Assert.True(started);
		Assert.Equal(3, notices.Count);
		Assert.Single(AppState.GetSettings().Alarms);
		Assert.True(File.Exists(ApplicationSettings.ApplicationDataFile));
		Assert.True(File.Exists(ApplicationTexts.TextsFile));
		Assert.True(File.Exists(ApplicationTheme.ThemeFile));

		AppState.GetSettings().LowBatteryLevel = 17;
		// Shutdown writes the changed value, and the next Startup, which finds every file present,
		// raises no boxes and reads back 17.
		AppState.Shutdown();
		Assert.Empty(FormDriver.Answer(DialogResult.OK, () => AppState.Startup()));
		Assert.Equal(17, AppState.GetSettings().LowBatteryLevel);
	}

	[Fact]
	public void TheDefaultThemeAppliesToTheFormWithoutAFatalError()
	{
		File.Delete(ApplicationTheme.ThemeFile);
		FormDriver.Answer(DialogResult.OK, () => AppState.Startup());
		AlarmSettingsForm form = null;
		List<string> errors = FormDriver.Answer(DialogResult.OK, () => form = FormDriver.Create());
		Assert.Empty(errors);
		// A nonzero itemHeight shows that the theme's sizes reached the form.
		Assert.NotEqual(0, FormDriver.Get<int>(form, "itemHeight"));
		form.Dispose();
	}

	[Fact]
	public void ANightSavedAsXmlLoadsBackWithItsEntriesAndTotals()
	{
		FormDriver.Answer(DialogResult.OK, () => AppState.Startup());
		DateTime alarm = new DateTime(2026, 3, 15, 7, 0, 0);
		SensorItems night = new SensorItems(alarm);
		night.StartTime = alarm.AddHours(-2);
		for (int minute = 0; minute < 120; minute++)
		{
			SensorItems.SensorItem entry = new SensorItems.SensorItem();
			entry.Period = night.StartTime.AddMinutes(minute);
			// Phase is ten times the minute, so entry 119 must reload as 1190.
			entry.Phase = minute * 10;
			entry.Event = minute == 0 ? AppState.SleepEvent.Start.ToString() : null;
			night.Entries.Add(entry);
		}
		// A minute with two events, as the night's monitor appends them.
		night.Entries[60].Event = AppState.SleepEvent.Alarm.ToString().AppendListItem(AppState.SleepEvent.WakeUp.ToString());
		night.SaveAsXML(false, alarm);

		SensorItems loaded = new SensorItems(alarm).LoadXML(false);
		Assert.Equal(120, loaded.Entries.Count);
		Assert.Equal(night.Entries[119].Period, loaded.Entries[119].Period);
		Assert.Equal(1190, loaded.Entries[119].Phase);
		Assert.Equal("Start", loaded.Entries[0].Event);
		Assert.Equal(night.TotalTime, loaded.TotalTime);
		// The file name begins with the alarm's date as year, month and day in two digits each: 15
		// March 2026 gives 260315.
		Assert.StartsWith("260315", Path.GetFileName(loaded.FileNameXML));

		// Its chart drawn with the markers: the wake-up is taken off that minute and the alarm
		// stays, as the only event.
		SleepChartPainter.SaveSleepChart(loaded, (int)AppState.ChartKind.Sleep, (int)AppState.ChartDetail.Normal, true);
		Assert.Equal(AppState.SleepEvent.Alarm.ToString(), loaded.Entries[60].Event);
	}

	[Fact]
	public void AListBackgroundTheThemeNoLongerFindsLeavesTheListPaintable()
	{
		AlarmSettingsForm form = FormDriver.Start();
		TouchListBox list = FormDriver.Get<TouchListBox>(form, "PrimaryList");
		Assert.NotNull(list.ItemBackgroundImage);

		// The alarm's theme changes and names a missing picture for the list: it is applied on
		// the way home.
		int errors = Logger.ErrorCount;
		// The theme entry is found by a key built from two StringTable texts, and its first
		// picture is pointed at a file that does not exist.
		AppState.GetTheme().Controls[ApplicationTheme.SearchForObject(StringTable.Get(746931560) + StringTable.Get(746934490))].ImageFile1 = "Missing.png";
		// Changing the alarm's ThemeFolder makes its theme differ from the one shown, so
		// RefreshActiveAlarm and LoadMainScreen apply it again.
		AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].ThemeFolder += "2";
		FormDriver.Call(form, "RefreshActiveAlarm");
		// Only one box is raised, the error about the missing picture.
		Assert.Single(FormDriver.Answer(DialogResult.OK, () => FormDriver.Call(form, "LoadMainScreen", false)));
		// Its error box counts among the process's errors: the next test starts without it.
		Logger.ErrorCount = errors;
		Assert.NotEmpty(list.Items);
		using (Bitmap shown = new Bitmap(list.Width, list.Height))
		{
			// Drawing the list to a bitmap passes only if painting succeeds without the picture.
			list.DrawToBitmap(shown, new Rectangle(Point.Empty, list.Size));
		}
		form.Dispose();
	}
}
