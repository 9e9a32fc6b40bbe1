/*
 * Starts the program. Main logs the start with the joined arguments, shows the wait cursor and
 * resets the idle timer, then Run hooks an unhandled-exception logger and, only when this is the
 * first running instance, starts AppState, runs the AlarmSettingsForm message loop and shuts
 * AppState down afterwards.
 */
using System;
using System.Windows.Forms;

internal static class Program
{
	[MTAThreadAttribute]
	static void Main(string[] args)
	{
		string text = string.Empty;
		if (args != null && args.Length > 0)
		{
			text = string.Join(StringTable.Get(746935796), args);
		}
		// ErrorCount is raised before the start line is logged and lowered again before Run, so it
		// is back to its prior value.
		Logger.ErrorCount++;
		Logger.LogInfo(string.Format(StringTable.Get(746927978), text, DateTime.Now));
		Cursor.Current = Cursors.WaitCursor;
		AlarmSelector.ResetIdleTimer();
		Logger.ErrorCount--;
		Run(args);
	}

	static void Run(string[] args)
	{
		AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.OnUnhandledException);
		// The guard is held until the form closes; an instance that is not first returns without
		// showing a form.
		using (SingleInstanceGuard guard = new SingleInstanceGuard(AppState.ProgramId))
		{
			if (guard.IsFirstInstance())
			{
				Cursor.Current = Cursors.WaitCursor;
				// When Startup returns false, neither the form nor Shutdown runs.
				if (AppState.Startup())
				{
					Application.Run(new AlarmSettingsForm(args));
					AppState.Shutdown();
					Logger.LogInfoWithNewLine(StringTable.Get(746927951), false);
				}
			}
		}
	}

	static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		// An empty message falls back to the inner exception's message.
		string text = ((Exception)e.ExceptionObject).Message;
		if (text.Length == 0 && ((Exception)e.ExceptionObject).InnerException != null)
		{
			text = ((Exception)e.ExceptionObject).InnerException.Message;
		}
		// Messages containing this text get one log line and no stack trace.
		if (text.Contains(StringTable.Get(746927942)))
		{
			Logger.LogInfo(string.Format(StringTable.Get(746927786), text));
			return;
		}
		Logger.LogInfo(string.Format(StringTable.Get(746927762), text));
		Logger.LogInfo(string.Format(StringTable.Get(746927871), ((Exception)e.ExceptionObject).StackTrace));
		Logger.LogInfo(string.Format(StringTable.Get(746927845), ((Exception)e.ExceptionObject).GetBaseException()));
		if (((Exception)e.ExceptionObject).InnerException != null)
		{
			Logger.LogInfo(string.Format(StringTable.Get(746927817), ((Exception)e.ExceptionObject).InnerException.Message));
			Logger.LogInfo(string.Format(StringTable.Get(746927871), ((Exception)e.ExceptionObject).InnerException.StackTrace));
		}
	}
}
