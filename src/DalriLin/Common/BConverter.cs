using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections;
using System.Globalization;
using DalriLin.Common;



namespace DalriLin.Common
{
    public static class BConverter
    {
    #region Матрица
        public const ushort settingsFirstPartWorkMode = 0; //uint
        /// <summary>
        /// These evaluate to 12, 16, 20, 24 and 28, the same offsets getcurentDtime adds for
        /// minute, hour, day, month and year.
        /// </summary>
        public const ushort settingsFirstPartСurenttimeMin = 4+8; //byte
        public const ushort settingsFirstPartСurenttimeHours = 5 + 11; //byte
        public const ushort settingsFirstPartСurenttimeDays = 6 + 14; //byte
        public const ushort settingsFirstPartСurenttimeMonths = 6 + 18; //byte
        public const ushort settingsFirstPartСurenttimeYears = 7 + 21; //byte
        #endregion
        /// <summary>
        /// Коэффициент преобразования кПа(килопаскаль) в кгс/см2  (килограмм сила на квадратный сантиметр)
        /// </summary>
        public const float _convertPpartam = 0.0980665f;
        public const float _convertQpartam = 0.238846f;
        #region SetBit
        /// <summary>
        /// The set_ bit.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="bit">The bit.</param>
        /// <returns>The <see cref="uint"/>.</returns>
        public static uint SetBit(uint val, int pos, bool bit)
        {
            // Clears bit pos, then ORs in the new value; other bits are unchanged. E.g.
            // SetBit(0b1010, 1, false) = 0b1000. The shift count is taken modulo 32.
            uint holder = Convert.ToUInt32(bit);
            holder <<= pos;
            // << binds tighter than ^, so the mask is all ones except bit pos.
            uint mask = uint.MaxValue ^ Convert.ToUInt32(1) << pos;
            return (val & mask) | holder;
        }
        /// <summary>
        /// The set_ bit.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="bit">The bit.</param>
        /// <param name="borderMask">The border mask.</param>
        /// <returns>The <see cref="uint"/>.</returns>
        public static uint SetBit(uint val, int pos, bool bit, uint borderMask)
        {
            // borderMask is applied after the bit is set, so bits outside it end up cleared even
            // when pos lies outside the mask.
            return SetBit(val, pos, bit) & borderMask;
        }
        /// <summary>
        /// The set_ bit.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="bit">The bit.</param>
        /// <returns>The <see cref="uint"/>.</returns>
        public static uint Set_Bit(this uint val, int pos, bool bit)
        {
            // Same as SetBit, as an extension on uint.
            uint holder = Convert.ToUInt32(bit);
            holder <<= pos;
            uint mask = uint.MaxValue ^ Convert.ToUInt32(1) << pos;
            return (val & mask) | holder;
        }

        /// <summary>
        /// The set_ bit.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="bit">The bit.</param>
        /// <param name="borderMask">The border mask.</param>
        /// <returns>The <see cref="uint"/>.</returns>
        public static uint Set_Bit(this uint val, int pos, bool bit, uint borderMask)
        {
            return Set_Bit(val, pos, bit) & borderMask;
        }

        #endregion

        #region GetBit

        /// <summary>
        /// The get_ bit.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="pos">The pos.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool GetBit(uint val, int pos)
        {
            // For pos 31 the int mask sign-extends when widened, but val is widened without sign,
            // so a set bit 31 still gives a positive result.
            return 0 < ((long)val & (1 << pos));
        }

        /// <summary>
        /// The get_ bit.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="pos">The pos.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool Get_Bit(this uint val, int pos)
        {
            return 0 < ((long)val & (1 << pos));
        }

