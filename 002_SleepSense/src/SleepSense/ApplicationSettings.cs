/*
 * Stores the application's settings and its list of alarms in one XML file in the application
 * folder, read and written with XmlSerializer. Load deserializes the file. If reading fails for
 * any reason, it falls back to the built-in defaults from Initialize and raises the flag that
 * SaveValues reports; it then repairs each alarm's theme folder. Save writes the whole object
 * back. GetGlobalAlarm picks the alarm index the app works with and hands it to AlarmSelector.
 * GetAdvancedSettings and SetAdvancedSettings walk the saved file as a plain XML tree, flattening
 * value elements into "Key=Value" strings in AppState.AdvancedSettings and writing them back by
 * position, with static fields holding the walk state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.WindowsMobile.Status;
using SleepSense;

namespace SleepSense
{
    [XmlRoot("Settings")]
    public partial class ApplicationSettings : ICloneable
    {
        /// <summary>
        /// Set true by Load when the file could not be read and defaults were used, cleared at the
        /// start of Save, and reported through SaveValues.
        /// </summary>
        private static bool _SaveValues = false;
        /// <summary>
        /// Direction of RecurseXmlDocument: true collects entries into AdvancedSettings, false
        /// writes them back into the loaded document.
        /// </summary>
        private static bool _ReadSettings = true;
        /// <summary>
        /// The walk state in these static fields has no lock around it, so a read walk and a write
        /// walk must not run at the same time.
        /// </summary>
        private static int _NodeIndex = 0;
        /// <summary>
        /// Holds the "Name." prefix of the nearest enclosing non-value element. It stays empty for
        /// direct children of the root, because the root never sets it.
        /// </summary>
        private static string _ParentKey = string.Empty;
        /// <summary>
        /// Index of the next AdvancedSettings entry. In write mode entries are matched to elements
        /// by this position alone, not by key, so the file must have the same structure it had when
        /// read.
        /// </summary>
        private static int _Entry = 0;

        private static readonly string _File = "SleepSenseSettings.xml";

        /// <summary>
        /// Static, so calls to GetGlobalAlarm on any instance share one lock.
        /// </summary>
        private static object _GetGlobalAlarmAccessLock = new object();
        
        public ApplicationSettings()
        {
            // Starts empty so Alarms is never null on a freshly constructed instance.
            Alarms = new List<AlarmControl>();
        }

        /// <summary>
        /// Version is the first serialized element, and the walk counts it among the nodes before
        /// index 0, so it never appears in AdvancedSettings.
        /// </summary>
        [XmlElement("Version")]
        public string Version { get; set; }
        public int Interface { get; set; }
        public int LowBatteryLevel { get; set; }
        public int DebugLevel { get; set; }
        public int TimeOutMinutes { get; set; }
        public int VibrateLedID { get; set; }
        public int GSensorID { get; set; }
        public int GSensorSensitivityLevel { get; set; }
        public int GSensorAdjustment { get; set; }
        public bool PhonePlacementFaceDown { get; set; }
        public int TimeOutWithMovement { get; set; }
        public int CalculateAveragePer { get; set; }
        public int MenuItems { get; set; }
        public int StartPage { get; set; }
        public int PowerUsage { get; set; }
        public int PowerWarningWhenAlarmInHours { get; set; }
        public int DefaultAlarmInHours { get; set; }        
        public bool DefaultSensorOn { get; set; }
        public string AlarmVibratePatternInMs { get; set; }
        public string WarningVibratePatternInMs { get; set; }
        public bool VideoOffAtAlarmStop { get; set; }
        public int AlarmExpireInMinutes { get; set; }
        public int SensorReadInMs { get; set; }
        public bool ShowSensorRelatedItems { get; set; }
        public int AwakeInMs { get; set; }
        public int AlarmToFarWayInHours { get; set; }
        public int FromStartToPreviousDayInHours { get; set; }
        public int MinimalSleepTimeForAverageInHours { get; set; }
        public int LogFileSizeCheckInBytes { get; set; }
        public int LogFileSizeCheckWithEmailInBytes { get; set; }
        public int ScreenPowerOffInSeconds { get; set; }
        public int SleepWarningOffInSeconds { get; set; }
        public int StartBeforeAlarmTimeInSeconds { get; set; }
        public int MinutesInWheel { get; set; }
        public int AddToTimerInMinutes { get; set; }
        public int SnoozePeriodInHours { get; set; }
        public int AlarmToMaximumSoundLevelInSeconds { get; set; }
        public int WakeUpToMaximumSoundLevelInSeconds { get; set; }
        public int RemoveWindowsAlarmInMinutes { get; set; }
        public int WindowsAlarmNo { get; set; }
        public int ToLastPeakXaxisInMinutes { get; set; }
        public int ToLastPeakYaxisInMinutes { get; set; }
        public int SleepNoiseLevel { get; set; }
        public int ChartSleepPeakMin { get; set; }
        public int ChartSleepPeakMax { get; set; }
        public string DefaultChart { get; set; }
        public string EasyItems { get; set; }
        public string AdvancedItems { get; set; }
        public string VolumeLevelsArray { get; set; }
        public string SnoozeMinutesArray { get; set; }
        public string PhaseMinutesArray { get; set; }
        public string LowBatteryArray { get; set; }
        public string SleepTimerMinutesArray { get; set; }
        public string VibrateLedArray { get; set; }
        public string GSensorSensitivityLevelsArray { get; set; }

        /// <summary>
        /// Each alarm is written as its own &lt;Alarm&gt; element directly under &lt;Settings&gt;,
        /// with no wrapper element. RecurseXmlDocument sees these as non-value elements and
        /// prefixes their children with "Alarm.".
        /// </summary>
        [XmlElement("Alarm")]
        public List<AlarmControl> Alarms { get; set; }

        public object Clone()
        {
            // Shallow copy: the clone and the original share the same Alarms list and the same
            // AlarmControl objects.
            return this.MemberwiseClone();
        }
        
        public void Save()
        {
            // Cleared before any writing, so a reset flagged by Load counts as handled once Save
            // is attempted, even if the write then fails.
            _SaveValues = false;
            if (!Directory.Exists(AppState.GetApplicationPath()))
            {
                Directory.CreateDirectory(AppState.GetApplicationPath());
            }

            StreamWriter myStream = null;
            XmlWriter xmlWriter = null;
            
            try
            {
                myStream = new StreamWriter(ApplicationDataFile);
                xmlWriter = XmlWriter.Create(myStream);

                xmlWriter.WriteStartDocument();
                // The comment is written before the root element, so it sits beside <Settings>,
                // and the DocumentElement walk in RecurseXmlDocument never reaches it.
                xmlWriter.WriteComment(string.Format("Data saved from {0} version.", AppState.GetCurrentVersion()));

                // Here we place properties of the object we want to save, into the XmlWriter.
                XmlSerializer mySerializer = new XmlSerializer(typeof(ApplicationSettings));
                mySerializer.Serialize(xmlWriter, this);
                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                xmlWriter.Close();
                myStream.Close();
            }
            catch (Exception e)
            {
                // The error is only logged, so the caller gets no signal that the file was not
                // written.
                Logger.LogExceptionDetails(e, "Unexpected error writting on the settings file.");
            }
            finally
            {
                // Runs on both paths; after a successful write the objects are already closed.
                DisposeExtensions.DisposeIfNeeded(myStream);
                DisposeExtensions.DisposeIfNeeded(xmlWriter);
            }
        }

        /// <summary>
        /// Builds complete factory defaults plus one alarm; Load uses it when the file cannot be
        /// read.
        /// </summary>
        private static ApplicationSettings Initialize()
        {
            ApplicationSettings myAppSet = new ApplicationSettings();
            myAppSet.Version = AppState.GetCurrentVersion();
            myAppSet.Interface = 0; 
            myAppSet.LowBatteryLevel = 30;
            myAppSet.DebugLevel = 0;
            myAppSet.TimeOutMinutes = 5;
            myAppSet.VibrateLedID = -1;
            myAppSet.GSensorID = 0;
            myAppSet.GSensorSensitivityLevel = 20;
            myAppSet.GSensorAdjustment = 0;
            myAppSet.PhonePlacementFaceDown = true;
            myAppSet.TimeOutWithMovement = 1;
            myAppSet.CalculateAveragePer = 0;
            myAppSet.MenuItems = -1;
            myAppSet.StartPage = 0;
            myAppSet.PowerUsage = 0;
            myAppSet.PowerWarningWhenAlarmInHours = 6;
            myAppSet.DefaultAlarmInHours = 8;            
            myAppSet.DefaultSensorOn = true;
            myAppSet.AlarmVibratePatternInMs = "750 500 500 500";
            myAppSet.WarningVibratePatternInMs = "1000 5000";
            myAppSet.VideoOffAtAlarmStop = true;
            myAppSet.AlarmExpireInMinutes = 60;
            myAppSet.SensorReadInMs = 150;
            myAppSet.ShowSensorRelatedItems = true;
            myAppSet.AwakeInMs = 5000;
            myAppSet.AlarmToFarWayInHours = 16;
            myAppSet.FromStartToPreviousDayInHours = -4;
            myAppSet.MinimalSleepTimeForAverageInHours = 1;
            myAppSet.LogFileSizeCheckInBytes = 20000;
            myAppSet.LogFileSizeCheckWithEmailInBytes = 10000;
            myAppSet.ScreenPowerOffInSeconds = 120;
            myAppSet.SleepWarningOffInSeconds = 15;
            myAppSet.StartBeforeAlarmTimeInSeconds = -120;
            myAppSet.MinutesInWheel = 5;
            myAppSet.AddToTimerInMinutes = 30;
            myAppSet.SnoozePeriodInHours = 4;
            myAppSet.AlarmToMaximumSoundLevelInSeconds = 25;
            myAppSet.WakeUpToMaximumSoundLevelInSeconds = 300;
            myAppSet.RemoveWindowsAlarmInMinutes = 2;
            myAppSet.WindowsAlarmNo = 2;
            myAppSet.ToLastPeakXaxisInMinutes = -80;
            myAppSet.ToLastPeakYaxisInMinutes = 0;
            myAppSet.SleepNoiseLevel = 35;
            myAppSet.ChartSleepPeakMin = 40;
            myAppSet.ChartSleepPeakMax = 200;

            myAppSet.EasyItems = "1,5,10,20,30,45,60,120";
            myAppSet.VolumeLevelsArray="0,1,2,3,4,5,6,7";
            myAppSet.SnoozeMinutesArray="1,2,3,4,5";
            myAppSet.PhaseMinutesArray="15, 25, 35, 45";
            myAppSet.LowBatteryArray="5, 10, 20, 30, 40, 50, 60";
            myAppSet.SleepTimerMinutesArray="1,2,5, 10, 15, 20, 25, 30";
            myAppSet.VibrateLedArray = "-1,0,1";
            myAppSet.GSensorSensitivityLevelsArray = "5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 65, 70, 75, 80, 85, 90, 100, 125, 150, 175, 200, 250, 300, 325, 350, 375, 400";
            myAppSet.DefaultChart = "Boxsizer";

            // The single default alarm uses DefaultAlarmInHours, 8, so it is set for the next
            // 08:00.
            myAppSet.Alarms.Add(InitializeAlarmControl(myAppSet.DefaultAlarmInHours));

            return myAppSet;
        }

        /// <summary>
        /// Resets only the first group of properties, Version through PowerUsage, to the same
        /// values Initialize uses; later settings and the Alarms list keep their current values.
        /// </summary>
        public void InitParentValues()
        {
            Version = AppState.GetCurrentVersion();
            Interface = 0;
            LowBatteryLevel = 30;
            DebugLevel = 0;
            TimeOutMinutes = 5;
            VibrateLedID = -1;
            GSensorID = 0;
            GSensorSensitivityLevel = 20;
            GSensorAdjustment = 0;
            PhonePlacementFaceDown = true;
            TimeOutWithMovement = 1;
            StartPage = 0;
            CalculateAveragePer = 0;
            MenuItems = -1;
            PowerUsage = 0;
        }

        public static AlarmControl InitializeAlarmControl(int DefaultAlarmInHours)
        {
            AlarmControl myAlarmCon = new AlarmControl();
            myAlarmCon.Type = "SleepSense";
            myAlarmCon.Status = 0;
            myAlarmCon.Description = string.Empty;
            // The DateTime constructor throws ArgumentOutOfRangeException unless
            // DefaultAlarmInHours is between 0 and 23.
            myAlarmCon.AlarmTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DefaultAlarmInHours, 00, 00);
            // Example: with 8 at 09:30, today's 08:00 is not later than now, so the alarm moves to
            // 08:00 tomorrow; at 07:00 it stays today. An exactly equal time also moves a day.
            if (myAlarmCon.AlarmTime.Ticks <= DateTime.Now.Ticks)
            {
                myAlarmCon.AlarmTime = myAlarmCon.AlarmTime.AddDays(1);
            }
            
            myAlarmCon.RepeatOn = "D1D2D3D4D5D6D7D8D9D10D11D12";

            //Alarm Special
            myAlarmCon.AlarmMode = 1;
            myAlarmCon.AlarmBackgroundFile = String.Empty;
            myAlarmCon.AlarmSoundFile = String.Empty;
            myAlarmCon.AlarmVolumeLevel = -1;
            myAlarmCon.AlarmVibrate = false;

            myAlarmCon.WakeUpMode = 1;
            myAlarmCon.WakeUpBackgroundFile = String.Empty;
            myAlarmCon.WakeUpSoundFile = String.Empty;
            myAlarmCon.WakeUpVolumeLevel = -1;
            myAlarmCon.WakeUpVibrate = false;

            myAlarmCon.ThemeFolder = String.Empty;
            myAlarmCon.SnoozeMinutes = 2;
            myAlarmCon.PhaseMinutes = 30;

            myAlarmCon.ApplicationsToTimeOut = string.Empty;

            return myAlarmCon;
        }

        /// <summary>
        /// Picks the alarm index to use, stores it in AppState.GlobalAlarmNo, passes it to
        /// AlarmSelector.SetAlarm and returns it. The alarms are read through
        /// AppState.GetSettings(), not through this instance's Alarms.
        /// </summary>
        public int GetGlobalAlarm()
        {
            bool boExit = true;

            //guarantees no race conditions
            lock(_GetGlobalAlarmAccessLock)
            {
                boExit = false;

                // RingTime stays null unless an active alarm is found in the first pass.
                AppState.RingTime = null;
                // The reference point is one second in the past, so an alarm whose time fell
                // within the last second still counts as upcoming, not as due. An alarm at exactly
                // this tick matches neither test below.
                DateTime myCheckTime = DateTime.Now.AddSeconds(-1);

                #region Real Alarm Running
                bool boExist = false;
                DateTime myMaxDatetime = DateTime.MaxValue;
                for (int i = 0; i < AppState.GetSettings().Alarms.Count; i++)
                {
                    // A due alarm with Status 1 and AlarmMode 1 wins at once, even over an
                    // upcoming one already found at a lower index. Example: index 0 upcoming at
                    // 07:00 and index 1 due at 06:00, both active, gives index 1.
                    if (AppState.GetSettings().Alarms[i].AlarmTime.Ticks < myCheckTime.Ticks && 
                        AppState.GetSettings().Alarms[i].Status == 1 &&
                        AppState.GetSettings().Alarms[i].AlarmMode == 1)
                    {
                        boExist = true;
                        AppState.GlobalAlarmNo = i;
                        Logger.LogWarning("RA-Alarm: " + AppState.GlobalAlarmNo.ToString() + "-" + AppState.GetSettings().Alarms[i].AlarmTime.ToString()); 
                        break;
                    }

                    if (AppState.GetSettings().Alarms[i].AlarmTime.Ticks > myCheckTime.Ticks)
                    {
                        // Otherwise the earliest upcoming alarm with Status 1 and AlarmMode 1 is
                        // kept; because the comparison is strict, equal times keep the lower
                        // index.
                        if (AppState.GetSettings().Alarms[i].AlarmTime.Ticks < myMaxDatetime.Ticks &&
                                AppState.GetSettings().Alarms[i].Status == 1 &&
                                AppState.GetSettings().Alarms[i].AlarmMode == 1)
                        {
                            boExist = true;
                            AppState.GlobalAlarmNo = i;
                            myMaxDatetime = AppState.GetSettings().Alarms[i].AlarmTime;
                            Logger.LogWarning("FA-Running Alarm: " + AppState.GlobalAlarmNo.ToString() + "-" + AppState.GetSettings().Alarms[i].AlarmTime.ToString()); 
                        }
                    }
                }

                if (boExist)
                {
                    AppState.RingTime = AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].AlarmTime;
                }
                #endregion

                #region Check for new Alarm
                myMaxDatetime = DateTime.MaxValue;
                if (!boExist)
                {
                    for (int i = 0; i < AppState.GetSettings().Alarms.Count; i++)
                    {
                        if (AppState.GetSettings().Alarms[i].AlarmTime.Ticks > myCheckTime.Ticks)
                        {
                            // Second pass: the earliest upcoming alarm with Status 0, in any
                            // AlarmMode. RingTime stays null for this choice.
                            if (AppState.GetSettings().Alarms[i].AlarmTime.Ticks < myMaxDatetime.Ticks && AppState.GetSettings().Alarms[i].Status == 0)
                            {
                                boExist = true;
                                AppState.GlobalAlarmNo = i;
                                myMaxDatetime = AppState.GetSettings().Alarms[i].AlarmTime;
                            }
                        }
                    }
                }
                #endregion

                if (!boExist)
                {
                    // With no match the last alarm is chosen; with an empty list this is -1, which
                    // is still passed to SetAlarm.
                    AppState.GlobalAlarmNo = AppState.GetSettings().Alarms.Count - 1;
                }

                AlarmSelector.SetAlarm(AppState.GlobalAlarmNo);
            }

            if (boExit)
            {
                Logger.LogWarning("Global Alarm is running...");
                return 0;
            }
            else
            {
                return AppState.GlobalAlarmNo;
            }
        }

        /// <summary>
        /// Determine whether values should be saved on Default Settings
        /// </summary>
        public bool SaveValues()
        {
            return _SaveValues;
        }

        /// <summary>
        /// Joined with a backslash, the Windows path separator.
        /// </summary>
        public static string ApplicationDataFile { get { return AppState.GetApplicationPath() + @"\" + _File; } }

        /// <summary>
        /// An empty Description gives the localized AlarmDescription text, followed by a 1-based
        /// number only when there is more than one alarm. Example: iAlarm 2 of 3 gives
        /// "&lt;text&gt; 3".
        /// </summary>
        public static string GetAlarmDescription(int iAlarm, bool bWithTime)
        {
            string description = string.Empty;
            if (AppState.GetSettings().Alarms[iAlarm].Description.Length == 0)
            {
                if (AppState.GetSettings().Alarms.Count > 1)
                {
                    description = string.Format("{0} {1}", AppState.GetStrings().AlarmDescription, (iAlarm + 1).ToString());
                }
                else
                {
                    description = string.Format("{0}", AppState.GetStrings().AlarmDescription);
                }
            }
            else
            {
                description = AppState.GetSettings().Alarms[iAlarm].Description.ToString();
            }

            if (!bWithTime)
            {
                return description;
            }

            int length = description.Length;
            string myDesc;
            // With the time requested, the label is cut to its first 13 characters and then put
            // into the AlarmSettings format string as {0}, with the alarm time as {1}. Example:
            // "Early morning run" becomes "Early morning".
            if (length > 13)
            {
                length = 13;
                myDesc = description.Substring(0, length);
            }
            else
            {
                myDesc = description.ToString(); ;
            }

            return string.Format(AppState.GetStrings().AlarmSettings, myDesc.ToString(), AppState.GetSettings().Alarms[iAlarm].AlarmTime);
        }

        /// <summary>
        /// True when the first address resolved for the device's own host name differs, as text,
        /// from 127.0.0.1. Only that first address is checked, and any failure, including an empty
        /// address list, gives false.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                bool Connected = false;
                try
                {
                    IPHostEntry IPHE = Dns.GetHostEntry(Dns.GetHostName());
                    string IPA = IPHE.AddressList[0].ToString();

                    Connected = IPA != IPAddress.Parse("127.0.0.1").ToString();
                }
                catch (Exception)
                {
                    Connected = false;
                }

                return Connected;
            }
        }

        /// <summary>
        /// Both catch blocks fall back to the full defaults. The rest of the method then runs the
        /// same way for loaded and default settings.
        /// </summary>
        public static ApplicationSettings Load()
        {
            string myErrMsg = string.Empty;
            if (!Directory.Exists(AppState.GetApplicationPath()))
            {
                Directory.CreateDirectory(AppState.GetApplicationPath());
            }

            ApplicationSettings myAppSet = null;


            StreamReader myStream = null;
            try
            {
                // A missing file raises FileNotFoundException, which is an IOException, so a first
                // run lands in the first catch and starts from defaults.
                myStream = new StreamReader(ApplicationDataFile);
                XmlSerializer myXmlSerializer = new XmlSerializer(typeof(ApplicationSettings));
                myAppSet = (ApplicationSettings)myXmlSerializer.Deserialize(myStream);
            }
            catch(IOException e)
            {
                myErrMsg = string.Format("Exception IO: {0}", e.Message.ToString());
                myAppSet = new ApplicationSettings();
                myAppSet = Initialize();
            }
            catch (Exception e)
            {
                myErrMsg = string.Format("Exception: {0}", e.Message.ToString());
                myAppSet = new ApplicationSettings();
                myAppSet = Initialize();
            }
            finally
            {
                if (myStream != null)
                {
                    myStream.Close();
                }

                DisposeExtensions.DisposeIfNeeded(myStream);
            }

            if (myErrMsg.Length > 0)
            {
                Logger.ErrorCount++;
                
                // When StringConstants.EmptyText is non-empty, the reset is only logged; otherwise
                // a warning dialog is shown and blocks until it is dismissed.
                if (StringConstants.EmptyText.Length != 0)
                {
                    Logger.LogWarning("Settings file couldn`t be read. Settings file will be reset to factory defauls.");
                }
                else
                {
                    MessageBox.Show(AppState.GetStrings().xResetSettings, AppState.NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }

                // Makes SaveValues return true until the next Save runs.
                _SaveValues = true;
                Logger.LogWarning(string.Format("Error on load file: {0}.", myErrMsg.ToString()));
                Logger.LogWarning(string.Format("Settings file: {0}", ApplicationDataFile));
                Logger.LogWarning(string.Format("Reinstall {0} application if error persists.", AppState.ProductName));

                Logger.ErrorCount--;
            }

            // Default alarms have an empty ThemeFolder, so after a reset every alarm is repaired
            // here.
            for (int i = 0; i < myAppSet.Alarms.Count; i++)
            {
                if (
                    String.IsNullOrEmpty(myAppSet.Alarms[i].ThemeFolder) ||
                    myAppSet.Alarms[i].ThemeFolder.Length == 0 ||
                    !Directory.Exists(AppState.GetSkinPath() + @"\" + myAppSet.Alarms[i].ThemeFolder)
                )
                {
                    // The first choice is a CHELF folder under the skin path. Otherwise the name
                    // of the first subdirectory that Directory.GetDirectories returns is used,
                    // keeping only the part after the last backslash. With no subdirectories,
                    // ThemeFolder is left unchanged.
                    if (Directory.Exists(AppState.GetSkinPath() + @"\" + "CHELF"))
                    {
                        myAppSet.Alarms[i].ThemeFolder = "CHELF";
                    }
                    else
                    {
                        string[] mySubDirectories = Directory.GetDirectories(AppState.GetSkinPath());
                        if (mySubDirectories.Length > 0)
                        {
                            myAppSet.Alarms[i].ThemeFolder = mySubDirectories[0].Substring(mySubDirectories[0].LastIndexOf(@"\") + 1);
                        }
                    }
                }
            }

            return myAppSet;
        }

        /// <summary>
        /// Check if internet is really available
        /// </summary>
        public bool IsReallyConnected()
        {
            WebRequest request = null;
            HttpWebResponse response = null;
            Stream strm = null;
            StreamReader reader = null;
            
            string status = string.Empty;
            bool boConnectionExists = false;
           
            try
            {
                request = WebRequest.Create("http://connection-check.example/status/?status");                
                response = (HttpWebResponse)request.GetResponse();
                strm = response.GetResponseStream();
                reader = new StreamReader(strm);
                status = reader.ReadToEnd();
                boConnectionExists = status.Trim().ToLower().Equals("success");
            }
            catch
            {
                boConnectionExists = false;
            }
            finally
            {
                // Closes the reader, stream and response in reverse order of opening; each step is
                // skipped if that object was never created.
                if (reader != null)
                {
                    reader.Close();
                }
                DisposeExtensions.DisposeIfNeeded(reader);
                if (strm != null)
                {
                    strm.Close();
                }
                DisposeExtensions.DisposeIfNeeded(strm);
                if (response != null)
                {
                    response.Close();
                }
                DisposeExtensions.DisposeIfNeeded(response);
            }
            
            return boConnectionExists;
        }

        /// <summary>
        /// Collects the file's values into AdvancedSettings by walking the XML tree; _NodeIndex starts at
        /// -3 for the walk.
        /// </summary>
        public static void GetAdvancedSettings()
        {
            _ReadSettings = true;
            // Starting at -3 makes RecurseXmlDocument reset _Entry on the root and skip the root,
            // Version and its text.
            _NodeIndex = -3;
            XmlDocument myXml = new XmlDocument();
            // With no resolver, external references in the file are not fetched during loading.
            myXml.XmlResolver = null;
            try
            {
                myXml.Load(ApplicationDataFile);

                // The list is replaced only after the file has loaded; if loading throws, the
                // previous AdvancedSettings stays.
                AppState.AdvancedSettings = new List<string>();
                RecurseXmlDocument(myXml.DocumentElement);
            }
            catch (Exception e)
            {
                Logger.LogExceptionAndShow(e, e.Message.ToString(), ApplicationDataFile);
            }
        }

        public static void SetAdvancedSettings()
        {
            // Write mode: values come from AdvancedSettings by position, so the list should come
            // from a GetAdvancedSettings call on a file with the same layout.
            _ReadSettings = false;
            _NodeIndex = -3;
            XmlDocument myXml = new XmlDocument();
            myXml.XmlResolver = null;
            try
            {
                myXml.Load(ApplicationDataFile);
                RecurseXmlDocument(myXml.DocumentElement);
                // The file is overwritten only if the load and the whole walk finished without an
                // exception.
                myXml.Save(ApplicationDataFile);
            }
            catch (Exception e)
            {
                Logger.LogExceptionAndShow(e, e.Message.ToString(), ApplicationDataFile);
            }
        }

        /// <summary>
        /// Walks the file's nodes in order and counts them in _NodeIndex, so the root and the Version
        /// element with its text come before 0; from there each element that holds only a value
        /// is one entry "Parent.Name=Value". Reading adds the entries to AdvancedSettings, writing
        /// puts each entry's value back into its element.
        /// </summary>
        private static void RecurseXmlDocument(XmlNode node)
        {
            // A value element has no children or a single text child. Example:
            // <SnoozeMinutes>2</SnoozeMinutes> and an empty <Description /> are values; <Alarm>
            // with several children is not.
            bool isValue = node.NodeType == XmlNodeType.Element && (node.ChildNodes.Count == 0 || (node.ChildNodes.Count == 1 && node.FirstChild.NodeType == XmlNodeType.Text));
            if (_NodeIndex == -3)
            {
                _Entry = 0;
            }
            // Trace: the root moves _NodeIndex from -3 to -2, Version to -1 and its text to 0, so
            // Interface is entry 0. Each value element with text then advances _NodeIndex by two
            // but _Entry by one.
            if (_NodeIndex >= 0 && isValue)
            {
                if (_ReadSettings)
                {
                    // Gives entries such as "Interface=0" for top-level elements and
                    // "Alarm.SnoozeMinutes=2" inside an alarm.
                    AppState.AdvancedSettings.Add(_ParentKey + node.Name + "=" + node.InnerText);
                }
                else if (_Entry < AppState.AdvancedSettings.Count)
                {
                    // Entries past the end of the list are skipped, so those elements keep their
                    // current text.
                    string entry = AppState.AdvancedSettings[_Entry];
                    // The value is everything after the first '='. Element names cannot contain
                    // '=', so a value such as "a=b" is written back whole.
                    node.InnerText = entry.Substring(entry.IndexOf('=') + 1);
                }
                _Entry++;
            }
            _NodeIndex++;
            // Saved here and restored after the children, so elements after an <Alarm> get the
            // outer prefix back.
            string parentKey = _ParentKey;
            // The root is excluded because its parent is the document itself. Text nodes also set
            // a prefix, but they have no children, so it is restored at once.
            if (!isValue && node.ParentNode != node.OwnerDocument)
            {
                _ParentKey = node.Name + ".";
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                RecurseXmlDocument(child);
            }
            _ParentKey = parentKey;
        }

        /// <summary>
        /// Serialized as each &lt;Alarm&gt; element under &lt;Settings&gt;; InitializeAlarmControl
        /// supplies the defaults for a new one.
        /// </summary>
        public class AlarmControl : ICloneable
        {
            public AlarmControl()
            {
            }

            /// <summary>
            /// Type is written as an XML attribute, not a child node, so RecurseXmlDocument, which
            /// walks only ChildNodes, never lists it.
            /// </summary>
            [XmlAttribute("Type")]
            public string Type { get; set; }
            public int Status { get; set; }
            public string Description { get; set; }
            public DateTime AlarmTime { get; set; }
            public string RepeatOn { get; set; }

            public int AlarmMode { get; set; }
            public string AlarmBackgroundFile { get; set; }
            public string AlarmSoundFile { get; set; }
            public int AlarmVolumeLevel { get; set; }
            public bool AlarmVibrate { get; set; }
            
            public int WakeUpMode { get; set; }
            public string WakeUpBackgroundFile { get; set; }
            public string WakeUpSoundFile { get; set; }
            public int WakeUpVolumeLevel { get; set; }
            public bool WakeUpVibrate { get; set; }

            public string ThemeFolder { get; set; }
            public int SnoozeMinutes { get; set; }
            public int PhaseMinutes { get; set; }
            
            public string ApplicationsToTimeOut { get; set; }

            /// <summary>
            /// InitializeAlarmControl does not set this value, so it starts null.
            /// </summary>
            public string StoppedAt { get; set; }

            public object Clone()
            {
                // Every member is a value type or a string, so this shallow copy can be changed
                // without affecting the original.
                return this.MemberwiseClone();
            }
        }
    }
}
