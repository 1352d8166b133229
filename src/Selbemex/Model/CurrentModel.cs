/*
 * Runs reads of current values through the application driver, either once or repeatedly, and puts
 * the results into the bound page. GetCurValue starts a read: getCurValue copies per-channel
 * settings into the driver buffer and calls the driver, and the driver's worker completion arrives
 * in WorkProc_RunWorkerCompleted. That handler moves the buffer into cPage and, when IsPeriod is
 * set, starts _BWorker, which waits one period; that worker's completion then starts the next
 * read. The flags isreadingnow, LoadArhiveNow, isnblock and isnblockbutton follow this cycle and
 * are reset on each ending path, while isonexit stops new reads once exit is signalled.
 */
using DalriLin.Common;
using SelbeMex.Drivers;
using SelbeMex.units;
using SelbeMex.units.Current;
using SelbeMex.Win;
using System;
using System.ComponentModel;
using System.Threading;
using Termostat;
using Termostat.Common.Interfaces;
using Termostat.ContentClasess;
using Termostat.TreeBuilder;
using Termostat.units;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.Model
{
    public class CurrentModel : BaseModel
    {
        private const int tvcount = 3;
        private bool _IsMks=false;
        /// <summary>
        /// Set by the exit event; getCurValue and GetCurValue check it so no new driver read starts
        /// after exit.
        /// </summary>
        private bool isonexit=false;
        private SumNsTranslator Translator;

        /// <summary>
        /// Only waits between periodic reads; its completion handler starts the next read while
        /// isreadingnow is still true.
        /// </summary>
        protected BackgroundWorker _BWorker;
        private CurPage _cPage;
        private bool _LoadArhiveNow;
        private bool _isreadingnow;
        private bool _isnblockbutton;
        private bool _isnblock;
        /// <summary>
        /// Backing store for IsTV1..IsTV3; each setter clears the other two when given true, so at
        /// most one is true.
        /// </summary>
        private bool[] _IsTV;
        private bool _IsPeriod;
        private IntContent _PeriodValue;
        /// <summary>
        /// Driver of the current read, kept so every completion path can detach its handler from
        /// the same WorkProc.
        /// </summary>
        private DriverBase driver;


        public CurrentModel()
        {
            _IsTV = new bool[3];
            for (int i = 0; i < 3; i++)
                _IsTV[i] = false;

            // cPage must exist before IsTV1 is set, because that setter calls
            // cPage.SetSelected(0).
            cPage = new CurPage();
            IsTV1 = true;
            _LoadArhiveNow = false;
            isreadingnow = false;
            isnblock = true;
            isnblockbutton = false;
            PeriodValue = new IntContent(6, "Период", 6, 1000, 0);

            _BWorker = new BackgroundWorker();
            _BWorker.WorkerSupportsCancellation = true;
            _BWorker.DoWork += new DoWorkEventHandler(_BWorker_DoWork);
            _BWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_BWorker_RunWorkerCompleted);

            LoadArhiveNow = false;

            Translator = new SumNsTranslator();
            
           
            // On exit, the waiting worker is cancelled; the MKS event reapplies the flag to the
            // records of the selected channel.
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnExit.ToString(), OnExit);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), OnIsItMksChanged);
            isonexit = false;
        }
        public bool isMKS
        {
            get 
            {
                return _IsMks;
            }
            set 
            {
                _IsMks = value;
                OnPropertyChanged(() => isMKS);
            }
        }

        private void OnIsItMksChanged(object sender, EventArgs e)
        {
            isMKS = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(e);
            setmks();
           
        }

        private void setmks()
        {
            // Pushes the flag into each record of the selected channel, then has each one refresh
            // itself.
            foreach(curRecord tv in cPage.SelectedTV)
            {
                tv.SetIsMKS(isMKS);
                tv.OnisMKSUpdate();
            }
        }

       public void ClearALL()
        {
            AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnExit.ToString(), OnExit);
            // Removing with a new delegate instance works because delegates compare equal by
            // target and method.
            _BWorker.DoWork -= new DoWorkEventHandler(_BWorker_DoWork);
            _BWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_BWorker_RunWorkerCompleted);
            _BWorker.Dispose();
            cPage.Clear();
        }

        internal void ShowNSd()
        {
            TVDoutWin_2 wind = new TVDoutWin_2(cPage.SelectedRecored.uNSd, cPage.SelectedRecored.uNSd_1);
            wind.ShowDialog();
        }

        private void OnExit(object sender, EventArgs e)
        {
            isonexit = true;
            // CancelAsync is only called while the worker runs; DoWork then sees the pending
            // cancel within one 10 ms step.
            if (_BWorker.IsBusy)
                _BWorker.CancelAsync();
        }

        private void _BWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // isreadingnow stays true only while periodic reading goes on; DoWork clears it on
            // cancellation, so the else branch puts the UI flags back to idle.
            if (isreadingnow)
            {
                getCurValue();
            }
            else
            {
                isnblockbutton = false;
                LoadArhiveNow = false;
                isnblock = true;
            }

        }

        internal void SelectedElementNS()
        {
            SumNSParsWindow wind = new SumNSParsWindow(Translator,cPage.SelectedRecored.NS);
            wind.ShowDialog();
        }

        private void _BWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            isnblockbutton = true;
            // The period is given in seconds and counted in milliseconds, e.g. Value 6 gives 6000
            // ms, waited out as about 600 sleeps of 10 ms.
            int period = PeriodValue.Value * 1000;
            int ptime = 10;
            bool loop = true;
            int pcount = 0;
            while (loop)
            {
                // Cancellation is polled on every 10 ms step, so a stop request or exit ends the
                // wait almost at once.
                if (_BWorker.CancellationPending)
                {
                    isreadingnow = false;
                    return;
                }
                if (pcount >= period)
                    loop = false;
                System.Threading.Thread.Sleep(ptime);
                pcount += ptime;
            }
           


        }
       
        public CurPage cPage
        {
            get { return _cPage; }
            set 
            {
                _cPage = value;
                OnPropertyChanged(() => cPage);
            }
        }
      
        public bool LoadArhiveNow
        {
            get { return _LoadArhiveNow; }
            set
            {
                _LoadArhiveNow = value;
                // The event fires on every assignment, even when the value does not change, so
                // listeners hear both the start and the end of each read.
                AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.onCurrentLoading.ToString(), new UEventPools.ElementEventArgs(_LoadArhiveNow));
                OnPropertyChanged(() => LoadArhiveNow);
            }
        }

        public bool isreadingnow
        {
            get { return _isreadingnow; }
            set
            {
                _isreadingnow = value;
                OnPropertyChanged(() => isreadingnow);
            }
        }

        public bool isnblockbutton
        {
            get { return _isnblockbutton; }
            set
            {
                _isnblockbutton = value;
                OnPropertyChanged(() => isnblockbutton);
            }
        }

        public bool isnblock
        {
            get { return _isnblock; }
            set
            {
                _isnblock = value;
                OnPropertyChanged(() => isnblock);
            }
        }

        /// <summary>
        /// Acts as a radio choice: true selects channel 0 in cPage and clears the other two, whose
        /// setters do nothing more when they receive false.
        /// </summary>
        public bool IsTV1
        {
            get { return _IsTV[0]; }
            set
            {
                _IsTV[0] = value;
                if (_IsTV[0])
                {
                    cPage.SetSelected(0);
                    IsTV2 = false;
                    IsTV3 = false;
                }
                OnPropertyChanged(() => IsTV1);
            }
        }
        
        public bool IsTV2
        {
            get { return _IsTV[1]; }
            set
            {
                _IsTV[1] = value;
                if (_IsTV[1])
                {
                    cPage.SetSelected(1);
                    IsTV1 = false;
                    IsTV3 = false;
                }
                OnPropertyChanged(() => IsTV2);
            }
        }

        public bool IsTV3
        {
            get { return _IsTV[2]; }
            set
            {
                _IsTV[2] = value;
                if (_IsTV[2])
                {
                    cPage.SetSelected(2);
                    IsTV1 = false;
                    IsTV2 = false;
                }
                OnPropertyChanged(() => IsTV3);
            }
        }
        public bool IsPeriod
        {
            get { return _IsPeriod; }
            set
            {
                _IsPeriod = value;
                OnPropertyChanged(() => IsPeriod);
            }
        }

        internal void Clear()
        {
            cPage.Clear();
        }

       
        /// <summary>
        /// Raises no change notification; DoWork reads it at the start of each wait, so an edit
        /// takes effect from the next period.
        /// </summary>
        public IntContent PeriodValue
        {
            get { return _PeriodValue; }
            set 
            {
                _PeriodValue = value;
            }
        }

        void getCurValue()
        {
            if (isonexit)
                return;
            driver = (DriverBase)AppContext.Instance.Driver;
            // Attached once per read and detached again on every completion path, so repeated
            // reads do not stack handlers.
            driver.WorkProc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
            if (driver.BufferCurrent == null)
                driver.BufferCurrent = new curPageElement();

            // For each of the three channels, settings come from DB1 when CurrentDB's PrevValue is
            // false and from DB2 otherwise; for example, with false, channel 1 takes DB1.TVs[1]'s
            // scheme, frt and counter values.
            for (int i = 0; i < 3; i++)
            {
                Tree_Builder tb = (Tree_Builder)AppContext.Instance.TBuilder;

                driver.BufferCurrent.TV[i].shema = (int)(!tb.settingsdb.CurrentDB.PrevValue ? tb.DB1.TVs[i].ShemNum.PrevValue : tb.DB2.TVs[i].ShemNum.PrevValue);
                driver.BufferCurrent.TV[i].frt = !tb.settingsdb.CurrentDB.PrevValue ? tb.DB1.TVs[i].frt.PrevValue : tb.DB2.TVs[i].frt.PrevValue;
                driver.BufferCurrent.TV[i].cnt_Q = (int)(!tb.settingsdb.CurrentDB.PrevValue ? tb.DB1.TVs[i].cnt_Q.PrevValue : tb.DB2.TVs[i].cnt_Q.PrevValue);
                driver.BufferCurrent.TV[i].cnt_dt = (int)(!tb.settingsdb.CurrentDB.PrevValue ? tb.DB1.TVs[i].cnt_dt.PrevValue : tb.DB2.TVs[i].cnt_dt.PrevValue);
                driver.BufferCurrent.TV[i].dt_min = (int)(!tb.settingsdb.CurrentDB.PrevValue ? tb.DB1.TVs[i].dt_min.PrevValue : tb.DB2.TVs[i].dt_min.PrevValue);
            }
            // Checked again just before the driver call, so an exit signalled during the copy
            // still stops the read.
            if (isonexit)
                return;
            driver.GetCurrentValue();
           
        }

        internal void GetCurValue()
        {
            if (isonexit)
                return;
            // A call made while a read is running only stops periodic mode; a single read already
            // in progress without IsPeriod is left to finish.
            if (isreadingnow == false)
            {
                // The MKS flag is fixed at the start of each read and later passed to
                // cPage.SetNew.
                isMKS = ((Tree_Builder)AppContext.Instance.TBuilder).ASettings.IsMks.Value;
                LoadArhiveNow = true;
                isreadingnow = true;
                isnblock = false;
                isnblockbutton = true;
                getCurValue();
            }
            else
            {
                if (IsPeriod)
                {
                    isreadingnow = false;
                    _BWorker.CancelAsync();
                }
            }
        }

        void WorkProc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Error and cancellation both reset all state and detach the handler, so the next
                // GetCurValue starts from idle.
                if (e == null)
                    return;
                if (e.Error != null)
                {
                    AppContext.Instance.ErrorReportMSG(e.Error.Message, "", MsgType.Error);
                    IsPeriod = false;
                    LoadArhiveNow = false;
                    isreadingnow = false;
                    isnblock = true;
                    isnblockbutton = false;
                    driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
                    return;

                }
                if (e.Cancelled)
                {
                    AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
                    IsPeriod = false;
                    LoadArhiveNow = false;
                    isreadingnow = false;
                    isnblock = true;
                    isnblockbutton = false;
                    driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
                    return;
                }
                // Results of other WorkProc operations fall into default and leave the handler
                // attached until the GetCurValue result arrives.
                switch ((WorkProc_Type)e.Result)
                {
                    case WorkProc_Type.GetCurValue:
                        {
                            driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
                            // Without a buffer, periodic mode is switched off and this result ends
                            // the cycle.
                            if(driver.BufferCurrent==null)
                                IsPeriod = false;
                            Setvalue();
                            // Periodic mode keeps every busy flag set and hands control to
                            // _BWorker, whose completion calls getCurValue again.
                            if (IsPeriod)
                            {
                                _BWorker.RunWorkerAsync();
                            }
                            else 
                            {
                                LoadArhiveNow = false;
                                isreadingnow = false;
                                isnblock = true;
                                isnblockbutton = false;
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in handling the result ends reading the same way as a driver error
                // does.
                AppContext.Instance.ErrorReportMSG(ex.Message, "", MsgType.Error);
                IsPeriod = false;
                LoadArhiveNow = false;
                isreadingnow = false;
                isnblock = true;
                isnblockbutton = false;
                driver.WorkProc.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(WorkProc_RunWorkerCompleted);
            }
        }

        private void Setvalue()
        {
            if (driver.BufferCurrent != null)
            {
                // cPage gets new values only when the driver filled a buffer; the validation event
                // fires in both cases.
                cPage.SetNew(driver.BufferCurrent.TV, isMKS);
            }
            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.CurrentValueValidate.ToString(), new UEventPools.ElementEventArgs(0));
           
        }
    }
}
