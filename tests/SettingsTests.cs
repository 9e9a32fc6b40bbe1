// The settings page and the advanced settings (page 102): choices kept across a restart, an entry
// of the settings file edited and saved, the reset to the defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls;
using SleepSense;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void ChoicesMadeOnTheSettingsPageAreStillThereAndInEffectAfterARestart()
	{
		AlarmSettingsForm form = PageDriver.StartFresh();
		PageDriver.Open(form, 4);
		TouchListBox list = FormDriver.Get<TouchListBox>(form, "PrimaryList");
		Assert.Equal(2, list.Items.Count);
		FormDriver.Choose(form, "PrimaryList", 0);
		FormDriver.Choose(form, "PrimaryList", 2);
		FormDriver.Press(form, "RightButton");
		Assert.Equal(14, list.Items.Count);
		FormDriver.Choose(form, "PrimaryList", 1);
		FormDriver.Choose(form, "PrimaryList", 2);
		FormDriver.Press(form, "LeftButton");
		Assert.Equal(30, AppState.GetSettings().LowBatteryLevel);
		FormDriver.Choose(form, "PrimaryList", 1);
		FormDriver.Choose(form, "PrimaryList", 2);
		FormDriver.Press(form, "RightButton");
		FormDriver.Press(form, "LeftButton");
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		PageDriver.Close(form);
		// Shutdown stores the settings to the file, and the next Start runs Restart, which resets
		// every AppState field, so the values checked below can only come from that file.
		AppState.Shutdown();

		form = FormDriver.Start();
		Assert.Equal(1, AppState.GetSettings().Interface);
		Assert.Equal(50, AppState.GetSettings().LowBatteryLevel);
		PageDriver.Open(form, 2);
		// Page 2's row count is checked as the effect of the interface choice saved before the
		// restart.
		Assert.Equal(16, FormDriver.Get<TouchListBox>(form, "PrimaryList").Items.Count);
		PageDriver.Close(form);
	}

	[Fact]
	public void TheLowBatteryListMarksAndStoresTheAlwaysOnRowAsLevelZero()
	{
		AlarmSettingsForm form = PageDriver.StartFresh();
		AppState.GetSettings().Interface = 1;
		AppState.GetSettings().LowBatteryLevel = 0;
		// The first choice is a text from the string table, not a number; the test expects its row
		// to stand for level 0.
		AppState.GetSettings().LowBatteryArray = StringTable.Get(746931048) + ", 5, 10";
		PageDriver.Open(form, 4);
		// RowFieldIds maps list rows to field ids; the row whose id is 1 opens the low-battery
		// choices, so its index is looked up instead of fixed.
		FormDriver.Choose(form, "PrimaryList", Array.IndexOf(FormDriver.Get<int[]>(form, "RowFieldIds"), 1));
		// Back to front: the heading, 10, 5, then always on, which level 0 marks.
		TouchListBox list = FormDriver.Get<TouchListBox>(form, "PrimaryList");
		Assert.Equal(4, list.Items.Count);
		Assert.Equal(3, FormDriver.Get<int>(form, "DetailSelectedIndex"));
		Assert.True(list.Items[3].ShowCategoryIcon);
		FormDriver.Choose(form, "PrimaryList", 2);
		Assert.Equal(5, AppState.GetSettings().LowBatteryLevel);
		FormDriver.Choose(form, "PrimaryList", 3);
		Assert.Equal(0, AppState.GetSettings().LowBatteryLevel);
		PageDriver.Close(form);
	}

	[Fact]
	public void TheStartPageSettingOpensTheWheelsOfTheAlarmsTimeFirst()
	{
		// A first start and close lets the settings exist; the values set next are written by
		// Shutdown and read by the Start that follows.
		PageDriver.Close(PageDriver.StartFresh());
		AppState.GetSettings().StartPage = 1;
		AppState.GetSettings().Interface = 1;
		AppState.Shutdown();
		AlarmSettingsForm form = FormDriver.Start();
		// pageIds maps the current page slot to a page id; page 100 in screenMode 3 is expected to
		// show the wheels, the right one with two drums.
		Assert.Equal(100, FormDriver.Get<int[]>(form, "pageIds")[FormDriver.Get<int>(form, "currentPage")]);
		Assert.Equal(3, FormDriver.Get<int>(form, "screenMode"));
		Assert.Equal(2, FormDriver.Get<EvreRex.iWheel>(form, "RightWheel").Cylinders.Count);
		PageDriver.Close(form);
	}

	[Fact]
	public void AnAdvancedEntryIsSavedIntoTheFileAndTakesEffectAndTheResetRestoresTheDefaults()
	{
		AlarmSettingsForm form = PageDriver.StartFresh();
		AppState.GetSettings().Interface = 1;
		AppState.GetSettings().LowBatteryLevel = 45;
		PageDriver.Open(form, 4);
		// The row whose field id is 20 opens the advanced settings; selecting it asks two
		// questions, both answered Yes.
		int advanced = Array.IndexOf(FormDriver.Get<int[]>(form, "RowFieldIds"), 20);
		List<string> asked = FormDriver.Answer(DialogResult.Yes, () => FormDriver.Call(form, "OnMainListItemSelected", form, advanced));
		Assert.Equal(new List<string> { AppState.GetStrings().qAdvancedSettings, AppState.GetStrings().qResetToDefaultSettings }, asked);
		// The Yes to the reset question puts back the defaults: LowBatteryLevel goes from 45 to 30
		// and Interface from 1 to 0.
		Assert.Equal(30, AppState.GetSettings().LowBatteryLevel);
		Assert.Equal(0, AppState.GetSettings().Interface);
		Assert.Equal(2, FormDriver.Get<int>(form, "screenMode"));

		TouchListBox list = FormDriver.Get<TouchListBox>(form, "PrimaryList");
		Assert.Equal(AppState.AdvancedSettings.Count, list.Items.Count);
		// AdvancedSettings holds key=value lines, so the LowBatteryLevel entry is found by its
		// text, which reads 30 after the reset.
		int entry = AppState.AdvancedSettings.IndexOf("LowBatteryLevel=30");
		FormDriver.Choose(form, "PrimaryList", entry);
		FormDriver.Get<TouchTextBox>(form, "descriptionBox").TextBoxText = "15";
		// The first RightButton only changes the row's shown value to 15; the setting stays 30
		// until the second press writes the file and the new level takes effect.
		FormDriver.Press(form, "RightButton");
		Assert.Equal("15", list.Items[entry].SubText);
		Assert.Equal(30, AppState.GetSettings().LowBatteryLevel);
		FormDriver.Press(form, "RightButton");

		Assert.Contains("<LowBatteryLevel>15</LowBatteryLevel>", File.ReadAllText(ApplicationSettings.ApplicationDataFile));
		Assert.Equal(15, AppState.GetSettings().LowBatteryLevel);
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		PageDriver.Close(form);
	}
}
