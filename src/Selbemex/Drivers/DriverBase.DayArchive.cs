/*
 * Reads hourly, daily and result archives from a device into list buffers while running as
 * BackgroundWorker DoWork handlers, and publishes progress through the application event pool.
 * Each device reader opens InOutProtocol and first fetches the newest record to publish its date
 * as Max. It then fetches a first record, either the oldest or the one answered for StartA,
 * publishes Min, and walks forward with further requests until ERRNO -4, a date past StopA, or a
 * cancel request stops it; other protocol errors throw. The small Read*Archive helpers differ only
 * in the numbers and date handed to InOutProtocol.GetArhive and in which WorkProtocol converter
 * decodes the bytes. Callers read the shared fields work_haserro, Max, Min, Current, iCount and
 * the three buffers once the worker finishes, while ReadDayArhiv fills its buffer through
 * WorkProtocol without opening InOutProtocol itself.
 */
#region

using SelbeMex.units;
using DalriLin;
using DalriLin.Common;
using DalriLin.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Termostat.units;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;

#endregion

namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, IDriver
    {
		/// <summary>
		/// Fills ArhBuffer with the records dated within StartA..StopA inclusive. Failure is
		/// reported only through work_haserro, because the outer catch swallows every exception,
		/// and Close(0) in finally is reached on every path, the early returns included.
		/// </summary>
		public void ReadHourArcivFromDevWithBorder(object sender,
			DoWorkEventArgs e)
		{
			// Echoing the argument into e.Result lets the RunWorkerCompleted handler tell which
			// job type finished.
			e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
			this.work_haserro = false;
			// Set here so CancelAsync can be called during the read; BackgroundWorker throws on
			// CancelAsync while this flag is false.
			this.WorkProc.WorkerSupportsCancellation=true;
			
			// An existing list is cleared rather than replaced, so references to it held elsewhere
			// see the new records; only a null buffer gets a new list.
			if (this.ArhBuffer == null) this.ArhBuffer = new List<Archive>();
			else
				this.ArhBuffer.Clear();

			try
			{
				InOutProtocol.Open(0);
				try
				{
					// The newest record supplies the upper end of the progress range, and an empty
					// device is detected here before any scanning starts.
					Archive f = ReadLastHourArchive();
					if (f == null)
					{
						if (InOutProtocol.HasError)
						{
							// ERRNO -4 ends the job as an informational "no records" case with
							// work_haserro left false; any other protocol error is thrown and
							// lands in the outer catch.
							if (InOutProtocol.ERRNO == -4) //Архив Пуст
							{
								Singleton<AppContext>.Instance.ErrorReportMSG("Чтение НС завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhBuffer.Count().ToString() + " записей...."));
								return;
							}
							else
							{
								throw new Exception();
							}
						}
					}
					// Max is an OLE Automation date, a double counting days, so listeners can
					// place Current between Min and Max to show progress.
					Max = f.TV1.DT.ToOADate();
					Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
				}
				catch (Exception exception)
				{
					if (!string.IsNullOrEmpty(exception.Message))
					{
						// This exact message text is handled like ERRNO -4, as "no records"; any
						// other non-empty message is rethrown so the outer catch sets
						// work_haserro.
						if (exception.Message == "0xFF Исключение")
						{
							Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhBuffer.Count().ToString() + " записей...."));
							return;
						}
						else
						{
							throw new Exception(exception.Message);
						}
					}
				}



				// firstrec switches the loop from the single positioned read to the follow-up
				// reads; flgg keeps the loop going until end of archive, a date past StopA, or
				// cancellation clears it.
				bool firstrec = true;
				bool flgg = true;
				do
				{

					

					if (firstrec) //первый
					{
						// The first request carries StartA, so scanning begins from the device's
						// answer for that date.
						Archive a = ReadFirstHourArchiveD(StartA);
						if (a != null)
						{
							Min = a.TV1.DT.ToOADate();
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
							// iCount counts records kept, not records read; it is still 0 here
							// because the buffer was just cleared.
							Current = Min; iCount = ArhBuffer.Count;
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = iCount }));

							// Both comparisons run since & does not short-circuit, and for bool
							// operands the result equals &&. A first record outside the range
							// still sets Min but is not stored.
							if ((a.TV1.DT >= StartA) & (a.TV1.DT <= StopA))
							{
								ArhBuffer.Add(new Archive(setparam(a)));
								iCount = ArhBuffer.Count;
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = iCount }));
							}




							// With cancellation pending firstrec stays true, and the check at the
							// end of the loop breaks out.
							if (WorkProc.CancellationPending)
							{
								flgg = false;
							}
							else
							{
								firstrec = false;
							}
						}
						else
						{
							// A null record without HasError leaves both flags unchanged, so the
							// next pass repeats the first read.
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);

									flgg = false;
								}
								else
								{
									throw new Exception();
								}

							}

						}
					}
					else //последующие
					{
						Archive a = ReadNextHourArchive();
						if (a != null)
						{
							// If ToOADate throws for a date it cannot represent, Current keeps the
							// last good value instead of failing the whole read.
							double ccur = Current;
							try
							{
								Current = a.TV1.DT.ToOADate();
							}
							catch
							{
								Current = ccur;
							}

							// Records dated before StartA are skipped while reading continues.
							// Example: with StartA 1 March and StopA 3 March, a 28 February record
							// is skipped, a 2 March record is stored, and a 4 March record clears
							// flgg.
							if ((a.TV1.DT >= StartA) & (a.TV1.DT <= StopA))
							{
								ArhBuffer.Add(new Archive(setparam(a)));
								iCount = ArhBuffer.Count;
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = iCount }));
							}
							else
							{
								// The scan stops at the first record dated after StopA, so records
								// the device would return after it are never fetched.
								if (a.TV1.DT > StopA) flgg = false;
							}

						

							if (WorkProc.CancellationPending)
							{
								flgg = false;
							}
						}
						else
						{
							// ERRNO -4 on a follow-up read ends the loop quietly as the end of the
							// archive; other errors go to the outer catch.
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									flgg = false;
								}
								else
								{
									throw new Exception();
								}

							}
							
						}
					}

					// Checked after every pass so a cancel request ends the loop even while
					// firstrec is still true.
					if (WorkProc.CancellationPending)
					{
						flgg = false;
						break;
					}
					


				} while (flgg);
			}
			catch
			{
				// Every failure, including the rethrows above, only sets work_haserro; the
				// completion handler receives no exception.
				this.work_haserro = true;
			}
			finally
			{
				// Runs on every exit path, the early "no records" returns included, so Close(0)
				// always pairs with the Open(0) above.
				InOutProtocol.Close(0);	
			}

		}
		
		/// <summary>
		/// Returns null when GetArhive yields no bytes; callers then read InOutProtocol.HasError
		/// and ERRNO to tell an empty archive from a failure.
		/// </summary>
		public Archive ReadLastDayArchive()
		{
			byte[] bArh;
			// The four day helpers differ only in the first numeric argument and, for
			// ReadFirstDayArchiveD, the date; all pass 2 as the second and decode with
			// convertarraytoArhive.
			bArh = InOutProtocol.GetArhive(null, 2, 2);

			if (bArh != null)
				return WorkProtocol.convertarraytoArhive(bArh);
			else
				return null;
			
		}

		public Archive ReadFirstDayArchive()
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(null, 3, 2);

			if (bArh != null)
				return WorkProtocol.convertarraytoArhive(bArh);
			else
				return null;

		}

		/// <summary>
		/// Passes DT to GetArhive so the device answer depends on the requested date; the bordered
		/// day reader calls it with StartA.
		/// </summary>
		public Archive ReadFirstDayArchiveD( DateTime DT)
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(DT, 1, 2);

			if (bArh != null)
				return WorkProtocol.convertarraytoArhive(bArh);
			else
				return null;

		}

		public Archive ReadNextDayArchive()
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(null, 4, 2);

			if (bArh != null)
				return WorkProtocol.convertarraytoArhive(bArh);
			else
				return null;

		}

		/// <summary>
		/// Reads the whole day archive with no date filter, storing every record from the first
		/// read until the device reports ERRNO -4. Unlike the bordered reader it calls Clear
		/// directly, so ArhDayBuffer must already exist.
		/// </summary>
		private void ReadDayArcivFromDev(object sender, DoWorkEventArgs e)
		{
			e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
			this.WorkProc.WorkerSupportsCancellation = true;
			this.work_haserro = false;
			// rcount counts records read and is sent as icur before being incremented, so progress
			// events report 0, 1, 2 for the first, second and third record.
			int rcount = 0;
			this.ArhDayBuffer.Clear();


			try
			{
				InOutProtocol.Open(0);
				try
				{
					Archive f = ReadLastDayArchive();
					if (f == null)
					{
						if (InOutProtocol.HasError)
						{
							if (InOutProtocol.ERRNO == -4) //Архив Пуст
							{
								Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhDayBuffer.Count().ToString() + " записей...."));

								return;
							}
							else
							{
								throw new Exception();
							}
						}

					}
					Max = f.TV1.DT.ToOADate();
					Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
				}
				catch (Exception exception)
				{
					if (!string.IsNullOrEmpty(exception.Message))
					{
						if (exception.Message == "0xFF Исключение")
						{
							Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhDayBuffer.Count().ToString() + " записей...."));
							return;
						}
						else
						{
							throw new Exception(exception.Message);
						}
					}
				}



				bool firstrec = true;
				bool flgg = true;
				do
				{
					// Checked at the top of each pass, so a cancel request raised before the first
					// read skips all record reads.
					if (WorkProc.CancellationPending)
					{
						break;
					}

					if (firstrec) //первый
					{
						Archive a = ReadFirstDayArchive();
						if (a != null)
						{
							Min = a.TV1.DT.ToOADate();
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
							Current = Min;
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = rcount }));
							rcount++;

							// Both branches store the record; cancellation only decides whether
							// the loop continues, so the record just read is kept.
							if (WorkProc.CancellationPending)
							{
								ArhDayBuffer.Add(new Archive(setparam(a)));
								flgg = false;
							}
							else
							{
								ArhDayBuffer.Add(new Archive(setparam(a)));
								firstrec = false;
							}

						}
						else
						{
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);
									flgg = false;
								}
								else
								{
									throw new Exception();
								}

							}

						}
					}
					else //последующие
					{
						Archive a = ReadNextDayArchive();
						if (a != null)
						{
							// No date filter here: only ERRNO -4, another error, or cancellation
							// stops the walk.
							Current = a.TV1.DT.ToOADate();
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = rcount }));
							rcount++;
							if (WorkProc.CancellationPending)
							{
								ArhDayBuffer.Add(new Archive(setparam(a)));
								flgg = false;
							}
							else
							{
								ArhDayBuffer.Add(new Archive(setparam(a)));
							}

						}
						else
						{
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									flgg = false;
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
						flgg = false;
						break;
					}
				} while (flgg);
			}
			catch
			{
				this.work_haserro = true;
			}
			finally
			{
				InOutProtocol.Close(0);
			}

		}


		/// <summary>
		/// Same flow as ReadHourArcivFromDevWithBorder, applied to the day helpers and
		/// ArhDayBuffer.
		/// </summary>
		public void ReadDayArcivFromDevWithBorder(object sender,
	DoWorkEventArgs e)
		{
			e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;


			this.work_haserro = false;
			this.WorkProc.WorkerSupportsCancellation = true;

			if (this.ArhDayBuffer == null) this.ArhDayBuffer = new List<Archive>();
			else
				this.ArhDayBuffer.Clear();

			try
			{
				InOutProtocol.Open(0);
			
				try
				{
					Archive f = ReadLastDayArchive();
					if (f == null)
					{
						if (InOutProtocol.HasError)
						{
							if (InOutProtocol.ERRNO == -4) //Архив Пуст
							{
								Singleton<AppContext>.Instance.ErrorReportMSG("Чтение НС завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhDayBuffer.Count().ToString() + " записей...."));
								return;
							}
							else
							{
								throw new Exception();
							}
						}
					}
					Max = f.TV1.DT.ToOADate();
					Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
				}
				catch (Exception exception)
				{
					if (!string.IsNullOrEmpty(exception.Message))
					{
						if (exception.Message == "0xFF Исключение")
						{
							Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhDayBuffer.Count().ToString() + " записей...."));
							return;
						}
						else
						{
							throw new Exception(exception.Message);
						}
					}

				}

				bool firstrec = true;
				bool flgg = true;
				do
				{

					if (firstrec) //первый
					{
						// The record answered for StartA sets Min even when its date lies outside
						// StartA..StopA.
						Archive a = ReadFirstDayArchiveD(StartA);
						if (a != null)
						{
							Min = a.TV1.DT.ToOADate();
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
							Current = Min; iCount = ArhDayBuffer.Count;
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = iCount }));

							if ((a.TV1.DT >= StartA) & (a.TV1.DT <= StopA))
							{
								ArhDayBuffer.Add(new Archive(setparam(a)));
								iCount = ArhDayBuffer.Count;
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = iCount }));
							}




							if (WorkProc.CancellationPending)
							{
								flgg = false;
							}
							else
							{
								firstrec = false;
							}
						}
						else
						{
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);

									flgg = false;
								}
								else
								{
									throw new Exception();
								}

							}

						}
					}
					else //последующие
					{

						Archive a = ReadNextDayArchive();
						if (a != null)
						{
							double ccur = Current;
							try
							{
								Current = a.TV1.DT.ToOADate();
							}
							catch
							{
								Current = ccur;
							}

							// Same border rule as the hour reader: earlier records are skipped and
							// reading continues, and the first record later than StopA clears
							// flgg.
							if ((a.TV1.DT >= StartA) & (a.TV1.DT <= StopA))
							{
								ArhDayBuffer.Add(new Archive(setparam(a)));
								iCount = ArhDayBuffer.Count;
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = iCount }));
							}
							else
							{
								if (a.TV1.DT > StopA) flgg = false;
							}

						

							if (WorkProc.CancellationPending)
							{
								flgg = false;
							}
						}
						else
						{
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									flgg = false;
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
						flgg = false;
						break;
					}



				} while (flgg);



			}
			catch
			{
				this.work_haserro = true;
			}
			finally
			{
				InOutProtocol.Close(0);
			}

		}





		/// <summary>
		/// Builds ArhDayBuffer through WorkProtocol.FindCount and CreateBuffer instead of the
		/// record-by-record device walk above, then numbers the entries and passes them through
		/// FillingInTheBlanks.
		/// </summary>
		private void ReadDayArhiv(object sender, DoWorkEventArgs e)
		{

			e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
			// FindCount and CreateBuffer get the same four arguments, so the count and the buffer
			// derive from identical inputs; the last is the job type's integer value plus 99, e.g.
			// a value of 1 passes 100.
			int para2 = WorkProtocol.FindCount(389120, 667647, 256, ((int)(Termostat.Common.Interfaces.WorkProc_Type)e.Argument + 99));
			// Here Max is a record count and Min is 0, not OA dates as in the device readers, so
			// progress listeners receive a different kind of range.
			Max = para2;
			Min = 0;
			ArhDayBuffer.Clear();
			ArhDayBuffer = CreateBuffer(389120, 667647, 256, ((int)(Termostat.Common.Interfaces.WorkProc_Type)e.Argument + 99));
			try
			{
				// RecordNum becomes the zero-based list position in CreateBuffer's order;
				// numbering runs before FillingInTheBlanks, and any exception while numbering is
				// ignored.
				for (int i = 0; i < ArhDayBuffer.Count; i++) ArhDayBuffer[i].RecordNum = i;
			}
			catch
			{

			}

			// Called with a one-day TimeSpan and 1; its returned list replaces ArhDayBuffer.
			ArhDayBuffer =DalriLin .Unit.ConvertToSettings. FillingInTheBlanks(ArhDayBuffer, new TimeSpan(1, 0, 0, 0), 1);

		}


		/// <summary>
		/// Same GetArhive pattern as the day helpers but with 4 as the second argument, decoded by
		/// convertarraytoResultArhive into a ResultArhive.
		/// </summary>
		public ResultArhive ReadLastResArchive()
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(null, 2, 4);

			if (bArh != null)
				return WorkProtocol.convertarraytoResultArhive(bArh);
			else
				return null;

		}

		public ResultArhive ReadFirstResArchive()
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(null, 3, 4);

			if (bArh != null)
				return WorkProtocol.convertarraytoResultArhive(bArh);
			else
				return null;

		}

		public ResultArhive ReadFirstResArchiveD(DateTime DT)
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(DT, 1, 4);

			if (bArh != null)
				return WorkProtocol.convertarraytoResultArhive(bArh);
			else
				return null;

		}

		public ResultArhive ReadNextResArchive()
		{
			byte[] bArh;
			bArh = InOutProtocol.GetArhive(null, 4, 4);

			if (bArh != null)
				return WorkProtocol.convertarraytoResultArhive(bArh);
			else
				return null;

		}

		/// <summary>
		/// Reads every record of the result archive into ArhResultBuffer with no date filter, then
		/// numbers the buffer. Records are copied through the ResultArhive constructor, not through
		/// setparam as the day and hour readers do.
		/// </summary>
		private void ReadResArcivFromDev(object sender, DoWorkEventArgs e)
		{
			e.Result = (Termostat.Common.Interfaces.WorkProc_Type)e.Argument;
			this.work_haserro = false;
			int rcount = 0;
			this.WorkProc.WorkerSupportsCancellation = true;
			// Cleared directly, so ArhResultBuffer must be non-null before the worker starts.
			this.ArhResultBuffer.Clear();


			try
			{
				InOutProtocol.Open(0);

				try
				{
					ResultArhive f = ReadLastResArchive();
					if (f == null)
					{
						if (InOutProtocol.HasError)
						{
							if (InOutProtocol.ERRNO == -4) //Архив Пуст
							{
								Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Итоговых Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
								Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Итоговых Архивов завершено считано " + ArhResultBuffer.Count().ToString() + " записей...."));

								return;
							}
							else
							{
								throw new Exception();
							}
						}
					}
					Max = f.TV1.DT.ToOADate();
					Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), new UEventPools.ElementEventArgs(Max));
				}
				catch (Exception exception)
				{
					if (!string.IsNullOrEmpty(exception.Message))
					{
						if (exception.Message == "0xFF Исключение")
						{
							Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Итоговых Архивов завершено \nЗаписей нет.", "", Termostat.Common.Interfaces.MsgType.Info);
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new UEventPools.ElementEventArgs("Чтение Архивов завершено считано " + ArhResultBuffer.Count().ToString() + " записей...."));
							return;
						}
						else
						{
							throw new Exception(exception.Message);
						}
					}
				}
				// The walk matches ReadDayArcivFromDev: cancellation is checked before each read,
				// after storing a record, and at the end of every pass.
				bool firstrec = true;
				bool flgg = true;
				do
				{
					if (WorkProc.CancellationPending)
					{
						break;
					}

					if (firstrec) //первый
					{
						ResultArhive f = ReadFirstResArchive();
						if (f != null)
						{
							Min = f.TV1.DT.ToOADate();
							Current = Min;
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnMinCh.ToString(), new UEventPools.ElementEventArgs(Min));
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = rcount }));
							rcount++;

							if (WorkProc.CancellationPending)
							{
								ArhResultBuffer.Add(new ResultArhive(f));
								flgg = false;
							}
							else
							{
								ArhResultBuffer.Add(new ResultArhive(f));
								firstrec = false;
							}

						}
						else
						{
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									Singleton<AppContext>.Instance.ErrorReportMSG("Архив Итоговых пуст", "Работа с архивами", Termostat.Common.Interfaces.MsgType.Info);
									flgg = false;
								}
								else
								{
									throw new Exception();
								}

							}

						}
					}
					else //последующие
					{
						ResultArhive r = ReadNextResArchive();
						if (r != null)
						{
							// If ToOADate throws here, the exception reaches the outer catch and
							// sets work_haserro.
							Current = r.TV1.DT.ToOADate();
							Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnCurrentCh.ToString(), new UEventPools.ElementEventArgs(new DalriLin.Unit.arhparam { cur = Current, icur = rcount }));
							rcount++;
							if (WorkProc.CancellationPending)
							{
								ArhResultBuffer.Add(new ResultArhive(r));
								flgg = false;
							}
							else
							{
								ArhResultBuffer.Add(new ResultArhive(r));
							}

						}
						else
						{
							if (InOutProtocol.HasError)
							{
								if (InOutProtocol.ERRNO == -4)
								{
									flgg = false;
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
						flgg = false;
						break;
					}



				} while (flgg);
			}
			catch
			{
				this.work_haserro = true;
			}
			finally
			{
				InOutProtocol.Close(0);
			}
			// Reached after the loop ends or after the outer catch, but not after the early "no
			// records" returns, where the buffer is empty anyway.
			setnum();
		}
		/// <summary>
		/// Assigns RecordNum 0, 1, 2 and so on in list order; the lambda captures i and
		/// post-increments it once per item, so three records get 0, 1 and 2.
		/// </summary>
		private void setnum()
		{
			int i = 0;
			ArhResultBuffer.ForEach(it=>
			{
			var itt=	it;
			itt.RecordNum = i++;
			});
		}
	}
}
