/*
 * Supplies every user-visible string of the application as public fields whose defaults come from
 * StringTable, and lets a culture-specific XML file override them. TextsFile picks that file once
 * per process and caches the choice. It prefers a name built from the culture name, then one built
 * from the LCID, then a default path. Load deserializes the chosen file; on any failure it returns
 * a fresh instance with built-in defaults, reports the error and raises a static flag that
 * SaveValues exposes. Save writes the current instance back to the same path and lowers that flag.
 */
namespace SleepSense
{
    using System;
    using System.Windows.Forms;
    using System.IO;
    using System.Xml.Serialization;
    using System.Globalization;
    using Microsoft.WindowsCE.Forms;
    using Microsoft.WindowsMobile.Status;
    using System.Security.Cryptography;
    using EvreRex.TransparentControls;
    using mirabyte.Mobile.TouchControls;

    /// <summary>
    /// Every public instance field is a plain string, which lets XmlSerializer round-trip the whole
    /// object; the static members (_SaveValues, _File, TextsFile) are not part of the serialized
    /// data.
    /// </summary>
    public class ApplicationTexts
    {
        /// <summary>
        /// XmlSerializer requires this public parameterless constructor and calls it during Load.
        /// The field initializers and the version stamp therefore run first, and only elements
        /// present in the file overwrite them, so texts missing from an older file keep their
        /// StringTable defaults.
        /// </summary>
        public ApplicationTexts()
        {
            Version = AppState.GetCurrentVersion();
        }
        /// <summary>
        /// Serialized like the texts, so after Load it holds the version written in the file
        /// whenever the file has a Version element, replacing the value the constructor set; Save
        /// writes the current value back.
        /// </summary>
        public string Version;

        #region Default texts in application
        /// <summary>
        /// Each initializer runs on every construction, including the one XmlSerializer performs
        /// inside Load, so StringTable is consulted for all these keys even when a texts file
        /// supplies every value.
        /// </summary>
        public string Title = StringTable.Get(746942069);
        public string EmailAddressSupport = StringTable.Get(746942052);
        public string Exit = StringTable.Get(746942026);

        public string Previous = StringTable.Get(746940863);
        public string Next = StringTable.Get(746939251);
        
        public string License = StringTable.Get(746939687);
        public string Menu = StringTable.Get(746940844);
        public string Export = StringTable.Get(746940833);

        public string Start = StringTable.Get(746940253);
        public string Default = StringTable.Get(746945053);
        public string OnOff = StringTable.Get(746940820);
        public string YesNo = StringTable.Get(746940811);

        public string BtnTest = StringTable.Get(746940926);
        public string BtnClose = StringTable.Get(746940915);
        public string BtnStop = StringTable.Get(746940241);
        public string BtnHome = StringTable.Get(746940903);
        public string BtnOK = StringTable.Get(746940888);
        public string BtnCancel = StringTable.Get(746940883);
        public string BtnSave = StringTable.Get(746940870);
        public string BtnBack = StringTable.Get(746940731);
        public string BtnSet = StringTable.Get(746940716);
        public string BtnSleep = StringTable.Get(746940710);
        public string BtnSleepTimer = StringTable.Get(746940698);
        public string Add = StringTable.Get(746940677);
        public string NotActiveActive = StringTable.Get(746940799);
        
        // Questions:
        public string qUseEmailAccount = StringTable.Get(746940775);
        public string qFromStartMenu = StringTable.Get(746940739);
        public string qAdvancedSettings = StringTable.Get(746940555);
        public string qRemoveLogFiles = StringTable.Get(746940542);
        public string qCancelChanges = StringTable.Get(746940496);
        public string qSaveChanges = StringTable.Get(746941359);
        public string qResetToDefaultSettings = StringTable.Get(746941320);
        public string qResetToDefaultAlarmSettings = StringTable.Get(746941398);
        public string qDisableSensor = StringTable.Get(746941203);
        public string qSenSorIsDisabled = StringTable.Get(746941092);
        public string qDeleteXML = StringTable.Get(746940967);
        public string qRemoveBadFile = StringTable.Get(746941039);
        public string qRemoveAverage = StringTable.Get(746919336);
        public string qRemoveFiles = StringTable.Get(746919208);
        public string qRemoveAlarm = StringTable.Get(746919284);
        public string qLogFileisLarge = StringTable.Get(746919244);
        public string qSupportEmailLargeFile = StringTable.Get(746919155);

