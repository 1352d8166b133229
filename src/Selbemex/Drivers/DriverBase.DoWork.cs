/*
 * Runs the driver's background jobs and its path for writing settings to the device. Public
 * methods queue a WorkProc_Type on the WorkProc background worker only when it is idle.
 * WorkProc_DoWork then dispatches that value to a handler on the worker thread, and for most jobs
 * it first posts a status-bar message through the AppContext event pool. The write handlers build
 * an image of device memory through WorkProtocol, patch it with the edited settings and stamp two
 * CRCs; they then send selected fields over InOutProtocol, opening and closing each protocol
 * around its own use. ReadCurrentWorkMode stores the device work mode in AppContext, and the write
 * handlers refuse to write unless that value is 1, 2 or 3.
 */
using System;
using System.Collections.Generic;
using Termostat.Drivers.FDEV;
using Termostat.Common;
using Termostat.Interfaces;
using Termostat.units;
using Unversal.Interfaces;
using Termostat.Common.Interfaces;
using Termostat.Drivers;
using SelbeMex.units;
using DalriLin.Common;
using DalriLin.Unit;
using System.Timers;
using System.ComponentModel;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, IDriver
    {
        /// <summary>
        /// Runs on the worker thread for every RunWorkerAsync call in this class. e.Argument must
        /// be a WorkProc_Type, since both casts unbox it. A job type with no case falls through the
        /// switch and does nothing except the final cancellation check.
        /// </summary>
        private void WorkProc_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stored before the cancellation test, so curjob names the job even when it is
            // cancelled at once.
            curjob = (WorkProc_Type)e.Argument;
            // A cancel requested before the job starts ends it here, with no status message and no
            // change to NeedVisibleProgress.
            if (WorkProc.CancellationPending) { e.Cancel = true; return; }

            switch ((WorkProc_Type)e.Argument)
            {
                case WorkProc_Type.BIN:
                    {
                        // BIN jobs run dDumpCreator directly, with no status message and without
                        // raising the progress flag.
                        dDumpCreator(sender, e);
                        break;
                    }
                case WorkProc_Type.Copy_To:
                    {
                        // Set before the connection-type test, so the flag is raised even when the
                        // type matches none of the four values and nothing runs. Nothing in this
                        // method sets it back to false.
                        NeedVisibleProgress = true;
                        // File connections copy through fCopy_To and device connections through
                        // dCopy_To. Any other ConnectionType leaves the Copy_To job with nothing
                        // to do.
                        if (InOutProtocol.Device.CT == ConnectionType.FileV1 || InOutProtocol.Device.CT == ConnectionType.FileV2)
                        {
                            fCopy_To(sender, e);
                        }
                        else if (InOutProtocol.Device.CT == ConnectionType.DevV1 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                        {
                            // Checks cancellation again just before the device copy and returns at
                            // once without calling dCopy_To.
                            if (WorkProc.CancellationPending) return;
                            dCopy_To(sender, e);
                        }
                        break;
                    }
                case WorkProc_Type.HourCopy_To:
                    {
                        NeedVisibleProgress = true;
                        // The hour, day, result, month, NS and JAS copy jobs all go through the
                        // same copyfArh. It is given e, whose Argument still holds the job type.
                        copyfArh(sender, e); break;
                    }
                case WorkProc_Type.ReadHourArhiv:
                    {
                        NeedVisibleProgress = true;
                        // Posts the status-bar text through the shared AppContext event pool, on
                        // the worker thread, before the read starts.
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        ReadHourArciv(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadHourArhivFromDev:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        // IsARangeUse selects the WithBorder variant of the read. The day, result
                        // and month device reads test the same flag, while the NS and JAS reads
                        // use their own flags.
                        if (IsARangeUse) ReadHourArcivFromDevWithBorder(sender, e);
                        else ReadHourArcivFromDev(sender, e);

                        // After either read, ArhBuffer is replaced by the result of
                        // ConvertToSettings.FillingInTheBlanks, called with a one-hour step and a
                        // last argument of 0. The day job below passes a one-day step and 1.
                        ArhBuffer = DalriLin.Unit.ConvertToSettings.FillingInTheBlanks(ArhBuffer, new TimeSpan(1, 0, 0), 0);
                        break;
                    }
                case WorkProc_Type.ReadHourDevRange:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива ..."));
                        _ReadHourDR(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadDayDevRange:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива ..."));
                        _ReadDayDR(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadMonthDevRange:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива ..."));
                        _ReadMonthDR(sender, e);
                        break;
                    }
                case WorkProc_Type.DayCopy_To:
                    {
                        NeedVisibleProgress = true;

                        copyfArh(sender, e); break;
                    }
                case WorkProc_Type.ReadDayArhiv:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        ReadDayArhiv(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadDayArhivFromDev:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        if (IsARangeUse) ReadDayArcivFromDevWithBorder(sender, e);
                        else ReadDayArcivFromDev(sender, e);
                        // Only the day fill is wrapped. An exception from FillingInTheBlanks is
                        // swallowed and ArhDayBuffer keeps the unfilled read, so the job still
                        // completes normally.
                        try
                        {
                            ArhDayBuffer = DalriLin.Unit.ConvertToSettings.FillingInTheBlanks(ArhDayBuffer, new TimeSpan(1, 0, 0, 0), 1);
                        }
                        catch { }
                        break;
                    }
                case WorkProc_Type.ResCopy_To:
                    {
                        NeedVisibleProgress = true;
                        copyfArh(sender, e); break;
                    }
                case WorkProc_Type.ReadResultArhiv:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        ReadResultArhiv(sender, e);
                        // The result archive uses the unqualified FillingInTheBlanks, not the
                        // ConvertToSettings one, with a one-day step. The same call follows both
                        // the file read and the device read.
                        var arhres = FillingInTheBlanks(ArhResultBuffer, new TimeSpan(1, 0, 0, 0), 1);
                        ArhResultBuffer = arhres;
                        break;
                    }
                case WorkProc_Type.ReadResultArhivFromDev:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        if (IsARangeUse) ReadResArcivFromDevWithBorder(sender, e);
                        else ReadResArcivFromDev(sender, e);
                        var arhres1 = FillingInTheBlanks(ArhResultBuffer, new TimeSpan(1, 0, 0, 0), 1);
                        ArhResultBuffer = arhres1;
                        break;
                    }
                case WorkProc_Type.MonthCopy_To:
                    {
                        NeedVisibleProgress = true;
                        copyfArh(sender, e); break;
                    }
                case WorkProc_Type.ReadMonthArhiv:
                    {
                        // Unlike the other archive reads, the month file read leaves
                        // NeedVisibleProgress as it was. Neither month read fills gaps afterwards.
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        ReadMonthArhiv(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadMonthArhivFromDev:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива..."));
                        if (IsARangeUse) ReadMonthArcivFromDevWithBorder(sender, e);
                        else ReadMonthArcivFromDev(sender, e);
                        break;
                    }
                case WorkProc_Type.SysSettigs:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка системных настроек..."));
                        ReadSystemSettings(sender, e);
                        break;
                    }
                case WorkProc_Type.DB1Settins:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка настроек БД1..."));
                        ReadGetDB1Settins(sender, e);
                        break;
                    }
                case WorkProc_Type.DB2Settins:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка настроек БД2..."));
                        ReadGetDB2Settins(sender, e);
                        break;
                    }
                case WorkProc_Type.SettingsLoad:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка настроек БД2..."));
                        StopSetting(sender, e);
                        break;
                    }
                case WorkProc_Type.NSCopy_To:
                    {
                        NeedVisibleProgress = true;
                        copyfArh(sender, e); break;
                    }
                case WorkProc_Type.ReadNSDevRange:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива НС..."));
                        ReadNSDevRange(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadJASDevRange:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива НС..."));
                        ReadJASDevRange(sender, e);
                        break;
                    }
                case WorkProc_Type.NSArchiv:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива НС..."));
                        ReadNSArhiv(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadNSArhivFromDev:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка архива НС..."));
                        // NS reads choose the bordered variant by NsIsRangeUse rather than
                        // IsARangeUse.
                        if (NsIsRangeUse) ReadNSArcivFromDevWithBorder(sender, e);
                        else ReadNSArcivFromDev(sender, e);
                        break;
                    }
                case WorkProc_Type.JASCopy_To:
                    {
                        NeedVisibleProgress = true;
                        copyfArh(sender, e); break;
                    }
                case WorkProc_Type.AdmEventsArchiv:
                    {
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка журнала административных событий..."));
                        ReadAdmEventsArhiv(sender, e);
                        break;
                    }
                case WorkProc_Type.ReadJASArhivFromDev:
                    {
                        // Only this job also sets NeedVisibleLabel. The bordered variant is chosen
                        // by IsJRangeUse.
                        NeedVisibleLabel = true;
                        NeedVisibleProgress = true;
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Обработка журнала административных событий..."));
                        if (IsJRangeUse) ReadJASArcivFromDevWithBorder(sender, e);
                        else ReadJASArcivFromDev(sender, e);
                        break;
                    }
                case WorkProc_Type.GetCurTime:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Запрос текущего времени..."));
                        GetCurTime(sender, e);
                        break;
                    }
                case WorkProc_Type.SyncCurTime:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Синхронизация времени..."));
                        SyncCurTime(sender, e);
                        break;
                    }
                case WorkProc_Type.SetCurTime:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Установка времени..."));
                        SetCurTime(sender, e);
                        break;
                    }
                case WorkProc_Type.CMD2:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Очистка архивов..."));
                        // CMD2 and CMD2_ post the same message but run separate handlers.
                        SetCMD2(sender, e);
                        break;
                    }
                case WorkProc_Type.CMD2_:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Очистка архивов..."));
                        SetCMD2_(sender, e);
                        break;
                    }
                case WorkProc_Type.GetFlag:
                    {
                        // GetFlag and GetFlag_ run the same handler. The two jobs differ here only
                        // in the value left in e.Argument.
                        Getstatusflag(sender, e);
                        break;
                    }
                case WorkProc_Type.GetFlag_:
                    {
                        Getstatusflag(sender, e);
                        break;
                    }
                case WorkProc_Type.GetCurValue:
                    {
                        // The current-value, mode and default-settings jobs post no status
                        // message; their handlers run straight away.
                        GetCurValue(sender, e);
                        break;
                    }
                case WorkProc_Type.CurMode:
                    {
                        GetCurMode(sender, e);
                        break;
                    }
                case WorkProc_Type.SaveToFile:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Формирование файла настроек..."));
                        CreateParamsFile(sender, e);
                        break;
                    }
                case WorkProc_Type.SaveToDev:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Запись настроек..."));
                        SetSettingsToDev(sender, e);
                        break;
                    }
                // Both job values share one handler, so the two public entry methods differ only
                // in the job type that ends up in e.Result.
                case WorkProc_Type.SetConnectParamToDev:
                case WorkProc_Type.SetConnectParamToDev_:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Запись настроек соединения..."));
                        SetConnectParamToDev(sender, e);
                        break;
                    }
                case WorkProc_Type.GetID_Info:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение идентификационных данных..."));
                        GetID_Info(sender, e);
                        break;
                    }
                case WorkProc_Type.CMD21:
                    {
                        Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Сброс настроек на заводские..."));
                        SetCMD21(sender, e);
                        break;
                    }
                case WorkProc_Type.LoadDefaultSettings:
                    {
                        LoadDefaultSettings(sender, e);
                        break;
                    }
                case WorkProc_Type.LoadDefaultSettings_2:
                    {
                        LoadDefaultSettings_2(sender, e);
                        break;
                    }
                case WorkProc_Type.GetCurrentResValue:
                    {
                        _GetCurrentResValue(sender, e);
                        break;
                    }
                case WorkProc_Type.SysSettigs_tmp:
                    {
                        ReadSystemSettings_tmp(sender, e);
                        break;
                    }



            }
            // A job stopped by CancelAsync completes as cancelled, so the models see e.Cancelled.
            if (WorkProc.CancellationPending) e.Cancel = true;

        }

        /// <summary>
        /// Calls Dispose on the worker and on both protocols, then clears the six archive buffers
        /// in place. It does not request cancellation or wait for a job still running on WorkProc
        /// before doing so.
        /// </summary>
        internal void Dispose()
        {
            WorkProc.Dispose();
            WorkProtocol.Dispose();
            InOutProtocol.Dispose();
            ArhBuffer.Clear();
            ArhDayBuffer.Clear();
            ArhMonthBuffer.Clear();
            ArhResultBuffer.Clear();
            NSArhivBuffer.Clear();
            AdmEventsArhivBuffer.Clear();
        }
        /// <summary>
        /// Метод запроса режима работы контроллера асинхронный 
        /// </summary>
        internal void GetCurMode()
        {
            // A request made while another job is running is dropped with no message, and the
            // caller gets no sign that the mode was not read.
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.CurMode);
        }

        /// <summary>
        /// Метод запроса режима работы контроллера синхронный 
        /// </summary>
        public void ReadCurrentWorkMode()
        {
            try
            {
                // Reads at 1372 with a count of 2, the same read the CurMode job makes.
                // BitConverter.ToUInt32 decodes the first four returned bytes in the machine's
                // byte order. It throws if fewer than four bytes come back, and the catch turns
                // that into uint.MaxValue.
                InOutProtocol.Open(0);
                var ByteEn = InOutProtocol.ReadBytesMassive_not_reopen(1372, 2);
                if (InOutProtocol.HasError)
                {
                    // uint.MaxValue marks an unknown mode. The settings writers reach their
                    // default case on this value and refuse to write.
                    Singleton<AppContext>.Instance.WorkMode = uint.MaxValue;
                }
                else
                    Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(ByteEn, 0);
            }
            catch { Singleton<AppContext>.Instance.WorkMode = uint.MaxValue; }
            finally
            {
                // Closing in finally releases the protocol for the next job even after a failed
                // read.
                InOutProtocol.Close(0);
            }
        }

        private void GetCurMode(object sender, DoWorkEventArgs e)
        {
            // e.Result carries only the job type, which lets the completion side tell which job
            // ended. Unlike ReadCurrentWorkMode, this handler does not store the value it reads
            // into AppContext.WorkMode.
            e.Result = (WorkProc_Type)e.Argument;
            try
            {
                // There is no catch here. An exception from Open or from the read leaves DoWork
                // after finally closes the protocol, and BackgroundWorker hands it to the
                // completion handler as the error.
                InOutProtocol.Open(0);
                var ByteEn = InOutProtocol.ReadBytesMassive_not_reopen(1372, 2);
            }
            finally
            {
                InOutProtocol.Close(0);
            }

        }

        /// <summary>
        /// Queues the connection-parameter write; if the worker is busy, the call is dropped
        /// silently.
        /// </summary>
        public void SetConnectParamToDev()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.SetConnectParamToDev);
        }

        public void SetConnectParamToDev_()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.SetConnectParamToDev_);
        }

        /// <summary>
        /// Performs the full connection write. It builds the patched memory image, writes the
        /// mode-specific fields through writeworkmod or write2_3mode, then writes eight bytes from
        /// image offset 112 to device address 56. Each device address used here is half the image
        /// offset its bytes come from: 112 goes to 56 here, and 120 goes to 60 in writeworkmod.
        /// </summary>
        private void SetConnectParamToDev(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            // The 1168-byte buffer is replaced by whatever ReadBytesMassive_not_reopen returns.
            // The count 0x248 is 584, which is half of 1168.
            byte[] massive = new byte[1168];
            try
            {
                // нет рабочей копии памяти прибора (настройки не читались, например после
                // LoadDefaultSettings) - сначала копия, как Copy_To
                if (!System.IO.File.Exists(defaultpath)) dCopy_To(sender, e);
                // The image comes from WorkProtocol, not InOutProtocol. WorkProtocol is opened
                // only for the build and is closed in finally before any device write.
                WorkProtocol.Open(0);
                var header = WorkProtocol.Creatheader();
                massive = WorkProtocol.ReadBytesMassive_not_reopen(0, 0x248);
                // setdiffSettings applies the edited system settings. SetdiffDB then runs once for
                // each database index, 0 and 1, and all of these patch massive in place through
                // ref.
                setdiffSettings(ref massive);
                SetdiffDB(ref massive, 0);
                SetdiffDB(ref massive, 1);
                byte[] array2 = new byte[2];
                byte[] array3 = new byte[2];
                // Computes the inner CRC over the region given by 164 and 1160 and writes it to
                // bytes 1160 and 1161. It must be stored before the outer CRC below, whose range
                // from 0 to 1164 includes those two bytes. Swapping the steps would leave the
                // outer CRC computed over a stale inner one.
                GetCRC(massive, ref array2, 164, 1160);
                Array.Copy(array2, 0, massive, 1160, 2);
                GetCRC(massive, ref array3, 0, 1164);
                Array.Copy(array3, 0, massive, 1164, 2);
                // CRCCur keeps the outer CRC of the new image, while CRCPrev is passed to getCRC
                // before each write.
                array3.CopyTo(CRCCur, 0);
            }
            finally
            {
                WorkProtocol.Close(0);
            }
            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Подготовка к записи"));
            // lIKs[4] is the fifth channel entry. If either database enables a pressure sensor
            // there, nothing is written and HasError is raised, so later checks of
            // InOutProtocol.HasError see a failed write.
            if (DB1Buffer.lIKs[4].activ_p != 0 || DB2Buffer.lIKs[4].activ_p != 0)
            {
                Singleton<AppContext>.Instance.ErrorReportMSG("Невозможно включить датчик давления на 5 канале.", "", Termostat.Common.Interfaces.MsgType.Error);
                InOutProtocol.HasError = true;
            }
            else
            {
                // Work mode 1 writes its own fields, modes 2 and 3 the same block. Any other
                // value, including uint.MaxValue set when the mode read fails, refuses the job
                // with an error, as the pressure-sensor check does.
                switch (Singleton<AppContext>.Instance.WorkMode)
                {
                    case 1:
                        writeworkmod(massive);
                        break;
                    case 2:
                    case 3:
                        write2_3mode(massive);
                        break;
                    default:
                        Singleton<AppContext>.Instance.ErrorReportMSG("Режим работы прибора не определён, настройки не записаны.", "Запись настроек", Termostat.Common.Interfaces.MsgType.Error);
                        InOutProtocol.HasError = true;
                        return;
                }
                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Настройки записаны"));
                var arr_Ans = new byte[8];
                // Bytes 112 to 119 of the image become the eight-byte block written to device
                // address 56.
                Array.Copy(massive, 112, arr_Ans, 0, 8);
                try
                {
                    InOutProtocol.Open(0);
                    // getCRC receives CRCPrev by ref. A false result returns without writing, and
                    // the finally still closes InOutProtocol.
                    if (!getCRC(ref CRCPrev)) return;
                    InOutProtocol.WriteMassiveNotReopen(56, arr_Ans, true);
                    // A HasError result after the write is passed to MSG. Exceptions in this last
                    // step are caught and reported as an interrupted write, so they do not reach
                    // the completion handler; exceptions from the image build earlier do reach it.
                    if (InOutProtocol.HasError) MSG(InOutProtocol);
                }
                catch (Exception ex)
                {
                    Singleton<AppContext>.Instance.ErrorReportMSG("Запись настроек прервана.\n" + ex.Message, "Запись настроек", Termostat.Common.Interfaces.MsgType.Error);
                }
                finally
                {
                    InOutProtocol.Close(0);
                }
            }
        }

        /// <summary>
        /// Performs the same image build and mode-specific write as SetConnectParamToDev, but stops
        /// there without the eight-byte write to address 56.
        /// </summary>
        private void SetSettingsToDev(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            byte[] massive = new byte[1168];
            try
            {
                // Follows the same rule as SetConnectParamToDev: when no file exists at
                // defaultpath, dCopy_To runs first on the same e before the image is read.
                if (!System.IO.File.Exists(defaultpath)) dCopy_To(sender, e);
                WorkProtocol.Open(0);
                var header = WorkProtocol.Creatheader();
                massive = WorkProtocol.ReadBytesMassive_not_reopen(0, 0x248);
                setdiffSettings(ref massive);
                SetdiffDB(ref massive, 0);
                SetdiffDB(ref massive, 1);
                byte[] array2 = new byte[2];
                byte[] array3 = new byte[2];
                GetCRC(massive, ref array2, 164, 1160);
                Array.Copy(array2, 0, massive, 1160, 2);
                GetCRC(massive, ref array3, 0, 1164);
                Array.Copy(array3, 0, massive, 1164, 2);
                array3.CopyTo(CRCCur, 0);
            }
            finally
            {
                WorkProtocol.Close(0);
            }
            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Подготовка к записи"));
            // Applies the same fifth-channel pressure check. On a match, HasError is set and the
            // mode switch is skipped.
            if (DB1Buffer.lIKs[4].activ_p != 0 || DB2Buffer.lIKs[4].activ_p != 0)
            {
                Singleton<AppContext>.Instance.ErrorReportMSG("Невозможно включить датчик давления на 5 канале.", "", Termostat.Common.Interfaces.MsgType.Error);
                InOutProtocol.HasError = true;
            }
            else
            {
                // Mode 1 and modes 2 and 3 use different writers. Any other value reports an
                // error, sets HasError and returns before the success message.
                switch (Singleton<AppContext>.Instance.WorkMode)
                {
                    case 1:
                        writeworkmod(massive);
                        break;
                    case 2:
                    case 3:
                        write2_3mode(massive);
                        break;
                    default:
                        Singleton<AppContext>.Instance.ErrorReportMSG("Режим работы прибора не определён, настройки не записаны.", "Запись настроек", Termostat.Common.Interfaces.MsgType.Error);
                        InOutProtocol.HasError = true;
                        return;
                }
                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Настройки записаны"));
            }
        }

        /// <summary>
        /// Patches an image owned by the caller from the given settings objects rather than the
        /// driver's own, with no device or protocol I/O. Only the inner CRC at 1160 is computed;
        /// the outer CRC at 1164 and CRCCur are left as they were. Exceptions from the patch calls
        /// pass to the caller, because the finally block catches nothing.
        /// </summary>
        public void CreateArray(ref byte[] value, DevSystemSettings DSSB, lDBSettings_print db1, lDBSettings_print db2)
        {
            try
            {
                setdiffSettings(ref value, DSSB);
                SetdiffDB(ref value, 0, db1, db2);
                SetdiffDB(ref value, 1, db1, db2);
                byte[] array2 = new byte[2];
                byte[] array3 = new byte[2];
                GetCRC(value, ref array2, 164, 1160);
                Array.Copy(array2, 0, value, 1160, 2);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Writes the three work-mode-1 fields in its own InOutProtocol session. It sends 4 bytes
        /// from offset 120 to address 60, 12 bytes from offset 144 to address 72, and 4 bytes from
        /// offset 160 to address 80. The value array is only read here.
        /// </summary>
        private void writeworkmod(byte[] value)
        {
            var ed_izm = new byte[4];
            Array.Copy(value, 120, ed_izm, 0, 4);
            var MaskNS_ = new byte[4 * 3];
            Array.Copy(value, 144, MaskNS_, 0, 4 * 3);
            var type_REP = new byte[4];
            Array.Copy(value, 160, type_REP, 0, 4);
            try
            {
                InOutProtocol.Open(0);
                // A false getCRC result returns before any of the three writes, and the finally
                // still closes the protocol.
                if (!getCRC(ref CRCPrev)) return;
                try
                {
                    // Each write is wrapped so that an exception is rethrown with the field's
                    // label in front; the outer catch then shows it, and the fields after the
                    // failing one are not written. A HasError result goes to MSG, and the code
                    // itself carries on to the next field.
                    InOutProtocol.WriteMassiveNotReopen(60, ed_izm, true);
                    if (InOutProtocol.HasError) MSG(InOutProtocol);
                }
                catch (Exception ex)
                {
                    throw new Exception("ed_izm " + ex.Message);
                }
                try
                {
                    InOutProtocol.WriteMassiveNotReopen(72, MaskNS_, true);
                    if (InOutProtocol.HasError) MSG(InOutProtocol);
                }
                catch (Exception ex)
                {
                    throw new Exception("mask_ns_out " + ex.Message);
                }
                try
                {
                    InOutProtocol.WriteMassiveNotReopen(80, type_REP, true);
                    if (InOutProtocol.HasError) MSG(InOutProtocol);
                }
                catch (Exception ex)
                {
                    throw new Exception("type_REP " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here as one error message. Nothing is rethrown, so callers
                // get no exception from a failed field write.
                Singleton<AppContext>.Instance.ErrorReportMSG("Запись настроек прервана.\n" + ex.Message, "Запись настроек", Termostat.Common.Interfaces.MsgType.Error);
            }
            finally
            {
                // Close runs on every path, including the early return after getCRC.
                InOutProtocol.Close(0);
            }
        }
    }
}
