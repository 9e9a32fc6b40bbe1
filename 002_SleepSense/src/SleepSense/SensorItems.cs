/*
 * Keeps one night's time-stamped sensor readings for one alarm date, each with a phase value in
 * milliseconds and a text list of events, and saves or loads them as an XML file whose name is
 * built from that date. While XmlSerializer writes the object, the TotalTime and AverageTime
 * getters work out the summary text, and AverageTime may read earlier nights' files to form a
 * running average. Smooth makes a moving-average copy of the readings. GetItmFellASleep and
 * GetItmLastPeak only accept data marked as smoothed through RecalculatedTo, and AddMarkers joins
 * them to write sleep, peak and wake-up markers into each reading's event text. InitXML and
 * LoadXML decide what to do when a file for the same date already exists.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Threading;
using SleepSense;

#endregion

namespace SleepSense
{
    // https://stackoverflow.com/questions/1072630/how-to-serialize-collections-in-xml-using-xmlserializer
    [XmlRootAttribute("SensorItems")]
    public class SensorItems
    {
        /// <summary>
        /// One reading: its time, its phase value, and the events attached to it.
        /// </summary>
        public class SensorItem
        {
            /// <summary>
            /// Starts at DateTime.MinValue, so a reading whose time was never set compares earlier
            /// than any real time.
            /// </summary>
            DateTime _Period = DateTime.MinValue;
            public SensorItem()
            {
            }

            /// <summary>
            /// Each read forces the kind to Unspecified and stores it back, so the XML is written
            /// with no time-zone offset and comparisons ignore the kind the value was set with.
            /// </summary>
            public DateTime Period { get { _Period = DateTime.SpecifyKind(_Period, DateTimeKind.Unspecified); return _Period;} set { this._Period = value; } }
            public int Phase { get; set; }

            /// <summary>
            /// Holds several event names in one string, which AddMarkers edits with
            /// StringExtensions.AppendListItem and RemoveListItemOrDefault. It can be null, and
            /// AddMarkers checks for that before removing names.
            /// </summary>
            public string Event { get; set; }

            // the phase in sec
            public float PhaseInSec
            {
                get
                {
                    // Divides by 1000.0f, so a Phase of 1500 gives 1.5.
                    return Phase / 1000.0f;
                }
            }

            public override string ToString()
            {
                return string.Format("T:{0} P:{1} E:{2}", this.Period, this.Phase, this.Event);
            }
        }

        public SensorItems() // needed for serialization
        {
            this._CalcAverageTimeSpan = false;
            // A loaded file's own Version replaces this value, because XmlSerializer sets the
            // properties after this constructor runs.
            Version = AppState.GetCurrentVersion();    // For XML/File Version control

            this._StartTime = DateTime.MinValue;
            this._EndTime = DateTime.MinValue;
            this._AlarmTime = DateTime.MinValue;
            this._TotalTimeInHoursMinutes = string.Empty;
            this._AverageTimeInHoursMinutes = string.Empty;
            this._AveragePer = 0;
            this._MeanPhaseInMs = 0;

            this.Entries = new List<SensorItem>();
        }

        /// <summary>
        /// The alarm time given here fixes FileNameXML and FileNamePNG, and it is the day that
        /// CalcAverageTimeSpan counts back from.
        /// </summary>
        public SensorItems(DateTime dtAlarmTime)
        {
            this._CalcAverageTimeSpan = false;
            Version = AppState.GetCurrentVersion();    // For XML/File Version control

            this._StartTime = DateTime.MinValue;
            this._EndTime = DateTime.MinValue;
            this._AlarmTime = dtAlarmTime;
            this._TotalTimeInHoursMinutes = string.Empty;
            this._AverageTimeInHoursMinutes = string.Empty;
            this._AveragePer = 0;
            this._MeanPhaseInMs = 0;

            this.Entries = new List<SensorItem>();
        }

        /// <summary>
        /// One-shot flag. SaveAsXML sets it, and the next read of AverageTime clears it and runs
        /// CalcAverageTimeSpan once.
        /// </summary>
        bool _CalcAverageTimeSpan = false;
        /// <summary>
        /// Results left by CalcTotalTimeSpan and CalcAverageTimeSpan. The XML holds only their text
        /// forms.
        /// </summary>
        TimeSpan _TotalTimeSpan;
        TimeSpan _AverageTimeSpan;
        /// <summary>
        /// Zero means not smoothed, and GetItmFellASleep and GetItmLastPeak throw in that case.
        /// Smooth raises it on whichever object it returns. As a public field it is also written to
        /// the XML.
        /// </summary>
        public int RecalculatedTo;

        // https://stackoverflow.com/questions/1584660/whats-the-xml-declaration-version-for-utf-16
        // XML encoding="utf-16"
        [XmlElement("Version")]
        public string Version { get; set; }             // For XML/File Version control

        DateTime _StartTime = DateTime.MinValue;
        /// <summary>
        /// Forces Unspecified kind on read, the same way SensorItem.Period does.
        /// </summary>
        public DateTime StartTime { get { _StartTime = DateTime.SpecifyKind(_StartTime, DateTimeKind.Unspecified); return _StartTime; } set { this._StartTime = value; } }

        DateTime _EndTime = DateTime.MinValue;
        public DateTime EndTime { get { _EndTime = DateTime.SpecifyKind(_EndTime, DateTimeKind.Unspecified); return _EndTime; } set { this._EndTime = value; } }

        DateTime _AlarmTime = DateTime.MinValue;
        public DateTime AlarmTime { get { _AlarmTime = DateTime.SpecifyKind(_AlarmTime, DateTimeKind.Unspecified); return _AlarmTime; } set { this._AlarmTime = value; } }

        string _TotalTimeInHoursMinutes = string.Empty;
        /// <summary>
        /// Every read first runs CalcTotalTimeSpan, so serializing writes the duration for the
        /// current StartTime and EndTime. A value set here only lasts until the next read.
        /// </summary>
        public string TotalTime { get { this.CalcTotalTimeSpan(); return _TotalTimeInHoursMinutes; } set { _TotalTimeInHoursMinutes = value; } }

        string _AverageTimeInHoursMinutes = string.Empty;
        /// <summary>
        /// Runs the average search only once after SaveAsXML(true). Otherwise it returns the stored
        /// text, which may come from a loaded file or an earlier run.
        /// </summary>
        public string AverageTime { get { if (this._CalcAverageTimeSpan) { this._CalcAverageTimeSpan = false; this.CalcAverageTimeSpan(); } return _AverageTimeInHoursMinutes;} set { _AverageTimeInHoursMinutes = value; } }

        int _AveragePer = 0;
        /// <summary>
        /// Number of nights in the current average: the earlier file's count plus one, or 2 for a
        /// file in the old format. It stays 0 when no earlier night qualifies.
        /// </summary>
        public int AveragePer { get { return _AveragePer; } set { _AveragePer = value; } }

        float _MeanPhaseInMs = 0;
        /// <summary>
        /// When ToLastPeakXaxisInMinutes is 0, reads return half of the stored value. A stored 300
        /// reads as 150, and that halved value is what GetItmFellASleep and GetItmLastPeak use as
        /// the threshold.
        /// </summary>
        public float MeanPhaseInMs { get { if (AppState.GetSettings().ToLastPeakXaxisInMinutes == 0) return _MeanPhaseInMs / 2; else return _MeanPhaseInMs; } set { _MeanPhaseInMs = value; } }

        /// <summary>
        /// XmlElement on the list writes each reading as its own SensorItem element directly under
        /// the root, with no wrapper element.
        /// </summary>
        [XmlElement("SensorItem")]
        public List<SensorItem> Entries { get; set; }

        /// <summary>
        /// Searches from the newest reading back to the oldest, so when times repeat the latest
        /// match is returned. When nothing matches in a non-empty list, the last reading is logged
        /// and null is returned.
        /// </summary>
        public SensorItem Find(DateTime dtPeriod)
        {
            if (this.Entries.Count > 0)
            {
                for (int i = this.Entries.Count - 1; i >= 0; i--)
                {
                    if (this.Entries[i].Period == dtPeriod)
                        return this.Entries[i];
                }
                Logger.LogWarning(string.Format("SensorItems.Find():{0} Phase:{1} - {2}", this.Entries[this.Entries.Count - 1].Period, this.Entries[this.Entries.Count - 1].Phase, this.Entries[this.Entries.Count - 1].Event));
            }

            return null;
        }

        /// <summary>
        /// Starts from 0, so an empty list or all non-positive phases give 0.
        /// </summary>
        public int MaximumPhaseInMs
        {
            get
            {
                int max = 0;
                foreach (SensorItem si in this.Entries)
                {
                    if (si.Phase > max)
                        max = si.Phase;
                }

                return max;
            }
        }

        public static DateTime GetDate(DateTime dtValue)
        {
            // Keeps only the calendar date: 2015-03-04 22:47:35 becomes 2015-03-04 00:00:00.
            return new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, 0, 0, 0);
        }

        public static DateTime GetDateTimeMinute(DateTime dtValue)
        {
            // Drops the seconds: 22:47:35 becomes 22:47:00. The new value has Unspecified kind and
            // no sub-second part.
            return new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, dtValue.Hour, dtValue.Minute, 0);
        }

        public string FileNameXML
        {
            // The data path text is joined straight to the yyMMdd date of the alarm, with no
            // separator added. CalcAverageTimeSpan builds the same pattern for earlier dates.
            get { return string.Format("{0}{1:yyMMdd}_SensorDailyItemsXML.{2}.xml", AppState.DataPath(), this._AlarmTime, AppState.AppNameWithBits); }
        }

        public string FileNamePNG
        {
            get { return string.Format("{0}{1:yyMMdd}_SensorDailyItemsXML.{2}.png", AppState.DataPath(), this._AlarmTime, AppState.AppNameWithBits); }
        }

        /// <summary>
        /// Makes sure the data folder exists, then removes the image file. It returns true on every
        /// path, including when the second try made after a failure also fails.
        /// </summary>
        public bool DeleteExistingFileNamePNG()
        {
            try
            {
                if (!System.IO.Directory.Exists(AppState.DataPath()))
                    System.IO.Directory.CreateDirectory(AppState.DataPath());

                if (System.IO.File.Exists(this.FileNamePNG))
                {
                    System.IO.File.Delete(this.FileNamePNG);
                }
            }
            catch (Exception ex)
            {
                // The first failure is logged and handed to WaitAndDeleteExistingFileNamePNG for
                // one more try.
                Logger.LogWarning(string.Format("DeleteExistingFileNamePNG() deletion failed: '{0}' of '{1}'. Will try again.", ex.Message.ToString(), this.FileNamePNG));
                WaitAndDeleteExistingFileNamePNG();
                return true;
            }
            
            return true;
        }

        /// <summary>
        /// Lets the UI process messages for about 200 short sleeps, forces a full garbage
        /// collection and finalizers, repeats both steps once, and then tries the delete one more
        /// time. A failure then is only logged.
        /// </summary>
        public void WaitAndDeleteExistingFileNamePNG()
        {
            Logger.LogWarning(string.Format("WaitAndDeleteExistingFileNamePNG(): '{0}'", this.FileNamePNG));
            // on a very slow system (Samsung SIII) the deletion can generate errors, even when memorystreams are closed.
            for (int i = 0; i < 200; i++)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            // Collecting and running finalizers can release file handles still held by streams
            // that are unreferenced but not yet finalized.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            for (int i = 0; i < 200; i++)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try
            {
                if (System.IO.File.Exists(this.FileNamePNG))
                {
                    System.IO.File.Delete(this.FileNamePNG);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("WaitAndDeleteExistingFileNamePNG() deletion failed: '{0}' of '{1}' - Must continue anyway", ex.Message.ToString(), this.FileNamePNG));
            }
        }

        /// <summary>
        /// Unlike the image version, a failure here is reported with the error shown and returns
        /// false. There is no second try.
        /// </summary>
        public bool DeleteExistingFileNameXML()
        {
            try
            {
                if (!System.IO.Directory.Exists(AppState.DataPath()))
                    System.IO.Directory.CreateDirectory(AppState.DataPath());

                if (System.IO.File.Exists(this.FileNameXML))
                {
                    System.IO.File.Delete(this.FileNameXML);
                }
            }
            catch (Exception ex)
            {
                // Passes the error text and file name as format arguments to the logger.
                Logger.LogExceptionAndShowFormatted(ex, "DeleteExistingFileNameXML() deletion failed: '{0}' of '{1}'.", ex.Message.ToString(), this.FileNameXML);
                return false;
            }

            return true;
        }

        public float MaximumPhaseInSec
        {
            get
            {
                return this.MaximumPhaseInMs / 1000.0f;
            }
        }

        /// <summary>
        /// Clears the old result first, so an EndTime before StartTime leaves an empty string and a
        /// zero span.
        /// </summary>
        public void CalcTotalTimeSpan() 
        {
            _TotalTimeInHoursMinutes = string.Empty;
            _TotalTimeSpan = TimeSpan.Zero;
            // The >= test also lets equal times through, which gives a zero span and so no text.
            if (this.EndTime >= this.StartTime)
            {
                _TotalTimeSpan = this.EndTime - this.StartTime;

            }
            // Only the Hours and Minutes parts are shown: a span of 7:45 gives "7 h: 45 min", and
            // days are not included.
            if (_TotalTimeSpan.Ticks > 0)
                _TotalTimeInHoursMinutes = string.Format("{0} h: {1} min", _TotalTimeSpan.Hours, _TotalTimeSpan.Minutes);
        }

        /// <summary>
        /// Walks back one day at a time from the day before the alarm and looks for the newest
        /// earlier night file that can be read and long enough. It then merges that night's stored
        /// average with tonight's duration, and stops at the first such file or at a boundary.
        /// </summary>
        public void CalcAverageTimeSpan()
        {
            _AveragePer = 0;
            _AverageTimeInHoursMinutes = string.Empty;
            _AverageTimeSpan = TimeSpan.Zero;
            string sValue = string.Empty;
            bool bFinished = false;
            int iDaysAverage = 0;
            double dAverageFromFile = 0;
            // Refreshes _TotalTimeSpan. The check below compares only its Hours part with the
            // minimum, so 6 h 59 min counts as 6.
            CalcTotalTimeSpan();
            // must sleep at least minaverage hours
            if (_TotalTimeSpan.Hours >= AppState.GetSettings().MinimalSleepTimeForAverageInHours)
            {
                if (!System.IO.Directory.Exists(AppState.DataPath()))
                    System.IO.Directory.CreateDirectory(AppState.DataPath());
                // -1 is the night before the alarm date. Each pass lowers it by one, and the loop
                // ends after -31.
                int iLastDays = -1;
                while (!bFinished)
                {
                    iDaysAverage = 0;
                    dAverageFromFile = 0;
                    // Boundary rules. Setting 1 stops when it reaches the culture's first day of
                    // the week, which is never read, so with Monday first and a Wednesday alarm
                    // only Tuesday is checked. Setting 2 stops when the earlier date falls in
                    // another month. Any other value allows up to 31 days.
                    DateTime dtNewAlarm = this._AlarmTime.AddDays(iLastDays);
                    if (AppState.GetSettings().CalculateAveragePer == 1)
                    {
                        if (dtNewAlarm.DayOfWeek == Thread.CurrentThread.CurrentUICulture.DateTimeFormat.FirstDayOfWeek)
                            break;
                    }
                    else if (AppState.GetSettings().CalculateAveragePer == 2)
                    {
                        // month
                        if (dtNewAlarm.Month != this._AlarmTime.Month)
                            break;
                    }
                    else if (iLastDays < -31)
                        break;

                    // This must build the same text as FileNameXML for the earlier alarm time.
                    string sFileName = string.Format("{0}{1:yyMMdd}_SensorDailyItemsXML.{2}.xml", AppState.DataPath(), dtNewAlarm, AppState.AppNameWithBits);
                    // Files that are missing are passed over, and the search moves on to the day
                    // before.
                    try
                    {
                        if (System.IO.File.Exists(sFileName))
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, loading does not fetch any external DTD or entity
                            // the file refers to.
                            doc.XmlResolver = null;
                            doc.Load(sFileName);
                            TimeSpan loadTotalTimeSpan = TimeSpan.Zero;

                            DateTime loadStart = DateTime.MinValue;
                            DateTime loadEnd = DateTime.MinValue;
                            XmlNode xmlNode;
                            int iValidate = 0;
                            // iValidate counts usable fields: AverageTime and a positive
                            // AveragePer each add 1, and StartTime and EndTime each add 1. A
                            // missing start or end sets it to -10, so it can then reach neither 2
                            // nor 4.
                            xmlNode = doc.SelectSingleNode("/SensorItems/AverageTime");
                            if (xmlNode != null)
                            {
                                if (!string.IsNullOrEmpty(xmlNode.InnerText))
                                {
                                    sValue = xmlNode.InnerText;
                                    if (sValue.Length >= 5)
                                    {
                                        // The text before the first colon is read as hours and the
                                        // text after it as minutes, without their units, so
                                        // "7 h: 30 min" (as written below) and the old "07:30"
                                        // become 7 * 60 + 30 = 450 minutes. A value it cannot
                                        // parse throws and ends in the catch below.
                                        int iPos = sValue.IndexOf(":");
                                        dAverageFromFile = int.Parse(sValue.Substring(0, iPos).Replace("h", string.Empty)) * 60;       // hours
                                        dAverageFromFile += int.Parse(sValue.Substring(iPos + 1).Replace("min", string.Empty));             // minutes
                                        if (dAverageFromFile >= 0)
                                            iValidate++;
                                    }
                                }
                            }
                            // AveragePer holds how many nights the earlier file's average already
                            // covers.
                            xmlNode = doc.SelectSingleNode("/SensorItems/AveragePer");
                            if (xmlNode != null)
                            {
                                if (!string.IsNullOrEmpty(xmlNode.InnerText))
                                {
                                    sValue = xmlNode.InnerText;
                                    iDaysAverage = int.Parse(sValue);
                                    if (iDaysAverage > 0)
                                        iValidate++;
                                }
                            }
                            xmlNode = doc.SelectSingleNode("/SensorItems/StartTime");
                            if (xmlNode != null && !string.IsNullOrEmpty(xmlNode.InnerText))
                            {
                                sValue = xmlNode.InnerText;
                                loadStart = DateTime.Parse(sValue);
                                iValidate++;
                            }
                            else
                                iValidate = -10;
                            xmlNode = doc.SelectSingleNode("/SensorItems/EndTime");
                            if (xmlNode != null && !string.IsNullOrEmpty(xmlNode.InnerText))
                            {
                                sValue = xmlNode.InnerText;
                                loadEnd = DateTime.Parse(sValue);
                                iValidate++;
                            }
                            else
                                iValidate = -10;
                            // 4 means a full file with its own average and count. 2 means an old
                            // file with only start and end. Other counts are ignored, and the
                            // search goes on to the day before.
                            if (iValidate == 4 || iValidate == 2)       // both new/full format and old format 
                            {
                                if (loadEnd >= loadStart)
                                {
                                    loadTotalTimeSpan = loadEnd - loadStart;
                                }

                                // An earlier night shorter than the minimum is passed over, and
                                // the search continues further back.
                                if (loadTotalTimeSpan.TotalHours >= AppState.GetSettings().MinimalSleepTimeForAverageInHours)
                                {
                                    double dAverageNow = 0;
                                    // Old format: that night's own duration and tonight's are
                                    // averaged, so 420 and 480 minutes give 450.
                                    if (iValidate == 2)
                                    {
                                        dAverageNow += loadTotalTimeSpan.TotalMinutes;
                                        _AveragePer = 2;
                                    }
                                    // Full format: tonight is added to the stored average weighted
                                    // by its count.
                                    if (iValidate == 4)
                                    {
                                        _AveragePer = iDaysAverage + 1;
                                    }
                                    // Example: a stored 450 min over 3 nights plus tonight's 480
                                    // gives (1350 + 480) / 4 = 457.5 min, shown as "7 h: 37 min".
                                    dAverageNow = (dAverageNow + (dAverageFromFile * iDaysAverage + _TotalTimeSpan.TotalMinutes)) / _AveragePer;
                                    _AverageTimeSpan = TimeSpan.FromMinutes(dAverageNow);
                                    bFinished = true;
                                }
                            }
                            doc = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogExceptionAndShowFormatted(ex, "SensorItems.CalcAverageTimeSpan() failed trying to read file: '{0}' of '{1}'.", ex.Message.ToString(), sFileName);
                        // Any read or parse error ends the search, and the error is reported
                        // against the earlier night's file that failed.
                        AppState.HandleCorruptedXmlFile(sFileName);
                        bFinished = true;
                    }
                    // Checked after each pass, so at most 31 earlier days are ever read.
                    iLastDays--;
                    if (iLastDays < -31)
                        bFinished = true;           // max.31 days
                }
            }
            // The text is only set when an earlier night was merged, because _AveragePer stays 0
            // otherwise.
            if (_AverageTimeSpan.Ticks > 0 && _AveragePer > 0)
                _AverageTimeInHoursMinutes = string.Format("{0} h: {1} min", _AverageTimeSpan.Hours, _AverageTimeSpan.Minutes);
        }

        /// <summary>
        /// Sums into an int and divides by an int, so the fraction is dropped before the result
        /// becomes a float: phases 1 and 2 give 1. An empty list divides by 1 and gives 0.
        /// </summary>
        public float AveragePhase
        {
            get
            {
                int future = 0;
                int c = this.Entries.Count;
                foreach (SensorItem si in this.Entries)
                {
                    future += si.Phase;
                }
                if (c < 1) c = 1;
                return future / c;
            }
        }

        // 1510:ignore peak/spikes over AwakeInMs to get a much better average
        public float AveragePhaseWithoutSpikes
        {
            // Counts only phases above 0 and below AwakeInMs, taken before AlarmTime. The integer
            // division drops the fraction here too, and the result is 0 when no reading qualifies.
            get
            {
                int future = 0;
                int c = 0;
                foreach (SensorItem si in this.Entries)
                {
                    if (si.Phase < AppState.GetSettings().AwakeInMs)
                        if (si.Phase > 0)
                            if (si.Period.CompareTo(this.AlarmTime) < 0)
                            {
                                future += si.Phase;
                                c++;
                            }
                }
                if (c < 1) c = 1;
                return future / c;
            }
        }

        /// <summary>
        /// With 32 readings or fewer the object itself is marked smoothed and returned unchanged.
        /// Otherwise a new object is returned with the same times and events and the same number of
        /// readings.
        /// </summary>
        public SensorItems Smooth()
        {
            SensorItems siNew = null;
            if (this.Entries.Count <= 32)
            {
                this.RecalculatedTo++;
                return this;
            }

            // A new object is used, so the raw readings stay unchanged. AddMarkers needs them to
            // compare raw and smoothed phases.
            siNew = new SensorItems(this._AlarmTime);           // new Smoothed is required!

            siNew.StartTime = this.StartTime;
            siNew.AlarmTime = this.AlarmTime;
            siNew.EndTime = this.EndTime;
            // Reading these getters also recalculates the total, and may trigger the pending
            // average search, on the source object.
            siNew.TotalTime = this.TotalTime;
            siNew.AverageTime = this.AverageTime;
            siNew.AveragePer = this.AveragePer;

            siNew.RecalculatedTo++;
            siNew.MeanPhaseInMs = 0;                        // must be recalculated!

            // The first 16 outputs take readings 0..i, so output 3 is built from readings 0 to 3.
            for (int i = 0; i < 16; i++)                   // smooth first (n) values on real x-axis
            {
                SmoothingFilter avg = new SmoothingFilter(i + 1);

                for (int j = 0; j <= i; j++)
                {
                    avg.AddValue(this.Entries[j].Phase);
                }
                SensorItem siAdd = new SensorItem();
                siAdd.Period = this.Entries[i].Period;
                siAdd.Phase = (int)avg.Avg();
                siAdd.Event = this.Entries[i].Event;
                siNew.Entries.Add(siAdd);
            }
            // Middle outputs use a 32-reading window from i-16 to i+15, so output 20 uses readings
            // 4 to 35.
            for (int i = 16; i < this.Entries.Count - 16; i++)              // smooth rest values
            {
                SmoothingFilter avg = new SmoothingFilter(32);

                for (int j = i - 16; j < i + 16; j++)
                {
                    avg.AddValue(this.Entries[j].Phase);
                }
                SensorItem siAdd = new SensorItem();
                siAdd.Period = this.Entries[i].Period;
                siAdd.Phase = (int)avg.Avg();
                siAdd.Event = this.Entries[i].Event;
                siNew.Entries.Add(siAdd);
            }
            // The last 16 outputs take readings i to the end. The three ranges give 16 + (Count -
            // 32) + 16 outputs, for example 40 readings give 16 + 8 + 16 = 40.
            for (int i = this.Entries.Count - 16; i <= this.Entries.Count - 1; i++)  // smooth last (n) values on real x-axis
            {
                SmoothingFilter avg = new SmoothingFilter(i + 1);

                for (int j = i; j <= this.Entries.Count - 1; j++)
                {
                    avg.AddValue(this.Entries[j].Phase);
                }
                SensorItem siAdd = new SensorItem();
                siAdd.Period = this.Entries[i].Period;
                siAdd.Phase = (int)avg.Avg();
                siAdd.Event = this.Entries[i].Event;
                siNew.Entries.Add(siAdd);
            }
            // Stored on the copy so that later threshold reads do not filter the list again. The
            // getter still halves this value when ToLastPeakXaxisInMinutes is 0.
            siNew.MeanPhaseInMs = siNew.AveragePhaseWithoutSpikes;  // calculate only once here!
            return siNew;
        }

        /// <summary>
        /// Returns the index of the lowest point of the first dip below the average, or -1 when no
        /// reading qualifies.
        /// </summary>
        public int GetItmFellASleep()
        {
            float fAverage = 0;
            if (this.MeanPhaseInMs == 0)
            {
                fAverage = this.AveragePhaseWithoutSpikes;
            }
            else
            {
                fAverage = this.MeanPhaseInMs;
            }
            // The threshold is read before this check, so an unsmoothed object throws only after
            // that work.
            if (this.RecalculatedTo == 0)
            {
                throw new Exception("GetItmFellASleep:SensorItems not smoothed!");
            }

            int iFellSleep = -1;
            int iIndLowerEnd = 0;

            // The first five readings and the last one are never taken.
            for (int i = 5; i < this.Entries.Count - 1; i++)
            {
                if (iFellSleep == -1)
                {
                    // search first avg crossing as start
                    if (this.Entries[i].Phase > 0 && this.Entries[i].Phase <= fAverage && this.Entries[i].Phase < AppState.GetSettings().AwakeInMs)
                    {
                        iFellSleep = i;
                    }
                }
                else if (this.Entries[i].Phase < this.Entries[iFellSleep].Phase)
                {
                    // follow the phases further down
                    iFellSleep = i;
                }
                else if (this.Entries[i].Phase > fAverage)
                {
                    // The count is never reset, so the fourth reading in total that sits above the
                    // average and is not a new low ends the search, even if the four are not in a
                    // row.
                    iIndLowerEnd++;
                    if (iIndLowerEnd > 3)
                    {
                        return iFellSleep;
                    }
                }
            }
            return iFellSleep;
        }

        /// <summary>
        /// Smooths first if needed, finds the fell-asleep and last-peak indices, clears the six
        /// marker names from every event, writes new markers, and copies the event texts back by
        /// index onto this object's readings.
        /// </summary>
        public SensorItems AddMarkers()
        {
            int iFellSleep = -1;
            int iPeak = -1;
            SensorItems siSmooth = null;
            // Smooth may return this same object when there are 32 readings or fewer, so the
            // marker edits then go straight onto this object's readings.
            if (this.RecalculatedTo == 0)
            {
                siSmooth = this.Smooth();
            }
            else
            {
                siSmooth = this;
                // Clearing the stored mean makes the finders below compute the threshold again
                // from the current readings.
                siSmooth.MeanPhaseInMs = 0;
            }
            iFellSleep = siSmooth.GetItmFellASleep();
            iPeak = siSmooth.GetItmLastPeak();
            // The wake-up window opens PhaseMinutes before the alarm. For example, a 07:00 alarm
            // with 30 minutes gives 06:30.
            DateTime DT_WAKE = this.AlarmTime.AddMinutes(-AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].PhaseMinutes);
            for (int j = 0; j < siSmooth.Entries.Count; j++)
            {
                if (siSmooth.Entries[j].Event != null)
                {
                    siSmooth.Entries[j].Event = StringExtensions.RemoveListItemOrDefault(siSmooth.Entries[j].Event, AppState.SleepEvent.WakeUp.ToString(), null);
                    siSmooth.Entries[j].Event = StringExtensions.RemoveListItemOrDefault(siSmooth.Entries[j].Event, AppState.SleepEvent.WakeUpMarker.ToString(), null);
                    siSmooth.Entries[j].Event = StringExtensions.RemoveListItemOrDefault(siSmooth.Entries[j].Event, AppState.SleepEvent.WakeUpStart.ToString(), null);
                    siSmooth.Entries[j].Event = StringExtensions.RemoveListItemOrDefault(siSmooth.Entries[j].Event, AppState.SleepEvent.PeakMarker.ToString(), null);
                    siSmooth.Entries[j].Event = StringExtensions.RemoveListItemOrDefault(siSmooth.Entries[j].Event, AppState.SleepEvent.Sleep.ToString(), null);
                    siSmooth.Entries[j].Event = StringExtensions.RemoveListItemOrDefault(siSmooth.Entries[j].Event, AppState.SleepEvent.SleepMarker.ToString(), null);
                }
            }
            // Sleep markers earlier than this were removed above, so only one SleepMarker is left.
            if (iFellSleep != -1)
            {
                siSmooth.Entries[iFellSleep].Event = StringExtensions.AppendListItem(siSmooth.Entries[iFellSleep].Event, AppState.SleepEvent.SleepMarker.ToString());
            }
            // Starts at 1, so the first reading never gets a wake-up or peak marker.
            for (int j = 1; j < siSmooth.Entries.Count; j++)
            {
                if (DT_WAKE.CompareTo(siSmooth.Entries[j].Period) == 0)
                {
                    siSmooth.Entries[j].Event = StringExtensions.AppendListItem(siSmooth.Entries[j].Event, AppState.SleepEvent.WakeUpStart.ToString());
                }
                if (iPeak != -1)
                {
                    if (siSmooth.Entries[iPeak].Period == siSmooth.Entries[j].Period)
                    {
                        siSmooth.Entries[j].Event = StringExtensions.AppendListItem(siSmooth.Entries[j].Event, AppState.SleepEvent.PeakMarker.ToString());
                    }
                }
                // Readings from the window start up to just before the alarm get WakeUpMarker when
                // their raw phase beats the smoothed peak's phase and stays below AwakeInMs.
                if (siSmooth.Entries[j].Period >= DT_WAKE)
                {
                    if (siSmooth.Entries[j].Period < siSmooth.AlarmTime)
                        if (iPeak != -1)
                            if (this.Entries[j].Phase > siSmooth.Entries[iPeak].Phase)    // compare Phase
                                if (this.Entries[j].Phase < AppState.GetSettings().AwakeInMs)     // compare Phase
                                    siSmooth.Entries[j].Event = StringExtensions.AppendListItem(siSmooth.Entries[j].Event, AppState.SleepEvent.WakeUpMarker.ToString());

                }
            }
            // Relies on the smoothed copy having the same number and order of readings as this
            // object, which Smooth keeps.
            for (int j = 0; j < siSmooth.Entries.Count; j++)
            {
                this.Entries[j].Event = siSmooth.Entries[j].Event;
            }
            return this;
        }

        /// <summary>
        /// Returns the index of the highest reading before the wake-up window, searching from a
        /// start set by ToLastPeakXaxisInMinutes, or -1.
        /// </summary>
        public int GetItmLastPeak()
        {
            if (this.RecalculatedTo == 0)
            {
                throw new Exception("GetItmLastPeak:SensorItems not smoothed!");
            }

            int iPeak = -1;
            int iEnd = -1;
            // Throws the same way as the not-smoothed check above, so the order of these calls
            // does not change that.
            int iFellSleep = this.GetItmFellASleep();
            DateTime DT_WAKE = this.AlarmTime.AddMinutes(-AppState.GetSettings().Alarms[AppState.GlobalAlarmNo].PhaseMinutes);
            if (this.Entries.Count > 0)
            {
                // iEnd is the last reading whose time exactly equals the window start. If no
                // reading sits exactly on that minute, the result is -1.
                for (int i = this.Entries.Count - 1; i >= 0; i--)
                {
                    if (this.Entries[i].Period.CompareTo(DT_WAKE) == 0)
                    {
                        iEnd = i;
                        break;
                    }
                }
            }
            if (iEnd < 0)
            {
                return -1;
            }
            if (iFellSleep < 0)
            {
                return -1;
            }
            // A negative setting moves the start back, 0 moves it back 100 readings, and a
            // positive one moves it past iEnd. In that last case the first scan finds nothing, and
            // the retry starts from the fell-asleep index.
            int iStart = iEnd;
            // this value can be negative/profile dependent. to get a much better ^ peak we can set this value to the half of the phase time in minutes
            if (AppState.GetSettings().ToLastPeakXaxisInMinutes < 0)
            {
                iStart -= Math.Abs(AppState.GetSettings().ToLastPeakXaxisInMinutes);
            }
            else if (AppState.GetSettings().ToLastPeakXaxisInMinutes > 0)
            {
                iStart += Math.Abs(AppState.GetSettings().ToLastPeakXaxisInMinutes);
            }
            else
            {
                iStart -= 100;
            }
            // The search never begins before the fell-asleep point.
            if (iStart < iFellSleep)
            {
                iStart = iFellSleep;
            }
            float fAverage = 0;
            if (this.MeanPhaseInMs == 0)
            {
                fAverage = this.AveragePhaseWithoutSpikes;
            }
            else
            {
                fAverage = this.MeanPhaseInMs;
            }
            int iRetries = 0;
            // Retries with setting 0 step back 100 more readings while that stays after the
            // fell-asleep index, since iRetries is reset to 0. Once clamped, the next miss scans
            // from index 0, and a miss after that gives -1. For example, with iEnd 400 and
            // fell-asleep 150 the starts are 300, 200, then 150, then 0.
            while (iPeak == -1)
            {
                for (int i = iStart; i < iEnd; i++)     // find new peak before alarm time
                {
                    // Only readings at or above the average and below AwakeInMs count. With equal
                    // phases the first one found stays the peak, because the test is a strict
                    // greater-than.
                    if (this.Entries[i].Phase >= fAverage && this.Entries[i].Phase < AppState.GetSettings().AwakeInMs)
                    {
                        if (iPeak == -1)
                        {
                            iPeak = i;
                        }
                        if (this.Entries[i].Phase > this.Entries[iPeak].Phase)
                        {
                            iPeak = i;
                        }
                    }
                }
                if (iPeak == -1)
                {
                    iRetries++;
                    if (iRetries == 1)
                    {
                        if (AppState.GetSettings().ToLastPeakXaxisInMinutes == 0)
                        {
                            iStart -= 100;
                            if (iStart < iFellSleep)
                            {
                                iRetries = 1;
                                iStart = iFellSleep;
                            }
                            else
                            {
                                iRetries = 0;
                            }
                        }
                        else
                        {
                            iStart = iFellSleep;
                        }
                    }
                    else if (iRetries == 2)
                    {
                        iStart = 0;
                    }
                    else
                    {
                        break;
                    }

                }
                else
                {
                    // to tweak the real peak y axis we can apply some offset
                    int iNewPeak = iPeak;
                    // The offset counts readings, so a peak at 350 with -5 becomes 345.
                    if (AppState.GetSettings().ToLastPeakYaxisInMinutes < 0)
                    {
                        iNewPeak = iPeak - Math.Abs(AppState.GetSettings().ToLastPeakYaxisInMinutes);
                    }
                    else
                    {
                        iNewPeak = iPeak + Math.Abs(AppState.GetSettings().ToLastPeakYaxisInMinutes);
                    }
                    // A shifted index below 0 or after iEnd is dropped, and the unshifted peak is
                    // returned.
                    if (iNewPeak < 0 || iNewPeak > iEnd)
                    {
                        break;
                    }
                    iPeak = iNewPeak;
                    break;
                }
            }
            return iPeak;
        }

        /// <summary>
        /// The newest reading, or null when there are none.
        /// </summary>
        public SensorItem LastMove
        {
            get
            {
                if (this.Entries.Count > 0)
                {
                    return this.Entries[this.Entries.Count - 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns this object to start fresh, a loaded object to continue the existing file, or
        /// null to stop.
        /// </summary>
        public SensorItems InitXML(bool bUseAsSleepSensor)
        {
            try
            {
                if (!System.IO.Directory.Exists(AppState.DataPath()))
                    System.IO.Directory.CreateDirectory(AppState.DataPath());

                    if (System.IO.File.Exists(this.FileNameXML))
                    {
                        Logger.LogWarning(string.Format("InitXML() detects existing file:{0} but delete depends...", this.FileNameXML));
                        // When not used as a sleep sensor, an existing file for this date is
                        // simply deleted.
                        if (!bUseAsSleepSensor)
                        {
                            Logger.LogWarning(string.Format("InitXML() delete file '{0}' instead show...", this.FileNameXML));
                            System.IO.File.Delete(this.FileNameXML);
                        }
                        else
                        {
                            bool bMsgBoxAlertEnabled = true;
                            // With only one sleep allowed, or alerts off, the existing file is
                            // continued without asking.
                            if (AppState.OneSleepOnly || !AppState.MsgBoxAlert)
                            {
                                bMsgBoxAlertEnabled = false;
                            }
                            if (!bMsgBoxAlertEnabled)
                            {
                                return LoadXML(true);
                            }
                        // If another caller changes AppState.DialogTimestamp while the modal box is open,
                        // this answer is out of date and is dropped.
                        long lTicks = DateTime.Now.Ticks;
                        AppState.DialogTimestamp = lTicks;
                        DialogResult dialog = MessageBox.Show(string.Format(AppState.GetStrings().qDeleteXML, this.FileNameXML), AppState.GetStrings().Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                        if (lTicks != AppState.DialogTimestamp)
                            return null;
                        // No deletes the file and starts fresh, Cancel returns null, and Yes
                        // continues the file.
                        if (dialog == DialogResult.No)
                        {
                            Logger.LogWarning(string.Format("InitXML() delete file after question:'{0}'...", this.FileNameXML));
                            System.IO.File.Delete(this.FileNameXML);

                        }
                        else if (dialog == DialogResult.Cancel)
                        {
                            return null;
                        }
                        else if (dialog == DialogResult.Yes)
                        {
                            return LoadXML(true);       // as current alarmtime/date can be < which had been stored!
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogExceptionAndShowFormatted(ex, "Init() failed trying to delete file: '{0}' of '{1}'.", ex.Message.ToString(), this.FileNameXML);
                // When the corrupted-file handler returns true the caller gets null. Otherwise
                // this object is returned.
                if (AppState.HandleCorruptedXmlFile(this.FileNameXML))
                {
                    return null;
                }
            }
            return this;
        }

        /// <summary>
        /// Sets EndTime first, so the total written to the file uses the new end.
        /// </summary>
        public void SaveAsXML(bool bCalcAverageTimeSpan, DateTime dtNewEndTime)
        {
            this.EndTime = dtNewEndTime;
            this.SaveAsXML(bCalcAverageTimeSpan);
        }

        /// <summary>
        /// Serializing reads every public read/write property. That runs the TotalTime calculation,
        /// and the average search too when the flag passed in is true.
        /// </summary>
        public void SaveAsXML(bool bCalcAverageTimeSpan)
        {
            StreamWriter sw = null;
            try
            {
                this._CalcAverageTimeSpan = bCalcAverageTimeSpan;
                if (!System.IO.Directory.Exists(AppState.DataPath()))
                    System.IO.Directory.CreateDirectory(AppState.DataPath());
                Logger.LogWarning(string.Format("SaveAsXML() as new file:{0}", this.FileNameXML));
                // Creates a new file, or overwrites the existing one, for the alarm date.
                sw = new StreamWriter(this.FileNameXML);
                XmlSerializer xs = new XmlSerializer(typeof(SensorItems));
                xs.Serialize(sw, this);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                Logger.LogExceptionAndShowFormatted(ex, "SaveAsXML() failed trying to write file: '{0}' of '{1}'.", ex.Message.ToString(), this.FileNameXML);
                AppState.HandleCorruptedXmlFile(this.FileNameXML);
            }
            finally
            {
                // Runs on every path, also after the stream has already been closed on success.
                DisposeExtensions.DisposeIfNeeded(sw);
            }
        }

        /// <summary>
        /// Returns null when there is no file for the alarm date or the read fails. With
        /// AppendToFile set, it also brings the loaded readings up to the current time.
        /// </summary>
        public SensorItems LoadXML(bool AppendToFile)
        {
            if (!System.IO.Directory.Exists(AppState.DataPath()))
                System.IO.Directory.CreateDirectory(AppState.DataPath());

            // Because of this check, InitXML can get null back from LoadXML(true).
            if (!System.IO.File.Exists(this.FileNameXML))
                return null;

            SensorItems loaded = null;
            StreamReader reader = null;

            Logger.LogWarning(string.Format("LoadXML() from file '{0}'.", this.FileNameXML));

                XmlSerializer xs;
            try
            {
                reader = new StreamReader(this.FileNameXML);
                xs = new XmlSerializer(typeof(SensorItems));
                // The deserializer builds a new object through the parameterless constructor. Only
                // the file's values fill it, not this object's values.
                loaded = (SensorItems)xs.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Logger.LogExceptionAndShowFormatted(ex, "LoadXML() failed trying to read file: '{0}' of '{1}'.", ex.Message.ToString(), this.FileNameXML);
                if (AppState.HandleCorruptedXmlFile(this.FileNameXML))
                {
                    if (reader != null)
                        reader.Close();  // must close only once
                    DisposeExtensions.DisposeIfNeeded(reader);
                    return null;
                }
            }
            // reader is null only when opening the file failed, and ad is null when reading it
            // failed. In both cases null is returned.
            if (reader != null)
            {
                reader.Close();  // must close only once
                // The alarm time from this object replaces the loaded one, so file names and
                // marker windows follow the newly set alarm.
                if (AppendToFile && loaded != null)
                {
                    loaded.AlarmTime = this.AlarmTime;       // new target time entered, must be same target date
                    if (loaded.Entries.Count > 0)
                    {
                        int iIdx = 0;
                        // Adds one-minute readings with phase AwakeInMs and a Timeout event until
                        // the last one is not before now. With the last reading at 02:10 and now
                        // 02:13:30, it adds 02:11 through 02:14.
                        while (loaded.Entries[loaded.Entries.Count - 1].Period.CompareTo(DateTime.Now) < 0)
                        {
                            DateTime dt = loaded.Entries[loaded.Entries.Count - 1].Period;
                            DateTime dtNew = dt.AddMinutes(1);

                            SensorItem si = new SensorItem();
                            si.Period = dtNew;
                            si.Phase = AppState.GetSettings().AwakeInMs;
                            si.Event = AppState.SleepEvent.Timeout.ToString();
                            loaded.Entries.Add(si);
                            iIdx++;         // prevent potential runaway
                            // After 500 added readings, this object is returned instead of the
                            // loaded one.
                            if (iIdx > 500)
                                return this;
                        }
                    }
                }
            }
            return loaded;
        }

        /// <summary>
        /// Reuses a stored night as if it were being recorded now. It clears the computed text and
        /// the smoothed mark, cuts the readings from the alarm onward, and shifts the rest so they
        /// end at the next whole minute.
        /// </summary>
        public void SimulateXML(DateTime NewTime)
        {
            int indFirst = -1;
            this._CalcAverageTimeSpan = false;
            Version = AppState.GetCurrentVersion();    // For XML/File Version control

            this._TotalTimeInHoursMinutes = string.Empty;
            this._AverageTimeInHoursMinutes = string.Empty;
            this.AveragePer = 0;
            // Resetting this means the data has to be smoothed again before the finders can run.
            this.RecalculatedTo = 0;
            if (this.Entries.Count > 0)
            {
                // Cuts at the last reading that sits exactly at the old alarm time, and removes
                // that reading and all after it.
                for (int i = this.Entries.Count - 1; i >= 0; i--)
                {
                    if (this.Entries[i].Period.CompareTo(this.AlarmTime) == 0)
                    {
                        indFirst = i;
                        break;
                    }
                }
                if (indFirst > -1)
                {
                    this.Entries.RemoveRange(indFirst, this.Entries.Count - indFirst);
                }
                // At 23:05:40 with three readings left, they become 23:04, 23:05 and 23:06.
                DateTime DT_NEXT = SensorItems.GetDateTimeMinute(DateTime.Now).AddMinutes(1);
                for (int i = this.Entries.Count - 1; i >= 0; i--)
                {
                    this.Entries[i].Period = DT_NEXT;
                    DT_NEXT = DT_NEXT.AddMinutes(-1);
                }
                // If every reading was removed, the start stays at the current time.
                this.StartTime = DateTime.Now;
                if (this.Entries.Count > 0)
                {
                    this.StartTime = this.Entries[0].Period;
                }
            }
            this.AlarmTime = NewTime;
        }
    }
}