        public string Instructions = StringTable.Get(746918997);
        public string SubInstructions = StringTable.Get(746918982);
        /// <summary>
        /// Several fields share a key with another field, as Test does with BtnTest here, so they
        /// start with identical text but remain separate XML elements that a texts file can
        /// translate differently.
        /// </summary>
        public string Test = StringTable.Get(746940926);
        public string SubTest = StringTable.Get(746919851);
        public string Alarm = StringTable.Get(746939836);
        public string AlarmSettings = StringTable.Get(746919817);
        public string DisplayTime = StringTable.Get(746919930);
        public string DisplayDate = StringTable.Get(746919918);
        public string SubAlarmSettings = StringTable.Get(746919906);
        public string Statistics = StringTable.Get(746919878);
        public string NoSignature = StringTable.Get(746919739);
        public string NoSerial = StringTable.Get(746919788);
        public string OptionInVersion = StringTable.Get(746919584);
        public string OneAlarm = StringTable.Get(746919622);
        public string SubStatistics = StringTable.Get(746918329);
        public string Settings = StringTable.Get(746945103);
        public string SubSettings = StringTable.Get(746918302);
        public string Preview = StringTable.Get(746918274);
        public string TypeHere = StringTable.Get(746918384);
        public string NotApplicable = StringTable.Get(746918370);
        public string Random = StringTable.Get(746918356);
        public string SystemLevel = StringTable.Get(746918347);
        public string Alarms = StringTable.Get(746918206);
        public string Description = StringTable.Get(746918189);
        public string AlarmDate = StringTable.Get(746918175);
        public string AlarmTime = StringTable.Get(746918160);
        public string RepeatOn = StringTable.Get(746918149);
        public string AlarmBackgroundImage = StringTable.Get(746918264);
        public string AlarmSoundFile = StringTable.Get(746940265);
        public string AlarmVolume = StringTable.Get(746918252);
        public string AlarmVibrate = StringTable.Get(746918243);
        public string OneTimeAlarm = StringTable.Get(746918225);
      
        public string WakeUpBackgroundImage = StringTable.Get(746918076);
        public string WakeUpSoundFile = StringTable.Get(746918056);
        public string WakeUpVolume = StringTable.Get(746918036);
        public string WakeUpVibrate = StringTable.Get(746918019);
        public string Theme = StringTable.Get(746918121);
        public string SnoozeTime = StringTable.Get(746918109);
        public string PhaseTime = StringTable.Get(746918095);
        public string Minutes = StringTable.Get(746917950);
        public string LowBatteryLevel = StringTable.Get(746917932);
        public string SensorAlwaysOn = StringTable.Get(746917905);
        public string DebugLogfile = StringTable.Get(746918009);
        public string TimeOut = StringTable.Get(746917988);
        public string VibrateLedNo = StringTable.Get(746917970);
     
        public string Automatic = StringTable.Get(746918846);
        public string GSensorID = StringTable.Get(746918830);
        public string PhonePlacementFaceDown = StringTable.Get(746918815);
        public string Interface = StringTable.Get(746918785);
        public string EasyAdvanced = StringTable.Get(746918897);
        public string GSensorAdjustment = StringTable.Get(746918877);
        public string GSensorSensitivityLevel = StringTable.Get(746918853);
        public string NoneRemoveSpikes = StringTable.Get(746918700);
        public string MenuItems = StringTable.Get(746918679);
        public string StartPage = StringTable.Get(746918658);
        /// <summary>
        /// Shares its key with BtnHome, just as StartPageTime below shares its key with AlarmTime.
        /// </summary>
        public string StartPageHome = StringTable.Get(746940903);
        public string StartPageTime = StringTable.Get(746918160);
        public string DebugDetailed = StringTable.Get(746918766);
        public string MyStorage = StringTable.Get(746918751);
        public string SelectAlarm = StringTable.Get(746918734);
        public string PowerUsage = StringTable.Get(746918587);
        public string NoChange = StringTable.Get(746918565);
        public string Level = StringTable.Get(746918549);
        public string TimeOutWithMovement = StringTable.Get(746918533);
        public string TurnAndShake = StringTable.Get(746918638);
        public string TurnOnly = StringTable.Get(746918613);
        public string ShakeOnly = StringTable.Get(746918597);
        public string AdvancedSettings = StringTable.Get(746918452);
        public string NotSupported = StringTable.Get(746918428);

