using SelbeMex.units;
using DalriLin.Common;
using DalriLin.Unit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Termostat.units;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;


namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, Termostat.Interfaces.IDriver
    {
        /// <summary>
        /// Fills StopA and then StartA from the TV1.DT of the records returned by
        /// ReadLastMonthArchive and ReadFirstMonthArchive, on a single open of channel 0. The ERRNO
        /// -4 case also sets work_haserro, so a caller that checks only the flag sees an empty
        /// archive and a failed read alike.
        /// </summary>
        private void _ReadMonthDR(object sender, DoWorkEventArgs e)
        {
            // Handing the argument back as Result lets the RunWorkerCompleted handler know which
            // WorkProc_Type ran, even when the body fails.
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            // Reset at the start of each run because the field is shared by every handler of this
            // class and would otherwise keep an earlier run's failure.
            this.work_haserro = false;
            try
            {
                // Closed in finally below, so every exit path, including the early return on ERRNO
                // -4, releases channel 0.
                this.InOutProtocol.Open(0);

                Archive LastArchiveW = ReadLastMonthArchive();
                if (LastArchiveW == null)
                {
                    if (InOutProtocol.HasError)
                    {
                        // ERRNO -4 is handled as an empty archive: the user gets an info message
                        // and the status bar reports zero records instead of an exception being
                        // raised.
                        if (InOutProtocol.ERRNO == -4)
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение архива завершено \nЗаписей нет.", "", MsgType.Info);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано  0 записей...."));
                            this.work_haserro = true;
                            return;
                        }
                        // Any other protocol error becomes a plain exception so the catch below
                        // records it in work_haserro.
                        throw new Exception();
                    }
                }
                // A null record with HasError false skips the branch above; this dereference then
                // throws and the catch sets work_haserro, leaving StopA unchanged.
                StopA = LastArchiveW.TV1.DT;

                // Read only after the last record succeeded, so StartA is never updated in a run
                // where StopA was not.
                Archive FirstArchiveW = ReadFirstMonthArchive();
                StartA = FirstArchiveW.TV1.DT;

            }
            catch
            {

                this.work_haserro = true;
            }
            finally
            {
                this.InOutProtocol.Close(0);
            }
        }


        /// <summary>
        /// Asks GetArhive for a record with no date, mode 2 and selector 5, and decodes the bytes
        /// with WorkProtocol.convertarraytoNS. A null reply is passed on as null, so callers
        /// inspect InOutProtocol.HasError and ERRNO to tell an empty archive from a failure;
        /// callers in this file open InOutProtocol before calling.
        /// </summary>
        public NSRecord ReadLastNSArchive()
        {       
            byte[] nsr = InOutProtocol.GetArhive(null, 2, 5);
            if (nsr!=null)
            return WorkProtocol.convertarraytoNS(nsr);
            else
            return null;       
           
        }
        /// <summary>
        /// Same request as ReadLastNSArchive with mode 3 in place of 2; ReadNSDevRange and
        /// ReadNSArcivFromDev take its date as the lower end.
        /// </summary>
        public NSRecord ReadFirstNSArchive()
        {
            byte[] nsr = InOutProtocol.GetArhive(null, 3, 5);
            if (nsr != null)
                return WorkProtocol.convertarraytoNS(nsr);
            else
                return null;

        }

        /// <summary>
        /// Event-archive counterpart of ReadNSDevRange: reads with selector 0 and stores StopJ,
        /// then StartJ, which ReadJASArcivFromDevWithBorder uses as its inclusive borders.
        /// </summary>
        public void ReadJASDevRange(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            this.work_haserro = false;
            try
            {
                this.InOutProtocol.Open(0);
                AdmEventsRecord LastAdmEventW = ReadLastJASArchive();
                if (LastAdmEventW== null)
                {
                    if (InOutProtocol.HasError)
                    {
                        if (InOutProtocol.ERRNO == -4)
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение завершено \nЗаписей нет.", "", MsgType.Info);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + NSArhivBuffer.Count().ToString() + " записей...."));
                            this.work_haserro = true;
                            return;
                        }
                        throw new Exception();
                    }
                }
                // If the record is null without a protocol error, this dereference throws and the
                // catch sets work_haserro with StopJ and StartJ unchanged.
                StopJ = LastAdmEventW.DateAndTime;
              

                // Only reached after the last record was read, so StartJ and StopJ are set
                // together or, when this read fails, StopJ alone.
                AdmEventsRecord FirstAdmEventW = ReadFirstJASArchive();
                StartJ = FirstAdmEventW.DateAndTime;

            }
            catch
            {

                this.work_haserro = true;
            }
            finally
            {
                this.InOutProtocol.Close(0);
            }
        }
        /// <summary>
        /// Stores the dates of the records returned for the last and first NS requests in StopNS
        /// and StartNS; a bordered read run right after this one filters on exactly that span.
        /// </summary>
        public void ReadNSDevRange(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            this.work_haserro = false;
            try
            {
                this.InOutProtocol.Open(0);
                NSRecord LastNSW = ReadLastNSArchive();
                if (LastNSW == null)
                {
                    if (InOutProtocol.HasError)
                    {
                        if (InOutProtocol.ERRNO == -4)
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение НС завершено \nЗаписей нет.", "", MsgType.Info);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + NSArhivBuffer.Count().ToString() + " записей...."));
                            this.work_haserro = true;
                            return;
                        }
                        throw new Exception();
                    }
                }
                        // A null last record with no protocol error makes this line throw, so the
                        // catch sets work_haserro and neither border changes.
                        StopNS = LastNSW.DateAndTime;
                      

                        NSRecord FirstNSW = ReadFirstNSArchive();
                        StartNS = FirstNSW.DateAndTime;

            }
            catch
            {

                this.work_haserro = true;
            }
            finally
            {
                this.InOutProtocol.Close(0);
            }
        }

        /// <summary>
        /// Passes DT with mode 1 instead of no date; the bordered read calls it with StartNS and
        /// still checks the returned date against StartNS and StopNS, since it is not assumed to
        /// lie inside them.
        /// </summary>
        public NSRecord ReadFirstNSArchiveD(DateTime DT)
        {
            byte[] nsr = InOutProtocol.GetArhive(DT, 1, 5);
            if (nsr != null)
                return WorkProtocol.convertarraytoNS(nsr);
            else
                return null;              
        }
        /// <summary>
        /// Calls TryGetNext with 4, selector 5 and 0; the two ref flags are local and their
        /// returned values are dropped. Callers in this file reach it only after a first-record
        /// read has succeeded, because their flag switches to next reads only then.
        /// </summary>
        public NSRecord ReadNextNSArchive()
        {
            bool II = false;
            bool rII = false;

            byte[] nsr = TryGetNext(4, 5, 0, ref II, ref rII);
            if (nsr != null)
                return WorkProtocol.convertarraytoNS(nsr);
            else
                return null;

        }

        /// <summary>
        /// Reads the whole NS archive into NSArhivBuffer: last record for Max, first for Min, then
        /// next records until a null read with ERRNO -4, cancellation or an exception. Unlike
        /// ReadNSArcivFromDevWithBorder it applies no date filter and keeps every record read.
        /// </summary>
        private void ReadNSArcivFromDev(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            this.work_haserro = false;
            // Counts records read and is sent as icur with each OnCurrentCh event; it is
            // incremented after the event, so the first record is reported with icur 0.
            int ii = 0;
            // Enables CancellationPending polling, which the loop below checks after each read.
            this.WorkProc.WorkerSupportsCancellation = true;
            // Emptied on entry so the buffer holds only this run's records; after a failure it
            // keeps whatever was read before the error.
            NSArhivBuffer.Clear();
            try
            {
                this.InOutProtocol.Open(0);

                // Gives the Max read its own handling: an exception whose message is "0xFF
                // Исключение" ends the read quietly, one with an empty message is swallowed and
                // the loop still runs, and any other is rethrown with the same message to the
                // outer catch.
                try
                {
                    NSRecord LastNSW = ReadLastNSArchive();
                    if (LastNSW == null)
                    {
                        if (InOutProtocol.HasError)
                        {
                            if (InOutProtocol.ERRNO == -4)
                            {
                                Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);   
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + NSArhivBuffer.Count().ToString() + " записей...."));
                                // Returns without setting work_haserro, so an empty archive counts
                                // as a successful run here; finally still closes the channel.
                                return;
                            }
                             
                            // A parameterless Exception carries a non-empty default message, so
                            // the inner catch rethrows it and the outer catch sets work_haserro.
                            throw new Exception();
                        }
                    }
                    // ToOADate turns the date into a double, whole days plus the time as a
                    // fraction, so Max, Min and Current share one numeric scale for the progress
                    // events.
                    this.Max = LastNSW.DateAndTime.ToOADate();
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(this.Max));
                }
                catch (Exception E)
                {
                    // An exception with an empty message falls through this block, and the read
                    // continues to the loop with Max not updated.
                    if (!string.IsNullOrEmpty(E.Message))
                    {
                        // This message is handled like ERRNO -4 above: an empty archive, reported
                        // as information rather than as a failure.
                        if (E.Message == "0xFF Исключение")
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + NSArhivBuffer.Count().ToString() + " записей...."));
                            return;
                        }
                        throw new Exception(E.Message);
                    }
                }

                // flag stays true until the first record has been read, then selects next reads;
                // flag2 keeps the loop running and is cleared by every stop condition.
                bool flag = true;
                bool flag2 = true;
                do
                {
                    if (flag)
                    {
                        NSRecord FirstNSW = ReadFirstNSArchive();
                        if (FirstNSW != null)
                        {
                            this.Min = FirstNSW.DateAndTime.ToOADate();
                            // Current starts at Min so the progress reported through OnCurrentCh
                            // begins at the lower end of Min..Max.
                            Current = Min;
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(this.Min));
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = ii }));
                           
                            ii++;
                            // Both branches keep the record just read; cancellation only decides
                            // whether the loop ends now or moves on to next reads.
                            if (this.WorkProc.CancellationPending)
                            {
                                NSArhivBuffer.Add(new NSRecord(FirstNSW));
                                    
                                flag2 = false;
                            }
                            else
                            {
                                
                                NSArhivBuffer.Add(new NSRecord(FirstNSW));
                                flag = false;
                            }
                        }
                        else
                        {
                            // A null oldest record with no protocol error leaves flag true and the
                            // same read is tried again; any error other than -4 ends the read with
                            // work_haserro.
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    // ERRNO -4 on the first read shows an "archive empty" info
                                    // message and ends the loop without setting work_haserro.
                                    Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", MsgType.Info);
                                    flag2 = false;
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
                        // Each successful next read moves Current forward to that record's date;
                        // there is no upper date, so only ERRNO -4, cancellation or an exception
                        // ends the reading.
                        NSRecord FirstNSW = ReadNextNSArchive();
                        if (FirstNSW != null)
                        {
                            this.Current = FirstNSW.DateAndTime.ToOADate();
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = ii }));
                            ii++;
                            if (this.WorkProc.CancellationPending)
                            {
                                NSArhivBuffer.Add(new NSRecord(FirstNSW));
                                
                                flag2 = false;
                            }
                            else
                            {
                                NSArhivBuffer.Add(new NSRecord(FirstNSW));
                            }
                        }
                        else
                        {
                            // A null next record with no error, or with an error other than -4,
                            // leaves flag2 true, and the same next read is simply tried again.
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    flag2 = false;
                                }
                            }
                        }
                    }
                    // Checked again at the end of every pass so a cancellation that arrives after
                    // a null read also stops the loop.
                    if (this.WorkProc.CancellationPending)
                    {
                        flag2 = false;
                    }
                }
                while (flag2);
            }
            catch
            {
                this.work_haserro = true;
            }
            finally
            {
                this.InOutProtocol.Close(0);
            }
        }
        /// <summary>
        /// StartNS and StopNS are the inclusive borders for ReadNSArcivFromDevWithBorder, set by
        /// ReadNSDevRange or by a caller; StartA/StopA are set by _ReadMonthDR, and StartJ/StopJ by
        /// ReadJASDevRange for ReadJASArcivFromDevWithBorder.
        /// </summary>
        public DateTime StartNS { get; set; }
        public DateTime StopNS { get; set; }
        public DateTime StartA { get; set; }
        public DateTime StopA { get; set; }
        public DateTime StartJ { get; set; }
        public DateTime StopJ { get; set; }
        /// <summary>
        /// Like ReadNSArcivFromDev, but the first read asks for the record at StartNS, only records
        /// with StartNS &lt;= DateAndTime &lt;= StopNS are kept, and the first next record dated
        /// after StopNS ends the loop. With both borders at their default DateTime.MinValue, the
        /// first next record with a later date ends the read.
        /// </summary>
        public void ReadNSArcivFromDevWithBorder(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            this.work_haserro = false;
            this.WorkProc.WorkerSupportsCancellation = true;
            // Created here when absent, so this handler works even if no other code has made the
            // buffer yet.
            if (NSArhivBuffer == null)
                NSArhivBuffer = new List<NSRecord>();
            else
                NSArhivBuffer.Clear();
            try
            {
                this.InOutProtocol.Open(0);
                
                try
                {
                    NSRecord LastNSW = ReadLastNSArchive();
                    if (LastNSW == null)
                    {
                        if (InOutProtocol.HasError)
                        {
                            if (InOutProtocol.ERRNO == -4)
                            {
                                Singleton<AppContext>.Instance.ErrorReportMSG("Чтение НС завершено \nЗаписей нет.", "", MsgType.Info);
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + NSArhivBuffer.Count().ToString() + " записей...."));
                                return;
                            }

                            throw new Exception();
                        }
                    }
                    // Max still comes from the archive's last record, not from StopNS, so progress
                    // can stop short of Max when the border ends the read earlier.
                    this.Max = LastNSW.DateAndTime.ToOADate();
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(this.Max));
                    
                   
                }
                catch (Exception E)
                {
                    if (!string.IsNullOrEmpty(E.Message))
                    {
                        if (E.Message == "0xFF Исключение")
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + NSArhivBuffer.Count().ToString() + " записей...."));
                            return;
                        }
                        throw new Exception(E.Message);
                    }
                }

                bool flag = true;
                bool flag2 = true;
                do
                {
                    if (flag)
                    {
                        // Every pass with flag still true repeats this date request; a null reply
                        // with no protocol error just loops back to it.
                        NSRecord FirstNSW = ReadFirstNSArchiveD(StartNS);
                        if (FirstNSW != null)
                        {
                            
                            this.Min = FirstNSW.DateAndTime.ToOADate();
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(this.Min));
                            Current = Min;
                            // iCount is the number of kept records, so unlike ii in
                            // ReadNSArcivFromDev it does not grow for records outside the borders;
                            // the event is sent before and after a possible add.
                            iCount = NSArhivBuffer.Count;
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = iCount }));
                            // Both ends are inclusive: a record dated exactly StopNS is kept. A
                            // first record outside the range is dropped but does not stop the
                            // loop.
                            if ((FirstNSW.DateAndTime >= StartNS) && (FirstNSW.DateAndTime <= StopNS))
                            {
                                NSArhivBuffer.Add(new NSRecord(FirstNSW));
                                iCount = NSArhivBuffer.Count;
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = iCount }));
                            }
                            
                            // With cancellation pending the loop ends after this first record;
                            // otherwise flag switches later passes to next reads.
                            if (this.WorkProc.CancellationPending)
                            {
                                flag2 = false;
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", MsgType.Info);
                                    flag2 = false;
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
                        NSRecord FirstNSW = ReadNextNSArchive();
                        if (FirstNSW != null)
                        {
                            // Temp keeps the previous Current so that, if ToOADate throws for this
                            // record's date, progress stays where it was instead of the exception
                            // ending the read.
                            double Temp = 0;
                            Temp = this.Current;
                            try
                            {
                               
                                this.Current = FirstNSW.DateAndTime.ToOADate();
                                
                            }
                            catch
                            {
                               
                                this.Current = Temp;
                            }

                            if ((FirstNSW.DateAndTime >= StartNS) && (FirstNSW.DateAndTime <= StopNS))
                            {
                                NSArhivBuffer.Add(new NSRecord(FirstNSW));
                                iCount = NSArhivBuffer.Count;
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = iCount }));
                            }
                            else
                            {
                                // Records dated before StartNS are skipped and reading goes on;
                                // the first record after StopNS ends the loop even if later
                                // records would fall back inside the range.
                                if(FirstNSW.DateAndTime>StopNS)
                                flag2 = false;
                            }
                            
                            if (this.WorkProc.CancellationPending)
                            {
                                flag2 = false;
                            }
                        }
                        else
                        {
                            // A null next record without ERRNO -4 leaves flag2 set, so the next
                            // read is retried on the following pass.
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    flag2 = false;
                                }
                            }
                        }
                    }

                    // Repeated here so a cancellation is honoured even on a pass whose read
                    // returned null.
                    if (this.WorkProc.CancellationPending)
                    {
                        flag2 = false;
                    }
                }
                while (flag2);
            }
            catch
            {
                this.work_haserro = true;
            }
            finally
            {
                this.InOutProtocol.Close(0);
            }
        }
        /// <summary>
        /// Reads NS records through WorkProtocol rather than InOutProtocol. Max is the count
        /// FindCount returns for 966656, 995327 and 16 with (int)Argument + 99, and Min is 0, so
        /// the Current value CreateNSBuffer raises by one per decoded record moves from 0 toward
        /// Max.
        /// </summary>
        private void ReadNSArhiv(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            int num = this.WorkProtocol.FindCount(966656, 995327, 16, (int)(Termostat.Common.Interfaces.WorkProc_Type)e.Argument + 99);
            this.Max = (double)num;
            this.Min = 0.0;
            // The cleared list is replaced by the new one CreateNSBuffer returns, so anything
            // still holding the old reference sees it empty.
            this.NSArhivBuffer.Clear();
            this.NSArhivBuffer = this.CreateNSBuffer();
        }
        /// <summary>
        /// Scans 16-byte blocks of WorkProtocol archive 104 from index 0, treating blocks where
        /// BConverter.HasFF is true as empty and decoding the others. Records before the first
        /// empty run go to list, and records after it go to list2, which is placed first. For
        /// blocks R0 R1 F F R4 R5 F the result is R4 R5 R0 R1. With no empty block the result stays
        /// in read order; when every block is empty it is an empty list.
        /// </summary>
        public List<NSRecord> CreateNSBuffer()
        {
            this.work_haserro = false;
            int num = 966656;
            int num2 = 995327;
            int num3 = 16;
            int arch_number = 104;
            List<NSRecord> list = new List<NSRecord>();
            List<NSRecord> list2 = new List<NSRecord>();
            // Opened with arch_number and closed with the same number below; the close sits
            // outside the try, so it also runs after a failure.
            this.WorkProtocol.Open(arch_number);
            int num4 = 0;
            int num5 = num2 - num;
            // Upper block index: (995327 - 966656) / 16 = 28671 / 16 = 1791 in integer division.
            int num6 = num5 / num3;
            int num7 = num6 / 2;
            // Starts at block 0; each GetNextByteMassive call below then takes the next 16 bytes,
            // so the passes share one advancing position.
            this.WorkProtocol.setcursor(num4);
            int num8 = -1;
            int num9 = -1;
            int num10 = 0;
            this.Current = 0.0;
            bool flag = true;
            try
            {
                while (flag)
                {
                    byte[] data = this.WorkProtocol.GetNextByteMassive(num3);
                    bool flag2 = BConverter.HasFF(data);
                    // Tested before the block is processed, so the block at num10 = num6 + 1 is
                    // still decoded; with no empty block this pass reads indices 0 to 1792, that
                    // is 1793 blocks.
                    if (num10 > num6)
                        flag = false;
                    // An empty block only ends the pass below index num6; at num6 it is skipped
                    // and the pass continues to the bound.
                    if (num10 < num6 & flag2)
                        flag = false;

                    if (!flag2)
                    {
                        num8 = num10;
                        this.Current += 1.0;
                        NSRecord item = this.WorkProtocol.convertarraytoNS(data);
                        list.Add(new NSRecord(item));
                    }
                    num10++;
                }
                if (num8 != -1)
                {
                    num9 = 0;
                }
                int num11 = 0;
                flag = true;
                // Runs only when the first pass stopped on an empty block below num6; num10 then
                // points just past that block.
                if (num10 < num6)
                {
                    while (flag)
                    {
                        byte[] data2 = this.WorkProtocol.GetNextByteMassive(num3);
                        bool flag3 = BConverter.HasFF(data2);

                        if (num10 > num6)
                            flag = false;
                        // Stops on the first non-empty block, which is already the first record
                        // after the gap and is decoded in this same pass.
                        if (num10 < num6 && !flag3)
                            flag = false;

                        if (!flag3)
                        {
                            num8 = num10 - num11;
                            num9 = num10 - num11;
                            this.Current += 1.0;
                            NSRecord item2 = this.WorkProtocol.convertarraytoNS(data2);
                            list2.Add(new NSRecord(item2));
                        }
                        num10++;
                        // num11 counts blocks read since the first pass ended, so num10 - num11 is
                        // the index where the second pass began.
                        num11++;
                    }
                }

                // Continues from the block after the one the second pass stopped on, adding to
                // list2 until another empty block below num6 or the bound; skipped when the second
                // pass ran past num6.
                if (num10 < num6)
                {
                    flag = true;
                    while (flag)
                    {
                        byte[] data3 = this.WorkProtocol.GetNextByteMassive(num3);
                        bool flag4 = BConverter.HasFF(data3);
                        if (num10 > num6)
                            flag = false;
                        if (num10 < num6 & flag4)
                            flag = false;

                        if (!flag4)
                        {
                            num8 = num10 - num11;
                            this.Current += 1.0;
                            NSRecord item3 = this.WorkProtocol.convertarraytoNS(data3);
                            list2.Add(new NSRecord(item3));
                        }
                        num10++;
                    }
                }
            }
            catch
            {
                // The merge and close below still run, so the caller gets the records decoded
                // before the failure along with work_haserro set.
                this.work_haserro = true;
            }
            // Only when records were found after a gap does the order change: list2's records come
            // first and list's follow.
            if (list2.Count != 0)
            {
                list2.AddRange(list);
                list = list2;
            }
            this.WorkProtocol.Close(arch_number);
            return list;
        }
        /// <summary>
        /// Reads registrs registers from start without reopening, copies the bytes into value at
        /// offset and returns offset advanced by two bytes per register; for offset 0 and registrs
        /// 10 it returns 20, so successive calls fill one buffer in sequence. On HasError MSG
        /// reports the protocol state and the copy is still attempted; CopyTo throws if value has
        /// no room for the array at offset.
        /// </summary>
        private int readpartofsetting(ref byte[] value, int offset, ushort start, ushort registrs)
        {
            byte[] array = InOutProtocol.ReadBytesMassive_not_reopen(start, registrs);

            if (InOutProtocol.HasError)
            {
                MSG(InOutProtocol);
            }
    
            array.CopyTo(value, offset);
            offset += registrs * 2;
            return offset;
        }

        /// <summary>
        /// Same as readpartofsetting, but reads through the protocol passed in as Proto instead of
        /// InOutProtocol, and reports Proto's error state.
        /// </summary>
        private int readpartofsetting_t(ref byte[] value, IProtocol Proto, int offset, ushort start, ushort registrs)
        {
            byte[] array = Proto.ReadBytesMassive_not_reopen(start, registrs);

            if (Proto.HasError)
            {
                MSG(Proto);
            }

            array.CopyTo(value, offset);
            offset += registrs * 2;
            return offset;
        }
        /// <summary>
        /// Event-archive form of ReadLastNSArchive: mode 2 with selector 0, decoded by
        /// convertarraytoAdmEvents; null is passed on for the caller to check HasError and ERRNO.
        /// </summary>
        public AdmEventsRecord ReadLastJASArchive()
        {
            byte[] nsr = InOutProtocol.GetArhive(null, 2, 0);
            if (nsr != null)
                return WorkProtocol.convertarraytoAdmEvents(nsr);
            else
                return null;

        }
        /// <summary>
        /// Same request as ReadLastJASArchive with mode 3 in place of 2; ReadJASDevRange stores its
        /// date in StartJ.
        /// </summary>
        public AdmEventsRecord ReadFirstJASArchive()
        {
            byte[] nsr = InOutProtocol.GetArhive(null, 3, 0);
            if (nsr != null)
                return WorkProtocol.convertarraytoAdmEvents(nsr);
            else
                return null;

        }
        /// <summary>
        /// Mode 1 request with date DT and selector 0; ReadJASArcivFromDevWithBorder calls it with
        /// StartJ and still checks the returned date against StartJ and StopJ.
        /// </summary>
        public AdmEventsRecord ReadFirstJASArchiveD(DateTime DT)
        {
            byte[] nsr = InOutProtocol.GetArhive(DT, 1, 0);
            if (nsr != null)
                return WorkProtocol.convertarraytoAdmEvents(nsr);
            else
                return null;
        }
        /// <summary>
        /// Calls TryGetNext with 4, selector 0 and 0, discarding the ref flags; used only after
        /// ReadFirstJASArchiveD has returned a record.
        /// </summary>
        public AdmEventsRecord ReadNextJASArchive()
        {
            bool II = false;
            bool rII = false;

            byte[] nsr = TryGetNext (4, 0, 0 , ref II, ref rII);
            if (nsr != null)
                return WorkProtocol.convertarraytoAdmEvents(nsr);
            else
                return null;

        }

        /// <summary>
        /// Event-archive counterpart of ReadNSArcivFromDevWithBorder: fills AdmEventsArhivBuffer
        /// with records dated from StartJ to StopJ inclusive, reporting Max, Min and Current the
        /// same way, and stops at the first later record, at ERRNO -4 on a next read, or on
        /// cancellation.
        /// </summary>
        private void ReadJASArcivFromDevWithBorder(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            this.work_haserro = false;
            this.WorkProc.WorkerSupportsCancellation = true;
            if (AdmEventsArhivBuffer == null)
                AdmEventsArhivBuffer = new List<AdmEventsRecord>();
            else
                AdmEventsArhivBuffer.Clear();
            try
            {
                this.InOutProtocol.Open(0);
               
                try
                {
                    // Named like the NS variable but holds the newest event record; its date sets
                    // Max for the progress range.
                    AdmEventsRecord LastNSW = ReadLastJASArchive();
                    if (LastNSW == null)
                    {
                        if (InOutProtocol.HasError)
                        {
                            if (InOutProtocol.ERRNO == -4)
                            {
                                Singleton<AppContext>.Instance.ErrorReportMSG("Чтение событий завершено \nЗаписей нет.", "", MsgType.Info);
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + AdmEventsArhivBuffer.Count().ToString() + " записей...."));
                                return;
                            }

                            throw new Exception();
                        }
                    }
                    // A null record without a protocol error throws here; the message is not
                    // empty, so the inner catch rethrows it and the outer catch sets work_haserro.
                    this.Max = LastNSW.DateAndTime.ToOADate();
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(this.Max));

                
                }
                catch (Exception E)
                {
                    if (!string.IsNullOrEmpty(E.Message))
                    {
                        if (E.Message == "0xFF Исключение")
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + AdmEventsArhivBuffer.Count().ToString() + " записей...."));
                            return;
                        }
                        throw new Exception(E.Message);
                    }
                }

                bool flag = true;
                bool flag2 = true;
                do
                {
                    if (flag)
                    {
                        AdmEventsRecord FirstNSW = ReadFirstJASArchiveD(StartJ);
                        if (FirstNSW != null)
                        {

                            this.Min = FirstNSW.DateAndTime.ToOADate();
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(this.Min));
                            Current = Min;
                            iCount = AdmEventsArhivBuffer.Count;
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = iCount }));
                            // Inclusive on both ends; a first record outside StartJ..StopJ is not
                            // kept and does not stop the loop.
                            if ((FirstNSW.DateAndTime >= StartJ) && (FirstNSW.DateAndTime <= StopJ))
                            {
                                AdmEventsArhivBuffer.Add(new AdmEventsRecord(FirstNSW));
                                iCount = AdmEventsArhivBuffer.Count;
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = iCount }));
                            }

                            if (this.WorkProc.CancellationPending)
                            {
                                flag2 = false;
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", MsgType.Info);
                                    flag2 = false;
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
                        // Next reads begin only once the first record has been read, because flag
                        // is cleared only after that.
                        AdmEventsRecord FirstNSW = ReadNextJASArchive();
                        if (FirstNSW != null)
                        {
                            double Temp = 0;
                            Temp = this.Current;
                            try
                            {

                                // If ToOADate throws for this date, the catch restores the
                                // previous Current so the read continues.
                                this.Current = FirstNSW.DateAndTime.ToOADate();

                            }
                            catch
                            {

                                this.Current = Temp;
                            }
                            if ((FirstNSW.DateAndTime >= StartJ) && (FirstNSW.DateAndTime <= StopJ))
                            {
                                AdmEventsArhivBuffer.Add(new AdmEventsRecord(FirstNSW));
                                iCount = AdmEventsArhivBuffer.Count;
                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new arhparam { cur = Current, icur = iCount }));
                            }
                            else
                            {
                                // Earlier records are skipped; only a record dated after StopJ
                                // ends reading.
                                if (FirstNSW.DateAndTime > StopJ)
                                    flag2 = false;
                            }

                            if (this.WorkProc.CancellationPending)
                            {
                                flag2 = false;
                            }
                        }
                        else
                        {
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    flag2 = false;
                                }
                            }
                        }
                    }

                    // Checked after every pass, including one whose read returned null, so
                    // cancellation always ends the loop at the next check.
                    if (this.WorkProc.CancellationPending)
                    {
                        flag2 = false;
                    }
                }
                while (flag2);
            }
            catch
            {
                this.work_haserro = true;
            }
            finally
            {
                this.InOutProtocol.Close(0);
            }
        }
    }
}