        #endregion
        /// <summary>
        /// The convert to fuzzy frog binary.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public static string ConvertToFuzzyFrogBinary(uint input)
        {
            // Pads the binary form to 8, 12, 14 or 32 digits, whichever first fits. E.g. 5 →
            // "00000101"; 0x1FF (9 digits) → "000111111111".
            int outLen = 8;

            // For any uint both strings have equal length, so z_znak is 0 and the padded string is
            // returned unchanged.
            int z_znak = input.ToString("d8").Length - System.Math.Abs(input).ToString("d8").Length;

            string str = Convert.ToString(input, 2);
            string z32 = "00000000000000000000000000000000";
            string z14 = "00000000000000";
            string z12 = "000000000000";
            string z8 = "00000000";
            string iputbinstr = z8;
            if (str.Length > 8)
            {
                if (str.Length > 12)
                {
                    if (str.Length > 14)
                    {
                        outLen = 32;
                        iputbinstr = z32.Substring(0, outLen - str.Length) + str;
                    }
                    else
                    {
                        outLen = 14;
                        iputbinstr = z14.Substring(0, outLen - str.Length) + str;
                    }

                }
                else
                {
                    outLen = 12;
                    iputbinstr = z12.Substring(0, outLen - str.Length) + str;
                }

            }
            else
            {
                iputbinstr = z8.Substring(0, outLen - str.Length) + str;
            }
            return ("1").Substring(0, z_znak) + iputbinstr.Substring(z_znak, outLen - z_znak);
        }


        /// <summary>
        /// The convert to fuzzy frog binary.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="len">The len.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public static string ConvertToFuzzyFrogBinary(uint input, uint len)
        {
            // Pads to len digits when the binary form fits. Otherwise it uses the 12/14/32 steps.
            // E.g. (5, 4) → "0101"; (5, 2) → 12 digits.
            int outLen = (int)len;

            int z_znak = input.ToString("d8").Length - System.Math.Abs(input).ToString("d8").Length;

            string str = Convert.ToString(input, 2);
            string z32 = "00000000000000000000000000000000";
            string z14 = "00000000000000";
            string z12 = "000000000000";
            string z_ = "";
            for (int i = 0; i < len; i++)
                z_ += "0";
            string z8 = z_;
            string iputbinstr = z8;
            if (str.Length > len)
            {
                if (str.Length > 12)
                {
                    if (str.Length > 14)
                    {
                        outLen = 32;
                        iputbinstr = z32.Substring(0, outLen - str.Length) + str;
                    }
                    else
                    {
                        outLen = 14;
                        iputbinstr = z14.Substring(0, outLen - str.Length) + str;
                    }

                }
                else
                {
                    outLen = 12;
                    iputbinstr = z12.Substring(0, outLen - str.Length) + str;
                }

            }
            else
            {
                iputbinstr = z8.Substring(0, outLen - str.Length) + str;
            }
            return ("1").Substring(0, z_znak) + iputbinstr.Substring(z_znak, outLen - z_znak);
        }

        /// <summary>
        /// The getbit list.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="len">The len.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public static string GetbitList(uint value, int len)
        {

            // Returns the lowest len bits, most significant first. E.g. (5, 4) → "0101". len must
            // be 0 to 32.
            var eitherwayup = BitConverter.GetBytes(value);

            var bits = new BitArray(eitherwayup);
            var boolarr = new bool[bits.Count];
            bits.CopyTo(boolarr, 0);

            var strings = boolarr.Select(bit => (byte)(bit ? 1 : 0)).ToArray();

            string strout = "";
            for (int i = len - 1; i >= 0; i--)
                strout += strings[i].ToString();
            return strout;
        }

        /// <summary>
        /// The getbits.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="bits">The bits.</param>
        public static void Getbits(uint value, out bool[] bits)
        {

            // Always yields 32 entries; index i holds bit i of the value on little-endian hosts.
            byte[] eitherwayup = BitConverter.GetBytes(value);

            BitArray _bits = new BitArray(eitherwayup);
            bits = new bool[_bits.Count];
            _bits.CopyTo(bits, 0);

        }

        /// <summary>
        /// The byte to bool array.
        /// </summary>
        /// <param name="byteelement">The byteelement.</param>
        /// <param name="bitcount">The bitcount.</param>
        /// <returns>The <see cref="bool[]"/>.</returns>
        public static bool[] ByteToBoolArray(uint byteelement, int bitcount)
        {
            // Index i holds bit i, least significant first. E.g. (6, 3) → [false, true, true].
            bool[] bitarray = new bool[bitcount];
            uint byteEl = 0;

            for (int i = 0; i < bitcount; i++)
            {
                byteEl = byteelement;
                byteEl >>= i;
                byteEl &= 1;

                if (byteEl == 1)
                    bitarray[i] = true;
                else
                    bitarray[i] = false;
            }
            return bitarray;
        }


