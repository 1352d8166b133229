/*
 * Reads device archives (hour, day, month, and a result archive tied to the day archive) for a
 * bound view, and turns them into HTML and CSV reports. It starts jobs on the driver's background
 * worker and advances through their completions. It copies the buffers the driver fills into page
 * objects. Every job follows one pattern: WorkProc_RunWorkerCompleted is detached and reattached,
 * a driver call starts the job, and the completion handler branches on the WorkProc_Type in
 * e.Result to start the next call or fill pages. GetArhives, GetArhivesRange, the completion
 * handler and OnExit share step, command, needterminate and hasEnd; command decides whether a
 * finished read fills values (0) or only sets a period (1). The selection properties keep mutually
 * exclusive flags and push the choice into every page, and Print, PrintResult and CreateReport
 * write files from the selected pages and open them through the shell.
 */
using DalriLin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Termostat.Common.Interfaces;
using Termostat.units;
using UEventPools;
using AppContext = Termostat.units.AppContext;

namespace AlneTro.Model
{
   public class ArchModel:BaseModel
    {
        /// <summary>
        /// Driver whose WorkProc runs every job started here. GetArhives, GetArhivesRange, OnExit
        /// and CreateReport re-read it from AppContext.Instance.Driver, so the handler, Selected
        /// and SetRange act on whichever driver the latest of those calls fetched.
        /// </summary>
        public SelbeMex.Drivers.DriverBase driver;

        /// <summary>
        /// Report type taken from OnType_REP events by OnType_REPChanged; the constructor resets it
        /// to 0.
        /// </summary>
        private Int32 Type_REP = 0;

        public List<SelbeMex.units.ResultRecordEx> ResultVlues = null;

        /// <summary>
        /// Set by OnExit. Once true, WorkProc_RunWorkerCompleted returns at entry, so a completion
        /// arriving during shutdown neither fills pages nor starts another read.
        /// </summary>
        private bool hasEnd = false;

        #region private properties

        /// <summary>
        /// True while a read chain started by GetArhives is running. A GetArhives call made while
        /// it is true cancels the running job instead of starting one. Errors, cancels, exceptions
        /// and the final fill (Selected or ResultSelect) set it back to false.
        /// </summary>
        private bool _LoadArhiveNow;

        public bool LoadArhiveNow
        {
            get { return _LoadArhiveNow; }
            set
            {
                _LoadArhiveNow = value;
                OnPropertyChanged(() => LoadArhiveNow);
            }
        }

        /// <summary>
        /// Passed to the parameter window that SelectedElementNS opens; created once in the
        /// constructor.
        /// </summary>
        private SelbeMex.units.SumNsTranslator Translator;

        /// <summary>
        /// Backing field of isMKS, the flag applied to every page by setmks, Arhivemks and
        /// Resultmks.
        /// </summary>
        private bool _IsMks;

        //Свойства для хранения высоты нижней панели
        private Double defCurarhsumHeight;

        /// <summary>
        /// Remembers the last positive height the bottom panel had, so the panel can return to that
        /// size after being collapsed to 0.
        /// </summary>
        protected GridLength _arhsumHeight;

        /// <summary>
        /// Height actually applied to the panel; 0 pixels hides it.
        /// </summary>
        private GridLength _CurarhsumHeight = new GridLength(0, GridUnitType.Pixel);

        public GridLength CurarhsumHeight
        {
            get
            {
                // An Auto length carries no pixel size, so on first read it is replaced with a
                // pixel length of the remembered height.
                if (_CurarhsumHeight.IsAuto) _CurarhsumHeight = new GridLength(_arhsumHeight.Value, GridUnitType.Pixel);
                return _CurarhsumHeight;
            }
            set
            {
                _CurarhsumHeight = value;
                // Only a positive value that differs from the remembered one is stored, so
                // collapsing to 0 keeps the old size. Example: the user drags the panel to 250,
                // selecting the hour archive sets 0 and leaves 250 remembered, and selecting the
                // day archive again with DayResult on restores 250.
                if (_arhsumHeight.Value!=_CurarhsumHeight.Value)
                {
                    if (_CurarhsumHeight.Value > 0) arhsumHeight = _CurarhsumHeight;
                }
                OnPropertyChanged(() => CurarhsumHeight);
            }
        }

