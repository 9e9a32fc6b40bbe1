using System;
using System.Windows.Forms;
using EvreRex.TransparentControls;
using SleepSense;

public sealed partial class AlarmSettingsForm : TForm
{
	#region Alarm and settings pages
	// Alarms job: the alarm page's options, the wheels, pictures and sounds, the alarms list.
	private void OpenSettingsPage()
	{
	}

	// Alarms job: a row's editor.
	private void OpenSelectedItem()
	{
	}

	// Alarms job: leaves a page's editor or the page.
	private void OnCancelClicked(object sender, EventArgs e)
	{
	}

	// Alarms job: the alarm page after a layout change.
	private void ShowAlarmPage(bool firstLoad)
	{
	}

	// Alarms job: the editor after a layout change.
	private void ShowEditPage(bool firstLoad)
	{
	}

	// Alarms job.
	private void ConfirmAlarm()
	{
	}

	// Alarms job: the date wheel's popup place.
	private void Ja()
	{
	}

	// Alarms job: the time wheel's popup place.
	private void c(int width)
	{
	}

	// Alarms job: fills the date wheel.
	private void Ka()
	{
	}

	// Alarms job: fills the time wheel.
	private void La()
	{
	}

	// Alarms job.
	private void formSaveResponse()
	{
	}

	// Alarms job.
	private void formTimeSaveResponse()
	{
	}

	// Alarms job.
	private void formDateSaveResponse()
	{
	}

	// Alarms job.
	private bool nextAlarmByMinute(int index, bool warn)
	{
		return true;
	}

	// Alarms job.
	private string ResolveMediaFile(string folder, string file)
	{
		return string.Empty;
	}

	// Alarms job.
	private string formWorkoutImage(string folder, string file)
	{
		return string.Empty;
	}

	// Alarms job.
	private string AddAlarmFullFileName(string folder, string file)
	{
		return string.Empty;
	}

	// Alarms job.
	private void SaveAlarmChanges()
	{
	}

	// Alarms job.
	private void StoreEditedAlarm()
	{
	}

	// Alarms job.
	private void OpenAlarmEditor(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnAlarmsMenuPopup(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnAlarmItemClick(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnSnoozeOptionOneClick(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnSnoozeOptionTwoClick(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnRepeatOptionOneClick(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnRepeatOptionTwoClick(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnTimeOptionOneClick(object sender, EventArgs e)
	{
	}

	// Alarms job.
	private void OnTimeOptionTwoClick(object sender, EventArgs e)
	{
	}

	// Settings job.
	private void SaveSettings()
	{
	}

	// Settings job.
	private void SaveAndClose()
	{
	}

	// Settings job.
	private void ResetAdvancedSettings()
	{
	}

	// Settings job.
	private void ChangeCurrentSettingsPanel()
	{
	}

	// Settings job.
	private void ShowAlarmLogItems()
	{
	}
	#endregion
}
