/*
 * Turns raw device byte buffers into settings and archive objects, copies values between those
 * objects and the view-model sections, and builds them back again for writing. Buffers are read
 * with BitConverter at fixed offsets, in the machine's byte order. The archive readers fill the
 * three per-channel records of a ResultArhive. They take each channel's parameter count from the
 * scheme table at AppContext.Instance.TF.basearray, keyed by the channel's shema, so ReadShems_1
 * must run before convertarraytoResultArhive or any add method. SetValueBase pushes values through
 * SetValue_n and SetValueNEW assigns .Value, while the ConvertBack methods rebuild
 * DevSystemSettings and lDBSettings from the sections. Several methods branch on the singleton's
 * TreeCode: trees 11 and 12 treat cnt_rev as a flag, and the _2 trees and 13 use IkParams_2 and
 * SettingsDI_VM_2 with remapped fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DalriLin.ViewModel.Sections;
using Termostat.Common.Interfaces;
using Unversal.Interfaces;
using SelbeMex.units;
using SelbeMex.Common.Shem_TREE;
using Termostat.ContentClasess;
using static SelbeMex.Common.Shem_TREE.TreeFactory;

namespace DalriLin.Unit
{
    /// <summary>
    /// Stateless static helpers, mostly extension methods that mutate and return their first
    /// argument, so calls can be chained; the only shared data is the AppContext singleton they
    /// read (TreeCode and the TF scheme table).
    /// </summary>
    public static class ConvertToSettings
    {
        /// <summary>
        /// True when A and B form an allowed pair within one family. For V1 that is DevV1 with
        /// FileV1, or either of them with noConnect; for V2 it is DevV2 with FileV2, or either of
        /// them with noConnect_. Each test is written in both orders, so argument order does not
        /// matter.
        /// </summary>
        public static bool ISitDouble_(ConnectionType A, ConnectionType B)
        {
            if ((A == ConnectionType.DevV1 && B == ConnectionType.FileV1) ||
                (A == ConnectionType.FileV1 && B == ConnectionType.DevV1) ||
                (A == ConnectionType.DevV1 && B == ConnectionType.noConnect) ||
                (A == ConnectionType.noConnect && B == ConnectionType.DevV1) ||
                (A == ConnectionType.FileV1 && B == ConnectionType.noConnect) ||
                (A == ConnectionType.noConnect && B == ConnectionType.FileV1)) return true;
            else
            if ((A == ConnectionType.DevV2 && B == ConnectionType.FileV2) ||
                (A == ConnectionType.FileV2 && B == ConnectionType.DevV2) ||
                (A == ConnectionType.DevV2 && B == ConnectionType.noConnect_) ||
                (A == ConnectionType.noConnect_ && B == ConnectionType.DevV2) ||
                (A == ConnectionType.FileV2 && B == ConnectionType.noConnect_) ||
                (A == ConnectionType.noConnect_ && B == ConnectionType.FileV2)) return true;
            // Every other pair returns false. That includes a type paired with itself (DevV1,
            // DevV1), a V1 type with a V2 type, and noConnect with noConnect_.
            return false;
        }

        /// <summary>
        /// Counts how many of the first three channels have shema 0 and returns true only when all
        /// three do. Example: shemas 0, 5, 0 give zero = 2, which is below 3, so the result is
        /// false.
        /// </summary>
        public static bool CheckZeroSehems(this ResultArhive value)
        {
            bool Value = true;
            int N = 3;
            int zero = 0;
            for (int i = 0; i < N; i++)
            {
                if (value.Arch[i].shema == 0)
                    zero += 1;
            }
            if (zero < N) return false;///если есть схемы нужно 
            return Value;
        }

        /// <summary>
        /// Reads the 24-byte archive header into all three channels. The date at 0 and the UInt32
        /// at 8 are shared by every channel, and the three shema words are followed by three frt
        /// words. Later readers look up channel counts by shema, so this must be called first.
        /// </summary>
        public static ResultArhive ReadShems_1(this ResultArhive result, byte[] value)
        {
            int N = 3;
            int offset = 8;///DateTime
            // The date sits at the very start of the buffer, and the 8 bytes reserved by offset
            // are skipped before the counter.
            DateTime SCH_DateTime = Common.BConverter.getDtime_2(value, 0);
            int offsetlocal = offset;
            // The counter is stored as an unsigned 32-bit value and cast to Int32 for db, so
            // values above int.MaxValue come out negative.
            UInt32 И_Сount_tick_D = BitConverter.ToUInt32(value, offsetlocal);
            offsetlocal += 4;
            // The frt block starts right after the three 2-byte shema words, 2 * 3 = 6 bytes
            // further on.
            int subOFFSET = 2 * N;
            // Trace: i = 0 reads shema at 12 and frt at 18, and i = 2 reads shema at 16 and frt at
            // 22, so the buffer needs at least 24 bytes.
            for (int i = 0; i < N; i++)
            {
                result.Arch[i].DT = SCH_DateTime;
                result.Arch[i].db = (Int32)И_Сount_tick_D;
                result.Arch[i].shema = BitConverter.ToUInt16(value, offsetlocal);
                result.Arch[i].frt = BitConverter.ToUInt16(value, offsetlocal + subOFFSET);
                offsetlocal += 2;
            }
            return result;
        }

    /// <summary>
    /// Decodes the archive body that follows the 24-byte header read by ReadShems_1: eight time
    /// counters per channel, then Q/Qc, then the M/V parameters. Each float-style value is an Int32
    /// whole part plus a Single fraction, eight bytes in all.
    /// </summary>
    public static ResultArhive convertarraytoResultArhive(this ResultArhive result, byte[] value)
        {
            int N = 3;
            int kol_vo_value = 5;
            int offset = 8;///DateTime
            // Starts at 24, the first byte after the header that ReadShems_1 consumes.
            int offsetlocal = 24;
            int subOFFSET = N * 4;
            // The counters are stored as eight groups of three UInt32 (12 bytes per group), one
            // per channel, so counter k of channel i is at 24 + 12k + 4i. Example: Tos (k = 6) of
            // channel 1 is at 24 + 72 + 4 = 100.
            for (int i = 0; i < N; i++)
            {
                result.Arch[i].Tnr = BitConverter.ToUInt32(value, offsetlocal);
                result.Arch[i].Tfun = BitConverter.ToUInt32(value, offsetlocal + subOFFSET);
                result.Arch[i].Tmin = BitConverter.ToUInt32(value, offsetlocal + subOFFSET * 2);
                result.Arch[i].Tmax = BitConverter.ToUInt32(value, offsetlocal + subOFFSET * 3);
                result.Arch[i].Tdt = BitConverter.ToUInt32(value, offsetlocal + subOFFSET * 4);
                result.Arch[i].Tpwr = BitConverter.ToUInt32(value, offsetlocal + subOFFSET * 5);
                result.Arch[i].Tos = BitConverter.ToUInt32(value, offsetlocal + subOFFSET * 6);
                result.Arch[i].Tns = BitConverter.ToUInt32(value, offsetlocal + subOFFSET * 7);
                offsetlocal += 4;
            }
            // After the loop offsetlocal is 36, and adding 7 * 12 = 84 lands on 120, the first
            // byte after all 96 bytes of counters.
            offsetlocal += subOFFSET * 7;
            int offsetforQ = offsetlocal;// скопировали смещение до группы Q
            int shift = 8;//получили полную длину одного индекса
            // Q and Qc are each three 8-byte entries, Qc lying 3 * 8 = 24 bytes after Q. Channel
            // i's Q is at 120 + 8i and its Qc at 144 + 8i.
            for (int i = 0; i < N; i++)
            {
                // The stored value is split into an Int32 and a Single four bytes later, and the
                // two are summed; e.g. 12 and 0.25 give 12.25.
                result.Arch[i].Q = BitConverter.ToInt32(value, offsetlocal) + BitConverter.ToSingle(value, offsetlocal + 4);
                result.Arch[i].Qc = BitConverter.ToInt32(value, offsetlocal + shift * N) + BitConverter.ToSingle(value, offsetlocal + 4 + shift * N);
                offsetlocal += 8;
            }
            // The loop moved offsetlocal to 144, and skipping the 24-byte Qc block puts it at 168,
            // where the M/V block begins.
            offsetlocal += shift * N;

            // Channels are laid end to end: channel 1's parameters follow channel 0's, with no
            // fixed slot per channel. Each V value sits five 8-byte slots (40 bytes) after its M
            // value.
            for (int i = 0; i < N; i++) //этапы
            {
                // If no scheme in basearray has this num, FirstOrDefault yields null and reading
                // count throws, so shema must be a known scheme number.
                var total = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == result.Arch[i].shema);
                result.Arch[i].count = total.count;
                for (int j = 0; j < total.count; j++)//параметры
                {
                    // M is decoded as an unsigned whole part plus a Single fraction, whereas Q
                    // uses a signed whole part.
                    result.Arch[i].M[j] = BitConverter.ToUInt32(value, offsetlocal) + BitConverter.ToSingle(value, offsetlocal + 4);
                    result.Arch[i].V[j] = BitConverter.ToUInt32(value, offsetlocal + shift * kol_vo_value) + BitConverter.ToSingle(value, offsetlocal + 4 + shift * kol_vo_value);
                    offsetlocal += 8;
                }
            }



            return result;

        }
        /// <summary>
        /// Adds one hourly increment buffer onto an already decoded record. The += on every field
        /// means calling it twice with the same buffer counts the increment twice. The buffer holds
        /// 4-byte values only, with no Int32/Single split.
        /// </summary>
        public static ResultArhive convertarraytoAddHourResult(this ResultArhive value1, byte[] value)
        {
            int offset = 0;
            // The three time counters Tnr, Tos and Tns are read as 12-byte groups starting at 48,
            // so channel i uses 48 + 4i, 60 + 4i and 72 + 4i.
            offset = 48;
            // timeos_1 and timens only hold the computed positions; nothing reads them.
            for (int i = 0; i < 3; i++)
            {
                value1.Arch[i].Tnr += BitConverter.ToUInt32(value, offset);
                value1.Arch[i].Tos += BitConverter.ToUInt32(value, offset + 12);
                var timeos_1 = offset + 12;
                value1.Arch[i].Tns += BitConverter.ToUInt32(value, offset + 24);
                var timens = offset + 24;

                offset += 4;
            }
            // After the loop offset is 60. Adding 24 skips the Tos/Tns groups and then the two
            // 20-byte blocks, which gives 84, then 104, then 124, where Q starts.
            offset += 4 * 3 * 2;
            offset += 20;
            offset += 20;

            // Q for channel i is a Single at 124 + 4i and Qc is 12 bytes later, at 136 + 4i.
            for (int i = 0; i < 3; i++)
            {
                value1.Arch[i].Q += BitConverter.ToSingle(value, offset);
                value1.Arch[i].Qc += BitConverter.ToSingle(value, offset + 12);
                offset += 4;
            }
            offset += 12; //QT
            // The loop left offset at 136. Skipping 12 bytes (marked QT) and then 24 more gives
            // 172, the start of the M values.
            offset += 4 * 3 * 2;

            int offset_1 = offset;
            for (int i = 0; i < 3; i++)
            {
                var total = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == value1.Arch[i].shema);
                value1.Arch[i].count = total.count;
                // M values for the channels follow one another four bytes apart, and each V value
                // is five floats (20 bytes) after its M value.
                for (int j = 0; j < total.count; j++)
                {
                    float M_sumf = BitConverter.ToSingle(value, offset);
                    value1.Arch[i].M[j] += M_sumf;
                    float V_sumf = BitConverter.ToSingle(value, offset + 4 * 5);
                    value1.Arch[i].V[j] += V_sumf;
                    offset += 4;
                }
            }
            return value1;
        }
        /// <summary>
        /// Builds an hourly timestamp in the current year from three bytes: month at offset, day at
        /// offset + 1 and hour at offset + 2. Example: 3, 15, 7 give 15 March, 07:00:00. On any
        /// exception (offset out of range, month 0, hour 24 and so on) it returns the current date
        /// and hour, with minutes and seconds dropped.
        /// </summary>
        public static DateTime ByteToDateTime1(byte[] value, int offset)
        {
            try
            {
                int Year = DateTime.Now.Year;
                int Month = value[offset];
                int Day = value[offset + 1];
                int hour = value[offset + 2];
                // 29 February becomes the 28th, because the current year may not be a leap year
                // and the DateTime constructor would throw.
                if (Month == 2 && Day == 29) Day = 28;
                DateTime D = new DateTime(DateTime.Now.Year, Month, Day, hour, 0, 0);

                return D;
            }
            catch
            {
                // The fallback uses the present moment, so a caller cannot tell a decoded date
                // from a failed one.
                int Year = DateTime.Now.Year;
                int Month = DateTime.Now.Month;
                int Day = DateTime.Now.Day;
                int hour = DateTime.Now.Hour;
                if (Month == 2 && Day == 29) Day = 28;
                DateTime D = new DateTime(DateTime.Now.Year, Month, Day, hour, 0, 0);

                return D;
            }
        }

        /// <summary>
        /// Same decoding as ByteToDateTime1, but the fallback puts year 3000 on today's month, day
        /// and hour. ConvertToSysSettings tests for that year to tell that decoding failed.
        /// </summary>
        public static DateTime bytetodatetime1(this byte[] value, int offset)
        {
            try
            {
                int Year = DateTime.Now.Year;
                int Month = value[offset];
                int Day = value[offset + 1];
                int hour = value[offset + 2];
                if (Month == 2 && Day == 29) Day = 28;
                DateTime D = new DateTime(DateTime.Now.Year, Month, Day, hour, 0, 0);

                return D;
            }
            catch
            {
                // The 29 February clamp matters here as well, since 3000 is not a leap year
                // (divisible by 100 but not by 400).
                int Year = 3000;
                int Month = DateTime.Now.Month;
                int Day = DateTime.Now.Day;
                int hour = DateTime.Now.Hour;
                if (Month == 2 && Day == 29) Day = 28;
                DateTime D = new DateTime(Year, Month, Day, hour, 0, 0);

                return D;
            }
        }
        /// <summary>
        /// Decodes len bytes from offset as UTF-8 and cuts the text at the first zero byte.
        /// Example: bytes 'A', 'B', 0, 'C' with len 4 give "AB".
        /// </summary>
        public static string ByteToString(byte[] value, int offset, int len)
        {
            // The buffer is one byte longer than len and its last byte stays zero, so
            // IndexOf('\0') finds a terminator even when the len source bytes hold none.
            byte[] array = new byte[len + 1];
            // Array.Copy runs outside the try, so an offset or len that runs past the end of value
            // throws to the caller.
            Array.Copy(value, offset, array, 0, len);
            if (array == null) return "";
            string date = "";
            try
            {
                date = Encoding.UTF8.GetString(array);
                // Remove(index) drops the terminator and everything after it.
                date = date.Remove(date.IndexOf('\0'));
            }
            catch
            {
                return date;
            }

            return date;
        }
        /// <summary>
        /// Extension-method twin of ByteToString with the same terminator handling;
        /// ConvertToSysSettings uses it for the 12-byte serial number.
        /// </summary>
        public static string bytetostring(this byte[] value, int offset, int len)
        {
            byte[] array = new byte[len + 1];
            Array.Copy(value, offset, array, 0, len);
            if (array == null) return "";
            string date = "";
            try
            {
                date = Encoding.UTF8.GetString(array);
                date = date.Remove(date.IndexOf('\0'));
            }
            catch
            {
                return date;
            }
            return date;
        }
        /// <summary>
        /// Formats two bytes as a "0x" hex string with the byte at offset + 1 first. Example: 0x34
        /// at offset and 0x12 after it give "0x1234". A single byte has no '-' separator, so the
        /// Replace calls change nothing.
        /// </summary>
        public static string ByteCRC_ToString(byte[] value_2, int offset)
        {
            string crc = "0x" + BitConverter.ToString(value_2, 1 + offset, 1).Replace("-", "") + BitConverter.ToString(value_2, offset, 1).Replace("-", "");
            return crc;
        }
        public static string bytecrctostring(this byte[] value_2, int offset)
        {
            string crc = "0x" + BitConverter.ToString(value_2, 1 + offset, 1).Replace("-", "") + BitConverter.ToString(value_2, offset, 1).Replace("-", "");
            return crc;
        }
        /// <summary>
        /// Writes the number in decimal, left-padded with zeros to eight digits; longer numbers are
        /// kept whole. Example: 1234 gives "00001234", and 123456789 stays nine digits.
        /// </summary>
        private static string Setsernum(UInt32 ivalue)
        {
            string str = ivalue.ToString();
            string rez = "";
            // The pad length is 8 minus the digit count, so no zeros are added once the number has
            // eight or more digits.
            if (str.Length < 8)
            {
                for (int i = 0; i < 8 - str.Length; i++) rez += "0";
            }
            rez += str;
            return rez;
        }
        /// <summary>
        /// Parses the first settings layout, which needs at least 124 bytes. In this buffer passwd
        /// is at 0, a text serial number at 32, Address at 44, BaudRate 48, UnitOfMeasure 52,
        /// ReportingDay 60, OrganizationID 64, DogovorID 68, NeedClockBrek 72, the three masks at
        /// 76–84, CurrentDB 88, Type_Rep 92, Type_DB 96, the two date words at 100 and 104, then
        /// Type_TC, Type_IN, Tpod_IN and Level_IN at 108–120.
        /// </summary>
        public static DevSystemSettings ConvertToSysSettings(byte[] value)
        {
            DevSystemSettings syssets = new DevSystemSettings();
            int offset = 0;
            // Bytes 4 to 31 are skipped after the password, as are bytes 56 to 59 after
            // UnitOfMeasure.
            syssets.passwd = BitConverter.ToUInt32(value, 0);
            offset += 4;
            //Назначение ПАРАМЕТРА            ТИП ДАННЫХ              Размер данных (IN_SIZE)

            offset += 28;
            // The serial number is read as 12 bytes of zero-terminated text.
            syssets.SerNum = bytetostring(value, offset, 12);

            offset += 12;
            // Address is read as a UInt32 but cast to Byte, so only the low 8 bits survive; e.g.
            // 0x1F5 becomes 0xF5.
            syssets.Address = (Byte)BitConverter.ToUInt32(value, offset);//    58 ...12      4
            offset += 4;
            syssets.BaudRate = (Int32)BitConverter.ToUInt32(value, offset);// 62 ...16      4
            offset += 4;
            syssets.UnitOfMeasure = BitConverter.ToUInt32(value, offset);//    66 ...20      4
            offset += 4;

            offset += 4;
            syssets.ReportingDay = (Int32)BitConverter.ToUInt32(value, offset);// 74 ...28  4
            offset += 4;
            syssets.OrganizationID = BitConverter.ToUInt32(value, offset);//    78 ...32  4
            offset += 4;
            syssets.DogovorID = BitConverter.ToUInt32(value, offset);//         82 ...36  4
            offset += 4;
            // Any non-zero word makes NeedClockBrek true.
            syssets.NeedClockBrek = ((Int32)BitConverter.ToUInt32(value, offset) == 0) ? false : true;//    86 ...40    4
            offset += 4;
            syssets.mask_ns_out1i = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.mask_ns_out2i = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.mask_ns_out3i = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.CurrentDB = BitConverter.ToUInt32(value, offset);//     102 ...56          4
            offset += 4;
            syssets.Type_Rep = BitConverter.ToUInt32(value, offset);//     106 ...60 Type_Rep  4
            offset += 4;

            syssets.Type_DB = BitConverter.ToUInt32(value, offset);
            offset += 4;
            // Each date word is kept twice: raw in iDB1Datetime or iDB2Datetime, and decoded from
            // its first three bytes as month, day and hour by bytetodatetime1.
            syssets.iDB1Datetime= BitConverter.ToUInt32(value, offset);
            DateTime db1datetime = bytetodatetime1(value, offset);
            // Year 3000 marks a failed decode. DB1 then falls back to 15 September of the current
            // year at midnight, and DB2 falls back to 15 April.
            if (db1datetime.Year == 3000)
                db1datetime = new DateTime(DateTime.Now.Year, 9, 15, 0, 0, 0);
            syssets.DB1Datetime = db1datetime;
            offset += 4;

            syssets.iDB2Datetime = BitConverter.ToUInt32(value, offset);

            DateTime db2datetime = bytetodatetime1(value, offset);
            if (db2datetime.Year == 3000)
                db2datetime = new DateTime(DateTime.Now.Year, 4, 15, 0, 0, 0);


            syssets.DB2Datetime = db2datetime;
            offset += 4;
            syssets.Type_TC = BitConverter.ToUInt32(value, offset);//    120 ...74

            offset += 4;
            syssets.Type_IN = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.Tpod_IN = BitConverter.ToUInt32(value, offset); ;
            offset += 4;
            syssets.Level_IN = BitConverter.ToUInt32(value, offset); ;
            return syssets;

        }
        /// <summary>
        /// Parses the second settings layout, which needs at least 148 bytes. passwd is not read,
        /// and the serial number is a UInt32 at 64 instead of text. Every later field sits 24 bytes
        /// further on than in ConvertToSysSettings: Address at 68 through Level_IN at 144, in the
        /// same order and with the same date fallbacks.
        /// </summary>
        public static DevSystemSettings ConvertToSysSettings_2(byte[] value)
        {
            DevSystemSettings syssets = new DevSystemSettings();
            int offset = 0;
            // The password is always zero in this layout; SetValueBase for Settingsdb later copies
            // it into Passwd.
            syssets.passwd = 0x0;
            //Назначение ПАРАМЕТРА            ТИП ДАННЫХ              Размер данных (IN_SIZE)

            offset += 32;
            // Two 32-byte skips bring offset to 64, where the numeric serial number begins.
            offset += 32;
            UInt32 NewSerialNumber = BitConverter.ToUInt32(value, offset);
            offset += 4;
            // The number becomes an eight-digit zero-padded string, so it fills the same string
            // SerNum as the text layout.
            syssets.SerNum = Setsernum(NewSerialNumber);

            syssets.Address = (Byte)BitConverter.ToUInt32(value, offset);//    58 ...12      4
            offset += 4;
            syssets.BaudRate = (Int32)BitConverter.ToUInt32(value, offset);// 62 ...16      4
            offset += 4;
            syssets.UnitOfMeasure = BitConverter.ToUInt32(value, offset);//    66 ...20      4
            offset += 4;

            offset += 4;
            syssets.ReportingDay = (Int32)BitConverter.ToUInt32(value, offset);// 74 ...28  4
            offset += 4;
            syssets.OrganizationID = BitConverter.ToUInt32(value, offset);//    78 ...32  4
            offset += 4;
            syssets.DogovorID = BitConverter.ToUInt32(value, offset);//         82 ...36  4
            offset += 4;
            syssets.NeedClockBrek = ((Int32)BitConverter.ToUInt32(value, offset) == 0) ? false : true;//    86 ...40    4
            offset += 4;
            syssets.mask_ns_out1i = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.mask_ns_out2i = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.mask_ns_out3i = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.CurrentDB = BitConverter.ToUInt32(value, offset);//     102 ...56          4
            offset += 4;
            syssets.Type_Rep = BitConverter.ToUInt32(value, offset);//     106 ...60 Type_Rep  4
            offset += 4;

            syssets.Type_DB = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.iDB1Datetime = BitConverter.ToUInt32(value, offset);

            DateTime db1datetime = bytetodatetime1(value, offset);
            if (db1datetime.Year == 3000)
                db1datetime = new DateTime(DateTime.Now.Year, 9, 15, 0, 0, 0);
            syssets.DB1Datetime = db1datetime;
            offset += 4;

            syssets.iDB2Datetime = BitConverter.ToUInt32(value, offset);

            DateTime db2datetime = bytetodatetime1(value, offset);
            if (db2datetime.Year == 3000)
                db2datetime = new DateTime(DateTime.Now.Year, 4, 15, 0, 0, 0);


            syssets.DB2Datetime = db2datetime;
            offset += 4;
            syssets.Type_TC = BitConverter.ToUInt32(value, offset);//    120 ...74

            offset += 4;
            syssets.Type_IN = BitConverter.ToUInt32(value, offset);
            offset += 4;
            syssets.Tpod_IN = BitConverter.ToUInt32(value, offset); ;
            offset += 4;
            syssets.Level_IN = BitConverter.ToUInt32(value, offset); ;
            return syssets;
        }

        /// <summary>
        /// Pushes the communication fields from the parsed device settings into the base section
        /// through SetValue_n. Units go through SetUnitOfMeasure and CRC is assigned directly;
        /// ConvertBack reads CRC back from this section.
        /// </summary>
        public static Settings_Base SetValueBase(this Settings_Base Value, DevSystemSettings value_t)
        {
            Value.Address.SetValue_n(value_t.Address);
            Value.BaudRate.SetValue_n(value_t.BaudRate);
            Value.Type_Rep.SetValue_n(value_t.Type_Rep);
            Value.SetUnitOfMeasure(value_t.UnitOfMeasure);
            // SetCur_time is called only here; the SetValueNEW variant does not call it.
            Value.SetCur_time();
            Value.CRC = value_t.CRC;

            return Value;
        }

        /// <summary>
        /// Same fields as SetValueBase, written straight to .Value instead of through SetValue_n,
        /// and without the SetCur_time call.
        /// </summary>
        public static Settings_Base SetValueNEW(this Settings_Base Value, DevSystemSettings value_t)
        {
            Value.Address.Value = value_t.Address;
            Value.BaudRate.Value = value_t.BaudRate;
            Value.Type_Rep.Value = value_t.Type_Rep;
            Value.SetUnitOfMeasure(value_t.UnitOfMeasure);
            Value.CRC = value_t.CRC;

            return Value;
        }


        /// <summary>
        /// Copies the administrative fields into the admin section. This variant also sets SerNum,
        /// which SetValueNEW leaves untouched.
        /// </summary>
        public static SettingsAdminVM_v1 SetValueBase(this SettingsAdminVM_v1 Value, DevSystemSettings value_t)
        {
            Value.DogovorID.SetValue_n(value_t.DogovorID);
            Value.NeedClockBrek.SetValue_n(value_t.NeedClockBrek);
            Value.OrganizationID.SetValue_n(value_t.OrganizationID);
            Value.ReportingDays.SetValue_n(value_t.ReportingDay);
            Value.SerNum.SetValue_n(value_t.SerNum);
            Value.Type_TC.SetValue_n(value_t.Type_TC);

            return Value;
        }

        /// <summary>
        /// Assigns the admin fields directly. SerNum is skipped, so a serial number already in the
        /// section survives and ConvertBack sends it back unchanged.
        /// </summary>
        public static SettingsAdminVM_v1 SetValueNEW(this SettingsAdminVM_v1 Value, DevSystemSettings value_t)
        {
            Value.DogovorID.Value = value_t.DogovorID;
            Value.NeedClockBrek.Value = value_t.NeedClockBrek;
            Value.OrganizationID.Value = value_t.OrganizationID;
            Value.ReportingDays.Value = value_t.ReportingDay;
            Value.Type_TC.Value = value_t.Type_TC;

            return Value;
        }
        /// <summary>
        /// Copies the database fields into the Settingsdb section. CurrentDB is turned into a bool,
        /// and the password goes to the plain Passwd property.
        /// </summary>
        public static Settingsdb SetValueBase(this Settingsdb Value, DevSystemSettings value_t)
        {
            // Any non-zero CurrentDB counts as true; ConvertBack stores it back as 1 or 0, so a
            // value such as 2 returns as 1.
            Value.CurrentDB.SetValue_n(value_t.CurrentDB == 0 ? false : true);
            Value.DB1Datetime.SetValue_n(value_t.DB1Datetime);
            Value.DB2Datetime.SetValue_n(value_t.DB2Datetime);
            Value.Passwd = value_t.passwd;
            Value.Type_DB.SetValue_n(value_t.Type_DB);
            return Value;
        }

        public static Settingsdb SetValueNEW(this Settingsdb Value, DevSystemSettings value_t)
        {
            Value.CurrentDB.Value = value_t.CurrentDB == 0 ? false : true;
            Value.DB1Datetime.Value = value_t.DB1Datetime;
            Value.DB2Datetime.Value = value_t.DB2Datetime;
            Value.Passwd = value_t.passwd;
            Value.Type_DB.Value = value_t.Type_DB;
            return Value;
        }
        /// <summary>
        /// Maps the three input fields according to AppContext's TreeCode. Trees 11 and 12, and any
        /// unlisted code, copy them name for name. The _2 trees and tree 13 need a SettingsDI_VM_2
        /// and shift the fields.
        /// </summary>
        public static SettingsDI_VM SetValueBase(this SettingsDI_VM Value, DevSystemSettings value_t)
        {
            int TreeCode = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode;
            switch (TreeCode)
            {
                case SchemeCodes.Code_TREE_11:
                case SchemeCodes.Code_TREE_12:
                    Value.Tpod_IN.SetValue_n(value_t.Tpod_IN);
                    Value.Level_IN.SetValue_n(value_t.Level_IN);
                    Value.Type_IN.SetValue_n(value_t.Type_IN);
                    break;
                // Shifted mapping: Tpod_IN takes Type_IN, Level_IN_1 takes Tpod_IN, and Level_IN_2
                // takes Level_IN. ConvertBack applies the inverse. If Value is not a
                // SettingsDI_VM_2, the 'as' cast gives null and the call throws
                // NullReferenceException.
                case SchemeCodes.Code_TREE_12_2:
                case SchemeCodes.Code_TREE_11_2:
                case SchemeCodes.Code_TREE_13:
                    (Value as SettingsDI_VM_2).Tpod_IN.SetValue_n(value_t.Type_IN);
                    (Value as SettingsDI_VM_2).Level_IN_1.SetValue_n(value_t.Tpod_IN);
                    (Value as SettingsDI_VM_2).Level_IN_2.SetValue_n(value_t.Level_IN);
                    break;
                // Unlisted tree codes behave like trees 11 and 12.
                default:
                    Value.Tpod_IN.SetValue_n(value_t.Tpod_IN);
                    Value.Level_IN.SetValue_n(value_t.Level_IN);
                    Value.Type_IN.SetValue_n(value_t.Type_IN);
                    break;
            }
            return Value;
        }

        /// <summary>
        /// Same TreeCode mapping as SetValueBase for SettingsDI_VM, assigning .Value directly.
        /// </summary>
        public static SettingsDI_VM SetValueNEW(this SettingsDI_VM Value, DevSystemSettings value_t)
        {
            int TreeCode = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode;
            switch (TreeCode)
            {
                case SchemeCodes.Code_TREE_11:
                case SchemeCodes.Code_TREE_12:
                    Value.Tpod_IN.Value = value_t.Tpod_IN;
                    Value.Level_IN.Value = value_t.Level_IN;
                    Value.Type_IN.Value = value_t.Type_IN;
                    break;
                case SchemeCodes.Code_TREE_12_2:
                case SchemeCodes.Code_TREE_11_2:
                case SchemeCodes.Code_TREE_13:
                    (Value as SettingsDI_VM_2).Tpod_IN.Value = value_t.Type_IN;
                    (Value as SettingsDI_VM_2).Level_IN_1.Value = value_t.Tpod_IN;
                    (Value as SettingsDI_VM_2).Level_IN_2.Value = value_t.Level_IN;
                    break;
                default:
                    Value.Tpod_IN.Value = value_t.Tpod_IN;
                    Value.Level_IN.Value = value_t.Level_IN;
                    Value.Type_IN.Value = value_t.Type_IN;
                    break;
            }

            return Value;
        }

        public static Settings_do SetValueBase(this Settings_do Value, DevSystemSettings value_t)
        {
            Value.mask_ns_out1.SetValue_n(value_t.mask_ns_out1i);
            Value.mask_ns_out2.SetValue_n(value_t.mask_ns_out2i);
            Value.mask_ns_out3.SetValue_n(value_t.mask_ns_out3i);
            return Value;
        }
        public static Settings_do SetValueNEW(this Settings_do Value, DevSystemSettings value_t)
        {
            Value.mask_ns_out1.Value = value_t.mask_ns_out1i;
            Value.mask_ns_out2.Value = value_t.mask_ns_out2i;
            Value.mask_ns_out3.Value = value_t.mask_ns_out3i;
            return Value;
        }

        
        /// <summary>
        /// Loads the three TV blocks and five IK blocks of a parsed lDBSettings into the DBModel.
        /// It then links IKs to TVs, refreshes each TV, and finally clears the change and error
        /// flags, so the state just loaded does not show as edited.
        /// </summary>
        public static DBModel SetValueBase(this DBModel Value, lDBSettings value_t)
        {
            for (int i = 0; i < 3; i++)
            {
                Value.TVs[i].ShemNum.SetValue_n(value_t.lTVs[i].SI);
                Value.TVs[i].frt.SetValue_n((int)value_t.lTVs[i].frt);
                // frt is set twice: as a plain value, and through FRTSetValue together with the
                // scheme number SI.
                Value.TVs[i].FRTSetValue(value_t.lTVs[i].SI, value_t.lTVs[i].frt);
                Value.TVs[i].cnt_dM.SetValue_n(value_t.lTVs[i].cnt_dM);
                Value.TVs[i].cnt_dt.SetValue_n(value_t.lTVs[i].cnt_dt);
                Value.TVs[i].cnt_Q.SetValue_n(value_t.lTVs[i].cnt_Q);
                Value.TVs[i].cnt_t.SetValue_n(value_t.lTVs[i].cnt_t);
                Value.TVs[i].dMmax.SetValue_n(value_t.lTVs[i].dMmax);
                // dt_min is stored as a float and shown as a whole number. Math.Round with 0
                // digits rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                int x = (int)Math.Round(value_t.lTVs[i].dt_min, 0);
                Value.TVs[i].dt_min.SetValue_n((UInt32)x);
                Value.TVs[i].p_dogh_base = value_t.lTVs[i].p_dogh;
                Value.TVs[i].t_dogh.SetValue_n(value_t.lTVs[i].t_dogh);
            }
            // Five IK slots are filled here, independent of how many each TV's scheme uses.
            for (int i = 0; i < 5; i++)
            {
                Value.IKs[i].Activ_p.SetValue_n(value_t.lIKs[i].activ_p == 0 ? false : true);
                Value.IKs[i].Class_pp.SetValue_n(value_t.lIKs[i].class_pp);                
                // In trees 11 and 12 cnt_rev is a flag (non-zero means true). In the _2 trees
                // and 13 the full number is kept, and those IKs must be IkParams_2.
                switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                {
                    case SchemeCodes.Code_TREE_11:
                    case SchemeCodes.Code_TREE_12:
                        Value.IKs[i].cnt_rev.SetValue_n(value_t.lIKs[i].cnt_rev == 0 ? false : true);
                        break;
                    case SchemeCodes.Code_TREE_12_2:
                    case SchemeCodes.Code_TREE_11_2:
                    case SchemeCodes.Code_TREE_13:
                        (Value.IKs[i] as IkParams_2).cnt_rev.SetValue_n(value_t.lIKs[i].cnt_rev);
                        break;
                    default:
                        Value.IKs[i].cnt_rev.SetValue_n(value_t.lIKs[i].cnt_rev == 0 ? false : true);
                        break;
                }

                Value.IKs[i].Cnt_V.SetValue_n(value_t.lIKs[i].cnt_V);
                Value.IKs[i].Pdog_base = value_t.lIKs[i].Pdog;
                Value.IKs[i].Pmax_base = value_t.lIKs[i].Pmax;
                Value.IKs[i].pwr_pp.SetValue_n(value_t.lIKs[i].pwr_pp);
                Value.IKs[i].t.SetValue_n(value_t.lIKs[i].t);
                Value.IKs[i].Totc.SetValue_n(value_t.lIKs[i].Totc);
                Value.IKs[i].Type_pp.SetValue_n(value_t.lIKs[i].type_pp);
                Value.IKs[i].Vdog.SetValue_n(value_t.lIKs[i].Vdog);
                Value.IKs[i].ves.SetValue_n(value_t.lIKs[i].ves);
                Value.IKs[i].Vmax.SetValue_n(value_t.lIKs[i].Vmax);
                Value.IKs[i].Vmin.SetValue_n(value_t.lIKs[i].Vmin);
            }
            // Links IKs to the three TVs before Update runs, so each TV refreshes from its linked
            // IKs.
            for (int i = 0; i < 3; i++) Value.setIKnumandActivate(i);
            for (int i = 0; i < 3; i++) Value.TVs[i].Update();
            // Flags are reset only after the linking and Update calls, so whatever flag state
            // those steps leave behind is cleared too.
            for (int i = 0; i < 3; i++)
            {
                Value.TVs[i].HasChanged = false;
                Value.TVs[i].HASChanged_1 = false;
                Value.TVs[i].HasError = false;
                Value.TVs[i].HASError_1 = false;
            }

            // Flags of the IK objects each TV holds in TV_IKs are cleared too, and then those of
            // the five flat IKs.
            for (int i = 0; i < 3; i++)
            {
                foreach (var item in Value.TVs[i].TV_IKs)
                {

                    item.ClearFlags();
                }
            }
            for (int i = 0; i < 5; i++)
            {
                Value.IKs[i].ClearFlags();
            }
            return Value;
        }

        /// <summary>
        /// Direct-assignment load of lDBSettings. Unlike SetValueBase it does not call FRTSetValue
        /// or Update. It ends by marking each TV_IK as changed or in error when its own checks say
        /// so, instead of clearing the flags.
        /// </summary>
        public static DBModel SetValueNEW(this DBModel Value, lDBSettings value_t)
        {
            for (int i = 0; i < 3; i++)
            {
                Value.TVs[i].ShemNum.Value = value_t.lTVs[i].SI;
                Value.TVs[i].frt.Value = (int)value_t.lTVs[i].frt;

                Value.TVs[i].cnt_dM.Value = value_t.lTVs[i].cnt_dM;
                Value.TVs[i].cnt_dt.Value = value_t.lTVs[i].cnt_dt;
                Value.TVs[i].cnt_Q.Value = value_t.lTVs[i].cnt_Q;
                Value.TVs[i].cnt_t.Value = value_t.lTVs[i].cnt_t;
                Value.TVs[i].dMmax.Value = value_t.lTVs[i].dMmax;
                int x = (int)Math.Round(value_t.lTVs[i].dt_min, 0);
                Value.TVs[i].dt_min.Value = (UInt32)x;
                Value.TVs[i].p_dogh_base = value_t.lTVs[i].p_dogh;
                Value.TVs[i].t_dogh.Value = value_t.lTVs[i].t_dogh;
            }
            for (int i = 0; i < 5; i++)
            {
                Value.IKs[i].Activ_p.Value = value_t.lIKs[i].activ_p == 0 ? false : true;
                Value.IKs[i].Class_pp.Value = value_t.lIKs[i].class_pp;

                switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                {
                    case SchemeCodes.Code_TREE_11:
                    case SchemeCodes.Code_TREE_12:
                        Value.IKs[i].cnt_rev.Value = value_t.lIKs[i].cnt_rev == 0 ? false : true;
                        break;
                    case SchemeCodes.Code_TREE_12_2:
                    case SchemeCodes.Code_TREE_11_2:
                    case SchemeCodes.Code_TREE_13:
                        (Value.IKs[i] as IkParams_2).cnt_rev.Value = value_t.lIKs[i].cnt_rev;
                        break;
                    default:
                        Value.IKs[i].cnt_rev.Value = value_t.lIKs[i].cnt_rev == 0 ? false : true;
                        break;
                }

                Value.IKs[i].Cnt_V.Value = value_t.lIKs[i].cnt_V;
                Value.IKs[i].Pdog_base = value_t.lIKs[i].Pdog;
                Value.IKs[i].Pmax_base = value_t.lIKs[i].Pmax;

                Value.IKs[i].pwr_pp.Value = value_t.lIKs[i].pwr_pp;
                Value.IKs[i].t.Value = value_t.lIKs[i].t;
                Value.IKs[i].Totc.Value = value_t.lIKs[i].Totc;
                Value.IKs[i].Type_pp.Value = value_t.lIKs[i].type_pp;
                Value.IKs[i].Vdog.Value = value_t.lIKs[i].Vdog;
                Value.IKs[i].ves.Value = value_t.lIKs[i].ves;
                Value.IKs[i].Vmax.Value = value_t.lIKs[i].Vmax;//расчит полный масс расход
                Value.IKs[i].Vmin.Value = value_t.lIKs[i].Vmin;
            }
            // IKs must be linked before the check loop, because the checks run on the TV_IKs that
            // this linking fills.
            for (int i = 0; i < 3; i++) Value.setIKnumandActivate(i);
            // HasChanged and HasError are only ever set to true here; a flag that is already set
            // stays set even when the check now returns false.
            for (int i = 0; i < 3; i++)
            {
                foreach (var item in Value.TVs[i].TV_IKs)
                {
                    bool x = item.ISitchanged();//проверка измененности
                    if (x == true)
                    {
                        item.HasChanged = x;
                    }
                    bool y = item.ISitError();//проверка ошибок
                    if (y == true)
                    {
                        item.HasError = y;
                    }
                }
            }
            return Value;
        }

        /// <summary>
        /// Copies every editable value from one DBModel into another: the five flat IKs, then each
        /// TV with its TV_IKs, matched by index. NUM, IsActive and isMKS of each TV_IK are copied
        /// as well. No flags, linking or Update are touched.
        /// </summary>
        public static DBModel SetValueNEW(this DBModel Value, DBModel value_t)
        {
            for (int i = 0; i < 5; i++)
            {
                Value.IKs[i].Activ_p.Value = value_t.IKs[i].Activ_p.Value;
                Value.IKs[i].Class_pp.Value = value_t.IKs[i].Class_pp.Value;

                switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                {
                    case SchemeCodes.Code_TREE_11:
                    case SchemeCodes.Code_TREE_12:
                        Value.IKs[i].cnt_rev.Value = value_t.IKs[i].cnt_rev.Value;
                        break;
                    case SchemeCodes.Code_TREE_12_2:
                    case SchemeCodes.Code_TREE_11_2:
                    case SchemeCodes.Code_TREE_13:
                        (Value.IKs[i] as IkParams_2).cnt_rev.Value = (value_t.IKs[i] as IkParams_2).cnt_rev.Value;
                        break;
                    default:
                        Value.IKs[i].cnt_rev.Value = value_t.IKs[i].cnt_rev.Value;
                        break;
                }

                Value.IKs[i].Cnt_V.Value = value_t.IKs[i].Cnt_V.Value;
                Value.IKs[i].Pdog_base = value_t.IKs[i].Pdog_base;
                Value.IKs[i].Pmax_base = value_t.IKs[i].Pmax_base;

                Value.IKs[i].pwr_pp.Value = value_t.IKs[i].pwr_pp.Value;
                Value.IKs[i].t.Value = value_t.IKs[i].t.Value;
                Value.IKs[i].Totc.Value = value_t.IKs[i].Totc.Value;
                Value.IKs[i].Type_pp.Value = value_t.IKs[i].Type_pp.Value;
                Value.IKs[i].Vdog.Value = value_t.IKs[i].Vdog.Value;
                Value.IKs[i].ves.Value = value_t.IKs[i].ves.Value;
                Value.IKs[i].Vmax.Value = value_t.IKs[i].Vmax.Value;//расчит полный масс расход
                Value.IKs[i].Vmin.Value = value_t.IKs[i].Vmin.Value;
            }
            for (int i = 0; i < 3; i++)
            {
                Value.TVs[i].ShemNum.Value = value_t.TVs[i].ShemNum.Value;
                Value.TVs[i].frt.Value = value_t.TVs[i].frt.Value;

                Value.TVs[i].cnt_dM.Value = value_t.TVs[i].cnt_dM.Value;
                Value.TVs[i].cnt_dt.Value = value_t.TVs[i].cnt_dt.Value;
                Value.TVs[i].cnt_Q.Value = value_t.TVs[i].cnt_Q.Value;
                Value.TVs[i].cnt_t.Value = value_t.TVs[i].cnt_t.Value;
                Value.TVs[i].dMmax.Value = value_t.TVs[i].dMmax.Value;
                Value.TVs[i].dt_min.Value = value_t.TVs[i].dt_min.Value;
                Value.TVs[i].p_dogh_base = value_t.TVs[i].p_dogh_base;
                Value.TVs[i].t_dogh.Value = value_t.TVs[i].t_dogh.Value;

                // The loop runs over the source's TV_IKs count, so the target TV needs at least as
                // many entries; any extra target entries keep their values.
                for (int j = 0; j < value_t.TVs[i].TV_IKs.Count(); j++)
                {
                    Value.TVs[i].TV_IKs[j].NUM = value_t.TVs[i].TV_IKs[j].NUM;
                    Value.TVs[i].TV_IKs[j].IsActive = value_t.TVs[i].TV_IKs[j].IsActive;
                    Value.TVs[i].TV_IKs[j].isMKS = value_t.TVs[i].TV_IKs[j].isMKS;
                    Value.TVs[i].TV_IKs[j].Activ_p.Value = value_t.TVs[i].TV_IKs[j].Activ_p.Value;
                    Value.TVs[i].TV_IKs[j].Class_pp.Value = value_t.TVs[i].TV_IKs[j].Class_pp.Value;

                    switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                    {
                        case SchemeCodes.Code_TREE_11:
                        case SchemeCodes.Code_TREE_12:
                            Value.TVs[i].TV_IKs[j].cnt_rev.Value = value_t.TVs[i].TV_IKs[j].cnt_rev.Value;
                            break;
                        case SchemeCodes.Code_TREE_12_2:
                        case SchemeCodes.Code_TREE_11_2:
                        case SchemeCodes.Code_TREE_13:
                            (Value.TVs[i].TV_IKs[j] as IkParams_2).cnt_rev.Value = (value_t.TVs[i].TV_IKs[j] as IkParams_2).cnt_rev.Value;
                            break;
                        default:
                            Value.TVs[i].TV_IKs[j].cnt_rev.Value = value_t.TVs[i].TV_IKs[j].cnt_rev.Value;
                            break;
                    }

                    Value.TVs[i].TV_IKs[j].Cnt_V.Value = value_t.TVs[i].TV_IKs[j].Cnt_V.Value;
                    Value.TVs[i].TV_IKs[j].Pdog_base = value_t.TVs[i].TV_IKs[j].Pdog_base;
                    Value.TVs[i].TV_IKs[j].Pmax_base = value_t.TVs[i].TV_IKs[j].Pmax_base;

                    Value.TVs[i].TV_IKs[j].pwr_pp.Value = value_t.TVs[i].TV_IKs[j].pwr_pp.Value;
                    Value.TVs[i].TV_IKs[j].t.Value = value_t.TVs[i].TV_IKs[j].t.Value;
                    Value.TVs[i].TV_IKs[j].Totc.Value = value_t.TVs[i].TV_IKs[j].Totc.Value;
                    Value.TVs[i].TV_IKs[j].Type_pp.Value = value_t.TVs[i].TV_IKs[j].Type_pp.Value;
                    Value.TVs[i].TV_IKs[j].Vdog.Value = value_t.TVs[i].TV_IKs[j].Vdog.Value;
                    Value.TVs[i].TV_IKs[j].ves.Value = value_t.TVs[i].TV_IKs[j].ves.Value;
                    Value.TVs[i].TV_IKs[j].Vmax.Value = value_t.TVs[i].TV_IKs[j].Vmax.Value;
                    Value.TVs[i].TV_IKs[j].Vmin.Value = value_t.TVs[i].TV_IKs[j].Vmin.Value;
                }
            }
            return Value;
        }
        /// <summary>
        /// Gathers the five sections back into one DevSystemSettings for writing, creating it when
        /// null. The TreeCode mapping of the input fields is the inverse of SetValueBase for
        /// SettingsDI_VM.
        /// </summary>
        public static DevSystemSettings ConvertBack(this DevSystemSettings Value, Settings_Base op1, SettingsAdminVM_v1 op2, Settingsdb op3, SettingsDI_VM op4, Settings_do op5)
        {
            if (Value == null) Value = new DevSystemSettings();
            Value.Address = op1.Address.Value;
            Value.BaudRate = op1.BaudRate.Value;
            Value.UnitOfMeasure = op1.UnitOfMeasure;
            Value.Type_Rep = op1.Type_Rep.Value;

            Value.DogovorID = op2.DogovorID.Value;
            Value.NeedClockBrek = op2.NeedClockBrek.Value;
            Value.OrganizationID = op2.OrganizationID.Value;
            Value.ReportingDay = op2.ReportingDays.Value;
            Value.SerNum = op2.SerNum.Value;
            Value.Type_TC = op2.Type_TC.Value;

            // The bool is stored as 1 for true and 0 for false.
            Value.CurrentDB = (UInt32)(op3.CurrentDB.Value ? 1 : 0);
            Value.DB1Datetime = op3.DB1Datetime.Value;
            Value.DB2Datetime = op3.DB2Datetime.Value;
            Value.passwd = op3.Passwd;
            Value.Type_DB = op3.Type_DB.Value;
            // In the _2 trees and 13, Type_IN comes from Tpod_IN, Tpod_IN from Level_IN_1, and
            // Level_IN from Level_IN_2. This undoes the shift applied when loading.
            int TreeCode = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode;
            switch (TreeCode)
            {
                case SchemeCodes.Code_TREE_11:
                case SchemeCodes.Code_TREE_12:
                    Value.Level_IN = op4.Level_IN.Value;
                    Value.Tpod_IN = op4.Tpod_IN.Value;
                    Value.Type_IN = op4.Type_IN.Value;
                    break;
                case SchemeCodes.Code_TREE_12_2:
                case SchemeCodes.Code_TREE_11_2:
                case SchemeCodes.Code_TREE_13:
                    Value.Type_IN = (op4 as SettingsDI_VM_2).Tpod_IN.Value;
                    Value.Tpod_IN = (op4 as SettingsDI_VM_2).Level_IN_1.Value;
                    Value.Level_IN = (op4 as SettingsDI_VM_2).Level_IN_2.Value;
                    break;
                // For unlisted tree codes nothing is written, so Level_IN, Tpod_IN and Type_IN
                // keep whatever Value held, or the defaults of a new object.
                default:
                    break;
            }

            Value.mask_ns_out1i = op5.mask_ns_out1.Value;
            Value.mask_ns_out2i = op5.mask_ns_out2.Value;
            Value.mask_ns_out3i = op5.mask_ns_out3.Value;

            // CRC comes from the base section, where SetValueBase placed the value received from
            // the device.
            Value.CRC = op1.CRC;
            return Value;
        }
        /// <summary>
        /// Same gathering as ConvertBack, as a plain static method; CRC is set with the base
        /// fields, and since no field depends on another the order makes no difference.
        /// </summary>
        public static DevSystemSettings ConvertBack_2(DevSystemSettings Value, Settings_Base op1, SettingsAdminVM_v1 op2, Settingsdb op3, SettingsDI_VM op4, Settings_do op5)
        {
            if (Value == null) Value = new DevSystemSettings();
            Value.Address = op1.Address.Value;
            Value.BaudRate = op1.BaudRate.Value;
            Value.UnitOfMeasure = op1.UnitOfMeasure;
            Value.Type_Rep = op1.Type_Rep.Value;
            Value.CRC = op1.CRC;

            Value.DogovorID = op2.DogovorID.Value;
            Value.NeedClockBrek = op2.NeedClockBrek.Value;
            Value.OrganizationID = op2.OrganizationID.Value;
            Value.ReportingDay = op2.ReportingDays.Value;
            Value.SerNum = op2.SerNum.Value;
            Value.Type_TC = op2.Type_TC.Value;

            Value.CurrentDB = (UInt32)(op3.CurrentDB.Value ? 1 : 0);
            Value.DB1Datetime = op3.DB1Datetime.Value;
            Value.DB2Datetime = op3.DB2Datetime.Value;
            Value.passwd = op3.Passwd;
            Value.Type_DB = op3.Type_DB.Value;
            int TreeCode = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode;
            switch (TreeCode)
            {
                case SchemeCodes.Code_TREE_11:
                case SchemeCodes.Code_TREE_12:
                    Value.Level_IN = op4.Level_IN.Value;
                    Value.Tpod_IN = op4.Tpod_IN.Value;
                    Value.Type_IN = op4.Type_IN.Value;
                    break;
                case SchemeCodes.Code_TREE_12_2:
                case SchemeCodes.Code_TREE_11_2:
                case SchemeCodes.Code_TREE_13:
                    Value.Type_IN = (op4 as SettingsDI_VM_2).Tpod_IN.Value;
                    Value.Tpod_IN = (op4 as SettingsDI_VM_2).Level_IN_1.Value;
                    Value.Level_IN = (op4 as SettingsDI_VM_2).Level_IN_2.Value;
                    break;
                default:
                    break;
            }
            Value.mask_ns_out1i = op5.mask_ns_out1.Value;
            Value.mask_ns_out2i = op5.mask_ns_out2.Value;
            Value.mask_ns_out3i = op5.mask_ns_out3.Value;

            return Value;
        }

        /// <summary>
        /// Flattens each TV's active IKs into the IKs array in channel order, using each TV's
        /// scheme count. Example: counts 2, 1, 2 put TV 0's two IKs in slots 0 and 1, TV 1's in
        /// slot 2, and TV 2's in slots 3 and 4. The counts must not add up to more than IKs holds.
        /// </summary>
        public static DBModel SetIKS(this DBModel Value)
        {
            TreeFactory TF = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF;
            int i_num = 0;
            for (int i = 0; i < 3; i++)
            {
                // The scheme is looked up by the TV's ShemNum; an unknown number gives null and
                // the next line throws.
                var total = TF.basearray.FirstOrDefault(it => it.num == Value.TVs[i].ShemNum.Value);
                // Only the first count entries of TV_IKs are used, so TV_IKs must have at least
                // that many.
                for (int j = 0; j < total.count; j++)
                {
                    Value.IKs[i_num].Setval(Value.TVs[i].TV_IKs[j]);
                    i_num += 1;
                }
            }
            return Value;
        }

        /// <summary>
        /// Sets count from the scheme table, then fills sV entry by entry through setsVi.
        /// </summary>
        public static ResultRecordEx Set_sV(this ResultRecordEx value)
        {
            var total = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == value.shema);
            value.count = total.count;
            // Scheme 0 still gets three entries; every other scheme gets exactly its table count.
            // The lookup for shema 0 must still find an entry, or count throws first.
            int N = value.shema == 0 ? 3 : value.count;

            for (int i = 0; i < N; i++)
            {
                value.sV[i] = value.setsVi(i);
            }
            return value;
        }

        /// <summary>
        /// Returns a new list in which each gap larger than Delata between consecutive TV1
        /// timestamps is filled with placeholder Archives. Their three channels carry the stepped
        /// time, the earlier record's db, and isEmpty = true. step 0 steps by hours; step 1 and any
        /// other value step by days.
        /// </summary>
        public static List<Archive> FillingInTheBlanks(this List<Archive> Value, TimeSpan Delata, int step)
        {
            List<Archive> rez = new List<Archive>();
            int i = 0;
            // A null or empty input gives a new empty list, but a single record returns the input
            // list itself, not a copy.
            if (Value == null) return rez;
            if (Value.Count == 0) return rez;
            if (Value.Count == 1) return Value;
            do
            {
                rez.Add(Value[i]);
                if (i + 1 < Value.Count)
                {
                    // The gap is measured on TV1 only, and only gaps strictly larger than Delata
                    // are filled.
                    var d = Value[i + 1].TV1.DT - Value[i].TV1.DT;
                    if (d > Delata)
                    {
                        int koeff = 0;
                        // koeff is the gap in whole steps, with leftover minutes (or hours)
                        // dropped. Example: step 0 and a gap of 4 h 30 min give 4, so j runs 1 to
                        // 3.
                        switch (step)
                        {
                            case 0:
                                koeff = d.Days * 24 + d.Hours;
                                break;
                            case 1:
                                koeff = d.Days;
                                break;
                            default:
                                koeff = d.Days;
                                break;
                        }

                        // koeff - 1 placeholders are added, since the real record closes the gap.
                        // Example: records at 10:00 and 14:00 with step 0 get 11:00, 12:00 and
                        // 13:00 between them.
                        for (int j = 1; j < koeff; j++)
                        {
                            Archive arc = new Archive();
                            for (int k = 0; k < 3; k++)
                            {
                                // Each placeholder time counts from the earlier real record, not
                                // from the previous placeholder, so the steps do not build up
                                // error.
                                DateTime dt = new DateTime(Value[i].TV1.DT.Ticks);
                                switch (step)
                                {
                                    case 0:
                                        dt = dt.AddHours(j);
                                        break;
                                    case 1:
                                        dt = dt.AddDays(j);
                                        break;
                                    default:
                                        dt = dt.AddDays(j);
                                        break;
                                }

                                arc.Arch[k].DT = dt;
                                arc.Arch[k].db = Value[i].TV1.db;
                                arc.Arch[k].isEmpty = true;
                            }
                            rez.Add(arc);
                        }
                    }
                }
                i += 1;
            } while (i < Value.Count);
            return rez;
        }

        /// <summary>
        /// Same as Set_sV, but fills sM through setsMi; scheme 0 again gets three entries.
        /// </summary>
        public static ResultRecordEx Set_sM(this ResultRecordEx value)
        {
            var total = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == value.shema);
            value.count = total.count;
            int N = value.shema == 0 ? 3 : value.count;
            for (int i = 0; i < N; i++)
            {
                value.sM[i] = value.setsMi(i);
            }
            return value;
        }
        /// <summary>
        /// Writes the DBModel back into an lDBSettings, creating it with op1.num when null. Missing
        /// TV or IK slots are filled with new objects. TV fields are copied, then op1's IKs are
        /// rebuilt from its TV_IKs by SetIKS before the five IK blocks are written.
        /// </summary>
        public static lDBSettings ConvertBack(this lDBSettings Value, DBModel op1)
        {
            // An exception while creating a slot is caught and the slot left as it was; the fill
            // loops that follow retry every slot that is still null.
            if (Value == null)
            {
                Value = new lDBSettings(op1.num);
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        Value.lTVs[i] = new lTVSetttings();
                    }
                    catch { }
                }
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        Value.lIKs[i] = new lIKSettings();
                    }
                    catch { }
                }
            }
            // This second pass also covers a non-null Value with null slots, such as ones left
            // null by ConvertTolDBsettings after a failed read.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    if (Value.lTVs[i] == null) Value.lTVs[i] = new lTVSetttings();
                }
                catch { }
            }
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    if (Value.lIKs[i] == null) Value.lIKs[i] = new lIKSettings();
                }
                catch { }
            }

            for (int i = 0; i < 3; i++)
            {
                Value.lTVs[i].SI = op1.TVs[i].ShemNum.Value;
                Value.lTVs[i].frt = (UInt32)op1.TVs[i].frt.Value;
                Value.lTVs[i].cnt_dM = op1.TVs[i].cnt_dM.Value;
                Value.lTVs[i].cnt_dt = op1.TVs[i].cnt_dt.Value;
                Value.lTVs[i].cnt_Q = op1.TVs[i].cnt_Q.Value;
                Value.lTVs[i].cnt_t = op1.TVs[i].cnt_t.Value;
                Value.lTVs[i].dMmax = op1.TVs[i].dMmax.Value;
                Value.lTVs[i].dt_min = (float)op1.TVs[i].dt_min.Value;
                Value.lTVs[i].p_dogh = op1.TVs[i].p_dogh_base;
                // t_dogh is rounded to three decimals before it is stored as a float; e.g. 21.4567
                // becomes 21.457.
                Value.lTVs[i].t_dogh = (float)Math.Round(op1.TVs[i].t_dogh.Value, 3);
            }
            // SetIKS changes op1 itself, so the caller's model also ends up with its flat IKs
            // rebuilt from the TV_IKs.
            op1 = SetIKS(op1);
            // cnt_rev follows the same TreeCode rule as loading: trees 11, 12 and unlisted codes
            // store 1 or 0, while the _2 trees and 13 store the full IkParams_2 number.
            for (int i = 0; i < 5; i++)
            {
                Value.lIKs[i].activ_p = (UInt32)(op1.IKs[i].Activ_p.Value ? 1 : 0);
                Value.lIKs[i].class_pp = (UInt32)op1.IKs[i].Class_pp.Value;

                switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                {
                    case SchemeCodes.Code_TREE_11:
                    case SchemeCodes.Code_TREE_12:
                        Value.lIKs[i].cnt_rev = (UInt32)(op1.IKs[i].cnt_rev.Value ? 1 : 0);
                        break;
                    case SchemeCodes.Code_TREE_12_2:
                    case SchemeCodes.Code_TREE_11_2:
                    case SchemeCodes.Code_TREE_13:
                        Value.lIKs[i].cnt_rev = (op1.IKs[i] as IkParams_2).cnt_rev.Value;
                        break;
                    default:
                        Value.lIKs[i].cnt_rev = (UInt32)(op1.IKs[i].cnt_rev.Value ? 1 : 0);
                        break;
                }

                Value.lIKs[i].cnt_V = (UInt32)op1.IKs[i].Cnt_V.Value;
                Value.lIKs[i].Pdog = (float)(op1.IKs[i].Pdog_base);
                Value.lIKs[i].Pmax = (float)(op1.IKs[i].Pmax_base);

                Value.lIKs[i].pwr_pp = (UInt32)op1.IKs[i].pwr_pp.Value;
                Value.lIKs[i].t = (float)op1.IKs[i].t.Value;
                Value.lIKs[i].Totc = op1.IKs[i].Totc.Value;
                Value.lIKs[i].type_pp = op1.IKs[i].Type_pp.Value;
                Value.lIKs[i].Vdog = (float)op1.IKs[i].Vdog.Value;
                Value.lIKs[i].ves = (float)op1.IKs[i].ves.Value;
                Value.lIKs[i].Vmax = (float)op1.IKs[i].Vmax.Value;
                Value.lIKs[i].Vmin = (float)op1.IKs[i].Vmin.Value;
            }
            return Value;
        }
        /// <summary>
        /// Builds the print copy of a DBModel. Besides the flat lIKs, it gives each TV its number
        /// and its own TVIKs array holding every TV_IK. When op1.isMKS is set, pressures in the TV
        /// and TV_IK entries are divided by 0.0980665 before rounding.
        /// </summary>
        public static lDBSettings_print ConvertBack(lDBSettings_print Value, DBModel op1)
        {
            if (Value == null)
            {

                Value = new lDBSettings_print(op1.num);
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        Value.lTVs[i] = new lTVSetttings_print();
                    }
                    catch { }
                }
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        Value.lIKs[i] = new lIKSettings();
                    }
                    catch { }
                }
            }


            {
                for (int i = 0; i < 3; i++)
                {
                    Value.lTVs[i].num = op1.TVs[i].num;
                    Value.lTVs[i].tvnum = op1.TVs[i].num;

                    Value.lTVs[i].SI = op1.TVs[i].ShemNum.Value;
                    Value.lTVs[i].frt = (UInt32)op1.TVs[i].frt.Value;

                    Value.lTVs[i].cnt_dM = op1.TVs[i].cnt_dM.Value;
                    Value.lTVs[i].cnt_dt = op1.TVs[i].cnt_dt.Value;
                    Value.lTVs[i].cnt_Q = op1.TVs[i].cnt_Q.Value;
                    Value.lTVs[i].cnt_t = op1.TVs[i].cnt_t.Value;
                    Value.lTVs[i].dMmax = op1.TVs[i].dMmax.Value;
                    Value.lTVs[i].dt_min = (float)op1.TVs[i].dt_min.Value;
                    // Example: with isMKS a p_dogh_base of 1.0 gives 1.0 / 0.0980665 ≈ 10.197.
                    // Without it the value is only rounded to three decimals.
                    if (op1.isMKS) Value.lTVs[i].p_dogh = (float)Math.Round(op1.TVs[i].p_dogh_base / 0.0980665f, 3);
                    else Value.lTVs[i].p_dogh = (float)Math.Round(op1.TVs[i].p_dogh_base, 3);

                    Value.lTVs[i].t_dogh = (float)Math.Round(op1.TVs[i].t_dogh.Value, 3);


                    // A missing TVIKs array is created with three slots, so a TV with more than
                    // three TV_IKs would overrun it.
                    if (Value.lTVs[i].TVIKs == null)
                        Value.lTVs[i].TVIKs = new lIKSettings[3];
                    // Each slot is created on first use, and tvnum records which TV the entry
                    // belongs to.
                    for (int j = 0; j < op1.TVs[i].TV_IKs.Count(); j++)
                    {
                        if (Value.lTVs[i].TVIKs[j] == null) Value.lTVs[i].TVIKs[j] = new lIKSettings();

                        Value.lTVs[i].TVIKs[j].num = op1.TVs[i].TV_IKs[j].NUM;
                        Value.lTVs[i].TVIKs[j].tvnum = op1.TVs[i].num;
                        Value.lTVs[i].TVIKs[j].activ_p = (UInt32)(op1.TVs[i].TV_IKs[j].Activ_p.Value ? 1 : 0);
                        Value.lTVs[i].TVIKs[j].class_pp = (UInt32)op1.TVs[i].TV_IKs[j].Class_pp.Value;

                        switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                        {
                            case SchemeCodes.Code_TREE_11:
                            case SchemeCodes.Code_TREE_12:
                                Value.lTVs[i].TVIKs[j].cnt_rev = (UInt32)(op1.TVs[i].TV_IKs[j].cnt_rev.Value ? 1 : 0);
                                break;
                            case SchemeCodes.Code_TREE_12_2:
                            case SchemeCodes.Code_TREE_11_2:
                            case SchemeCodes.Code_TREE_13:
                                Value.lTVs[i].TVIKs[j].cnt_rev = (op1.TVs[i].TV_IKs[j] as IkParams_2).cnt_rev.Value;
                                break;
                            default:
                                Value.lTVs[i].TVIKs[j].cnt_rev = (UInt32)(op1.TVs[i].TV_IKs[j].cnt_rev.Value ? 1 : 0);
                                break;
                        }
                        Value.lTVs[i].TVIKs[j].cnt_V = (UInt32)op1.TVs[i].TV_IKs[j].Cnt_V.Value;

                        if (op1.isMKS) Value.lTVs[i].TVIKs[j].Pdog = (float)Math.Round(op1.TVs[i].TV_IKs[j].Pdog_base / 0.0980665f, 3);
                        else Value.lTVs[i].TVIKs[j].Pdog = (float)Math.Round(op1.TVs[i].TV_IKs[j].Pdog_base, 3);

                        if (op1.isMKS) Value.lTVs[i].TVIKs[j].Pmax = (float)Math.Round(op1.TVs[i].TV_IKs[j].Pmax_base / 0.0980665f, 3);
                        else Value.lTVs[i].TVIKs[j].Pmax = (float)Math.Round(op1.TVs[i].TV_IKs[j].Pmax_base, 3);

                        Value.lTVs[i].TVIKs[j].pwr_pp = (UInt32)op1.TVs[i].TV_IKs[j].pwr_pp.Value;
                        Value.lTVs[i].TVIKs[j].t = (float)op1.TVs[i].TV_IKs[j].t.Value;
                        Value.lTVs[i].TVIKs[j].Totc = op1.TVs[i].TV_IKs[j].Totc.Value;
                        Value.lTVs[i].TVIKs[j].type_pp = op1.TVs[i].TV_IKs[j].Type_pp.Value;
                        Value.lTVs[i].TVIKs[j].Vdog = (float)op1.TVs[i].TV_IKs[j].Vdog.Value;
                        Value.lTVs[i].TVIKs[j].ves = (float)op1.TVs[i].TV_IKs[j].ves.Value;
                        Value.lTVs[i].TVIKs[j].Vmax = (float)op1.TVs[i].TV_IKs[j].Vmax.Value;
                        Value.lTVs[i].TVIKs[j].Vmin = (float)op1.TVs[i].TV_IKs[j].Vmin.Value;
                    }
                }
                // Flat IKs are rebuilt from TV_IKs as in the lDBSettings ConvertBack, which also
                // changes the caller's op1.
                op1 = SetIKS(op1);
                for (int i = 0; i < 5; i++)
                {
                    Value.lIKs[i].activ_p = (UInt32)(op1.IKs[i].Activ_p.Value ? 1 : 0);
                    Value.lIKs[i].class_pp = (UInt32)op1.IKs[i].Class_pp.Value;

                    switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                    {
                        case SchemeCodes.Code_TREE_11:
                        case SchemeCodes.Code_TREE_12:
                            Value.lIKs[i].cnt_rev = (UInt32)(op1.IKs[i].cnt_rev.Value ? 1 : 0);
                            break;
                        case SchemeCodes.Code_TREE_12_2:
                        case SchemeCodes.Code_TREE_11_2:
                        case SchemeCodes.Code_TREE_13:
                            Value.lIKs[i].cnt_rev = (op1.IKs[i] as IkParams_2).cnt_rev.Value;
                            break;
                        default:
                            Value.lIKs[i].cnt_rev = (UInt32)(op1.IKs[i].cnt_rev.Value ? 1 : 0);
                            break;
                    }

                    Value.lIKs[i].cnt_V = (UInt32)op1.IKs[i].Cnt_V.Value;
                    // The flat lIKs take Pdog and Pmax as stored, without the isMKS division
                    // applied to the per-TV entries above.
                    Value.lIKs[i].Pdog = (float)(op1.IKs[i].Pdog_base);
                    Value.lIKs[i].Pmax = (float)(op1.IKs[i].Pmax_base);

                    Value.lIKs[i].pwr_pp = (UInt32)op1.IKs[i].pwr_pp.Value;
                    Value.lIKs[i].t = (float)op1.IKs[i].t.Value;
                    Value.lIKs[i].Totc = op1.IKs[i].Totc.Value;
                    Value.lIKs[i].type_pp = op1.IKs[i].Type_pp.Value;
                    Value.lIKs[i].Vdog = (float)op1.IKs[i].Vdog.Value;
                    Value.lIKs[i].ves = (float)op1.IKs[i].ves.Value;
                    Value.lIKs[i].Vmax = (float)op1.IKs[i].Vmax.Value;
                    Value.lIKs[i].Vmin = (float)op1.IKs[i].Vmin.Value;
                }
            }
            return Value;
        }

        /// <summary>
        /// Splits a database settings buffer into three 40-byte TV blocks at 0, 40 and 80, then
        /// five interleaved IK blocks from 120. A block whose read throws is stored as null, and
        /// ConvertBack later replaces it with a new empty object.
        /// </summary>
        public static lDBSettings ConvertTolDBsettings(byte[] value, int num)
        {
            lDBSettings Value = new lDBSettings(num);
            int offset;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // TV numbers are 0-based here (num = i), while IK numbers below are 1-based (i
                    // + 1).
                    Value.lTVs[i] = ConvertTolTVsettings(value, 40 * i, i);
                }
                catch
                {
                    Value.lTVs[i] = null;
                }
            }
            // The IK area begins right after the three 40-byte TV blocks (3 * 40 = 120).
            offset = 120;
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // IK fields are interleaved: field k of IK i is at 120 + 4i + 20k. Example:
                    // class_pp (k = 1) of IK 2 is at 120 + 8 + 20 = 148. With 16 fields, the last
                    // value of IK 4 ends at byte 440.
                    Value.lIKs[i] = ConvertTolIKsettings(value, offset, i + 1);
                    offset += 4;
                }
                catch
                {
                    Value.lIKs[i] = null;
                }
            }
            return Value;
        }

        /// <summary>
        /// Reads one contiguous 40-byte TV block: six UInt32 fields (SI, frt, cnt_t, cnt_dt, cnt_Q,
        /// cnt_dM) followed by four Singles (dMmax, t_dogh, p_dogh, dt_min).
        /// </summary>
        public static lTVSetttings ConvertTolTVsettings(byte[] value, int offset, int num)
        {

            lTVSetttings Value = new lTVSetttings();
            int localoffset = offset;
            Value.num = num;
            //Назначение ПАРАМЕТРА            ТИП ДАННЫХ              Размер данных (IN_SIZE)
            Value.SI = BitConverter.ToUInt32(value, localoffset);
            localoffset += 4;

            Value.frt = BitConverter.ToUInt32(value, localoffset);
            localoffset += 4;

            Value.cnt_t = BitConverter.ToUInt32(value, localoffset);
            localoffset += 4;
            Value.cnt_dt = BitConverter.ToUInt32(value, localoffset);
            localoffset += 4;
            Value.cnt_Q = BitConverter.ToUInt32(value, localoffset);
            localoffset += 4;
            Value.cnt_dM = BitConverter.ToUInt32(value, localoffset);
            localoffset += 4;
            Value.dMmax = BitConverter.ToSingle(value, localoffset);
            localoffset += 4;
            Value.t_dogh = BitConverter.ToSingle(value, localoffset);
            localoffset += 4;
            Value.p_dogh = BitConverter.ToSingle(value, localoffset);
            localoffset += 4;
            Value.dt_min = BitConverter.ToSingle(value, localoffset);
            return Value;
        }
        /// <summary>
        /// Reads one IK's 16 values from the interleaved area. Each step of 20 bytes jumps over the
        /// same field of the other four IKs, so offset must already include this IK's 4i shift.
        /// </summary>
        public static lIKSettings ConvertTolIKsettings(byte[] value, int offset, int num)
        {

            lIKSettings Value = new lIKSettings();
            int localoffset = offset;
            Value.num = num;
            Value.type_pp = BitConverter.ToUInt32(value, localoffset);
            // The types alternate between UInt32 and Single according to each field; reading one
            // with the wrong converter would reinterpret its bits.
            localoffset += 20; //- 0 180/200

            Value.class_pp = BitConverter.ToUInt32(value, localoffset);
            localoffset += 20; //- 0 200/220 2 200/220

            Value.ves = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0

            Value.Gmin = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0

            Value.Gmax = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0

            Value.cnt_V = BitConverter.ToUInt32(value, localoffset);
            localoffset += 20; //- 0 260...280

            Value.Vmax = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0

            Value.Vmin = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0

            Value.Vdog = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0 300...320 4 300...320

            Value.Totc = BitConverter.ToUInt32(value, localoffset);
            localoffset += 20; //- 0

            Value.t = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0            

            Value.Pdog = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0 340...360 6 340...360

            Value.activ_p = BitConverter.ToUInt32(value, localoffset);
            localoffset += 20; //- 0

            Value.Pmax = BitConverter.ToSingle(value, localoffset);
            localoffset += 20; //- 0

            Value.cnt_rev = BitConverter.ToUInt32(value, localoffset);
            localoffset += 20; //- 0

            Value.pwr_pp = BitConverter.ToUInt32(value, localoffset);//- 0
            return Value;
        }

        /// <summary>
        /// Adds a current-results buffer onto the record without time counters. Q is a Single at
        /// 4i, Qc at 12 + 4i, then each channel's M values follow consecutively, with each V 20
        /// bytes after its M.
        /// </summary>
        public static ResultArhive ConvertAddCurrentRes(this ResultArhive value1, byte[] value)
        {
            int offset = 0;
            // Q/Qc come first here, starting at byte 0.
            for (int i = 0; i < 3; i++)
            {
                value1.Arch[i].Q += BitConverter.ToSingle(value, offset);
                value1.Arch[i].Qc += BitConverter.ToSingle(value, offset + 12);
                offset += 4;
            }
            // offset continues from where the Q loop left it, and each channel's count again comes
            // from the scheme table by shema.
            for (int i = 0; i < 3; i++)
            {
                var total = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == value1.Arch[i].shema);
                value1.Arch[i].count = total.count;
                for (int j = 0; j < total.count; j++)
                {
                    value1.Arch[i].M[j] += BitConverter.ToSingle(value, offset);
                    value1.Arch[i].V[j] += BitConverter.ToSingle(value, offset + 5 * 4);
                    offset += 4;
                }
            }
            return value1;
        }
        /// <summary>
        /// Like convertarraytoAddHourResult for the time counters at 48, 60 and 72 (+ 4i), but Q is
        /// taken from the fixed position 148, and M/V reading continues from where the Q loop
        /// leaves offset.
        /// </summary>
        public static ResultArhive ConvertAddCurrentRes_2(this ResultArhive value1, byte[] value)
        {
            int offset = 0;
            offset = 48;
            for (int i = 0; i < 3; i++)
            {
                value1.Arch[i].Tnr += BitConverter.ToUInt32(value, offset);
                value1.Arch[i].Tos += BitConverter.ToUInt32(value, offset + 12);
                var timeos_1 = offset + 12;
                value1.Arch[i].Tns += BitConverter.ToUInt32(value, offset + 24);
                var timens = offset + 24;

                offset += 4;
            }
            // Q starts at the absolute position 148 instead of following on from the counter
            // offsets, so channel i's Q is at 148 + 4i and its Qc at 160 + 4i.
            offset = 148;

            for (int i = 0; i < 3; i++)
            {
                value1.Arch[i].Q += BitConverter.ToSingle(value, offset);
                value1.Arch[i].Qc += BitConverter.ToSingle(value, offset + 12);
                offset += 4;
            }

            // Channels are again laid end to end with V five floats after M, and each count needs
            // a shema that the scheme table knows.
            for (int i = 0; i < 3; i++)
            {
                var total = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == value1.Arch[i].shema);
                value1.Arch[i].count = total.count;
                for (int j = 0; j < total.count; j++)
                {
                    value1.Arch[i].M[j] += BitConverter.ToSingle(value, offset);
                    value1.Arch[i].V[j] += BitConverter.ToSingle(value, offset + 4 * 5);
                    offset += 4;
                }
            }
            return value1;
        }
    }
}
