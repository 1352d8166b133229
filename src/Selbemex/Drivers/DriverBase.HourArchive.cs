/*
 * Packs device settings and two database blocks into a byte image at fixed offsets, reads and
 * corrects the device clock, and reads the hour archive from the device as background-worker jobs.
 * Each setter helper returns the next write offset, so a chain of calls walks an index through the
 * buffer and the call order defines the layout. Worker handlers receive a WorkProc_Type in
 * DoWorkEventArgs.Argument and echo it as e.Result; they share InOutProtocol, DevSystembuf,
 * ArhBuffer and the Min/Max/Current progress values. Reading the hour archive from the device
 * opens the connection, reads the last record for the upper bound, then the first record, then
 * steps through next records until the archive reports empty (ERRNO -4) or the worker is
 * cancelled. FillingInTheBlanks inserts empty placeholder records into time gaps between
 * consecutive records.
 */
using System;
using DalriLin;
using System.Collections.Generic;
using System.ComponentModel;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using System.Diagnostics;
using Termostat.units;
using DalriLin.Unit;
using Unversal.Interfaces;
using System.Linq;
using DalriLin.Common;
using UEventPools;
using EventPoolEnum;
using SelbeMex.units;


using AppContext = Termostat.units.AppContext;
namespace SelbeMex.Drivers
{
    public partial class DriverBase   : BaseModel , IDriver 
    {
        #region Method

