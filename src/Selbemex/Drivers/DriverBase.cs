/*
 * Runs the driver's device and file jobs on a single BackgroundWorker. Each launcher queues a
 * WorkProc_Type job only while the worker is idle, and each job handler stores its job type in
 * e.Result. The completion handler then reads that type to chain a follow-up: a finished copy
 * starts the matching archive read, BIN dumps continue part by part, and a time set or settings
 * reset may lead to SetCMD2_. Two protocol channels are used: WorkProtocol converts buffers and
 * slices the embedded default images, and InOutProtocol talks to the device. Both start
 * unconnected on the same CurrentDoc file in a working folder under the user's Documents. Results
 * are reported through the application event pool and MsgEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Timer = System.Timers.Timer;
using AppContext = Termostat.units.AppContext;
using System.Windows.Documents;
using DalriLin.Common;
using DalriLin.Drivers;
using DalriLin.Properties;
using DalriLin.Unit;
using SelbeMex.Protocol.MDEV;
using SelbeMex.units;
using SelbeMex.units.Current;

using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Termostat.units;
using Unversal.Interfaces;
using UEventPools;

namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, IDriver
    {
        #region Analyse settings

        string defaultpath;

        /// <summary>
        /// Builds the working folder path under the Personal (Documents) folder, as a fixed
        /// subfolder with "WorkPlace" inside it. Any missing level is created first, so callers
        /// always get an existing directory.
        /// </summary>
        private string Getdir()
        {
            string parentfolder = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            string subfolder = System.IO.Path.Combine(System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), "ПрамерТС-100_Мастер_2");
            if (!Directory.Exists(subfolder))
            {
                Directory.CreateDirectory(subfolder);
            }
            string subsubfolder = System.IO.Path.Combine(subfolder, "WorkPlace");
            if (!Directory.Exists(subsubfolder))
            {
                Directory.CreateDirectory(subsubfolder);
            }
            return subsubfolder;
        }
        #endregion analyse setings

        public BackgroundWorker WorkProc;
        private bool isexit;

        public byte[] CRCPrev;
        public byte[] CRCCur;
        public byte[] CRCNew;

        public curPageElement BufferCurrent;

        public bool NeedsetCMD2 = false;
        public bool work_haserro;

        private byte[] head0;
        private double _Max;
        private double _Min;
        private double _Current;
        private bool _NeedVisibleProgress;
        private bool _NeedVisibleLabel;
        private bool _NeedVisibleProgressToolTip;
        public FileWorkProtocol _WorkProtocol;
        private IProtocol _InOutProtocol;

        #region ArhReadService 
        /// <summary>
        /// Default point length, 256.
        /// </summary>
        public int pointlen = 256;
        string arhFname = "full_sn";

        /// <summary>
        /// Holds 64 sheet slots.
        /// </summary>
        private Sheet[] points_h_0 = new Sheet[64];

        Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Static, so these bounds and the offset are shared by every DriverBase instance.
        /// </summary>
        public static int min;
        public static int max;
        public static int moffset;

        /// <summary>
        /// Static flag read when a BIN part completes: once it is true, the part chain stops and no
        /// file is written.
        /// </summary>
        public static bool CopyMemBreak = false;

        #endregion

        #region DriverBase

        public DriverBase()
        {
            // defaultpath is the working folder plus "CurrentDoc", so both protocols below start
            // on that same file.
            string workdir = Getdir();
            string bufPath = System.IO.Path.Combine(workdir, "CurrentDoc");
            defaultpath = bufPath;
            // The device starts as noConnect, so the connection-type checks in SetCommand23 and
            // GetDBFlag make them return early until another type is set.
            WorkProtocol = new FileWorkProtocol(new FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
            WorkProtocol.Device.CT = ConnectionType.noConnect;

            ((FileDev)WorkProtocol.Device).Filename = defaultpath;
            ((FileDev)WorkProtocol.Device).defaultFilename = defaultpath;

            InOutProtocol = new FileWorkProtocol(new FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
            InOutProtocol.Device.CT = ConnectionType.noConnect;

            ((FileDev)InOutProtocol.Device).Filename = defaultpath;
            ((FileDev)InOutProtocol.Device).defaultFilename = defaultpath;

            // The one worker that runs every job. Its IsBusy flag is what makes the launchers drop
            // a request while another job is running.
            WorkProc = new BackgroundWorker();
            WorkProc.WorkerSupportsCancellation = true;
            WorkProc.DoWork += WorkProc_DoWork;
            WorkProc.RunWorkerCompleted += WorkProc_RunWorkerCompleted;


            ArhBuffer = new List<Archive>();
            ArhDayBuffer = new List<Archive>();
            ArhMonthBuffer = new List<Archive>();
            ArhResultBuffer = new List<ResultArhive>();
            NSArhivBuffer = new List<NSRecord>();
            AdmEventsArhivBuffer = new List<AdmEventsRecord>();

            // The two DB settings buffers are told apart by num: 0 for the first, 1 for the
            // second. ReadDefaultDB uses the same numbers.
            DB1Buffer = new lDBSettings { num = 0 };
            DB2Buffer = new lDBSettings { num = 1 };

            DevIDBuffer = new DevID();
            // часы (SyncCurTime, SetCurTime) работают и до чтения настроек
            DevSystembuf = new DevSystemSettings();

            // Each CRC slot holds two bytes.
            CRCPrev = new byte[2];
            CRCCur = new byte[2];
            CRCNew = new byte[2];
        }

        public bool IsJRangeUse { get; internal set; }

        /// <summary>
        /// Sets isexit before cancelling, so a Copy_To job that completes during shutdown posts no
        /// status-bar message. Cancellation only takes effect if the running job checks for it.
        /// </summary>
        internal void NeedExit()
        {
            isexit = true;
            if (WorkProc.IsBusy) WorkProc.CancelAsync();
        }

        public event EventHandler<MsgEventArgs> MsgEvent;

        /// <summary>
        /// Formats a BusStatus change into MsgEvent. The tab prefix differs by source:
        /// InOutProtocol on DevV1/DevV2, InOutProtocol on other types, or WorkProtocol. This puts
        /// each kind of message in its own column. Any failure while building the text is ignored.
        /// </summary>
        private void _Protocol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BusStatus":
                    try
                    {
                        if (sender == InOutProtocol)
                        {
                            if (InOutProtocol.Device.CT == ConnectionType.DevV1 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                            {
                                OnModBusMsgEvent(new MsgEventArgs(DateTime.Now + "\t" + InOutProtocol.BusStatus));
                            }
                            else OnModBusMsgEvent(new MsgEventArgs(DateTime.Now + "\t\t \t" + InOutProtocol.BusStatus));
                        }
                        else OnModBusMsgEvent(new MsgEventArgs(DateTime.Now + "\t \t \t" + WorkProtocol.BusStatus));
                    }
                    catch { }

                    break;
            }
        }

        protected virtual void OnModBusMsgEvent(MsgEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // cannot make the invoke hit null.
            var handler = MsgEvent;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Shared completion handler. It hides the progress bar, then picks a follow-up from the
        /// job type stored in e.Result. If the job threw or was cancelled, reading e.Result throws
        /// instead; the empty catch then ends the handler without any follow-up.
        /// </summary>
        private void WorkProc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            NeedVisibleProgress = false;
            try
            {
                switch ((WorkProc_Type)e.Result)
                {
                    case WorkProc_Type.Copy_To:
                        if (!isexit) Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Копирование данных завершено."));
                        break;
                    // The *Copy_To cases chain the matching read job. Starting it here is accepted
                    // because the worker is no longer busy once this handler runs.
                    case WorkProc_Type.HourCopy_To:
                        WorkProc.RunWorkerAsync(WorkProc_Type.ReadHourArhiv);
                        break;
                    case WorkProc_Type.DayCopy_To:
                        WorkProc.RunWorkerAsync(WorkProc_Type.ReadDayArhiv);
                        break;
                    case WorkProc_Type.MonthCopy_To:
                        WorkProc.RunWorkerAsync(WorkProc_Type.ReadMonthArhiv);
                        break;
                    case WorkProc_Type.ResCopy_To:
                        WorkProc.RunWorkerAsync(WorkProc_Type.ReadResultArhiv);
                        break;
                    case WorkProc_Type.NSCopy_To:
                        WorkProc.RunWorkerAsync(WorkProc_Type.NSArchiv);
                        break;
                    case WorkProc_Type.JASCopy_To:
                        WorkProc.RunWorkerAsync(WorkProc_Type.AdmEventsArchiv);
                        break;
                    case WorkProc_Type.BIN:
                        // The dump goes in parts, Headpoint 0..7, and the last part writes the file.
                        // A part that lost the link (CopyMemBreak) ends the dump without a file.
                        if (Headpoint < 7 && !CopyMemBreak)
                        {
                            Headpoint++;
                            WorkProc.RunWorkerAsync(WorkProc_Type.BIN);
                        }
                        break;
                    case WorkProc_Type.SetCurTime:
                    case WorkProc_Type.CMD21:
                        // A hard clock set (CMD1) or a settings reset leaves NeedsetCMD2 set: the
                        // archives are cleared next, with the wait of SetCMD2_.
                        if (NeedsetCMD2) SetCMD2_();
                        break;
                    case WorkProc_Type.SettingsLoad:
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Чтение настроек завершено."));
                        break;
                    // GetDB2Settins and every unlisted job need no follow-up.
                    case WorkProc_Type.GetDB2Settins:
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }



        /// <summary>
        /// Один раз, по окончании следующей задачи: act - только если это одна из jobs и она
        /// кончилась без ошибки (занятый драйвер запрос отбрасывает, и кончается чужая задача).
        /// </summary>
        public void AfterJob(Action act, params WorkProc_Type[] jobs)
        {
            // The handler is declared first and assigned after, so the lambda can unsubscribe
            // itself. It is added after WorkProc_RunWorkerCompleted, so it runs after the driver's
            // own follow-up. Checking Error and Cancelled before e.Result keeps the Result access
            // from throwing. Example: AfterJob(a, SettingsLoad) while GetCurValue is running fires
            // once on that completion, does not call a, and is gone.
            RunWorkerCompletedEventHandler done = null;
            done = (s, e) =>
            {
                WorkProc.RunWorkerCompleted -= done;
                if (e.Error == null && !e.Cancelled && Array.IndexOf(jobs, e.Result) >= 0)
                    act();
            };
            WorkProc.RunWorkerCompleted += done;
        }

        /// <summary>
        /// Like the launchers below, this starts its job only when the worker is idle; otherwise
        /// the request is dropped without notice.
        /// </summary>
        public void GetCurrentValue()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.GetCurValue);
        }

        internal void SetDateTime()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.SetCurTime);
        }

        internal void SyncCurrentDateTime()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.SyncCurTime);
        }

        internal void ReadCurrentDateTime()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.GetCurTime);
        }

        #endregion

        internal void SaveToFile()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.SaveToFile);
        }

        public void LoadDefaultSettings()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.LoadDefaultSettings);
        }

        public void LoadDefaultSettings_2()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.LoadDefaultSettings_2);
        }

        public DevSystemSettings DevSystembuf;

        internal void _GetCurrentResValue(object sender, DoWorkEventArgs e)
        {
            // Sets the job type first, so the completion handler sees it even when the reads fail.
            e.Result = (WorkProc_Type)e.Argument;

            byte[] getresBytes = new byte[04 * 31];
            byte[] getsmsretbDyte = new byte[64];
            byte[] getresBytes_smscnt = new byte[212];
            try
            {
                byte[] getrescrc;
                // One Open covers all three reads, which use the not_reopen variant. The 150 ms
                // pauses space the requests apart.
                InOutProtocol.Open(0);
                try
                {
                System.Threading.Thread.Sleep(150);
                // 4 * 31 = 124 bytes from address 1216.
                getresBytes = InOutProtocol.ReadBytesMassive_not_reopen(1216, 04 * 31);
                // Errors on the first two reads are only reported through MSG, and their data is
                // still used. An error on the third read throws, which skips the conversion and
                // leaves CurResultBuffer unchanged.
                if (InOutProtocol.HasError) { MSG(InOutProtocol); }
                System.Threading.Thread.Sleep(150);
                getresBytes_smscnt = InOutProtocol.ReadBytesMassive_not_reopen(724, 106);
                if (InOutProtocol.HasError) { MSG(InOutProtocol); }
                System.Threading.Thread.Sleep(150);
                // 1090 + 286 = 1376; 26 bytes from there, and the device time is decoded from its
                // start.
                getrescrc = InOutProtocol.ReadBytesMassive_not_reopen(1090 + 286, 26);
                if (InOutProtocol.HasError) throw new Exception();
                }
                finally { InOutProtocol.Close(0); }
                CurResultBuffer = WorkProtocol.convertarraytoArhive_(getresBytes, getresBytes_smscnt);

                DateTime dt = BConverter.getcurentDtime(getrescrc, 0);
                // Stamps the first three archive records with the end of the previous full hour.
                // Example: a device time of 14:25 becomes 14:59, minus one hour gives 13:59.
                DateTime lasthoure = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 59, 0, 0);
                lasthoure = lasthoure.AddHours(-1);
                for (int i = 0; i < 3; i++)
                    CurResultBuffer.Arch[i].DT = lasthoure;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Sends CMD23no only over a live device link. File and no-connection types return without
        /// sending, as does any failure while reading the type. The first argument is 0 when value1
        /// is true and 1 otherwise.
        /// </summary>
        internal void SetCommand23(bool value1, uint value2)
        {
            try
            {
                if (InOutProtocol.Device.CT == ConnectionType.FileV1
                || InOutProtocol.Device.CT == ConnectionType.FileV2) return;
                if (InOutProtocol.Device.CT == ConnectionType.noConnect
                || InOutProtocol.Device.CT == ConnectionType.noConnect_) return;
            }
            catch { return; }

            try
            {
                try
                {
                    InOutProtocol.Open(0);
                    bool ret = ((MDevProtocol)InOutProtocol).CMD23no((byte)(value1 ? 0 : 1), value2);
                    if (InOutProtocol.HasError) MSG(InOutProtocol);
                }
                catch (Exception ex) { throw new Exception("Команда " + ex.Message); }
            }
            finally { InOutProtocol.Close(0); }
        }

        /// <summary>
        /// Returns -1 when there is no device link or its type cannot be read. Otherwise it reads 2
        /// bytes at address 78 and converts them with BitConverter.ToInt32. ret1 starts at 0, and
        /// failures are rethrown with the same prefix as SetCommand23.
        /// </summary>
        internal int GetDBFlag()
        {
            var ret1 = 0;
            try
            {
                if (InOutProtocol.Device.CT == ConnectionType.FileV1
                || InOutProtocol.Device.CT == ConnectionType.FileV2) return -1;
                if (InOutProtocol.Device.CT == ConnectionType.noConnect
                || InOutProtocol.Device.CT == ConnectionType.noConnect_) return -1;

            }
            catch { return -1; }

            try
            {
                try
                {
                    byte[] ret = ((MDevProtocol)InOutProtocol).ReadBytesMassive(78, 2);
                    if (InOutProtocol.HasError) MSG(InOutProtocol);
                    ret1 = BitConverter.ToInt32(ret, 0);
                }
                catch (Exception ex) { throw new Exception("Команда " + ex.Message); }
            }
            finally { InOutProtocol.Close(0); }
            return ret1;
        }

                #region Load DefaultSettings
        /// <summary>
        /// Fills DevSystembuf from the embedded Default image: 62 settings bytes at offset 38 and a
        /// 3-byte CRC at offset 584. Only on a DevV1 link does it then overwrite WorkMode and the
        /// current time from a 38-byte device read at 1372. Any failure in this block is swallowed,
        /// and whatever DevSystembuf already holds stays in place.
        /// </summary>
        internal void LoadDefaultSettings(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Копирование данных..."));

            try
            {
                byte[] buf_sett;
                byte[] buf_crc;
                try
                {
                    buf_sett = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default, 38, 62);
                    // The inner catch blocks replace the original exception with a bare one, which
                    // the outer empty catch then discards.
                    buf_crc = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default, 584, 3);
                }
                catch
                {
                    throw new Exception();
                }
                DevSystembuf = ConvertToSettings.ConvertToSysSettings(buf_sett);
                DevSystembuf.CRC = ConvertToSettings.bytecrctostring(buf_crc, 0);

                if (InOutProtocol.Device.CT == ConnectionType.DevV1)
                {
                    InOutProtocol.Open(0);
                    try
                    {
                        try
                        {
                            byte[] buf = InOutProtocol.ReadBytesMassive_not_reopen(1372, 38);
                            if (InOutProtocol.HasError) throw new Exception();
                            // In the 38-byte reply, bytes 0..3 are the work mode and the device
                            // time starts at offset 8.
                            Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buf, 0);
                            DevSystembuf.CurrentDtime = BConverter.getcurentDtime(buf, 08);
                        }
                        catch
                        {
                            throw new Exception();
                        }
                    }
                    finally { InOutProtocol.Close(0); }

                }
            }
            catch
            {

            }

            // Both DB buffers are reloaded from the image even when the settings block failed.
            // These calls sit outside the try, so an exception here fails the whole job.
            ReadDefaultDB(0);
            ReadDefaultDB(1);

        }

        /// <summary>
        /// Same steps as LoadDefaultSettings, but it uses the Default_2 image and reads the device
        /// only on a DevV2 link.
        /// </summary>
        internal void LoadDefaultSettings_2(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Копирование данных..."));

            try
            {
                byte[] buf_sett;
                byte[] buf_crc;
                try
                {
                    buf_sett = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default_2, 38, 62);
                    buf_crc = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default_2, 584, 3);
                }
                catch
                {
                    throw new Exception();
                }
                DevSystembuf = ConvertToSettings.ConvertToSysSettings(buf_sett);
                DevSystembuf.CRC = ConvertToSettings.bytecrctostring(buf_crc, 0);

                if (InOutProtocol.Device.CT == ConnectionType.DevV2)
                {
                    InOutProtocol.Open(0);
                    try
                    {
                        try
                        {
                            byte[] buf = InOutProtocol.ReadBytesMassive_not_reopen(1372, 38);
                            if (InOutProtocol.HasError) throw new Exception();
                            Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buf, 0);
                            DevSystembuf.CurrentDtime = BConverter.getcurentDtime(buf, 08);
                        }
                        catch
                        {
                            throw new Exception();
                        }
                    }
                    finally { InOutProtocol.Close(0); }

                }
            }
            catch
            {

            }

            ReadDefaultDB_2(0);
            ReadDefaultDB_2(1);

        }

        /// <summary>
        /// Joins a 60-byte block and a 160-byte block of the Default image into one 220-byte
        /// buffer. For num 0 these lie at 100 and 160, and for num 1 at 342 and 402; in both cases
        /// the second block starts right where the first ends. Any num other than 0 takes the
        /// second pair of offsets and fills DB2Buffer.
        /// </summary>
        public void ReadDefaultDB(int num)
        {
            int buf_sett = num == 0 ? 100 : 342;
            int buf_sett_temp = num == 0 ? 160 : 402;
            byte[] buf_sett_data1 = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default, (ushort)buf_sett, 60);
            byte[] buf_sett_data2 = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default, (ushort)buf_sett_temp, 160);
            byte[] buf = new byte[buf_sett_data1.Length + buf_sett_data2.Length];
            buf_sett_data1.CopyTo(buf, 0);
            buf_sett_data2.CopyTo(buf, buf_sett_data1.Length);

            if (num == 0) DB1Buffer = ConvertToSettings.ConvertTolDBsettings(buf, num);
            else DB2Buffer = ConvertToSettings.ConvertTolDBsettings(buf, num);
        }
        /// <summary>
        /// Same layout and offsets as ReadDefaultDB, taken from the Default_2 image.
        /// </summary>
        public void ReadDefaultDB_2(int num)
        {
            int buf_sett = num == 0 ? 100 : 342;
            int buf_sett_temp = num == 0 ? 160 : 402;
            byte[] buf_sett_data1 = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default_2, (ushort)buf_sett, 60);
            byte[] buf_sett_data2 = WorkProtocol.GetSubArray(DalriLin.Properties.Resources.Default_2, (ushort)buf_sett_temp, 160);
            byte[] buf = new byte[buf_sett_data1.Length + buf_sett_data2.Length];
            buf_sett_data1.CopyTo(buf, 0);
            buf_sett_data2.CopyTo(buf, buf_sett_data1.Length);

            if (num == 0) DB1Buffer = ConvertToSettings.ConvertTolDBsettings(buf, num);
            else DB2Buffer = ConvertToSettings.ConvertTolDBsettings(buf, num);
        }
        #endregion

        private WorkProc_Type curjob;

    }
}
