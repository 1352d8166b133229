/*
 * Probes a ModBus device over the serial port taken from a MechanismDev and wraps the register
 * reads and writes that the probe and the sheet transfer need. ValidateDev tries the 900 layout
 * and then the 901 layout; each opens the port, reads the register at data_po_900 and compares the
 * value against a version range. Methods named not_reopen or NotReopen expect the port to be open
 * already. ReadBytesMassive, readBytesMassiveNO, ReadBytesMassiveSh and WriteMassive open and
 * close it around one transfer. The retrying wrappers stop early on the ERRNO values each treats
 * as final and pause between failed attempts.
 */
using DalriLin.Common;
using DalriLin.Drivers.MDEV;
using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common;
using Termostat.Interfaces;
using Termostat.Common.Interfaces;

namespace DalriLin.Drivers.Test
{
    public class TestDevProtocol : global::Common.ModBusBase.ModBus, IProtocolTest
    {
        const uint curentversion1 = 261217;
        const uint curentversion2 = 311220;
        /// <summary>
        /// The 32-bit code that ValidateDev(byte[], int) expects at offset1+4.
        /// </summary>
        const uint StandartDevcode = 2880154539;
        const uint curentversion900_1 = 261217;
        const uint curentversion900_2 = 311220;
        const uint curentversion901_1 = 10522;
        const uint curentversion901_2 = 0x00004F63;
        protected IDev _Device;

        /// <summary>
        /// Function code that testValue treats like 0x03, sizing its reply from the byte-count
        /// field.
        /// </summary>
        public const byte UserComand_D = 0x65;