        /// <summary>
        /// Writes the DevSystemSettings fields into value from offset 112 onward; the trailing
        /// comments show each field taking a 4-byte slot (112, 116, 120, ...). The last slot starts
        /// at 188, so value must reach at least offset 192, where SetdiffDB's first block begins.
        /// </summary>
        private void setdiffSettings(ref Byte[] value, DevSystemSettings Buf)
        {
            int i = 112;
            i = setUintParam(ref value, i, (uint)Buf.Address);  //112
            i = setUintParam(ref value, i, (uint)Buf.BaudRate);  //116
            i = setUintParam(ref value, i, Buf.UnitOfMeasure);  //120
            //4 byte pass
            i += 4; //124
            
            // Four bytes at 124 are skipped just before this, so ReportingDay lands at 128 and
            // every later field keeps its offset; removing the skip would shift all of them.
            i = setUintParam(ref value, i, (uint)Buf.ReportingDay); //128
            i = setUintParam(ref value, i, Buf.OrganizationID);  //132
            i = setUintParam(ref value, i, Buf.DogovorID);  //136
            // The boolean is stored as 1 or 0 in a full 4-byte slot.
            i = setUintParam(ref value, i, (uint)(Buf.NeedClockBrek ? 1 : 0));  //140
            i = setUintParam(ref value, i, Buf.mask_ns_out1i); //144
            i = setUintParam(ref value, i, Buf.mask_ns_out2i); //148
            i = setUintParam(ref value, i, Buf.mask_ns_out3i); //152
            i = setUintParam(ref value, i, Buf.CurrentDB); //156
            i = setUintParam(ref value, i, Buf.Type_Rep); //160
            i = setUintParam(ref value, i, Buf.Type_DB); //164
            // Both database timestamps go through settimeParam and, per the comments, take 4 bytes
            // each like the integer fields.
            i = settimeParam(ref value, i, Buf.DB1Datetime); //168
            i = settimeParam(ref value, i, Buf.DB2Datetime); //172
            i = setUintParam(ref value, i, Buf.Type_TC); //176
            i = setUintParam(ref value, i, Buf.Type_IN); //180
            i = setUintParam(ref value, i, Buf.Tpod_IN); //184
            i = setUintParam(ref value, i, Buf.Level_IN); //188
        }
        /// <summary>
        /// Writes one database block from DB1Buffer when dbnum is 0, otherwise from DB2Buffer;
        /// block 0 starts at 192 and the other at 676, 484 bytes later. The 120 bytes from 192 to
        /// the IK start at 312 match three TV channels of ten 4-byte values, written channel by
        /// channel in the order shown.
        /// </summary>
        private void SetdiffDB(ref Byte[] value, int dbnum)
        {
            // Any dbnum other than 0 selects the second block and DB2Buffer.
            int i = dbnum == 0 ? 192 : 676;
            int j;

            //установка ТВ
            for (int k = 0; k < 3; k++)
            {
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].SI : DB2Buffer.lTVs[k].SI);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].frt : DB2Buffer.lTVs[k].frt);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].cnt_t : DB2Buffer.lTVs[k].cnt_t);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].cnt_dt : DB2Buffer.lTVs[k].cnt_dt);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].cnt_Q : DB2Buffer.lTVs[k].cnt_Q);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].cnt_dM : DB2Buffer.lTVs[k].cnt_dM);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].dMmax : DB2Buffer.lTVs[k].dMmax);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].t_dogh : DB2Buffer.lTVs[k].t_dogh);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].p_dogh : DB2Buffer.lTVs[k].p_dogh);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1Buffer.lTVs[k].dt_min : DB2Buffer.lTVs[k].dt_min);
                

                
            }//k

            //установка ИК
            i = dbnum == 0 ? 312 : 796;
            // j keeps the start position for each IK channel; only the type_pp write advances it,
            // so channel k begins four bytes after channel k-1.
            j = i;
            // The IK part is laid out parameter by parameter: each parameter occupies a row of
            // five channel slots, and channel k writes into slot k of every row.
            for (int k = 0; k < 5; k++)
            {
                j = setUintParamDBIK(dbnum, ref value, j, dbnum == 0 ? DB1Buffer.lIKs[k].type_pp : DB2Buffer.lIKs[k].type_pp);//312 796
                // i resumes just after this channel's type_pp slot and then walks down the rows
                // for the same channel.
                i = j;
                // Each 4-byte write is followed by +16, so one channel's consecutive parameters
                // are 20 bytes apart (type_pp at 312, class_pp at 332 for channel 0 of block 0).
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].class_pp : DB2Buffer.lIKs[k].class_pp);//332 816
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].ves : DB2Buffer.lIKs[k].ves); //352 836
                i += 16;
                // Two whole 20-byte rows are passed over without writing, so the buffer keeps
                // whatever those bytes already held.
                i += 20;
                i += 20;

                
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].cnt_V : DB2Buffer.lIKs[k].cnt_V);//428 868
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].Vmax : DB2Buffer.lIKs[k].Vmax);//448 888
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].Vmin : DB2Buffer.lIKs[k].Vmin); // 468 908
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].Vdog : DB2Buffer.lIKs[k].Vdog);//488 928
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].Totc : DB2Buffer.lIKs[k].Totc); //508 948
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].t : DB2Buffer.lIKs[k].t); //528 968
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].Pdog : DB2Buffer.lIKs[k].Pdog);//548 988
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].activ_p : DB2Buffer.lIKs[k].activ_p); //568 1008
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].Pmax : DB2Buffer.lIKs[k].Pmax);//588 1028
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].cnt_rev : DB2Buffer.lIKs[k].cnt_rev);//608
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1Buffer.lIKs[k].pwr_pp : DB2Buffer.lIKs[k].pwr_pp);//628
            }




        }

        /// <summary>
        /// Same layout as the overload above, but the data comes from DB1B or DB2B instead of the
        /// fields. Because the conditional operator evaluates only the chosen branch, only the
        /// structure selected by dbnum is read, and the other may be null.
        /// </summary>
        private void SetdiffDB(ref Byte[] value, int dbnum, lDBSettings_print DB1B, lDBSettings_print DB2B)
        {
            int i = dbnum == 0 ? 192 : 676;
            int j;

            //установка ТВ
            for (int k = 0; k < 3; k++)
            {
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].SI : DB2B.lTVs[k].SI);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].frt : DB2B.lTVs[k].frt);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].cnt_t : DB2B.lTVs[k].cnt_t);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].cnt_dt : DB2B.lTVs[k].cnt_dt);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].cnt_Q : DB2B.lTVs[k].cnt_Q);
                i = setUintParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].cnt_dM : DB2B.lTVs[k].cnt_dM);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].dMmax : DB2B.lTVs[k].dMmax);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].t_dogh : DB2B.lTVs[k].t_dogh);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].p_dogh : DB2B.lTVs[k].p_dogh);
                i = setFloatParamDBTV(dbnum, k, ref value, i, dbnum == 0 ? DB1B.lTVs[k].dt_min : DB2B.lTVs[k].dt_min);
                
                



            }//k

            //установка ИК
            i = dbnum == 0 ? 312 : 796;
            // As in the other overload, j advances only on the type_pp write, giving each channel
            // a 4-byte column within every 20-byte row.
            j = i;
            for (int k = 0; k < 5; k++)
            {
                j = setUintParamDBIK(dbnum, ref value, j, dbnum == 0 ? DB1B.lIKs[k].type_pp : DB2B.lIKs[k].type_pp);//312 796
                i = j;
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].class_pp : DB2B.lIKs[k].class_pp);//332 816
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].ves : DB2B.lIKs[k].ves); //352 836
                i += 16;
                // Two 20-byte rows are skipped here as well, keeping both overloads on the same
                // offsets.
                i += 20;
                i += 20;

                
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].cnt_V : DB2B.lIKs[k].cnt_V);//428 868
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].Vmax : DB2B.lIKs[k].Vmax);//448 888
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].Vmin : DB2B.lIKs[k].Vmin); // 468 908
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].Vdog : DB2B.lIKs[k].Vdog);//488 928
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].Totc : DB2B.lIKs[k].Totc); //508 948
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].t : DB2B.lIKs[k].t); //528 968
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].Pdog : DB2B.lIKs[k].Pdog);//548 988
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].activ_p : DB2B.lIKs[k].activ_p); //568 1008
                i += 16;
                i = setFloatParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].Pmax : DB2B.lIKs[k].Pmax);//588 1028
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].cnt_rev : DB2B.lIKs[k].cnt_rev);//608
                i += 16;
                i = setUintParamDBIK(dbnum, ref value, i, dbnum == 0 ? DB1B.lIKs[k].pwr_pp : DB2B.lIKs[k].pwr_pp);//628
            }




        }



        /// <summary>
        /// Runs only for DevV1 and DevV2 connections; for any other type it just sets e.Result. It
        /// reads one block without reopening the link, takes WorkMode from the first four bytes as
        /// a uint and the device clock from offset 8 via BConverter, and closes the connection in
        /// finally.
        /// </summary>
        private void GetCurTime(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            if (InOutProtocol.Device.CT == ConnectionType.DevV1 ||InOutProtocol.Device.CT== ConnectionType.DevV2)
            {
                InOutProtocol.Open(0);
                try
                {
                    Byte[] buffer;
                    try
                    {
                        buffer = InOutProtocol.ReadBytesMassive_not_reopen(1372, 38);
                        // A protocol error is turned into an exception so the finally block still
                        // closes the connection.
                        if (InOutProtocol.HasError) throw new Exception();

                        Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buffer, 0);
                        DevSystembuf.CurrentDtime = BConverter.getcurentDtime(buffer, 8);
                    }
                    catch
                    {
                        // Any failure is rethrown as a bare Exception, so the worker sees no
                        // original message or type.
                        throw new Exception();
                    }
                }
                finally 
                {
                    InOutProtocol.Close(0);
                }
            }

        }
        /// <summary>
        /// Reads the device clock and sends a time correction only when the device and PC clocks
        /// differ by at most 15 minutes and the device minute is between 16 and 45 inclusive.
        /// Example: device at 10:20:00, PC at 10:22:30, a 150-second gap, so CMD51 is sent with
        /// 150. With the device at 10:50, or a gap of 20 minutes, only the warning is shown.
        /// </summary>
        private void SyncCurTime(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;

            //прочитать текущее время с прибора
            Byte[] buffer = InOutProtocol.ReadBytesMassive(1372, 26);
            if (InOutProtocol.HasError)
            {
                // Nothing is sent when the read fails; the worker receives the exception.
                throw new Exception();
            }
            Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buffer, 0);
            DevSystembuf.CurrentDtime = BConverter.getcurentDtime(buffer, 8);
            DateTime lastime = DateTime.Now;
            TimeSpan datet;
            // datet is the absolute difference, so a device running ahead or behind is treated
            // alike.
            if (lastime < DevSystembuf.CurrentDtime)
                datet = DevSystembuf.CurrentDtime - lastime;
            else
                datet = lastime - DevSystembuf.CurrentDtime;

            TimeSpan offs = new TimeSpan(0,0,15,0,0);
            bool need = true;
            // Strictly greater than 15 minutes blocks the correction; exactly 15 minutes is still
            // allowed.
            if (datet > offs)
                need = false;

            if ((DevSystembuf.CurrentDtime.Minute >= 16 && DevSystembuf.CurrentDtime.Minute <= 45)
                &&need)
            {

                //рассчет смещения
                TimeSpan dt = (lastime - DevSystembuf.CurrentDtime);
                // The offset is PC time minus device time in whole seconds: positive when the
                // device is behind. Within ±15 minutes it is at most ±900, which fits in a short.
                short cmd_dt = (short)dt.TotalSeconds;
                // The cast requires InOutProtocol to be an MDevProtocol; any other type throws
                // InvalidCastException here.
                if (((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD51(cmd_dt))
                {

                    // Rereads the clock so DevSystembuf.CurrentDtime shows the corrected time;
                    // this only happens for DevV1/DevV2 connections.
                    GetCurTime(sender, e);


                    Singleton<AppContext>.Instance.ErrorReportMSG("Команда коррекции времени отправлена на прибор.", "Синхронизация времени", MsgType.Info);
                }

            }
            else
            {
                // Shown whenever the minute window or the 15-minute limit is not met.
                Singleton<AppContext>.Instance.ErrorReportMSG("При уходе часов реального времени допускается коррекция на величину не более ±15 мин, в интервале от чч:16 до чч:45 текущего", "", MsgType.Warning);
            }
        }

        /// <summary>
        /// Only echoes the job type as the result.
        /// </summary>
        private void StopSetting(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;

        }

        /// <summary>
        /// Returns false for every archive type, whatever aType is.
        /// </summary>
        internal bool GetNeedRecreateBuf(ArchType aType)
        {
            return false;
        }

        internal void SetNeedRecreateBuf(ArchType aType, bool needRecreateBuf)
        {
        }


        #region ArhReq

        /// <summary>
        /// Filled with hour records by the archive readers below; ReadHourArcivFromDev clears it
        /// before reading.
        /// </summary>
        public List<Archive> ArhBuffer { get; set; }
        public List<Archive> ArhDayBuffer { get; set; }
        public List<Archive> ArhMonthBuffer { get; set; }

        public List<ResultArhive> ArhResultBuffer { get; set; }
        public ResultArhive CurResultBuffer { get; set; }
        public List<NSRecord> NSArhivBuffer { get; set; }
        public List<AdmEventsRecord> AdmEventsArhivBuffer { get; set; }


        //возвращает количество недостающих звездочек
        private int GetStepCount(TimeSpan dt, int step)
        {
            // Step 0 counts whole hours in dt (days×24 + hours, minutes dropped); every other step
            // counts whole days. Example: 1 day 3 h 40 min gives 27 for step 0 and 1 otherwise.
            switch (step)
            {
                case 0:
                    return dt.Days * 24 + dt.Hours;
                    
                case 1:
                    return dt.Days;
                default:
                    return dt.Days;

            }
        }
        /// <summary>
        /// Matches GetStepCount: step 0 moves dt forward by i hours, any other step by i days.
        /// </summary>
        private DateTime GetNextStepDT(DateTime dt, int i , int step)
        {
            switch (step)
            {
                case 0:
                    return dt.AddHours(i);

                case 1:
                    return dt.AddDays(i);

                default:
                    return dt.AddDays(i);
            }
        }

        /// <summary>
        /// Returns a new empty list for null or empty input and the same list instance for a single
        /// record. Otherwise it copies the records in order and, where two neighbours' TV1.DT
        /// differ by more than Delata, inserts GetStepCount - 1 empty records at step intervals
        /// after the earlier one. Example: step 0, Delata 1 h, records at 10:00 and 14:00 give
        /// placeholders at 11:00, 12:00 and 13:00; 10:00 and 13:30 give 11:00 and 12:00.
        /// </summary>
        private List<ResultArhive> FillingInTheBlanks(List<ResultArhive> Value, TimeSpan Delata, int step)
        {
            List<ResultArhive> l = new List<ResultArhive>();
            if (Value == null) return l;
            if (Value.Count == 0) return l;
            if (Value.Count == 1) return Value;
            int j = 0;
            do
            {
                l.Add(Value[j]);

                if (j + 1 < Value.Count)
                {
                    // The gap is measured on TV1 only, and the list is assumed to be in ascending
                    // time order; a negative gap inserts nothing.
                    TimeSpan dt = Value[j + 1].TV1.DT - Value[j].TV1.DT;
                    if (dt > Delata)
                        for (int k = 1, top = GetStepCount(dt, step); k < top; k++)
                        {
                            ResultArhive r = new ResultArhive();
                            // Depends on a new ResultArhive providing at least three Arch entries;
                            // each gets the same timestamp, the earlier record's db and isEmpty =
                            // true.
                            for (int i = 0; i < 3; i++)
                            {
                                // new DateTime(Ticks) gives a DateTimeKind.Unspecified value
                                // whatever the source kind was.
                                r.Arch[i].DT = new DateTime(GetNextStepDT(Value[j].TV1.DT, k, step).Ticks);
                                r.Arch[i].db = Value[j].TV1.db;
                                r.Arch[i].isEmpty = true;
                            }
                            l.Add(r);
                        }
                }
                j++;
            }
            while (j < Value.Count);
            return l;

        }
        /// <summary>
        /// Builds the hour buffer through WorkProtocol instead of reading record by record. The job
        /// argument plus 99 is passed to both FindCount and CreateBuffer, and the count becomes the
        /// progress maximum.
        /// </summary>
        private void ReadHourArciv(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            int count = WorkProtocol.FindCount(16384, 389119, 256, (int)e.Argument + 99);
            Max = count;
            Min = 0;
            ArhBuffer.Clear();
            ArhBuffer = CreateBuffer(16384, 389119, 256, (int)e.Argument + 99);

            try
            {
                // Records are numbered by position before the gap-filling call, so any records
                // that call adds are not numbered here; an exception while numbering is ignored.
                for (int i = 0; i < ArhBuffer.Count; i++) ArhBuffer[i].RecordNum = i;
            }
            catch
            { }
            // Calls ConvertToSettings' version with a one-hour threshold and hourly steps.
            ArhBuffer = ConvertToSettings.FillingInTheBlanks(ArhBuffer, new TimeSpan(1, 0, 0), 0);
        }

        /// <summary>
        /// Request code 2 with no date, archive type 1; a null buffer (no data or error) returns
        /// null, and the caller reads InOutProtocol.HasError/ERRNO to tell which.
        /// </summary>
        public Archive ReadLastHourArchive()
        {
            Byte[] buffer = InOutProtocol.GetArhive(null, 2, 1);
            if (buffer != null) return WorkProtocol.convertarraytoArhive(buffer);
            
            return null;
        }
        /// <summary>
        /// Same as above with request code 3.
        /// </summary>
        public Archive ReadFirstHourArchive()
        {
            Byte[] buffer = InOutProtocol.GetArhive(null, 3, 1);
            if (buffer != null) return WorkProtocol.convertarraytoArhive(buffer);

            return null;
        }
        /// <summary>
        /// Request code 1, passing DT to GetArhive.
        /// </summary>
        public Archive ReadFirstHourArchiveD(DateTime DT)
        {
            Byte[] buffer = InOutProtocol.GetArhive(DT, 1, 1);
            if (buffer != null) return WorkProtocol.convertarraytoArhive(buffer);

            return null;
        }

        /// <summary>
        /// Uses the retrying TryGetNext with request code 4; its two error flags are local and
        /// dropped.
        /// </summary>
        public Archive ReadNextHourArchive()
        {
            
            bool b = false;
            bool b2 = false;
            Byte[] buffer = TryGetNext(4, 1,0, ref b,ref b2);
            if (buffer != null) return WorkProtocol.convertarraytoArhive(buffer);


            return null;
        }

        /// <summary>
        /// Repeats the request while the protocol reports an error, except that ERRNO -4 ends the
        /// loop and a -4 inside the switch returns null. The loop ends only on success, -4 or
        /// cancellation, which is checked before each attempt. Codes -2 and 5–8 retry at once, the
        /// codes -5, -3, -1, 1–3, 9 and 10 close and reopen the connection first, and unlisted
        /// codes simply retry.
        /// </summary>
        public byte[] TryGetNext(ushort TypeRequest, byte TypeArch, int index, ref bool haserror1, ref bool haserror2)
        {
            int errn = 0;
            Byte[] buffer = null;
            do
            {
                if (WorkProc.CancellationPending) return null;
                try
                {
                    buffer = InOutProtocol.GetArhive(null, TypeRequest, TypeArch);




                    // Logs each attempt with request, archive type, error number, step index and
                    // both flags.
                    Trace.WriteLine("TryGetNext: TypeRequest " + TypeRequest.ToString() + " TypeArch " + TypeArch.ToString() + " errno " + InOutProtocol.ERRNO.ToString() + " step " + index.ToString() + " " + haserror1.ToString() + " " + haserror2.ToString());

                    if (InOutProtocol.HasError)
                    {
                        errn = InOutProtocol.ERRNO;
                        switch (errn)
                        {

                            case -2: //Номер файла читаемой записи больше максимально возможного файла
                            case 5: //жтатус 0x12
                            case 6: //статус 0x13
                            case 7: //статус 0x14
                            case 8: //статус 0x15
                                break;
                            case -4: //АРхив пуст
                                return null;
                            case -5: //проблемы на сервере
                            case -3: //Несуществующий тип зпроса
                            case -1: //нет основного соединения
                            case 1:
                            case 2:
                            case 3:
                            case 9:  //Статус сообщения 30(19h). Ошибка CRC запроса к прибору
                            case 10: //Статус сообщения 31(1Ah). Запрошенная запись архива отсутствует(Проблемы при однократном чтении)
                                try
                                {
                                    // Close and reopen failures are ignored so the loop can keep
                                    // retrying.
                                    InOutProtocol.Close(0);
                                }
                                catch
                                { }
                                try
                                {
                                    InOutProtocol.Open_();

                                }
                                catch
                                { }
                                break;
                        }
                    }
                    else
                    {
                        // After a successful request code 7, the method sets the flags and makes
                        // four recursive request-4 calls with index 1, 0, -1 and -2; buffer keeps
                        // only the last call's result.
                        if (TypeRequest == 7)
                        {
                            if (index == 1) if (haserror1 == false) haserror1 = true;
                            if (index == 2) if (haserror2 == false) haserror2 = true;
                            int nextstep = 4;
                            TypeRequest = 4;
                            if (nextstep > 0)
                            {
                                for (int i = 1; i <= nextstep; i++)
                                {
                                    buffer = TryGetNext(TypeRequest, TypeArch, 2 - i, ref haserror1, ref haserror2);
                                    if (i == 1) if (haserror2 == false) haserror2 = true;
                                    if (i == 2) if (haserror1 == false) haserror1 = true;
                                }
                            }
                        }
                    }
                }
                catch
                { 
                
                }


            } while ((InOutProtocol.ERRNO == -4) ? false : InOutProtocol.HasError);
            return buffer;
        }

        /// <summary>
        /// метод определения текущих результатов
        /// </summary>
        public void GetCurrentResValue()
        {
            // A second call while the worker is busy is ignored rather than queued.
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.GetCurrentResValue);
        }

        /// <summary>
        /// Reads the hour archive one record at a time into ArhBuffer, sending progress events as
        /// it goes. Any exception sets work_haserro, and the connection is closed in finally on
        /// every path, including the early returns.
        /// </summary>
        private void ReadHourArcivFromDev(object sender, DoWorkEventArgs e)
        {
            
            e.Result = (WorkProc_Type)e.Argument;
            WorkProc.WorkerSupportsCancellation = true;

            int CurrentIndex = 0;

            work_haserro = false;
            ArhBuffer.Clear();
            try
            {
                InOutProtocol.Open(0);
                bool Read = true;
                bool todo = true;

                try
                {
                    Archive arch1 = ReadLastHourArchive();
                    if (arch1 == null)
                    {
                        if (InOutProtocol.HasError)
                        {
                            if (InOutProtocol.ERRNO == -4)
                            {
                                Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);

                                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                    new ElementEventArgs( "Чтение Архивов завершено считано " + ArhBuffer.Count().ToString() + " записей...."));

                                return;
                            }
                            else throw new Exception();
                        }
                    }


                    // Max and later Min and Current use OLE Automation dates (days as a double),
                    // so the progress range runs from the first record's time to the last one's.
                    Max = arch1.TV1.DT.ToOADate();
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnMaxCh.ToString(),
                                       new ElementEventArgs(this.Max));

                    if (WorkProc.CancellationPending) return;

                }
                catch(Exception e2)

                {
                    // A "0xFF Исключение" message is treated as an empty archive; other non-empty
                    // messages are rethrown and end in work_haserro, while an empty message lets
                    // reading continue.
                    if (!string.IsNullOrEmpty(e2.Message) )
                    {
                        if (e2.Message == "0xFF Исключение")
                        {
                            Singleton<AppContext>.Instance.ErrorReportMSG("Чтение Архивов завершено \nЗаписей нет.", "", MsgType.Info);

                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                                new ElementEventArgs( "Чтение Архивов завершено считано " + ArhBuffer.Count().ToString() + " записей...."));

                            return;
                        }
                        else throw new Exception(e2.Message);
                    }
                }
                
                // Read is true until the first record has been stored; after that each pass asks
                // for the next record.
                do
                {
                    if (WorkProc.CancellationPending)
                    {
                        break;
                    }
                    if (Read)
                    {
                        // A null result without a protocol error leaves Read true, so the next
                        // pass asks for the first record again.
                        Archive arch1 = ReadFirstHourArchive();
                        if (arch1 != null)
                        {
                            Min = arch1.TV1.DT.ToOADate();
                            Current = Min;

                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnMinCh.ToString(),
                                new ElementEventArgs(this.Min));


                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnCurrentCh.ToString(),
                                new ElementEventArgs(new arhparam{cur = Current, icur=CurrentIndex}));
                            // CurrentIndex counts stored records and goes out with each
                            // OnCurrentCh event.
                            CurrentIndex++;
                            if (WorkProc.CancellationPending)
                            {
                                // On cancellation the record just read is still stored before the
                                // loop stops.
                                ArhBuffer.Add(new Archive(setparam(arch1)));
                                todo = false; 
                            }
                            else
                            {
                                ArhBuffer.Add(new Archive(setparam(arch1)));
                                Read = false;
                            }
                        }
                        else
                        {
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    Singleton<AppContext>.Instance.ErrorReportMSG("Архив пуст", "Работа с архивами", MsgType.Info);
                                    todo = false;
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

                        // TryGetNext already retries recoverable errors, so a null here usually
                        // means cancellation or an empty archive.
                        Archive arch1 = ReadNextHourArchive();
                        

                        if (arch1 != null)
                        {
                            Current = arch1.TV1.DT.ToOADate();
                            Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnCurrentCh.ToString(),
                                new ElementEventArgs(new arhparam{cur = Current, icur=CurrentIndex}));
                            CurrentIndex++;

                            if (WorkProc.CancellationPending)
                            {
                                ArhBuffer.Add(new Archive(setparam(arch1)));
                                todo = false; 
                            }
                            else
                            {
                                ArhBuffer.Add(new Archive(setparam(arch1)));
                            }
                        }
                        else
                        {
                            // Only ERRNO -4 (end of archive) stops the loop; a null with any other
                            // state just tries the next record again.
                            if (InOutProtocol.HasError)
                            {
                                if (InOutProtocol.ERRNO == -4)
                                {
                                    todo = false;
                                    
                                }
                            }
                        }
                    }

                    // Checked again after each pass so a cancellation raised during a read stops
                    // the loop before another request.
                    if (WorkProc.CancellationPending)
                    {
                        todo = false; 
                    }
                }
                while (todo);

            }
            catch
            {
                // The failure is only recorded in work_haserro; records read so far stay in
                // ArhBuffer.
                work_haserro = true;
            }
            finally
            {
                InOutProtocol.Close(0);
            }
        }


        #endregion

        #endregion
    }
}
