using System;
using System.Windows.Forms;
using EvreRex.TransparentControls;
using SleepSense;

public sealed partial class AlarmSettingsForm : TForm
{
	#region Night monitor and alarm
	// Recording job: the clock, status icons and sleep-timer countdown; resumes after a pause.
	private void OnUpdateTimerTick(object sender, EventArgs e)
	{
		if (this.isSuspended && this.isForeground)
		{
			this.PauseSensors(false);
		}
	}

	// Recording job.
	private void HandleFacingDown()
	{
	}

	// Recording job.
	private void HandlePickedUp()
	{
	}

	// Recording job.
	private bool ProcessAlarmTime()
	{
		return false;
	}

	// Recording job.
	private void TriggerWakeUp()
	{
	}

	// Recording job: the night's monitor screen.
	private void ShowAlarmScreen()
	{
	}

	// Recording job.
	private void StopAlarm()
	{
	}

	// Recording job.
	private void ApplyChoice()
	{
	}

	// Recording job.
	private void OnDismissClicked(object sender, EventArgs e)
	{
	}

	// Recording job.
	private void OnAlarmCloseClicked(object sender, EventArgs e)
	{
	}

	// Recording job.
	private void RefreshMenu()
	{
	}

	// Recording job.
	private void RefreshAlarmDisplay(bool force)
	{
	}

	// Recording job.
	private void UpdateStatusIcons(bool force)
	{
	}

	// Recording job: the test screen's menu.
	private void ApplyTestMenu()
	{
	}
	#endregion
}
