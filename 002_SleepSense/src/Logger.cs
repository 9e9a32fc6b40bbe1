/*
 * Static application logger that appends entries to a file built from the app directory and
 * caption, and shows message boxes for errors. Every log method funnels into WriteLogEntry with a
 * level from 0 to 3. An entry is written when its level is at most FileLogLevel or at most
 * ErrorCount, so each reported fatal error widens what gets logged. The static lastMessage and
 * lastSecond drive repeat suppression, while ResetLogOnStart and LogSizeChecked are one-shot flags
 * consumed by the first write that reaches them. There is no locking around this shared state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

public sealed class Logger
{
	public static DateTime StartTime;

	public static string AppName;

	public static string AppDirectory;

	public static string Caption;

	private static int lastSecond;

	private static string lastMessage;

	public static int FileLogLevel;

	public static int ErrorCount;

	public static bool SuppressDuplicates;

	public static bool SuppressSameSecondRepeats;

	public static bool DetailedHeader;

	public static bool ResetLogOnStart;

	public static bool LogSizeChecked;

	public static bool CheckLogSize;

	static Logger()
	{
		Logger.FileLogLevel = 0;
		Logger.ErrorCount = 0;
		Logger.SuppressDuplicates = false;
		Logger.SuppressSameSecondRepeats = false;
		Logger.DetailedHeader = false;
		Logger.ResetLogOnStart = false;
		// Starts true with CheckLogSize false, so the size check only runs once a caller sets
		// LogSizeChecked to false and CheckLogSize to true.
		Logger.LogSizeChecked = true;
		Logger.CheckLogSize = false;
		Logger.StartTime = DateTime.Now;
		Logger.AppName = Assembly.GetExecutingAssembly().GetName().Name;
		Logger.AppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		Logger.Caption = Logger.AppName;
	}

	public static void LogExceptionWithContext(Exception exception, string context)
	{
		Logger.LogInfo(string.Format(StringTable.Get(746929925), context, exception.Message));
	}

	public static void LogExceptionDetails(Exception exception, string context)
	{
		Logger.LogInfo(string.Format(StringTable.Get(746930025), context));
		Logger.LogInfo(string.Format(StringTable.Get(746945701), exception.Message));
		Logger.LogInfo(string.Format(StringTable.Get(746927871), exception.StackTrace));
		Logger.LogInfo(string.Format(StringTable.Get(746927845), exception.GetBaseException()));
		// Only one level of inner exception is written; deeper inner exceptions appear only
		// through GetBaseException above.
		if (exception.InnerException != null)
		{
			Logger.LogInfo(string.Format(StringTable.Get(746927817), exception.InnerException.Message));
			Logger.LogInfo(string.Format(StringTable.Get(746930010), exception.InnerException.StackTrace));
		}
	}

	public static void LogInfo(string message)
	{
		Logger.WriteLogEntry(0, message, true);
	}

	public static void LogInfoWithNewLine(string message, bool newLine)
	{
		Logger.WriteLogEntry(0, message, newLine);
	}

	public static void LogWarning(string message)
	{
		Logger.WriteLogEntry(1, message, true);
	}

	public static void LogWarningWithNewLine(string message, bool newLine)
	{
		Logger.WriteLogEntry(1, message, newLine);
	}

	public static void LogDebug(string message)
	{
		Logger.WriteLogEntry(2, message, true);
	}

	public static void LogDebugWithNewLine(string message, bool newLine)
	{
		Logger.WriteLogEntry(2, message, newLine);
	}

	public static void LogTrace(string message)
	{
		Logger.WriteLogEntry(3, message, true);
	}

	public static void LogTraceWithNewLine(string message, bool newLine)
	{
		Logger.WriteLogEntry(3, message, newLine);
	}

	public static void ReportFormattedError(string message, string source, string detail)
	{
		Logger.ReportFatalError(string.Format(StringTable.Get(746929855), source, message, detail));
	}

	public static void ReportError(string source, string message)
	{
		Logger.ReportFatalError(string.Format(StringTable.Get(746929828), source, message));
	}

	/// <summary>
	/// Logs the full exception first, then counts the error as fatal, so it can throw like
	/// ReportFatalError.
	/// </summary>
	public static void ReportException(Exception exception, string message)
	{
		Logger.LogExceptionDetails(exception, message);
		Logger.ReportFatalError(message);
	}

	/// <summary>
	/// Errors one to four show a dialog only; on the fifth call ErrorCount goes from 4 to 5, the
	/// check fails, and the dialog is followed by a thrown Exception, as it is on every later call.
	/// </summary>
	public static void ReportFatalError(string message)
	{
		Logger.ErrorCount++;
		// Logged at level 0, so it passes the level filter whatever FileLogLevel is.
		Logger.WriteLogEntry(0, message, true);
		if (Logger.ErrorCount < 5)
		{
			MessageBox.Show(message, Logger.Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}
		else
		{
			MessageBox.Show(message, Logger.Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			throw new Exception(message);
		}
	}

	/// <summary>
	/// These show-only variants never touch ErrorCount and never throw, unlike the Report methods.
	/// </summary>
	public static void LogExceptionAndShowFormatted(Exception exception, string message, string source, string detail)
	{
		Logger.LogExceptionDetails(exception, detail);
		Logger.ShowErrorDialog(string.Format(StringTable.Get(746929855), source, message, detail));
	}

	public static void LogExceptionAndShow(Exception exception, string source, string message)
	{
		Logger.LogExceptionDetails(exception, message);
		Logger.ShowErrorDialog(string.Format(StringTable.Get(746929828), source, message));
	}

	public static void LogExceptionAndShowText(Exception exception, string message)
	{
		Logger.LogExceptionDetails(exception, message);
		Logger.ShowErrorDialog(message);
	}

	public static void ShowErrorDialog(string message)
	{
		Logger.WriteLogEntry(0, message, true);
		MessageBox.Show(message, Logger.Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
	}

	internal static string GetLogFilePath()
	{
		string text = string.Empty;
		if (Logger.DetailedHeader)
		{
			// With DetailedHeader the start time is one of the format arguments, so the path can
			// differ between runs.
			text = string.Format(StringTable.Get(746930306), new object[]
			{
				Logger.AppDirectory,
				Logger.StartTime,
				Logger.Caption
			});
		}
		else
		{
			text = string.Format(StringTable.Get(746930324), Logger.AppDirectory, Logger.Caption);
		}
		return text;
	}

	public static void WriteLogEntry(int level, string message, bool newLine)
	{
		// ErrorCount takes part in the filter: with FileLogLevel 0 and two fatal errors so far, a
		// level 2 debug entry is written, and after three errors trace entries are written too.
		if (Logger.FileLogLevel >= level || Logger.ErrorCount >= level)
		{
			// The second is taken before any file work and stored only after a successful write,
			// so a failed write never counts as the last entry.
			int second = DateTime.Now.Second;
			// An exact repeat of the last entry within the same clock second is dropped; a different
			// message in that second is still written.
			if (Logger.SuppressSameSecondRepeats && Logger.lastSecond == second && !string.IsNullOrEmpty(Logger.lastMessage) && !string.IsNullOrEmpty(message) && Logger.lastMessage.Equals(message))
			{
				return;
			}
			// Unlike the same-second check, this drops any repeat of the previous written message
			// no matter how much time has passed.
			if (Logger.SuppressDuplicates && Logger.lastMessage != null && Logger.lastMessage.Equals(message))
			{
				return;
			}
			string text = Logger.GetLogFilePath();
			StreamWriter streamWriter = null;
			try
			{
				try
				{
					if (Logger.ResetLogOnStart)
					{
						// The flag is cleared before deleting, so the log is reset at most once
						// per process even if the delete throws.
						Logger.ResetLogOnStart = false;
						if (File.Exists(text))
						{
							File.Delete(text);
						}
					}
					// Needs settings to be loaded; a limit of zero disables the check, and it runs
					// once because LogSizeChecked is set before comparing.
					if (Logger.CheckLogSize && !Logger.LogSizeChecked && File.Exists(text) && AppState.IsLoaded)
					{
						Logger.LogSizeChecked = true;
						if (AppState.GetSettings().LogFileSizeCheckInBytes != 0L)
						{
							// The length in bytes is compared with the limit, which is in bytes too.
							long sizeInBytes = new FileInfo(text).Length;
							if (sizeInBytes > AppState.GetSettings().LogFileSizeCheckInBytes)
							{
								DialogResult dialogResult = MessageBox.Show(string.Format(AppState.GetStrings().qLogFileisLarge, text, FileSizeFormatter.FileSizeText(text)), AppState.GetStrings().Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
								if (dialogResult == DialogResult.Yes)
								{
									File.Delete(text);
								}
							}
						}
					}
					FileInfo fileInfo = new FileInfo(text);
					// AppendText creates the file if it is missing, including right after either
					// delete above.
					streamWriter = fileInfo.AppendText();
					// With newLine the message is wrapped with the time, app name and managed
					// thread id and ends a line; without it the text is written with no line
					// break, so the next entry continues on the same line.
					if (newLine)
					{
						string format = StringTable.Get(746929809);
						object[] array = new object[]
						{
							DateTime.Now,
							Logger.AppName,
							Thread.CurrentThread.ManagedThreadId.ToString(),
							message.ToString()
						};
						string value = string.Format(format, array);
						streamWriter.WriteLine(value);
					}
					else
					{
						streamWriter.Write(string.Format(StringTable.Get(746934901), message.ToString()));
					}
					// Any exception in the write is swallowed by the empty catch, so logging
					// failures never reach callers and the last-message state is then left
					// unchanged.
					Logger.lastMessage = message.ToString();
					Logger.lastSecond = second;
					streamWriter.Close();
					DisposeExtensions.DisposeIfNeeded(streamWriter);
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
				DisposeExtensions.DisposeIfNeeded(streamWriter);
			}
			return;
		}
	}
}
