using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SleepSense;

/// <summary>
/// The program's shared state: settings, texts and theme, the folders beside the program, the
/// alarm being run and the values the screens hand to each other.
/// </summary>
internal static class AppState
{
	public enum ChartKind
	{
		Sensor = 0,
		Sleep,
		WakeUp
	}

	public enum ChartDetail
	{
		Normal = 0,
		Detailed
	}

	/// <summary>
	/// The names are written as text into a night's XML, so they must not change.
	/// </summary>
	public enum SleepEvent
	{
		None,
		Start,
		Stop,
		Awake,
		IsMoving,
		IsPickedUp,
		Timeout,
		Sleep,
		SleepMarker,
		WakeUp,
		WakeUpStart,
		WakeUpMarker,
		PeakMarker,
		Alarm,
		LowBatteryLevel
	}

	/// <summary>
	/// The program's identity: the single-instance name and the registry key suffix.
	/// </summary>
	public static string ProgramId = "SleepSense";

	public static string NAME = "SleepSense";

	public static string ProductName = "SleepSense";

	public static string AppNameWithBits = "SleepSense";

	/// <summary>
	/// True once settings, texts and theme are loaded.
	/// </summary>
	public static bool IsLoaded;

	private static ApplicationSettings settings;

	private static ApplicationTexts texts;

	private static ApplicationTheme theme;

	/// <summary>
	/// Index of the alarm that is run (chosen by ApplicationSettings.GetGlobalAlarm).
	/// </summary>
	public static int GlobalAlarmNo;

	/// <summary>
	/// The time the running alarm rings at; null when no alarm is active.
	/// </summary>
	public static DateTime? RingTime;

	public static bool AlarmTriggered;

	/// <summary>
	/// Stamped before a modal dialog; a changed stamp after it tells that something else
	/// happened meanwhile.
	/// </summary>
	public static long DialogTimestamp;

	public static int SelectedAlarmIndex;

	public static bool RestartRequired;

	public static bool LaunchedFromStartMenu;

	public static bool DebugMode;

	public static bool OneSleepOnly;

	public static bool MsgBoxAlert = true;

	public static ChartKind CurrentChartKind;

	public static string FailedBackgroundFile = string.Empty;

	public static string ImagePath = string.Empty;

	public static bool ShowImage;

	public static string SelectedAlarmFullPathFile = string.Empty;

	public static bool IsWorkoutScreenFormUsed;

	public static List<string> FilesToDelete = new List<string>();

	public static List<string> AdvancedSettings = new List<string>();

	/// <summary>
	/// Start-up: loads the texts, the settings and the theme (each falls back to its defaults and
	/// writes them when its file can't be read) and creates the folders. False stops the start.
	/// </summary>
	public static bool Startup()
	{
		try
		{
			foreach (string folder in new string[] { GetApplicationPath(), DataPath(), GetSkinPath(), AlarmBackgroundPath(), AlarmSoundPath(), WakeUpBackgroundPath(), WakeUpSoundPath(), PicturesPath(), SoundsPath() })
			{
				Directory.CreateDirectory(folder);
			}
			texts = ApplicationTexts.Load();
			if (texts.SaveValues())
			{
				texts.Save();
			}
			settings = ApplicationSettings.Load();
			if (settings.SaveValues())
			{
				settings.Save();
			}
			Logger.FileLogLevel = settings.DebugLevel;
			theme = ApplicationTheme.Load();
			if (theme.SaveValues())
			{
				theme.Save();
			}
			IsLoaded = true;
		}
		catch (Exception ex)
		{
			Logger.LogExceptionDetails(ex, NAME);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shutdown: saves the settings and removes the files queued for deletion.
	/// </summary>
	public static void Shutdown()
	{
		if (settings != null)
		{
			settings.Save();
		}
		Cleanup();
	}

	public static ApplicationSettings GetSettings()
	{
		return settings;
	}

	/// <summary>
	/// Reads the settings file again, after something other than the settings object wrote it
	/// (the advanced settings page).
	/// </summary>
	public static void ReloadSettings()
	{
		settings = ApplicationSettings.Load();
		Logger.FileLogLevel = settings.DebugLevel;
	}

	public static ApplicationTexts GetStrings()
	{
		return texts;
	}

	public static ApplicationTheme GetTheme()
	{
		return theme;
	}

	public static string GetCurrentVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	/// <summary>
	/// The program's folder; like every folder handed out here it ends with the separator.
	/// </summary>
	public static string GetApplicationPath()
	{
		return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
	}

	private static string SubFolder(string name)
	{
		return GetApplicationPath() + name + Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// The recorded nights (XML and PNG).
	/// </summary>
	public static string DataPath() { return SubFolder("Data"); }

	public static string GetSkinPath() { return SubFolder("Themes"); }

	public static string AlarmBackgroundPath() { return SubFolder("AlarmPictures"); }

	public static string WakeUpBackgroundPath() { return SubFolder("WakeUpPictures"); }

	public static string AlarmSoundPath() { return SubFolder("AlarmSounds"); }

	public static string WakeUpSoundPath() { return SubFolder("WakeUpSounds"); }

	/// <summary>
	/// The second picture folder, listed after the alarm and wake-up backgrounds.
	/// </summary>
	public static string PicturesPath() { return SubFolder("Pictures"); }

	/// <summary>
	/// The second sound folder, listed after the alarm and wake-up sounds.
	/// </summary>
	public static string SoundsPath() { return SubFolder("Sounds"); }

	/// <summary>
	/// Names of the sensors GSensorID 1 to 4 opens (see SensorRegistry: 3 and 4 open the same
	/// sensors as 1 and 2).
	/// </summary>
	public static string[] GetSensorNames()
	{
		return new string[] { "Axcon", "Samsung", "Axcon", "Samsung" };
	}

	/// <summary>
	/// The editors work on a copy of an alarm, stored back on save.
	/// </summary>
	public static bool UseEditCopy()
	{
		return true;
	}

	/// <summary>
	/// Deletes the files queued in FilesToDelete; one that can't be deleted yet stays queued.
	/// </summary>
	public static void Cleanup()
	{
		for (int i = FilesToDelete.Count - 1; i >= 0; i--)
		{
			try
			{
				if (File.Exists(FilesToDelete[i]))
				{
					File.Delete(FilesToDelete[i]);
				}
				FilesToDelete.RemoveAt(i);
			}
			catch (Exception ex)
			{
				Logger.LogExceptionDetails(ex, FilesToDelete[i]);
			}
		}
	}

	/// <summary>
	/// Remembers a picture that failed to load, so it is not tried again.
	/// </summary>
	public static void HandleError(string file)
	{
		FailedBackgroundFile = file;
		Logger.LogWarning(file);
	}

	/// <summary>
	/// A night's XML that can't be read or written is logged; true tells the caller to give up on
	/// it.
	/// </summary>
	public static bool HandleCorruptedXmlFile(string file)
	{
		Logger.LogWarning(file);
		return true;
	}
}