        #region Instructions
        /// <summary>
        /// iTitle1 reuses the key of SubInstructions; each iTitleN is paired with the iPageN that
        /// follows it.
        /// </summary>
        public string iTitle1 = StringTable.Get(746918982);
        public string iPage1 = StringTable.Get(746918410);

        public string iTitle2 = StringTable.Get(746921098);
        public string iPage2 = StringTable.Get(746921210);

        public string iTitle3 = StringTable.Get(746921013);
        public string iPage3 = StringTable.Get(746920984);

        public string iTitle4 = StringTable.Get(746921641);
        public string iPage4 = StringTable.Get(746921627);

        public string iTitle5 = StringTable.Get(746921684);
        public string iPage5 = StringTable.Get(746921535);

        public string iTitle6 = StringTable.Get(746921598);
        public string iPage6 = StringTable.Get(746921577);
        #endregion Instructions

        public string FaceDownUp = StringTable.Get(746920448);
        
        #region Test
        public string tTitle1 = StringTable.Get(746920552);
        public string tPage1 = StringTable.Get(746920533);
        #endregion

        #region Bottom Control buttons
        /// <summary>
        /// Uses the same key as BtnSleep and Sleep, so all three begin with the same text.
        /// </summary>
        public string cTitle1 = StringTable.Get(746940710);
        public string cPage1a = StringTable.Get(746915828);
        public string cPage1b = StringTable.Get(746914213);
        #endregion

        #region Notifications
        public string nBatteryLow = StringTable.Get(746914048);
        public string nNoPowerLine = StringTable.Get(746914035);
        #endregion

        #region Error-
        public string xFileNotFound = StringTable.Get(746914452);
        public string xNoFilesInFolder = StringTable.Get(746914434);
        public string xRequireExit = StringTable.Get(746914522);
        public string xResetSettings = StringTable.Get(746945170);
        public string xResetTheme = StringTable.Get(746914329);
        public string xAlarmToFarWayAndSensor = StringTable.Get(746914418);
        public string xAlarmToFarWay = StringTable.Get(746917362);
        public string xNoSensorFound = StringTable.Get(746917240);
        public string xAlarmDidNotSound = StringTable.Get(746917083);
        #endregion

        #region Control Chars (could be used to modifify time format etc)
        /// <summary>
        /// Kept as ordinary serialized fields, so a texts file can replace these characters like
        /// any other text.
        /// </summary>
        public string cAlarmBlink = StringTable.Get(746916917);
        public string cWait = StringTable.Get(746916908);
        public string cPlus = StringTable.Get(746916903);
        public string cPercentage = StringTable.Get(746916895);
        public string cColon = StringTable.Get(746938204);
        public string cGreatherThen = StringTable.Get(746916887);
        public string cLeftParenThesis = StringTable.Get(746916879);
        public string cRightParenThesis = StringTable.Get(746935698);
        public string cSLeftBracket = StringTable.Get(746940090);
        public string cSRightBracket = StringTable.Get(746916871);
        #endregion

        #region Wait (time to wait before doing something else in ms)
        /// <summary>
        /// Although the region header speaks of milliseconds, these values are strings here and
        /// nothing in this class converts them to numbers.
        /// </summary>
        public string wSBracket = StringTable.Get(746916991);
        public string wParenThesis = StringTable.Get(746932467);
        public string wPercentage = StringTable.Get(746934784);
        #endregion

