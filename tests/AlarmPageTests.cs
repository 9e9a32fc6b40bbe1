// The alarm page: an option chosen through the list, date and time through the wheels, adding and
// removing an alarm, and the file names of an alarm's pictures and sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EvreRex;
using mirabyte.Mobile.TouchControls;
using SleepSense;
using Xunit;

/// <summary>
/// Starts the form on fresh settings, opens its pages and closes it.
/// </summary>
internal static class PageDriver
{
	public static AlarmSettingsForm StartFresh()
	{
		// The settings file is removed before the form starts, so the start cannot pick up
		// settings that an earlier test left behind.
		File.Delete(ApplicationSettings.ApplicationDataFile);
		return FormDriver.Start();
	}

	/// <summary>
	/// Chooses the home list's row of the page with this id.
	/// </summary>
	public static void Open(AlarmSettingsForm form, int pageId)
	{
		// A page's row in the home list is the index of its id in the form's private pageIds
		// array; an id not in the array gives -1, which is passed on as the row.
		FormDriver.Choose(form, "PrimaryList", Array.IndexOf(FormDriver.Get<int[]>(form, "pageIds"), pageId));
	}

	/// <summary>
	/// Closes the form on any page and removes the settings file, so the next start has the
	/// defaults.
	/// </summary>
	public static void Close(AlarmSettingsForm form)
	{
		FormDriver.Set(form, "isClosing", true);
		form.Close();
		// DoEvents runs the window messages that Close queued before the settings file is deleted.
		Application.DoEvents();
		File.Delete(ApplicationSettings.ApplicationDataFile);
	}
}

/// <summary>
/// Each test starts the form through PageDriver or FormDriver and ends with PageDriver.Close, so
/// the settings file a test writes is removed before the next test starts.
/// </summary>
public class AlarmPageTests
{
	/// <summary>
	/// The alarm page in the advanced interface, which lists all 16 options of the alarm.
	/// </summary>
	private static AlarmSettingsForm StartOnAlarmPage()
	{
		AlarmSettingsForm form = PageDriver.StartFresh();
		// Interface is changed on the live settings before page 2 opens, and the count of 16 rows
		// then shows the advanced list was built.
		AppState.GetSettings().Interface = 1;
		PageDriver.Open(form, 2);
		Assert.Equal(16, FormDriver.Get<TouchListBox>(form, "PrimaryList").Items.Count);
		return form;
	}

	[Fact]
	public void AStatusChosenInTheListIsStoredShownAndScheduled()
	{
		AlarmSettingsForm form = StartOnAlarmPage();
		TouchListBox list = FormDriver.Get<TouchListBox>(form, "PrimaryList");
		string offIcon = list.Items[0].CategoryIcon;
		// Row 0 is the status option; choosing it replaces the 16 rows with its 3 choices.
		FormDriver.Choose(form, "PrimaryList", 0);
		Assert.Equal(3, list.Items.Count);
		// Choosing only marks the row: Status stays 0 until RightButton confirms it.
		FormDriver.Choose(form, "PrimaryList", 2);
		Assert.Equal(0, AppState.GetSettings().Alarms[0].Status);
		FormDriver.Press(form, "RightButton");

		// Row 2 of the choices is stored as Status 1, and confirming rebuilds the 16-row list with
		// a new icon on row 0.
		Assert.Equal(1, AppState.GetSettings().Alarms[0].Status);
		Assert.Equal(16, list.Items.Count);
		Assert.NotEqual(offIcon, list.Items[0].CategoryIcon);
		// Once the alarm is on, the ring time AppState keeps equals the alarm's time.
		Assert.Equal(AppState.GetSettings().Alarms[0].AlarmTime, AppState.RingTime);
		PageDriver.Close(form);
	}