        public GridLength arhsumHeight
        {
            get { return _arhsumHeight; }
            set
            {
                _arhsumHeight = value; OnPropertyChanged(() => arhsumHeight);
            }
        }
        /// <summary>
        /// Shows the result panel at its remembered height only when the day archive is selected
        /// and DayResult is on; any other combination collapses it to 0 pixels. The archive-type
        /// setters, DayResult and the constructor call it after each change.
        /// </summary>
        private void SetCurarhsumHeightVal()
        {
            if (_IsDayArchive && _DayResult)
            {
                CurarhsumHeight = arhsumHeight;
            }
            else
            {
                CurarhsumHeight = new GridLength(0, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Flag for the view; the constructor sets it to true and nothing else in this class
        /// changes it.
        /// </summary>
        public bool Isblocked
        {
            get { return _Isblocked; }
            set
            {
                _Isblocked = value;
                OnPropertyChanged(() => Isblocked);
            }
        }
        private bool _Isblocked;

       
        private List<SelbeMex.units.ArhivePage> _ArhivePages;

        /// <summary>
        /// Hour, Day and Month pages at indexes 0, 1 and 2, in the order the constructor adds them.
        /// </summary>
        public List<SelbeMex.units.ArhivePage> ArhivePages
        {
            get { return _ArhivePages; }
            set { _ArhivePages = value; OnPropertyChanged(() => ArhivePages); }
        }

        private SelbeMex.units.ResultArhivePage _ArhiveResult;

        /// <summary>
        /// Page holding the result archive that follows a day read; ResultSelect fills it and
        /// PrintResult and Print read its selected rows.
        /// </summary>
        public SelbeMex.units.ResultArhivePage ArhiveResult
        {
            get { return _ArhiveResult; }
            set { _ArhiveResult = value; OnPropertyChanged(() => ArhiveResult); }
        }

        private SelbeMex.units.ArhivePage _SelectedPage;
        /// <summary>
        /// Page of the current archive type. The archive-type setters point it at Hour, Day or
        /// Month, so it refers to the same object as one of those.
        /// </summary>
        public SelbeMex.units.ArhivePage SelectedPage
        {
            get { return _SelectedPage; }
            set { _SelectedPage = value; OnPropertyChanged(() => SelectedPage); }
        }

        /// <summary>
        /// Hour, Day and Month index straight into ArhivePages. They depend on the constructor's
        /// order and on the list still holding three pages, so after ClearALL empties it these
        /// accessors throw.
        /// </summary>
        public SelbeMex.units.ArhivePage Hour
        {
            get
            {
                return ArhivePages[0];
            }
            set
            {
                ArhivePages[0] = value;
                OnPropertyChanged(() => Hour);
            }
        }
        public SelbeMex.units.ArhivePage Day
        {
            get
            {
                return ArhivePages[1];
            }
            set
            {
                ArhivePages[1] = value;
                OnPropertyChanged(() => Day);
            }
        }
        public SelbeMex.units.ArhivePage Month
        {
            get
            {
                return ArhivePages[2];
            }
            set
            {
                ArhivePages[2] = value;
                OnPropertyChanged(() => Month);
            }
        }

        /// <summary>
        /// When true, the driver is told to read only Begin..End of the page, and Selected and
        /// ResultSelect filter the buffers to that span. When false, whole buffers are shown.
        /// </summary>
        public bool IsRangeUse
        {
            get { return _IsRangeUse; }
            set { _IsRangeUse = value; OnPropertyChanged(() => IsRangeUse); }
        }
        private bool _IsRangeUse;

        /// <summary>
        /// Set to 0 by GetArhives, so completions fill pages. Set to 1 by GetArhivesRange, so
        /// completions only derive the period. It keeps its value until the other entry point
        /// changes it.
        /// </summary>
        private Int32 command = 0;
        /// <summary>
        /// Stage of the read chain. 1 to 4 are the settings stages after a copy, 5 means an archive
        /// read is next or just done, 6 means a day read finished and a result read may follow, and
        /// 0 follows a cancel, a stop or an exception.
        /// </summary>
        private Int32 step = 0;

        public void Get_Arhives()
        {
            if (step != 5 || step != 6) step = 5;
            GetArhives();
        }

        /// <summary>
        /// Set when GetArhives finds the worker busy. The copy, system-settings, DB1 and DB2
        /// completions check it and end the chain with a message instead of starting the next
        /// stage. Reset at the start of each GetArhives call.
        /// </summary>
        private bool needterminate = false;
        /// <summary>
        /// Starts or cancels a read for the selected archive type. If a load is running, it asks
        /// the worker to cancel. If the worker is busy with other work, it sets needterminate and
        /// pumps UI messages until the worker is idle, without starting a read. Otherwise the
        /// worker is idle: it wires the handler, marks the load as running and starts the read,
        /// whose completion drives the rest of the chain.
        /// </summary>
        public void GetArhives()
        {
            needterminate = false;

            // Fetched on every call, so the driver currently in AppContext is the one used.
            driver = (SelbeMex.Drivers.DriverBase)AppContext.Instance.Driver;


            step = 5;

            // command 0 makes the completion handler fill the pages through Selected and
            // ResultSelect instead of deriving a range.
            command = 0;

            if (LoadArhiveNow)
            {
                // Cancelling makes the job complete with e.Cancelled, which the handler turns into
                // the end of the chain and a message.
                driver.WorkProc.CancelAsync();
            }

            else if (step < 6 && driver.WorkProc.IsBusy)
            {
                // DoEvents keeps the UI thread handling messages while it waits, so the busy job's
                // completion can reach the handler. The handler sees needterminate and stops that
                // chain instead of going on to the next stage.
                needterminate = true;
                while (driver.WorkProc.IsBusy)
                {
                    driver.DoEvents();
                }

            }
            else
            {
                if (!driver.WorkProc.IsBusy)
                {
                    LoadArhiveNow = true;
                    try
                    {
                        // Detaching before attaching leaves exactly one subscription; removing a
                        // handler that is not attached does nothing, and the try/catch only guards
                        // the call.
                        driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    }
                    catch { }
                    driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                }

                // step was just set to 5, so the archive read for curenttype runs; case 6 reads
                // the result archive.
                switch (step)
                {
                    case 5:
                        switch (curenttype)
                        {
                            case ArchType.HourArhiv:
                                driver.IsARangeUse = IsRangeUse;
                                // Hour reads are widened to whole hours on the same dates: a Begin
                                // of 10:37:12 becomes 10:00:00 and an End of 14:05:00 becomes
                                // 14:59:59.
                                driver.StartA = new DateTime(
                                    Hour.Begin.Value.Year, Hour.Begin.Value.Month, Hour.Begin.Value.Day,
                                    Hour.Begin.Value.Hour, 0, 0
                                    );
                                driver.StopA = new DateTime(
                                    Hour.End.Value.Year, Hour.End.Value.Month, Hour.End.Value.Day,
                                    Hour.End.Value.Hour, 59, 59
                                    );
                                driver.ReadHourArciv(); break;
                            case ArchType.DayArhiv:
                                driver.IsARangeUse = IsRangeUse;
                                // Day reads cover whole days, from 00:00:00 on the Begin date to
                                // 23:59:59 on the End date.
                                driver.StartA = new DateTime(
                                    Day.Begin.Value.Year, Day.Begin.Value.Month, Day.Begin.Value.Day,
                                    0, 0, 0
                                    );
                                driver.StopA = new DateTime(
                                    Day.End.Value.Year, Day.End.Value.Month, Day.End.Value.Day,
                                    23, 59, 59
                                    );
                                driver.ReadDayArciv(); break;
                            case ArchType.MonthArhiv:
                                driver.IsARangeUse = IsRangeUse;
                                // Month reads use the month page's own dates with the same
                                // whole-day bounds; the start is not moved to the first of the
                                // month.
                                driver.StartA = new DateTime(
                                    Month.Begin.Value.Year, Month.Begin.Value.Month, Month.Begin.Value.Day,
                                    0, 0, 0
                                    );
                                driver.StopA = new DateTime(
                                    Month.End.Value.Year, Month.End.Value.Month, Month.End.Value.Day,
                                    23, 59, 59
                                    );
                                driver.ReadMonthArciv(); break;
                        }
                        break;
                    case 6:
                        if (DayResult)
                        {
                            if (!driver.WorkProc.IsBusy)
                            {
                                driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                                driver.IsARangeUse = IsRangeUse;
                                driver.StartA = new DateTime(
                                    Day.Begin.Value.Year, Day.Begin.Value.Month, Day.Begin.Value.Day,
                                    0, 0, 0
                                    );
                                // The result read starts one day before the day range, so the
                                // result buffer can also hold the entry for the day before the
                                // first selected day.
                                driver.StartA = driver.StartA.AddDays(-1);
                                driver.StopA = new DateTime(
                                    Day.End.Value.Year, Day.End.Value.Month, Day.End.Value.Day,
                                    23, 59, 59
                                    );
                            }

                            driver.ReadResultArciv();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Detaches the completion handler. Each -= removes one subscription, so the two calls
        /// clear it even if it had been attached twice. A null driver or worker is skipped.
        /// </summary>
        public void unsubscibeWorkProc()
        {
            if (driver!=null)
            {
                if (driver.WorkProc!=null)
                {
                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                }
            }
        }

         
        /// <summary>
        /// Current-database flag, read live from the tree builder's settings. The handler raises a
        /// change for it after the system settings are read, so bindings fetch the new value.
        /// </summary>
        public bool CurentDB
        {
            get
            {
                return ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsdb.CurrentDB.Value;
            }
        }
        /// <summary>
        /// Single completion handler for every job started here. It ignores all completions after
        /// OnExit and ends the chain on an error or a cancel. Otherwise it switches on the returned
        /// WorkProc_Type: settings stages chain into the next driver call, archive reads fill pages
        /// or set the period, and range queries copy the driver's StartA and StopA into a page.
        /// Each branch detaches the handler first and reattaches it only before starting another
        /// job, so at most one subscription stays live.
        /// </summary>
        private void WorkProc_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (hasEnd) return;

                if (e == null) return;

                if (e.Error != null)
                {
                    // An error ends the chain and sets step back to 5, the ready state, so a later
                    // GetArhives can read again.
                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    LoadArhiveNow = false;
                    step = 5;
                    AppContext.Instance.ErrorReportMSG(e.Error.Message, "", MsgType.Error);
                }
                else if (e.Cancelled)
                {
                    // A cancel, from GetArhives or OnExit, ends the chain with step 0 and a
                    // message.
                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                    LoadArhiveNow = false;
                    step = 0;
                    AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                }
                else
                {
                    // e.Result must hold a WorkProc_Type. Any other value throws, and the outer
                    // catch resets the state and shows the exception message.
                    switch ((Termostat.Common.Interfaces.WorkProc_Type)e.Result)
                    {
                        // Settings chain: Copy_To starts GetSystemSettings (step 1), SysSettigs
                        // starts GetDB1SettinsCH (step 2), DB1Settins starts GetDB2SettinsCH (step
                        // 3), DB2Settins starts StopSettinsRead (step 4), and SettingsLoad starts
                        // the archive read (step 5). Each stage stops instead when needterminate
                        // is set.
                        case Termostat.Common.Interfaces.WorkProc_Type.Copy_To:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                            step = 1;

                            if (needterminate)
                            {
                                LoadArhiveNow = false;
                                step = 0;
                                AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                                return;
                            }

                            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                            driver.GetSystemSettings();
                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.SysSettigs:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;

                            if (needterminate)
                            {
                                LoadArhiveNow = false;
                                step = 0;
                                AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                                return;
                            }

                            // The settings now hold the database flag just read, so the view is
                            // told to re-read CurentDB.
                            OnPropertyChanged(() => CurentDB);

                            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                            step = 2;
                            driver.GetDB1SettinsCH();
                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.DB1Settins:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;

                            if (needterminate)
                            {
                                LoadArhiveNow = false;
                                step = 0;
                                AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                                return;
                            }

                            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                            step = 3;
                            driver.GetDB2SettinsCH();
                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.DB2Settins:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;

                            if (needterminate)
                            {
                                LoadArhiveNow = false;
                                step = 0;
                                AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                                return;
                            }

                            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                            step = 4;
                            driver.StopSettinsRead();
                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.SettingsLoad:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                            step = 5;
                            // Settings finished: the read for the selected type starts, using the
                            // StartA, StopA and IsARangeUse already set on the driver.
                            switch (curenttype)
                            {
                                case ArchType.HourArhiv:
                                    driver.ReadHourArciv();
                                    break;
                                case ArchType.DayArhiv:
                                    driver.ReadDayArciv();
                                    break;
                                case ArchType.MonthArhiv:
                                    driver.ReadMonthArciv();
                                    break;
                            }
                            break;
                        // Hour and month reads end the chain. With command 0 the buffer is copied
                        // into the page; with command 1 the period is derived from the buffer and
                        // step goes back to 5. The mks flag is then re-read from settings and
                        // applied to every page.
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadHourArhiv:
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadMonthArhiv:
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadHourArhivFromDev:
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadMonthArhivFromDev:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;

                            // work_haserro marks a read that finished with errors; a message is
                            // shown, and the data that was read is still used.
                            if(driver.work_haserro) AppContext.Instance.ErrorReportMSG("В процессе чтения возникли ошибки.\nВозможно, данные будут не полные.", "", MsgType.Error);

                            if (command == 0)
                                Selected();
                            else if (command == 1)
                            {
                                SetRange();
                                step = 5;
                            }
                            isMKS = ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).ASettings.IsMks.Value;
                            setmks();

                            break;
                        // Day reads set step 6. With DayResult on, Selected leaves LoadArhiveNow
                        // true and this branch chains a result read starting one day earlier. The
                        // completion of that read (ReadResultArhiv) ends the chain through
                        // ResultSelect.
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadDayArhiv:
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadDayArhivFromDev:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;

                            if(driver.work_haserro) AppContext.Instance.ErrorReportMSG("В процессе чтения возникли ошибки.\nВозможно, данные будут не полные.", "", MsgType.Error);

                            step = 6;
                            if (command == 0)
                                Selected();
                            else if (command == 1)
                            {
                                SetRange();
                            }

                            if (hasEnd)
                            {
                                break;
                            }

                            if (DayResult)
                            {
                                try
                                {
                                    driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                                }
                                catch { }
                                driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
                                // StartA still holds the day read's start, so moving it back one
                                // day makes the result read cover the day before the first day as
                                // well.
                                driver.StartA = driver.StartA.AddDays(-1);
                                driver.ReadResultArciv();
                            }

                            isMKS = ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).ASettings.IsMks.Value;
                            setmks();
                            // SelectedPage is raised again because its content changed while the
                            // reference stayed the same.
                            OnPropertyChanged(() => SelectedPage);

                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadResultArhiv:
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadResultArhivFromDev:
                            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;

                            if(driver.work_haserro) AppContext.Instance.ErrorReportMSG("В процессе чтения возникли ошибки.\nВозможно, данные будут не полные.", "", MsgType.Error);

                            // hasEnd is checked again before filling, so a shutdown that starts
                            // during this handler skips ResultSelect.
                            if (hasEnd)
                            {
                                break;
                            }

                            // Result values are copied into ArhiveResult only for command 0; a
                            // range query copies nothing.
                            if (command == 0)
                                ResultSelect();
                            else if (command == 1)
                            {
                            }

                            isMKS = ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).ASettings.IsMks.Value;
                            setmks();

                            break;
                        // Device range replies: the driver has put the archive's first and last
                        // times into StartA and StopA. These become the page's Begin and End, and
                        // an event announces the period. Only this hour branch uploads the values
                        // and re-applies mks before firing its event.
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadHourDevRange:
                            try
                            {
                                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                            }
                            catch { }
                            Hour.Begin.SetValue_n(driver.StartA);
                            Hour.End.SetValue_n(driver.StopA);
                            Hour.Begin.Upload();
                            Hour.End.Upload();

                            if (hasEnd)
                            {
                                break;
                            }

                            isMKS = ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).ASettings.IsMks.Value;
                            setmks();
                            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.Arch_H_PeriodGets.ToString());
                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadDayDevRange:
                            try
                            {
                                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                            }
                            catch { }
                            // Day and month periods are stored with SetValue_n only, without
                            // Upload, before their events fire.
                            Day.Begin.SetValue_n(driver.StartA);
                            Day.End.SetValue_n(driver.StopA);
                            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.Arch_D_PeriodGets.ToString());
                            break;
                        case Termostat.Common.Interfaces.WorkProc_Type.ReadMonthDevRange:
                            try
                            {
                                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                            }
                            catch { }
                            Month.Begin.SetValue_n(driver.StartA);
                            Month.End.SetValue_n(driver.StopA);
                            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.Arch_M_PeriodGets.ToString());
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the handler, such as a failed cast of e.Result or a failing
                // page call, ends the chain: step 0, loading off and the message shown.
                step = 0;
                LoadArhiveNow = false;
                AppContext.Instance.ErrorReportMSG(ex.Message, "", MsgType.Error);
            }
        }

