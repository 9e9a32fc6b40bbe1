/*
 * Schedules timed launches through Windows CE user notifications, finds and clears them again, and
 * manages a shortcut file for the application. ScheduleLaunch goes through RegisterScheduledLaunch
 * to ScheduleNotificationEntry, which may queue a helper launch 20 seconds early, moves a start
 * that is too soon to 20 seconds from now, and calls SetNotification to register a time trigger
 * with no dialog. FindNotification reads every registered notification back from the system and
 * matches it against an application path; ClearNotifications removes matches one at a time.
 * ScheduledConnectionInfo lays out a connection-manager record as raw bytes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

public static partial class ScheduledNotifier
{
	[DllImport("coredll")]
	static extern bool SHCreateShortcut(string shortcutPath, string target);
	/// <summary>
	/// Sent to ConnMgrRegisterScheduledConnection as the byte array from ToBytes, not marshalled as
	/// a struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct ScheduledConnectionInfo
	{
		public Guid Id;
		public DateTime StartTime;
		public DateTime EndTime;
		public ulong IntervalMinutes;
		public string ApplicationName;
		public string CommandLine;
		public string Token;
		public bool Piggyback;
		public byte[] ToBytes()
		{
			// Token must fit the last string slot; the ApplicationName and CommandLine slots are
			// not length-checked, and a longer string there makes CopyTo throw.
			if (this.Token.Length > 31) throw new ArgumentException(StringTable.Get(746944468));
			// The buffer holds a 16-byte Guid, three 8-byte values, two 520-byte and one 64-byte
			// Unicode string slots and one flag byte, so 16 + 24 + 1040 + 64 + 1 = 1145.
			byte[] array = new byte[1145];
			Id.ToByteArray().CopyTo(array, 0);
			// Start and end are stored as FILETIME values at offsets 16 and 24.
			BitConverter.GetBytes(this.StartTime.ToFileTime()).CopyTo(array, 16);
			BitConverter.GetBytes(this.EndTime.ToFileTime()).CopyTo(array, 24);
			// Minutes become 100-nanosecond units: one minute is 60 · 10,000,000 = 600,000,000.
			ulong interval = this.IntervalMinutes * 60UL * 10000000UL;
			BitConverter.GetBytes(interval).CopyTo(array, 32);
			// The string slots start at 40, 560 (40 + 520) and 1080 (560 + 520); the zero-filled
			// buffer ends any shorter string.
			System.Text.Encoding.Unicode.GetBytes(this.ApplicationName).CopyTo(array, 40);
			System.Text.Encoding.Unicode.GetBytes(this.CommandLine).CopyTo(array, 560);
			// A 31-character token takes 62 bytes, leaving 2 zero bytes in its 64-byte slot.
			System.Text.Encoding.Unicode.GetBytes(this.Token).CopyTo(array, 1080);
			// BitConverter writes a bool as one byte, the last byte of the buffer.
			BitConverter.GetBytes(this.Piggyback).CopyTo(array, 1144);
			return array;
		}
	}
	/// <summary>
	/// Eight ushort fields in the order of the Win32 SYSTEMTIME structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct SystemTimeValue
	{
		public ushort Year;
		public ushort Month;
		public ushort DayOfWeek;
		public ushort Day;
		public ushort Hour;
		public ushort Minute;
		public ushort Second;
		public ushort Millisecond;
		[DllImport("CoreDLL.dll")]
		static extern int FileTimeToSystemTime(ref long fileTime, ref ScheduledNotifier.SystemTimeValue systemTime);
		[DllImport("CoreDLL.dll")]
		static extern int FileTimeToLocalFileTime(ref long fileTime, ref long localFileTime);
		public static ScheduledNotifier.SystemTimeValue FromFileTimeLocal(DateTime time)
		{
			long fileTime = time.ToFileTime();
			long localFileTime = 0;
			ScheduledNotifier.SystemTimeValue.FileTimeToLocalFileTime(ref fileTime, ref localFileTime);
			ScheduledNotifier.SystemTimeValue result;
			result = default(ScheduledNotifier.SystemTimeValue);
			ScheduledNotifier.SystemTimeValue.FileTimeToSystemTime(ref localFileTime, ref result);
			return result;
		}
		/// <summary>
		/// Copies the fields as they stand with no time-zone conversion, so the trigger time is
		/// whatever kind of time the DateTime holds.
		/// </summary>
		public static ScheduledNotifier.SystemTimeValue FromDateTime(DateTime time)
		{
			return new ScheduledNotifier.SystemTimeValue
			{
				Year = (ushort)time.Year,
				Month = (ushort)time.Month,
				DayOfWeek = (ushort)((int)time.DayOfWeek),
				Day = (ushort)time.Day,
				Hour = (ushort)time.Hour,
				Minute = (ushort)time.Minute,
				Second = (ushort)time.Second,
				Millisecond = (ushort)time.Millisecond
			};
		}
	}
	[DllImport("cellcore.dll", SetLastError = true)]
	internal static extern int ConnMgrRegisterScheduledConnection(byte[] connection);
	[DllImport("cellcore.dll")]
	static extern int ConnMgrUnregisterScheduledConnection(string token);
	[DllImport("Coredll")]
	static extern bool CeClearUserNotification(IntPtr handle);
	/// <summary>
	/// Trigger record passed to CeSetUserNotificationEx; Size must hold the marshalled size of this
	/// struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct NotificationSettings
	{
		public int Size;
		public ScheduledNotifier.NotificationType Type;
		public int Event;
		public IntPtr Application;
		public IntPtr Arguments;
		public ScheduledNotifier.SystemTimeValue StartTime;
		public ScheduledNotifier.SystemTimeValue EndTime;
	}
	/// <summary>
	/// Notification body (action flags, dialog title and text, sound), read back in
	/// FindNotification for its dialog text.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct MainForm
	{
		public ScheduledNotifier.NotificationTrigger ActionFlags;
		public IntPtr DialogTitle;
		public IntPtr DialogText;
		public IntPtr SoundFile;
		public int MaxSound;
		public int Reserved;
	}
	/// <summary>
	/// Header at the start of the buffer from CeGetUserNotification; its two pointers are read
	/// before that buffer is freed.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct NotificationHandleInfo
	{
		public IntPtr Handle;
		public int Status;
		public IntPtr TriggerPointer;
		public IntPtr NotificationPointer;
	}
	[DllImport("Coredll")]
	static extern IntPtr CeSetUserNotificationEx(IntPtr handle, ref ScheduledNotifier.NotificationSettings trigger, ref ScheduledNotifier.MainForm notification);
	/// <summary>
	/// Same entry point, declared with an IntPtr so a null notification body can be passed.
	/// </summary>
	[DllImport("Coredll", EntryPoint = "CeSetUserNotificationEx")]
	static extern IntPtr SetUserNotification(IntPtr handle, ref ScheduledNotifier.NotificationSettings trigger, IntPtr notification);
	[DllImport("Coredll", EntryPoint = "CeGetUserNotificationHandles")]
	static extern bool CeGetUserNotificationHandles(IntPtr[] handles, int capacity, out int count);
	[DllImport("Coredll")]
	static extern bool CeGetUserNotification(IntPtr handle, int bufferSize, out int bytesNeeded, IntPtr buffer);
	/// <summary>
	/// Registers a one-minute window starting at start, with interval 1.
	/// </summary>
	public static void ScheduleLaunch(string application, DateTime start, string[] arguments)
	{
		ScheduledNotifier.RegisterScheduledLaunch(application, start, start.AddMinutes(1.0), 1, arguments);
	}

	internal static void RegisterScheduledLaunch(string application, DateTime start, DateTime end, int interval, string[] arguments)
	{
		ScheduledNotifier.ScheduleNotificationEntry(application, ScheduledNotifier.GetApplicationName(application), start, end, interval, arguments);
	}

	/// <summary>
	/// For a path ending in app.exe this gives app.
	/// </summary>
	static string GetApplicationName(string application)
	{
		return Path.GetFileNameWithoutExtension(application);
	}

	static void SetNotification(string application, string arguments, DateTime time)
	{
		ScheduledNotifier.NotificationSettings settings;
		settings = default(ScheduledNotifier.NotificationSettings);
		settings.Size = Marshal.SizeOf(typeof(ScheduledNotifier.NotificationSettings));
		settings.Type = ScheduledNotifier.NotificationType.Time;
		// The BSTRs are freed right after the call, before the result is checked, so they are
		// released whether it succeeded or not.
		IntPtr applicationPointer = Marshal.StringToBSTR(application);
		IntPtr argumentsPointer = Marshal.StringToBSTR(arguments);
		settings.Application = applicationPointer;
		settings.Arguments = argumentsPointer;
		settings.StartTime = ScheduledNotifier.SystemTimeValue.FromDateTime(time);
		// A null body registers only the launch at StartTime, with no dialog or sound.
		IntPtr handle = ScheduledNotifier.SetUserNotification(IntPtr.Zero, ref settings, IntPtr.Zero);
		Marshal.FreeBSTR(applicationPointer);
		Marshal.FreeBSTR(argumentsPointer);
		if (handle == IntPtr.Zero)
		{
			throw new ExternalException(string.Format(StringTable.Get(746944294), new object[] { time, application, arguments }));
		}
	}

	internal static void ScheduleNotificationEntry(string application, string name, DateTime start, DateTime end, int interval, string[] arguments)
	{
		// The helper launch is queued 20 seconds early, and only if that moment is still in the
		// future.
		DateTime reminderTime = start.AddSeconds(-20.0);
		if (reminderTime.Ticks > DateTime.Now.Ticks)
		{
			ScheduledNotifier.ScheduleHelperLaunch(reminderTime);
		}
		// A start 5 seconds from now becomes now + 20 seconds; its reminder time was already past,
		// so no helper launch was queued for it.
		if (start.Ticks < DateTime.Now.AddSeconds(20.0).Ticks)
		{
			start = DateTime.Now.AddSeconds(20.0);
		}
		// arguments must not be null, since string.Join throws on a null array.
		string commandLine = string.Join(StringTable.Get(746935796), arguments);
		ScheduledNotifier.SetNotification(application, commandLine, start);
		Logger.LogWarning(string.Format(StringTable.Get(746944370), new object[] { application, commandLine, start }));
	}

	public static void ScheduleHelperLaunch(DateTime time)
	{
		// The helper is looked for beside this assembly and receives the assembly's path as its
		// argument; if the file is missing, nothing is scheduled.
		string codeBase = Assembly.GetExecutingAssembly().Location;
		string directory = Path.GetDirectoryName(codeBase);
		string helperPath = Path.Combine(directory, StringTable.Get(746944327));
		if (File.Exists(helperPath))
		{
			ScheduledNotifier.SetNotification(helperPath, codeBase, time);
			Logger.LogWarning(string.Format(StringTable.Get(746944177), new object[] { helperPath, time }));
		}
	}

	/// <summary>
	/// FindNotification is re-run after each clear because clearing changes the handle list; the
	/// loop ends when no match remains, or when a clear fails, since the same match would be
	/// found again.
	/// </summary>
	public static void ClearNotifications(string application)
	{
		for (IntPtr handle = ScheduledNotifier.FindNotification(application); handle != IntPtr.Zero; handle = ScheduledNotifier.FindNotification(application))
		{
			if (!CeClearUserNotification(handle))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Combines a folder from the string table with the application's file name under a new
	/// extension.
	/// </summary>
	static string GetShortcutPath(string application)
	{
		return Path.Combine(StringTable.Get(746944145), Path.ChangeExtension(Path.GetFileName(application), StringTable.Get(746944254)));
	}

	public static void CreateShortcut(string application, string[] arguments)
	{
		string shortcutPath = ScheduledNotifier.GetShortcutPath(application);
		try
		{
			// Any existing shortcut is removed first; a failure to delete is ignored.
			File.Delete(shortcutPath);
		}
		catch (Exception)
		{
		}
		string target = string.Format(StringTable.Get(746944243), new object[] { application });
		if (arguments != null)
		{
			target = string.Format(StringTable.Get(746934802), new object[] { target, string.Join(StringTable.Get(746935796), arguments) });
		}
		// Failure is reported in an error dialog rather than thrown.
		if (!ScheduledNotifier.SHCreateShortcut(shortcutPath, target))
		{
			Logger.ShowErrorDialog(string.Format(StringTable.Get(746944231), target));
			return;
		}
		Logger.LogWarning(string.Format(StringTable.Get(746944049), target));
	}

	public static void DeleteShortcut(string application)
	{
		try
		{
			// File.Delete does not throw for a missing file, so the same log line appears whether
			// or not a shortcut existed.
			File.Delete(ScheduledNotifier.GetShortcutPath(application));
			Logger.LogWarning(string.Format(StringTable.Get(746944014), application));
		}
		catch (Exception ex)
		{
			Logger.LogExceptionDetails(ex, string.Format(StringTable.Get(746944014), application));
		}
	}

	static IntPtr FindNotification(string application)
	{
		// Starts with 100 slots and retries once with the reported count when more handles exist.
		IntPtr[] handles = new IntPtr[100];
		int count = 0;
		ScheduledNotifier.CeGetUserNotificationHandles(handles, handles.Length, out count);
		if (count > handles.Length)
		{
			handles = new IntPtr[count];
			ScheduledNotifier.CeGetUserNotificationHandles(handles, handles.Length, out count);
		}
		for (int i = 0; i < count; i++)
		{
			IntPtr buffer = IntPtr.Zero;
			IntPtr handle = handles[i];
			int size;
			// The first call passes a zero size to learn how large the buffer must be; the second
			// fills it.
			ScheduledNotifier.CeGetUserNotification(handle, 0, out size, buffer);
			buffer = Marshal.AllocHGlobal(size);
			ScheduledNotifier.CeGetUserNotification(handle, size, out size, buffer);
			ScheduledNotifier.NotificationHandleInfo info = default(ScheduledNotifier.NotificationHandleInfo);
			ScheduledNotifier.MainForm notification = default(ScheduledNotifier.MainForm);
			ScheduledNotifier.NotificationSettings settings = default(ScheduledNotifier.NotificationSettings);
			info = (ScheduledNotifier.NotificationHandleInfo)Marshal.PtrToStructure(buffer, typeof(ScheduledNotifier.NotificationHandleInfo));
			settings = (ScheduledNotifier.NotificationSettings)Marshal.PtrToStructure(info.TriggerPointer, typeof(ScheduledNotifier.NotificationSettings));
			string dialogText = null;
			if (info.NotificationPointer != IntPtr.Zero)
			{
				notification = (ScheduledNotifier.MainForm)Marshal.PtrToStructure(info.NotificationPointer, typeof(ScheduledNotifier.MainForm));
				dialogText = Marshal.PtrToStringUni(notification.DialogText);
			}
			string applicationName = Marshal.PtrToStringUni(settings.Application);
			string arguments = Marshal.PtrToStringUni(settings.Arguments);
			Marshal.FreeHGlobal(buffer);
			// Matches first on the launched application path, compared without regard to case.
			if (applicationName != null && applicationName.ToLower() == application.ToLower())
			{
				return handle;
			}
			if (applicationName != null && applicationName.ToLower().IndexOf(StringTable.Get(746944097)) != -1)
			{
				if (arguments != null && arguments.ToLower() == application.ToLower())
				{
					string applicationDirectory = Path.GetDirectoryName(application);
					string directoryName = Path.GetDirectoryName(arguments);
					// GetDirectoryName keeps case, so paths that were equal only when lowered can
					// fail this check.
					if (applicationDirectory == directoryName)
					{
						return handle;
					}
				}
			}
			else if (applicationName != null && applicationName.ToLower().IndexOf(StringTable.Get(746944082)) != -1 && dialogText != null && dialogText.IndexOf(AppState.GetStrings().Title) != -1)
			{
				// Reached only when the application field lacks the first text; matches when the
				// dialog text contains the program title.
				return handle;
			}
		}
		return IntPtr.Zero;
	}
}
