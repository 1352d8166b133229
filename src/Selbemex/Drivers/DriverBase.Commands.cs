/*
 * Moves device settings between the instrument and settings files and runs single device commands,
 * sharing the InOutProtocol and WorkProtocol links and the DevSystembuf, DB1Buffer, DB2Buffer and
 * BufferCurrent fields. Public starter methods hand a WorkProc_Type to the WorkProc worker only
 * when it is idle, and the handlers taking DoWorkEventArgs copy that argument into e.Result before
 * doing their work. Writing cuts a flat byte image into blocks sent to device addresses. File
 * creation builds a 1168-byte image from the device or from zeros, patches it through
 * setdiffSettings, SetdiffDB and fixed values, and then seals it with two GetCRC checksums. The
 * set*Param helpers each store four bytes and return the next offset, so their calls chain.
 */
using Termostat.Common.Interfaces;
using System;
using System.ComponentModel;
using EventPoolEnum;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Unversal.Interfaces;
using Termostat.units;
using UEventPools;
 
using DalriLin.Unit;
using DalriLin.Common;
using System.IO;
using DalriLin;
using System.Collections.Generic;
using System.Text;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.Drivers
{
    public partial class DriverBase : BaseModel, IDriver
    {

        #region Properties

        /// <summary>
        /// Writes a flat settings image to the device: three 40-byte and four 80-byte blocks for
        /// each of two DB areas, then a 36-byte and a 32-byte system block. Addresses advance by
        /// half the byte step. For example, the second 40-byte block (i=1) comes from bytes
        /// 232..271 and goes to address 96+20=116. value must hold at least 1116 bytes, because the
        /// last block ends at 796+3*80+80. The link opened here stays open for every write and is
        /// closed in finally on every path.
        /// </summary>
        private void write2_3mode(byte[] value)
        {
            try
            {
                var tf = Singleton<AppContext>.Instance.TF;
                InOutProtocol.Open(0);
                // The device CRC is read into CRCPrev before anything is written. If that read
                // throws, getCRC reports it and returns false, and the method returns with nothing
                // written. The finally still closes the link.
                if (!getCRC(ref CRCPrev)) return;
                    int offset = 40;

                // DB1 TV blocks: source bytes 192, 232 and 272 go to addresses 96, 116 and 136.
                for (int i=0;i<3;i++)
                {
                    byte[] bufferTV = new byte[40];

                    Array.Copy(value, 192 + offset * i, bufferTV, 0, 40);
                    InOutProtocol.WriteMassiveNotReopen((ushort)(96 + (offset / 2) * (i)), bufferTV, true);

                    // A write error is passed to MSG and the loop goes on, so later blocks are
                    // still written and the status-bar message is still posted.
                    if (InOutProtocol.HasError) 
                        MSG(InOutProtocol);
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Отправлены настройки для БД1 ТВ" + (i + 1).ToString()));
                }

                offset = 80;

                // DB1 IK blocks begin right after the three TV blocks, at 192+120=312. Sources
                // 312, 392, 472 and 552 go to addresses 156, 196, 236 and 276.
                for (int i = 0; i < 4; i++)
                {
                    byte[] bufferIK = new byte[80];
                    Array.Copy(value, (192 +120) + offset * i, bufferIK, 0, 80);

                    InOutProtocol.WriteMassiveNotReopen((ushort)(96 + 60 + (offset / 2) * (i)), bufferIK, true);

                    if (InOutProtocol.HasError) 
                        MSG(InOutProtocol);
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Отправлены настройки для БД1 ИК"));
                }

                // DB2 uses the same layout 484 bytes further into the image (192+484=676) and 242
                // addresses higher (96+242=338), keeping the rule of one address per two bytes.
                offset = 40;

                for (int i = 0; i < 3; i++)
                {
                    byte[] bufferTV = new byte[40];
                    Array.Copy(value,(676)+ offset * i, bufferTV, 0, 40);
                    InOutProtocol.WriteMassiveNotReopen((ushort)(338 + (offset / 2) * (i)), bufferTV, true);

                    if (InOutProtocol.HasError) 
                        MSG(InOutProtocol);
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Отправлены настройки для БД2 ТВ" + (i + 1).ToString()));
                }

                offset = 80;
                for (int i = 0; i < 4; i++)
                {
                    byte[] bufferIK = new byte[80];
                    // DB2 IK blocks follow the DB2 TV blocks at 676+120=796. Sources 796, 876, 956
                    // and 1036 go to addresses 398, 438, 478 and 518.
                    Array.Copy(value, (676+40*3) + offset * i, bufferIK, 0, 80);

                    InOutProtocol.WriteMassiveNotReopen((ushort)(338 +60+ (offset / 2) * (i)), bufferIK, true);

                    if (InOutProtocol.HasError) 
                        MSG(InOutProtocol);
                    Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Отправлены настройки для БД2 ИК"));
                }
        
                // The system part is written last. Bytes 120..155 go to address 60 and bytes
                // 160..191 go to address 80. These are the ranges that setdiffSettings fills.
                byte[] buffersys = new byte[36];
                Array.Copy(value, 120, buffersys, 0, 36);
                byte[] buffersysConst = new byte[32];
                Array.Copy(value, 160, buffersysConst, 0,32);
                bool s1 =InOutProtocol.WriteMassiveNotReopen(60, buffersys, true);
                if (InOutProtocol.HasError) 
                    MSG(InOutProtocol);
                bool s2=InOutProtocol.WriteMassiveNotReopen(80, buffersysConst, true);
                if (InOutProtocol.HasError) 
                    MSG(InOutProtocol); 
                Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Отправлены системные настройки "));
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining writes. Blocks already sent stay on the
                // device, and the user is shown the message while the stack trace goes to the
                // console.
                Singleton<AppContext>.Instance.ErrorReportMSG("Запись настроек прервана.\n" + ex.Message, "Запись настроек", MsgType.Error);
                Console.WriteLine(ex.StackTrace);
            }
            finally
            {
                InOutProtocol.Close(0);
            }
  
        }




        /// <summary>
        /// Reads two bytes at address 582 over the already open link into value[0] and value[1], so
        /// value must have room for at least two bytes. It returns false only when the read or the
        /// copy throws. A protocol error flagged after the read is passed to MSG, and the method
        /// still returns true.
        /// </summary>
        public bool getCRC(ref byte[] value)
        {
            try
            {
                var tt =InOutProtocol.ReadBytesMassive_not_reopen(582, 2);
                value[0]=tt[0];
                value[1] = tt[1];
                
                if (InOutProtocol.HasError) MSG(InOutProtocol);
                return true;
            }
            catch(Exception ex)
            {
                Singleton<AppContext>.Instance.ErrorReportMSG("Чтение CRC завершено ошибкой.\n" + ex.Message, "", MsgType.Error);

                return false;
            }
        }

        /// <summary>
        /// Compares two checksums byte by byte. Two nulls count as equal, one null as unequal, and
        /// different lengths as unequal. For example, {0x12,0x34} and {0x12,0x35} differ at index 1
        /// and return false.
        /// </summary>
        public bool EqualsCRC(byte[] CRC0, byte[] CRC1)
        {
            bool result = true;
            if (CRC0 == null && CRC1 != null)
                return false;
            if (CRC0 != null && CRC1 == null)
                return false;

            if (CRC0 == null && CRC1 == null)
                return result;
            if (CRC0.Length != CRC1.Length)
                return false;
            for (int i = 0; i < CRC0.Length; i++)
                if (CRC0[i] != CRC1[i])
                    return false;
            return result;
        }


        /// <summary>
        /// Worker handler that writes WorkFileName as two sheets: a header sheet, then the
        /// parameter image. The image comes from the device when a connection type is set;
        /// otherwise it starts from zeros with a few fixed bytes. Both paths apply the same patches
        /// and checksums.
        /// </summary>
        private void CreateParamsFile(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            FileWorkProtocol file = new FileWorkProtocol(new Termostat.Drivers.FDEV.FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
            file.Device.CT = ConnectionType.noConnect;
            ((FileDev)file.Device).Filename = WorkFileName;
            ((FileDev)file.Device).defaultFilename = WorkFileName;
            // Makes sure the file exists before the file link is opened on it.
            if (!File.Exists(WorkFileName))
            {
               FileStream  fs = File.Create(WorkFileName);
                fs.Close();
            }
            // The 1168-byte template is used as-is only in the offline branch. The connected
            // branch replaces it with the read result, and the later offsets up to 1119 and the
            // checksum slots at Length-8 and Length-4 rely on that array being just as long.
            byte[] bal = new byte[1168];

            if ((InOutProtocol.Device.CT != ConnectionType.noConnect) && (InOutProtocol.Device.CT != ConnectionType.noConnect_))
            {
                // WorkProtocol on link 0 and the file on link 1 stay open for the whole block. The
                // finally closes them file first, then the device.
                WorkProtocol.Open(0);
                file.Open(1);
                try
                {
                    byte[] header = WorkProtocol.Creatheader();
                    file.AddSheet(header);
                    bal = WorkProtocol.ReadBytesMassive_not_reopen(0, 584);

                    // DevSystembuf fields overwrite bytes 112..191, then SetdiffDB patches DB
                    // areas 0 and 1 in that order. The fixed floats below are written afterwards,
                    // so they take precedence over anything SetdiffDB put at the same offsets.
                    setdiffSettings(ref bal);
                    SetdiffDB(ref bal, 0);
                    SetdiffDB(ref bal, 1);

                    // Five float pairs are forced in each DB area: 0.06 at bytes 372..391 and 60
                    // at 392..411. The second loop repeats this 484 bytes later, at 856..875 and
                    // 876..895, which matches the DB spacing used by write2_3mode.
                    int offset1rank = 372;
                    int offset2srank = 392;
                    for (int i = 0; i < 5; i++)
                    {
                        byte[] param1 = BitConverter.GetBytes(0.06f);
                        param1.CopyTo(bal, offset1rank);
                        offset1rank += sizeof(float);

                        byte[] param2 = BitConverter.GetBytes(60f);
                        param2.CopyTo(bal, offset2srank);
                        offset2srank += sizeof(float);

                    }

                    offset1rank = 856;
                    offset2srank = 876;
                    for (int i = 0; i < 5; i++)
                    {
                        byte[] param1 = BitConverter.GetBytes(0.06f);
                        param1.CopyTo(bal, offset1rank);
                        offset1rank += sizeof(float);

                        byte[] param2 = BitConverter.GetBytes(60f);
                        param2.CopyTo(bal, offset2srank);
                        offset2srank += sizeof(float);

                    }

                    // Two CRC-16 values are stored. The first covers bytes 164 up to Length-8 and
                    // is written at Length-8. The second covers everything up to Length-4,
                    // including the first CRC. For 1168 bytes these are 164..1159 stored at 1160
                    // and 0..1163 stored at 1164, so the first CRC must be in place before the
                    // second is computed.
                    byte[] crctmp = new byte[2];
                    byte[] crctmp1 = new byte[2];
                    GetCRC(bal, ref crctmp, 164, bal.Length - 8);
                    Array.Copy(crctmp, 0, bal, bal.Length - 8, 2);

                    GetCRC(bal, ref crctmp1, 0, bal.Length - 4);
                    Array.Copy(crctmp1, 0, bal, bal.Length - 4, 2);

                    file.AddSheet(bal);
                    
                }
                finally { file.Close(1); WorkProtocol.Close(0); }
              
            }
            else
            {
            // Offline path. The header choice depends on the tree builder's treeCode: -1 selects
            // CreatheaderVirtual, and any other value selects CreatheaderVirtual_2.
            try
            {
                    file.Open(1);
                    byte[] header = new byte[8];
                    
                    if (((Termostat.TreeBuilder.Tree_Builder)Singleton<AppContext>.Instance.TBuilder).DTm.treeCode ==-1)
                        header = WorkProtocol.CreatheaderVirtual() ;
                    else
                        header = WorkProtocol.CreatheaderVirtual_2();

                    file.AddSheet(header);

                    // BitConverter.GetBytes on a char yields two UTF-16 bytes. Index 0 is the low
                    // byte, so each of bytes 100..103 becomes 0x2D.
                    bal[100] = BitConverter.GetBytes('-')[0];
                    bal[101] = BitConverter.GetBytes('-')[0];
                    bal[102] =BitConverter.GetBytes('-')[0];
                    bal[103] = BitConverter.GetBytes('-')[0];

                    // The value 1 is stored as a four-byte uint in machine byte order at 632 and
                    // at 1116 (632+484), the same relative position in each DB area.
                    byte[] memObj = BitConverter.GetBytes((uint)1);
                    memObj.CopyTo(bal, 632);

                    byte[] memObja = BitConverter.GetBytes((uint)1);
                    memObja.CopyTo(bal, 1116);

                    byte[] h = BitConverter.GetBytes((uint)1);
                  

                    // From here on, the offline image gets the same patches and checksums as the
                    // connected one.
                    setdiffSettings(ref bal);
                    SetdiffDB(ref bal, 0);
                    SetdiffDB(ref bal, 1);

                    int offset1rank = 372;
                    int offset2srank = 392;
                    for (int i = 0; i < 5; i++)
                    {
                        byte[] param1 = BitConverter.GetBytes(0.06f);
                        param1.CopyTo(bal, offset1rank);
                        offset1rank += sizeof(float);

                        byte[] param2 = BitConverter.GetBytes(60f);
                        param2.CopyTo(bal, offset2srank);
                        offset2srank += sizeof(float);

                    }

                    offset1rank = 856;
                    offset2srank = 876;
                    for (int i = 0; i < 5; i++)
                    {
                        byte[] param1 = BitConverter.GetBytes(0.06f);
                        param1.CopyTo(bal, offset1rank);
                        offset1rank += sizeof(float);

                        byte[] param2 = BitConverter.GetBytes(60f);
                        param2.CopyTo(bal, offset2srank);
                        offset2srank += sizeof(float);

                    }

                    byte[] crctmp = new byte[2];
                    byte[] crctmp1 = new byte[2];
                    GetCRC(bal, ref crctmp, 164, bal.Length - 8);
                    Array.Copy(crctmp, 0, bal, bal.Length - 8, 2);

                    GetCRC(bal, ref crctmp1, 0, bal.Length - 4);
                    Array.Copy(crctmp1, 0, bal, bal.Length - 4, 2);

                    file.AddSheet(bal);
                

                }
                finally
                { file.Close(1); }
            }

            // Dispose runs only after the branch's finally has closed the file link. An exception
            // from either branch skips this call.
            file.Dispose();

        }



        /// <summary>
        /// Queues the file-load job for fname. When the worker is busy the call is ignored and
        /// WorkFileName keeps its previous value.
        /// </summary>
        public void ReadSystemSettings_tmp(string fname)
        {
            if (!WorkProc.IsBusy)
            {
                WorkFileName = fname;
                WorkProc.RunWorkerAsync(WorkProc_Type.SysSettigs_tmp);
            }
        }

       
        /// <summary>
        /// Maps the first header uint to a connection type: 1 becomes noConnect and 101 becomes
        /// noConnect_. Any other value throws, which rejects the file.
        /// </summary>
        protected ConnectionType convertHederval(uint val)
        {
            switch (val)
            {
                case 1:
                    return ConnectionType.noConnect ;
                case 101:
                 return ConnectionType.noConnect_;
                default:
                    throw new Exception("Невозможно разобрать файл.");
            }
       
        }
        /// <summary>
        /// Loads the system and DB buffers from a settings file. The outer catch shows the error
        /// through the message reporter and passes it on to the caller.
        /// </summary>
        protected void ReadSystemSettings_tmp(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            try
            {
                FileWorkProtocol file = new FileWorkProtocol(new Termostat.Drivers.FDEV.FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
                // The file device is set to FileV1 for reading, whereas CreateParamsFile writes
                // with noConnect.
                file.Device.CT = ConnectionType.FileV1;

                ((FileDev)file.Device).Filename = WorkFileName;
                ((FileDev)file.Device).defaultFilename = WorkFileName;
                file.Open(0);
                try
                {
                    byte[] settings = file.ReadHeader();
                 
                    //if the tree cod = 1 ==101 an it is noconnect com port. 
                   
                    uint altTCval= BitConverter.ToUInt32(settings, 0);
                    
                    // The file's header type is compared with the tree's current treeCode cast to
                    // ConnectionType. When they differ, the load goes on only if
                    // ConvertToSettings.ISitDouble_ accepts the pair.
                    Termostat.Common.Interfaces.ConnectionType altTC = (Termostat.Common.Interfaces.ConnectionType)((Termostat.TreeBuilder.Tree_Builder)Singleton<AppContext>.Instance.TBuilder).DTm.treeCode;
                    ConnectionType convalct = convertHederval(altTCval);
                    if ((altTC!=convalct)&&(altTC != convalct))
                    {
                        if (ConvertToSettings.ISitDouble_(altTC, convalct))
                        { }
                        else throw new Exception("Файл не соответствует версии.");
                    }

                    // Reads the system block (62 from address 34) and the CRC (3 from address
                    // 580). A read error throws an exception without a custom message.
                    byte[] syssettings = file.ReadBytesMassive_not_reopen(34, 62);
                    if (file.HasError) throw new Exception();
                    byte[] crc = file.ReadBytesMassive_not_reopen(580, 3);
                    if (file.HasError) throw new Exception();

                    DevSystembuf = ConvertToSettings.ConvertToSysSettings(syssettings);
                    DevSystembuf.CRC = ConvertToSettings.bytecrctostring(crc, 0);

                    // The link is closed before the two ReadDB calls. The finally calls Close(0)
                    // once more afterwards.
                    file.Close(0);               
                    byte[] db1 = file.ReadDB(0);
                    DB1Buffer = ConvertToSettings.ConvertTolDBsettings(db1, 0);
                    byte[] db2 = file.ReadDB(1);
                    DB2Buffer = ConvertToSettings.ConvertTolDBsettings(db2, 1);
                }
                catch (Exception ex) 
                {
                    // Rethrowing as a new Exception keeps only the message text, which is what the
                    // outer handler reports.
                    throw new Exception(ex.Message);
                }
                finally
                { file.Close(0); }
            }
            catch (Exception ex)
            {
                Singleton<AppContext>.Instance.ErrorReportMSG(ex.Message, "", MsgType.Error);
                throw;
            }
            
        }

        /// <summary>
        /// Queues SaveToDev when the worker is idle. Otherwise the request is dropped without
        /// notice.
        /// </summary>
        public void SetSetting()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.SaveToDev);
        }

        /// <summary>
        /// Fills BufferCurrent over one open link with four reads: 120 from 584 for TV, 20 from 704
        /// for IK, 2 from 1372 for the mode word, and 6 from 1364 for the three uNSd values. TV and
        /// IK are packed into a 280-byte buffer, with IK starting at byte 240, before
        /// ConvertarrattoCurrent converts them.
        /// </summary>
        private void GetCurValue(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            byte[] buffertmp = new byte[280];
            byte[] bufferTV = new byte[240];
            byte[] bufferIK = new byte[40];
            byte[] bufferDeltaN = new byte[4];
            byte[] uNsdElements =new byte[12];
            UInt32 D1F = UInt32.MaxValue;
            try
            {
                try
                {
                    InOutProtocol.Open(0);

                    bufferTV = InOutProtocol.ReadBytesMassive_not_reopen(584, 120);
                    if (InOutProtocol.HasError) { MSG(InOutProtocol); }
                
                    bufferIK = InOutProtocol.ReadBytesMassive_not_reopen(704, 20);
                    if (InOutProtocol.HasError) { MSG(InOutProtocol); }
                    bufferDeltaN = InOutProtocol.ReadBytesMassive_not_reopen(1372, 2);
                    if (InOutProtocol.HasError) { MSG(InOutProtocol); }
                    D1F = BitConverter.ToUInt32(bufferDeltaN, 0);
           
                    uNsdElements = InOutProtocol.ReadBytesMassive_not_reopen(1364, 6);
                    if (InOutProtocol.HasError) { MSG(InOutProtocol); }
                }
                catch(Exception ex)
                {
                    // On a read failure BufferCurrent is cleared before the exception is rethrown
                    // with its message only, so callers see null rather than stale values.
                    BufferCurrent = null;
                    throw new Exception(ex.Message);
                }
                finally { InOutProtocol.Close(0); }

                bufferTV.CopyTo(buffertmp, 0);
                bufferIK.CopyTo (buffertmp, 240);

                WorkProtocol.ConvertarrattoCurrent(buffertmp, ref BufferCurrent);

                // When the word read from 1372 is not 1, each of the three TV entries has NS
                // replaced by NSc.
                if (D1F != 1)
                {
                    for (int i = 0; i < 3; i++)
                        BufferCurrent.TV[i].NS = BufferCurrent.TV[i].NSc;
                }

                int tmpoffset = 0;
                // uNsdElements holds three consecutive four-byte uints at offsets 0, 4 and 8, one
                // for each TV entry in order.
                for (int i = 0; i < 3; i++)
                {
                    BufferCurrent.TV[i].SetuNSd(BitConverter.ToUInt32(uNsdElements, tmpoffset));
                    tmpoffset += 4;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }
        
        /// <summary>
        /// Reads the status flag selected by FlagNum into FlagValue. InOutProtocol must be an
        /// MDevProtocol, or the cast throws.
        /// </summary>
        private void Getstatusflag(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            FlagValue = ((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).StatusFlagValue(FlagNum);
        }
        /// <summary>
        /// Same read as Getstatusflag, run under the GetFlag_ job type.
        /// </summary>
        private void Getstatusflag_(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            FlagValue = ((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).StatusFlagValue(FlagNum);
        }
        /// <summary>
        /// Sends CMD2 and keeps its boolean result in NeedsetCMD2. The status-bar message is posted
        /// only when it returns true.
        /// </summary>
        private void SetCMD2(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            NeedsetCMD2 = ((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD2();
            if (NeedsetCMD2)
            { Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Команда очистки архивов отправлена на прибор")); }
        }
        /// <summary>
        /// Same as SetCMD2, but then blocks the worker thread for 5 seconds before the job
        /// completes.
        /// </summary>
        private void SetCMD2_(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;

           NeedsetCMD2 = ((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD2();

            if (NeedsetCMD2)
            { Singleton<AppContext>.Instance.Eventpool.FireEvent(EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(), new ElementEventArgs("Команда очистки архивов отправлена на прибор")); }

            System.Threading.Thread.Sleep(5000);
           
        }
        /// <summary>
        /// Reads 26 from 1372: the first four bytes are the work mode and the device time starts at
        /// byte 8. It then compares that time with DevSystembuf.CurrentDtime. A gap over 15
        /// minutes, or a device minute outside 16..45, counts as out of the normal window and needs
        /// the user's confirmation. Declining returns with no command sent.
        /// </summary>
        private void SetCurTime(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            NeedsetCMD2 = false;
            byte[] buff = InOutProtocol.ReadBytesMassive(1372, 26);
            if (InOutProtocol.HasError){ throw new Exception(); }
            Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buff, 0);
            DateTime devtime = BConverter.getcurentDtime(buff, 8);
            
            DateTime ttt = DevSystembuf.CurrentDtime;
            // dif is the absolute gap. For example, device 10:20 against PC 10:40 gives 20
            // minutes, which exceeds the 15-minute limit, so need_correct becomes false.
            TimeSpan dif = ((ttt < devtime) ? devtime - ttt : ttt - devtime);
            TimeSpan l1 = new TimeSpan(0, 0, 15, 0, 0);
            bool need_correct = true;
            if (dif > l1)
                need_correct = false;

            bool flg_normtime = true;
            // Both conditions must hold for an in-window correction. Device 10:30 with PC 10:35
            // qualifies; device 10:50 fails on the minute even with a small gap.
            if (((devtime.Minute >= 16) && (devtime.Minute <= 45)) && need_correct == true)
            { } //Note: It is the normal time, we can correct it. 
            else
            {   //Note: If the time is out of the normal time.
                flg_normtime = false;
                if (!Singleton<AppContext>.Instance.ErrorReportMSG("Коррекция времени на величину более ±15 мин, в интервале от чч: 16 до чч: 45 текущего\nпотребует удаления архивов и очистки счетчиков\n продолжить", "", MsgType.Question))
                   return;
            }
        

            // korr is the signed shift in seconds from device time to PC time. Within the
            // 15-minute window it stays inside ±900, well within Int16.
            TimeSpan tepm = ttt - devtime;
            Int16 korr = (Int16)tepm.TotalSeconds;
           
            // In work modes 2 and 3, an in-window gap is fixed with CMD51(korr) and the time is
            // then re-read through GetCurTime. An out-of-window gap sets the full time with CMD1;
            // on success it sets NeedsetCMD2 and waits one second.
            if (Singleton<AppContext>.Instance.WorkMode == 2 || Singleton<AppContext>.Instance.WorkMode == 3)
            {
                if (flg_normtime )
                {
                  

                    if (((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD51(korr))
                    {
                        GetCurTime(sender, e);
                        Singleton<AppContext>.Instance.ErrorReportMSG("Команда коррекции времени отправлена на прибор.", "Синхронизация времени", MsgType.Info);
                    }
                    else
                    {
                  
                    }
              
                }
                else
                {
                   if (((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD1(ttt))
                   {
                       NeedsetCMD2 = true;
                       System.Threading.Thread.Sleep(1000);
                   }

                }
            }
            else
            {
                // In other modes only the in-window CMD51 correction is allowed. An out-of-window
                // gap, even after confirmation, just shows a warning.
                NeedsetCMD2 = false;
                if (flg_normtime )
                {
                 
                    if (((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD51(korr))
                    {
                        GetCurTime(sender, e);
                        Singleton<AppContext>.Instance.ErrorReportMSG("Команда коррекции времени отправлена на прибор.", "Синхронизация времени", MsgType.Info);
                    }
                    else
                    {

                    }
                }
                else
                {
                    NeedsetCMD2 = false;
                    Singleton<AppContext>.Instance.ErrorReportMSG("В данном режиме установка времени не доступна.", "Синхронизация времени", MsgType.Warning);
                }
            }
           
          

        }
        #endregion
        #region Method
        /// <summary>
        /// Selects the flag that Getstatusflag and Getstatusflag_ read. Set it before queuing
        /// either job.
        /// </summary>
        public int FlagNum { get; set; }
        public bool FlagValue{ get; set; } 
        /// <summary>
        /// Queues GetFlag when the worker is idle. FlagValue holds the result only after the worker
        /// has finished.
        /// </summary>
        public void StatusFlagValue()
        {
            if (!WorkProc.IsBusy)
            WorkProc.RunWorkerAsync(WorkProc_Type.GetFlag);
        }
        /// <summary>
        /// Queues GetFlag_ when the worker is idle; the result also lands in FlagValue.
        /// </summary>
        public void StatusFlagValue_()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.GetFlag_);
        }
        /// <summary>
        /// Queues CMD2 when the worker is idle. NeedsetCMD2 reflects the device reply afterwards.
        /// </summary>
        public void SetCMD2()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.CMD2);
           
        }
        /// <summary>
        /// Queues CMD2_, the variant that waits 5 seconds after sending.
        /// </summary>
        public void SetCMD2_()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.CMD2_);
           
        }
        /// <summary>
        /// Queues CMD21 when the worker is idle; otherwise the request is dropped.
        /// </summary>
        public void SetCMD21()
        {
            if (!WorkProc.IsBusy)
                WorkProc.RunWorkerAsync(WorkProc_Type.CMD21);

        }
        /// <summary>
        /// Reads the work mode (2 from 1372). CMD21 is sent only in modes 2 and 3: NeedsetCMD2 is
        /// set on success, and the worker then waits 10 seconds whether or not the command
        /// succeeded. Other modes show a warning and send nothing.
        /// </summary>
        public void SetCMD21(object sender, DoWorkEventArgs e)
        {
            e.Result = (WorkProc_Type)e.Argument;
            NeedsetCMD2 = false;
            byte[] buff = InOutProtocol.ReadBytesMassive(1372, 2);
            if (InOutProtocol.HasError) { throw new Exception(); }
            Singleton<AppContext>.Instance.WorkMode = BitConverter.ToUInt32(buff, 0);
            if (Singleton<AppContext>.Instance.WorkMode != 2 && Singleton<AppContext>.Instance.WorkMode != 3)
            {
                NeedsetCMD2 = false;
                Singleton<AppContext>.Instance.ErrorReportMSG("В данном режиме выполнение команды не возможно.", "Сброс настроек", MsgType.Warning);
            }
            else
            { 
            if (((SelbeMex.Protocol.MDEV.MDevProtocol)InOutProtocol).CMD21())
            {
                NeedsetCMD2 = true;
            }
            System.Threading.Thread.Sleep(10000);
            }
        }

     
       
        /// <summary>
        /// рассчет CRC
        /// </summary>
        /// <param name="message"></param>
        /// <param name="CRC"></param>
        /// <param name="length"></param>
        public void GetCRC(byte[] message, ref byte[] CRC, int start, int length)
        {
            // CRC-16/MODBUS: initial value 0xFFFF and reflected polynomial 0xA001, over
            // message[start] to message[length-1]. length is an end index, not a count. The result
            // is stored low byte first, in CRC[0], with the high byte in CRC[1]. An empty range
            // leaves {0xFF, 0xFF}.
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;


            for (int i = start; i < length; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);
                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    // The 0x7FFF mask keeps the right shift logical on the 16-bit value before the
                    // polynomial is applied.
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);
                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        /// <summary>
        /// Writes DevSystembuf fields as consecutive four-byte values from byte 112: address at
        /// 112, baud rate at 116, unit at 120. Bytes 124..127 are skipped and keep their earlier
        /// content. The remaining fields run from 128 to Level_IN at 188, ending at byte 191, just
        /// before the first DB block at 192.
        /// </summary>
        private void setdiffSettings(ref byte[] value)
        {
            int ioffset = 112;

            ioffset = setUintParam(ref value, ioffset, (uint)DevSystembuf.Address);
            ioffset = setUintParam(ref value, ioffset, (uint)DevSystembuf.BaudRate);

            ioffset = setUintParam(ref value, ioffset, DevSystembuf.UnitOfMeasure);
            ioffset = ioffset + 4;
            ioffset = setUintParam(ref value, ioffset, (uint)DevSystembuf.ReportingDay);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.OrganizationID);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.DogovorID);

            // The flag is stored as uint 1 for true and 0 for false.
            ioffset = setUintParam(ref value, ioffset, (uint)(DevSystembuf.NeedClockBrek ? 1 : 0));

            ioffset = setUintParam(ref value, ioffset, DevSystembuf.mask_ns_out1i);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.mask_ns_out2i);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.mask_ns_out3i);

            ioffset = setUintParam(ref value, ioffset, DevSystembuf.CurrentDB);

            ioffset = setUintParam(ref value, ioffset, DevSystembuf.Type_Rep);

            ioffset = setUintParam(ref value, ioffset, DevSystembuf.Type_DB);
            // The two DB datetimes take the slots at 168 and 172, using the four-byte packing of
            // settimeParam.
            ioffset = settimeParam(ref value, ioffset, DevSystembuf.DB1Datetime);
            ioffset = settimeParam(ref value, ioffset, DevSystembuf.DB2Datetime);

            ioffset = setUintParam(ref value, ioffset, DevSystembuf.Type_TC);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.Type_IN);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.Tpod_IN);
            ioffset = setUintParam(ref value, ioffset, DevSystembuf.Level_IN);
        }


        /// <summary>
        /// Stores param at offset in four bytes in machine byte order and returns offset+4.
        /// </summary>
        private int setUintParam(ref byte[] value, int offset, int index, uint param, uint prevparam)
        {
                byte[] hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);

            return offset = offset + 4;
        }
        /// <summary>
        /// Stores param at offset as four bytes in machine byte order and returns offset+4, so
        /// successive calls fill adjacent slots. value must have at least offset+4 bytes, or
        /// Array.Copy throws.
        /// </summary>
        private int setUintParam(ref byte[] value, int offset, uint param)
        {
            byte[] hex = BitConverter.GetBytes(param);
            Array.Copy(hex, 0, value, offset, 4);

            return offset = offset + 4;
        }
        /// <summary>
        /// Stores the float's four IEEE 754 bytes at offset and returns offset+4.
        /// </summary>
        private int setFloatParam(ref byte[] value, int offset, int index, float param)
        {
                byte[] hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);
            return offset = offset + 4;
        }


        /// <summary>
        /// Stores param as four bytes at offset for either db value and returns offset+4.
        /// </summary>
        private int setUintParamDBTV(int db, int point, ref byte[] value, int offset, int index, uint param, uint Prevparam)
        {
                if (db == 0)
                {
                    byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);
                }
                else
                {
                    byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);
                }
            return offset = offset + 4;
        }

        /// <summary>
        /// Stores param as four bytes at offset, whichever db is given, and returns offset+4.
        /// </summary>
        private int setUintParamDBTV(int db, int point, ref byte[] value, int offset,  uint param)
        {
            if (db == 0)
            {
                byte[] hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);
            }
            else
            {
                byte[] hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);
            }
            return offset = offset + 4;
        }
        /// <summary>
        /// Stores the float's four bytes at offset for either db and returns offset+4.
        /// </summary>
        private int setFloatParamDBTV(int db, int point, ref byte[] value, int offset, int index, float param, float Prevparam)
        {
                if (db == 0)
                {
                    byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);
                }
                else
                {
                    byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);

                }
            return offset = offset + 4;
        }
        /// <summary>
        /// Stores the float's four bytes at offset for either db and returns offset+4.
        /// </summary>
        private int setFloatParamDBTV(int db, int point, ref byte[] value, int offset,  float param)
        {
            if (db == 0)
            {
                byte[] hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);
            }
            else
            {
                byte[] hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);

            }
            return offset = offset + 4;
        }
     
        /// <summary>
        /// Stores param as four bytes at offset and returns offset+4. The unconditional write after
        /// the db check leaves the same bytes for any db.
        /// </summary>
        private int setUintParamDBIK(int db, int point, ref byte[] value, int offset, int index, uint param, uint Prevparam)
        {
                byte[] hex;
                if (db == 0)
                {
                    hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);
                }
                hex = BitConverter.GetBytes(param);
                Array.Copy(hex, 0, value, offset, 4);

            return offset = offset + 4;
        }

        /// <summary>
        /// Stores param as four bytes at offset and returns offset+4.
        /// </summary>
        private int setUintParamDBIK(int db,  ref byte[] value, int offset,  uint param)
        {
            byte[] hex;
            
            hex = BitConverter.GetBytes(param);
            Array.Copy(hex, 0, value, offset, 4);

            return offset = offset + 4;
        }

        /// <summary>
        /// Stores the float's four bytes at offset for either db and returns offset+4.
        /// </summary>
        private int setFloatParamDBIK(int db, int point, ref byte[] value, int offset, int index, float param, float Prevparam)
        {
                if (db == 0)
                {
                    byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);

                }
                else
                {
                    byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);
                }
            return offset = offset + 4;
        }
        /// <summary>
        /// Stores the float's four bytes at offset and returns offset+4.
        /// </summary>
        private int setFloatParamDBIK(int db, ref byte[] value, int offset, float param)
        {
                   byte[] hex = BitConverter.GetBytes(param);
                    Array.Copy(hex, 0, value, offset, 4);               
            
            return offset = offset + 4;
        }

        /// <summary>
        /// Packs a DateTime into four bytes: month, day, hour, then a zero. Year, minutes and
        /// seconds are dropped. Returns offset+4.
        /// </summary>
        private int settimeParam(ref byte[] value, int offset, int index, DateTime param, DateTime Prevparam)
        {
            byte[] hex = new byte[4];
            hex[0] = (byte)param.Month;
            hex[1] = (byte)param.Day;
            hex[2] = (byte)param.Hour;
            hex[3] = 0;

            Array.Copy(hex, 0, value, offset, 4);

            return offset = offset + 4;
        }

        /// <summary>
        /// Same four-byte packing of month, day, hour and zero; the next field starts at the
        /// returned offset+4.
        /// </summary>
        private int settimeParam(ref byte[] value, int offset, DateTime param)
        {
            byte[] hex = new byte[4];
            hex[0] = (byte)param.Month;
            hex[1] = (byte)param.Day;
            hex[2] = (byte)param.Hour;
            hex[3] = 0;

            Array.Copy(hex, 0, value, offset, 4);

            return offset = offset + 4;
        }

        #endregion
    }
}
