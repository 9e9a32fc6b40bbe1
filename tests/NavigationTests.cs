/*
 * Drives the main form into the instructions page and back out: Start gives a fresh form, Choose
 * and Press raise its list and soft-key handlers, and Get reads its private fields, so each check
 * sees the state those handlers left.
 */
using System.IO;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls;
using Xunit;

public class NavigationTests
{
	[Fact]
	public void HomeInstructionsBackAndExit()
	{
		AlarmSettingsForm form = FormDriver.Start();
		TouchListBox home = FormDriver.Get<TouchListBox>(form, "PrimaryList");
		Assert.Equal(5, home.Items.Count);
		Assert.True(home.Visible);

		FormDriver.Choose(form, "PrimaryList", 0);
		TouchListBox pages = FormDriver.Get<TouchListBox>(form, "SecondaryList");
		Assert.Equal(6, pages.Items.Count);
		Assert.Equal(AppState.GetStrings().iTitle1, pages.Items[0].Text);
		Assert.Equal(AppState.GetStrings().Instructions, form.Text);

		FormDriver.Press(form, "LeftButton");
		Assert.Equal(1, FormDriver.Get<int>(form, "screenMode"));
		Assert.True(home.Visible);
		Assert.Equal(AppState.GetStrings().Title, form.Text);

		// Deleting the file first means only AppState.Shutdown can have written it back.
		File.Delete(SleepSense.ApplicationSettings.ApplicationDataFile);
		FormDriver.Get<MenuItem>(form, "exitMenuItem").PerformClick();
		Application.DoEvents();
		Assert.True(form.IsDisposed);
		AppState.Shutdown();
		Assert.True(File.Exists(SleepSense.ApplicationSettings.ApplicationDataFile));
	}
}
