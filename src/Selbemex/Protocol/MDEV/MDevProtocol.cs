using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using DalriLin.Common;
using DalriLin.Drivers.MDEV;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;

namespace SelbeMex.Protocol.MDEV
{
    /// <summary>
    /// Протокол программы с прибором через MechanismDev (Modbus RTU): регистры, страницы памяти,
    /// записи архивов и команды. Отвечает драйверу так же, как FileWorkProtocol отвечает по файлу:
    /// данные регистров младшим байтом первым, ошибка - HasError и ERRNO, при ошибке null/false.
    /// Открывать порт перед ReadBytesMassive_not_reopen, GetArhive, GetSheetNOC, Creatheader и
    /// CMD23no должен вызывающий; ReadBytesMassive, WriteMassive, CMD1, CMD2, CMD21, CMD51 и
    /// StatusFlagValue открывают и закрывают порт сами.
    /// </summary>
    public class MDevProtocol : global::Common.ModBusBase.ModBus, IProtocol
    {
        #region Кадры прибора
        /// <summary>
        /// Пользовательская функция прибора: запрос [адрес][0x65][подкоманда 2 байта][p1][p2][n][n байт][CRC],
        /// ответ как у 0x03: [адрес][0x65][n][n байт][CRC], ошибка - ответ-исключение [адрес][0xE5][код][CRC].
        /// </summary>
        public const byte UserComand_D = 0x65;
        /// <summary>
        /// Запись архива: p1 - тип запроса (1 первая от даты, 2 последняя, 3 первая, 4 следующая),
        /// p2 - тип архива (0 события, 1 часы, 2 сутки, 3 месяцы, 4 итоги, 5 НС),
        /// данные запроса - [канал][дата 8 байт: год u16, месяц, день, час, минута, секунды u16].
        /// Ответ - начало записи (НС 16 байт, события 32, остальные 248 байт страницы).
        /// </summary>
        public const ushort UC_Arhive = 1;
        /// <summary>
        /// Флаг состояния: p2 - номер флага, ответ - u32 (0 или 1).
        /// </summary>
        public const ushort UC_StatusFlag = 2;

        /// <summary>
        /// Блок команд: 64 регистра с 1476, [u32 операция][параметры], запись функцией 0x10.
        /// </summary>
        public const ushort CommandBlock = 1476;
        public const ushort CommandBlock_size = 64;
        public const uint OP_SetTime = 1;        //[u32 1][дата 8 байт]
        public const uint OP_ClearArhive = 2;    //[u32 2]
        public const uint OP_Reset = 21;         //[u32 21]
        public const uint OP_CMD23 = 23;         //[u32 23][u32 флаг][u32 значение]
        public const uint OP_Sheet = 25;         //[u32 25][u32 страница], затем 256 байт без кадра
        public const uint OP_TimeCorrect = 51;   //[u32 51][i32 секунды]
        public const uint OP_Header = 710;       //код заголовка копии памяти
        #endregion

        const uint curentversion900_1 = 261217;
        const uint curentversion900_2 = 311220;
        const uint curentversion901_1 = 10522;
        const uint curentversion901_2 = 0x00004F63;
        const ushort vers_900 = 1400;
        const ushort data_po_900 = 1606;

        protected IDev _Device;