	[Fact]
	public void TheWheelsSetTheTimeThenTheDateEachKeepingTheOtherAndAFarAlarmIsWarnedAbout()
	{
		AlarmSettingsForm form = StartOnAlarmPage();
		AppState.GetSettings().Alarms[0].Status = 1;
		FormDriver.Choose(form, "PrimaryList", 3);
		iWheel time = FormDriver.Get<iWheel>(form, "RightWheel");
		time.Cylinders[0].ScrollTo(6);
		// The minute cylinder moves in steps of MinutesInWheel, so its row is 45 divided by that
		// step; with a step of 15 that is row 3.
		time.Cylinders[1].ScrollTo(45 / AppState.GetSettings().MinutesInWheel);
		// Any message box raised on confirming is answered OK.
		FormDriver.Answer(DialogResult.OK, () => FormDriver.Press(form, "RightButton"));
		DateTime alarm = AppState.GetSettings().Alarms[0].AlarmTime;
		Assert.Equal(new TimeSpan(6, 45, 0), alarm.TimeOfDay);
		// Setting only the time places the alarm at its next 06:45 within a day from now.
		Assert.True(alarm > DateTime.Now && alarm < DateTime.Now.AddDays(1));

		FormDriver.Choose(form, "PrimaryList", 2);
		iWheel date = FormDriver.Get<iWheel>(form, "DateWheel");
		DateTime day = DateTime.Today.AddDays(3);
		// Day and month rows count from 0, and the year row is the offset from this year; a day
		// three days from the 5th is day row 7.
		date.Cylinders[0].ScrollTo(day.Day - 1);
		date.Cylinders[1].ScrollTo(day.Month - 1);
		date.Cylinders[2].ScrollTo(day.Year - DateTime.Now.Year);
		List<string> shown = FormDriver.Answer(DialogResult.OK, () => FormDriver.Press(form, "RightButton"));
		// The new date keeps the 06:45 set earlier.
		Assert.Equal(day.Add(new TimeSpan(6, 45, 0)), AppState.GetSettings().Alarms[0].AlarmTime);
		// An alarm three days away gives exactly one box, the far-away warning.
		Assert.Equal(new List<string> { AppState.GetStrings().xAlarmToFarWayAndSensor }, shown);
		PageDriver.Close(form);
	}

	[Fact]
	public void AnAlarmAddedFromTheMenuIsWrittenAndRemovedAfterTheQuestion()
	{
		AlarmSettingsForm form = StartOnAlarmPage();
		FormDriver.Get<MenuItem>(form, "viewSecondItem").PerformClick();
		Application.DoEvents();
		Assert.Equal(2, AppState.GetSettings().Alarms.Count);
		// The added alarm becomes the current one, at index 1.
		Assert.Equal(1, FormDriver.Get<int>(form, "alarmIndex"));
		// Splitting the file on "<Alarm " gives one more piece than there are alarms, so 3 pieces
		// mean 2 stored alarms.
		Assert.Equal(2, File.ReadAllText(ApplicationSettings.ApplicationDataFile).Split(new[] { "<Alarm " }, StringSplitOptions.None).Length - 1);

		// Removing asks first; answering Yes deletes the alarm and returns the form to screen mode
		// 1.
		List<string> asked = FormDriver.Answer(DialogResult.Yes, () => { FormDriver.Get<MenuItem>(form, "viewFirstItem").PerformClick(); Application.DoEvents(); });
		Assert.Equal(new List<string> { AppState.GetStrings().qRemoveAlarm }, asked);
		Assert.Single(AppState.GetSettings().Alarms);
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		PageDriver.Close(form);
	}

	[Fact]
	public void AnAlarmsSoundIsANameInItsFolderABracketedNameInTheSecondFolderOrARandomFile()
	{
		// FormDriver.Start keeps the existing settings, and PageDriver.Close in the finally block
		// still removes them.
		AlarmSettingsForm form = FormDriver.Start();
		string folder = AppState.AlarmSoundPath();
		File.WriteAllText(folder + "bell.wav", string.Empty);
		string bracket = AppState.GetStrings().wSBracket;
		try
		{
			// An empty name picks a file from the folder; with bell.wav the only file written
			// there, the pick can only be bell.wav.
			Assert.Equal(folder + "bell.wav", FormDriver.Call(form, "ResolveMediaFile", folder, string.Empty));
			// A plain name is joined to the folder even when no such file exists.
			Assert.Equal(folder + "gong.mp3", FormDriver.Call(form, "ResolveMediaFile", folder, "gong.mp3"));
			AppState.GetStrings().wSBracket = "[{0}]";
			// With the bracket format set to "[{0}]", a name in brackets is taken from SoundsPath
			// instead of the alarm's folder.
			Assert.Equal(AppState.SoundsPath() + "gong.mp3", FormDriver.Call(form, "ResolveMediaFile", folder, "[gong.mp3]"));
		}
		finally
		{
			// The finally block restores the bracket text and deletes the written file, so later
			// tests see neither change.
			AppState.GetStrings().wSBracket = bracket;
			File.Delete(folder + "bell.wav");
			PageDriver.Close(form);
		}
	}
}
