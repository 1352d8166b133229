/*
 * Loads the device's NS archive through the shared driver's background worker, filters it by
 * channel and time range into Result, and can export Result to an HTML file. GetArhives and
 * GetArhivesRange attach WorkProc_RunWorkerCompleted and set comand, so the completion handler
 * knows whether to filter records (Selected) or only fill Begin and End (SetRange or the device
 * range). Seven channel checkboxes and SelectAll share the _isitDB1, _isitDB2 and _isitGeneral
 * flags, and every change reruns Selected against the driver's current NSArhivBuffer. Begin and
 * End are rounded so that Begin starts a minute and End closes one.
 */
using SelbeMex.Drivers;
using SelbeMex.units;
using DalriLin.Common;
using DalriLin.Unit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Termostat.Common.Interfaces;
using Termostat.ContentClasess;
using Termostat.TreeBuilder;
using Termostat.units;
using Unversal.Interfaces;
using UEventPools;
using AppContext = Termostat.units.AppContext;
using MulticastDelegate = UEventPools.MulticastDelegate;

namespace SelbeMex.Model
{
    /// <summary>
    /// Bound view model; the notifications go through BaseModel.OnPropertyChanged with expression
    /// selectors.
    /// </summary>
    public class NsArchModel : BaseModel
    {

        #region private print

