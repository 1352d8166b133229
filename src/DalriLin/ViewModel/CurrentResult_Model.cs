/*
 * Reads the current result from the device driver, either once or on a repeating period, and shows
 * it in a ResultArhivePage. GetCurValue sets LoadArhiveNow and starts a driver read.
 * WorkProc_RunWorkerCompleted passes the driver's CurResultBuffer to the page. In periodic mode it
 * then starts _BWorker, which waits PeriodValue seconds before _BWorker_RunWorkerCompleted starts
 * the next read. LoadArhiveNow is the shared flag that keeps this cycle going, so clearing it ends
 * the cycle, and the exit event (isonexit) stops any new read. Tv1–Tv3 choose the index 0–2 that
 * the page selects and that SetVal receives.
 */
using SelbeMex;
using SelbeMex.Drivers;
using SelbeMex.units;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Termostat.ContentClasess;
using Termostat.Common.Interfaces;
using Termostat.TreeBuilder;
using Termostat.units;
using Unversal.Interfaces;
using DalriLin.Common;
using System.ComponentModel;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.ViewModel
{
    public class CurrentResult_Model : BaseModel
    {
        /// <summary>
        /// Set by OnExit. Once it is true, GetCurValue and getValue return at once, so no new
        /// driver read starts.
        /// </summary>
        private bool isonexit;
        bool _Tv1;
        bool _Tv2;
        bool _Tv3;
        /// <summary>
        /// Index 0, 1 or 2 of the Tv property that is true. It goes to BD1/BD2 for selection and to
        /// SetVal with each result.
        /// </summary>
        int curenttv;
        /// <summary>
        /// Taken from AppContext on each getValue and reused by the completion handler to detach
        /// itself and to read CurResultBuffer.
        /// </summary>
        DriverBase driver;
        bool _IsMks;
        /// <summary>
        /// Only waits between periodic reads; the reads themselves run on the driver's WorkProc.
        /// </summary>
        protected BackgroundWorker _BWorker;
        bool _LoadArhiveNow;
        private IntContent _PeriodValue;
        private bool _IsPeriod;
        private ResultArhivePage _ArhiveResult;
        private bool[] _IsTV;
        public CurrentResult_Model()
        {
            _IsTV = new bool[3]; for (int i = 0; i < 3; i++) _IsTV[i] = false;
            PeriodValue = new IntContent(6, "Период", 6, 1000, 0);

            // Created before Tv1 is set, so the selection that Tv1 pushes through setcurtv reaches
            // this page.
            ArhiveResult = new ResultArhivePage();

            // Starts with index 0 selected; the setter clears the other two flags.
            Tv1 = true;
            _LoadArhiveNow = false;
            PeriodValue = new IntContent(6, "Период", 6, 1000, 0);
            _BWorker = new BackgroundWorker();
            _BWorker.WorkerSupportsCancellation = true;
            _BWorker.DoWork += _BWorker_DoWork;
            _BWorker.RunWorkerCompleted += _BWorker_RunWorkerCompleted;

            LoadArhiveNow = false;
            // The exit handler blocks further reads and cancels a pending wait.
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnExit.ToString(), OnExit);
            isonexit = false;
            {
                AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), OnIsItMksChanged);
                isMKS = false;
            }
        }
        private void OnExit(object sender, EventArgs e)
        {
            isonexit = true;
            // A cancelled wait notices within about one 10 ms step. A driver read already in
            // progress is not cancelled here.
            if(_BWorker.IsBusy)_BWorker.CancelAsync();
        }
        private void setcurtv(int curenttv)
        {

            // Each call has its own try, so a failure on BD1 still lets BD2 be updated.
            try { this.ArhiveResult.BD1.SetSelected(curenttv); } catch { }
            try { this.ArhiveResult.BD2.SetSelected(curenttv); } catch { }
        }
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
                    // Setting the others to false only runs their false branch, so the setters
                    // stop after one level and each raises its own change notice.
                    Tv2 = false;
                    Tv3 = false;


                    try
                    {
                    }
                    catch { }
                }
                this.OnPropertyChanged(() => Tv1);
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
                    // Example: Tv2 = true sets curenttv to 1, selects 1 on both lists, then clears
                    // Tv1 and Tv3.
                    curenttv = 1;
                    setcurtv(curenttv);
                    Tv1 = false;
                    Tv3 = false;


                }
                this.OnPropertyChanged(() => Tv2);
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
                this.OnPropertyChanged(() => Tv3);
            }
        }
        private void OnIsItMksChanged(object sender, EventArgs e)
        {
            this.isMKS = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(e);
            ArhiveResult.SetIsMKS(isMKS);
            // Raised for ArhiveResult itself so that bound views re-read the page after its MKS
            // mode changes.
            this.OnPropertyChanged(() => this.ArhiveResult);
        }
        /// <summary>
        /// End of a wait period. If loading is still on and periodic mode is on, a new read is
        /// started; otherwise the cycle stops here. A cancelled wait has already cleared
        /// LoadArhiveNow, so it also stops.
        /// </summary>
        private void _BWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (LoadArhiveNow == true && IsPeriod == true)
            {
                this.getValue();
            }
            else
            {
                // A wait that ends with periodic mode off, or after a cancel, leaves the flag
                // false and the cycle idle.
                LoadArhiveNow = false;
            }
        }
        private void getValue()
        {
            if (isonexit) return;

            driver = (DriverBase)AppContext.Instance.Driver;
            try
            {
                // Removing before adding keeps the handler attached at most once, so one
                // completion never runs it twice.
                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
            }
            catch { }
            driver.WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;
            // The result arrives through the WorkProc completion handler attached above.
            driver.GetCurrentResValue();
        }
        public void Clear()
        {
            // After clearing, the current index is selected again on BD1 and BD2, in the same way
            // setcurtv does.
            ArhiveResult.Claer();
            try { this.ArhiveResult.BD1.SetSelected(curenttv); } catch { }
            try { this.ArhiveResult.BD2.SetSelected(curenttv); } catch { }
        }
        /// <summary>
        /// Works as a start/stop toggle. When idle it starts a read, when busy in periodic mode it
        /// stops the cycle, and when busy in one-shot mode the call does nothing.
        /// </summary>
        public void GetCurValue()
        {
            if (isonexit) return;
            if (LoadArhiveNow == false)
            {
                LoadArhiveNow = true;
                // At each start the MKS mode is read from the settings tree, replacing the value
                // last set by the event.
                isMKS = ((Tree_Builder)AppContext.Instance.TBuilder).ASettings.IsMks.Value;
                this.getValue();
            }
            else
            {
                if (IsPeriod == true) 
                {
                    // Cleared here as well, because during a driver read the wait worker is idle
                    // and the cancel alone would be lost when the read restarts it.
                    LoadArhiveNow = false;
                    _BWorker.CancelAsync();
                }
            }
        }
        /// <summary>
        /// Any failure or interruption detaches this handler and clears the loading flag so the
        /// next GetCurValue starts a fresh read; its own read detaches it too (the next read
        /// attaches it again). Exceptions raised while handling the result are swallowed.
        /// </summary>
        private void WorkProc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e == null) return;
            if (e.Error != null)
            {
                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                this.LoadArhiveNow = false;
                    AppContext.Instance.ErrorReportMSG(e.Error.Message, "", MsgType.Error);
            }
            else if (e.Cancelled == true)
            {
                driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                this.LoadArhiveNow = false;
                    AppContext.Instance.ErrorReportMSG("Чтение прервано", "", MsgType.Error);
            }
            else
            {
                // The result names which driver operation finished; only the current-result read
                // is handled.
                WorkProc_Type proc_type = (WorkProc_Type)e.Result;
                switch (proc_type)
                {
                    case WorkProc_Type.GetCurrentResValue:
                        driver.WorkProc.RunWorkerCompleted -= WorkProc_RunWorkerCompleted;
                        // Stores the buffer under the selected index, using the MKS mode in effect
                        // when the read finished.
                        this.ArhiveResult.SetVal(driver.CurResultBuffer,curenttv,isMKS);                         
                        setcurtv(curenttv);
                        // In periodic mode the flag stays set so the wait-and-repeat cycle keeps
                        // running, unless a stop press during the read has cleared it.
                        if (IsPeriod == false) this.LoadArhiveNow = false;
                        else if (LoadArhiveNow) _BWorker.RunWorkerAsync();
                        break;
                    // Other operation kinds leave the handler attached and the loading flag
                    // unchanged.
                    default: break;
                }

            }
            }
            catch { }
        }

        private void _BWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadArhiveNow = true;
            // PeriodValue counts seconds, so a value of 6 gives 6000 ms.
            int tevent = PeriodValue.Value * 1000;
            int twhile = 10;
            bool active = true;
            int cur = 0;
            // Sleeps in 10 ms steps so a cancel is seen quickly. For 6000 ms, active turns false
            // at cur = 6000, one more sleep runs, and the loop ends at cur = 6010.
            while (active==true)
            {
                if(_BWorker.CancellationPending)
                {
                    // Clearing the flag here makes _BWorker_RunWorkerCompleted end the cycle
                    // instead of starting another read.
                    LoadArhiveNow = false;
                    return;
                }
                if (cur >= tevent) active = false;
                Thread.Sleep(twhile);
                cur += twhile;
            }
        }
        public bool isMKS
        {
            get => _IsMks;
            set
            {
                _IsMks = value;
                this.OnPropertyChanged(() => isMKS);
            }
        }

        public bool LoadArhiveNow
        {
            get => _LoadArhiveNow;
            set
            {

                // Every assignment fires onCurrentLoading with the new value to the event pool,
                // even if the value has not changed, as well as the property notice.
                _LoadArhiveNow = value;
                AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.onCurrentLoading.ToString(),
                    new UEventPools.ElementEventArgs(_LoadArhiveNow));

                this.OnPropertyChanged(() => LoadArhiveNow);
            }
        }

        /// <summary>
        /// Raises no change notice. The wait reads Value each time it starts, so a new period takes
        /// effect from the next wait.
        /// </summary>
        public IntContent PeriodValue
        {
            get => _PeriodValue;
            set
            {
                _PeriodValue = value;
            }
        }

        /// <summary>
        /// Checked when a read completes and when a wait ends. Turning it off during a wait lets
        /// that wait finish and then stops the cycle.
        /// </summary>
        public bool IsPeriod
        {
            get => _IsPeriod;
            set
            {
                _IsPeriod = value;
                this.OnPropertyChanged(() => IsPeriod);
            }
        }



        public ResultArhivePage ArhiveResult
        {
            get => _ArhiveResult;
            set
            {
                _ArhiveResult = value;
                this.OnPropertyChanged(() => ArhiveResult);
            }
        }
        /// <summary>
        /// IsTV1
        /// </summary>
        public bool IsTV1
        {
            // Same mutual exclusion as Tv1–Tv3, kept in _IsTV. In this class it does not touch
            // curenttv or the page.
            get => _IsTV[0];
            set
            {
                _IsTV[0] = value;
                if(_IsTV[0]==true)
                {
                    IsTV2 = false;
                    IsTV3 = false;
                }
                this.OnPropertyChanged(() => IsTV1);
            }
        }
        /// <summary>
        /// IsTV2
        /// </summary>
        public bool IsTV2
        {
            get => _IsTV[1];
            set
            {
                _IsTV[1] = value;
                if (_IsTV[1] == true)
                {
                    IsTV1 = false;
                    IsTV3 = false;
                }
                this.OnPropertyChanged(() => IsTV2);
            }
        }
        /// <summary>
        /// IsTV3
        /// </summary>
        public bool IsTV3
        {
            get => _IsTV[2];
            set
            {
                _IsTV[2] = value;
                if (_IsTV[2] == true)
                {
                    IsTV1 = false;
                    IsTV2 = false;
                }
                this.OnPropertyChanged(() => IsTV3);
            }
        }
    }
}