        /// <summary>
        /// Builds a labelled date content from the current page's Begin, with the lamp hidden, for
        /// the view. Returns null when curenttype matches no archive page. The day branch also
        /// writes the copied value back into Day.Begin.
        /// </summary>
        public Termostat.ContentClasess.DateTContent OnBeginCh()
        {

            switch (curenttype)
            {
                case ArchType.HourArhiv:
                    var a = new Termostat.ContentClasess.DateTContent(
                    new DateTime(
                        Hour.Begin.Value.Year, Hour.Begin.Value.Month, Hour.Begin.Value.Day,
                        Hour.Begin.Value.Hour, Hour.Begin.Value.Minute, Hour.Begin.Value.Second
                        ), "Начало", 0
                    );
                    a.NeedShowLamp = false;
                    return a;
                case ArchType.DayArhiv:
                    var b = new Termostat.ContentClasess.DateTContent(
                        new DateTime(
                            Day.Begin.Value.Year, Day.Begin.Value.Month, Day.Begin.Value.Day,
                            Day.Begin.Value.Hour, Day.Begin.Value.Minute, Day.Begin.Value.Second
                            ), "Начало", 0
                        );
                    b.NeedShowLamp = false;
                    Day.Begin.SetValue_n(b.Value);

                    return b;
                case ArchType.MonthArhiv:
                    var c = new Termostat.ContentClasess.DateTContent(
                        new DateTime(
                            Month.Begin.Value.Year, Month.Begin.Value.Month, Month.Begin.Value.Day,
                            Month.Begin.Value.Hour, Month.Begin.Value.Minute, Month.Begin.Value.Second
                            ), "Начало", 0
                        );
                    c.NeedShowLamp = false;
                    return c;
                default: return null;
            }
        }

        /// <summary>
        /// Same as OnBeginCh, but for End with the end label. It leaves NeedShowLamp as the
        /// constructor set it and writes nothing back.
        /// </summary>
        public Termostat.ContentClasess.DateTContent OnEndCh()
        {
            switch (curenttype)
            {
                case ArchType.HourArhiv:
                    var a = new Termostat.ContentClasess.DateTContent(
                    new DateTime(
                        Hour.End.Value.Year, Hour.End.Value.Month, Hour.End.Value.Day,
                        Hour.End.Value.Hour, Hour.End.Value.Minute, Hour.End.Value.Second
                        ), "Окончание", 0
                    );
                    return a;
                case ArchType.DayArhiv:
                    var b = new Termostat.ContentClasess.DateTContent(
                        new DateTime(
                            Day.End.Value.Year, Day.End.Value.Month, Day.End.Value.Day,
                            Day.End.Value.Hour, Day.End.Value.Minute, Day.End.Value.Second
                            ), "Окончание", 0
                        );
                    return b;
                case ArchType.MonthArhiv:
                    var c = new Termostat.ContentClasess.DateTContent(
                        new DateTime(
                            Month.End.Value.Year, Month.End.Value.Month, Month.End.Value.Day,
                            Month.End.Value.Hour, Month.End.Value.Minute, Month.End.Value.Second
                            ), "Окончание", 0
                        );
                    return c;
                default: return null;
            }
        }

        /// <summary>
        /// After a full read started by GetArhivesRange, sets the page period from the first and
        /// last buffer records, rounded outward to whole hours for the hour archive and whole days
        /// for day and month. An empty buffer uses the current time for that bound. The rounded
        /// values go into SelectedPage and are then copied into the matching Hour, Day or Month
        /// page with SetValue and Upload.
        /// </summary>
        private void SetRange()
        {

            switch (curenttype)
            {
                case ArchType.HourArhiv:
                    var BeginOne = driver.ArhBuffer.FirstOrDefault();
                    var EndOne = driver.ArhBuffer.LastOrDefault();


                    if (BeginOne != null)
                    {
                        SelectedPage.Begin.SetValue_n(BeginOne.TV1.DT);
                    }
                    else
                        SelectedPage.Begin.SetValue_n(DateTime.Now);

                    // The hour is cut by subtracting the seconds, then the minutes: 08:17:42
                    // becomes 08:17:00, then 08:00:00.
                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddSeconds(
                            (-1) * SelectedPage.Begin.Value.Second
                        ));

                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddMinutes(
                            (-1) * SelectedPage.Begin.Value.Minute
                        ));

                    if (EndOne != null)
                    {
                        SelectedPage.End.SetValue_n(EndOne.TV1.DT);
                    }
                    else
                        SelectedPage.End.SetValue_n(DateTime.Now);

                    // End is cut the same way and then moved to the last second of its hour:
                    // 12:03:10 becomes 12:00:00, then 12:00:59, then 12:59:59.
                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddSeconds(
                            (-1) * SelectedPage.End.Value.Second
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddMinutes(
                            (-1) * SelectedPage.End.Value.Minute
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddSeconds(
                        59));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddMinutes(
                        59));

                    // The rounded period is copied into the Hour page and uploaded, and
                    // SelectedPage's own values are uploaded after it.
                    Hour.Begin.SetValue(SelectedPage.Begin.Value);
                    Hour.Begin.Upload();
                    Hour.End.SetValue(SelectedPage.End.Value);
                    Hour.End.Upload();

