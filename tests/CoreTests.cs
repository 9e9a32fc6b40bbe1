using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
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
		List<string> notices = FormDriver.Answer(DialogResult.OK, () => started = AppState.ri());
		Assert.True(started);
		Assert.Equal(3, notices.Count);
		Assert.Single(AppState.GetSettings().Alarms);
		Assert.True(File.Exists(ApplicationSettings.ApplicationDataFile));
		Assert.True(File.Exists(ApplicationTexts.TextsFile));
		Assert.True(File.Exists(ApplicationTheme.ThemeFile));

		AppState.GetSettings().LowBatteryLevel = 17;
		AppState.qw();
		Assert.Empty(FormDriver.Answer(DialogResult.OK, () => AppState.ri()));
		Assert.Equal(17, AppState.GetSettings().LowBatteryLevel);
	}

	[Fact]
	public void TheDefaultThemeAppliesToTheFormWithoutAFatalError()
	{
		File.Delete(ApplicationTheme.ThemeFile);
		FormDriver.Answer(DialogResult.OK, () => AppState.ri());
		AlarmSettingsForm form = null;
		List<string> errors = FormDriver.Answer(DialogResult.OK, () => form = FormDriver.Create());
		Assert.Empty(errors);
		Assert.NotEqual(0, FormDriver.Get<int>(form, "itemHeight"));
		form.Dispose();
	}

	[Fact]
	public void ANightSavedAsXmlLoadsBackWithItsEntriesAndTotals()
	{
		FormDriver.Answer(DialogResult.OK, () => AppState.ri());
		DateTime alarm = new DateTime(2026, 3, 15, 7, 0, 0);
		SensorItems night = new SensorItems(alarm);
		night.StartTime = alarm.AddHours(-2);
		for (int minute = 0; minute < 120; minute++)
		{
			SensorItems.SensorItem entry = new SensorItems.SensorItem();
			entry.Period = night.StartTime.AddMinutes(minute);
			entry.Phase = minute * 10;
			entry.Event = minute == 0 ? AppState.SleepEvent.Start.ToString() : null;
			night.Entries.Add(entry);
		}
		night.SaveAsXML(false, alarm);

		SensorItems loaded = new SensorItems(alarm).LoadXML(false);
		Assert.Equal(120, loaded.Entries.Count);
		Assert.Equal(night.Entries[119].Period, loaded.Entries[119].Period);
		Assert.Equal(1190, loaded.Entries[119].Phase);
		Assert.Equal("Start", loaded.Entries[0].Event);
		Assert.Equal(night.TotalTime, loaded.TotalTime);
		Assert.StartsWith("260315", Path.GetFileName(loaded.FileNameXML));
	}
}
