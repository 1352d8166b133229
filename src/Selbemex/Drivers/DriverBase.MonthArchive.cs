/*
 * Reads result and month archive records into ArhResultBuffer and ArhMonthBuffer, either live from
 * the device through InOutProtocol or from a stored memory image through WorkProtocol. The device
 * readers run as WorkProc DoWork handlers. Each opens channel 0 and reads the last record to set
 * Max, then the first record to set Min. It then steps with next-record requests until end code
 * -4, a record after StopA, or cancellation, firing progress events and closing the channel in a
 * finally block. The memory readers scan fixed-size blocks of an address range and reorder the
 * records found around a gap; there Max, Min and Current count records rather than dates. The hour
 * and day range handlers write the StartA and StopA fields that the bordered readers filter by,
 * and every reader reports failure through the shared work_haserro flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SelbeMex.units;
using DalriLin.Common;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Termostat.units;
using Unit = DalriLin.Unit;


namespace SelbeMex.Drivers
{
    public partial class DriverBase:DalriLin.Common.BaseModel, IDriver
    {
        #region Method

      /// <summary>
      /// DoWork handler that reads result records whose TV1.DT lies between StartA and StopA into
      /// ArhResultBuffer. It reads the last record to publish Max, asks for the first record by
      /// StartA, then steps forward with next-record requests. Records earlier than StartA are
      /// skipped without stopping the read. The first record later than StopA, end code -4 or
      /// cancellation ends the loop, and any other failure sets work_haserro.
      /// </summary>
      private void ReadResArcivFromDevWithBorder(object sender, DoWorkEventArgs e)
      {
          // Handing the job type back through e.Result lets the completion handler tell which job
          // finished.
          e.Result = (Termostat.Common.Interfaces.WorkProc_Type) e.Argument;
          // Reset at the start so that a failure left by an earlier job does not show for this
          // one.
          work_haserro = false;
          WorkProc.WorkerSupportsCancellation = true;
          // The buffer is created on first use and emptied otherwise, so the counts published
          // below start from zero.
          if (ArhResultBuffer == null) ArhResultBuffer = new List<ResultArhive>(); else ArhResultBuffer.Clear();
          try
          {
              try
              {
                  // Open sits inside the try whose finally closes channel 0, so the channel is
                  // closed even when opening or reading throws.
                  InOutProtocol.Open(0);
                  try
                  {
                      // The last record only gives the top of the progress scale. A null reply
                      // with ERRNO -4 means an empty archive: the method returns, still passing
                      // through the finally but skipping setnum. Any other null reply reaches the
                      // catch below, through the thrown exception or, when HasError is false,
                      // through the access to R.TV1.
                      ResultArhive R = ReadLastResArchive();

                      if ((R == null))
                      {
                          if (InOutProtocol.HasError)
                          {
                              if (InOutProtocol.ERRNO == -4)
                              {
                                  // The count in the status-bar text is always 0 here, because the
                                  // buffer was cleared above.
                                  Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение НС завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                                  Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                           new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhResultBuffer.Count().ToString() + " записей...."));
                                  return;
                              }
                              else
                                  throw new Exception();
                          }
                      }
                      // ToOADate turns the time into days since 30 December 1899 as a double, so
                      // progress on this path is measured in time, not in records.
                      Max =R.TV1.DT.ToOADate();

                      Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
                  }
                  catch (Exception ex)
                  {
                      // An exception with an empty message is dropped and reading goes on with the
                      // loop. A message equal to "0xFF Исключение" is reported like an empty
                      // archive. The parameterless exception thrown above has the runtime's
                      // default, non-empty message, so it is rethrown with the same text and ends
                      // at the outer catch with work_haserro set.
                      if (!string.IsNullOrEmpty(ex.Message))
                      {
                          if (ex.Message == "0xFF Исключение")
                          {
                              Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                              Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                        new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhResultBuffer.Count().ToString() + " записей...."));
                              return;
                          }
                          else
                              throw new Exception(ex.Message);
                      }
                  }

                  // First selects the positioning request for the opening pass only. ok keeps the
                  // loop running until end of archive, passing StopA, or cancellation clears it.
                  Boolean First = true;
                  Boolean ok = true;
                  do
                  {
                      if (First)
                      {
                          // The first request passes StartA, so the device picks the starting
                          // record by that date. Its time becomes Min and the starting Current
                          // even when it falls outside the borders and is not stored.
                          ResultArhive R = ReadFirstResArchiveD(StartA);
                          if (R != null)
                          {
                              Min =R.TV1.DT.ToOADate();
                              Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
                              Current = Min;
                              // iCount is published together with Current, so listeners see both
                              // the time reached and the number of records kept.
                              iCount = ArhResultBuffer.Count;
                              Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam()
                              {cur = Current, icur = iCount}));
                              // Both ends are inclusive. With StartA on 1 January and StopA on 31
                              // January, a record at 15 January is kept and one at 1 February is
                              // not. `&` evaluates both comparisons, and here it gives the same
                              // result as `&&`.
                              if (R.TV1.DT >= StartA & R.TV1.DT <= StopA)
                              {
                                  ArhResultBuffer.Add(new ResultArhive(R));
                                  iCount = ArhResultBuffer.Count;
                                  Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam()
                                  { cur = Current, icur = iCount }));
                              }
                              // On cancellation First stays true, but ok is false, so the loop
                              // ends and the first request is not sent again.
                              if (WorkProc.CancellationPending)
                              {
                                  ok = false;
                              }
                              else
                              {
                                  First = false;
                              }

                          }
                          else
                          {
                              // A null first record with ERRNO -4 shows an empty-archive message
                              // and ends the loop. A null record without an error leaves First
                              // true, so the by-date request is sent again on the next pass.
                              if (InOutProtocol.HasError)
                              {
                                  if (InOutProtocol.ERRNO == -4)
                                  {
                                      Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);
                                      ok = false;
                                  }
                                  else
                                  {
                                      // Caught by the outer catch, which sets work_haserro; the
                                      // inner catch only wraps the Max step.
                                      throw new Exception();
                                  }
                              }
                          }

                      }
                      else
                      {

                          // Every later pass asks the device for the record after the one returned
                          // before.
                          ResultArhive R = ReadNextResArchive();
                          if (R != null)
                          {
                              // tmp keeps the previous progress value. If ToOADate throws for this
                              // record's time, Current stays where it was and the record is still
                              // checked against the borders below.
                              double tmp = Current;
                              
                              try
                              {
                                  Current = R.TV1.DT.ToOADate();
                              }
                              catch
                              {
                                  Current = tmp;
                              }
                              // A record before StartA is skipped and the loop goes on. The first
                              // record after StopA clears ok, so nothing the device would return
                              // after it is read.
                              if (R.TV1.DT >= StartA & R.TV1.DT <= StopA)
                              {
                                  ArhResultBuffer.Add(new ResultArhive(R));
                                  iCount = ArhResultBuffer.Count;
                                  Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam()
                                  { cur = Current, icur = iCount }));
                              }
                              else
                                  if (R.TV1.DT > StopA) ok = false;
                              // Cancellation is checked here and again at the end of the pass.
                              // Either check ends the loop only after the current record has been
                              // stored.
                              if (WorkProc.CancellationPending)
                              {
                                  ok = false;
                              }

                          }
                          else
                          {
                              // A null record with no protocol error does not end the loop, so the
                              // next request is simply repeated; any error other than -4 ends the
                              // read with work_haserro.
                              if (InOutProtocol.HasError)
                              {
                                  if (InOutProtocol.ERRNO == -4)
                                  {
                                      ok = false;
                                  }
                                  else
                                  {
                                      throw new Exception();
                                  }
                              }
                          }
                      }
                      // This end-of-pass check also covers the branches with no cancellation test
                      // of their own, such as a null record without an error.
                      if (WorkProc.CancellationPending)
                      {
                          ok = false;
                      }
                      
                  } while (ok);
              }
              catch
              {
                  // All failures in the reading phase end here. Records already added stay in
                  // ArhResultBuffer, and the finally still closes the channel.
                  work_haserro = true;
              }
          }
          finally
          {
              // Close(0) pairs with Open(0) above and runs on success, on failure and on the early
              // returns.
              InOutProtocol.Close(0);
          }
          
          // setnum runs after the channel is closed, also after a failure; only the two
          // empty-archive returns skip it.
          setnum();
          
      }
        
        /// <summary>
        /// DoWork handler that fills ArhResultBuffer from the stored memory image instead of the
        /// device. FindCount gets the fixed range, 256-byte blocks and the job type plus 99. Its
        /// result becomes Max, with Min at 0, so progress here counts records while CreateRBuffer
        /// raises Current.
        /// </summary>
        private void ReadResultArhiv(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            
            int ifi = WorkProtocol.FindCount(688128, 966655, 256, (int)((Termostat.Common.Interfaces.WorkProc_Type)e.Argument) + 99);
            Max = ifi;
            Min = 0;
            // Clear runs on the old list before it is replaced, so ArhResultBuffer must already be
            // non-null when this handler starts.
            ArhResultBuffer.Clear();
            ArhResultBuffer = CreateRBuffer();
            // Records are numbered by their place in the merged order: 0 for the first, 1 for the
            // next, and so on. Any exception while numbering is ignored.
            try
            {
                for (int i = 0; i < ArhResultBuffer.Count; i++)
                    ArhResultBuffer[i].RecordNum = i;
            }
            catch { }
        }

        /// <summary>
        /// Reads 256-byte blocks from the memory image and converts each block for which HasFF is
        /// false into a ResultArhive. Phase one takes records from the start up to the first HasFF
        /// block. Phase two skips HasFF blocks until a record appears, and phase three takes
        /// records from there to the next HasFF block. Records from phases two and three are
        /// returned before those of phase one. A failure sets work_haserro, and whatever was
        /// collected is still returned.
        /// </summary>
        public List<SelbeMex.units.ResultArhive> CreateRBuffer()
        {

            work_haserro = false;
            // The range gives iLen 966655 − 688128 = 278527, and 278527 / 256 = 1087 in integer
            // division, so realcount is 1087 blocks.
            int beginborder = 688128;
            int endborder = 966655;
            int Len = 256;
            int ArhType = 103;
            List<ResultArhive> local = new List<ResultArhive>();
            List<ResultArhive> localpro = new List<ResultArhive>();
            // Open comes before the try, so an exception from it leaves the method without setting
            // work_haserro and without reaching Close.
            WorkProtocol.Open(ArhType);

            int BLen = 0;
            int iLen = endborder - beginborder;
            int realcount = iLen / Len;
            int iHalk = realcount / 2;
            WorkProtocol.setcursor(BLen);

            int firstrealrecord = -1;
            int secondtrealcord = -1;
            int iii = 0;

            // Current restarts at 0 and goes up by one for each converted record, measured against
            // the Max that ReadResultArhiv set from FindCount.
            Current = 0;
            Boolean ok = true;
            try
            {

                // Phase one. The stop checks run before iii is incremented. A HasFF block at an
                // index below realcount ends the phase. Otherwise the loop runs until iii exceeds
                // realcount, so up to realcount + 2 blocks (1089 here) can be read. The block that
                // triggers the stop is still converted if HasFF is false for it.
                while (ok)
                {
                    byte[] bt = WorkProtocol.GetNextByteMassive(Len);
                    Boolean issc = bt.HasFF();
                    if (iii > realcount)
                        ok = false;
                    if (iii < realcount & issc)
                        ok = false;
                    if (!issc)
                    {
                        firstrealrecord = iii;
                        Current++;
                        ResultArhive Q = WorkProtocol.convertarraytoResultArhive(bt);
                        local.Add(new ResultArhive(Q));
                    }
                    iii++;
                }
                if (firstrealrecord != -1)
                    secondtrealcord = 0;

                int iii1 = 0;
                ok = true;
                // Phase two runs only when phase one stopped at a HasFF block below realcount. It
                // skips HasFF blocks and stops at the first block for which HasFF is false, which
                // becomes the first entry of localpro.
                if (iii < realcount)
                    while (ok)
                    {
                        byte[] bt = WorkProtocol.GetNextByteMassive(Len);
                        Boolean issc = bt.HasFF();
                        if (iii > realcount)
                            ok = false;
                        if (iii < realcount & !issc)
                            ok = false;

                        if (!issc)
                        {
                            firstrealrecord = iii - iii1;
                            secondtrealcord = iii - iii1;
                            Current++;
                            ResultArhive Q = WorkProtocol.convertarraytoResultArhive(bt);
                            localpro.Add(new ResultArhive(Q));
                        }
                        iii++;
                        iii1++;
                    }

                // Phase three continues after that record until the next HasFF block below
                // realcount, or past realcount. Example with blocks R1 R2 FF FF R3 R4 FF: phase
                // one keeps R1 R2 and stops at index 2, phase two skips index 3 and takes R3,
                // phase three takes R4 and stops at index 6. The result is R3 R4 R1 R2.
                if (iii < realcount)
                {
                    ok = true;
                    while (ok)
                    {
                        byte[] bt = WorkProtocol.GetNextByteMassive(Len);
                        Boolean issc = bt.HasFF();
                        if (iii > realcount)
                            ok = false;
                        if (iii < realcount & issc)
                            ok = false;
                        if (!issc)
                        {
                            firstrealrecord = iii - iii1;
                            Current++;
                            ResultArhive Q = WorkProtocol.convertarraytoResultArhive(bt);
                            localpro.Add(new ResultArhive(Q));

                        }
                        iii++;
                    }

                }
            }
            catch
            {
                // No rethrow: the lists keep what was read before the failure and are still merged
                // and returned.
                work_haserro = true;

            }

            // When phases two and three found nothing, local is returned in the order read.
            // Otherwise localpro gets the phase-one records appended and becomes the result.
            if (localpro.Count != 0)
            {
                localpro.AddRange(local);
                local = localpro;
            }
            // Reached after success and after a caught failure alike, since the catch above does
            // not rethrow.
            WorkProtocol.Close(ArhType);
            return local;
        }
        
        /// <summary>
        /// Requests the last month record. A null reply is passed on as null, and the caller then
        /// reads InOutProtocol.HasError and ERRNO to tell an empty archive (-4) from a failure.
        /// </summary>
        public Archive ReadLastMonthArchive()
        {
            Byte[] tbyte = InOutProtocol.GetArhive(null,(ushort) Termostat.device_data.ReadArhive_Type.GetLast,(Byte)Termostat.device_data.ArchMode.MonthArch);
            if (tbyte != null)
                return WorkProtocol.convertarraytoArhive(tbyte);
            else
                return null;
        }

        /// <summary>
        /// Same request shape as the last-record read, with GetFirst and no date.
        /// </summary>
        public Archive ReadFirstMonthArchive()
        {

            Byte[] tbyte = InOutProtocol.GetArhive(null, (ushort)Termostat.device_data.ReadArhive_Type.GetFirst, (Byte)Termostat.device_data.ArchMode.MonthArch);

            if (tbyte != null)
                return WorkProtocol.convertarraytoArhive(tbyte);
            else
                return null;
        }

        /// <summary>
        /// The only month request that sends a date. The bordered month reader passes StartA here
        /// to choose where reading begins.
        /// </summary>
        public Archive ReadFirstMonthArchiveD(DateTime DT)
        {
            Byte[] tbyte = InOutProtocol.GetArhive(DT, (ushort)Termostat.device_data.ReadArhive_Type.GetFirstD, (Byte)Termostat.device_data.ArchMode.MonthArch);

            if (tbyte != null)
                return WorkProtocol.convertarraytoArhive(tbyte);
            else
                return null;

        }

        /// <summary>
        /// Returns the record after the previous request. The month readers send it only after a
        /// first-record request has set the starting point.
        /// </summary>
        public Archive ReadNextMonthArchive()
        {
            Byte[] tbyte = InOutProtocol.GetArhive(null, (ushort)Termostat.device_data.ReadArhive_Type.GetNext, (Byte)Termostat.device_data.ArchMode.MonthArch);

            if (tbyte != null)
                return WorkProtocol.convertarraytoArhive(tbyte);
            else
                return null;
        }
        
        /// <summary>
        /// DoWork handler that reads the whole month archive, with no date filter, into
        /// ArhMonthBuffer. It sets Max from the last record and Min from the first, then requests
        /// next records until ERRNO -4 or cancellation. Unlike the bordered version it never
        /// creates the buffer, so ArhMonthBuffer must already exist, and it does not call setnum.
        /// </summary>
        private void ReadMonthArcivFromDev(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            // i counts the records received. It is published as icur before it is incremented, so
            // the first progress event carries 0.
            int i = 0;
            WorkProc.WorkerSupportsCancellation = true;
            work_haserro = false;
            ArhMonthBuffer.Clear();
            try
            {
                try
                {
                    InOutProtocol.Open(0);
                    try
                    {
                        // Same empty-archive handling as the result reader: ERRNO -4 reports no
                        // records and returns through the finally, and other null replies end in
                        // the catch below.
                        Archive AR = ReadLastMonthArchive();

                        if ((AR == null))
                        {
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                              new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhMonthBuffer.Count().ToString() + " записей...."));
                                    return;
                                }
                                else
                                    throw new Exception();

                            }
                        }
                        // Max is the time of the last month record, as an OLE Automation date.
                        Max =AR.TV1.DT.ToOADate();
                        
                        Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
                    }
                    catch (Exception ex)
                    {
                        // Empty messages are dropped and reading continues. "0xFF Исключение"
                        // counts as an empty archive, and any other message is rethrown to the
                        // outer catch.
                        if (!string.IsNullOrEmpty(ex.Message))
                        {
                            if (ex.Message == "0xFF Исключение")
                            {
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                          new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhMonthBuffer.Count().ToString() + " записей...."));
                                return;
                            }
                            else
                                throw new Exception(ex.Message);
                        }
                    }
                    Boolean First = true;
                    Boolean ok = true;
                    do
                    {
                        // On the first pass this stops before any record is requested if
                        // cancellation was already pending. On later passes the end-of-pass check
                        // has already ended the loop.
                        if (WorkProc.CancellationPending)
                        {
                            break;
                        }
                        if (First)
                        {
                            Archive AR = ReadFirstMonthArchive();
                            if (AR != null)
                            {
                                Min =AR.TV1.DT.ToOADate();
                                Current =Min;
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam() { cur = Current, icur = i }));
                                i++;
                                // Both branches store the record, so a record read just as
                                // cancellation arrives is still kept; only whether the loop
                                // continues differs.
                                if (WorkProc.CancellationPending)
                                {
                                    ArhMonthBuffer.Add(new Archive(setparam(AR)));
                                    ok = false;
                                }
                                else
                                {
                                    ArhMonthBuffer.Add(new Archive(setparam(AR)));
                                    First = false;
                                }

                            }
                            else
                            {
                                // ERRNO -4 on the first request shows an empty-archive message and
                                // stops. A null reply without an error leaves First set, so the
                                // first request is sent again.
                                if (InOutProtocol.HasError)
                                {
                                    if (InOutProtocol.ERRNO == -4)
                                    {
                                        Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);
                                        ok = false;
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
                            Archive AR = ReadNextMonthArchive();
                            if (AR != null)
                            {
                                // Here Current is taken straight from the record time, without the
                                // fallback the bordered readers keep.
                                Current = AR.TV1.DT.ToOADate();
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(),
                                                                          new UEventPools.ElementEventArgs(new Unit.arhparam() { cur = Current, icur = i }));
                                i++;
                                // As on the first pass, the record is added before cancellation
                                // ends the loop.
                                if (WorkProc.CancellationPending)
                                {
                                    ArhMonthBuffer.Add(new Archive(setparam(AR)));
                                    ok = false;
                                }
                                else
                                {
                                    ArhMonthBuffer.Add(new Archive(setparam(AR)));
                                }

                            }
                            else
                            {
                                // ERRNO -4, the end of the archive, stops the loop; any other error
                                // ends the read with work_haserro.
                                if (InOutProtocol.HasError)
                                {
                                    if (InOutProtocol.ERRNO == -4)
                                    {
                                        ok = false;
                                    }
                                    else
                                    {
                                        throw new Exception();
                                    }
                                }
                            }
                        }
                        if (WorkProc.CancellationPending)
                        {
                            ok = false;
                        }
                       
                    } while (ok);
                }
                catch
                {
                    // Records added before the failure stay in ArhMonthBuffer, and the finally
                    // still closes channel 0.
                    work_haserro = true;
                }
            }
            finally
            {
                InOutProtocol.Close(0);
            }
             
        }

        /// <summary>
        /// Bordered month reader. It follows the same steps as ReadResArcivFromDevWithBorder, but
        /// uses the month requests and stores records through setparam into ArhMonthBuffer. Records
        /// outside StartA to StopA are not kept, and a record after StopA ends the read. Unlike the
        /// result reader it does not call setnum at the end.
        /// </summary>
        public void ReadMonthArcivFromDevWithBorder(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            work_haserro = false;
            WorkProc.WorkerSupportsCancellation = true;
            // Creates the buffer when missing, so this handler, unlike ReadMonthArcivFromDev, can
            // run before the buffer is set up.
            if (ArhMonthBuffer == null) ArhMonthBuffer = new List<Archive>(); else ArhMonthBuffer.Clear();
            try
            {
                try
                {
                    InOutProtocol.Open(0);
                    try
                    {
                        // The last month record only sets Max. ERRNO -4 returns early, and any
                        // other null reply reaches the catch below.
                        Archive AMax = ReadLastMonthArchive();

                        if ((AMax == null))
                        {
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение НС завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                              new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhMonthBuffer.Count().ToString() + " записей...."));
                                    return;
                                }
                                else
                                    throw new Exception();

                            }
                        }
                        Max = AMax.TV1.DT.ToOADate();

                        Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
                    }
                    catch (Exception ex)
                    {
                        if (!string.IsNullOrEmpty(ex.Message))
                        {
                            if (ex.Message == "0xFF Исключение")
                            {
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                          new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhMonthBuffer.Count().ToString() + " записей...."));
                                return;
                            }
                            else
                                throw new Exception(ex.Message);
                        }
                    }
                    Boolean First = true;
                    Boolean ok = true;
                    do
                    {
                        if (First)
                        {
                            // The first request passes StartA; the returned record's time becomes
                            // Min and Current whether or not it lies inside the borders.
                            Archive R = ReadFirstMonthArchiveD(StartA);
                            if (R != null)
                            {
                                Min = R.TV1.DT.ToOADate();
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
                                Current = Min;
                                iCount = ArhMonthBuffer.Count;
                                Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam()
                                {cur = Current, icur = iCount}));
                                // Inclusive border check on both ends; only matching records raise
                                // iCount.
                                if (R.TV1.DT >= StartA & R.TV1.DT <= StopA)
                                {
                                    ArhMonthBuffer.Add(new Archive(setparam(R)));
                                    iCount = ArhMonthBuffer.Count;
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam()
                                    { cur = Current, icur = iCount }));
                                }
                                if (WorkProc.CancellationPending)
                                {
                                    ok = false;
                                }
                                else
                                {
                                    First = false;
                                }

                            }
                            else
                            {
                                if (InOutProtocol.HasError)
                                {
                                    if (InOutProtocol.ERRNO == -4)
                                    {
                                        Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);
                                        ok = false;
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
                            Archive R = ReadNextMonthArchive();
                            if (R != null)
                            {
                                // Keeps the previous Current if ToOADate throws, so the border
                                // check below still runs for this record.
                                double tmp = Current;
                                try
                                {
                                    Current = R.TV1.DT.ToOADate();
                                }
                                catch
                                {
                                    Current = tmp;
                                }
                                // Records before StartA are skipped. The first one after StopA
                                // clears ok and ends the read.
                                if (R.TV1.DT >= StartA & R.TV1.DT <= StopA)
                                {
                                    ArhMonthBuffer.Add(new Archive(setparam(R)));
                                    iCount = ArhMonthBuffer.Count;
                                    Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new Unit.arhparam()
                    { cur = Current, icur = iCount }));
                                }
                                else
                                    if (R.TV1.DT > StopA) ok = false;
                                if (WorkProc.CancellationPending)
                                {
                                    ok = false;
                                }

                            }
                            else
                            {
                                // A null reply without an error keeps the loop going with another
                                // next-record request. ERRNO -4 ends it, and other codes throw to
                                // the outer catch.
                                if (InOutProtocol.HasError)
                                {
                                    if (InOutProtocol.ERRNO == -4)
                                    {
                                        ok = false;
                                    }
                                    else
                                    {
                                        throw new Exception();
                                    }
                                }
                            }
                        }
                        if (WorkProc.CancellationPending)
                        {
                            ok = false;
                        }

                    } while (ok);
                }
                catch
                {
                    // Partial results stay in ArhMonthBuffer, and the finally closes channel 0.
                    work_haserro = true;
                }
            }
            finally
            {
                InOutProtocol.Close(0);
            }

        }

        /// <summary>
        /// Memory-image month reader. FindCount and CreateBuffer get the same range 667648..688127,
        /// 256-byte blocks and the job type plus 99, so Max matches the scan that follows.
        /// ArhMonthBuffer must be non-null, because Clear runs before the list is replaced.
        /// </summary>
        private void ReadMonthArhiv(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;

            int ifi = WorkProtocol.FindCount(667648, 688127, 256, (int)((Termostat.Common.Interfaces.WorkProc_Type)e.Argument) + 99);
            Max = ifi;
            Min = 0;
            ArhMonthBuffer.Clear();
            ArhMonthBuffer = CreateBuffer(667648, 688127, 256, (int)((Termostat.Common.Interfaces.WorkProc_Type)e.Argument) + 99);
            try
            {
                for (int i = 0; i < ArhMonthBuffer.Count; i++)
                    ArhMonthBuffer[i].RecordNum = i;
            }
            catch { }
        }

        /// <summary>
        /// Returns its argument unchanged, so new Archive(setparam(x)) behaves as new Archive(x).
        /// </summary>
        private Archive setparam(Archive val)
        {

            return val;
        }
        /// <summary>
        /// General form of the block scan in CreateRBuffer, with range, block length and archive
        /// type as arguments; the three phases and the merge are the same. For the month range,
        /// iLen is 20479 and realcount is 20479 / 256 = 79, so phase one can read up to 81 blocks.
        /// Len must be non-zero: realcount is computed outside the try, so a zero Len throws
        /// DivideByZeroException after Open.
        /// </summary>
        public List<SelbeMex.units.Archive> CreateBuffer(int beginborder, int endborder, int Len, int ArhType)
        {
            List<Archive> local = new List<Archive>();
            List<Archive> localpro = new List<Archive>();

            work_haserro = false;

            // As in CreateRBuffer, an exception from Open leaves the method before the try, with
            // no Close and no work_haserro.
            WorkProtocol.Open(ArhType);

            int iLen = endborder - beginborder;
            int realcount = iLen / Len;
            int iHalk = realcount / 2;
            WorkProtocol.setcursor(0);

            int firstrealrecord = -1,  secondtrealcord = -1,  iii = 0;

            Current = 0;
            Boolean ok = true;
            
            
            try
            {

                // Phase one stops at the first HasFF block below realcount, or once iii passes
                // realcount. The checks run before the increment, and the stopping block is still
                // converted if HasFF is false for it.
                while (ok)
                {
                    byte[] bt = WorkProtocol.GetNextByteMassive(Len);
                    Boolean issc = bt.HasFF();
                    if (iii > realcount) ok = false;
                    if (iii < realcount & issc) ok = false;
                    if (!issc)
                    {
                        firstrealrecord = iii;
                        Current++;
                        Archive Q = WorkProtocol.convertarraytoArhive(bt);
                        local.Add(new Archive(setparam(Q)));
                    }
                    iii++;
                }
                if (firstrealrecord != -1)
                    secondtrealcord = 0;

                int iii1 = 0;
                ok = true;
                // Phase two skips HasFF blocks and ends on the first record, which is stored in
                // localpro.
                if (iii < realcount)
                    while (ok)
                    {
                        byte[] bt = WorkProtocol.GetNextByteMassive(Len);
                        Boolean issc = bt.HasFF();
                        if (iii > realcount)
                            ok = false;
                        if (iii < realcount & !issc)
                            ok = false;

                        if (!issc)
                        {
                            firstrealrecord = iii - iii1;
                            secondtrealcord = iii - iii1;
                            Current++;
                            Archive Q = WorkProtocol.convertarraytoArhive(bt);
                            localpro.Add(new Archive(setparam(Q)));
                        }
                        iii++;
                        iii1++;
                    }

                // Phase three collects records after that one into localpro until the next HasFF
                // block. The merge below then puts them ahead of the phase-one records.
                if (iii < realcount)
                {
                    ok = true;
                    while (ok)
                    {
                        byte[] bt = WorkProtocol.GetNextByteMassive(Len);
                        Boolean issc = bt.HasFF();
                        if (iii > realcount)
                            ok = false;
                        if (iii < realcount & issc)
                            ok = false;
                        if (!issc)
                        {
                            firstrealrecord = iii - iii1;
                            Current++;
                            Archive Q = WorkProtocol.convertarraytoArhive(bt);
                            localpro.Add(new Archive(setparam(Q)));

                        }
                        iii++;
                    }

                }
            }
            catch
            {
                work_haserro = true;

            }

            // With records found after the gap the result is localpro followed by local; otherwise
            // it is local alone.
            if (localpro.Count != 0)
            {
                localpro.AddRange(local);
                local = localpro;
            }
            WorkProtocol.Close(ArhType);
            return local;
        }
        /// <summary>
        /// Starts the hour-range job only for DevV1 or DevV2 connections; for any other connection
        /// type it does nothing.
        /// </summary>
        public void GetHourRange()
        {
            if (InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1 ||
                InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.ReadHourDevRange);
        }
        /// <summary>
        /// Always starts a job: the day-range job for DevV1 and DevV2, and the month-range job for
        /// every other connection type.
        /// </summary>
        public void GetDayRange()
        {
            if (InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1 || InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.ReadDayDevRange);
            else
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.ReadMonthDevRange);
        }
        /// <summary>
        /// Starts the month-range job only for DevV1 or DevV2 connections.
        /// </summary>
        public void GetMonthRange()
        {
            if (InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1 || InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.ReadMonthDevRange);
        }
        /// <summary>
        /// Starts the ReadNSDevRange job only for DevV1 or DevV2 connections.
        /// </summary>
        public void GetNSRange()
        {
            if (InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1 || InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.ReadNSDevRange);
        }
        /// <summary>
        /// Starts the ReadJASDevRange job only for DevV1 or DevV2 connections.
        /// </summary>
        public void GetJNSRange()
        {
            if (InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV1 || InOutProtocol.Device.CT == Termostat.Common.Interfaces.ConnectionType.DevV2)
                WorkProc.RunWorkerAsync(Termostat.Common.Interfaces.WorkProc_Type.ReadJASDevRange);

        }
        /// <summary>
        /// Range job for the hour archive. The time of the last record becomes StopA and the time
        /// of the first becomes StartA, the borders the bordered readers filter by. An empty
        /// archive shows an info message and sets work_haserro before returning, so callers see it
        /// as not completed. The finally closes channel 0 on every path.
        /// </summary>
        private void _ReadHourDR(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            work_haserro = false;
            try
            {
                InOutProtocol.Open(0);
                Archive AR = ReadLastHourArchive();
                if (AR == null)
                {
                    if (InOutProtocol.HasError)
                    {
                        if (InOutProtocol.ERRNO == -4)
                        {
                            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение часового архива завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                      new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + " 0" + " записей...."));
                            work_haserro = true;
                            return;
                        }
                        else
                            throw new Exception();
                    }
                }
                // StopA is written before the first record is read, so if that read fails StopA
                // holds the new value while StartA keeps its old one.
                StopA = AR.TV1.DT;

                // A null first record throws on Third.TV1, and the catch sets work_haserro.
                Archive Third = ReadFirstHourArchive();
                StartA = Third.TV1.DT;
            }
            catch 
            {
            work_haserro = true;
            }
            finally
            {
                InOutProtocol.Close(0);
            }
        }
        /// <summary>
        /// Range job for the day archive, with the same order and failure handling as the hour job:
        /// the last record sets StopA, the first sets StartA, and an empty archive sets
        /// work_haserro.
        /// </summary>
        private void _ReadDayDR(object sender, DoWorkEventArgs e)
        {
            e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
            work_haserro = false;
            try
            {
                InOutProtocol.Open(0);
                Archive AR = ReadLastDayArchive();
                if (AR == null)
                {
                    if (InOutProtocol.HasError)
                    {
                        if (InOutProtocol.ERRNO == -4)
                        {
                            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.ErrorReportMSG("Чтение суточного архива завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
                            Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                                                      new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + " 0" + " записей...."));
                            work_haserro = true;
                            return;
                        }
                        else
                            throw new Exception();
                    }
                }
                // As in the hour job, StopA is set before the first-record request, which can
                // still fail.
                StopA = AR.TV1.DT;

                Archive Third = ReadFirstDayArchive();
                StartA = Third.TV1.DT;
            }
            catch
            {
                work_haserro = true;
            }
            finally
            {
                InOutProtocol.Close(0);
    
            }
        }

        
        #endregion
    }
}