                    SelectedPage.Begin.Upload();
                    SelectedPage.End.Upload();
                    break;
                case ArchType.DayArhiv:
                    var BeginOneDay = driver.ArhDayBuffer.FirstOrDefault();
                    var EndOneDay = driver.ArhDayBuffer.LastOrDefault();

                    if (BeginOneDay != null)
                    {
                        SelectedPage.Begin.SetValue_n(BeginOneDay.TV1.DT);
                    }
                    else
                        SelectedPage.Begin.SetValue_n(DateTime.Now);

                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddSeconds(
                            (-1) * SelectedPage.Begin.Value.Second
                        ));

                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddMinutes(
                            (-1) * SelectedPage.Begin.Value.Minute
                        ));

                    // Day bounds drop the hour as well: a first record at 14:22:05 becomes
                    // 00:00:00 of its date.
                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddHours(
                            (-1) * SelectedPage.Begin.Value.Hour
                        ));

                    if (EndOneDay != null)
                    {
                        SelectedPage.End.SetValue_n(EndOneDay.TV1.DT);
                    }
                    else
                        SelectedPage.End.SetValue_n(DateTime.Now);

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddSeconds(
                            (-1) * SelectedPage.End.Value.Second
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddMinutes(
                            (-1) * SelectedPage.End.Value.Minute
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddHours(
                            (-1) * SelectedPage.End.Value.Hour
                        ));

                    // End is moved to 23:59:59 of its own date: a last record at 06:10:00 becomes
                    // 00:00:00, then 23:59:59.
                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddSeconds(
                        59));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddMinutes(
                        59));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddHours(
                        23));

                    Day.Begin.SetValue(SelectedPage.Begin.Value);
                    Day.Begin.Upload();
                    Day.End.SetValue(SelectedPage.End.Value);
                    Day.End.Upload();
                    break;
                case ArchType.MonthArhiv:
                    // Month bounds use the same whole-day rounding as the day archive, taken from
                    // the month buffer.
                    var BeginOneMonth = driver.ArhMonthBuffer.FirstOrDefault();
                    var EndOneMonth = driver.ArhMonthBuffer.LastOrDefault();

                    if (BeginOneMonth != null)
                    {
                        SelectedPage.Begin.SetValue_n(BeginOneMonth.TV1.DT);
                    }
                    else
                        SelectedPage.Begin.SetValue_n(DateTime.Now);

                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddSeconds(
                            (-1) * SelectedPage.Begin.Value.Second
                        ));

                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddMinutes(
                            (-1) * SelectedPage.Begin.Value.Minute
                        ));

                    SelectedPage.Begin.SetValue_n(
                        SelectedPage.Begin.Value.AddHours(
                            (-1) * SelectedPage.Begin.Value.Hour
                        ));

                    if (EndOneMonth != null)
                    {
                        SelectedPage.End.SetValue_n(EndOneMonth.TV1.DT);
                    }
                    else
                        SelectedPage.End.SetValue_n(DateTime.Now);

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddSeconds(
                            (-1) * SelectedPage.End.Value.Second
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddMinutes(
                            (-1) * SelectedPage.End.Value.Minute
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddHours(
                            (-1) * SelectedPage.End.Value.Hour
                        ));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddSeconds(
                        59));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddMinutes(
                        59));

                    SelectedPage.End.SetValue_n(
                        SelectedPage.End.Value.AddHours(
                        23));


                    Month.Begin.SetValue(SelectedPage.Begin.Value);
                    Month.Begin.Upload();
                    Month.End.SetValue(SelectedPage.End.Value);
                    Month.End.Upload();


                    break;
            }

        }

        /// <summary>
        /// Works like a radio button. Setting true clears _Db2 directly, so Db2 raises no change,
        /// stores DBnum 1 and selects database index 0 on every page. Setting false only stores the
        /// flag.
        /// </summary>
        public bool Db1
        {
            get { return _Db1; }
            set
            {
                _Db1 = value;
                if (_Db1)
                {
                    _Db2 = false;
                    DBnum = 1;
                    setselecteddb(DBnum - 1);
                }
                OnPropertyChanged(() => Db1);
            }
        }

        private bool _Db1;
        private bool _Db2;
        /// <summary>
        /// 1 or 2 for the chosen database. Pages receive DBnum - 1 as an index, PrintResult passes
        /// DBnum - 1 to its creator, and the report file names use DBnum as it is.
        /// </summary>
        private Int32 DBnum;

        /// <summary>
        /// Selects database index db on each page and then re-applies the current TV to both of
        /// that page's database views. Each page has its own try block, so a page that throws does
        /// not stop the others.
        /// </summary>
        private void setselecteddb(Int32 db)
        {
            try
            {
                Hour.SetSelected(db);
                Hour.BD1.SetSelected(curenttv);
                Hour.BD2.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Day.SetSelected(db);
                Day.BD1.SetSelected(curenttv);
                Day.BD2.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Month.SetSelected(db);
                Month.BD1.SetSelected(curenttv);
                Month.BD2.SetSelected(curenttv);
            }
            catch { }
            try
            {
                ArhiveResult.SetSelected(db);
                ArhiveResult.BD1.SetSelected(curenttv);
                ArhiveResult.BD2.SetSelected(curenttv);
            }
            catch { }
        }

        /// <summary>
        /// Mirror of Db1: clears _Db1 directly, stores DBnum 2 and selects database index 1 on
        /// every page.
        /// </summary>
        public bool Db2
        {
            get { return _Db2; }
            set
            {
                _Db2 = value;
                if (_Db2)
                {
                    _Db1 = false;
                    DBnum = 2;
                    setselecteddb(DBnum - 1);
                }
                OnPropertyChanged(() => Db2);
            }
        }

        /// <summary>
        /// Applies a TV index to both database views of every page. Each call has its own guard, so
        /// a failure skips only that one view.
        /// </summary>
        private void setcurtv(Int32 curenttv)
        {
            try
            {
                Hour.BD1.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Hour.BD2.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Day.BD1.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Day.BD2.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Month.BD1.SetSelected(curenttv);
            }
            catch { }
            try
            {
                Month.BD2.SetSelected(curenttv);
            }
            catch { }
            try
            {
                ArhiveResult.BD1.SetSelected(curenttv);
            }
            catch { }
            try
            {
                ArhiveResult.BD2.SetSelected(curenttv);
            }
            catch { }
        }

        /// <summary>
        /// Setting a TV flag true sets curenttv (Tv1 to 0, Tv2 to 1, Tv3 to 2), pushes it into the
        /// pages and sets other flags false through their setters. Tv1 clears Tv3, Tv2 clears Tv1
        /// and Tv3, and Tv3 clears Tv1 and Tv2. A false value skips the block, so the setters do
        /// not call each other in a loop.
        /// </summary>
        public bool Tv1
        {
            get { return _Tv1; }
            set
            {
                _Tv1 = value;
                if (_Tv1)
                {
                    curenttv = 0;
                    setcurtv(curenttv);
                    Tv3 = false;
                }
                OnPropertyChanged(() => Tv1);
            }
        }

        public bool Tv2
        {
            get { return _Tv2; }
            set
            {
                _Tv2 = value;
                if (_Tv2)
                {
                    curenttv = 1;
                    setcurtv(curenttv);
                    Tv1 = false;
                    Tv3 = false;


                }
                OnPropertyChanged(() => Tv2);
            }
        }

        public bool Tv3
        {
            get { return _Tv3; }
            set
            {
                _Tv3 = value;
                if (_Tv3)
                {
                    curenttv = 2;
                    setcurtv(curenttv);
                    Tv1 = false;
                    Tv2 = false;
                }
                OnPropertyChanged(() => Tv3);
            }
        }

        private bool _Tv1;
        private bool _Tv2;
        private bool _Tv3;

        /// <summary>
        /// Zero-based TV index. It picks the column in Arch[curenttv] and appears as curenttv + 1
        /// in report file names.
        /// </summary>
        private Int32 curenttv = 0;

        /// <summary>
        /// The three archive-type flags are mutually exclusive. Setting one true sets curenttype,
        /// points SelectedPage at its page and clears the other two through their setters, whose
        /// false path does nothing more. It then recomputes the panel height.
        /// </summary>
        public bool IsHoureArchive
        {
            get { return _IsHoureArchive; }
            set
            {
                _IsHoureArchive = value;
                if (_IsHoureArchive)
                {
                    curenttype = ArchType.HourArhiv;
                    SelectedPage = Hour;
                  
                    IsDayArchive = false;
                    IsMonthArchive = false;
                    SetCurarhsumHeightVal();
                }
                OnPropertyChanged(() => IsHoureArchive);
            }
        }


        public bool IsDayArchive
        {
            get { return _IsDayArchive; }
            set
            {
                _IsDayArchive = value;
                if (_IsDayArchive)
                {
                    curenttype = ArchType.DayArhiv;
                    SelectedPage = Day;
                 
                    IsHoureArchive = false;
                    IsMonthArchive = false;
                    SetCurarhsumHeightVal();

                }
                OnPropertyChanged(() => IsDayArchive);
            }
        }

        public bool IsMonthArchive
        {
            get { return _IsMonthArchive; }
            set
            {
                _IsMonthArchive = value;
                if (_IsMonthArchive)
                {
                    curenttype = ArchType.MonthArhiv;
                    SelectedPage = Month;
                    IsHoureArchive = false;
                    IsDayArchive = false;
                    SetCurarhsumHeightVal();
                }
                OnPropertyChanged(() => IsMonthArchive);
            }
        }
        

        private bool _IsHoureArchive = false;
        private bool _IsDayArchive = false;
        private bool _IsMonthArchive = false;

        /// <summary>
        /// Decides whether a day read is followed by a result read and whether the result panel
        /// shows. The day reports refuse to run without it.
        /// </summary>
        public bool DayResult
        {
            get { return _DayResult; }
            set {
                _DayResult = value;
                SetCurarhsumHeightVal();
                OnPropertyChanged(() => DayResult); }
        }

        private bool _DayResult;

        /// <summary>
        /// Selected archive type; every read, range, fill and report branch switches on it. It is
        /// private but raises a change event like the public properties.
        /// </summary>
        private ArchType curenttype
        {
            get { return _curenttype; }
            set
            {
                _curenttype = value;
                OnPropertyChanged(() => curenttype);
            }
        }

        private ArchType _curenttype;

        /// <summary>
        /// Copies the driver buffer for curenttype into SelectedPage for the current TV. Without a
        /// range the whole buffer is used. With a range, Begin to End of the page is used, with End
        /// stretched to the end of its hour (hour) or day (day, month). Errors while filling are
        /// swallowed, so the status message still follows.
        /// </summary>
        private void Selected()
        {
            if (!IsRangeUse)
            {
                try
                {
                    switch (curenttype)
                    {
                        case ArchType.HourArhiv:
                            SelectedPage.SetVal(driver.ArhBuffer, curenttv);
                            break;
                        case ArchType.DayArhiv:
                            SelectedPage.SetVal(driver.ArhDayBuffer, curenttv);
                            break;
                        case ArchType.MonthArhiv:
                            SelectedPage.SetVal(driver.ArhMonthBuffer, curenttv);
                            break;
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    switch (curenttype)
                    {
                        case ArchType.HourArhiv:
                            // Example: an End of 14:05 becomes 14:59:59, so records of the last
                            // hour are included.
                            DateTime EndDate =
                                new DateTime(
                                SelectedPage.End.Value.Year, SelectedPage.End.Value.Month, SelectedPage.End.Value.Day,
                                SelectedPage.End.Value.Hour, 59, 59
                                );

                            SelectedPage.SetVal(driver.ArhBuffer, SelectedPage.Begin.Value, EndDate, curenttv);
                            break;
                        case ArchType.DayArhiv:
                            DateTime EndDateD =
                               new DateTime(
                               SelectedPage.End.Value.Year, SelectedPage.End.Value.Month, SelectedPage.End.Value.Day,
                               23, 59, 59
                               );

                            SelectedPage.SetVal(driver.ArhDayBuffer, SelectedPage.Begin.Value, EndDateD, curenttv);
                            break;
                        case ArchType.MonthArhiv:

                            DateTime EndDateM =
                               new DateTime(
                               SelectedPage.End.Value.Year, SelectedPage.End.Value.Month, SelectedPage.End.Value.Day,
                               23, 59, 59
                               );

                            SelectedPage.SetVal(driver.ArhMonthBuffer, SelectedPage.Begin.Value, EndDateM, curenttv);
                            break;
                    }
                }
                catch { }
            }

            // A day read with DayResult on is not the end of the chain, because a result read
            // follows; the loading flag and step then stay as they are until ResultSelect. Any
            // other read ends the chain here.
            if (!DayResult || curenttype != ArchType.DayArhiv)
            {
                SelectedPage.NeedRecreateBuf = driver.GetNeedRecreateBuf(SelectedPage.AType);
                LoadArhiveNow = false;
                step = 5;
            }


            // Re-applies mks to the archive pages and raises change events, so bindings re-read
            // the filled pages.
            Arhivemks();


            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Обработка архива завершена"));
        }

        /// <summary>
        /// Copies the result buffer into ArhiveResult for the current TV. With a range, it limits
        /// the rows to SelectedPage's Begin through 23:59:59 of its End date. It then ends the
        /// chain, applies mks to the result page and reports completion on the status bar.
        /// </summary>
        private void ResultSelect()
        {
            if (!IsRangeUse)
            {
                try
                {
                    ArhiveResult.SetVal(driver.ArhResultBuffer, curenttv);
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    DateTime EndDateM =
                               new DateTime(
                               SelectedPage.End.Value.Year, SelectedPage.End.Value.Month, SelectedPage.End.Value.Day,
                               23, 59, 59
                               );

                    ArhiveResult.SetVal(driver.ArhResultBuffer, SelectedPage.Begin.Value, EndDateM, curenttv);
                }
                catch
                {

                }
            }
            LoadArhiveNow = false;
            step = 5;
            SelectedPage.NeedRecreateBuf = driver.GetNeedRecreateBuf(ArchType.ResultArhiv);

            Resultmks();

            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Обработка архива завершена"));
        }

        #endregion

        #region public functions

        /// <summary>
        /// Same as GetArhivesRange.
        /// </summary>
        public void GetArhPeriod()
        {
            GetArhivesRange();
        }

        /// <summary>
        /// Finds the time span an archive covers. command is set to 1, so the completion sets Begin
        /// and End instead of filling values. DevV1 and DevV2 connections are asked for the range
        /// directly and answer through the DevRange branches. Other connections read the whole
        /// archive with range filtering off, and SetRange takes the span from the buffer's first
        /// and last records.
        /// </summary>
        public void GetArhivesRange()
        {
            driver = (SelbeMex.Drivers.DriverBase)AppContext.Instance.Driver;

            // Returns before touching the handler, so a job already running keeps its own wiring
            // and nothing new starts.
            if (driver.WorkProc.IsBusy) return;

            try
            {
                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
            }
            catch { }
            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;

            // command stays 1 until GetArhives resets it to 0.
            command = 1;
            switch (curenttype)
            {
                case Termostat.Common.Interfaces.ArchType.HourArhiv:
                    if (driver.InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1
                        || driver.InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                        driver.GetHourRange();
                    else
                    {
                        driver.IsARangeUse = false;
                        driver.ReadHourArciv();
                    }
                    break;
                case Termostat.Common.Interfaces.ArchType.DayArhiv:
                    if (driver.InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1
                        || driver.InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                        driver.GetDayRange();
                    else
                    {
                        driver.IsARangeUse = false;
                        driver.ReadDayArciv();
                    }
                    break;
                case Termostat.Common.Interfaces.ArchType.MonthArhiv:
                    if (driver.InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1
                        || driver.InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                        driver.GetMonthRange();
                    else
                    {
                        driver.IsARangeUse = false;
                        // The month path uses the begin and end dates of the month page.
                        driver.StartA = new DateTime(
                                Month.Begin.Value.Year, Month.Begin.Value.Month, Month.Begin.Value.Day,
                                0, 0, 0
                                );
                        driver.StopA = new DateTime(
                            Month.End.Value.Year, Month.End.Value.Month, Month.End.Value.Day,
                            23, 59, 59
                            );
                        driver.ReadMonthArciv();
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The pages must be added in Hour, Day, Month order because the Hour, Day and Month
        /// accessors index 0, 1 and 2. They must also exist before the selection setters run, since
        /// those setters call into the pages.
        /// </summary>
        public ArchModel()
        {
            ArhiveResult = new SelbeMex.units.ResultArhivePage();
            ArhivePages = new List<SelbeMex.units.ArhivePage>();

            ArhivePages.Add(new SelbeMex.units.ArhivePage(Termostat.Common.Interfaces.ArchType.HourArhiv));
            ArhivePages.Add(new SelbeMex.units.ArhivePage(Termostat.Common.Interfaces.ArchType.DayArhiv));
            ArhivePages.Add(new SelbeMex.units.ArhivePage(Termostat.Common.Interfaces.ArchType.MonthArhiv));




            defCurarhsumHeight = 200;
            // Setting 200 first stores it as the remembered height, because it is positive and
            // differs from the default. The panel therefore has a size to return to, even though
            // SetCurarhsumHeightVal collapses it once the hour archive is selected.
            CurarhsumHeight = new GridLength(defCurarhsumHeight, GridUnitType.Pixel);

            // Event-pool handlers. ClearALL unsubscribes the mks, report-type and exit handlers.
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), OnIsItMksChanged);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnType_REP.ToString(), OnType_REPChanged);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.ReConnect.ToString(), OnReconect);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnExit.ToString(), OnExit);

            // The starting selection is the hour archive, TV index 0 and database 1; the setters
            // push it into the pages.
            IsHoureArchive = true;

            Tv1 = true;
            Db1 = true;
            isMKS = false;

            // With DayResult on, a later day read is followed by a result read.
            DayResult = true;

            Isblocked = true;

            SetCurarhsumHeightVal();

            Translator = new SelbeMex.units.SumNsTranslator();

            LoadArhiveNow = false;

            Type_REP = 0;
            OnPropertyChanged(() => CurentDB);

            hasEnd = false;
        }

        /// <summary>
        /// Stores the integer the event carries.
        /// </summary>
        private void OnType_REPChanged(object sender, EventArgs e)
        {
            Type_REP = UEventPools.ElementEventArgs.GetIntValueFromEventArg(e);
        }

        /// <summary>
        /// Applies the current mks flag to the archive pages only and raises change events for
        /// every property that exposes them.
        /// </summary>
        private void Arhivemks()
        {
            ArhivePages.ForEach(it => it.SetIsMKS(isMKS));
            OnPropertyChanged(() => ArhivePages);
            OnPropertyChanged(() => Hour);
            OnPropertyChanged(() => Day);
            OnPropertyChanged(() => Month);
            OnPropertyChanged(() => SelectedPage);
        }

        /// <summary>
        /// Applies the mks flag to the result page only and raises its change event.
        /// </summary>
        private void Resultmks()
        {
            ArhiveResult.SetIsMKS(isMKS);
            OnPropertyChanged(() => ArhiveResult);
        }
        /// <summary>
        /// The event's boolean replaces isMKS and is applied to all pages, the result page
        /// included.
        /// </summary>
        private void OnIsItMksChanged(object sender, EventArgs e)
        {
            isMKS = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(e);
            setmks();
        }
        /// <summary>
        /// Applies isMKS to every archive page and to the result page. The completion handler calls
        /// it after each read, with the value read from the settings.
        /// </summary>
        private void setmks()
        {
            ArhivePages.ForEach(it => it.SetIsMKS(isMKS));
            ArhiveResult.SetIsMKS(isMKS);
            OnPropertyChanged(() => ArhivePages);
            OnPropertyChanged(() => Hour);
            OnPropertyChanged(() => Day);
            OnPropertyChanged(() => Month);
            OnPropertyChanged(() => SelectedPage);
            OnPropertyChanged(() => ArhiveResult);
        }
        #region|isMKS|New


        public bool isMKS { get { return _IsMks; } set { _IsMks = value; OnPropertyChanged(() => isMKS); } }


        #endregion
        #region|SumNS|New

        /// <summary>
        /// Opens the parameter window modally for the selected record of the selected database
        /// view, passing its ns and nstv values. The call blocks until the window closes.
        /// </summary>
        internal void SelectedElementNS()
        {
            var window = new SelbeMex.Win.SumNSParsWindow(Translator, SelectedPage.SelectBD.SelectedRecored.ns, SelectedPage.SelectBD.SelectedRecored.nstv);
            window.ShowDialog();
        }

        #endregion


        /// <summary>
        /// Empties the page list and detaches the mks, report-type and exit handlers. The accessors
        /// and most methods need the pages, so it belongs at the end of the model's use.
        /// </summary>
        public void ClearALL()
        {
            ArhivePages.Clear();

            AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), OnIsItMksChanged);
            AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnType_REP.ToString(), OnType_REPChanged);
            AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnExit.ToString(), OnExit);
        }

        /// <summary>
        /// Detaches the worker handler, sets hasEnd so any late completion is ignored, and cancels
        /// a running load. With a null driver, all of it is skipped, hasEnd included.
        /// </summary>
        private void OnExit(object sender, EventArgs e)
        {


            driver = (SelbeMex.Drivers.DriverBase)AppContext.Instance.Driver;

            if (driver == null) return;
            driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;


            hasEnd = true;

            if (LoadArhiveNow)
            {
                driver.WorkProc.CancelAsync();
            }
        }

      

        /// <summary>
        /// After a reconnect, every page is marked so that its buffers are rebuilt on the next
        /// fill.
        /// </summary>
        private void OnReconect(object sender, EventArgs e)
        {
            foreach (var item in ArhivePages)
            {
                item.NeedRecreateBuf = true;
            }
        }

        /// <summary>
        /// Writes one HTML report combining the selected day archive with its result archive for
        /// the current database and TV, then opens it with the shell. It needs the day archive with
        /// DayResult on and at least one non-empty result row; otherwise it shows a message and
        /// returns. Records are copied with the current mks flag, and result rows also pass through
        /// Set_sV and Set_sM.
        /// </summary>
        internal void PrintResult()
        {
            SelbeMex.units.DocCreator2 creator = new SelbeMex.units.DocCreator2();

            var tb = (Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder;
            // The creator receives the device settings and both database settings, converted back
            // from the tree builder's objects.
            creator.DevSystemSettingsBuffer = DalriLin.Unit.ConvertToSettings.ConvertBack_2(
                creator.DevSystemSettingsBuffer,
                tb.ASettings, tb.settingsAdmin_V1, tb.settingsdb, tb.settingsDI, tb.settings_Do
                );
            creator.DB1Buffer = DalriLin.Unit.ConvertToSettings.ConvertBack(creator.DB1Buffer, tb.DB1);
            creator.DB2Buffer = DalriLin.Unit.ConvertToSettings.ConvertBack(creator.DB2Buffer, tb.DB2);
            // DBnum is 1 or 2, so the creator gets 0 or 1.
            creator.DBnum = DBnum-1;
            creator.TVNum = curenttv;

            creator.Atype = curenttype;

            if (creator.ResultVlues == null)
                creator.ResultVlues = new List<SelbeMex.units.ResultRecordEx>();
            else
                creator.ResultVlues.Clear();


            var DocDefaultDir = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            var SN = ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsAdmin_V1.SerNum.Value;

            // Reports go to a folder named after the serial number, built by the protocol's
            // CretePath.
            var DocSubFolder = driver.WorkProtocol.CretePath("sum_sn" + SN);

            // The name joins a prefix, the serial number, DBnum, the 1-based TV and the current
            // time.
            var docname = "Result_SN_" + SN + "_" + DBnum.ToString() + "_" + (curenttv + 1).ToString() + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");

            var t1name = "";
            var t1Path = "";
            int counter = 0;

            // The counter suffix picks the first free name: _0.html if unused, otherwise _1, and
            // so on.
            do
            {
                t1name = docname + "_" + counter.ToString() + ".html";
                t1Path = System.IO.Path.Combine(DocSubFolder, t1name);
                counter++;
            } while (System.IO.File.Exists(t1Path));

            string res = "";

            if (curenttype == ArchType.DayArhiv)
            {
                if (DayResult)
                {
                    // Only result rows not flagged empty count when checking that results were
                    // read.
                    var resedays = ArhiveResult.SelectBD.SelectedTV.Where(it => !it.isEmpty).ToList();

                    if (resedays.Count == 0)
                    {
                        AppContext.Instance.ErrorReportMSG("Необходимо предварительно считать итоговые данные.", "", MsgType.Warning);
                        return;
                    }

                    var archivelist = new List<SelbeMex.units.RecordEx>();
                    var archresultlist = new List<SelbeMex.units.ResultRecordEx>();

                    foreach (var item in SelectedPage.SelectBD.SelectedTV)
                    {
                        var oneres = new SelbeMex.units.RecordEx((SelbeMex.units.Record)item) { isMKS = isMKS };
                        oneres.OnisMKSUpdate();
                        archivelist.Add(oneres);
                    }

                    if (archivelist.Count == 0)
                    {
                        AppContext.Instance.ErrorReportMSG("Нет данных суточного архива.", "", MsgType.Warning);
                        return;
                    }

                    foreach (var archresitem in ArhiveResult.SelectBD.SelectedTV)
                    {
                        SelbeMex.units.ResultRecordEx res1 = new SelbeMex.units.ResultRecordEx((SelbeMex.units.ResultRecord)archresitem) { isMKS = isMKS };
                        res1.OnisMKSUpdate();
                        res1 = DalriLin.Unit.ConvertToSettings.Set_sV(res1);
                        res1 = DalriLin.Unit.ConvertToSettings.Set_sM(res1);
                        archresultlist.Add(res1);
                    }

                    // getnewline builds the visibility records for the archive and result lists
                    // for the current TV.
                    var VV = SelbeMex.units.DBArhRecords.getnewline(curenttv, archivelist);

                    var VVr = SelbeMex.units.DBresultArhRecords.getnewline(curenttv, archresultlist);


                    creator.ResultVlues.AddRange(archresultlist);


                    creator.Visirecord = VV;
                    creator.Visirecordr = VVr;
                    // Only this branch writes the document; the returned string is kept in res.
                    res = creator.DocCreator_4(t1Path);
                }
                else
                {
                    AppContext.Instance.ErrorReportMSG("Для формирования отчета необходимы итоговые архивы.", "", MsgType.Warning);
                    return;
                }
            }

            try
            {
                // Opens the file with its shell handler; any failure is swallowed.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(t1Path) { UseShellExecute = true });

            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when the first record's time is later than the result's TV1 time by more
        /// than zero and at most 1 day 23 hours. Example: a result at 00:00 and a record at 23:00
        /// the next day are 47 hours apart, giving true; 48 hours gives false. An empty list or
        /// null input throws inside the try and gives false.
        /// </summary>
        bool hasaday(SelbeMex.units.ResultArhive first, List<SelbeMex.units.RecordEx> values)
        {
            var timepast = new TimeSpan(1, 23, 0, 0);
            var zero = new TimeSpan(0, 0, 0, 0);
            try
            {
                var lastvalue = values.FirstOrDefault();
                var subdata = lastvalue.DT - first.TV1.DT;

                if (subdata <= zero || subdata > timepast)
                {
                    return false;

                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the result entries whose first-TV time equals date exactly and are not empty. If
        /// none match, it steps back one day at a time, up to StandartArh.Count tries, and returns
        /// null if nothing matched. Example: with 10 entries it tries date, then date minus 1 day,
        /// down to date minus 9 days. With an empty list the do/while still tries date once.
        /// </summary>
        public List<SelbeMex.units.ResultArhive> FindPointByDate(DateTime date)
        {
            Int32 count = 0;
            Int32 all = _ArhiveResult.StandartArh.Count;

            do
            {
                var value = _ArhiveResult.StandartArh.Where(it => it.Arch[0].DT == date && !it.Arch[0].isEmpty).ToList();
                if (value != null)
                    if (value.Count != 0) return value;

                date = date.AddDays(-1);
                count++;


            } while (count < all);

            return null;
        }

        /// <summary>
        /// Builds reports from the selected archive. For the day archive (DayResult required), it
        /// splits Day.StandartArh into runs of consecutive records with the same database number.
        /// Each run gets its own HTML and CSV report, with result values at the run's edges. For
        /// hour and month, it makes one report from the selected TV records, without results.
        /// </summary>
        internal void Print()
        {
            var values = new List<SelbeMex.units.RecordEx>();
            var ResultValues = new List<SelbeMex.units.ResultRecordEx>();
            SelbeMex.units.VisibilityRecord valueVR = new SelbeMex.units.VisibilityRecord();
            SelbeMex.units.VisibilityRecord ResultValuesVR = new SelbeMex.units.VisibilityRecord();
            // Both dictionaries are keyed by a run's start index: one maps it to the run's index
            // range, the other to its first and last record times.
            var  sumdict = new Dictionary<Int32, SelbeMex.units.Ranges>();
            var  sumdtdict = new Dictionary<Int32, SelbeMex.units.DTRanges>();

            if (curenttype == ArchType.DayArhiv)
            {

                if (DayResult)
                {
                    var resedays = ArhiveResult.SelectBD.SelectedTV.Where(it => !it.isEmpty).ToList();

                    if (resedays.Count == 0)
                    {
                        AppContext.Instance.ErrorReportMSG("Необходимо предварительно считать итоговые данные.", "", MsgType.Warning);
                        return;
                    }

                    var dayselected = Day.StandartArh;

                    if (dayselected == null || dayselected.Count == 0)
                    {
                        AppContext.Instance.ErrorReportMSG("Нет данных суточного архива.", "", MsgType.Warning);
                        return;
                    }

                    // A new run starts where TV1.db changes. Example: db values 1,1,2,2,2 give key
                    // 0 with indexes 0..1 and key 2 with indexes 2..4, with the times taken from
                    // those records.
                    int firstDBnum = dayselected[0].TV1.db;
                    SelbeMex.units.Ranges one_value_dict = new SelbeMex.units.Ranges();   //задаём диапазон
                    SelbeMex.units.DTRanges one_valuedt_dict = new SelbeMex.units.DTRanges();
                    one_value_dict.Begin = 0;
                    one_valuedt_dict.Begin = dayselected[0].TV1.DT;

                    int dbValue = 0;

                    for (int i = 0; i < dayselected.Count; i++)
                    {
                        if (dayselected[i].TV1.db != firstDBnum)
                        {
                            if (i != 0)
                                one_value_dict.End = i - 1; else one_value_dict.End = i;
                            one_valuedt_dict.End = dayselected[one_value_dict.End].TV1.DT;

                            sumdict.Add(dbValue, one_value_dict);
                            sumdtdict.Add(dbValue, one_valuedt_dict);

                            one_value_dict = new SelbeMex.units.Ranges();
                            one_value_dict.Begin = i;

                            one_valuedt_dict = new SelbeMex.units.DTRanges();

                            one_valuedt_dict.Begin = dayselected[one_value_dict.Begin].TV1.DT;                           

                            dbValue = i;

                            firstDBnum = dayselected[i].TV1.db;
                        }
                    }

                    // The last run closes at the final record; an empty day list returns earlier.
                    one_value_dict.End = dayselected.Count - 1;

                    sumdict.Add(dbValue, one_value_dict);
                    one_valuedt_dict.End = dayselected[one_value_dict.End].TV1.DT;
                    sumdtdict.Add(dbValue, one_valuedt_dict);

                    foreach (var element in sumdict.Keys)
                    {
                        {
                            values.Clear();
                            ResultValues.Clear();
                            // Records of the run for the current TV, each copied with the mks
                            // flag.
                            for (var i = sumdict[element].Begin; i <= sumdict[element].End; i++)
                            {
                                if (i < Day.StandartArh.Count)
                                {
                                    var rec = new SelbeMex.units.RecordEx(Day.StandartArh[i].Arch[curenttv])
                                    {
                                        isMKS = isMKS
                                    };

                                    rec.OnisMKSUpdate();
                                    values.Add(rec);
                                }
                            }

                            try
                            {
                               
                                // Start value: the result entry for the day before the run's first
                                // record, found by FindPointByDate, which steps further back if
                                // that day has none. The first non-empty entry is used.
                                var rargres1 = FindPointByDate(sumdtdict[element].Begin.AddDays(-1));
                                var num1 = 0;
                                while(rargres1[num1].Arch[0].isEmpty)
                                {
                                    if (num1 == rargres1.Count) throw new Exception("now value");
                                    num1++;
                                }

                                var res1 = new SelbeMex.units.ResultRecordEx(rargres1[num1].Arch[curenttv])
                                {
                                    isMKS = isMKS
                                };

                                res1.OnisMKSUpdate();
                                ResultValues.Add(res1);
                            }
                            catch
                            {
                                // When no entry is found, a result record with V and M set to 0
                                // for indexes 0 to 2 is used, dated one day before the run's first
                                // record.
                                var res1 = new SelbeMex.units.ResultRecordEx();

                                for (var i = 0; i < 3; i++)
                                {
                                    res1.V[i] = 0;
                                    res1.M[i] = 0;
                                }

                                res1.DT = dayselected[sumdict[element].Begin].Arch[curenttv].DT;
                                res1.DT = res1.DT.AddDays(-1);

                                res1.isMKS = isMKS;

                                res1.OnisMKSUpdate();
                                ResultValues.Add(new SelbeMex.units.ResultRecordEx((SelbeMex.units.ResultRecord)res1));
                            }

                            try
                            {

                                // End value: the result entry at the run's last record time, or an
                                // earlier one found by stepping back whole days.
                                var rargres = FindPointByDate(sumdtdict[element].End);
                                var num = 0;
                                while (rargres[num].Arch[0].isEmpty)
                                {
                                    if (num == rargres.Count) throw new Exception("now value");
                                    num++;
                                }

                                var res= new SelbeMex.units.ResultRecordEx(rargres[num].Arch[curenttv])
                                {
                                    isMKS = isMKS
                                };

                                res.OnisMKSUpdate();

                               
                                ResultValues.Add(res);
                            }
                            catch
                            {
                                // When none is found, a zeroed result record dated at the run's
                                // last record is used.
                                var res = new SelbeMex.units.ResultRecordEx();

                                for (var i = 0; i < 3; i++)
                                {
                                    res.V[i] = 0;
                                    res.M[i] = 0;
                                }

                                res.DT = dayselected[sumdict[element].End].Arch[curenttv].DT;
                                res.DT = res.DT;
                                res.isMKS = isMKS;
                                res.OnisMKSUpdate();
                                ResultValues.Add(new SelbeMex.units.ResultRecordEx((SelbeMex.units.ResultRecord)res));
                            }

                            valueVR = SelbeMex.units.DBArhRecords.getnewline(curenttv, values);

                            ResultValuesVR = SelbeMex.units.DBresultArhRecords.getnewline(curenttv, ResultValues);

                            // One report per run, so a day range that spans a database change
                            // produces several file pairs.
                            CreateReport(values, ResultValues, valueVR, ResultValuesVR);
                        }
                    }
                }
                else
                {
                    AppContext.Instance.ErrorReportMSG("Для формирования отчета необходимы итоговые архивы.", "", MsgType.Warning);
                }
            }
            else
            {
                // Hour and month: the selected TV records of the current page, each copied with
                // the mks flag. An empty selection stops with a message.
                foreach (var item in SelectedPage.SelectBD.SelectedTV)
                {
                    var rec = new SelbeMex.units.RecordEx((SelbeMex.units.Record)item) 
                    { isMKS = isMKS }
                    ;
                    rec.OnisMKSUpdate();
                    values.Add(rec);

                }
                if (values.Count == 0)
                {
                    AppContext.Instance.ErrorReportMSG("Нет данных архива.", "", MsgType.Warning);
                    return;
                }
                valueVR = SelbeMex.units.DBArhRecords.getnewline(curenttv, values);
                CreateReport(values, ResultValues, valueVR, ResultValuesVR);
            }
        }

        /// <summary>
        /// Writes the report files for one set of records and opens the HTML file. An HTML creator
        /// and a CSV creator receive the same settings and records. The CSV file is written only
        /// for the day archive with DayResult on; hour uses DocCreator_1 and month uses
        /// DocCreator_3. Returns false when the day checks fail or no HTML file exists afterwards,
        /// otherwise true.
        /// </summary>
        private bool CreateReport(List<SelbeMex.units.RecordEx> values, List<SelbeMex.units.ResultRecordEx> ResultValues, SelbeMex.units.VisibilityRecord valueVR, SelbeMex.units.VisibilityRecord ResultValuesVR)
        {
            SelbeMex.units.DocCreator2 creator = new SelbeMex.units.DocCreator2();

            SelbeMex.units.DOC_CSV_Creator2 iteamCreator = new SelbeMex.units.DOC_CSV_Creator2();

            driver = (SelbeMex.Drivers.DriverBase)AppContext.Instance.Driver;

            var DocDefaultDir = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            var SN = ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsAdmin_V1.SerNum.Value;

            var DocSubFolder = driver.WorkProtocol.CretePath("sum_sn" + SN);

            string docpostFix = "";

            switch (curenttype)
            {
                case ArchType.HourArhiv:
                    // The name joins the archive type, the serial number, DBnum, the 1-based TV
                    // and the current time.
                    docpostFix = "hour_SN_" + SN + "_" + DBnum.ToString() + "_" + (curenttv + 1).ToString() + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");
                    break;
                case ArchType.DayArhiv:
                    docpostFix = "day_SN_" + SN + "_" + DBnum.ToString() + "_" + (curenttv + 1).ToString() + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");
                    break;
                case ArchType.MonthArhiv:
                    docpostFix = "month_SN_" + SN + "_" + DBnum.ToString() + "_" + (curenttv + 1).ToString() + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");
                    break;
                default:
                    break;
            }



            var t1name = "";
            var t1Path = "";
            var iteamname = "";
            var iteamPath = "";
            int counter = 0;

            // Both names share one counter: the HTML loop stops at the first free name and the CSV
            // loop continues from the next number. Example: with no existing files, the HTML gets
            // _0 and the CSV gets _1.
            do
            {
                t1name = docpostFix + "_" + counter.ToString() + ".html";
                t1Path = System.IO.Path.Combine(DocSubFolder, t1name);
                counter++;
            } while (System.IO.File.Exists(t1Path));

            do
            {
                iteamname = docpostFix + "_" + counter.ToString() + ".csv";
                iteamPath = System.IO.Path.Combine(DocSubFolder, iteamname);
                counter++;
            } while (System.IO.File.Exists(iteamPath));

            // Both creators receive the device settings and both database settings, converted back
            // from the tree builder's objects.
            creator.DevSystemSettingsBuffer = DalriLin.Unit.ConvertToSettings.ConvertBack_2(
                creator.DevSystemSettingsBuffer,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).ASettings,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsAdmin_V1,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsdb,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsDI,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settings_Do
                )
                ; 


            creator.DB1Buffer = DalriLin.Unit.ConvertToSettings.ConvertBack(creator.DB1Buffer, ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).DB1);
            creator.DB2Buffer = DalriLin.Unit.ConvertToSettings.ConvertBack(creator.DB2Buffer, ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).DB2);

            iteamCreator.DevSystemSettingsBuffer = DalriLin.Unit.ConvertToSettings.ConvertBack_2(                
                iteamCreator.DevSystemSettingsBuffer,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).ASettings,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsAdmin_V1,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsdb,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settingsDI,
                ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).settings_Do
                )
                ;

            iteamCreator.DB1Buffer = DalriLin.Unit.ConvertToSettings.ConvertBack(iteamCreator.DB1Buffer, ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).DB1);
            iteamCreator.DB2Buffer = DalriLin.Unit.ConvertToSettings.ConvertBack(iteamCreator.DB2Buffer, ((Termostat.TreeBuilder.Tree_Builder)AppContext.Instance.TBuilder).DB2);

            // The creators' database number comes from the first record's db, or 0 when there are
            // no records, not from the Db1/Db2 selection.
            var firstValue = values.FirstOrDefault();

            Int32 num1 = 0;

            if (firstValue != null) num1 = firstValue.db;

            creator.DBnum = num1;
            
            
            creator.TVNum = curenttv;
            
            creator.Atype = curenttype;
            if (creator.Values == null)
                creator.Values = new List<SelbeMex.units.RecordEx>();
            else
                creator.Values.Clear();

            iteamCreator.DBnum = num1;
            iteamCreator.TVNum = curenttv;
            iteamCreator.Atype = curenttype;
            if (iteamCreator.Values == null)
                iteamCreator.Values = new List<SelbeMex.units.RecordEx>();
            else
                iteamCreator.Values.Clear();

            string res = "";

            

            if (curenttype == ArchType.DayArhiv)
            {

                if (DayResult)
                {
                    // This check counts the result page's selected rows, empty ones included.
                    if (ArhiveResult.SelectBD.SelectedTV.Count == 0)
                    {
                        AppContext.Instance.ErrorReportMSG("Необходимо предварительно считать итоговые данные.", "", MsgType.Warning);
                        return false;
                    }
                    creator.Values.Clear();
                    iteamCreator.Values.Clear();
                    foreach (var item in values)
                    {
                        // Each copy is added to both creators' lists, so the two creators share
                        // the same record objects.
                        var oneres = new SelbeMex.units.RecordEx((SelbeMex.units.Record)item) 
                        { isMKS = item.isMKS };
                        oneres.OnisMKSUpdate();
                        creator.Values.Add(oneres);
                        iteamCreator.Values.Add(oneres);
                    }


                    // Result rows are copied the same way into fresh lists shared by both
                    // creators.
                    creator.ResultVlues = new List<SelbeMex.units.ResultRecordEx>();
                    iteamCreator.ResultVlues = new List<SelbeMex.units.ResultRecordEx>();
                    foreach (var item in ResultValues)
                    {
                        var oneres = new SelbeMex.units.ResultRecordEx((SelbeMex.units.ResultRecord)item) { isMKS = item.isMKS };
                        oneres.OnisMKSUpdate();
                        creator.ResultVlues.Add(oneres);
                        iteamCreator.ResultVlues.Add(oneres);
                    }

                    creator.Visirecord = valueVR;
                    creator.Visirecordr = ResultValuesVR;

                    iteamCreator.Visirecord = valueVR;
                    iteamCreator.Visirecordr = ResultValuesVR;
                    res = creator.DocCreator_2(t1Path);
                    var dt=iteamCreator.DOC_Creator2(iteamPath);
                }
                else
                {
                    AppContext.Instance.ErrorReportMSG("Для формирования отчета необходимы итоговые архивы.", "", MsgType.Warning);
                    return false;
                }

            }
            else
            {
                foreach (var item in values)
                {
                    var oneres = new SelbeMex.units.RecordEx((SelbeMex.units.Record)item) { isMKS = item.isMKS };
                    oneres.OnisMKSUpdate();
                    creator.Values.Add(oneres);
                }

                creator.Visirecord = valueVR;
                // Hour and month each pick their own HTML layout; no CSV file is written for them.
                if (curenttype == ArchType.HourArhiv)
                    res = creator.DocCreator_1(t1Path);
                if (curenttype == ArchType.MonthArhiv)
                    res = creator.DocCreator_3(t1Path); //это когда распечатка месяца

            }

            // Success is judged by whether the HTML file exists.
            if (!System.IO.File.Exists(t1Path)) return false; 
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(t1Path) { UseShellExecute = true });

            }
            catch
            {
            }

            return true;
        }
    }
}