        /// <summary>
        /// The hasff.
        /// </summary>
        /// <param name="hdate">The hdate.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool hasFF(byte[] hdate)
        {
            // True only when the first 8 bytes are all 0xFF. Null or shorter arrays give false;
            // bytes past the eighth are ignored.
            int count = 0;

            if (hdate == null)
                return false;

            if (hdate.Length < 8)
                return false;

            for (int i = 0; i < 8; i++)
                if (hdate[i] == 0xFF)
                    count++;
            if (count == 8)
                return true;
            return false;
        }

        /// <summary>
        /// The has ff.
        /// </summary>
        /// <param name="hdate">The hdate.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool HasFF(this byte[] hdate)
        {
            // Checks the whole array, so an empty array gives true (0 matches out of 0).
            int count = 0;

            if (hdate == null)
                return false;
            for (int i = 0; i < hdate.Count(); i++)
                if (hdate[i] == 0xFF)
                    count++;
            if (count == hdate.Count())
                return true;
            return false;
        }

        /// <summary>
        /// The haszero.
        /// </summary>
        /// <param name="hdate">The hdate.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool hasZero(byte[] hdate)
        {
            // Same rule as hasFF, for zero bytes.
            int count = 0;

            if (hdate == null)
                return false;

            if (hdate.Length < 8)
                return false;

            for (int i = 0; i < 8; i++)
                if (hdate[i] == 0)
                    count++;
            if (count == 8)
                return true;
            return false;
        }

        /// <summary>
        /// The getcurentdtime.
        /// </summary>
        /// <param name="_bytearray">The _bytearray.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime getcurentDtime(byte[] _bytearray, int offset)
        {
            var _datet = new DateTime(3000, 1, 1, 1, 0, 0);
            try
            {

                // 16-bit fields 4 bytes apart: seconds +8, minute +12, hour +16, day +20, month
                // +24 (zero-based, hence +1), year +28 (counted from 1900). E.g. year 120 and
                // month 0 give January 2020. Any failure is rethrown as a plain Exception carrying
                // only the message.
                _datet = new DateTime(BitConverter.ToUInt16(_bytearray, offset + 28) + 1900,
                                          BitConverter.ToUInt16(_bytearray, offset + 24) + 1,
                                          BitConverter.ToUInt16(_bytearray, offset + 20),
                                          BitConverter.ToUInt16(_bytearray, offset + 16),
                                          BitConverter.ToUInt16(_bytearray, offset + 12),
                                          BitConverter.ToUInt16(_bytearray, offset + 8));

                return _datet;

            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
        }
        /// <summary>
        /// The getcurentdtime 1.
        /// </summary>
        /// <param name="_bytearray">The _bytearray.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime getcurentDtime1(byte[] _bytearray, int offset)
        {
            var _datet = new DateTime(3000, 1, 1, 1, 0, 0);
            try
            {

                // 32-bit fields: seconds at offset, then minute +4, hour +8, day +12, month +16,
                // year +20. Month and year are used as stored.
                _datet = new DateTime((int)BitConverter.ToUInt32(_bytearray, offset + 4 + 16),
                                          (int)BitConverter.ToUInt32(_bytearray, offset + 4 + 12),
                                          (int)BitConverter.ToUInt32(_bytearray, offset + 4 + 8),
                                          (int)BitConverter.ToUInt32(_bytearray, offset + 4 + 4),
                                          (int)BitConverter.ToUInt32(_bytearray, offset + 4 + 0),
                                          (int)BitConverter.ToUInt32(_bytearray, offset + 0));


                return _datet;

            }

            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
        }

        /// <summary>
        /// The getdtime.
        /// </summary>
        /// <param name="_bytearray">The _bytearray.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime getDtime(byte[] _bytearray, int offset)
        {
            var _datet = new DateTime(3000, 1, 1, 1, 0, 0);
            try
            {
                // 8-byte layout: 16-bit year, then one byte each for month, day, hour and minute,
                // then 16-bit seconds.
                _datet = new DateTime(BitConverter.ToUInt16(_bytearray, offset),
                                         _bytearray[offset + 2],
                                         _bytearray[offset + 3],
                                         _bytearray[offset + 4],
                                         _bytearray[offset + 5],
                                         BitConverter.ToUInt16(_bytearray, offset + 6));
                return _datet;
            }

            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }

        }

