using System;
using System.IO.Ports;
using System.Threading;

namespace Common.ModBusBase
{
    /// <summary>
    /// Modbus RTU ведущий по последовательному порту: сборка кадра с CRC-16 (начало 0xFFFF,
    /// полином 0xA001, младший байт первым), чтение регистров (0x03), запись нескольких регистров
    /// (0x10), проверка ответа (CRC, ответ-исключение из 5 байт, длина) и повтор запроса TryCount - 1 раз.
    /// Регистры в кадре передаются старшим байтом вперёд.
    /// </summary>
    public class ModBus : DalriLin.Common.BaseModel
    {
        protected SerialPort _Port;
        protected string _busStatus;
        protected string _ErrormodbusStatus;
        protected int _ERRNO;
        protected bool _haserror;

        public ModBus()
        {
            _Port = new SerialPort();
            TryCount = 3;
        }

        #region Свойства
        public SerialPort Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        /// <summary>
        /// Число попыток: запрос повторяется, пока номер попытки меньше TryCount.
        /// </summary>
        public int TryCount { get; set; }

        public string BusStatus
        {
            get { return _busStatus; }
            set
            {
                _busStatus = value;
                OnPropertyChanged(() => BusStatus);
            }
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
        /// 0 - нет ошибки; -1 - порт не открыт или прибор не ответил; -2 - прочая ошибка обмена;
        /// 1..4 - код исключения Modbus; 5..8 - статусы 0x12..0x15; 9 - ошибка CRC;
        /// 10 - длина или вид ответа не те (статус 0x1A - запись отсутствует);
        /// -2/-3/-4 - статусы архива 0x16/0x17/0xFF (см. ExceptionToERRNO).
        /// </summary>
        public int ERRNO
        {
            get { return _ERRNO; }
            set
            {
                _ERRNO = value;
                OnPropertyChanged(() => ERRNO);
            }
        }

        public bool HasError
        {
            get { return _haserror; }
            set
            {
                _haserror = value;
                OnPropertyChanged(() => HasError);
            }
        }
        #endregion

        #region Открытие/закрытие
        public virtual bool Open()
        {
            try
            {
                if (!Port.IsOpen)
                {
                    Port.Open();
                }
                BusStatus = Port.PortName + " открыт";
                HasError = false;
                ERRNO = 0;
                return true;
            }
            catch (Exception ex)
            {
                BusStatus = "Ошибка открытия порта " + Port.PortName + ": " + ex.Message;
                ErrorModBusStatus = ex.Message;
                HasError = true;
                ERRNO = -1;
                return false;
            }
        }

        public bool Close()
        {
            try
            {
                if (Port.IsOpen)
                {
                    Port.Close();
                    BusStatus = Port.PortName + " закрыт";
                }
                return true;
            }
            catch (Exception ex)
            {
                BusStatus = "Ошибка закрытия порта " + Port.PortName + ": " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Порт открыт и входной буфер очищен; иначе HasError и ERRNO (-1 - порт не открыт).
        /// </summary>
        protected bool ReadyToSend()
        {
            if (!Port.IsOpen)
            {
                BusStatus = "Serial port не открыт";
                ErrorModBusStatus = "Порт не открыт";
                HasError = true;
                ERRNO = -1;
                return false;
            }
            return ClearBuffer();
        }

        /// <summary>
        /// Сбрасывает принятое и неотправленное, чтобы ответ относился к текущему запросу.
        /// </summary>
        protected bool ClearBuffer()
        {
            try
            {
                Port.DiscardInBuffer();
                Port.DiscardOutBuffer();
                return true;
            }
            catch (Exception ex)
            {
                BusStatus = "Ошибка очистки буфера: " + ex.Message;
                ErrorModBusStatus = ex.Message;
                HasError = true;
                ERRNO = -1;
                return false;
            }
        }

        protected virtual void Dispose(bool param)
        {
            try
            {
                if (param) if (Port.IsOpen) Port.Close();
            }
            finally
            {
                Port.Dispose();
            }
        }
        #endregion

        #region CRC и кадр
        /// <summary>
        /// CRC-16 Modbus по первым Length - 2 байтам: начало 0xFFFF, полином 0xA001; CRC[0] - младший байт.
        /// </summary>
        public void GetCRC(byte[] message, ref byte[] CRC)
        {
            ushort CRCFull = 0xFFFF;
            for (int i = 0; i < message.Length - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);
                for (int j = 0; j < 8; j++)
                {
                    if ((CRCFull & 0x0001) != 0)
                        CRCFull = (ushort)((CRCFull >> 1) ^ 0xA001);
                    else
                        CRCFull = (ushort)(CRCFull >> 1);
                }
            }
            CRC[0] = (byte)(CRCFull & 0xFF);
            CRC[1] = (byte)(CRCFull >> 8);
        }

        /// <summary>
        /// Заполняет адрес, функцию, начальный регистр и число регистров (старшим байтом вперёд)
        /// и ставит CRC в два последних байта; байты с 6 и далее вызывающий заполняет сам.
        /// </summary>
        public byte[] BuildMessage(byte address, byte type, ushort start, ushort registers, byte[] message)
        {
            byte[] CRC = new byte[2];
            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;
            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
            return message;
        }

        /// <summary>
        /// Byte pairs become registers low byte first, e.g. 34 12 gives 0x1234; count is in bytes.
        /// </summary>
        public ushort[] BytesToUshortU(byte[] value, int start, int count)
        {
            ushort[] res = new ushort[count / 2];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = (ushort)(value[start + 2 * i] | (value[start + 2 * i + 1] << 8));
            }
            return res;
        }
        #endregion

        #region Приём и проверка ответа
        /// <summary>
        /// Ожидаемая длина ответа по первым p принятым байтам: исключение на эту команду
        /// (команда | 0x80) - 5 байт, чужой код функции - 2, 0x03 и 0x65 (команда пользователя
        /// прибора) - счётчик байт + 5, 0x10 - 8 байт.
        /// </summary>
        public virtual long testValue(ref byte[] response, int p, Byte __command, long length)
        {
            switch (p)
            {
                case 2:
                    if (response[1] == (__command | 0x80))
                        length = 5;
                    else if (response[1] != __command)
                        length = 2;
                    break;
                case 3:
                    if (response[1] == 0x03 || response[1] == 0x65)
                        length = response[2] + 5;
                    break;
                case 5:
                    if (response[1] == 0x10)
                        length = 8;
                    break;
            }
            return length;
        }

        /// <summary>
        /// Читает ответ по байту, уточняя длину через testValue. Молчание прибора дольше ReadTimeout
        /// даёт ERRNO -1 и исключение.
        /// </summary>
        protected int GetResponse(ref byte[] response, byte __command)
        {
            long length = response.Length;
            int bytes = 0;
            try
            {
                while (bytes < length)
                {
                    bytes += Port.Read(response, bytes, 1);
                    length = testValue(ref response, bytes, __command, length);
                }
            }
            catch (TimeoutException)
            {
                HasError = true;
                ERRNO = -1;
                ErrorModBusStatus = "Нет ответа от прибора";
                BusStatus = "Нет ответа от прибора, принято <== " + BitConverter.ToString(response, 0, bytes);
                throw new Exception("Нет ответа от прибора");
            }
            return bytes;
        }

        /// <summary>
        /// Читает ответ на запись; ccr меняется на подтверждённое прибором число регистров только
        /// при полном ответе 0x10, иначе остаётся значением вызывающего.
        /// </summary>
        public int GetWriteResponse(ref byte[] response, ref int ccr, byte __command)
        {
            int realread = GetResponse(ref response, __command);
            if (realread == 8 && response[1] == __command)
                ccr = (response[4] << 8) | response[5];
            return realread;
        }

        /// <summary>
        /// Код исключения прибора в ERRNO.
        /// </summary>
        protected int ExceptionToERRNO(byte code)
        {
            switch (code)
            {
                case 0x01:
                case 0x02:
                case 0x03:
                case 0x04:
                    return code;
                case 0x12: return 5;
                case 0x13: return 6;
                case 0x14: return 7;
                case 0x15: return 8;
                case 0x16: return -2; //номер файла архива больше максимального
                case 0x17: return -3; //несуществующий тип запроса
                case 0x19: return 9;  //ошибка CRC запроса к прибору
                case 0x1A: return 10; //запрошенная запись архива отсутствует
                case 0xFF: return -4; //архив пуст или прочитан до конца
                default: return -2;
            }
        }

        /// <summary>
        /// Проверяет CRC, адрес, ответ-исключение, функцию и длину. При ошибке ставит HasError
        /// и ERRNO и бросает исключение (для исключения прибора - "0xNN Исключение").
        /// </summary>
        public void ValidateResponse(byte[] response, int realread, byte address, byte __command)
        {
            string frame = BitConverter.ToString(response, 0, realread);
            if (realread < 5)
            {
                SetError(10, "Ошибка, неполный ответ <== " + frame, "Неполный ответ");
            }
            byte[] CRC = new byte[2];
            byte[] check = new byte[realread];
            Array.Copy(response, check, realread);
            GetCRC(check, ref CRC);
            if (CRC[0] != response[realread - 2] || CRC[1] != response[realread - 1])
            {
                SetError(9, "Ошибка CRC <== " + frame, "Ошибка CRC");
            }
            if (response[0] != address)
            {
                SetError(10, "Ошибка, ответ другого адреса <== " + frame, "Ответ другого адреса");
            }
            if (response[1] == (__command | 0x80))
            {
                string msg = "0x" + response[2].ToString("X2") + " Исключение";
                SetError(ExceptionToERRNO(response[2]), "Ошибка, " + msg + " <== " + frame, msg);
            }
            if (response[1] != __command)
            {
                SetError(10, "Ошибка, ответ другой функции <== " + frame, "Ответ другой функции");
            }
            long need = (__command == 0x10) ? 8 : response[2] + 5;
            if (realread != need)
            {
                SetError(10, "Ошибка, не соответствие длинны ответа <== " + frame, "Не соответствие длинны ответа");
            }
            HasError = false;
            ERRNO = 0;
            BusStatus = "Считано <==  " + frame;
        }

        private void SetError(int errno, string status, string message)
        {
            HasError = true;
            ERRNO = errno;
            BusStatus = status;
            ErrorModBusStatus = message;
            throw new Exception(message);
        }
        #endregion

        #region Чтение 0x03
        /// <summary>
        /// Один запрос 0x03; в values - регистры, собранные старшим байтом вперёд.
        /// </summary>
        protected bool readBytes(byte address, ushort start, ushort registers, ref ushort[] values, int pause)
        {
            byte[] response = new byte[5 + 2 * registers];
            if (!ReadNoConvBytes_(address, start, registers, ref response, pause))
                return false;
            for (int i = 0; i < registers; i++)
            {
                values[i] = (ushort)((response[3 + 2 * i] << 8) | response[4 + 2 * i]);
            }
            return true;
        }

        private bool ReadNoConvBytes_(byte address, ushort start, ushort registers, ref byte[] response, int pause)
        {
            if (!ReadyToSend())
                return false;
            byte[] message = new byte[8];
            message = BuildMessage(address, 0x03, start, registers, message);
            try
            {
                BusStatus = "Отправлено ==> " + BitConverter.ToString(message);
                HasError = false;
                ERRNO = 0;
                Port.Write(message, 0, message.Length);
                if (pause > 0)
                    Thread.Sleep(pause);
                int realread = GetResponse(ref response, 0x03);
                ValidateResponse(response, realread, address, 0x03);
            }
            catch (Exception ex)
            {
                Failed("чтения", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Один запрос 0x03; в res - весь кадр ответа без преобразования (res длиной 5 + 2 * registers).
        /// </summary>
        public bool ReadNoConvBytes(byte address, ushort start, ushort registers, ref byte[] res)
        {
            return ReadNoConvBytes_(address, start, registers, ref res, 0);
        }

        /// <summary>
        /// Чтение с повтором: до TryCount - 1 попыток; порт не открыт/нет ответа (-1), коды 1..3,
        /// 8, 9 и 10 прекращают повторы сразу.
        /// </summary>
        public bool ReadBytes(byte address, ushort start, ushort registers, ref ushort[] values)
        {
            ushort[] read = values;
            bool ok = WithRetry(() => readBytes(address, start, registers, ref read, 0));
            values = read;
            return ok;
        }

        /// <summary>
        /// Одна попытка, без повтора: быстрый опрос наличия прибора.
        /// </summary>
        public bool ReadBytesNoTry(byte address, ushort start, ushort registers, ref ushort[] values)
        {
            return readBytes(address, start, registers, ref values, 0);
        }

        /// <summary>
        /// Одна попытка с паузой 100 мс между запросом и чтением ответа, для медленного ответа.
        /// </summary>
        public bool ReadBytesSh(byte address, ushort start, ushort registers, ref ushort[] values)
        {
            return readBytes(address, start, registers, ref values, 100);
        }
        #endregion

        #region Запись 0x10
        /// <summary>
        /// Один запрос 0x10; регистры уходят старшим байтом вперёд.
        /// </summary>
        protected bool writeBytes(byte address, ushort start, ushort registers, ushort[] values)
        {
            if (!ReadyToSend())
                return false;
            byte[] message = new byte[9 + 2 * registers];
            byte[] response = new byte[8];
            message[6] = (byte)(2 * registers);
            for (int i = 0; i < registers; i++)
            {
                message[7 + 2 * i] = (byte)(values[i] >> 8);
                message[8 + 2 * i] = (byte)values[i];
            }
            message = BuildMessage(address, 0x10, start, registers, message);
            try
            {
                BusStatus = "Отправлено ==> " + BitConverter.ToString(message);
                HasError = false;
                ERRNO = 0;
                Port.Write(message, 0, message.Length);
                int ccr = registers;
                int realread = GetWriteResponse(ref response, ref ccr, 0x10);
                if (!(registers == ccr))
                {
                    ERRNO = 10;
                    HasError = true;
                    BusStatus = "Ошибка, не соответствие длинны записанного  отправленному сообщению  <== " + BitConverter.ToString(response);
                    ErrorModBusStatus = "Ошибка, не соответствие длинны записанного  отправленному сообщению ";
                    throw new Exception("ModBusError");
                }
                ValidateResponse(response, realread, address, 0x10);
            }
            catch (Exception ex)
            {
                Failed("записи", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Запись с повтором: до TryCount - 1 попыток; -1, коды 1..3 и 8..10 прекращают повторы.
        /// </summary>
        public bool WriteBytes(byte address, ushort start, ushort registers, ushort[] values)
        {
            return WithRetry(() => writeBytes(address, start, registers, values));
        }

        /// <summary>
        /// Исключение обмена: если ошибка еще не отмечена (ответ прибора), - статус шины, HasError
        /// и ERRNO -2.
        /// </summary>
        protected void Failed(string what, Exception ex)
        {
            if (HasError)
                return;
            BusStatus = "Ошибка в событии " + what + ": " + ex.Message;
            HasError = true;
            ErrorModBusStatus = ex.Message;
            ERRNO = -2;
        }

        /// <summary>
        /// До TryCount - 1 попыток с паузой ReadTimeout после ошибки; -1 (порт не открыт, нет
        /// ответа), коды 1..3 и 8..10 прекращают повторы сразу.
        /// </summary>
        private bool WithRetry(Func<bool> attempt)
        {
            int count = 1;
            while (count < TryCount)
            {
                if (attempt())
                    return true;
                if (HasError)
                    switch (ERRNO)
                    {
                        case -1:
                        case 1:
                        case 2:
                        case 3:
                        case 8:
                        case 9:
                        case 10:
                            return false;
                    }
                count++;
                if (HasError)
                    Thread.Sleep(Port.ReadTimeout);
            }
            return false;
        }
        #endregion
    }
}
