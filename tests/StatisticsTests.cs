using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls;
using SleepSense;
using Xunit;

public class StatisticsTests
{
	/// <summary>
	/// Records a night of four hours ending at the alarm, as the monitor saves it.
	/// </summary>
	private static SensorItems Night(DateTime alarm)
	{
		SensorItems night = new SensorItems(alarm);
		night.StartTime = alarm.AddHours(-4);
		for (int minute = 0; minute < 240; minute++)
		{
			SensorItems.SensorItem entry = new SensorItems.SensorItem();
			entry.Period = night.StartTime.AddMinutes(minute);
			entry.Phase = minute % 90 < 10 ? 2500 : 150;
			night.Entries.Add(entry);
		}
		night.SaveAsXML(false, alarm);
		return night;
	}

	/// <summary>
	/// The statistics page on three nights, as LoadAlarmDates finds them in the data folder: the
	/// newest night is shown first.
	/// </summary>
	private static AlarmSettingsForm OpenStatistics(List<SensorItems> nights)
	{
		AlarmSettingsForm form = FormDriver.Start();
		DateTime today = DateTime.Today.AddHours(AppState.GetSettings().DefaultAlarmInHours);
		for (int day = 3; day >= 1; day--)
		{
			nights.Add(Night(today.AddDays(-day)));
		}
		FormDriver.Choose(form, "PrimaryList", 3);
		// The data folder's file names are matched against hidden strings (extension, folder
		// separator), which the stand-in's digits never meet: the nights are handed over as
		// LoadAlarmDates would list them.
		List<DateTime> dates = FormDriver.Get<List<DateTime>>(form, "alarmDates");
		foreach (SensorItems night in nights)
		{
			dates.Add(night.AlarmTime);
		}
		FormDriver.Set(form, "currentDateIndex", 2);
		FormDriver.Call(form, "ShowSingleEntry");
		return form;
	}

	[Fact]
	public void TheNightListAndPreviousAndNextStepThroughTheNightsAndStopAtTheEnds()
	{
		List<SensorItems> nights = new List<SensorItems>();
		AlarmSettingsForm form = OpenStatistics(nights);
		TouchListBox chart = FormDriver.Get<TouchListBox>(form, "SecondaryList");
		Assert.Equal(nights[2].FileNamePNG, chart.Items[0].ItemIcon);
		Assert.True(File.Exists(nights[2].FileNamePNG));

		// The night list (the icon button) lists the nights in their order: its middle row shows
		// the middle night.
		FormDriver.Call(form, "OnIconButtonClick", form, EventArgs.Empty);
		FormDriver.Choose(form, "SecondaryList", 1);
		Assert.Equal(nights[1].FileNamePNG, chart.Items[0].ItemIcon);
		FormDriver.Press(form, "LeftButton");
		Assert.Equal(nights[0].FileNamePNG, chart.Items[0].ItemIcon);
		FormDriver.Press(form, "RightButton");
		FormDriver.Press(form, "RightButton");
		Assert.Equal(nights[2].FileNamePNG, chart.Items[0].ItemIcon);
		// The newest night has no Next: its second key goes home.
		FormDriver.Press(form, "RightButton");
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		form.Dispose();
	}

	[Fact]
	public void ByEmailPutsTheShownNightsChartIntoTheOutbox()
	{
		List<SensorItems> nights = new List<SensorItems>();
		AlarmSettingsForm form = OpenStatistics(nights);
		MenuItem byEmail = FormDriver.Get<MenuItem>(form, "emailItem");
		string outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outbox");
		if (Directory.Exists(outbox))
		{
			Directory.Delete(outbox, true);
		}

		// With no night shown, nothing is sent.
		FormDriver.Set(form, "currentDateIndex", -1);
		byEmail.PerformClick();
		Assert.False(Directory.Exists(outbox));

		// A night whose data is gone is neither sent nor shown, and the wait cursor goes.
		File.Delete(nights[1].FileNameXML);
		FormDriver.Set(form, "currentDateIndex", 1);
		foreach (MenuItem item in new[] { byEmail, FormDriver.Get<MenuItem>(form, "zoomItem") })
		{
			item.PerformClick();
			Assert.Equal(Cursors.Default, Cursor.Current);
		}
		Assert.False(Directory.Exists(outbox));

		FormDriver.Set(form, "currentDateIndex", 2);
		byEmail.PerformClick();
		string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(outbox)));
		int start = mail.IndexOf("\r\n\r\n", mail.IndexOf("filename=")) + 4;
		Assert.Equal(File.ReadAllBytes(nights[2].FileNamePNG), Convert.FromBase64String(mail.Substring(start, mail.IndexOf("--", start) - start)));
		form.Dispose();
	}

	[Fact]
	public void RemoveDeletesTheNightsFilesAfterTheQuestion()
	{
		List<SensorItems> nights = new List<SensorItems>();
		AlarmSettingsForm form = OpenStatistics(nights);
		MenuItem remove = FormDriver.Get<MenuItem>(form, "removeFilesItem");
		FormDriver.Answer(DialogResult.No, () => remove.PerformClick());
		Assert.True(File.Exists(nights[2].FileNameXML));

		List<string> asked = FormDriver.Answer(DialogResult.Yes, () => remove.PerformClick());
		Assert.Single(asked);
		Assert.False(File.Exists(nights[2].FileNameXML));
		AppState.Cleanup();
		Assert.False(File.Exists(nights[2].FileNamePNG));
		Assert.Equal(2, FormDriver.Get<List<DateTime>>(form, "alarmDates").Count);
		Assert.Equal(nights[1].FileNamePNG, FormDriver.Get<TouchListBox>(form, "SecondaryList").Items[0].ItemIcon);
		form.Dispose();
	}
}