        /// <summary>
        /// The getd time_2.
        /// </summary>
        /// <param name="_bytearray">The _bytearray.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime getDtime_2(byte[] _bytearray, int offset)
        {

            // Same layout as getDtime, but any failure returns the current local time truncated to
            // whole seconds instead of throwing.
            var _beginDate = DateTime.Now;
            var _datet = new DateTime(3000, 1, 1, 1, 0, 0);

            try
            {

                _datet = new DateTime(BitConverter.ToUInt16(_bytearray, offset),
                                          _bytearray[offset + 2],
                                          _bytearray[offset + 3],
                                          _bytearray[offset + 4],
                                          _bytearray[offset + 5],
                                          BitConverter.ToUInt16(_bytearray, offset + 6));

                return _datet;
            }
            catch
            {

                _datet = new DateTime(_beginDate.Year,
                                          _beginDate.Month,
                                          _beginDate.Day,
                                          _beginDate.Hour,
                                          _beginDate.Minute,
                                          _beginDate.Second);

                return _datet;
            }
        }


        /// <summary>
        /// The is equals.
        /// </summary>
        /// <param name="Udate">The udate.</param>
        /// <param name="num">The num.</param>
        /// <returns>The <see cref="int"/>.</returns>
        public static int isEquals(uint Udate, uint num)
        {
            // Both values are read as decimal DDHHMM. The first differing field decides, checked
            // minutes first, then hours, then day. Digits above the sixth are ignored. E.g. Udate
            // 150930, num 150945 → 1.
            uint _Udate = Udate;
            uint _num = num;

            uint _UdateMin = _Udate - (_Udate / 100) * 100;
            uint _numMin = _num - (_num / 100) * 100;
            if (_numMin > _UdateMin)
                return 1;
            if (_numMin < _UdateMin)
                return -1;

            _Udate /= 100;
            _num /= 100;

            uint _UdateHour = _Udate - (_Udate / 100) * 100;
            uint _numHour = _num - (_num / 100) * 100;
            if (_numHour > _UdateHour)
                return 1;
            if (_numHour < _UdateHour)
                return -1;




            _Udate /= 100;
            _num /= 100;

            uint _UdateDay = _Udate - (_Udate / 100) * 100;
            uint _numDay = _num - (_num / 100) * 100;
            if (_numDay > _UdateDay)
                return 1;
            if (_numDay < _UdateDay)
                return -1;
            return 0;
        }

        /// <summary>
        /// The to observable collection.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>The <see cref="ObservableCollection{T}"/>.</returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            var observable = new ObservableCollection<T>();
            foreach (var item in enumerable)
            {
                observable.Add(item);
            }
            return observable;
        }

        /// <summary>
        /// The to r observable collection.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>The <see cref="ReadOnlyObservableCollection{T}"/>.</returns>
        public static ReadOnlyObservableCollection<T> ToRObservableCollection<T>(ObservableCollection<T> enumerable)
        {
            // Wraps the given collection without copying, so later changes to it show through the
            // read-only view.
            var observable = new ReadOnlyObservableCollection<T>(enumerable);
            return observable;
        }

        /// <summary>
        /// The to r observable collection.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>The <see cref="ReadOnlyObservableCollection{T}"/>.</returns>
        public static ReadOnlyObservableCollection<T> ToRObservableCollection<T>(IEnumerable<T> enumerable)
        {
            // Wraps a fresh copy, so the result does not follow later changes to the source.
            var observable = new ReadOnlyObservableCollection<T>(hToObservableCollection(enumerable));
            return observable;
        }

