/*
 * Background-worker handlers that read data from the connected device through InOutProtocol and
 * either gather event records in memory, pass pages to WorkProtocol through AddSheet, or write a
 * bin file. Every DoWork handler copies e.Argument into e.Result, and most report failure only
 * through work_haserro. Progress goes through Min, Max and Current, whose setters raise property
 * change notifications, and through status bar events on the application event pool. The copy
 * handlers emit a fixed sequence of page windows: a header, then read pages or 0xFF sheets from
 * SetFFSheet. The bin dump runs as numbered parts: each dDumpCreator run reads one address window
 * into points_h_0 and keeps the port open, and part 7 writes the file and closes the port.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using UEventPools;
using System.ComponentModel;
using SelbeMex.units;
using Termostat.Common.Interfaces;
using DalriLin.Common;
using System.Windows.Threading;
using Termostat.Interfaces;
using Termostat;
using Termostat.TreeBuilder;
using Termostat.Drivers.FDEV;
using Termostat.Drivers;
using DalriLin.Drivers;
using DalriLin.Unit;
using System.IO;
using System.Diagnostics;
namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, Termostat.Interfaces.IDriver
    {

        #region Методы

        #region общие

        #region Воркеры
        /// <summary>
        /// чтение журнала событий
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadJASArcivFromDev(object sender, DoWorkEventArgs e)
        {
            // The work type is returned as the result, and the BackgroundWorker hands it to its
            // RunWorkerCompleted handler.
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            // Cleared at the start of each run and set only by the outer catch.
            work_haserro = false;
            // Counts progress events and is sent as icur, next to cur, which holds the buffer
            // count.
            int countofmass = 0;
            // The buffer is cleared so that its Count reflects only this run, and cancellation is
            // enabled so that CancellationPending can stop the loop below.
            WorkProc.WorkerSupportsCancellation = true; AdmEventsArhivBuffer.Clear();
            try
            {
                // The port is opened here and closed in the outer finally, which also runs after
                // the early returns below.
                InOutProtocol.Open(0);
                try
                {
                    // The last record is read first, so that its timestamp can become the top of
                    // the progress range. A null result with ERRNO -4 is handled as "no records":
                    // an info message, a status bar message with the count (0, because the buffer
                    // was just cleared) and a return.
                    var lastJb = ReadLastJASArchive(); if (lastJb == null)
                    {
                        if (InOutProtocol.HasError)
                        {
                            if (InOutProtocol.ERRNO == -4)
                            {
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Чтение Архивов завершено считано " + AdmEventsArhivBuffer.Count().ToString() + " записей...."));
                                return;
                            }
                            else
                            {
                                // Thrown inside the inner try, so the catch below receives it. Its
                                // default message is not the 0xFF text, so that catch rethrows it
                                // to the outer catch.
                                throw new Exception();
                            }
                        }
                    }

                    // Max and, later, Min hold OLE Automation dates, meaning days as a double,
                    // taken from the last and first records.
                    Max = lastJb.DateAndTime.ToOADate();
                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new ElementEventArgs(Max));

                }
                catch (Exception ex)
                {
                    // An exception with the specific 0xFF message ends the run like the "no
                    // records" case. Any other non-empty message is rethrown as a plain Exception,
                    // which loses its type. An exception with an empty message is swallowed, and
                    // reading continues.
                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        if (ex.Message == "0xFF Исключение")
                        {
                           Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);
                           Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Чтение Архивов завершено считано " + AdmEventsArhivBuffer.Count().ToString() + " записей...."));
                           return;
                        }
                        else
                        {
                            throw new Exception(ex.Message);
                        }
                    }
                }
                    // isfirst selects ReadFirstJASArchive on the first pass and ReadNextJASArchive
                    // afterwards. needreading is cleared by the end of records, by an empty
                    // archive or by cancellation.
                    bool isfirst = true;
                    bool needreading = true;
                    do
                    {
                        #region READ
                        if (isfirst)
                        {
                            var firstJB = ReadFirstJASArchive();
                            if (firstJB != null)
                            {
                                // At this point the buffer is empty, so Current is 0 and the first
                                // OnCurrentCh event carries cur 0 and icur 0.
                                Min = firstJB.DateAndTime.ToOADate();
                                Current = AdmEventsArhivBuffer.Count();

                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new ElementEventArgs(Min));
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new ElementEventArgs(new arhparam() { cur = Current, icur = countofmass }));
                                
                                countofmass++;
                                // When cancelled, the first record is still kept, but no second
                                // progress event is sent and the loop ends.
                                if (WorkProc.CancellationPending)
                                {
                                    AdmEventsArhivBuffer.Add(new AdmEventsRecord(firstJB));
                                    needreading = false;
                                }
                                else
                                {

                                    // Trace: the record is added, Current becomes 1 and the event
                                    // carries cur 1 and icur 1. countofmass then becomes 2 and
                                    // later passes read the next records.
                                    AdmEventsArhivBuffer.Add(new AdmEventsRecord(firstJB));                                    
                                    Current = AdmEventsArhivBuffer.Count();
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new ElementEventArgs(new arhparam() { cur = Current, icur = countofmass }));
                                    countofmass++;
                                    isfirst = false;
                                }
                            }
                            else
                            {
                                // A null first record with ERRNO -4 reports an empty archive and
                                // stops. Another error code is thrown to the outer catch. A null
                                // without an error leaves isfirst true, so the next pass calls
                                // ReadFirstJASArchive again.
                                if (InOutProtocol.HasError)
                                {
                                    if (InOutProtocol.ERRNO == -4)
                                    {
                                        Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", MsgType.Info);
                                        needreading = false;
                                    }
                                    else
                                    {
                                        throw new Exception();
                                    }
                                }
                            }

                        }
                        else
                        {
                            var lastJB = ReadNextJASArchive();

                            if (lastJB != null)
                            {

                                // When cancelled, the record just read is still buffered and
                                // counted in Current, but no progress event is fired for it.
                                if (WorkProc.CancellationPending)
                                {
                                    AdmEventsArhivBuffer.Add(new AdmEventsRecord(lastJB));
                                    Current = AdmEventsArhivBuffer.Count;
                                    needreading = false;
                                }
                                else
                                {

                                    AdmEventsArhivBuffer.Add(new AdmEventsRecord(lastJB));
                                    Current = AdmEventsArhivBuffer.Count;
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new ElementEventArgs(new arhparam() { cur = Current, icur = countofmass }));
                                    countofmass++;
                                }

                            }
                            else
                            {
                                // Only ERRNO -4 ends the loop here. A null with any other error,
                                // or with no error, leaves needreading true, and the next pass
                                // reads again without throwing.
                                if (InOutProtocol.HasError)
                                {
                                    if (InOutProtocol.ERRNO == -4)
                                    {
                                        needreading = false;
                                    }
                                }
                            }
                        }
                        #endregion
                        #region CHECK SYSTEM CHOICE

                        // Checked after every pass, so a cancel that arrives during a read takes
                        // effect once that record has been handled.
                        if (WorkProc.CancellationPending)
                        {
                            needreading = false;
                        }
                        #endregion

                    } while (needreading == true);
                }
                catch
                {
                    // Errors from opening, from reading or from the inner catch land here. Records
                    // already in AdmEventsArhivBuffer are kept.
                    work_haserro = true;
                }
            
           
            finally
            {
                // Runs on success, on error and on the two early "no records" returns.
                InOutProtocol.Close(0);
                
            }
            // Reached only when the loop ends or the outer catch has run. The early returns leave
            // the method before this line.
            NeedVisibleLabel = false;
        }
        /// <summary>
        /// ЧТЕНИЕ ЖУРНАЛА СОБЫТИЙ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadAdmEventsArhiv(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            // FindCount covers the same address range and record length that CreateAdmEventsBuffer
            // reads, so Max is a record count. Current is then raised once per record read,
            // starting from 0.
            int n = this.WorkProtocol.FindCount(995328, 1048575, 32, (int)e.Argument + 99);
            this.Max = (double)n;
            this.Min = 0.0;
            // The old list is emptied before the field is replaced, so any code still holding the
            // previous list sees it empty.
            this.AdmEventsArhivBuffer.Clear();
            this.AdmEventsArhivBuffer = this.CreateAdmEventsBuffer();

        }
        /// <summary>
        /// Reads fixed-length records in slot order from a memory region, then puts the block found
        /// after the first gap of marker slots (slots where BConverter.HasFF is true) ahead of the
        /// block found at slot 0.
        /// </summary>
        public List<AdmEventsRecord> CreateAdmEventsBuffer()
        {
            work_haserro = false;
            // Region and record size: 1048575 - 995328 = 53247, and 53247 / 32 = 1663 slots in
            // countstruct.
            int addrS = 995328;
            int addrE = 1048575;
            int struct_len = 32;
            int devtype = 105;
            List<AdmEventsRecord> arhnsrecords = new List<AdmEventsRecord>();
            List<AdmEventsRecord> beginrecords = new List<AdmEventsRecord>();

            #region read NS
            // Opened with devtype 105, and closed with the same value just before returning.
            WorkProtocol.Open(devtype);
            int cur = 0;
            var a = addrE - addrS;
            var countstruct = a / struct_len;
            var halfstructInMem = countstruct / 2;
            // The cursor is set to 0 so that each GetNextByteMassive call returns the next
            // consecutive 32-byte record from the start.
            WorkProtocol.setcursor(cur);

            //pos
            int posofff = -1;
            var poswentthru = -1;
            // i counts slots read across all three loops, so each loop continues where the
            // previous one stopped.
            var i = 0;
            Current = 0;
            var needreading = true;
            try
            {
                // First loop: collects records from slot 0 until a marker slot. The stop flag is
                // tested only at the top of the loop, so the record that triggers the stop is
                // still handled in that pass.
                while (needreading)
                {
                    var masss = WorkProtocol.GetNextByteMassive(struct_len);
                    var isff = BConverter.HasFF(masss);
                    // A marker stops the loop only while i is below countstruct. Once i exceeds
                    // countstruct, the loop stops after the current record whatever it holds.
                    if (i > countstruct)
                        needreading = false;
                    if (i < countstruct && isff)
                        needreading = false;
                    // Non-marker records are converted and kept. posofff remembers the slot of the
                    // latest kept record.
                    if (!isff)
                    {
                        posofff = i;
                        Current += 1;

                        AdmEventsRecord jb = WorkProtocol.convertarraytoAdmEvents(masss);

                        arhnsrecords.Add(new AdmEventsRecord(jb));
                    }
                    i += 1;
                }
                if (posofff != -1)
                {
                    poswentthru = 0;
                }
                #region read other pages untill pos where FF touchBo
                // Counts the slots read in the second loop, so that posofff and poswentthru can be
                // set relative to where the gap started.
                var meminverversedpos = 0;
                needreading = true;
                // Runs only if the first loop stopped early on a marker. It skips marker slots and
                // stops at the first non-marker, which is still converted and becomes the first
                // item of beginrecords.
                if (i < countstruct)
                {
                    while (needreading)
                    {
                        var masss = WorkProtocol.GetNextByteMassive(struct_len);
                        var isff = BConverter.HasFF(masss);
                        if (i > countstruct)
                            needreading = false;
                        if (i < countstruct && !isff)
                            needreading = false;
                        if (!isff)
                        {
                            posofff = i - meminverversedpos;
                            poswentthru = i - meminverversedpos;
                            Current += 1;

                            AdmEventsRecord jb = WorkProtocol.convertarraytoAdmEvents(masss);

                            beginrecords.Add(new AdmEventsRecord(jb));
                        }
                        i += 1;
                        meminverversedpos += 1;
                    }
                }
                // Third loop: continues from the slot after that record and appends records to
                // beginrecords until the next marker or the end of the region.
                if (i < countstruct)
                {
                    needreading = true;

                    while (needreading)
                    {
                        var masss = WorkProtocol.GetNextByteMassive(struct_len);
                        var isff = BConverter.HasFF(masss);
                        if (i > countstruct)
                        {
                            needreading = false;
                        }
                        if (i < countstruct && isff)
                        {
                            needreading = false;
                        }
                        if (!isff)
                        {
                            posofff = i - meminverversedpos;
                            Current += 1;
                            AdmEventsRecord jb = WorkProtocol.convertarraytoAdmEvents(masss);

                            beginrecords.Add(new AdmEventsRecord(jb));
                        }
                        i += 1;
                    }

                }
                #endregion
            }
            catch
            {
                // A failure in any loop keeps the records read so far. The port is still closed
                // below, because Close is outside the try.
                work_haserro = true;

            }

            #endregion
            // Example: records at slots 0–9, markers at 10–499 and records at 500–520 give the
            // list 500–520 followed by 0–9. With no second block, the list is returned in slot
            // order.
            if (beginrecords.Count != 0)
            {
                beginrecords.AddRange(arhnsrecords);
                arhnsrecords = beginrecords;
            }

            WorkProtocol.Close(devtype);
            return arhnsrecords;
        }
        private void fCopy_To(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Копирование данных..."));

            // Page windows in order: [0,8) read or settings, [8,16) 0xFF, [16,24) read or 0xFF,
            // [24,32) 0xFF, [32,48) and [48,64) read until a marker page. The last window ends at
            // 64, which matches Max = len.
            ushort len = 64;
            ushort ready = 16;

            ushort hstep = (ushort)(ready / 2);
            work_haserro = false;
            ushort current = 0;
            ushort end = hstep;

            try
            {
                Min = 0; Max = len;
                uint maxlen = 0xFFFFFFFF;

                // Called before any AddSheet.
                WorkProtocol.ReCreateDefFile();

                // Both protocols are closed at the end of the try, or one by one in the catch.
                InOutProtocol.Open(0);
                WorkProtocol.Open(1);


                // The comparison is true only for DevV2 connections, which take the settings-only
                // path here and at each later window.
                if (InOutProtocol.Device.CT == ConnectionType.DevV2 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                {

                    // The first four bytes of the reply are decoded into maxlen.
                    byte[] b = InOutProtocol.ReadBytesMassive_not_reopen(1372, 2);
                    maxlen = BitConverter.ToUInt32(b, 0);
                }

                // The header is always the first sheet. Any failure is replaced by a header
                // message, and the outer catch turns it into work_haserro.
                try
                {
                   WorkProtocol.AddSheet(InOutProtocol.Creatheader());
                }
                catch
                {
                    throw new Exception("Заголовок не может быть пустым.");
                }
               
               
                #region !!!CODE V2!!!
                if (InOutProtocol.Device.CT == ConnectionType.DevV2 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                {
                    // DevV2: one sheet of 8 * 32 * 8 = 2048 bytes, pre-filled with 0xFF. Each
                    // readpartofsetting call returns the offset for the next one. The third
                    // arguments run without gaps (0+96=96, 96+60=156, … 488+92=580), covering 584
                    // units, and any bytes left unfilled stay 0xFF.
                    byte[] sheet =
                    new byte[end * 32 * 8];
                    for (var i = 0; i < end * 32 * 8; i++)
                        sheet[i] = 0xff;
                    int localoffset = 0;
                    localoffset= this.readpartofsetting(ref sheet,localoffset, 0  , 96);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 96, 60);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 156, 90);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 246, 92);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 338, 60);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 398, 90);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 488, 92);
                    localoffset = this.readpartofsetting(ref sheet, localoffset, 580, 4);
                    WorkProtocol.AddSheet(sheet);
                }
                #endregion
                else
                for (ushort i = current; i < end; i++)
                {
                    // Other devices: pages 0–7 are read one at a time. A cancel check before each
                    // page throws to the outer catch.
                    if (WorkProc.CancellationPending)
                    {
                        throw new Exception("Чтение прервано");
                    }
                    try
                    {
                        WorkProtocol.AddSheet(InOutProtocol.GetSheetNOC(i)); 
                    }
                    catch
                    {
                        throw new Exception("Страница не может быть пустой.");
                    }
                    // Current holds the page index, so progress runs against Max = 64.
                    Current = i;

                }
                // Trace: current 8, end 16.
                current += hstep; end += hstep;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }
                // Pages 8–15 are written as a 0xFF sheet for every device type.
                WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
               
                Current = end;
                // Trace: current 16, end 24.
                current += hstep; end += hstep;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }

                if (InOutProtocol.Device.CT == ConnectionType.DevV2 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                else
                    for (ushort i = current; i < end; i++)
                    {
                        if (WorkProc.CancellationPending)
                        {
                            throw new Exception("Чтение прервано");
                        }
                        try
                        {

                            WorkProtocol.AddSheet(InOutProtocol.GetSheetNOC(i));
                        }
                        catch
                        {
                            throw new Exception("Страница не может быть пустой.");
                        }
                        Current = i;

                    }
                // Trace: current 24, end 32. This window is always a 0xFF sheet.
                current += hstep; end += hstep;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }
                WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                Current = end;
                
                // Trace: current 32. end grows by ready rather than hstep, giving end 48 and a
                // window of 16 pages.
                current += hstep; end += ready;
                ushort offset = current;
                if (WorkProc.CancellationPending) 
                {
                    throw new Exception("Чтение прервано");
                }
                if (InOutProtocol.Device.CT == ConnectionType.DevV2 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                else
                {
                    // Pages are read from 32 until a marker page (which is still written) or until
                    // 48. The rest is filled with 0xFF. Example: a marker at page 35 means pages
                    // 32–35 are read and 36–47 are filled.
                    byte[] j2;
                    do
                    {
                        if (WorkProc.CancellationPending)
                        {
                            throw new Exception("Чтение прервано");
                        }
                        try
                        {
                            j2 = InOutProtocol.GetSheetNOC(offset);
                            WorkProtocol.AddSheet(j2);
                        }
                        catch
                        {
                            throw new Exception("Страница не может быть пустой.");
                        }
                        Current = offset;
                        offset += 1;
                    } while (!BConverter.HasFF(j2) && offset < end);
                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(offset, end));
                }

                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }
                Current = end;

                // Trace: current 48, end 64, and the same read-until-marker rule applies.
                current += ready; end += ready;
                offset = current;
                if (InOutProtocol.Device.CT == ConnectionType.DevV2 || InOutProtocol.Device.CT == ConnectionType.DevV2)
                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                else
                {
                    byte[] j3;
                    do
                    {
                        if (WorkProc.CancellationPending)
                        {
                            throw new Exception("Чтение прервано");
                        }
                        try
                        {
                            j3 = InOutProtocol.GetSheetNOC(offset);
                            WorkProtocol.AddSheet(j3);
                        }
                        catch
                        {
                            throw new Exception("Страница не может быть пустой.");
                        }
                        Current = offset;
                        offset += 1;
                    } while (!BConverter.HasFF(j3) && offset < end);

                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(offset, end));
                }
                Current = end;
                InOutProtocol.Close(0);
                WorkProtocol.Close(1);
            }
            catch
            {
                // Each Close has its own try, so a failing InOutProtocol.Close does not prevent
                // WorkProtocol.Close.
                work_haserro = true;
                try
                {
                    InOutProtocol.Close(0);
                }
                catch
                { }
                try
                {
                    WorkProtocol.Close(1);
                }
                catch
                { }
            }
        }
        public void DCreateBIN()
        {
            // A call made while the worker is busy does nothing.
            if (!WorkProc.IsBusy)
            {
                // The dump starts from its first part; the next parts are started on completion.
                Headpoint = 0;
                // Cleared so that a break flag left by an earlier failed dump does not carry over
                // into this one.
                CopyMemBreak = false;
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.BIN);
            }
        }
        /// <summary>
        /// Index of the dump part being read. CopyToHeaderpoint resets its state at 0 and writes
        /// the file at 7.
        /// </summary>
        public int Headpoint { get; set; }
        /// <summary>
        /// Returns true only when every byte is 0xFF. A null array gives false, and an empty array
        /// gives true (0 of 0 bytes).
        /// </summary>
        public static bool HasFF(byte[] hdate)
        {
            int cofff = 0;
            if (hdate == null)
                return false;
            for (int i = 0; i < hdate.Count(); i++)
                if (hdate[i] == 0xff)
                    cofff += 1;

            if (cofff == hdate.Count())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Splits the array into chunks of len bytes and returns true if any chunk is entirely
        /// 0xFF. Example: 96 bytes with len 32 make 3 chunks, and trailing bytes shorter than len
        /// are ignored. A len of 0 throws DivideByZeroException.
        /// </summary>
        public static bool HasFF(byte[] hdate,int len)
        {
            int cofff = 0;
            if (hdate == null)
                return false;
            List<byte[]> masses = new List<byte[]>();
            int count = hdate.Count() / len;
            for (int j = 0; j < count; j++)
            {
                byte[] tmpbyte = new byte[len];
                Array.Copy(hdate, j*len, tmpbyte, 0, len);
                masses.Add(tmpbyte);
            }

            for (int i = 0; i < count; i++)
            {
                if (HasFF(masses[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds an 8-byte header. Byte 0 is 101, bytes 1–3 stay 0, and bytes 4–7 come from the
        /// reply at 1606, which must be at least 4 bytes or Array.Copy throws.
        /// </summary>
        private byte[] GetTOP8()
        {
            byte[] ret = new byte[8];

            ret[0] = 101;

            byte[] buff = InOutProtocol.ReadBytesMassive_not_reopen(1606, 2);
            Array.Copy(buff, 0, ret, 4, 4);
            return ret;
        }
        /// <summary>
        /// Converts the min/max window to page indices through pointlen. It reads the last page,
        /// then the first page. If both are all 0xFF, it fills the empty slots between them without
        /// reading. Otherwise it reads every still-empty slot in between, going downward. It
        /// returns the header only when isitfirst is set.
        /// </summary>
        private byte[] GetPart2(int min, int max, int offset, ref Sheet[] points, bool isitfirst = false)
        {
            byte[] headtoadd = null;
            if(isitfirst)
                headtoadd = GetTOP8();
            int offedindivs = offset / pointlen;
            int mindeived = min / pointlen;
            int maxdeived = max / pointlen;
            int countoflistinvoked =  maxdeived - mindeived;
            byte[] bytes = null;

           
             bytes = InOutProtocol.GetSheetNOC((ushort)(offedindivs+  countoflistinvoked));
            if (bytes == null)
            {
                throw new ArgumentNullException("GetSheet return null");
            }
            
            // points is indexed by page number, so the window's page indices must lie inside the
            // array (64 slots for points_h_0).
            points[offedindivs +countoflistinvoked] = new Sheet(bytes);
            bytes = InOutProtocol.GetSheetNOC((ushort)offedindivs);
            if (bytes == null)
            {
                throw new ArgumentNullException("GetSheet return null");
            }
            points[offedindivs] = new Sheet(bytes);
            //double check
            if (HasFF(bytes) && HasFF(points[offedindivs +countoflistinvoked].aSheet))
            {
                for (int k = 0; k <= countoflistinvoked; k++)
                {
                    if (points[offedindivs + k] == null)
                    {
                        points[offedindivs + k] = new Sheet();
                    }
                }
            }
            else //читаю до первого чтения
            {
                
                // j runs from countoflistinvoked-1 down to 1 because both end pages are already
                // stored. The bound in the next test reduces to maxdeived.
                for(int j = countoflistinvoked-1; j > 0 ;j--)
                {
                    if (points[offedindivs+j] == null)
                    {
                        //если в читаемом индексе данные то заполняю Sheet
                        if ((ushort)(offedindivs + j) <= maxdeived - mindeived + mindeived)
                        {
                            bytes = InOutProtocol.GetSheetNOC((ushort)(offedindivs+j));
                            if (bytes == null)
                            {
                                throw new ArgumentNullException("GetSheet return null");
                            }
                            points[offedindivs+j] = new Sheet(bytes);
                        }
                    }
                }

            }
            return headtoadd;
            
            
        }
        /// <summary>
        /// Advances the min/max window for the current Headpoint and reads it into points_h_0.
        /// Trace: part 0 gives min 0, max 1024; part 1 gives min 1280, max 3840; part 2 gives min
        /// 4096, max 5120. min grows by 1280 and 2816 in turn.
        /// </summary>
        internal void CopyToHeaderpoint()
        {
            stopwatch = Stopwatch.StartNew();
            int shiftlen1 = 1280;
            int shiftlen2 = 2816;
            // Part 0 resets the accumulated window and the header, and allocates the 64-slot array
            // that all parts fill.
            if (Headpoint == 0)
            {
                min = 0;
                max = 0;
                head0 = null;
                moffset = 0;
                points_h_0 = new Sheet[64];
               
            }
            // The step added to min is 0 for part 0, 2816 for even parts and 1280 for odd parts.
            // digiton picks the step for max the other way round.
            int digitalo = Headpoint == 0 ? 0 : (Headpoint % 2 == 0 ? shiftlen2 : shiftlen1);
            int digiton = (Headpoint + 1) % 2 == 0 ? shiftlen2 : shiftlen1;
            min += digitalo;
            // For later parts, the +0x100 and -0x100 cancel out, so max grows by digiton. For part
            // 0, max becomes 1280 - 256 = 1024.
            if (Headpoint != 0)
            {
                max += 0x100;
                max += digiton - 0x100;
            }
            else
            {
                max += digiton - 0x100;
            }
            var oneoff = false;
            if (Headpoint == 0)
                oneoff = true;
            try
            {
                if (oneoff)
                {
                    // Only the first part also builds the 8-byte header, kept in head0 until the
                    // file is written.
                    byte[] buff = GetPart2(min, max, min, ref points_h_0, true);
                    head0 = buff;
                }
                else
                    GetPart2(min, max, min, ref points_h_0);
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                long stopwatchFrequenc = Stopwatch.Frequency;
                // Elapsed seconds are ElapsedTicks divided by Stopwatch.Frequency.
                double cpu = ((double)stopwatch.ElapsedTicks / (double)stopwatchFrequenc);
                Console.WriteLine(ex.Message);
                // On a read failure CopyMemBreak is set, so no later part starts and the file is
                // not written; the caller's catch sets work_haserro and closes the port.
                CopyMemBreak = true;
                throw;
            }
            finally
            {
                stopwatch.Stop();
                long stopwatchFrequenc = Stopwatch.Frequency;
                double cpu = ((double)stopwatch.ElapsedTicks / (double)stopwatchFrequenc);
            }

            // After the eighth part, the file name takes the form full_sn, then the serial number,
            // then _ and a ddMMyy_HHmm timestamp, then .bin. It is combined with Getdir and
            // written fresh: the header first, then all 64 slots.
            if (Headpoint == 7)
            {
                string dir = Getdir();
                arhFname = string.Format("{0}{1}_{2:ddMMyy_HHmm}{3}", "full_sn", ((Termostat.TreeBuilder.Tree_Builder)(object)Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TBuilder).settingsAdmin_V1.SerNum.Value, DateTime.Now, ".bin");


                string path = Path.Combine(dir, arhFname);
                arhFname = path;
                CreateorsetFile(points_h_0, arhFname, true, head0);
            }
        }
       
        /// <summary>
        /// Запись страниц в bin файл
        /// </summary>
        /// <param name="points"></param>
        /// <param name="tmpPath"></param>
        /// <param name="isitfirst"></param>
        /// <param name="Header"></param>
        private void CreateorsetFile(Sheet[] points, string tmpPath, bool isitfirst = false, byte[] Header = null)
        {
            bool firsttime = true;
            string errstr = "";
            BinaryWriter bw = null;
                // The existing file is deleted first because FileMode.CreateNew throws if the file
                // exists.
                if (isitfirst)
                {
                    if (File.Exists(tmpPath))
                        File.Delete(tmpPath);
                }
                if (isitfirst)
                {
                    bw = new BinaryWriter(File.Open(tmpPath, FileMode.CreateNew));
                    // The header is written only when the file is created, never when appending.
                    if (Header != null)
                    {
                        bw.Write(Header);
                        bw.Flush();
                    }
                }
                else
                     bw = new BinaryWriter(File.Open(tmpPath, FileMode.Append));
                //добавил ifelse проверку на nul
                foreach (Sheet item in points)
                {
                    // A null slot, or a slot whose write throws, is written as a default Sheet
                    // instead, so each array slot adds one block to the file.
                    try
                    {
                        if (item != null)
                        {
                            bw.Write(item.aSheet);
                            bw.Flush();
                        }
                        else
                        {
                            Sheet filling = new Sheet();
                            bw.Write(filling.aSheet);
                            bw.Flush();
                        }
                    }
                    catch
                    {

                        Sheet filling = new Sheet();
                        bw.Write(filling.aSheet);
                        bw.Flush();

                    }

                }
            bw.Close();
        }
        /// <summary>
        /// Создаение дампа( только уставок) для прибора.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dDumpCreator(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Формирование bin файла (настройки)..."));
            work_haserro = false;
            try // контроль не открыт ли порт
            {
                // The port is opened only if it is not already active, so the parts after the
                // first reuse the port left open by the previous part.
                if (!InOutProtocol.IsActive())
                    InOutProtocol.Open(0);

                CopyToHeaderpoint();
                // The port stays open between parts and is closed only after part 7 or in the
                // catch.
                if (Headpoint == 7)
                    InOutProtocol.Close(0);


            }
            catch // проблема с прибором, статус бар ничего страшного
            {
                // A device error sets the flag, and the close attempt ignores its own errors.
                work_haserro = true;
                try
                {
                    InOutProtocol.Close(0);
                }
                catch
                { }
                finally
                {

                }
            }
        }
        /// <summary>
        /// Produces the same page layout as fCopy_To's DevV2 path for every connection type:
        /// header, settings sheet, then 0xFF windows up to page 64, with no page reads.
        /// </summary>
        private void dCopy_To(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Копирование данных..."));

            ushort len = 64;
            ushort ready = 16;

            ushort hstep = (ushort)(ready / 2);
            ushort current = 0;
            ushort end = hstep;

            try
            {
                Min = 0; Max = len;
                uint maxlen = 0xFFFFFFFF;

                WorkProtocol.ReCreateDefFile();

                InOutProtocol.Open(0);
                WorkProtocol.Open(1);


                work_haserro = false;
                    // maxlen is read here for every connection type.
                    byte[] b = InOutProtocol.ReadBytesMassive_not_reopen(1372, 2);
                    maxlen = BitConverter.ToUInt32(b, 0);
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }
                try
                {
                    WorkProtocol.AddSheet(InOutProtocol.Creatheader());
                }
                catch
                {
                    throw new Exception("Заголовок не может быть пустым.");
                }

                // Built the same way as in fCopy_To: 2048 bytes of 0xFF with the settings
                // fragments copied in at contiguous offsets.
                byte[] sheet =
                new byte[end * 32 * 8];
                for (var i = 0; i < end * 32 * 8; i++)
                    sheet[i] = 0xff;
                int localoffset = 0;
                localoffset = this.readpartofsetting(ref sheet, localoffset, 0, 96);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 96, 60);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 156, 90);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 246, 92);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 338, 60);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 398, 90);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 488, 92);
                localoffset = this.readpartofsetting(ref sheet, localoffset, 580, 4);
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }

                WorkProtocol.AddSheet(sheet);


                // Windows after the settings sheet: [8,16), [16,24), [24,32), then [32,48) and
                // [48,64), each written by SetFFSheet.
                current += hstep; end += hstep;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }
                WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));


                // Progress reaches 16 here and 64 at the end.
                Current = end;
                current += hstep; end += hstep;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }

                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                current += hstep; end += hstep;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }
                WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                Current = end;

                current += hstep; end += ready;
                ushort offset = current;
                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }

                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                Current = end;

                if (WorkProc.CancellationPending)
                {
                    throw new Exception("Чтение прервано");
                }

                current += ready; end += ready;
                offset = current;

                    WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(current, end));
                Current = end;
                InOutProtocol.Close(0);
                WorkProtocol.Close(1);
            }
            catch
            {
                work_haserro = true;
                try
                {
                    InOutProtocol.Close(0);
                }
                catch
                { }
                try
                {
                    WorkProtocol.Close(1);
                }
                catch
                { }
            }
        }
        /// <summary>
        /// Selects the page range for the requested archive type, reads it through Fcopyarh and
        /// closes the port. On failure it closes the port, recreates the default file and rethrows,
        /// so the exception reaches the completion handler's Error.
        /// </summary>
        public void copyfArh(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            Termostat.Common.Interfaces.WorkProc_Type WorkProc_Type = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            
            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Копирование данных..."));
            Min = 0; Max = 0;
            ushort Len = 0;
            ushort Beg = 0;
            string inf = "";
            try
            {
                // Each Beg equals the previous Beg plus Len + 1: 64 → 1520 → 2608 → 2688 → 3776 →
                // 3888. Len is one less than the page count, matching Fcopyarh's Len + 1. An
                // unlisted type leaves Len and Beg at 0, so Fcopyarh's loop runs zero times.
                switch (WorkProc_Type)
                {
                    case WorkProc_Type.HourCopy_To:
                        {
                            Len = 1455;
                            Beg = 64 ;
                            inf = "Копирование данных часовых архивов...";
                            break;
                        }
                    case WorkProc_Type.DayCopy_To:
                        {
                            Len = 1087;
                            Beg = (1456 + 64);
                            inf = "Копирование данных суточных архивов...";
                            break;
                        }
                    case WorkProc_Type.MonthCopy_To:
                        {
                            Len = 79;
                            Beg = (1088 + 1456 + 64);
                            inf = "Копирование данных месячных архивов...";
                            break;
                        }
                    case WorkProc_Type.ResCopy_To:
                        {
                            Len = 1087;
                            Beg = (1088 + 1456 + 64+80);
                            inf = "Копирование данных итоговых архивов...";
                            break;
                        }
                    case WorkProc_Type.NSCopy_To:
                        {
                            Len = 111;
                            Beg = (1088 + 1456 + 64 + 80 + 1088);
                            inf = "Копирование данных архивов НС...";
                            break;
                        }
                    case WorkProc_Type.JASCopy_To:
                        {
                            Len = 207;
                            Beg = (1088 + 1456 + 64 + 80 + 1088+112);
                            inf = "Копирование данных журнала событий...";
                            break;
                        }
                }
                // The progress range is in absolute page numbers, because Fcopyarh sets Current to
                // the absolute page.
                Min = Beg;
                Max = Beg + Len;
                InOutProtocol.Open(0);
                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs(inf));
                Beg = Fcopyarh(Len, Beg, WorkProc_Type);
                InOutProtocol.Close(0);
 
            }
            catch (Exception ex)
            {
                try
                {
                    InOutProtocol.Close(0);
                }
                catch { };
                try
                {
                    // Uses the same index (type - 13) that Fcopyarh passes to ReCreateDefFile, so
                    // a failed copy resets that archive's file.
                    WorkProtocol.ReCreateDefFile((int)((WorkProc_Type - 13)));
                }
                catch { };
                // Only the message is kept, so the original exception type and stack trace are
                // lost.
                throw new Exception(ex.Message); 
            }
        }
        /// <summary>
        /// Поэлементное чтение архива
        /// </summary>
        /// <param name="Len">Длинна страниц на копирование. Не включая страницы лок. перезаписи информации в буффере.</param>
        /// <param name="offset">Первая страница архива в приборе</param>
        /// <param name="ArhType">Тип архива для записи</param>
        /// <returns>Страница, следующая за последней прочитанной.</returns>
        private ushort Fcopyarh(ushort Len, ushort offset, Termostat.Common.Interfaces.WorkProc_Type ArhType)
        {
            int DevType = 1;
            try
            {
                // The output file for this archive type is recreated before any page is added.
                WorkProtocol.ReCreateDefFile((int)(ArhType - 13));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            try
            {
                // The same value is used to open and, in finally, to close WorkProtocol.
                DevType = (int)ArhType - 3;
                WorkProtocol.Open(DevType);
                ushort lastpage = offset;
                int erasedpages = 0;
                int shortblocks = 0;
                // Reads in blocks of 16 pages. The sizes are exact: hour 1456/16 = 91 blocks, day
                // 68, month 5, result 68, NS 7 and journal 13.
                for (ushort j = 0; j < (((Len + 1)) / 16); j++)
                {
                    // Once two blocks have been cut short, anywhere in the area and not only in a
                    // row, the rest of the area from page j*16 to Len+1 is filled with 0xFF sheets
                    // without reading. lastpage = Len makes the return value the first page after
                    // the area.
                    if (shortblocks >= 2)
                    {
                        WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(j * 16, (Len + 1)));
                        Current = Len + offset;
                        lastpage = Len;
                        erasedpages = 0;
                        shortblocks += 1;
                        break;
                    }
                    // Reset for each block, so two marker pages in the same block, even far apart,
                    // cut it short.
                    erasedpages = 0;
                    for (ushort i = 0; i < 16; i++)
                    {
                        if (WorkProc.CancellationPending)
                            throw new Exception("Чтение прервано");
                        byte[] sheet = InOutProtocol.GetSheetNOC((ushort)(((j * 16) + i + offset)));

                        // Current is absolute for progress, while lastpage is relative to offset.
                        Current = (ushort)(((j * 16) + i + offset));
                        lastpage = (ushort)(((j * 16) + i));
                        if (BConverter.HasFF(sheet))
                        {
                            erasedpages += 1;
                            // Example: markers at pages 3 and 7 of a block. Page 3 is written as
                            // read. At page 7, the range from j*16+7 to (j+1)*16 is filled
                            // instead, and the block ends.
                            if (erasedpages >= 2)
                            {
                                WorkProtocol.AddSheet(WorkProtocol.SetFFSheet(j * 16 + i, (j + 1) * 16));
                                Current = ((j + 1) * 16) + offset;
                                lastpage = (ushort)((j + 1) * 16);
                                erasedpages = 0;
                                shortblocks += 1;
                                break;
                            }
                        }
                        WorkProtocol.AddSheet(sheet);
                    }
                }
                // Example: an hour archive read in full gives 1455 + 64 + 1 = 1520, which is the
                // day archive's first page.
                return (ushort)((lastpage + offset + 1));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // Runs whether the loop finishes, breaks or throws.
                WorkProtocol.Close(DevType);
            }
        }
        #endregion

        #region DP

        #region
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// The workers set it from the worker thread.
        /// </summary>
        public double Max
        {
            get { return _Max; }
            set
            {
                _Max = value;
                OnPropertyChanged(() => Max);
            }
        }
        public double Min
        {
            get { return _Min; }
            set
            {
                _Min = value;
                OnPropertyChanged(() => Min);
            }
        }
        /// <summary>
        /// Set once per page or record by the workers, so it raises the most notifications.
        /// </summary>
        public double Current
        {
            get { return _Current; }
            set
            {
                _Current = value;
                OnPropertyChanged(() => Current);
            }
        }

        /// <summary>
        /// Fires OnNeedVisibleProgress on the event pool before the property change notification.
        /// </summary>
        public bool NeedVisibleProgress
        {
            get { return _NeedVisibleProgress; }
            set
            {
                _NeedVisibleProgress = value;
                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnNeedVisibleProgress.ToString(), new ElementEventArgs(_NeedVisibleProgress));
                OnPropertyChanged(() => NeedVisibleProgress);
            }
        }
        #endregion

        #endregion DP



        #endregion


        #region Интерфейс
        #endregion

        #region Объявления    




        #endregion

        #endregion
    }
}