        #region Status on the side of the Home window
        /// <summary>
        /// Several status texts reuse keys of other fields: AlarmStatus and AlarmDescription with
        /// Alarm, WakeUp with WakeUpStatus, Sensor with SensorStatus, Detailed with DebugDetailed,
        /// and ListAlarmDate with Header.
        /// </summary>
        public string AlarmStatus = StringTable.Get(746939836);
        public string WakeUpStatus = StringTable.Get(746916979);
        public string SensorStatus = StringTable.Get(746916966);
        public string BtnTimer = StringTable.Get(746916949);
        public string SleepTimer = StringTable.Get(746940698);
        public string Snooze = StringTable.Get(746916937);
        public string CloseApplication = StringTable.Get(746917820);
        public string LowBattery = StringTable.Get(746917806);
        public string AlarmDescription = StringTable.Get(746939836);
        public string StartAlarm = StringTable.Get(746940253);
        public string None = StringTable.Get(746917784);
        public string Awake = StringTable.Get(746917773);
        public string Dreaming = StringTable.Get(746917761);
        public string DeepSleep = StringTable.Get(746917869);
        public string Header = StringTable.Get(746917843);
        public string TotalTime = StringTable.Get(746917680);
        public string AverageOverDays = StringTable.Get(746917657);
        public string Remove = StringTable.Get(746917634);
        public string Average = StringTable.Get(746917745);
        public string DataAndChart = StringTable.Get(746917735);
        public string Chart = StringTable.Get(746917714);
        public string WakeUp = StringTable.Get(746916979);
        public string Sleep = StringTable.Get(746940710);
        public string Sensor = StringTable.Get(746916966);
        public string Simulate = StringTable.Get(746917702);
        public string Detailed = StringTable.Get(746918766);
        public string Colors = StringTable.Get(746917559);
        public string Send = StringTable.Get(746917546);
        public string Zoom = StringTable.Get(746917535);
        public string ByEmail = StringTable.Get(746917520);
        public string ListAlarmDates = StringTable.Get(746917505);
        public string ListAlarmDate = StringTable.Get(746917843);
        public string SelectView = StringTable.Get(746917609);
        #endregion

        #region Email Values
        /// <summary>
        /// The only text not taken from StringTable: it stays empty unless a loaded texts file
        /// contains an EmailTo element.
        /// </summary>
        public string EmailTo = string.Empty;
        public string EmailSubject = StringTable.Get(746917589);
        public string EmailBody = StringTable.Get(746917419);
        #endregion
        #endregion Default texts in application

        #region every beads here
        public string About = StringTable.Get(746916248);
        public string Distribution = StringTable.Get(746916312);
        public string Development = StringTable.Get(746916293);
        public string SpecialThanks = StringTable.Get(746916151);
        public string SoundsGraphics = StringTable.Get(746916130);
        public string SupportHelp = StringTable.Get(746916100);
        public string AboutSupportHelp = StringTable.Get(746916205);
        public string SupportEmail = StringTable.Get(746915999);
        public string AboutSupportEmail = StringTable.Get(746915979);
        public string qUnInstallPersonalData = StringTable.Get(746916037);
        #endregion