        /// <summary>
        /// The to r observable collection.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>The <see cref="ReadOnlyObservableCollection{T}"/>.</returns>
        public static ReadOnlyObservableCollection<T> ToRObservableCollection<T>(T[] enumerable)
        {
            var listcollestion = new ObservableCollection<T>();
            foreach (var item in enumerable)
            {
                listcollestion.Add(item);
            }
           
            // The array is copied twice; the result is detached from the array.
            var observable = new ReadOnlyObservableCollection<T>(hToObservableCollection(listcollestion));
            return observable;
        }
        /// <summary>
        /// The to observable collection.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>The <see cref="ObservableCollection{T}"/>.</returns>
        public static ObservableCollection<T> hToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            var observable = new ObservableCollection<T>();
            foreach (var item in enumerable)
            {
                observable.Add(item);
            }
            return observable;
        }

        /// <summary>
        /// The clone 4.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>The <see cref="Stack{T}"/>.</returns>
        public static Stack<T> Clone4<T>(this Stack<T> original)
        {
            // Stack.CopyTo writes the top first and the Stack constructor pushes in array order,
            // so reversing keeps the same top. E.g. pushed 1, 2, 3 → [3, 2, 1] → [1, 2, 3] → top
            // 3. Items are not cloned.
            var arr = new T[original.Count];
            original.CopyTo(arr, 0);
            Array.Reverse(arr);
            return new Stack<T>(arr);
        }

        /// <summary>
        /// The to uint.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <returns>The <see cref="uint"/>.</returns>
        public static uint toUint(this DateTime original)
        {
            // Whole seconds elapsed since a fixed base moment, rounded down. E.g. base + 90.7 s →
            // 90. fromUint maps back.
            DateTime structDate = new DateTime(1917, 11, 25, 17, 31, 44, 0);
            return (uint)Math.Floor((original - structDate).TotalSeconds);

        }
        /// <summary>
        /// The clear h ms m.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime ClearHMSm(this DateTime original)
        {
            int h = original.Hour;
            int m = original.Minute;
            int s = original.Second;
            int f = original.Millisecond;

            // Moves the value to the start of its day; ticks finer than a millisecond are not
            // removed.
            return original = original.AddHours(-1 * h).AddMinutes(-1 * m).AddSeconds(-1 * s).AddMilliseconds(-1 * f);
        }

        /// <summary>
        /// The from uint.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime fromUint(uint original)
        {
            var Date = new DateTime(1917, 11, 25, 17, 31, 44, 0);
            return Date.AddSeconds(original);
        }

        /// <summary>
        /// The from uint.
        /// </summary>
        /// <param name="Date">The date.</param>
        /// <param name="original">The original.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime FromUint(this DateTime Date, uint original)
        {
            // The instance it is called on is ignored; the result depends only on original.
            Date = new DateTime(1917, 11, 25, 17, 31, 44, 0);
            return Date.AddSeconds(original);
        }

        /// <summary>
        /// The bytetodatetime 1.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime bytetodatetime1(byte[] value, int offset)
        {
            try
            {
                // Bytes at offset hold month, day and hour; the year is always the current one. 29
                // February becomes the 28th, so the date can be built in any year.
                int y = DateTime.Now.Year;
                int m = value[offset + 0];
                int d = value[offset + 1];
                int h = value[offset + 2];
                if ((m == 2) && (d == 29))
                    d = 28;

                var dt = new DateTime(DateTime.Now.Year, m, d, h, 0, 0);
                return dt;
            }

            catch
            {
                // On failure returns the current date and hour with minutes and seconds zeroed,
                // using the same 29 February rule.
                int y = DateTime.Now.Year;
                int m = DateTime.Now.Month;
                int d = DateTime.Now.Day;
                int h = DateTime.Now.Hour;
                if ((m == 2) && (d == 29))
                    d = 28;

                var dt = new DateTime(DateTime.Now.Year, m, d, h, 0, 0);
                return dt;

            }
        }

        /// <summary>
        /// The _provider.
        /// </summary>
        static CultureInfo _provider = new CultureInfo("ru-RU", false);
    }
}