        /// <summary>
        /// Writes Result to a new HTML report and asks the shell to open it; an empty Result only
        /// raises a warning.
        /// </summary>
        internal void Print()
        {
            DocCreator3 doc = new DocCreator3();
            driver = (DriverBase)Singleton<AppContext>.Instance.Driver;
            Tree_Builder tb = (Tree_Builder)Singleton<AppContext>.Instance.TBuilder;
            // The device settings for the report header are rebuilt from the tree builder's six
            // settings groups before the data check, so this runs even when nothing is printed.
            doc.DevSystemSettingsBuffer = ConvertToSettings.ConvertBack_2(doc.DevSystemSettingsBuffer,
               tb.ASettings, tb.settingsAdmin_V1, tb.settingsdb,
               tb.settingsDI,
               tb.settings_Do);

            string returnaddr = "";

            if (doc.Values == null)
                doc.Values = new List<NSRecord>();
            else doc.Values.Clear();


            // Result is filled only by Selected, so it stays empty until an archive has been read.
            if (Result.Count == 0)
            {
                Singleton<AppContext>.Instance.ErrorReportMSG("Необходимо предварительно считать данные.", "", MsgType.Warning);
                return;

            }


            // Each record is copied with the NSRecord copy constructor, so the report keeps a
            // snapshot that later filtering cannot change.
            foreach (NSRecord rec in Result)
                doc.Values.Add(new NSRecord(rec));

            {

                  // The target folder comes from the driver's work protocol and is keyed by the
                  // device serial number.
                  string surname = driver.WorkProtocol.CretePath("sum_sn" + doc.DevSystemSettingsBuffer.SerNum);
                   string name = "";

                  name = "ns_SN_" + doc.DevSystemSettingsBuffer.SerNum + "_" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss");

                   string st, path;
                   int cnt = 0;
                   // Adds a counter until the name is free. For example, if
                   // "ns_SN_<serial>_<stamp>_0.html" exists, "_1" is tried next, so an existing
                   // report is never overwritten.
                   do
                    {
                        st = name + "_" + cnt.ToString() + ".html";
                        path = Path.Combine(surname, st);
                        cnt++;
                    } while (File.Exists(path));



                    returnaddr = doc.DocCreator_1(path);
                    // The report is opened with the shell's default handler; if the open fails,
                    // the error is dropped and the file stays on disk.
                    try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); } catch { }


                }

        }
        #endregion

        /// <summary>
        /// Raised by the event pool on ReConnect; it flags the next read to rebuild the driver's
        /// archive buffer.
        /// </summary>
        private void OnReconect(object sender, EventArgs e)
        {

            NeedRecreateBuf = true;

        }

        /// <summary>
        /// Starts with every channel ticked, no range filter and an empty Result, and subscribes to
        /// ReConnect for the object's lifetime.
        /// </summary>
        public NsArchModel()
        {
            _Isblocked = true;
            IsRangeUse = false;
            _Result = new ObservableCollection<NSRecord>();
            channals = new List<ushort>();

            this._isitDB1 = new bool[3];
            this._isitDB2 = new bool[3];

            for (int i = 0; i < 3; i++)
            {
                this._isitDB1[i] = true;
                this._isitDB2[i] = true;
            }

            this._isitGeneral = true;

            this._SelectAll = true;

            // Both bounds start at the current minute. For example, at 10:15:42, Begin becomes
            // 10:15:00 and End becomes 10:15:59.
            this._Begin = new DateTContent(System.DateTime.Now, "Начало", 0);
            this._Begin.NeedShowLamp = false;
            this._Begin.SetValue_n(_Begin.Value.AddSeconds(-1 * _Begin.Value.Second));
            this._End = new DateTContent(System.DateTime.Now, "Окончание", 1);
            this._End.NeedShowLamp = false;
            this._End.SetValue_n(_End.Value.AddSeconds(-1 * _End.Value.Second));
            this._End.SetValue_n(_End.Value.AddSeconds(59));
            Singleton<AppContext>.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.ReConnect.ToString(),
               new MulticastDelegate(OnReconect));

            this.NeedRecreateBuf = true;
            // The backing field is set directly here, so no onNSArchLoading event fires during
            // construction.
            this._LoadArhiveNow = false;
        }
        private bool _LoadArhiveNow;
        /// <summary>
        /// Doubles as the busy flag for GetArhives. Every assignment fires onNSArchLoading with the
        /// new value, even when the value has not changed.
        /// </summary>
        public bool LoadArhiveNow
        {
            get { return _LoadArhiveNow; }
            set
            {
                _LoadArhiveNow = value;
                Singleton<AppContext>.Instance.Eventpool.FireEvent(
                  EventPoolEnum.EventPoolAllowedEvents.onNSArchLoading.ToString(),
                  new ElementEventArgs(_LoadArhiveNow)
                  );
                OnPropertyChanged(() => LoadArhiveNow);
            }
        }

        private bool _NeedRecreateBuf;
        public bool NeedRecreateBuf
        {
            get { return _NeedRecreateBuf; }
            set
            {
                _NeedRecreateBuf = value;
                OnPropertyChanged(() => NeedRecreateBuf);
            }
        }

        private DriverBase driver;

        private bool _Isblocked;
        public bool Isblocked
        {
            get { return _Isblocked; }
            set
            {
                _Isblocked = value;
                OnPropertyChanged(() => Isblocked);
            }
        }

        private bool _IsRangeUse;
        public bool IsRangeUse
        {
            get { return _IsRangeUse; }
            set
            {
                _IsRangeUse = value;
                OnPropertyChanged(() => IsRangeUse);
            }
        }

        private ObservableCollection<NSRecord> _Result;
        public ObservableCollection<NSRecord> Result
        {
            get { return _Result; }
            set
            {
                _Result = value;
                OnPropertyChanged(() => Result);
            }
        }
        int comand;
        /// <summary>
        /// Starts a full archive read, or cancels one already running: a second call while
        /// LoadArhiveNow is true cancels the worker instead.
        /// </summary>
        public void GetArhives()
        {

            driver = (DriverBase)Singleton<AppContext>.Instance.Driver;
            // comand 0 tells the completion handler to filter the records into Result rather than
            // only set the range.
            comand = 0;

            if (LoadArhiveNow)
            {
                driver.WorkProc.CancelAsync();
                return;
            }


            if (!driver.WorkProc.IsBusy)
            {
                // Removing the handler before adding it keeps a single subscription, so repeated
                // calls do not run the completion logic twice.
                try { driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted; }
                catch { }




                driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                LoadArhiveNow = true;

                // Passes the rebuild flag to the driver; Selected reads it back after the load.
                driver.SetNeedRecreateBuf(ArchType.HsArhiv, NeedRecreateBuf);

                driver.NsIsRangeUse = this.IsRangeUse;
                if (IsRangeUse)
                {
                    // The driver receives the same minute rounding as the constructor: Begin is
                    // floored to :00 and End is pushed to :59, so the range is inclusive of whole
                    // minutes.
                    driver.StartNS = this.Begin.Value;
                    driver.StopNS = this.End.Value;
                    driver.StartNS = driver.StartNS.AddSeconds(-1 * driver.StartNS.Second);
                    driver.StopNS = driver.StopNS.AddSeconds(-1 * driver.StopNS.Second);
                    driver.StopNS = driver.StopNS.AddSeconds(59);
                }
            }

            driver.GetNSArchiv();

        }


        /// <summary>
        /// Asks the device only for the period its archive covers. Unlike GetArhives, it does
        /// nothing while the worker is busy and never sets LoadArhiveNow.
        /// </summary>
        public void GetArhivesRange()
        {
            driver = (DriverBase)Singleton<AppContext>.Instance.Driver;
            if (driver.WorkProc.IsBusy) return;


            try { driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted; }
            catch { }


            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
            // comand 1 makes a finished full read go to SetRange instead of Selected.
            comand = 1;
            // DevV1 and DevV2 connections can report the range directly; other connection types
            // read the whole archive and SetRange takes the first and last record.
            if (driver.InOutProtocol.Device.CT == ConnectionType.DevV1 ||
              driver.InOutProtocol.Device.CT == ConnectionType.DevV2)
                driver.GetNSRange();
            else
                driver.GetNSArchiv();

        }

        /// <summary>
        /// Returns a fresh DateTContent built from Begin's date and time fields down to seconds, so
        /// any fraction of a second is dropped.
        /// </summary>
        public DateTContent OnBeginCh()
        {

            DateTContent r = new DateTContent(
              new DateTime(Begin.Value.Year, Begin.Value.Month, Begin.Value.Day,
              Begin.Value.Hour, Begin.Value.Minute, Begin.Value.Second), "Начало", 0);

            return r;
        }

        /// <summary>
        /// Same copy as OnBeginCh but for End, with index 1.
        /// </summary>
        public DateTContent OnEndCh()
        {

            DateTContent r = new DateTContent(
              new DateTime(End.Value.Year, End.Value.Month, End.Value.Day,
              End.Value.Hour, End.Value.Minute, End.Value.Second), "окончание", 1);

            return r;
        }
        /// <summary>
        /// Runs when the driver's worker finishes. Each path detaches this handler again, and any
        /// exception in the body is swallowed, leaving the state as it was at the throw.
        /// </summary>
        private void WorkProc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                if (e == null) return;


                // On error or cancel, the message is shown and LoadArhiveNow is cleared so the
                // next GetArhives starts a read instead of cancelling.
                if (e.Error != null)
                {
                    Singleton<AppContext>.Instance.ErrorReportMSG(e.Error.Message, "", MsgType.Error);
                    LoadArhiveNow = false;
                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    return;

                }
                if (e.Cancelled)
                {
                    Singleton<AppContext>.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                    LoadArhiveNow = false;
                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    return;
                }

                // The worker's Result carries which operation finished; other values fall through
                // the switch untouched.
                WorkProc_Type r = (WorkProc_Type)e.Result;

                switch (r)
                {
                case WorkProc_Type.NSArchiv:
                case WorkProc_Type.ReadNSArhivFromDev:

                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    // work_haserro is set by the driver when some blocks failed; the partial
                    // buffer is still used.
                    if (driver.work_haserro)
                        Singleton<AppContext>.Instance.ErrorReportMSG("В процессе чтения возникли ошибки.\nВозможно, данные будут не полные.", "", MsgType.Error);

                    if (comand == 0)
                        Selected();
                    if (comand == 1)
                    {
                        SetRange();


                    }

                    break;

                // The device reported its archive period directly; the driver's StartNS and StopNS
                // are copied into the bound controls and pushed with Upload.
                case WorkProc_Type.ReadNSDevRange:

                    try { driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted; }
                    catch { }



                    Begin.SetValue_n(driver.StartNS);
                    End.SetValue_n(driver.StopNS);
                    Begin.Upload();
                    End.Upload();
                    OnPropertyChanged(() => Begin);
                    OnPropertyChanged(() => End);
                    // Notifies other listeners that the archive period is now known.
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(
                      EventPoolEnum.EventPoolAllowedEvents.Arch_H_PeriodGets.ToString());
                    break;


                }
            }
            catch { }

        }



        private DateTContent _Begin;
        public DateTContent Begin
        {
            get { return _Begin; }
            set
            {
                _Begin = value;
                OnPropertyChanged(() => Begin);
            }
        }

        private DateTContent _End;
        public DateTContent End
        {
            get { return _End; }
            set
            {
                _End = value;
                OnPropertyChanged(() => End);
            }
        }


        /// <summary>
        /// Sets Begin to the minute of the first buffered record and End to the last second of the
        /// last record's minute. An empty buffer falls back to the current time for both.
        /// </summary>
        private void SetRange()
        {
            NSRecord firstrec = driver.NSArhivBuffer.FirstOrDefault();
            if (firstrec != null)
                Begin.SetValue_n(firstrec.DateAndTime);
            else Begin.SetValue_n(System.DateTime.Now);
            Begin.SetValue_n(Begin.Value.AddSeconds(-1 * Begin.Value.Second));
            Begin.Upload();

            NSRecord lastrec = driver.NSArhivBuffer.LastOrDefault();
            if (lastrec != null)
                End.SetValue_n(lastrec.DateAndTime);
            else End.SetValue_n(System.DateTime.Now);
            End.SetValue_n(End.Value.AddSeconds(-1 * End.Value.Second));
            End.SetValue_n(End.Value.AddSeconds(59));
            End.Upload();
        }


        /// <summary>
        /// Rebuilds Result from the driver's buffer: first the channel filter, then the optional
        /// time range. It always ends by clearing LoadArhiveNow and posting a status bar message.
        /// </summary>
        private void Selected()
        {

            _Result.Clear();

            try
            {
                List<NSRecord> f = driver.NSArhivBuffer;

                // With SelectAll true, every record is kept regardless of channel.
                if (!SelectAll)
                {

                    channals.Clear();

                    // Channel numbers map as DB1 flags 0..2 to channels 0..2, DB2 flags 0..2 to
                    // channels 3..5, and General to 6. For example, ticking only isitDB2tv2 gives
                    // channel 4.
                    for (int i = 0; i < 3; i++)
                    {
                        if (_isitDB1[i])
                        {
                            channals.Add((ushort)i);
                        }

                        if (_isitDB2[i])
                        {
                            channals.Add((ushort)(i + 3));
                        }

                    }
                    if (isitGeneral) channals.Add((ushort)6);

                    // When no channel is ticked, the filter is skipped and all records pass.
                    if (hasch())
                    {
                        f = f.Where(it => channals.Contains(it.Channal)).ToList();
                    }
                    else
                    {
                    }

                }

                if (IsRangeUse)
                {
                    // Reversed bounds are swapped through the property setters, so the bound
                    // controls change places and the filter below still works.
                    if (Begin.Value > End.Value)
                    {
                        var _v = End;
                        End = Begin;
                        Begin = _v;
                    }


                    // Both ends are inclusive, which with the :00/:59 rounding keeps whole
                    // minutes.
                    f = f.Where(it => it.DateAndTime >= Begin.Value && it.DateAndTime <= End.Value).ToList();

                }

                // Result gets a new collection, so bindings see a Result change rather than item
                // changes.
                Result = f.ToObservableCollection();
                // The driver decides after the load whether the next read must rebuild its buffer.
                this.NeedRecreateBuf = driver.GetNeedRecreateBuf(ArchType.HsArhiv);
            }
            catch { }

            LoadArhiveNow = false;
            Singleton<AppContext>.Instance.Eventpool.FireEvent(
              EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
              new ElementEventArgs(
                "Обработка архива НС завершена"
                ));

        }

        /// <summary>
        /// Channel numbers chosen in the last Selected run; they are rebuilt on each call while
        /// SelectAll is false.
        /// </summary>
        List<ushort> channals;

        private bool[] _isitDB1;
        private bool[] _isitDB2;
        /// <summary>
        /// Public backing field of isitGeneral; writing it directly skips the notification and the
        /// refilter.
        /// </summary>
        public bool _isitGeneral;

        private bool hasch()
        {
            if (channals.Count == 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// True only when every flag in the array is set. An array of length 0 would give true,
        /// since the count and the length both equal 0.
        /// </summary>
        private bool GetisitDB(bool[] isitDB)
        {
            int f = 0;
            for (int i = 0; i < isitDB.Length; i++)
            {
                if (isitDB[i]) f++;
            }

            if (f != isitDB.Length) return false;
            return true;

        }

        private bool _SelectAll;

        /// <summary>
        /// SelectAll is derived as true only when all six DB flags and General are ticked.
        /// </summary>
        private bool wasselectall()
        {
            if (GetisitDB(this._isitDB1) && GetisitDB(this._isitDB2) && isitGeneral)
                return true;
            return false;
        }



        /// <summary>
        /// Each single-channel setter updates its flag, recomputes SelectAll, refreshes the group
        /// checkbox and refilters at once against the current buffer.
        /// </summary>
        public bool isitDB1tv1
        {
            get { return _isitDB1[0]; }
            set
            {
                this._isitDB1[0] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB1);
                OnPropertyChanged(() => isitDB1tv1); Selected();
            }
        }
        public bool isitDB1tv2
        {
            get { return _isitDB1[1]; }
            set
            {
                _isitDB1[1] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB1);
                OnPropertyChanged(() => isitDB1tv2); Selected();
            }
        }
        public bool isitDB1tv3
        {
            get { return _isitDB1[2]; }
            set
            {
                _isitDB1[2] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB1);
                OnPropertyChanged(() => isitDB1tv3); Selected();
            }
        }

        /// <summary>
        /// Group checkbox: reads true only when all three DB1 channels are ticked, and setting it
        /// ticks or unticks all three together.
        /// </summary>
        public bool isitDB1
        {
            get
            {
                return GetisitDB(this._isitDB1);
            }
            set
            {
                _isitDB1[0] = value;
                _isitDB1[1] = value;
                _isitDB1[2] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB1);
                OnPropertyChanged(() => isitDB1tv1);
                OnPropertyChanged(() => isitDB1tv2);
                OnPropertyChanged(() => isitDB1tv3);
                Selected();
            }

        }

        public bool isitDB2tv1
        {
            get { return _isitDB2[0]; }
            set
            {
                _isitDB2[0] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB2);
                OnPropertyChanged(() => isitDB2tv1);
                Selected();
            }
        }
        public bool isitDB2tv2
        {
            get { return _isitDB2[1]; }
            set
            {
                _isitDB2[1] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB2);
                OnPropertyChanged(() => isitDB2tv2);
                Selected();
            }
        }
        public bool isitDB2tv3
        {
            get { return _isitDB2[2]; }
            set
            {
                _isitDB2[2] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB2);
                OnPropertyChanged(() => isitDB2tv3);
                Selected();
            }
        }


        /// <summary>
        /// Same as isitDB1 for the second group, covering channels 3..5.
        /// </summary>
        public bool isitDB2
        {
            get
            {
                return GetisitDB(this._isitDB2);
            }
            set
            {
                _isitDB2[0] = value;
                _isitDB2[1] = value;
                _isitDB2[2] = value;
                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitDB2);
                OnPropertyChanged(() => isitDB2tv1);
                OnPropertyChanged(() => isitDB2tv2);
                OnPropertyChanged(() => isitDB2tv3);
                Selected();
            }

        }

        /// <summary>
        /// Channel 6 in the filter; it must also be ticked for SelectAll to read true.
        /// </summary>
        public bool isitGeneral
        {
            get
            {
                return _isitGeneral;
            }
            set
            {
                _isitGeneral = value;

                this._SelectAll = wasselectall();
                OnPropertyChanged(() => SelectAll);
                OnPropertyChanged(() => isitGeneral);
                Selected();
            }
        }

        /// <summary>
        /// Writes all seven flags through their fields rather than their setters, so Selected runs
        /// once at the end instead of seven times.
        /// </summary>
        public bool SelectAll
        {
            get
            {
                return _SelectAll;
            }
            set
            {
                _SelectAll = value;
                _isitGeneral = _SelectAll;
                for (int i = 0; i < 3; i++)
                {
                    _isitDB1[i] = _SelectAll;
                    _isitDB2[i] = _SelectAll;
                }
                OnPropertyChanged(() => isitDB1);
                OnPropertyChanged(() => isitDB1tv1);
                OnPropertyChanged(() => isitDB1tv2);
                OnPropertyChanged(() => isitDB1tv3);
               OnPropertyChanged(() => isitDB2);
                OnPropertyChanged(() => isitDB2tv1);
                OnPropertyChanged(() => isitDB2tv2);
                OnPropertyChanged(() => isitDB2tv3);
                OnPropertyChanged(() => isitGeneral);
                OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }
    }
}
