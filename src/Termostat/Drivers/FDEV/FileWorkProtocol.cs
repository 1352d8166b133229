/*
 * Stands in for a metering device by reading and writing binary archive documents on disk behind
 * the IProtocol members. Open takes a numeric type code that selects the main document or a
 * numbered sibling file, and stores one shared BinaryReader or BinaryWriter. Close, called with a
 * code from the same group, releases it; some helpers wrap that pair themselves while others
 * expect the stream already open. Byte blocks taken at fixed offsets (an 8-byte header, then
 * 256-byte pages) are decoded into archive, current-value and event objects, with per-channel
 * value counts looked up in the application's schema table. Reads and writes update BusStatus,
 * HasError and ERRNO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;
using System.IO;
using SelbeMex.units;


namespace Termostat.Drivers.FDEV
{
    /// <summary>
    /// Every method shares the two stream fields below, so at most one reader and one writer are
    /// held at a time. Each Open must be matched by a Close of the same code group before the next
    /// Open of that kind, or the earlier stream reference is overwritten while still open.
    /// </summary>
    public class FileWorkProtocol : DalriLin.Common.BaseModel, IProtocol
    {
        /// <summary>
        /// считает кол-во регистров, содержащихся в архиве
        /// если 2 - BCD, если 4 - float
        /// </summary>
        public const int Register_Count = 2;
        /// <summary>
        /// Byte length of one archive page. ReadSheetOffset and GetSheetNOC place page n at 8 + n *
        /// 256, just past the 8-byte header, so page 3 starts at byte 776; SetFFSheet builds pages
        /// of the same length.
        /// </summary>
        public const int Sheet_COUNT = 256; // 4 +1 +1 +250
        /// <summary>
        /// Version words passed to BConverter.isEquals together with the header's version field in
        /// both ValidateDev overloads.
        /// </summary>
        const uint curentversion1 = 10118; //1.01.18 Прототип 
        const uint curentversion2 = 261218; //26.12.18 -Серия
        /// <summary>
        /// Device code the byte-array ValidateDev overload expects in the 32-bit word at offset1 +
        /// 4; only an exact match makes that overload return true.
        /// </summary>
        const uint StandartDevcode = 2880154539;
        /// <summary>
        /// Base names of the recreated default files. ReCreateDefFile appends an archive-type
        /// number with no separator, so type 2 yields CurrentDoc2, and the temporary variant yields
        /// CurrentDoc_tmp_2.
        /// </summary>
        public const string defaultfilename = "CurrentDoc";
        public const string default_tmp_filename = "CurrentDoc_tmp_";
        /// <summary>
        /// Folder created under the user's Personal folder; it holds WorkPlace, used by the
        /// ReCreateDefFile methods, and Save, used by CretePath.
        /// </summary>
        public const string defaultProgramName = "ПрамерТС-100_Мастер_2";
        public const  string defaultFolderName = "WorkPlace";
        public const string defaultFolderName_2 = "Save";

        /// <summary>
        /// Code page number handed to Encoding.GetEncoding when ReadString decodes text from a byte
        /// array.
        /// </summary>
        public const int RU_Encoding = 1251; // кирилица
        protected string _busStatus;
        protected IDev _Device;
        protected int _ERRNO;
        protected bool _haserror;
        protected string _ErrormodbusStatus;
        /// <summary>
        /// Shared streams written by Open and released by Close. They stay null until the first
        /// matching Open, so calling a reader- or writer-based method before it throws
        /// NullReferenceException.
        /// </summary>
        BinaryReader BinReader;
        BinaryWriter BinWriter;


        /// <summary>
        /// Text of the last operation: an open or close message, or the hex dump of bytes just read
        /// or written. Each set raises a property-change notification so bound views refresh.
        /// </summary>
        public string BusStatus
        {
            get
            {
                return _busStatus;
            }
            set
            {
                _busStatus = value;
                OnPropertyChanged(() => BusStatus);
            }
        }

        #region КОНСТАНТЫ
        public const int MAXTV = 3;
        public const int MAXIK = 5;
        const int _BD_ = 8;
        #endregion

        #region Получение пути к файлу   
        /// <summary>
        /// получение или создание пути, куда загружать файл
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>                                        
        public string CretePath(string path)
        {
            /* Path to documents */
            string DesktopPath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /* Path to program directory*/
            string mDesktopPath = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), defaultProgramName);

            // Builds the Personal folder, then the program folder, then Save beneath it, creating
            // each missing level. A null or empty path returns the Save folder; otherwise a
            // subfolder named by path is created if needed and returned, so path "A" gives Save\A.
            if (!Directory.Exists(mDesktopPath))
            {
                Directory.CreateDirectory(mDesktopPath);
            }
            string mDesktopPath2 = Path.Combine(mDesktopPath, defaultFolderName_2);
            if (!Directory.Exists(mDesktopPath2))
            {
                Directory.CreateDirectory(mDesktopPath2);
            }
            if (string.IsNullOrEmpty(path))
                return mDesktopPath2;
            else {
                // If path is rooted, Path.Combine returns path unchanged, so the folder created
                // and returned then lies outside Save.
                string mDesktopPath3 = Path.Combine(mDesktopPath2, path);
                if (!Directory.Exists(mDesktopPath3))
                {
                    Directory.CreateDirectory(mDesktopPath3);
                }
                return mDesktopPath3;
            }
        }
        #endregion

        #region Работа с файлами прошивки
        /// <summary>
        /// Leaves an empty file at defaultpath. An existing file is deleted first, and a failed
        /// delete returns false at once. File.Create is then tried, and tried once more if it
        /// throws; the result is false only when both attempts throw. Every ReCreateDefFile variant
        /// ends here.
        /// </summary>
        private bool workforfile(string defaultpath)
        {
            if (File.Exists(defaultpath))
            {
                try
                {
                    File.Delete(defaultpath);
                }
                catch
                {
                    return false;
                }

            }
            try
            {
                // File.Create gives a zero-length file; closing the stream at once releases the
                // handle so Open can reopen the file later.
                FileStream filestream = File.Create(defaultpath);
                filestream.Close();
                return true;

            }
            catch
            {
                try
                {
                    FileStream filestream2 = File.Create(defaultpath);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }
        #endregion
        #region Имплементация IProtocol

        /// <summary>
        /// Returns null for any arguments, so callers of this overload have to handle a null
        /// archive.
        /// </summary>
        public byte[] GetArhive(DateTime? begin, ushort TypeRequest, byte TypeArch)
        {
            return null;
        }
        #endregion

        #region BASE
        /// <summary>
        /// The translators are built first because convertarraytoNS and convertarraytoAdmEvents use
        /// them. The device is kept only for the FileV1, FileV2 or noConnect connection types. Any
        /// other type leaves Device null, and a later Open then throws when it reads the file name
        /// from Device.
        /// </summary>
        public FileWorkProtocol(IDev CurDev)
        {
            nsTranlator = new NSTarnslator();
            AETrnslator = new AdmEventsTrnslator();

            if (CurDev.CT == ConnectionType.FileV1 || CurDev.CT == ConnectionType.FileV2 || CurDev.CT == ConnectionType.noConnect)
            {
                if (Device != null)
                    Device.Dispose();
                Device = CurDev;
            }
            else
            {
                if (Device != null)
                    Device.Dispose();
                Device = null;
            }
        }
        public IDev Device
        {
            get
            {
                return _Device;
            }
            set
            {
                try
                {

                    _Device = value;
                }
                catch {


                }
            }
        }
        /// <summary>
        /// Status code: Open sets 1 when opening throws. Open, Close and the helpers that report a
        /// hex dump reset it to 0 on success.
        /// </summary>
        public int ERRNO
        {
            get { return _ERRNO; }
            set { _ERRNO = value; OnPropertyChanged(() => ERRNO); }
        }

        /// <summary>
        /// Set true only by Open's catch; cleared by the same successful operations that reset
        /// ERRNO.
        /// </summary>
        public bool HasError
        {
            get { return _haserror; }
            set { _haserror = value; OnPropertyChanged(() => HasError); }
        }
        public string ErrorModBusStatus
        {
            get { return _ErrormodbusStatus; }
            set
            {
                _ErrormodbusStatus = value;
                OnPropertyChanged(() => ErrorModBusStatus);
            }
        }

        /// <summary>
        /// Mirrors Open's code groups: 0, 2 and 100-107 close the reader, 1 and 10-17 close the
        /// writer, and any other code closes nothing. The status is reset and true is returned in
        /// every case, but a code whose stream field is still null throws NullReferenceException.
        /// </summary>
        public bool Close(int type)
        {
            switch (type)
            {
                case 0:
                case 2:
                case 100:
                case 101:
                case 102:
                case 103:
                case 104:
                case 105:
                case 106:
                case 107:
                    // Closing the BinaryReader or BinaryWriter also closes the FileStream it
                    // wraps, freeing the file for the next Open.
                    BinReader.Close();
                    break;
                case 1:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                    BinWriter.Close();
                    break;
            }
            // Reached for every code, so the result is always true and any earlier error state is
            // cleared.
            BusStatus = "Документ закрыт";
            HasError = false;
            ERRNO = 0;
            return true;
        }

        /// <summary>
        /// Releases nothing; a stream left open by Open stays open until Close is called with its
        /// code.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Live-device archive requests have no file counterpart here and throw
        /// NotSupportedException.
        /// </summary>
        public byte[] GetArhive(ushort TypeRequest, byte TypeArch, byte Channel, byte[] DateTime)
        {
            throw new NotSupportedException();
        }

        public byte[] GetArhiveNOC(ushort TypeRequest, byte TypeArch, byte Channel, byte[] DateTime)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region Команды движения по файлу Find..

        /// <summary>
        /// поиск количества 
        /// </summary>
        /// <param name="beginborder"></param>
        /// <param name="endborder"></param>
        /// <param name="Len"></param>
        /// <param name="arhtype"></param>
        /// <returns></returns>
        public int FindCount(int beginborder, int endborder, int Len, int arhtype)
        {
            // Runs Find with command 2, so the result is Find's PhantomCount; arhtype is passed on
            // as the Open and Close type code for the scan.
            return Find(beginborder, endborder, Len, 2, arhtype);
        }

        /// <summary>
        /// Reads from the reader's current position and advances it, so consecutive calls walk the
        /// file; the reader must already be open. Near the end of the file ReadBytes returns a
        /// shorter array, and an empty one at the end.
        /// </summary>
        public byte[] GetNextByteMassive(int Size)
        {
            byte[] res = BinReader.ReadBytes(Size);
            // BitConverter.ToString gives dash-separated hex, e.g. bytes 0A FF become "0A-FF"; the
            // whole block goes into the status text.
            BusStatus = "Считано <==  " + BitConverter.ToString(res);
            HasError = false;
            ERRNO = 0;
            return res;
        }
        #endregion

        #region Конвертация из потока в объект


        /// <summary>
        /// Decodes only the leading fields: the date at byte 0 via getDtime_2, a 32-bit db at 8,
        /// then three 16-bit shema words at 12, 14 and 16 and three frt words 6 bytes further at
        /// 18, 20 and 22. All three entries share the same date and db; for i = 1, shema comes from
        /// 14 and frt from 20.
        /// </summary>
        ResultArhive ReadShems_1(byte[] value)
        {
            ResultArhive res = new ResultArhive();
            DateTime dt = DalriLin.Common.BConverter.getDtime_2(value, 0);
            int Offset=8;
            
            uint db = BitConverter.ToUInt32(value, Offset);
            Offset += 4;
            int offsetfortemp = 6; //смещение для рабочей_9
            for (int i = 0; i < 3; i++)
            {
                res.Arch[i].DT = dt;
                res.Arch[i].db = (int)db;
                res.Arch[i].shema = BitConverter.ToUInt16(value, Offset);
                res.Arch[i].frt = BitConverter.ToUInt16(value, Offset + offsetfortemp);
                Offset += 2;
            }
            return res;
        }
        /// <summary>
        /// Schemas, date and db come from value1 first. When ConvertToSettings.CheckZeroSehems
        /// returns true for them, ConvertToSettings.ReadShems_1 is called with res and value4, and
        /// its result replaces res. The two ConvertToSettings converters that follow are called on
        /// that same object with value1 and value4 respectively, and it is returned.
        /// </summary>
        internal ResultArhive convertarraytoArhive_(byte[] value1, byte[] value4)
        {
            ResultArhive res = ReadShems_1(value1);
            if (DalriLin.Unit.ConvertToSettings.CheckZeroSehems(res))
            {
                res = DalriLin.Unit.ConvertToSettings.ReadShems_1(res, value4);
            }
           
            DalriLin.Unit.ConvertToSettings.convertarraytoResultArhive(res, value1); // здесь получили схемы из-первого файла!!! 
            DalriLin.Unit.ConvertToSettings.convertarraytoAddHourResult(res, value4);
            return res;
        }

        /// <summary>
        /// Opens the main document with code 0, reads two register blocks through
        /// ReadBytesMassive_not_reopen (byte offset 8 + register * 2) and joins them. For num 0 the
        /// blocks cover bytes 200-319 and 320-639; for any other num, 684-803 and 804-1123. Both
        /// pairs are adjacent, so the result is one contiguous 440-byte span, or shorter if the
        /// file ends early.
        /// </summary>
        public byte[] ReadDB(int num)
        {
            Open(0);
            int startpos = num == 0 ? 96 : 338;
            int startpos2 = num == 0 ? 156 : 398;
            byte[] v1 = ReadBytesMassive_not_reopen((ushort)startpos, 60);
            byte[] v2 = ReadBytesMassive_not_reopen((ushort)startpos2, 160);
            this.Close(0);
            byte[] res = new byte[v1.Length + v2.Length];
            v1.CopyTo(res, 0);
            v2.CopyTo(res, v1.Length);
            return res;
        }
        /// <summary>
        /// start and count are in 2-byte registers: the copy covers bytes start*2 up to start*2 +
        /// count*2, so start 3 with count 2 returns bytes 6-9. Array.Copy throws ArgumentException
        /// when that range runs past the end of value.
        /// </summary>
        public  byte[] GetSubArray(byte[] value,int start,int count)
        {
            byte[] result = new byte[count * 2];
            Array.Copy(value, start * 2, result, 0, count * 2);
            return result;
        }
        #region Current value

        /// <summary>
        /// Fills the three TV entries of the buffer in place. Fixed fields sit in 40-byte blocks
        /// per channel; the per-channel value arrays are then read at positions given by each
        /// channel's bi word and schema count.
        /// </summary>
        internal void ConvertarrattoCurrent(byte[] value, ref SelbeMex.units.Current.curPageElement BufferCurrent)
        {
            DateTime dt = this.GetDtfromArray(value, 160);
            for (int i = 0; i < 3; i++)
            {
                BufferCurrent.TV[i].DTime = dt;
                // Channel i's words sit at 164, 168, 188, 192 and 196, each plus 40 * i; for
                // channel 2, NSc is read at 244 and bi at 276.
                BufferCurrent.TV[i].NSc = BitConverter.ToUInt32(value, 164 + i * 40);
                BufferCurrent.TV[i].NS = BitConverter.ToUInt32(value, 168 + i * 40);
                BufferCurrent.TV[i].dt = BitConverter.ToSingle(value, 188 + i * 40);
                BufferCurrent.TV[i].ef = BitConverter.ToSingle(value, 192 + i * 40);
                BufferCurrent.TV[i].bi = (int)BitConverter.ToUInt32(value, 196 + i * 40);
            }
            for (int i = 0; i < 3; i++)
            {
                // shema is read from the buffer because this method never sets it, so it must
                // already be filled and listed in basearray. The matching entry's count bounds the
                // inner loop.
                int sh = BufferCurrent.TV[i].shema;
                BufferCurrent.TV[i].count =Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(it => it.num == sh).count;
                for (int j = 0; j < BufferCurrent.TV[i].count; j++)
                {
                    // bi is a 4-byte word index: P[j] is at bi*4 + j*4, and t, Gv and Gm follow
                    // 20, 40 and 60 bytes later, so each block has room for five floats. With bi =
                    // 10 and j = 1, P is read at 44, t at 64, Gv at 84 and Gm at 104.
                    BufferCurrent.TV[i].P[j] = BitConverter.ToSingle(value, BufferCurrent.TV[i].bi * 4 + j * 4);
                    BufferCurrent.TV[i].t[j] = BitConverter.ToSingle(value, 20 + BufferCurrent.TV[i].bi * 4 + j * 4);
                    BufferCurrent.TV[i].Gv[j] = BitConverter.ToSingle(value, 40 + BufferCurrent.TV[i].bi * 4 + j * 4);
                    BufferCurrent.TV[i].Gm[j] = BitConverter.ToSingle(value, 60 + BufferCurrent.TV[i].bi * 4 + j * 4);
                }
            }
        }

        /// <summary>
        /// Positions the open reader at an absolute byte offset counted from the file start, header
        /// included, and returns the new position.
        /// </summary>
        public long setcursor(long beginoffset)
        {
            return BinReader.BaseStream.Seek(beginoffset, SeekOrigin.Begin);

        }
        #endregion
        #region Архив die
        /// <summary>
        /// Конвертер Float
        /// </summary>
        /// <param name="value">массив из 238 Байт, 644 байта</param>
        /// <returns></returns>
        public SelbeMex.units.Archive convertarraytoArhive(byte[] value)
        {
            // Float layout: date at 0 via getDtime, db at 8, shema at 12-16, frt at 18-22. Then
            // come five 12-byte groups of 32-bit words from 24, two 20-byte blocks of T and P
            // floats from 84, four 12-byte float groups from 124, and the M and V blocks from 172.
            // Only the last part varies, with the schema counts.
            Archive res = new Archive();
            DateTime dt = DalriLin.Common.BConverter.getDtime(value, 0);
            int Offset = 8;
            //3 ТВ
            uint db = BitConverter.ToUInt32(value, Offset);
            Offset += 4;
            int offsetfortemp = 6; //смещение для рабочей_9
            for (int i = 0; i < 3; i++)
            {
                res.Arch[i].DT = dt;
                res.Arch[i].db = (int)db;
                res.Arch[i].shema = BitConverter.ToUInt16(value, Offset);
                res.Arch[i].frt = BitConverter.ToUInt16(value, Offset + offsetfortemp);
                Offset += 2;
            }
            // Skips past the frt words: 18 + 6 = 24, where the five 12-byte groups of per-channel
            // words begin, holding one 4-byte word per channel in each group.
            Offset += offsetfortemp;
            int tmpoffset = 12;
            for (int i = 0; i < 3; i++)//вычислитель
            {
                res.Arch[i].ns = BitConverter.ToUInt32(value, Offset);
                res.Arch[i].nstv = BitConverter.ToUInt32(value, Offset + tmpoffset);
                res.Arch[i].Tnr = BitConverter.ToUInt32(value, Offset + tmpoffset * 2);
                res.Arch[i].Tos = BitConverter.ToUInt32(value, Offset + tmpoffset * 3);
                res.Arch[i].Tns = BitConverter.ToUInt32(value, Offset + tmpoffset * 4);
                Offset += 4;
            }
            // After three 4-byte steps Offset is 36; stepping back one 12-byte group and forward
            // five lands at 36 - 12 + 60 = 84, just past the five groups.
            Offset -= tmpoffset;
            Offset += tmpoffset * 5;

            // Poffset keeps 84, the start of the T block, with the P block 20 bytes later; Offset
            // skips both blocks to 124, where the Q, Qc, dM and dV groups start.
            int Poffset = Offset;
            Offset += 20 * 2;
            int offsetfor3tv = 12;
            for (int i = 0; i < 3; i++)
            {
                res.Arch[i].Q = BitConverter.ToSingle(value, Offset);
                res.Arch[i].Qc = BitConverter.ToSingle(value, Offset + offsetfor3tv);
                res.Arch[i].dM = BitConverter.ToSingle(value, Offset + offsetfor3tv * 2);
                res.Arch[i].dV = BitConverter.ToSingle(value, Offset + offsetfor3tv * 3);
                Offset += 4;
            }
            // 136 + 36 = 172, past the four 12-byte float groups, where the M block begins, with V
            // 20 bytes after it.
            Offset += offsetfor3tv * 3;
            for (int i = 0; i < 3; i++)
            {
                // The schema read earlier must be listed in basearray; the entry's count gives how
                // many values this channel takes.
                var it = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(x => x.num == res.Arch[i].shema);
                res.Arch[i].count = it.count;
                // Poffset and Offset are not reset per channel, so channels follow one another.
                // Counts 2 and 3 put channel 0's T values at 84 and 88 and channel 1's at 92, 96
                // and 100.
                for (int j = 0; j < it.count; j++)
                {
                    res.Arch[i].T[j] = BitConverter.ToSingle(value, Poffset);
                    res.Arch[i].P[j] = BitConverter.ToSingle(value, Poffset + 20);
                    res.Arch[i].M[j] = BitConverter.ToSingle(value, Offset);
                    res.Arch[i].V[j] = BitConverter.ToSingle(value, Offset + 20);
                    Poffset += 4;
                    Offset += 4;
                }
            }
            return res;
        }

        /// <summary>
        /// Конвертер BCD формата Архива
        /// </summary>
        /// <param name="value">массив из 238 Байт, 644 байта</param>
        /// <returns></returns>
        public ResultArhive convertarraytoResultArhive(byte[] value)
        {
            // Same header as convertarraytoArhive up to byte 24, then eight 12-byte groups of
            // 32-bit words, Tnr to Tns, at 24-119. Q and Qc pairs start at 120 and 144, and M and
            // V pairs at 168 and 208. Each of these values is a 4-byte integer plus a 4-byte float
            // added together: integer 12 with float 0.5 gives 12.5.
            ResultArhive res = new ResultArhive();
            DateTime dt = DalriLin.Common.BConverter.getDtime(value, 0);
            int Offset = 8;

            //3 ТВ
            uint db = BitConverter.ToUInt32(value, Offset);
            Offset += 4;
            int offsetfortemp = 6; //смещение для рабочей_9
            for (int i = 0; i < 3; i++)
            {
                res.Arch[i].DT = dt;
                res.Arch[i].db = (int)db;
                res.Arch[i].shema = BitConverter.ToUInt16(value, Offset);
                res.Arch[i].frt = BitConverter.ToUInt16(value, Offset + offsetfortemp);
                Offset += 2;
            }
            Offset += offsetfortemp;
            int tmpoffset = 12;
            for (int i = 0; i < 3; i++)//вычислитель
            {
                res.Arch[i].Tnr = BitConverter.ToUInt32(value, Offset);
                res.Arch[i].Tfun = BitConverter.ToUInt32(value, Offset + tmpoffset);
                res.Arch[i].Tmin = BitConverter.ToUInt32(value, Offset + tmpoffset * 2);
                res.Arch[i].Tmax = BitConverter.ToUInt32(value, Offset + tmpoffset * 3);
                res.Arch[i].Tdt = BitConverter.ToUInt32(value, Offset + tmpoffset * 4);
                res.Arch[i].Tpwr = BitConverter.ToUInt32(value, Offset + tmpoffset * 5);
                res.Arch[i].Tos = BitConverter.ToUInt32(value, Offset + tmpoffset * 6);
                res.Arch[i].Tns = BitConverter.ToUInt32(value, Offset + tmpoffset * 7);
                Offset += 4;
            }
            // Offset was 36 after the loop; adding seven groups gives 120 = 24 + 8 * 12, just past
            // all eight groups.
            Offset += tmpoffset * 7;

            int offsetfor3tv = 8;
            for (int i = 0; i < 3; i++)
            {
                // The sum is computed as a float, so integer parts above 16,777,216 cannot all be
                // represented exactly.
                res.Arch[i].Q = BitConverter.ToInt32(value, Offset) + BitConverter.ToSingle(value, Offset + 4);
                res.Arch[i].Qc = BitConverter.ToInt32(value, Offset + offsetfor3tv * 3) + BitConverter.ToSingle(value, Offset + 4 + offsetfor3tv * 3);
                Offset += offsetfor3tv;
            }
            // 144 + 24 = 168, past the three 8-byte Q pairs and the three Qc pairs.
            Offset += offsetfor3tv * 3;
            for (int i = 0; i < 3; i++)
            {
                var it = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(x => x.num == res.Arch[i].shema);
                res.Arch[i].count = it.count;
                // Each value takes 8 bytes and V sits 40 bytes after M, so M has room for five
                // pairs. As in the float converter, the offset keeps running from one channel to
                // the next.
                for (int j = 0; j < it.count; j++)
                {
                    res.Arch[i].M[j] = (float)BitConverter.ToUInt32(value, Offset) + BitConverter.ToSingle(value, Offset + 4);
                    res.Arch[i].V[j] = (float)BitConverter.ToUInt32(value, Offset + offsetfor3tv * 5) + BitConverter.ToSingle(value, Offset + 4 + offsetfor3tv * 5);
                    Offset += offsetfor3tv;
                }
            }
            return res;
        }
        /// <summary>
        /// Конвертер BCD формата Архива
        /// </summary>
        /// <param name="value">массив из 238 Байт, 644 байта</param>
        /// <returns></returns>
        public ResultArhive convertarraytoResultArhive_2(byte[] value)
        {
            // Reads with the same offsets as convertarraytoResultArhive; the only difference is
            // that the date at byte 0 is decoded with BConverter.getDtime_2.
            ResultArhive res = new ResultArhive();
            DateTime dt = DalriLin.Common.BConverter.getDtime_2(value, 0);

            int Offset = 8;
            //3 ТВ
            uint db = BitConverter.ToUInt32(value, Offset);
            Offset += 4;
            int offsetfortemp = 6; //смещение для рабочей_9
            for (int i = 0; i < 3; i++)
            {
                res.Arch[i].DT = dt;
                res.Arch[i].db = (int)db;
                res.Arch[i].shema = BitConverter.ToUInt16(value, Offset);
                res.Arch[i].frt = BitConverter.ToUInt16(value, Offset + offsetfortemp);
                Offset += 2;
            }
            Offset += offsetfortemp;
            int tmpoffset = 12;
            for (int i = 0; i < 3; i++)//вычислитель
            {
                res.Arch[i].Tnr = BitConverter.ToUInt32(value, Offset);
                res.Arch[i].Tfun = BitConverter.ToUInt32(value, Offset + tmpoffset);
                res.Arch[i].Tmin = BitConverter.ToUInt32(value, Offset + tmpoffset * 2);
                res.Arch[i].Tmax = BitConverter.ToUInt32(value, Offset + tmpoffset * 3);
                res.Arch[i].Tdt = BitConverter.ToUInt32(value, Offset + tmpoffset * 4);
                res.Arch[i].Tpwr = BitConverter.ToUInt32(value, Offset + tmpoffset * 5);
                res.Arch[i].Tos = BitConverter.ToUInt32(value, Offset + tmpoffset * 6);
                res.Arch[i].Tns = BitConverter.ToUInt32(value, Offset + tmpoffset * 7);
                Offset += 4;
            }
            Offset += tmpoffset * 7;

            int Poffset = Offset;
            int offsetfor3tv = 8;
            for (int i = 0; i < 3; i++)
            {
                res.Arch[i].Q = BitConverter.ToInt32(value, Offset) + BitConverter.ToSingle(value, Offset + 4);
                res.Arch[i].Qc = BitConverter.ToInt32(value, Offset + offsetfor3tv * 3) + BitConverter.ToSingle(value, Offset + 4 + offsetfor3tv * 3);
                Offset += offsetfor3tv;
            }
            Offset += offsetfor3tv * 3;
            for (int i = 0; i < 3; i++)
            {
                var it = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF.basearray.FirstOrDefault(x => x.num == res.Arch[i].shema);
                res.Arch[i].count = it.count;
                for (int j = 0; j < it.count; j++)
                {
                    res.Arch[i].M[j] = (float)BitConverter.ToUInt32(value, Offset) + BitConverter.ToSingle(value, Offset + 4);
                    res.Arch[i].V[j] = (float)BitConverter.ToUInt32(value, Offset + offsetfor3tv * 5) + BitConverter.ToSingle(value, Offset + 4 + offsetfor3tv * 5);
                    Offset += offsetfor3tv;
                }
            }
            return res;
        }

        #endregion

        /// <summary>
        /// поиск по архиву
        /// </summary>
        /// <param name="beginborder"></param>
        /// <param name="endborder"></param>
        /// <param name="Len">длина записи</param>
        /// <param name="command">0 - начало, 1 - адрес, 2 - количество</param>
        /// <param name="arhcount"></param>
        /// <returns></returns>
        protected int Find(int beginborder, int endborder, int Len, int command, int arhcount)
        {

            // Opens the stream with arhcount as the Open and Close type code, so it must be a
            // reader code (0 or 100-107). The scan starts at file offset 0; the borders only fix
            // the record limit, e.g. borders 0 and 2560 with Len 256 give totallen 10. Three
            // passes then classify records by BConverter.HasFF, and command picks which result is
            // returned.
            Open(arhcount);
            int startposition = 0;
            int len = endborder - beginborder;
            int totallen = len / Len;//количество записей
            int totallenForSchem = totallen / 2;
            BinReader.BaseStream.Seek(startposition, SeekOrigin.Begin);// положение курсора 
            int BeginNumber = -1; //Начало для шемы/есть шема
            int EndNumber = -1; //Конец для шемы
            int sheetcount = 0; // количество страниц, увижденных
            int PhantomCount = 0;// предполагаемое количество страниц с архивом

            #region CASE1 ff 1-10000 ff ff... ff 10237

            // Pass 1 reads record after record, storing each index where HasFF is false in
            // EndNumber and counting it in PhantomCount. It stops after the first record with
            // HasFF true seen below totallen. The stop flag is tested after the read, so the
            // record that ends a pass is consumed and counted in sheetcount.
            bool NeedToloop = true;
            while (NeedToloop)
            {
                byte[] value = BinReader.ReadBytes(Len);
                BusStatus = "Считано <==  " + BitConverter.ToString(value);
                HasError = false;
                ERRNO = 0;
                bool IsNotFF = DalriLin.Common.BConverter.HasFF(value);
                // The limit test uses the counter before it is incremented, so a pass can read up
                // to two records beyond the first totallen before it ends.
                if ((sheetcount > totallen))
                    NeedToloop = false;
                if ((sheetcount < totallen) & (IsNotFF)) 
                    NeedToloop = false; //не вышел но нашел

                if (!IsNotFF)
                {
                    EndNumber = sheetcount;
                    PhantomCount++;
                }
                sheetcount++;
            }
            // BeginNumber becomes 0 only if pass 1 saw at least one record with HasFF false.
            if (EndNumber != -1)
                BeginNumber = 0; 

            #endregion
            #region CASE2 ff ff ff ...1 2 3 4 5 6 7 8 9 10 ff ff ff
            int tmpbegindatacount = 0;
            NeedToloop = true;
            // Pass 2 runs only if pass 1 stopped below the limit, and it stops at the first record
            // with HasFF false. Because sheetcount and tmpbegindatacount grow together, sheetcount
            // - tmpbegindatacount always equals the index where pass 2 started, and that index
            // becomes both BeginNumber and EndNumber.
            if (sheetcount < totallen)
                while (NeedToloop)
                {
                    byte[] value = BinReader.ReadBytes(Len);
                    BusStatus = "Считано <==  " + BitConverter.ToString(value);
                    HasError = false;
                    ERRNO = 0;
                    bool IsNotFF = DalriLin.Common.BConverter.HasFF(value);
                    if ((sheetcount > totallen))
                        NeedToloop = false;
                    if ((sheetcount < totallen) && (!IsNotFF))
                        NeedToloop = false; //вышел но не нашел


                    if (!IsNotFF)
                    {
                        // ff ff ff ...1 2 3 4 5 6 7 8 9 10 ff ff ff
                        EndNumber = sheetcount - tmpbegindatacount;
                        BeginNumber = sheetcount - tmpbegindatacount;
                        PhantomCount++;
                    }
                    sheetcount++;
                    tmpbegindatacount++;
                }
            #endregion
            #region CASE3 1 2 3 4 5 6 7 8 9 10 ff ff ff 1 2 3 4 5 6 7 8 9 10 ff ff ff без кол-ва шем ok
            // Pass 3 continues only below the limit and, like pass 1, stops at a record with HasFF
            // true. tmpbegindatacount no longer changes, so each record with HasFF false sets
            // EndNumber to its index minus the number of records pass 2 read.
            if (sheetcount < totallen)
            {
                NeedToloop = true;
                while (NeedToloop)
                {
                    byte[] value = BinReader.ReadBytes(Len);
                    BusStatus = "Считано <==  " + BitConverter.ToString(value);
                    HasError = false;
                    ERRNO = 0;
                    bool IsNotFF = DalriLin.Common.BConverter.HasFF(value);
                    if ((sheetcount > totallen))
                        NeedToloop = false;
                    if ((sheetcount < totallen) & (IsNotFF))
                        NeedToloop = false; //вышел

                    if (!IsNotFF)
                    {
                        //   1 2 3 4 5 6 7 8 9 10 ff ff ff 1 2 3 4 5
                        EndNumber = sheetcount - tmpbegindatacount;
                        PhantomCount++;
                    }
                    sheetcount++;
                }
            }
            #endregion
            // Take totallen 10 and HasFF results false, false, true, true, false, true. Pass 1
            // sets EndNumber 1 and PhantomCount 2, stops after index 2, and BeginNumber becomes 0.
            // Pass 2 reads indices 3 and 4, stops at 4, and sets BeginNumber and EndNumber to 3
            // and PhantomCount to 3. Pass 3 reads index 5 and stops, so commands 0, 1 and 2 all
            // return 3.
            Close(arhcount);
            // Command 0 returns BeginNumber, 1 returns EndNumber, 2 returns PhantomCount, and
            // anything else returns -1. BeginNumber and EndNumber stay -1 when no record with
            // HasFF false was found.
            switch (command)
            {
                case 0:
                    return BeginNumber;
                case 1:
                    return EndNumber;
                case 2:
                    return PhantomCount;
                default:
                    return -1;
            }

        }

        /// <summary>
        /// Returns the current local time whatever array and offset are given, so
        /// ConvertarrattoCurrent stamps every channel with the time of the call.
        /// </summary>
        private DateTime GetDtfromArray(byte[] value, int offset)
        {
            return DateTime.Now;
        }


        #endregion
        #region Работа с архивом
        /// <summary>
        /// засунуть П/У 255 в fix массив размеров одной страницы. 
        /// для записи обратно при перезаписи файла
        ///  для страницы arhtype
        ///         фиксированные архивы
        /// </summary>
        /// <returns></returns>
        public byte[] SetFFSheet()
        {

            // Returns one 256-byte page with every byte set to 255, i.e. 0xFF.
            byte[] Lastbytearray = new byte[Sheet_COUNT];

            for (int i = 0; i < Sheet_COUNT; i++)
            {
                Lastbytearray[i] = (byte)255;
            }
            return Lastbytearray;
        }

        public byte[] SetFFSheet(int curstart, int curtend)
        {
            // Builds (curtend - curstart) pages of 0xFF: 3 to 5 gives 512 bytes and equal bounds
            // give an empty array. curtend below curstart gives a negative size, which throws
            // OverflowException.
            int a = (curtend - curstart) * Sheet_COUNT;
            byte[] Lastbytearray = new byte[a];

            for (int i = 0; i < a; i++)
            {
                Lastbytearray[i] = (byte)255;
            }
            return Lastbytearray;
        }


        #region Заголовок
        public byte[] Creatheader()
        {
            // Seeks to 0 first, so the 8-byte header is returned whatever the reader's prior
            // position. The reader must already be open and is left at byte 8.
            BinReader.BaseStream.Seek(0, SeekOrigin.Begin);
            var value = BinReader.ReadBytes(8);
            BusStatus = "Считано <==  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
            return value;
        }


        /// <summary>
        /// виртуальный заголовок файла
        /// </summary>
        /// <returns></returns>
        internal byte[] CreatheaderVirtual()
        {
            // Builds an 8-byte header with 1 in the first 32-bit word and 200120 in the second, in
            // BitConverter's machine byte order. ValidateDev(bres, offset1) reads words in this
            // order: the first at offset1, the second at offset1 + 4.
            byte[] value = new byte[8];
            byte[] Dev_0 = BitConverter.GetBytes(200120u);
            byte[] dev_1 = BitConverter.GetBytes(1u);
            dev_1.CopyTo(value, 0);
            Dev_0.CopyTo(value, 4);
            return value;

        }
        /// <summary>
        /// Same layout, with 101 in the first word and 50522 in the second.
        /// </summary>
        internal byte[] CreatheaderVirtual_2()
        {
            byte[] value = new byte[8];
            byte[] Dev_0 = BitConverter.GetBytes(50522u);
            byte[] dev_1 = BitConverter.GetBytes(101u);
            dev_1.CopyTo(value, 0);
            Dev_0.CopyTo(value, 4);
            return value;

        }
        /// <summary>
        /// Opens the main document itself, reads page sheetnum from 8 + sheetnum * 256, and closes
        /// it again; a page past the end of the file comes back short or empty. GetSheetNOC does
        /// the same read on a reader the caller keeps open.
        /// </summary>
        public byte[] ReadSheetOffset(ushort sheetnum)
        {
            Open(0);
            int startadress = 0;
            int start2 = 8;
            int lenpage = Sheet_COUNT;
            startadress = start2 + sheetnum * lenpage;
            BinReader.BaseStream.Seek(startadress, SeekOrigin.Begin);
            byte[] value = BinReader.ReadBytes(Sheet_COUNT);
            BusStatus = "Считано <==  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
            Close(0);
            return value;
        }
        #endregion

        #region конвертеры DB
        /// <summary>
        /// Record layout: date at 0 via getDtime, state at 8, Event at 10, so at least 12 bytes are
        /// needed. Event is passed before state to the NSRecord constructor, and the text comes
        /// from nsTranlator for that pair.
        /// </summary>
        public NSRecord convertarraytoNS(byte[] value)
        {
            DateTime dt = DalriLin.Common.BConverter.getDtime(value, 0);
            int offset = 8;
            ushort state = BitConverter.ToUInt16(value, offset);
            offset += 2;
            ushort Event = BitConverter.ToUInt16(value, offset);
            NSRecord nsr = new NSRecord(dt, Event, state);
            nsr.Text = nsTranlator.GetNSName(state, Event);
            return nsr;
        }
        NSTarnslator nsTranlator;
        AdmEventsTrnslator AETrnslator;
        /// <summary>
        /// Record layout: date at 0, state at 8, Event at 10, then two raw 4-byte parameters at
        /// 12-15 and 16-19, so at least 20 bytes are needed. AETrnslator.Translate gets the record
        /// by ref and may replace it. Any exception is rethrown as a plain Exception carrying only
        /// the message, so the original type and stack trace do not reach the caller.
        /// </summary>
        public AdmEventsRecord convertarraytoAdmEvents(byte[] value)
        {
            try
            {
                DateTime dt = DalriLin.Common.BConverter.getDtime(value, 0);
                int offset = 8;
                ushort state = BitConverter.ToUInt16(value, offset);
                offset += 2;
                ushort Event = BitConverter.ToUInt16(value, offset);
                offset += 2;
                byte[] param1 = new byte[4];
                Array.Copy(value, offset, param1, 0, 4);
                byte[] param2 = new byte[4];
                offset += 4;
                Array.Copy(value, offset, param2, 0, 4);

                AdmEventsRecord aer = new AdmEventsRecord(dt, state, Event, param1, param2);
                AETrnslator.Translate(ref aer);
                return aer;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// для записи архива, страницы архива
        /// </summary>
        /// <param name="value">масив для записи в 
        /// архив</param>
        public void AddSheet(byte[] value)
        {
            // Writes the whole array at the writer's position, which is the file end because every
            // writer code opens in Append mode; the writer must be open. A null array throws an
            // Exception with no message.
            if (value == null)
                throw new Exception();
            BinWriter.Write(value);
            BusStatus = "Записано ==>  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
        }

        /// <summary>
        /// Uses the same page arithmetic as ReadSheetOffset, 8 + sheetnum * 256, but reads through
        /// the reader the caller opened, so many pages can be read within one Open and Close.
        /// </summary>
        public byte[] GetSheetNOC(ushort sheetnum)
        {
            int startadress = 0;
            int lenpage = Sheet_COUNT;
            startadress = 8 + sheetnum * lenpage;
            BinReader.BaseStream.Seek(startadress, SeekOrigin.Begin);
            byte[] value = BinReader.ReadBytes(Sheet_COUNT);
            BusStatus = "Считано <==  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
            return value;
        }


        /// <summary>
        /// Reports true in any state; no file or stream is checked.
        /// </summary>
        public bool IsActive()
        {
            return true;
        }

        /// <summary>
        /// Type codes: 0 reads the device's Filename, and 100-107 read defaultFilename with the
        /// digit 0-7 appended. 1 and 10-17 append to the same files. 2 creates Filename, which must
        /// not exist yet, behind a reader. 3-9 and other values open nothing yet return true. The
        /// FileDev casts run before the try, so a null or non-FileDev Device throws to the caller
        /// instead of returning false.
        /// </summary>
        public bool Open(int type)
        {
            string fullpath = ((FileDev)Device).Filename;

            string fullvirtualpatch = ((FileDev)Device).defaultFilename;
            try
            {
                switch (type)
                {
                    case 0://Чтение документа
                        // File.Open with only a mode asks for read-write access and no sharing, so
                        // a read-only file, or one held open elsewhere, makes Open return false.
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 100:
                        // The digit is appended with no separator: a base ending in CurrentDoc
                        // becomes CurrentDoc0, the name ReCreateDefFile(0) creates.
                        fullpath = fullvirtualpatch + "0";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 101:
                        fullpath = fullvirtualpatch + "1";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 102:
                        fullpath = fullvirtualpatch + "2";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 103:
                        fullpath = fullvirtualpatch + "3";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 104:
                        fullpath = fullvirtualpatch + "4";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 105:
                        fullpath = fullvirtualpatch + "5";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 106:
                        fullpath = fullvirtualpatch + "6";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 107:
                        fullpath = fullvirtualpatch + "7";
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.Open));
                        BusStatus = "Документ открыт " + fullpath;
                        break;
                    case 1:
                        // Append mode creates a missing file, opens it write-only and places the
                        // position at the end, so AddSheet and AddSheetArh extend the file.
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 10:
                        fullpath = fullvirtualpatch + "0";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 11:
                        fullpath = fullvirtualpatch + "1";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 12:
                        fullpath = fullvirtualpatch + "2";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 13:
                        fullpath = fullvirtualpatch + "3";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 14:
                        fullpath = fullvirtualpatch + "4";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 15:
                        fullpath = fullvirtualpatch + "5";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 16:
                        fullpath = fullvirtualpatch + "6";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 17:
                        fullpath = fullvirtualpatch + "7";
                        BinWriter = new BinaryWriter(File.Open(fullpath, FileMode.Append));
                        BusStatus = "Документ открыт для до записи " + fullpath;
                        break;
                    case 2://Создание документа
                        // CreateNew throws IOException when the file already exists; the catch
                        // below turns that into a false result.
                        BinReader = new BinaryReader(File.Open(fullpath, FileMode.CreateNew));
                        BusStatus = "Документ создан " + fullpath;
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                    case 7:
                        break;
                    case 8:
                        break;
                    case 9:
                        break;
                }
            }
            catch
            {
                // On failure, BusStatus keeps its previous text and the stream field keeps
                // whatever it held before this call.
                HasError = true;
                ERRNO = 1;
                return false;
            }
            HasError = false;
            ERRNO = 0;
            return true;

        }
        /// <summary>
        /// Decodes len bytes from offset with code page 1251 and cuts at the first zero character,
        /// so bytes A, B, 0, C, D give "AB". If there is no zero, Remove(-1) throws and the caught
        /// path returns the full decoded text. If the range is invalid, decoding throws first and
        /// "" is returned; a null array also gives "".
        /// </summary>
        public string ReadString(ref byte[] tmp, uint offset, uint len)
        {
            if (tmp == null)
            {
                return "";
            }
            string Val = "";
            try
            {
                Val = Encoding.GetEncoding(RU_Encoding).GetString(tmp, (int)offset, (int)len);
                Val = Val.Remove(Val.IndexOf('\0'));
            }
            catch
            {
                return Val;
            }
            return Val;
        }

        /// <summary>
        /// Returns true without opening any stream; Open(int) does the actual opening.
        /// </summary>
        public bool Open_()
        {
            return true;
        }

        /// <summary>
        /// Uses register addressing from byte 0, header included: bytes start*2 to start*2 +
        /// registers*2 - 1, so start 4 with 3 registers reads bytes 8-13.
        /// ReadBytesMassive_not_reopen instead adds 8 to skip the header. The main document is
        /// opened and closed around the read.
        /// </summary>
        public byte[] ReadBytesMassive(ushort start, ushort registers)
        {
            Open(0);
            int startadress = 0;
            startadress = start * 2;
            BinReader.BaseStream.Seek(startadress, SeekOrigin.Begin);
            var value = BinReader.ReadBytes(registers * 2);
            Close(0);
            return value;
        }



        /// <summary>
        /// проверка типа устройства в заголовке файла
        /// </summary>
        /// <returns></returns>
        public bool ValidateDev()
        {
            // Reads registers 0-3, the first 8 bytes of the main document. The result is true
            // exactly when the first 32-bit word equals 710. A file shorter than 4 bytes makes
            // ToUInt32 throw, which the catch turns into false.
            bool yes = false;
            byte[] bres = ReadBytesMassive(0, 4);


            try
            {
                uint Devtype = BitConverter.ToUInt32(bres, 0);
                if (Devtype == 710)
                    yes = true;

                uint vers = BitConverter.ToUInt32(bres, 4);
                if ((DalriLin.Common.BConverter.isEquals(curentversion1, vers) >= 1))
                {
                    if (!(DalriLin.Common.BConverter.isEquals(curentversion2, vers) > -1))
                        yes = yes;
                }

            }
            catch
            {
            }
            return yes;

        }
        /// <summary>
        /// Checks the word at offset1 + 4 against StandartDevcode and returns true exactly on a
        /// match. An array too short for that word throws inside the try and yields false.
        /// </summary>
        public bool ValidateDev(byte[] bres, int offset1)
        {
            bool yes = false;
            try
            {
                try
                {
                    uint Devtype = BitConverter.ToUInt32(bres, offset1 + 4);
                    if (Devtype == StandartDevcode)
                        yes = true;

                    uint vers = BitConverter.ToUInt32(bres, offset1);
                    if ((DalriLin.Common.BConverter.isEquals(curentversion1, vers) >= 1))
                    {
                        if (!(DalriLin.Common.BConverter.isEquals(curentversion2, vers) > -1))
                            yes = yes;
                    }

                }
                catch
                {
                }
            }
            finally
            {

            }
            return yes;

        }

        /// <summary>
        /// чтение анал параметров
        /// </summary>
        /// <returns></returns>
        public byte[] ReadBytesMassive_not_reopen(ushort start, ushort registers)
        {
            // Byte offset is 8 + start * 2, past the 8-byte header, so start 96 begins at 200. The
            // reader must already be open; its position ends just past the block.
            int startadress = 0;
            int start_2 = 8;
            startadress = start_2 + start * 2;
            BinReader.BaseStream.Seek(startadress, SeekOrigin.Begin);
            var value = BinReader.ReadBytes(registers * 2);
            BusStatus = "Считано <==  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
            return value;
        }

        /// <summary>
        /// Returns the first 8 bytes of the open reader after seeking to 0; the reader must already
        /// be open.
        /// </summary>
        public byte[] ReadHeader()
        {
            int startadress = 0;
            int start_2 = 0;
            startadress = start_2;
            BinReader.BaseStream.Seek(startadress, SeekOrigin.Begin);
            var value = BinReader.ReadBytes(8);
            BusStatus = "Считано <==  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
            return value;
        }

        #region Array IO

        /// <summary>
        /// Writing registers into a file document is not supported; both methods throw
        /// NotSupportedException.
        /// </summary>
        public bool WriteMassive(ushort start, byte[] value, bool NeedTransposition)
        {
            throw new NotSupportedException();
        }

        public bool WritenoConvBytes(byte address, ushort start, ushort registers, ushort[] values)
        {
            throw new NotSupportedException();
        }
        #endregion

        #endregion
        #endregion
        #region 70D
        internal void AddSheetArh(byte[] value)
        {
            // Same as AddSheet: needs the writer opened with an append code, throws an Exception
            // with no message on null, and writes at the file end.
            if (value == null) throw new Exception();
            BinWriter.Write(value);
            BusStatus = "Записано ==>  " + BitConverter.ToString(value);
            HasError = false;
            ERRNO = 0;
        }

        /// <summary>
        /// Returns false for every call; nothing is written.
        /// </summary>
        public bool WriteMassiveNotReopen(ushort start, byte[] value, bool NeedTransposition)
        {
            return false;
        }

        /// <summary>
        /// Создает файл типа arhtype
        /// 0- T/N
        /// 1- Часы
        /// 2- Сутки
        /// </summary>
        /// <param name="arhType"></param>
        /// <returns></returns>
        internal bool ReCreateDefFile(int arhType)
        {

            // Recreates one empty archive file in the program's WorkPlace folder, named CurrentDoc
            // followed by arhType, e.g. CurrentDoc2 for arhType 2. Missing folders are created on
            // the way, and workforfile's result is returned.
            string fullname;
            /* Path to documents */
            string DesktopPath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /* Path to program directory*/
            string mDesktopPath = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), defaultProgramName);
            if (!Directory.Exists(mDesktopPath))
            {
                Directory.CreateDirectory(mDesktopPath);
            }
            string mDesktopPath2 = Path.Combine(mDesktopPath, defaultFolderName);
            if (!Directory.Exists(mDesktopPath2))
            {
                Directory.CreateDirectory(mDesktopPath2);
            }
            string path = Path.Combine(mDesktopPath2, defaultfilename);
            fullname = path;
            fullname = fullname + arhType.ToString();
            return workforfile(fullname);
        }

        internal bool ReCreateDefFile_tmp(int arhType)
        {

            // Same as ReCreateDefFile(int) but with the CurrentDoc_tmp_ prefix, so arhType 2 gives
            // CurrentDoc_tmp_2.
            string fullname;
            /* Path to documents */
            string DesktopPath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /* Path to program directory*/
            string mDesktopPath = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), defaultProgramName);
            if (!Directory.Exists(mDesktopPath))
            {
                Directory.CreateDirectory(mDesktopPath);
            }
            string mDesktopPath2 = Path.Combine(mDesktopPath, defaultFolderName);
            if (!Directory.Exists(mDesktopPath2))
            {
                Directory.CreateDirectory(mDesktopPath2);
            }
            string path = Path.Combine(mDesktopPath2, default_tmp_filename);
            fullname = path;
            fullname = fullname + arhType.ToString();
            return workforfile(fullname);
        }
        public bool ReCreateDefFile()
        {
            // Recreates the unnumbered CurrentDoc and the numbered CurrentDoc0 to CurrentDoc6 in
            // WorkPlace, eight files in all; the result is true only if every one succeeds.
            string fullname;
            /* Path to documents */
            string DesktopPath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /* Path to program directory*/
            string mDesktopPath = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), defaultProgramName);
            if (!Directory.Exists(mDesktopPath))
            {
                Directory.CreateDirectory(mDesktopPath);
            }
            string mDesktopPath2 = Path.Combine(mDesktopPath, defaultFolderName);
            if (!Directory.Exists(mDesktopPath2))
            {
                Directory.CreateDirectory(mDesktopPath2);
            }
            string path = Path.Combine(mDesktopPath2, defaultfilename);
            fullname = path;
            bool res0 = workforfile(fullname);
            bool res = true;
            {
                for (int i = 0; i < 7; i++)
                {
                    string fullname2 = fullname + i.ToString();
                    // The non-short-circuit &= still calls workforfile for each later suffix after
                    // a failure, so every file is attempted.
                    res &= workforfile(fullname2);

                }
            }
            return res0 & res;
        }
        public bool ReCreateDefFile_tmp()
        {

            // Same as the parameterless ReCreateDefFile with the CurrentDoc_tmp_ prefix: recreates
            // CurrentDoc_tmp_ and CurrentDoc_tmp_0 to CurrentDoc_tmp_6.
            string fullname;
            /* Path to documents */
            string DesktopPath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /* Path to program directory*/
            string mDesktopPath = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), defaultProgramName);
            if (!Directory.Exists(mDesktopPath))
            {
                Directory.CreateDirectory(mDesktopPath);
            }
            string mDesktopPath2 = Path.Combine(mDesktopPath, defaultFolderName);
            if (!Directory.Exists(mDesktopPath2))
            {
                Directory.CreateDirectory(mDesktopPath2);
            }
            string path = Path.Combine(mDesktopPath2, default_tmp_filename);
            fullname = path;
            bool res0 = workforfile(fullname);
            bool res = true;
            {
                for (int i = 0; i < 7; i++)
                {
                    string fullname2 = fullname + i.ToString();
                    res &= workforfile(fullname2);

                }
            }
            return res0 & res;
        }
        #endregion
    }
}
