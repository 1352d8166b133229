/*
 * Runs single device commands through DriverBase over a MeterStandIn. Most are started with
 * DriverMeterTests.Run, the way the program starts them. Each result is checked on the driver's
 * fields or by reading the meter's registers back. Each test disposes its meter through using.
 */
using System;
using SelbeMex.Drivers;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// Команды прибору (очистка архивов, флаги состояния, команда 23, флаг БД, идентификация):
    /// DriverBase над заменителем прибора, задачи через WorkProc, как их запускает программа.
    /// </summary>
    public class DriverCommandTests
    {
        [Fact]
        public void ClearArchivesEmptiesHourArchive()
        {
            DateTime t0 = new DateTime(2024, 3, 1, 10, 0, 0);
            // HourImage gives two hour records from t0, and the range t0..t0+1h returns both.
            using (var m = new MeterStandIn(150619, DriverMeterTests.HourImage(t0, 2)))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                d.StartA = t0;
                d.StopA = t0.AddHours(1);
                DriverMeterTests.Run(d, d.GetHourArchivRange);
                Assert.Equal(2, d.ArhBuffer.Count);

                // SetCMD2 sets NeedsetCMD2, and the next range read returns no records.
                DriverMeterTests.Run(d, d.SetCMD2);
                Assert.True(d.NeedsetCMD2);
                DriverMeterTests.Run(d, d.GetHourArchivRange);
                Assert.Empty(d.ArhBuffer);
            }
        }

        [Fact]
        public void StatusFlagIsBitOfFlagWord()
        {
            // слово флагов в регистре 1374: биты 0 и 2
            using (var m = new MeterStandIn(150619, null, "--set 1374=5"))
            {
                // Register 1374 holds 5, binary 101. FlagNum 2 reads bit 2 as set, and FlagNum 1
                // reads bit 1 as clear.
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                d.FlagNum = 2;
                DriverMeterTests.Run(d, d.StatusFlagValue);
                Assert.True(d.FlagValue);
                d.FlagNum = 1;
                DriverMeterTests.Run(d, d.StatusFlagValue);
                Assert.False(d.FlagValue);
            }
        }

        [Fact]
        public void Command23ReachesTheMeter()
        {
            using (var m = new MeterStandIn(150619))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                // SetCommand23 is called without Run, and the protocol error flag is checked
                // straight after it.
                d.SetCommand23(true, 7);
                Assert.False(d.InOutProtocol.HasError);
                // блок команд: [23][флаг, true передается как 0][значение]
                byte[] cmd = d.InOutProtocol.ReadBytesMassive(1476, 6);
                // Six registers from 1476 give 12 bytes, read as three uint32 words: command 23,
                // flag 0, value 7.
                Assert.Equal(new uint[] { 23, 0, 7 }, new[] { BitConverter.ToUInt32(cmd, 0), BitConverter.ToUInt32(cmd, 4), BitConverter.ToUInt32(cmd, 8) });
            }
        }

        [Fact]
        public void DBFlagFromRegister78()
        {
            using (var m = new MeterStandIn(150619, null, "--set 78=1"))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                // GetDBFlag returns the value 1 set in register 78.
                Assert.Equal(1, d.GetDBFlag());
            }
        }

        [Fact]
        public void DeviceIdFromTheMeter()
        {
            // Register 1400 holds 0x04030201, which comes back as version 1.2.3.4. Register 1402
            // holds 0xBEEF, shown as CRC text. The firmware number 10522 comes back as dataPO
            // 010522.
            using (var m = new MeterStandIn(10522, null, "--set 1400=0x04030201 --set 1402=0xBEEF"))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV2);
                DriverMeterTests.Run(d, d.GetID_Info);
                Assert.Equal("1.2.3.4", d.DevIDBuffer.versDevPO);
                Assert.Equal("0xBEEF", d.DevIDBuffer.CRCPO);
                Assert.Equal("010522", d.DevIDBuffer.dataPO);

                // следующий сеанс (рабочий файл) тем же драйвером: данных прошлого прибора нет
                d.SetProtocol(ConnectionType.FileV1, new FileDev(AppContext.Instance.iuniversalSettings));
                DriverMeterTests.Run(d, d.GetID_Info);
                Assert.Null(d.DevIDBuffer.versDevPO);
            }
        }

        [Fact]
        public void FactoryResetRefusedInWorkMode1()
        {
            // в режиме 1 сброс не выполняется: измененные настройки остаются
            using (var m = new MeterStandIn(150619, null, "--set 1372=1"))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                // Eight bytes are written at register 56 so the settings differ. In work mode 1,
                // set through register 1372, SetCMD21 leaves NeedsetCMD2 false, and the four
                // registers (8 bytes) read back unchanged.
                byte[] changed = { 9, 0, 0, 0, 0, 0x4B, 0, 0 };
                Assert.True(d.InOutProtocol.WriteMassive(56, changed, true));
                DriverMeterTests.Run(d, d.SetCMD21);
                Assert.False(d.NeedsetCMD2);
                Assert.Equal(1u, AppContext.Instance.WorkMode);
                Assert.Equal(changed, d.InOutProtocol.ReadBytesMassive(56, 4));
            }
        }
    }
}