        #region Load
        /// <summary>
        /// Static, so it is shared by all instances and kept between calls: it is set by a failed
        /// Load, cleared at the start of Save, and read through SaveValues. It starts false, so a
        /// successful first Load leaves it false.
        /// </summary>
        static bool _SaveValues = false;
        /// <summary>
        /// Empty means not yet resolved. Once TextsFile fills it, the path is reused for the life
        /// of the process, so a culture change after the first access does not pick a different
        /// file.
        /// </summary>
        private static string _File = string.Empty;
        /// <summary>
        /// Static and get-only, so XmlSerializer ignores it; Save and Load both go through it and
        /// therefore read and write the same file.
        /// </summary>
        public static string TextsFile
        {
            get
            {
                if (_File.Length == 0)
                {
                    string id;
                    string cultureName;
                    // Example: for a current culture of de-DE the two candidates are built from
                    // "de-DE" and from its LCID "1031", using the same format string together with
                    // the application path.
                    CultureInfo ci = CultureInfo.CurrentCulture;
                    id = ci.LCID.ToString();
                    cultureName = ci.Name.ToString();

                    // 1. check if a text file exists with the name:
                    Logger.LogInfo(string.Format(StringTable.Get(746942179), id, cultureName));
                    _File = string.Format(StringTable.Get(746942147), AppState.GetApplicationPath(), cultureName);
                    
                    if (File.Exists(_File) == false)
                    {
                        // 2. check if a text file exists with the name:
                        _File = string.Format(StringTable.Get(746942147), AppState.GetApplicationPath(), id);
                        // Only the two culture-based candidates are checked for existence. The
                        // default path that follows is used even if no file is there: Load then
                        // fails with an IOException and falls back to built-in texts, while Save
                        // would create the file at that path.
                        if (File.Exists(_File) == false)
                        {
                            // 3. check if the default file exists.
                            _File = string.Format(StringTable.Get(746941988), AppState.GetApplicationPath());
                        }
                    }
                    // Logged once per process, on the first resolution, whichever of the three
                    // candidates was chosen.
                    Logger.LogInfo(string.Format(StringTable.Get(746941965), _File));
                }
                // Later calls skip the lookup entirely because _File is no longer empty.
                return _File;
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// Serializes all public string fields of this instance, Version included, into TextsFile,
        /// overwriting what was there. Failures are logged and swallowed, so the caller gets no
        /// signal that the write did not happen.
        /// </summary>
        public void Save()
        {
            // Cleared before the write is attempted, so the flag is false afterwards even if
            // serialization throws.
            _SaveValues = false;
            StreamWriter uStreamWriter = null;
            XmlSerializer xmlObject = null;

            try
            {
                uStreamWriter = new StreamWriter(TextsFile);
                xmlObject = new XmlSerializer(typeof(ApplicationTexts));
                xmlObject.Serialize(uStreamWriter, this);
                // Close flushes the XML to disk; it sits inside try, so a flush error is caught
                // and logged the same way as a serialization error.
                uStreamWriter.Close();
            }
            catch (Exception ex)
            {
                Logger.LogExceptionDetails(ex, StringTable.Get(746915920));
            }
            finally
            {
                // Runs whether or not an exception occurred, so the writer is still passed to
                // DisposeIfNeeded when Serialize threw before Close was reached.
                DisposeExtensions.DisposeIfNeeded(uStreamWriter);
                DisposeExtensions.DisposeIfNeeded(xmlObject);
            }
        }
        #endregion

        #region SaveValues
        /// <summary>
        /// Reports the static flag: true after a Load that fell back to built-in texts, until the
        /// next Save clears it.
        /// </summary>
        public bool SaveValues()
        {
            return _SaveValues;
        }
        #endregion

        #region Load
        /// <summary>
        /// Always returns a usable instance: either the one deserialized from TextsFile or, after
        /// any exception, a new one holding the StringTable defaults. Errors never propagate to the
        /// caller; they are reported in the finally block.
        /// </summary>
        public static ApplicationTexts Load()
        {
            string message = string.Empty;
            ApplicationTexts uApplicationTextsObject = null;
            StreamReader uStreamReader = null;
            try
            {
                // A missing file throws FileNotFoundException here, which derives from IOException
                // and so lands in the first catch.
                uStreamReader = new StreamReader(TextsFile);
                XmlSerializer xmlObject = new XmlSerializer(typeof(ApplicationTexts));
                // Malformed or mismatched XML makes Deserialize throw InvalidOperationException,
                // which is handled by the general catch below rather than the IOException one.
                uApplicationTextsObject = (ApplicationTexts)xmlObject.Deserialize(uStreamReader);
            }
            catch (IOException ex)
            {
                // Both catches build the same default instance and differ only in the format used
                // for the logged message.
                uApplicationTextsObject = new ApplicationTexts();
                message = string.Format(StringTable.Get(746915905), ex.Message.ToString());
            }
            catch (Exception ex)
            {
                uApplicationTextsObject = new ApplicationTexts();
                message = string.Format(StringTable.Get(746916766), ex.Message.ToString());
            }
            finally
            {
                // message is set only in the catches, so this block runs only after a failure; the
                // reader cleanup after it runs in every case.
                if (message.Length > 0) // There was an error
                {
                    // Whether the error is only logged or shown to the user in a modal box depends
                    // on StringConstants.EmptyText being non-empty. Both paths then fall through
                    // to the same flag and logging below.
                    if (StringConstants.EmptyText.Length > 0)
                    {
                        Logger.LogInfo(StringTable.Get(746916853));
                    }
                    else
                    {
                        MessageBox.Show(StringTable.Get(746916853),
                AppState.NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    // Raised here so a caller can see through SaveValues that the returned texts
                    // came from defaults rather than from the file.
                    _SaveValues = true;
                    Logger.LogInfo(string.Format(StringTable.Get(746945701), message));
                    Logger.LogInfo(string.Format(StringTable.Get(746945225), AppState.GetApplicationPath()));
                }

                // The reader is null when the StreamReader constructor itself threw, for example
                // on a missing file. Otherwise it is closed and then passed to DisposeIfNeeded.
                if (uStreamReader != null)
                {
                    uStreamReader.Close();
                }
                DisposeExtensions.DisposeIfNeeded(uStreamReader);
            }
            // Returned only after finally has run, so any message box has already been dismissed
            // by the time the caller gets the instance.
            return uApplicationTextsObject;
        }
        #endregion
    }
}
