/*
 * Reads the administrative events archive through the application's shared driver, filters the
 * records into the observable Result collection and can export them to an HTML file that is then
 * opened. GetArhives and GetArhivesRange attach WorkProc_RunWorkerCompleted to the driver's
 * background worker and record in comand which of them ran. When the worker finishes, the handler
 * detaches itself and then either filters the driver buffer through Selected or moves the
 * Begin/End period, using SetRange or the driver's StartJ/StopJ. The category flags and SelectAll
 * share _isitDB_Param and _SelectAll, and each flag setter re-runs Selected so Result follows the
 * checkboxes. LoadArhiveNow marks a read in progress and is broadcast through the event pool.
 */
using SelbeMex.units;
using DalriLin.Common;
using DalriLin.Unit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Termostat.Common.Interfaces;
using Termostat.ContentClasess;
using Termostat.TreeBuilder;
using Termostat.units;
using Unversal.Interfaces;
using UEventPools;
using SelbeMex.Drivers;
using System.IO;
using DalriLin;
using SelbeMex.units;
using System.Collections.Generic;
using DalriLin.Common;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.Model
{
    public class ArchAdmEventsModel : BaseModel
    {
        List<UInt16> channals;
        int comand;
        internal void Print()
        {
            // The document's system settings buffer is built from the tree builder's settings
            // objects, and its serial number names both the output folder and the file.
            DocCreator4 dc = new DocCreator4();
            this.driver = (DriverBase)Singleton<AppContext>.Instance.Driver;
            Tree_Builder builder = (Tree_Builder)Singleton<AppContext>.Instance.TBuilder;

            dc.DevSystemSettingsBuffer = DalriLin.Unit.ConvertToSettings.ConvertBack_2(dc.DevSystemSettingsBuffer, builder.ASettings, builder.settingsAdmin_V1, builder.settingsdb, builder.settingsDI, builder.settings_Do);
            string s = "";

            // Values is refilled on each call: it is created when null and cleared otherwise,
            // before the empty-result check.
            if (dc.Values == null)
                dc.Values = new List<AdmEventsRecord>();
            else
                dc.Values.Clear();

            // With nothing read yet, only a warning is shown and no file is written.
            if (this.Result.Count == 0)
            {
                Singleton<AppContext>.Instance.ErrorReportMSG("Необходимо предварительно считать данные.", "", Termostat.Common.Interfaces.MsgType.Warning);
                return;
            }


            // A new record is built from each Result entry, so the document gets its own list
            // rather than the bound collection.
            foreach (AdmEventsRecord it in this.Result)
                dc.Values.Add(new AdmEventsRecord(it)); 

            #region Создание директории
            string pathF = this.driver.WorkProtocol.CretePath("sum_sn" + dc.DevSystemSettingsBuffer.SerNum);
            #endregion
            #region создание имени файла

            string fname = "";
            // The name follows the pattern gs_SN_<serial>_ddMMyyyy_HHmmss, taken from the local
            // clock, so exports of one device sort by time.
            fname = "gs_SN_" + dc.DevSystemSettingsBuffer.SerNum + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");

            string suff = "";
            string hpath;
            // The counter tries suffixes _0, _1 and so on until the path does not exist in the
            // folder. For example, if ..._0.html is already there, hpath ends in ..._1.html, so
            // two exports within the same second do not overwrite each other.
            int i = 0;
            do
            {
                suff = fname + "_" + i.ToString() + ".html";
                hpath = System.IO.Path.Combine(pathF, suff);
                i++;
            }
            while (System.IO.File.Exists(hpath));
            #endregion
            // The document creator writes the HTML file at the chosen path.
            s = dc.DocCreator_1(hpath);

            // UseShellExecute hands the file to the system's default handler for HTML. A failure
            // to launch is swallowed, and the written file is kept.
            try { Process.Start(new ProcessStartInfo(hpath) { UseShellExecute = true }); }
            catch {
            }

        }


        /// <summary>
        /// Handles the event pool's ReConnect event. The next GetArhives passes the flag to the
        /// driver through SetNeedRecreateBuf.
        /// </summary>
        private void OnReconect(object sender, EventArgs e)
        {
            NeedRecreateBuf = true;
        }

        bool _LoadArhiveNow;
        /// <summary>
        /// Every set fires onJurnalArhLoading with the new value. GetArhives also reads it as a
        /// toggle: a call while it is true cancels the worker instead of starting a read.
        /// </summary>
        public bool LoadArhiveNow
        {
            get { return _LoadArhiveNow; }
            set
            {
                _LoadArhiveNow = value;
                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.onJurnalArhLoading.ToString(), new ElementEventArgs(_LoadArhiveNow));
                this.OnPropertyChanged(() => LoadArhiveNow);
            }
        }

        bool _NeedRecreateBuf;
        /// <summary>
        /// Pushed to the driver before a read. After Selected it is refreshed from the driver's
        /// GetNeedRecreateBuf.
        /// </summary>
        public bool NeedRecreateBuf
        {
            get { return _NeedRecreateBuf; }
            set
            {
                _NeedRecreateBuf = value;
                this.OnPropertyChanged(() => NeedRecreateBuf);
            }
        }
        /// <summary>
        /// Re-fetched from AppContext at the start of Print, GetArhives and GetArhivesRange. The
        /// completion handler, SetRange and Selected use whatever instance was stored last.
        /// </summary>
        DriverBase driver;

        bool _Isblocked;
        public bool Isblocked
        {
            get { return _Isblocked; }
            set
            {
                _Isblocked = value;
                this.OnPropertyChanged(() => Isblocked);
            }
        }

        bool _IsRangeUse;
        /// <summary>
        /// When true, the driver receives it as IsJRangeUse and Selected also filters by the
        /// Begin–End period.
        /// </summary>
        public bool IsRangeUse
        {
            get { return _IsRangeUse; }
            set
            {
                _IsRangeUse = value;
                this.OnPropertyChanged(() => IsRangeUse);
            }
        }

        ObservableCollection<AdmEventsRecord> _Result;
        public ObservableCollection<AdmEventsRecord> Result
        {
            get { return _Result; }
            set
            {
                _Result = value;
                this.OnPropertyChanged(() => Result);
            }
        }



        /// <summary>
        /// Begin is truncated to the start of the current minute and End is moved to its last
        /// second. For example, a start at 14:37:22 gives Begin 14:37:00 and End 14:37:59. Every
        /// category flag starts on, which makes SelectAll true.
        /// </summary>
        public ArchAdmEventsModel()
        {
            this._Isblocked = true;
            this.IsRangeUse = false;
            this._Result = new ObservableCollection<AdmEventsRecord>();
            channals = new List<ushort>();
            this._Begin = new DateTContent(DateTime.Now, "Начало", 0);
            this._Begin.NeedShowLamp = false;
            this._Begin.SetValue_n(_Begin.Value.AddSeconds(-1 * this._Begin.Value.Second));
            this._End = new DateTContent(DateTime.Now, "Окончание", 1);
            _End.NeedShowLamp = false;
            this._End.SetValue_n(_End.Value.AddSeconds(-1 * this._End.Value.Second));
            this._End.SetValue_n(_End.Value.AddSeconds(59));

            // The grid must exist before SetDB_Param, because that method writes each of its four
            // cells.
            _isitDB_Param = new bool[2, 2];
            SetDB_Param(true);
            _isitSystemParam = true;
            _isitGeneral = true;
            _SelectAll = true;
            Singleton<AppContext>.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.ReConnect.ToString(), OnReconect);

            _LoadArhiveNow = false;
            NeedRecreateBuf = true;
        }

        /// <summary>
        /// comand 0 tells the completion handler to fill Result through Selected.
        /// </summary>
        public void GetArhives()
        {
            driver = (DriverBase)Singleton<AppContext>.Instance.Driver;
            comand = 0;
            // The Cancelled branch of the completion handler later reports the interruption and
            // clears LoadArhiveNow.
            if (LoadArhiveNow)
            {
                driver.WorkProc.CancelAsync();
                return;
            }

            // Setup happens only while the worker is idle. StartJ takes Begin's minute at second 0
            // and StopJ takes End's minute at second 59, so an End of 14:37 covers records up to
            // 14:37:59.
            if (!driver.WorkProc.IsBusy)
            {
                driver.WorkProc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
                LoadArhiveNow = true;
                driver.IsJRangeUse = IsRangeUse;
                driver.StartJ = new DateTime(Begin.Value.Year, Begin.Value.Month, Begin.Value.Day, Begin.Value.Hour, Begin.Value.Minute, 0);
                driver.StopJ = new DateTime(End.Value.Year, End.Value.Month, End.Value.Day, End.Value.Hour, End.Value.Minute, 59);
                driver.SetNeedRecreateBuf(ArchType.AdmArhiv, NeedRecreateBuf);
            }
            // The driver read is requested whether or not the worker was idle.
            driver.GetAdmEventsArchiv();
        }



        /// <summary>
        /// Returns without doing anything while the worker is busy.
        /// </summary>
        public void GetArhivesRange()
        {
            driver = (DriverBase)Singleton<AppContext>.Instance.Driver;
            if (driver.WorkProc.IsBusy) return;
            // The handler is removed before it is added, so it stays attached only once. Removing
            // a handler that is not attached has no effect.
            try
            {
                driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
            }
            catch
            {
            }
            driver.WorkProc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);

            // comand 1 tells the completion handler to set the period instead of filling Result.
            comand = 1;
            // DevV1 and DevV2 devices report their archive period directly; a work file is read
            // whole and SetRange derives the period from the first and last records.
            if (driver.InOutProtocol.Device.CT == ConnectionType.DevV1 ||
              driver.InOutProtocol.Device.CT == ConnectionType.DevV2)
                driver.GetJNSRange();
            else
                driver.GetAdmEventsArchiv();
        }


        DateTContent _Begin;
        public DateTContent Begin
        {
            get { return _Begin; }
            set {_Begin = value;
                this.OnPropertyChanged(() => Begin);
            }
        }


        DateTContent _End;
        public DateTContent End
        {
            get { return _End; }
            set { _End = value;
                this.OnPropertyChanged(() => End);
            }
        }


        /// <summary>
        /// Returns a new content object with Begin's date and time down to the second and index 0.
        /// OnEndCh does the same for End with index 1.
        /// </summary>
        public DateTContent OnBeginCh()
        {
            DateTContent d = new DateTContent(new DateTime(Begin.Value.Year, Begin.Value.Month, Begin.Value.Day, Begin.Value.Hour, Begin.Value.Minute, Begin.Value.Second), "Начало", 0);

            return d;
        }
        public DateTContent OnEndCh()
        {
            DateTContent d = new DateTContent(new DateTime(End.Value.Year, End.Value.Month, End.Value.Day, End.Value.Hour, End.Value.Minute, End.Value.Second), "окончание", 1);

            return d;
        }

        /// <summary>
        /// Each path that ends a read detaches this handler, so the next GetArhives or
        /// GetArhivesRange attaches it afresh. The outer catch swallows any exception, including an
        /// e.Result that is not a WorkProc_Type.
        /// </summary>
        private void WorkProc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e == null) return;

                // On an error or a cancel, a message is reported, the status bar text is cleared
                // and LoadArhiveNow goes back to false.
                if (e.Error != null)
                {
                    Singleton<AppContext>.Instance.ErrorReportMSG(e.Error.Message, "", MsgType.Error);
                    driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);

                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs(""));
                    LoadArhiveNow = false;
                    return;
                }
                if (e.Cancelled) /////Если  отменили процесс
                {
                    Singleton<AppContext>.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                    driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);

                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs(""));
                    LoadArhiveNow = false;
                    return;
                }

                // Both full-read kinds share one branch, and comand decides what is done with the
                // buffer.
                switch ((WorkProc_Type)e.Result)
                {
                    case WorkProc_Type.ReadJASArhivFromDev:
                    case WorkProc_Type.AdmEventsArchiv:
                        {
                            try
                            {
                                driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
                            }
                            catch
                            {
                            };
                            // A read with errors only raises a warning. The possibly partial
                            // buffer is still filtered or used for the range.
                            if (driver.work_haserro)
                                Singleton<AppContext>.Instance.ErrorReportMSG("В процессе чтения возникли ошибки." + "\nВозможно, данные будут не полные.", "", MsgType.Error);
                            if (comand == 0)
                                Selected();
                            if (comand == 1)
                            { /*Задание временных рамок */

                                SetRange();


                            }

                        }
                        break;
                    // The range read leaves the period in the driver's StartJ/StopJ. Upload and
                    // the property notifications push the values to the view, and
                    // Arch_J_PeriodGets announces them.
                    case WorkProc_Type.ReadJASDevRange:
                        { /*Получение дат чтения*/
                            try
                            {
                                driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
                            }
                            catch
                            {
                            };
                            Begin.SetValue_n(driver.StartJ);
                            End.SetValue_n(driver.StopJ);
                            Begin.Upload();
                            End.Upload();
                            this.OnPropertyChanged(() => Begin);
                            this.OnPropertyChanged(() => End);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.Arch_J_PeriodGets.ToString());
                        }
                        break;
                    default:
                        break;
                }
            }
            catch
            {

            };
        }

        /// <summary>
        /// Begin comes from the first buffered record and End from the last, as the buffer is
        /// ordered. An empty buffer gives the current time for both. Rounding matches the
        /// constructor: a first record at 09:15:42 gives 09:15:00, and a last record at 17:02:10
        /// gives 17:02:59.
        /// </summary>
        private void SetRange()
        {
            var f = driver.AdmEventsArhivBuffer.FirstOrDefault();
            if (f != null)
                Begin.SetValue_n(f.DateAndTime);
            else
                Begin.SetValue_n(DateTime.Now);
            Begin.SetValue_n(Begin.Value.AddSeconds(-1 * Begin.Value.Second));
            Begin.Upload();
            var l = driver.AdmEventsArhivBuffer.LastOrDefault();
            if (l != null)
                End.SetValue_n(l.DateAndTime);
            else
                End.SetValue_n(DateTime.Now);
            End.SetValue_n(End.Value.AddSeconds(-1 * End.Value.Second));
            End.SetValue_n(End.Value.AddSeconds(59));
            End.Upload();
            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.Arch_J_PeriodGets.ToString());

        }



        /// <summary>
        /// Starts from the whole driver buffer. A channel filter applies only when SelectAll is
        /// off, and a period filter applies only when IsRangeUse is on.
        /// </summary>
        void Selected()
        {
            try
            {
                _Result.Clear();
                List<AdmEventsRecord> l = driver.AdmEventsArhivBuffer;
                if (!SelectAll)
                {

                    // Each flag maps to a record channel: general to 6, system parameters to 7,
                    // DB1TV to 8, DB1IK to 9, DB2TV to 10 and DB2IK to 11. With only DB1TV and
                    // DB2IK on, the list holds 8 and 11.
                    channals.Clear();
                    if (isitGeneral)
                    {
                        channals.Add(6);
                    }
                    if (isitSystemParam)
                    {
                        channals.Add(7);
                    }

                    if (isitSystemParam)
                    {
                        channals.Add(7);
                    }
                    if (DB1TV)
                    {
                        channals.Add(8);
                    }
                    if (DB2TV)
                    {
                        channals.Add(10);
                    }
                    if (DB1IK)
                    {
                        channals.Add(9);
                    }
                    if (DB2IK)
                    {
                        channals.Add(11);
                    }

                    // With no flag on, the list is empty, so no channel filter is applied and
                    // every record passes.
                    if (channals.Count() > 0)
                        l = l.Where(it => channals.Contains(it.Ch)).ToList<AdmEventsRecord>();

                }


                if (IsRangeUse)
                {
                    // Begin and End are swapped when reversed, so the inclusive range below still
                    // selects records.
                    if (Begin.Value > End.Value)
                    {
                        var tmp = End.Value;
                        End.Value = Begin.Value;
                        Begin.SetValue_n(tmp);
                    }
                    l = l.Where(it => it.DateAndTime >= Begin.Value && it.DateAndTime <= End.Value).ToList<AdmEventsRecord>();
                }
                // Replacing Result raises its change notification, so the view rebinds to the new
                // collection.
                Result = BConverter.ToObservableCollection<AdmEventsRecord>(l);
                NeedRecreateBuf = driver.GetNeedRecreateBuf(ArchType.AdmArhiv);

            }
            catch
            {
            }
            // Runs even after a swallowed exception, so the loading flag is always cleared and the
            // status bar always gets the completion text.
            LoadArhiveNow = false;
            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Обработка журнала административных событий завершена"));

        }
        protected bool _isitGeneral;
        /// <summary>
        /// Each set recomputes SelectAll from all six flags, notifies the view and re-runs Selected
        /// on the current driver buffer.
        /// </summary>
        public  bool isitGeneral 
        {
            get
            {
                return _isitGeneral;
            }
            set
            {
                _isitGeneral = value;
                _SelectAll = wasselectall();
                this.OnPropertyChanged(() => SelectAll);
                this.OnPropertyChanged(() => isitGeneral);
                Selected();
            }
        }
        protected bool _isitSystemParam;
        public bool isitSystemParam
        {
            get
            {
                return _isitSystemParam;
            }
            set
            {
                _isitSystemParam = value;
                _SelectAll = wasselectall();
                this.OnPropertyChanged(() => SelectAll);
                this.OnPropertyChanged(() => isitSystemParam);
                Selected();
            }
        }
        /// <summary>
        /// A 2×2 grid in which, per the getters, row 0 holds the TV flags and row 1 the IK flags,
        /// with column 0 for DB1 and column 1 for DB2.
        /// </summary>
        protected bool[,] _isitDB_Param;
        /// <summary>
        /// Reads true only when all four cells are set. Setting it writes all four cells at once.
        /// </summary>
        public bool isitDB_Param 
        {
            get
            {
                return GetDB_Param();
            }
            set
            {
              SetDB_Param( value);
                _SelectAll = wasselectall();
                this.OnPropertyChanged(() => DB1TV);
                this.OnPropertyChanged(() => DB2TV);
                this.OnPropertyChanged(() => DB1IK);
                this.OnPropertyChanged(() => DB2IK);
                this.OnPropertyChanged(() => isitDB_Param);
                this.OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }

        /// <summary>
        /// Counts the set cells, so 3 of 4 set still returns false.
        /// </summary>
        private bool GetDB_Param()
        {
            int n = 0;
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                {
                    if (_isitDB_Param[i, j]) n++;
                }
            if (n != 4) return false; else return true;
        }
        private void SetDB_Param(bool value)
        {

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    _isitDB_Param[i, j] = value;
                }
            }
        }
        public bool DB1TV 
        {
            get
            {
                return _isitDB_Param[0, 0];
            }
            set
            {
                _isitDB_Param[0, 0] = value;
                _SelectAll = wasselectall();
                this.OnPropertyChanged(() => isitDB_Param);
                this.OnPropertyChanged(() => DB1TV);
                this.OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }

        public bool DB2TV 
        {
            get
            {
                return _isitDB_Param[0, 1];
            }
            set
            {
                _isitDB_Param[0, 1] = value;
                _SelectAll = wasselectall();
                this.OnPropertyChanged(() => isitDB_Param);
                this.OnPropertyChanged(() => DB2TV);
                this.OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }

        public bool DB1IK
        {
            get
            {
                return _isitDB_Param[1, 0];
            }
            set
            {
                _isitDB_Param[1, 0] = value;
                _SelectAll = wasselectall();
                this.OnPropertyChanged(() => isitDB_Param);
                this.OnPropertyChanged(() => DB1IK);
                this.OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }

        public bool DB2IK 
        {
            get
            {
                return _isitDB_Param[1, 1];
            }
            set
            {
                _isitDB_Param[1, 1] = value; _SelectAll = wasselectall();
                this.OnPropertyChanged(() => isitDB_Param);
                this.OnPropertyChanged(() => DB2IK);
                this.OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }
        protected bool _SelectAll;
        /// <summary>
        /// Backing fields are written directly, so the individual flag setters and their Selected
        /// calls do not run. All dependents are notified, and Selected runs once at the end.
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
                _isitSystemParam = _SelectAll;
                SetDB_Param(_SelectAll);
                this.OnPropertyChanged(() => isitDB_Param);
                this.OnPropertyChanged(() => DB1TV);
                this.OnPropertyChanged(() => DB2TV);
                this.OnPropertyChanged(() => DB1IK);
                this.OnPropertyChanged(() => DB2IK);
                this.OnPropertyChanged(() => isitSystemParam);
                this.OnPropertyChanged(() => isitGeneral);
                this.OnPropertyChanged(() => SelectAll);
                Selected();
            }
        }
        /// <summary>
        /// True only when the general flag, the system parameter flag and all four grid cells are
        /// on.
        /// </summary>
        private bool wasselectall()
        {
            if (GetDB_Param() && _isitSystemParam && _isitGeneral == true)
                return true;
            else
                return false;
        }

    }
}