        public TestDevProtocol(IDev _CurDev)
        {
            try
            {
                Device.Dispose();
            }
            catch
            {

            }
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
                // _Device is assigned first, so it keeps the new value even when closing the old
                // port or the MechanismDev cast throws; such errors are swallowed.
                try
                {
                    _Device = value;
                    Close();
                    Port.Dispose();
                    Port = new SerialPort();
                    Port = ((MechanismDev)_Device).Port;
                  
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Reloads the device parameters and takes its Port, so each open uses the current
        /// settings; _Device must be a MechanismDev or the cast throws.
        /// </summary>
        private void setport()
        {
            ((MechanismDev)_Device).LoadParams();
            Port = ((MechanismDev)_Device).Port;        
        }
        /// <summary>
        /// Also reports false when accessing Port throws.
        /// </summary>
        public bool IsActive()
        {
            try
            {
                if (Port.IsOpen) return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
       
      
        public bool Open(int type)
        {
           return Open();
        }
        public bool Close(int type)
        {
            return Close();
        }
        /// <summary>
        /// Open on an already open port closes it and returns false, so two calls in a row leave
        /// the port closed; Open_ covers that case.
        /// </summary>
        public override bool Open()
        {
            if (Port.IsOpen)
            {
                BusStatus = Port.PortName + " уже открыт";
                Close();
               return false;
            }
            else
            {
              // Parameters are reloaded only on this path, right before the base class opens the
              // port.
              setport();
              return base.Open();
            }
           
        }
        public bool Open_()
        {
            bool res = Open();
            if(!res)
            {
                // If Open failed because the port was open, Open has just closed it, so this
                // reopens it without reloading parameters. Any other failure gets one more
                // base.Open attempt.
                res = base.Open();
            }
            return res;
        }
        private ConnectionType Validate901()
        {
            byte[] confbyt = new byte[] { 0x1, 0x01, 0x1, 0x1 };
            setport();
            this.Open_();

            try
            {
                // This is a single attempt with no retries; a null reply ends the check with
                // noConnect.
                byte[] bres = ReadBytesnoTryMassive_not_reopen(ModBusMapTest.data_po_900, 2);
                if (bres == null) return ConnectionType.noConnect;

                // The first four bytes, in the low-byte-first order that ReversCopyByte produces,
                // form the compared value. DevV2 needs isEquals against curentversion901_1 to be
                // non-negative and against curentversion901_2 to be non-positive.
                uint offset = BitConverter.ToUInt32(bres, 0);
                if(BConverter.isEquals(curentversion901_1 ,offset)  >=0 && BConverter.isEquals(curentversion901_2 , offset) <= 0)
                    return Termostat.Common.Interfaces.ConnectionType.DevV2;
            }
            catch
            {
            }
            finally
            {
                // Closes the port on every exit, including the early null return, so the next
                // check starts from a closed port.
                this.Close();
            }
            return ConnectionType.noConnect;
        }
        
        private String convrtarraytodevversion(byte[] value, int offset)
        {
            if (value == null)
                return "";
            String res = "";
            try
            {
                for (int i = 0; i<3; i++)
                {
                res += value[i+offset].ToString();
                res += ".";
                }
                res += value[3+offset].ToString();
            }

            catch
            {
                return res;
            }
            return res;
        }
        private ConnectionType Validate900()
        {         
            byte[] confbyt = new byte[] { 0x2, 0x01, 0x2, 0x2 };
            setport();
            this.Open_();
          
            try
            {
                // Both reads must succeed. The value at vers_900 is checked only for presence; the
                // version range is taken from the data_po_900 reply.
                byte[] bres = ReadBytesnoTryMassive_not_reopen(ModBusMapTest.data_po_900, 2);
                if (bres == null) return ConnectionType.noConnect;

                byte[] resvers = ReadBytesnoTryMassive_not_reopen(ModBusMapTest.vers_900, 2);
                if (resvers == null) return ConnectionType.noConnect;
                uint offset  = BitConverter.ToUInt32(bres, 0);
                // DevV1 needs isEquals against curentversion900_1 to be non-negative and against
                // curentversion900_2 to be non-positive.
                if (BConverter.isEquals(curentversion900_1, offset)>=0 && BConverter.isEquals(curentversion900_2, offset) <= 0)
                    return ConnectionType.DevV1;
            }
            catch
            {
            }
            finally
            {
                this.Close();
            }
            return ConnectionType.noConnect;
        }



        public ConnectionType ValidateDev()
        {
         
            // The 900 check runs first and its DevV1 result wins; otherwise Validate901 gives
            // DevV2 or noConnect. Each check opens and closes the port itself.
            ConnectionType ct = Validate900();
            if (ct == ConnectionType.DevV1)
                return ct;
            return Validate901();
        }

        public bool ValidateDev(byte[] bres, int offset1)
        {
            bool res = false;

            try
            {
                // Returns true only when the four bytes at offset1+4 equal StandartDevcode; an
                // array too short for the reads throws and leaves false.
                uint stcode = BitConverter.ToUInt32(bres, offset1+4);
                if (stcode == StandartDevcode)
                    res = true;

                uint offset = BitConverter.ToUInt32(bres, offset1);
                if (BConverter.isEquals(curentversion900_1,offset) >=1 && BConverter.isEquals(curentversion900_2 ,offset)<= -1 )
                    res = res;


            }
            catch
            {
            }
            finally
            {

            }

            return res;

        }
        public byte[] readBytesMassiveNO(UInt16 start, UInt16 registers)
        {
            Open();
            // Raw reply buffer: address, function, byte count, 2*registers data bytes and a
            // two-byte CRC, so 2 registers need 9 bytes.
            byte[] res = new byte[5 + 2 * registers];
            if (!this.ReadNoConvBytes( (byte)((MechanismDev)this.Device).Address, start, registers, ref res))
                res = null;
                  
            Close();
            return res;

        }

        public byte[] ReadBytesMassiveNO(UInt16 start, UInt16 registers)
        {
            // count starts at 1 and the loop runs while count < TryCount, so a TryCount of 3
            // allows two attempts.
            int count = 1;
            byte[] readres = null;
         
           
            bool trying = true;
            while ((count < TryCount) & (trying))
            {
                readres = readBytesMassiveNO(start, registers);
                if (readres  != null)
                {
                    trying = false;
                }
  
                // ERRNO 1, 2, 3, 8 and 9 end the retries with null; -1, -3, 5, 6, 7 and unlisted
                // codes fall through to another attempt.
                if (HasError)
                    switch (ERRNO)
                    {
                        case -1:
                            break;
                        case -3:
                            break;
                        case 1:
                        case 2:
                        case 3:
                            return null;
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                            break;
                        case 8:
                            return null;
                        case 9:
                            return null;
                    }

                // The pause between failed attempts is the port read timeout, in milliseconds.
                if (HasError)
                    Thread.Sleep(Port.ReadTimeout);
                    
                count++;

            }
            // Reaching the retry limit without a successful read returns null.
            if (!(count < TryCount) && trying)
            {
                return null;
            }
            return readres;

        }
        public byte[] ReadBytesMassive(UInt16 start, UInt16 registers)
        {

            Open();
            // On a failed read the array stays zero-filled and is still returned.
            byte[] res = new byte[2 * registers];
            ushort[] bres = new ushort[registers];

           if( ReadBytes( (byte)((MechanismDev)this.Device).Address, start, registers, ref bres))
            {
                ReversCopyByte(ref res, bres, registers, 0);
            }
            
            Close();
            return res;

        }

        /// <summary>
        /// Same as ReadBytesMassive, but the caller must have opened the port.
        /// </summary>
        public byte[] ReadBytesMassive_not_reopen(UInt16 start, UInt16 registers)
        {
          
            byte[] res = new byte[2 * registers];
            ushort[] bres = new ushort[registers];

            if (ReadBytes((byte)((MechanismDev)this.Device).Address, start, registers, ref bres))
            {
                ReversCopyByte(ref res, bres, registers, 0);
            }
         
            return res;

        }
        /// <summary>
        /// Unlike ReadBytesMassive_not_reopen, this uses ReadBytesNoTry and returns null on
        /// failure, which the Validate checks rely on.
        /// </summary>
        public byte[] ReadBytesnoTryMassive_not_reopen(UInt16 start, UInt16 registers)
        {
            byte[] res = new byte[2 * registers];
            ushort[] bres = new ushort[registers];

            if (ReadBytesNoTry((byte)((MechanismDev)this.Device).Address, start, registers, ref bres))
            {
                ReversCopyByte(ref res, bres, registers, 0);
            }
            else
                return null;
            return res;

        }

        /// <summary>
        /// Same shape as ReadBytesMassive but reads through ReadBytesSh.
        /// </summary>
        public byte[] ReadBytesMassiveSh(UInt16 start, UInt16 registers)
        {

            Open();
            byte[] res = new byte[2 * registers];
            ushort[] bres = new ushort[registers];

          if (ReadBytesSh( (byte)((MechanismDev)this.Device).Address, start, registers, ref bres))
          {
              ReversCopyByte(ref res, bres, registers, 0);
          }

         Close();
          return res;

        }
        /// <summary>
        /// Writes each ushort low byte first, starting at offset: 0x1234 becomes 0x34, 0x12.
        /// </summary>
        public void ReversCopyByte(ref byte[] dest, ushort[] data, int count, int offset)
        {
            int j = offset;
            for (int i = 0; i < count; i++)
            {
                dest[j++] = (byte)data[i];
                dest[j++] = (byte)(data[i] >> 8);
            };
        }
        /// <summary>
        /// Swaps each byte pair in place from offset while the pair's first index is below count;
        /// AA BB CC DD with count 3 becomes BB AA DD CC.
        /// </summary>
        public void ReversCopyByte(ref byte[] dest, int count, int offset)
        {
            for (int i = offset; i < count; i += 2)
            {
                byte padding = dest[i + 1];
                dest[i + 1] = dest[i];
                dest[i] = padding;
            };
        }
        /// <summary>
        /// Passing length minus one swaps every full pair and leaves a trailing odd byte untouched,
        /// so five bytes swap 0-1 and 2-3.
        /// </summary>
        public void ReversCopyByte(ref byte[] dest)
        {
            ReversCopyByte(ref dest, (dest.Count() - 1), 0);
        }

     
        /// <summary>
        /// Packs the bytes into registers with BytesToUshortU and writes them. NeedTransposition
        /// selects WriteBytes; otherwise WritenoConvBytes is used, with its retries. The port is
        /// closed on both failure and success.
        /// </summary>
        public bool WriteMassive(UInt16 start, byte[] value,bool NeedTransposition )
        {
            Open();

            ushort[] ushvalues=null;
            if (NeedTransposition)
            {
                ushvalues = BytesToUshortU(value, 0, value.Count());
                if (!WriteBytes( (byte)((MechanismDev)this.Device).Address, start,
                (ushort)(ushvalues.Count()), ushvalues))
                {
                    Close();
                    return false;
                }
            }

            else
            {
                 ushvalues = BytesToUshortU(value, 0, value.Count());
                if (!WritenoConvBytes((byte)((MechanismDev)this.Device).Address, start,
                (ushort)(ushvalues.Count()), ushvalues))
                {
                    Close();
                    return false;
                }
            }
                

            Close();
            return true;

        }
        /// <summary>
        /// Same write without opening or closing the port, so getsheet can use it on a port that is
        /// already open.
        /// </summary>
        public bool WriteMassiveNotReopen(UInt16 start, byte[] value, bool NeedTransposition)
        {
            ushort[] ushvalues = null;
            if (NeedTransposition)
            {
                ushvalues = BytesToUshortU(value, 0, value.Count());
                if (!WriteBytes((byte)((MechanismDev)this.Device).Address, start,
                (ushort)(ushvalues.Count()), ushvalues))
                {
                    return false;
                }
            }

            else
            {
                ushvalues = BytesToUshortU(value, 0, value.Count());
                if (!WritenoConvBytes((byte)((MechanismDev)this.Device).Address, start,
                (ushort)(ushvalues.Count()), ushvalues))
                {
                    return false;
                }
            }


            return true;

        }
        public bool WritenoConvBytes(byte address, UInt16 start, UInt16 registers, ushort[] values)
        {
            // The attempt runs inside the loop condition, so a success on any pass exits with
            // count still below TryCount and returns true.
            int count = 1;

            while ((count < TryCount) && !writenoconvBytes(address, start, registers, values))
            {
                // -1 (port not open), 1, 2, 3, 8, 9 and 10 (length mismatch) stop at once with
                // false. -2, 5, 6 and 7 retry, pausing for the read timeout when HasError is set.
                if (HasError)
                    switch (ERRNO)
                    {
                        case -1:
                            return false;
                        case -2:
                            break;

                        case 1:
                        case 2:
                        case 3:
                            return false;
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                            break;
                        case 8:
                            return false;
                        case 9:
                            return false;
                        case 10:
                            return false;
                    }
                count++;
                if (HasError)
                    Thread.Sleep(Port.ReadTimeout);
            }

            if (!(count < TryCount))
            {
                return false;
            }
            return true;



        }




        public bool writenoconvBytes(byte address, UInt16 start, UInt16 registers, ushort[] values)
        {
            if (Port.IsOpen)
            {
                if (!ClearBuffer())
                    return false;
                // Function 16 frame: address, function, start and count of two bytes each, byte
                // count at index 6, data from index 7 and a two-byte CRC, giving 9 + 2*registers
                // bytes; 3 registers give 15. BuildMessage then produces the frame that is sent.
                byte[] message = new byte[9 + 2 * registers];
                // The reply to function 16 holds address, function, start and count plus CRC:
                // eight bytes.
                byte[] response = new byte[8];
                byte function = 0x10;

                //Add bytes to message
                message[6] = (byte)(2 * registers);
                NoReversCopyByte(ref message, values, registers);

                //Convert Message fields to Hex for transmission
                message = BuildMessage(address, function, start, registers, message);



                try
                {
                    BusStatus = "Отправлено ==> " + BitConverter.ToString(message);

                    // Error state is reset right before sending, so any later ERRNO comes from
                    // this write.
                    HasError = false;
                    ERRNO = 0;
                    Port.DiscardInBuffer();
                    Port.Write(message, 0, message.Length);
                    Port.BaseStream.Flush();
                    Thread.Sleep(100);
                    int ccr = registers;

                    // ccr starts as the register count sent and is passed by reference; if it
                    // differs afterwards, ERRNO becomes 10 and the write fails.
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

                    BusStatus = "Ошибка в событии записи: " + ex.Message;

                    // An error already recorded, such as ERRNO 10, is kept; only an unrecorded
                    // exception becomes ERRNO -2.
                    if (!HasError)
                    {
                        HasError = true;
                        ErrorModBusStatus = ex.Message;
                        ERRNO = -2;
                    }

                    return false;
                }
                // Returns true only when ValidateResponse left ERRNO at 0.
                if (ERRNO == 0)
                    return true;
                return false;

            }
            else
            {
                BusStatus = "Serial port не открыт";
                ErrorModBusStatus = "Порт не открыт";
                HasError = true;
                ERRNO = -1;

                return false;



            }

        }
   
        /// <summary>
        /// Same low-byte-first order as ReversCopyByte, but fixed to start at index 7, after the
        /// byte-count field.
        /// </summary>
        private void NoReversCopyByte(ref byte[] dest, ushort[] data, int count)
        {
            int j = 7;
            for (int i = 0; i < count; i++)
            {
                dest[j++] = (byte)data[i];
                dest[j++] = (byte)(data[i] >> 8);
            };
        }
        /// <summary>
        /// Joins two registers low byte first, with data[poz] supplying bytes 0 and 1. {0x0000,
        /// 0x3F80} gives 00 00 80 3F, which is 1.0 on a little-endian machine; poz+1 must be inside
        /// the array.
        /// </summary>
        public Single DataUshortToFloat(ushort[] data, int poz)
        {
            int j = 0;
            byte[] b = new byte[4];
            b[j++] = (byte)data[poz];
            b[j++] = (byte)(data[poz] >> 8);
            b[j++] = (byte)(data[1+poz]);
            b[j++] = (byte)(data[1+poz] >> 8);

            Single value = 0;
            value = System.BitConverter.ToSingle(b, 0);

            return value;
        }
        /// <summary>
        /// Built from four bytes only, so the result never exceeds UInt32.MaxValue; {0x0001,
        /// 0x0000} gives 1.
        /// </summary>
        public UInt64 DataUshortToULong(ushort[] data, int poz)
        {
            int j = 0;
            byte[] b = new byte[4];
            b[j++] = (byte)data[poz];
            b[j++] = (byte)(data[poz] >> 8);
            b[j++] = (byte)(data[1 + poz]);
            b[j++] = (byte)(data[1 + poz] >> 8);

            UInt64 value = 0;
            value =System.BitConverter.ToUInt32(b, 0);

            return value;
        }

        public Single DataByteToFloat(byte[] data, int poz)
        {
           return System.BitConverter.ToSingle(data, poz);
        }
        private byte[] getsheet(byte address, UInt16 sheetnum)
        {
            // The request is 64 registers (128 bytes): operation code 25 in bytes 0-3 and the
            // sheet number in bytes 4-7, both as four-byte BitConverter values, with the rest
            // zero.
            UInt16 Sheet_size = 64;
            byte[] opr = new byte[2* Sheet_size];
            byte[] operation_type = BitConverter.GetBytes((UInt32)25);
            byte[] opersheet = BitConverter.GetBytes((UInt32)sheetnum);
            for (int i = 0; i < operation_type.Count(); i++)
            {
                opr[i] = operation_type[i];
                opr[i + 4] = opersheet[i];
            }
            // Written to register 1476 on the open port; the 256-byte reply matches the size of a
            // Sheet buffer.
            bool wrtok = WriteMassiveNotReopen(1476, opr,true );
            if (!wrtok)
                return null;

            byte[] res = new byte[256];
            System.Threading.Thread.Sleep(20);
            int aval = this.GetSheetResponse(ref res);

            // Zero bytes read means a timeout or too many partial reads, and is reported as null.
            if (aval == 0)
                return null;
            else
                
                return res;
        }
        /// <summary>
        /// Gives up after 11 partial reads roughly 10 ms apart, or on no reply within the read
        /// timeout (ERRNO -1), and returns 0, which getsheet treats as failure.
        /// </summary>
        protected int GetSheetResponse(ref byte[] response)
        {
            int bytes = 0;
            HasError = false;
            ERRNO =0;
            long length = response.Length;
            long cr = 0;
            try
            {
                while (bytes < length)
                {
                    // Each Read fills the rest of the buffer after the bytes already received, so
                    // a successful return always equals the buffer length.
                    bytes += Port.Read(response, bytes, (int)length - bytes);
                    cr++;
                    System.Threading.Thread.Sleep(10);
                    if (cr > 10)
                    {
                        return 0;
                    }
                }
            }
            catch (TimeoutException)
            {
                HasError = true;
                ERRNO = -1;
                return 0;
            }
            BusStatus = "Считано <==  " + System.BitConverter.ToString(response);
            return bytes;
        }

        public byte[] GetSheetNOC(ushort sheetnum)
        {
            byte[] res = null;
            int count = 1;
            bool trying = true;
            while ((count < TryCount) & (trying))
            {
                // Each attempt sends the sheet request and reads the reply; a non-null result ends
                // the loop.
                res = getsheet( (byte)((MechanismDev)this.Device).Address, sheetnum);
                if (res != null)
                {
                    trying = false;
                }
                // The same ERRNO codes as in ReadBytesMassiveNO abort with null; the rest retry.
                if (HasError)
                    switch (ERRNO)
                    {
                        case -1:
                            break;
                        case -3:
                            break;
                        case 1:
                        case 2:
                        case 3:
                            return null;
                        case 5:
                        case 6:

                            break;
                        case 7:
                            break;
                        case 8:
                            return null;
                        case 9:
                            return null;
                    }





                // After an error the port is closed, left for 500 ms and reopened with freshly
                // loaded parameters before the next attempt.
                if (HasError)
                {
                    Close();
                    Thread.Sleep(500);
                    Open();
                }
                
                count++;

            }
            if (!(count < TryCount) && trying)
            {
                return null;
            }
            return res;
        }

        public byte[] Creatheader()
        {

            // Eight bytes: operation code 710 in bytes 0-3 and the first four bytes read from
            // data_po_900 in bytes 4-7; the port must already be open.
            byte[] res = new byte[8];
            byte[] sser = ReadBytesMassive_not_reopen(ModBusMapTest.data_po_900, 2);
            byte[] operation_type = BitConverter.GetBytes((UInt32)710);
            Array.Copy(operation_type, 0, res, 0, 4);
            if(sser !=null)
               Array.Copy(sser, 0, res, 4, 4);
            else
                return null;

            return res;

        }

        /// <summary>
        /// Adjusts the expected reply length from p and the response bytes. At p 2, a function byte
        /// that is neither the command nor command|0x80 sets length 2, and an exception reply
        /// (command|0x80) sets 5. At p 3, function 0x03 or UserComand_D sets the byte count plus 5,
        /// so 4 data bytes give 9. At p 5, function 0x10 sets 8. Any other case returns length
        /// unchanged.
        /// </summary>
        public override long testValue(ref byte[] response, int p, Byte __command, long length)
        {
            switch (p)
            {
                case 2: //if packet computing partially
                    if (((__command | 0x80) ^ response[1]) != 0) //check error response etc
                    {
                        if ((__command ^ response[1]) != 0)
                        {
                            length = 2;
                        }
                    }
                    else
                    {
                        if ((response[1] & 0x80) != 0)  //check is error 
                        {
                            length = 5;
                        }

                    }
                    break;
                case 3:
                    if (response[1] == 0x03 || response[1] == UserComand_D)
                    {
                        length = response[2] + 5;
                    }
                    break;




                case 5:
                    if (response[1] == 0x10)
                    {
                        length = 8;
                    }
                    break;

            }
            return length;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected override void Dispose(bool param)
        {
            try
            {
                // When param is true, an open port is closed first. The finally block always
                // closes and disposes Port, then re-registers the object for finalization.
                if (param) if (Port.IsOpen) Port.Close(); //убрать управляемые ресурсы
            }
            finally
            {
                Port.Close();
                Port.Dispose();//убрать не управляемые ресурсы
                GC.ReRegisterForFinalize(this);
            }
        }
    }
}
