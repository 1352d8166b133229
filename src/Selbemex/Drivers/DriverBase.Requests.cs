/*
 * One part of the driver: it chooses the data-source protocol, starts background jobs and holds
 * the buffers those jobs fill. The public Get/Read methods only start WorkProc, the
 * BackgroundWorker, with a job type. The private DoWork bodies then read through WorkProtocol (the
 * working files) or InOutProtocol (the device or chosen file) and leave their results in
 * DB1Buffer, DB2Buffer, DevIDBuffer or DevSystembuf. Which source is used depends on
 * InOutProtocol.Device.CT, which SetProtocol sets. Each job writes its type into e.Result so the
 * completion side can tell which job finished.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using DalriLin.Common;
using DalriLin.Unit;
using SelbeMex.Protocol.MDEV;
using SelbeMex.units;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Unversal.Interfaces;
using UEventPools;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, IDriver
    {
        #region Протоколы

        private ConnectionType _TypeOfConnetion;
        private string _WorkFileName;
        private int _iCount;

        public bool isitUse { get; set; }

        public ConnectionType TypeOfConnetion
        {
            get { return _TypeOfConnetion; }
            set
            {
                _TypeOfConnetion = value;
                OnPropertyChanged(() => TypeOfConnetion);
            }
        }

        /// <summary>
        /// Рабочие файлы (CurrentDoc, CurrentDoc0..5): сюда копируется память прибора, отсюда
        /// читаются настройки и архивы.
        /// </summary>
        public FileWorkProtocol WorkProtocol
        {
            get { return _WorkProtocol; }
            set
            {
                // The change handler is moved from the old protocol to the new one, so only the
                // current protocol's property changes reach the driver.
                if (_WorkProtocol != null) _WorkProtocol.PropertyChanged -= _Protocol_PropertyChanged;
                _WorkProtocol = value;
                if (_WorkProtocol != null) _WorkProtocol.PropertyChanged += _Protocol_PropertyChanged;
                OnPropertyChanged(() => WorkProtocol);
            }
        }

        IProtocol IDriver.WorkProtocol
        {
            get { return WorkProtocol; }
            // The interface setter casts, so assigning any other IProtocol through IDriver throws
            // InvalidCastException.
            set { WorkProtocol = (FileWorkProtocol)value; }
        }

        /// <summary>
        /// Связь с источником данных: прибор (MDevProtocol) или открытый файл (FileWorkProtocol).
        /// </summary>
        public IProtocol InOutProtocol
        {
            get { return _InOutProtocol; }
            set
            {
                // Same handler move as for WorkProtocol. Both protocols report to one shared
                // handler.
                if (_InOutProtocol != null) _InOutProtocol.PropertyChanged -= _Protocol_PropertyChanged;
                _InOutProtocol = value;
                if (_InOutProtocol != null) _InOutProtocol.PropertyChanged += _Protocol_PropertyChanged;
                OnPropertyChanged(() => InOutProtocol);
            }
        }

        /// <summary>
        /// Прибор (DevV1, DevV2) - MDevProtocol; файл (FileV1, FileV2) - FileWorkProtocol на
        /// выбранный файл; без соединения - FileWorkProtocol на рабочий файл CurrentDoc.
        /// </summary>
        public void SetProtocol(ConnectionType Connect, IDev _dev)
        {
            // Set first, so that bindings see the new connection type before the protocol changes.
            TypeOfConnetion = Connect;
            switch (Connect)
            {
                case ConnectionType.DevV1:
                case ConnectionType.DevV2:
                    InOutProtocol = new MDevProtocol(_dev);
                    break;
                case ConnectionType.FileV1:
                case ConnectionType.FileV2:
                    InOutProtocol = new FileWorkProtocol(_dev);
                    break;
                default:
                    // With no connection, data is read from the default working file through a
                    // file device built from the application's settings.
                    InOutProtocol = new FileWorkProtocol(new FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
                    ((FileDev)InOutProtocol.Device).Filename = defaultpath;
                    ((FileDev)InOutProtocol.Device).defaultFilename = defaultpath;
                    break;
            }
            // IsDevLink and IsFileLink test this value, so it must be set after every protocol
            // change. Without it, archive and ID reads would take the wrong branch.
            InOutProtocol.Device.CT = Connect;
        }

        /// <summary>
        /// Сообщение об ошибке обмена: код ERRNO и последнее состояние шины.
        /// </summary>
        public void MSG(IProtocol result)
        {
            // A null result shows nothing.
            if (result == null) return;
            Singleton<AppContext>.Instance.ErrorReportMSG("Ошибка обмена (код " + result.ERRNO.ToString() + ").\n" + result.BusStatus, "Обмен с прибором", MsgType.Error);
        }

        public string WorkFileName
        {
            get { return _WorkFileName; }
            set
            {
                _WorkFileName = value;
                OnPropertyChanged(() => WorkFileName);
            }
        }

        public int iCount
        {
            get { return _iCount; }
            set
            {
                _iCount = value;
                OnPropertyChanged(() => iCount);
            }
        }

        public bool NeedVisibleLabel
        {
            get { return _NeedVisibleLabel; }
            set
            {
                _NeedVisibleLabel = value;
                OnPropertyChanged(() => NeedVisibleLabel);
            }
        }

        public bool NeedVisibleProgressToolTip
        {
            get { return _NeedVisibleProgressToolTip; }
            set
            {
                _NeedVisibleProgressToolTip = value;
                OnPropertyChanged(() => NeedVisibleProgressToolTip);
            }
        }

        public void Iopen()
        {
            // Channel 0 is the only one opened and closed through these two methods.
            InOutProtocol.Open(0);
        }

        public void IClose()
        {
            InOutProtocol.Close(0);
        }

        #endregion

        #region Буферы

        public lDBSettings DB1Buffer { get; set; }
        public lDBSettings DB2Buffer { get; set; }
        public DevID DevIDBuffer { get; set; }

        /// <summary>
        /// Чтение часового, суточного, месячного и итогового архивов с прибора по диапазону
        /// StartA..StopA.
        /// </summary>
        public bool IsARangeUse { get; set; }

        /// <summary>
        /// Чтение архива НС с прибора по диапазону StartNS..StopNS.
        /// </summary>
        public bool NsIsRangeUse { get; set; }

        private bool IsDevLink()
        {
            // Any connection type other than DevV1/DevV2 counts as no device, including file and
            // no-connection modes.
            return InOutProtocol.Device.CT == ConnectionType.DevV1 || InOutProtocol.Device.CT == ConnectionType.DevV2;
        }

        private bool IsFileLink()
        {
            return InOutProtocol.Device.CT == ConnectionType.FileV1 || InOutProtocol.Device.CT == ConnectionType.FileV2;
        }

        #endregion

        #region Настройки

        /// <summary>
        /// Чтение настроек начинается с копирования памяти в рабочий файл (Copy_To), далее
        /// GetSystemSettings, GetDB1SettinsCH, GetDB2SettinsCH и StopSettinsRead по завершении
        /// каждого шага.
        /// </summary>
        public void GetSettings()
        {
            // Only the first step is started here. Each later step must be started after the one
            // before it completes.
            CopyTo();
        }

        public void CopyTo()
        {
            // If a job is already running, the call is dropped silently rather than queued. The
            // same holds for every starter below.
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.Copy_To);
        }

        public void GetSystemSettings()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.SysSettigs);
        }

        public void GetDB1SettinsCH()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.DB1Settins);
        }

        public void GetDB2SettinsCH()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.DB2Settins);
        }

        public void StopSettinsRead()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.SettingsLoad);
        }

        public void CreateFile()
        {
            SaveToFile();
        }

        public string ReadSerNum()
        {
            return DevSystembuf.SerNum;
        }

        public void SetSerNum(string Value)
        {
            DevSystembuf.SerNum = Value;
        }

        /// <summary>
        /// Системные настройки из рабочего файла: 62 регистра с 34 и CRC блока с 580 (как в файле
        /// настроек). С прибора дополнительно читаются режим работы и текущее время (1372).
        /// </summary>
        private void ReadSystemSettings(object sender, DoWorkEventArgs e)
        {
            // BackgroundWorker hands e.Result to its completion handler, which uses it to learn
            // which job ended.
            e.Result = (WorkProc_Type)e.Argument;
            WorkProtocol.Open(0);
            try
            {
                byte[] syssettings = WorkProtocol.ReadBytesMassive_not_reopen(34, 62);
                // Any read error ends the job by throwing. The finally block still closes the
                // file, and the worker reports the exception to its completion handler.
                if (WorkProtocol.HasError) throw new Exception();
                byte[] crc = WorkProtocol.ReadBytesMassive_not_reopen(580, 3);
                if (WorkProtocol.HasError) throw new Exception();

                // The buffer is replaced only after both reads succeed.
                DevSystembuf = ConvertToSettings.ConvertToSysSettings(syssettings);
                DevSystembuf.CRC = ConvertToSettings.bytecrctostring(crc, 0);
            }
            finally { WorkProtocol.Close(0); }

            // Mode and clock are read only from a live device. With a file or no connection,
            // DevSystembuf keeps the values taken from the file.
            if (IsDevLink())
            {
                InOutProtocol.Open(0);
                try
                {
                    byte[] buf = InOutProtocol.ReadBytesMassive_not_reopen(1372, 38);
                    if (InOutProtocol.HasError) throw new Exception("Чтение режима работы завершено ошибкой.");
                    // The first four bytes of the block form the work mode. The clock is decoded
                    // from offset 8 of the same block.
                    Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buf, 0);
                    DevSystembuf.CurrentDtime = BConverter.getcurentDtime(buf, 08);
                }
                finally { InOutProtocol.Close(0); }
            }
        }

        private void ReadGetDB1Settins(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            // Index 0 selects DB1. The same index goes to both the read and the conversion.
            DB1Buffer = ConvertToSettings.ConvertTolDBsettings(WorkProtocol.ReadDB(0), 0);
        }

        private void ReadGetDB2Settins(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            // As for DB1, with index 1.
            DB2Buffer = ConvertToSettings.ConvertTolDBsettings(WorkProtocol.ReadDB(1), 1);
        }

        #endregion

        #region Идентификация

        public void GetID_Info()
        {
            if (!WorkProc.IsBusy) WorkProc.RunWorkerAsync(WorkProc_Type.GetID_Info);
        }

        /// <summary>
        /// Версия ПО (1400), CRC16 ПО (1402) и дата ПО ДДММГГ (1606); только с прибора.
        /// </summary>
        private void GetID_Info(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            // без прибора (рабочий файл) - пустые данные, не данные прошлого прибора
            DevIDBuffer = new DevID();
            // Without a device, DevIDBuffer stays as the empty object created above, and the ID
            // window shows no values.
            if (!IsDevLink()) return;
            InOutProtocol.Open(0);
            try
            {
                byte[] vers = InOutProtocol.ReadBytesMassive_not_reopen(1400, 2);
                if (InOutProtocol.HasError) throw new Exception("Чтение версии ПО завершено ошибкой.");
                byte[] crc = InOutProtocol.ReadBytesMassive_not_reopen(1402, 2);
                if (InOutProtocol.HasError) throw new Exception("Чтение CRC ПО завершено ошибкой.");
                byte[] data = InOutProtocol.ReadBytesMassive_not_reopen(1606, 2);
                if (InOutProtocol.HasError) throw new Exception("Чтение даты ПО завершено ошибкой.");

                DevID id = new DevID();
                id.versDevPO = vers[0].ToString() + "." + vers[1].ToString() + "." + vers[2].ToString() + "." + vers[3].ToString();
                id.CRCPO = ConvertToSettings.bytecrctostring(crc, 0);
                // D6 pads the number to six digits, so 50321 becomes "050321", keeping the leading
                // zero of the DDMMYY date.
                id.dataPO = BitConverter.ToUInt32(data, 0).ToString("D6");
                // Assigned only after all three reads succeed. An error leaves the empty DevID set
                // at the start of the job.
                DevIDBuffer = id;
            }
            finally { InOutProtocol.Close(0); }
        }

        #endregion

        #region Архивы

        /// <summary>
        /// Прибор - чтение записей по запросам (с диапазоном при IsARangeUse); файл - копирование
        /// архива в рабочий файл CurrentDoc0, затем его разбор; без соединения - разбор рабочего
        /// файла.
        /// </summary>
        public void ReadHourArciv()
        {
            // The check comes before the branch, so a busy worker drops the call whatever the
            // source.
            if (WorkProc.IsBusy) return;
            // Device, file and no-connection each start a different job type, chosen from CT in
            // that order.
            if (IsDevLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ReadHourArhivFromDev);
            else if (IsFileLink()) WorkProc.RunWorkerAsync(WorkProc_Type.HourCopy_To);
            else WorkProc.RunWorkerAsync(WorkProc_Type.ReadHourArhiv);
        }

        public void ReadDayArciv()
        {
            if (WorkProc.IsBusy) return;
            if (IsDevLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ReadDayArhivFromDev);
            else if (IsFileLink()) WorkProc.RunWorkerAsync(WorkProc_Type.DayCopy_To);
            else WorkProc.RunWorkerAsync(WorkProc_Type.ReadDayArhiv);
        }

        public void ReadMonthArciv()
        {
            if (WorkProc.IsBusy) return;
            if (IsDevLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ReadMonthArhivFromDev);
            else if (IsFileLink()) WorkProc.RunWorkerAsync(WorkProc_Type.MonthCopy_To);
            else WorkProc.RunWorkerAsync(WorkProc_Type.ReadMonthArhiv);
        }

        public void ReadResultArciv()
        {
            if (WorkProc.IsBusy) return;
            if (IsDevLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ReadResultArhivFromDev);
            else if (IsFileLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ResCopy_To);
            else WorkProc.RunWorkerAsync(WorkProc_Type.ReadResultArhiv);
        }

        /// <summary>
        /// Архив НС: с прибора (по диапазону при NsIsRangeUse) или из файла через CurrentDoc4.
        /// </summary>
        public void GetNSArchiv()
        {
            if (WorkProc.IsBusy) return;
            if (IsDevLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ReadNSArhivFromDev);
            else if (IsFileLink()) WorkProc.RunWorkerAsync(WorkProc_Type.NSCopy_To);
            else WorkProc.RunWorkerAsync(WorkProc_Type.NSArchiv);
        }

        /// <summary>
        /// Журнал событий: с прибора (по диапазону при IsJRangeUse) или из файла через CurrentDoc5.
        /// </summary>
        public void GetAdmEventsArchiv()
        {
            if (WorkProc.IsBusy) return;
            if (IsDevLink()) WorkProc.RunWorkerAsync(WorkProc_Type.ReadJASArhivFromDev);
            else if (IsFileLink()) WorkProc.RunWorkerAsync(WorkProc_Type.JASCopy_To);
            else WorkProc.RunWorkerAsync(WorkProc_Type.AdmEventsArchiv);
        }

        public void GetHourArchiv()
        {
            // The flag is set before the read starts, because the device job reads it when it
            // runs.
            IsARangeUse = false;
            ReadHourArciv();
        }

        public void GetHourArchivRange()
        {
            // A range read uses the StartA..StopA range that the caller set.
            IsARangeUse = true;
            ReadHourArciv();
        }

        public void GetNSArchivRange()
        {
            // The flag is set to true here, and GetNSArchiv does not reset it.
            NsIsRangeUse = true;
            GetNSArchiv();
        }

        public void GetJASArchiv()
        {
            // Same pattern as the hourly archive, using the journal's own range flag.
            IsJRangeUse = false;
            GetAdmEventsArchiv();
        }

        public void GetJASArchivRange()
        {
            IsJRangeUse = true;
            GetAdmEventsArchiv();
        }

        public void GetFCurrentValue()
        {
            // Only delegates to GetCurrentValue.
            GetCurrentValue();
        }

        #endregion

        /// <summary>
        /// Обработка очереди диспетчера, пока ожидается завершение фоновой задачи.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // The exit callback is queued at Background priority, so it runs only after all queued
            // work of higher priority has been processed.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            // Starts a nested message loop that returns as soon as ExitFrame sets Continue to
            // false.
            Dispatcher.PushFrame(frame);
        }

        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            // DispatcherOperationCallback requires a return value, and it is not used.
            return null;
        }
    }
}
