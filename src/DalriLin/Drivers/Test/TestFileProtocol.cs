/*
 * Emulates the device protocol over a binary file: register number n maps to byte offset 2n, and
 * each read opens, seeks, reads and closes the file. ValidateDev checks the first four bytes
 * against a format code and bytes four to seven against a version range, trying the FileV1 layout
 * before FileV2. ERRNO and HasError raise change notifications through BaseModel.
 */
using DalriLin.Common;
using DalriLin.Drivers.MDEV;
using System;
using System.IO.Ports;
using System.Net.Sockets;
using Common;
using Termostat.Interfaces;
using System.IO;
using Termostat.Drivers.FDEV;
using Termostat.Common.Interfaces;

namespace DalriLin.Drivers.Test
{
    public class TestFileProtocol : DalriLin.Common.BaseModel, IProtocolTest
    {
        const uint curentversion1 = 261217;
       
        const uint curentversion2 = 311220;
        const uint curentversion901_1 = 10522;
        const uint curentversion901_2 = 0x00004F63;

        const uint StandartDevcode900 = 0x1;
        const uint StandartDevcode901 = 0x65;
        public const int Register_Count = 2;
        public const int RU_Encoding = 1251;
        protected int _ERRNO;
        protected bool _haserror;
        protected IDev _Device;

        public TestFileProtocol(IDev _CurDev) 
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

        /// <summary>
        /// Set to 1 by a failed Open or Close and to 0 after a successful one.
        /// </summary>
        public int ERRNO
        {
            get
            {
                return _ERRNO;
            }
            set
            {

                _ERRNO = value;
                OnPropertyChanged(() => ERRNO);
            }

        }
        public bool HasError
        {
            get
            {
                return _haserror;
            }
            set
            {
                _haserror = value;
                OnPropertyChanged(() => HasError);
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
                catch
                {

                }
            }
        }
        public string BusStatus { get; set; }
        public string FileName { get; private set;}
        public BinaryReader BinReader { get; private set; }
        /// <summary>
        /// Reloads the device parameters so FileName follows the current settings before a probe.
        /// </summary>
        private void setport()
        {
            ((FileDev)_Device).LoadParams();
            FileName = ((FileDev)_Device).FileName;        
        }        
        
        public bool Open(int type)
        {
          return Open();
        }
        /// <summary>
        /// Fails with ERRNO 1 when the reader cannot be closed, for example when BinReader is still
        /// null.
        /// </summary>
        public bool Close(int type)
        {
            try
            {
            BinReader.Close();
                BusStatus = "Документ Закрыт " + FileName;
            }
             
            catch
            {
                HasError = true;
                ERRNO = 1;
                return false;
            }
            HasError = false;
            ERRNO = 0;
            return true;
        }
        /// <summary>
        /// Opens with FileMode.Open, so a missing file sets ERRNO 1 and is not created.
        /// </summary>
        public bool Open()
        {
            string mm = ((FileDev)Device).Filename;
            string mm1 = ((FileDev)Device).defaultFilename;
            try
            {
                BinReader = new BinaryReader(File.Open(mm, FileMode.Open));
                BusStatus = "Документ открыт " + mm;
            }

            catch
            {
                HasError = true;
                ERRNO = 1;
                return false;
            }
            HasError = false;
            ERRNO = 0;
            return true;
        }
        public bool Open_()
        {
            return Open();
        }


        public byte[] ReadBytesMassive( UInt16 start, UInt16 registers)
        {

            Open(0);
            int pointer = 0;
            

            // Two bytes per register: start 2 with 2 registers reads bytes 4 to 7.
            pointer = (start * 2);

            BinReader.BaseStream.Seek(pointer, SeekOrigin.Begin);

            // ReadBytes returns fewer bytes near the end of the stream, so a short array can come
            // back rather than null.
            byte[] res = BinReader.ReadBytes(registers * 2);
     

            Close(0);
            return res;

        }
        public ConnectionType ValidateDev()
        {
            // FileV1 wins when both layouts could match; otherwise the FileV2 check decides
            // between FileV2 and noConnect.
            ConnectionType ct = Validate900();
            if (ct == ConnectionType.FileV1)
                return ct;
             ct = Validate901();
            return ct;
        }
        private ConnectionType Validate900()
        {
            

            setport();

            this.Open_();

            try
            {
                byte[] bres = ReadBytesMassive(0, 2);
                // A file shorter than four bytes makes ToUInt32 throw, and the catch turns that
                // into noConnect.
                uint StandCodeNow = BitConverter.ToUInt32(bres, 0);
                // The first four bytes, read with BitConverter, must equal StandartDevcode900 (1)
                // before the version is examined.
                if (StandCodeNow != StandartDevcode900) return ConnectionType.noConnect;


                byte[] resvers = ReadBytesMassive(2, 2);
                if (resvers == null) return ConnectionType.noConnect;
                uint offset = BitConverter.ToUInt32(resvers, 0);
                // FileV1 needs isEquals against curentversion1 to be non-negative and against
                // curentversion2 to be non-positive.
                if (BConverter.isEquals( curentversion1, offset) >= 0 && BConverter.isEquals( curentversion2 , offset) <= 0)
                    return ConnectionType.FileV1;
            }
            catch
            {
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the try.
                this.Close(0);
            }
            return ConnectionType.noConnect;
        }

        private ConnectionType Validate901()
        {


            setport();

            this.Open_();

            try
            {
                byte[] bres = ReadBytesMassive(0, 2);
                uint StandCodeNow = BitConverter.ToUInt32(bres, 0);
                // The FileV2 layout differs only in its leading code 0x65; the version range then
                // uses the 901 bounds.
                if (StandCodeNow != StandartDevcode901) return ConnectionType.noConnect;


                byte[] resvers = ReadBytesMassive( 2, 2);
                if (resvers == null) return ConnectionType.noConnect;
                uint offset = BitConverter.ToUInt32(resvers, 0);
                if (BConverter.isEquals( curentversion901_1, offset)>=0 && BConverter.isEquals( curentversion901_2 ,offset) <= 0)
                    return ConnectionType.FileV2;
            }
            catch
            {
            }
            finally
            {
                this.Close(0);
            }
            return ConnectionType.noConnect;
        }

        /// <summary>
        /// Result is true when the version at offset1 passes the range test, otherwise false.
        /// </summary>
        public bool ValidateDev(byte[] bres, int offset1)
        {
            bool res = false;

            try
            {
                // An array too short for four bytes at offset1 throws here and leaves the result
                // false.
                uint offset = BitConverter.ToUInt32(bres, offset1);
                if (BConverter.isEquals( curentversion1 , offset) >=0  && BConverter.isEquals(curentversion901_1, offset)<=0  )
                    res = true;


            }
            catch
            {
            }
            finally
            {

            }

            return res;

        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool param)
        {
            
        }
    }
}