        public MDevProtocol(IDev _CurDev)
        {
            _Device = _CurDev;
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
                    Close();
                    Port = ((MechanismDev)_Device).Port;
                }
                catch
                {
                }
            }
        }

        private byte Address
        {
            get { return (byte)((MechanismDev)_Device).Address; }
        }

        /// <summary>
        /// Параметры устройства перечитываются перед открытием, порт общий с устройством.
        /// </summary>
        private void setport()
        {
            ((MechanismDev)_Device).LoadParams();
            Port = ((MechanismDev)_Device).Port;
        }

        #region Открытие/закрытие
        public bool IsActive()
        {
            try
            {
                return Port.IsOpen;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Уже открытый порт остаётся открытым.
        /// </summary>
        public override bool Open()
        {
            if (Port.IsOpen)
                return true;
            setport();
            return base.Open();
        }

        public bool Open(int type)
        {
            return Open();
        }

        public bool Open_()
        {
            return Open();
        }

        public bool Close(int type)
        {
            return Close();
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Регистры
        /// <summary>
        /// Регистры младшим байтом первым, например 0x1234 - 34 12.
        /// </summary>
        private void ReversCopyByte(ref byte[] dest, ushort[] data, int count)
        {
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                dest[j++] = (byte)data[i];
                dest[j++] = (byte)(data[i] >> 8);
            }
        }

        /// <summary>
        /// Открывает и закрывает порт; при ошибке - нули, HasError и ERRNO.
        /// </summary>
        public byte[] ReadBytesMassive(ushort start, ushort registers)
        {
            return Opened(() => ReadBytesMassive_not_reopen(start, registers), new byte[2 * registers]);
        }

        /// <summary>
        /// По открытому порту; при ошибке - нули (вызывающий смотрит HasError и ERRNO).
        /// </summary>
        public byte[] ReadBytesMassive_not_reopen(ushort start, ushort registers)
        {
            byte[] res = new byte[2 * registers];
            ushort[] bres = new ushort[registers];
            if (ReadBytes(Address, start, registers, ref bres))
                ReversCopyByte(ref res, bres, registers);
            return res;
        }

        private byte[] ReadBytesnoTry_not_reopen(ushort start, ushort registers)
        {
            byte[] res = new byte[2 * registers];
            ushort[] bres = new ushort[registers];
            if (!ReadBytesNoTry(Address, start, registers, ref bres))
                return null;
            ReversCopyByte(ref res, bres, registers);
            return res;
        }

        /// <summary>
        /// Открывает и закрывает порт. NeedTransposition - запись через WriteBytes (байты массива
        /// остаются в памяти прибора как есть), иначе WritenoConvBytes.
        /// </summary>
        public bool WriteMassive(ushort start, byte[] value, bool NeedTransposition)
        {
            return Opened(() => WriteMassiveNotReopen(start, value, NeedTransposition), false);
        }

        /// <summary>
        /// Открывает порт, выполняет запрос и закрывает; HasError и ERRNO остаются от запроса, не
        /// от закрытия. Порт не открылся - fail.
        /// </summary>
        private T Opened<T>(Func<T> request, T fail)
        {
            if (!Open())
                return fail;
            T res = request();
            bool haserror = HasError;
            int errno = ERRNO;
            Close();
            HasError = haserror;
            ERRNO = errno;
            return res;
        }

        public bool WriteMassiveNotReopen(ushort start, byte[] value, bool NeedTransposition)
        {
            ushort[] ushvalues = BytesToUshortU(value, 0, value.Count());
            if (NeedTransposition)
                return WriteBytes(Address, start, (ushort)ushvalues.Count(), ushvalues);
            return WritenoConvBytes(Address, start, (ushort)ushvalues.Count(), ushvalues);
        }

        /// <summary>
        /// Запись без перестановки байт: регистр уходит младшим байтом вперёд.
        /// </summary>
        public bool WritenoConvBytes(byte address, ushort start, ushort registers, ushort[] values)
        {
            ushort[] swapped = new ushort[registers];
            for (int i = 0; i < registers; i++)
                swapped[i] = (ushort)((values[i] << 8) | (values[i] >> 8));
            return WriteBytes(address, start, registers, swapped);
        }
        #endregion

        #region Страницы
        /// <summary>
        /// Пишет [25][страница] в блок команд, затем читает 256 байт без кадра.
        /// </summary>
        private byte[] getsheet(ushort sheetnum)
        {
            byte[] param = BitConverter.GetBytes((uint)sheetnum);
            if (!WriteCommand(OP_Sheet, param))
                return null;
            byte[] res = new byte[256];
            int bytes = 0;
            try
            {
                while (bytes < res.Length)
                    bytes += Port.Read(res, bytes, res.Length - bytes);
            }
            catch (TimeoutException)
            {
                HasError = true;
                ERRNO = -1;
                ErrorModBusStatus = "Нет ответа от прибора";
                BusStatus = "Страница " + sheetnum.ToString() + ": принято " + bytes.ToString() + " байт из 256";
                return null;
            }
            catch (Exception ex)
            {
                HasError = true;
                ERRNO = -2;
                ErrorModBusStatus = ex.Message;
                BusStatus = "Ошибка чтения страницы: " + ex.Message;
                return null;
            }
            HasError = false;
            ERRNO = 0;
            BusStatus = "Считано <==  " + BitConverter.ToString(res);
            return res;
        }

        /// <summary>
        /// Страница по открытому порту с повтором; при восстановимой ошибке порт переоткрывается.
        /// </summary>
        public byte[] GetSheetNOC(ushort sheetnum)
        {
            return WithReopen(() => getsheet(sheetnum), 1, 2, 3, 8, 9);
        }

        /// <summary>
        /// До TryCount - 1 попыток; после неудачи порт переоткрывается с паузой ReadTimeout, коды
        /// ERRNO из stop прекращают повторы сразу.
        /// </summary>
        private byte[] WithReopen(Func<byte[]> attempt, params int[] stop)
        {
            int count = 1;
            while (count < TryCount)
            {
                byte[] res = attempt();
                if (res != null || Array.IndexOf(stop, ERRNO) >= 0)
                    return res;
                Close();
                Thread.Sleep(Port.ReadTimeout);
                Open();
                count++;
            }
            return null;
        }

        /// <summary>
        /// Страница с открытием и закрытием порта.
        /// </summary>
        public byte[] ReadSheetOffset(ushort i)
        {
            return Opened(() => GetSheetNOC(i), null);
        }

        /// <summary>
        /// Заголовок копии памяти: [u32 710][4 байта регистра 1606]; null, если регистр не прочитан.
        /// </summary>
        public byte[] Creatheader()
        {
            byte[] sser = ReadBytesMassive_not_reopen(data_po_900, 2);
            if (HasError)
                return null;
            byte[] res = new byte[8];
            BitConverter.GetBytes(OP_Header).CopyTo(res, 0);
            Array.Copy(sser, 0, res, 4, 4);
            return res;
        }
        #endregion

        #region Пользовательская функция 0x65
        /// <summary>
        /// Обмен функцией 0x65; возвращает данные ответа или null (HasError, ERRNO).
        /// </summary>
        protected byte[] UserCommand(ushort subcommand, byte p1, byte p2, byte[] payload)
        {
            byte address = Address;
            if (!ReadyToSend())
                return null;
            byte[] message = new byte[9 + payload.Length];
            message[6] = (byte)payload.Length;
            payload.CopyTo(message, 7);
            message = BuildMessage(address, UserComand_D, subcommand, (ushort)((p1 << 8) | p2), message);
            byte[] response = new byte[255 + 5];
            try
            {
                BusStatus = "Отправлено ==> " + BitConverter.ToString(message);
                HasError = false;
                ERRNO = 0;
                Port.Write(message, 0, message.Length);
                int realread = GetResponse(ref response, UserComand_D);
                ValidateResponse(response, realread, address, UserComand_D);
                byte[] data = new byte[response[2]];
                Array.Copy(response, 3, data, 0, data.Length);
                return data;
            }
            catch (Exception ex)
            {
                Failed("запроса", ex);
                return null;
            }
        }
        #endregion

        #region Архивы
        /// <summary>
        /// Дата в 8 байтах записи архива: год u16, месяц, день, час, минута, секунды u16.
        /// </summary>
        public static byte[] DateToBytes(DateTime dt)
        {
            byte[] res = new byte[8];
            BitConverter.GetBytes((ushort)dt.Year).CopyTo(res, 0);
            res[2] = (byte)dt.Month;
            res[3] = (byte)dt.Day;
            res[4] = (byte)dt.Hour;
            res[5] = (byte)dt.Minute;
            BitConverter.GetBytes((ushort)dt.Second).CopyTo(res, 6);
            return res;
        }

        /// <summary>
        /// Одна запись архива по открытому порту. ERRNO: -4 архив пуст или прочитан до конца,
        /// -1 нет связи, -2 номер архива больше возможного, -3 несуществующий тип запроса,
        /// 5..8 статусы 0x12..0x15, 9 ошибка CRC, 10 запись отсутствует.
        /// </summary>
        public byte[] GetArhive(ushort TypeRequest, byte TypeArch, byte Channel, byte[] DateTime)
        {
            byte[] payload = new byte[9];
            payload[0] = Channel;
            if (DateTime != null)
                Array.Copy(DateTime, 0, payload, 1, Math.Min(8, DateTime.Length));
            return UserCommand(UC_Arhive, (byte)TypeRequest, TypeArch, payload);
        }

        public byte[] GetArhive(DateTime? begin, ushort TypeRequest, byte TypeArch)
        {
            byte[] dt = begin.HasValue ? DateToBytes(begin.Value) : new byte[8];
            return GetArhive(TypeRequest, TypeArch, 0, dt);
        }

        /// <summary>
        /// Как GetArhive, с повтором и переоткрытием порта при ошибках связи; ответы прибора о
        /// пустом архиве и неверном запросе не повторяются.
        /// </summary>
        public byte[] GetArhiveNOC(ushort TypeRequest, byte TypeArch, byte Channel, byte[] DateTime)
        {
            return WithReopen(() => GetArhive(TypeRequest, TypeArch, Channel, DateTime), -4, -3, -2, 1, 2, 3);
        }
        #endregion

        #region Команды
        /// <summary>
        /// Пишет [u32 операция][параметры] в блок команд по открытому порту.
        /// </summary>
        private bool WriteCommand(uint operation, byte[] param)
        {
            byte[] opr = new byte[2 * CommandBlock_size];
            BitConverter.GetBytes(operation).CopyTo(opr, 0);
            if (param != null)
                param.CopyTo(opr, 4);
            return WriteMassiveNotReopen(CommandBlock, opr, true);
        }

        private bool SendCommand(uint operation, byte[] param)
        {
            return Opened(() => WriteCommand(operation, param), false);
        }

        /// <summary>
        /// Установка времени прибора.
        /// </summary>
        public bool CMD1(DateTime dt)
        {
            return SendCommand(OP_SetTime, DateToBytes(dt));
        }

        /// <summary>
        /// Очистка архивов.
        /// </summary>
        public bool CMD2()
        {
            return SendCommand(OP_ClearArhive, null);
        }

        /// <summary>
        /// Сброс настроек прибора.
        /// </summary>
        public bool CMD21()
        {
            return SendCommand(OP_Reset, null);
        }

        /// <summary>
        /// Команда 23 по уже открытому порту: [флаг][значение].
        /// </summary>
        public bool CMD23no(byte flag, uint value)
        {
            byte[] param = new byte[8];
            BitConverter.GetBytes((uint)flag).CopyTo(param, 0);
            BitConverter.GetBytes(value).CopyTo(param, 4);
            return WriteCommand(OP_CMD23, param);
        }

        /// <summary>
        /// Коррекция часов прибора на korr секунд.
        /// </summary>
        public bool CMD51(short korr)
        {
            return SendCommand(OP_TimeCorrect, BitConverter.GetBytes((int)korr));
        }

        /// <summary>
        /// Значение флага состояния прибора; при ошибке - false.
        /// </summary>
        public bool StatusFlagValue(int FlagNum)
        {
            byte[] res = Opened(() => UserCommand(UC_StatusFlag, 0, (byte)FlagNum, new byte[0]), null);
            if (res == null || res.Length < 4)
                return false;
            return BitConverter.ToUInt32(res, 0) != 0;
        }
        #endregion

        /// <summary>
        /// Прибор есть, если регистр 1606 (дата ПО) отвечает и лежит в диапазоне версии 1 или 2.
        /// </summary>
        public bool ValidateDev()
        {
            if (!Open())
                return false;
            try
            {
                byte[] bres = ReadBytesnoTry_not_reopen(data_po_900, 2);
                if (bres == null)
                    return false;
                uint vers = BitConverter.ToUInt32(bres, 0);
                if (BConverter.isEquals(curentversion900_1, vers) >= 0 && BConverter.isEquals(curentversion900_2, vers) <= 0)
                    return true;
                if (BConverter.isEquals(curentversion901_1, vers) >= 0 && BConverter.isEquals(curentversion901_2, vers) <= 0)
                    return true;
                return false;
            }
            finally
            {
                Close();
            }
        }
    }
}
