using System;
using System.IO;
using System.Linq;
using SelbeMex.Drivers;
using Termostat.Common.Interfaces;
using Termostat.TreeBuilder;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// Запись настроек и параметров соединения в прибор (MeterStandIn): задачи DriverBase через WorkProc.
    /// </summary>
    public class DriverSettingsTests
    {
        /// <summary>
        /// Память прибора: настройки - образ по умолчанию программы (ресурс Default без заголовка).
        /// </summary>
        private static string Image()
        {
            byte[] flash = Enumerable.Repeat((byte)0xFF, 4096 * 256).ToArray();
            Array.Copy(DalriLin.Properties.Resources.Default, 8, flash, 0, 1168);
            string path = Path.Combine(TestEnv.Home, "flash_" + Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, flash);
            return path;
        }

        /// <summary>
        /// Как команда "Прочитать" узла "Параметры": копия памяти, системные настройки, БД1, БД2.
        /// </summary>
        private static DriverBase ReadSettings(MeterStandIn m)
        {
            DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
            DriverMeterTests.Run(d, d.CopyTo);
            DriverMeterTests.Run(d, d.GetSystemSettings);
            DriverMeterTests.Run(d, d.GetDB1SettinsCH);
            DriverMeterTests.Run(d, d.GetDB2SettinsCH);
            return d;
        }

        /// <summary>
        /// Регистры настроек 0-583 (кадр 0x03 - не более 125 регистров).
        /// </summary>
        internal static byte[] Regs(DriverBase d)
        {
            return Enumerable.Range(0, 5).SelectMany(i => d.InOutProtocol.ReadBytesMassive((ushort)(120 * i), (ushort)Math.Min(120, 584 - 120 * i))).ToArray();
        }

        [Fact]
        public void SettingsWrittenToTheMeter()
        {
            using (var m = new MeterStandIn(150619, Image(), "--set 1372=2"))
            {
                DriverBase d = ReadSettings(m);
                // сеанс прибора: значения в разделах, правка на экране ТВ2 БД1, команда "Записать"
                new Buider((int)ConnectionType.DevV1, d.InOutProtocol.Device);
                Tree_Builder tb = AppContext.Instance.TBuilder;
                tb.SetValues(d);
                tb.DB1.TVs[1].t_dogh.Value = 7.5f;
                var node = (Termostat.Tree.Node2)tb.DTm.Devices[0].Childrens.First(n => n.ID == Tree_Builder.ParamsNodeID);
                var lamp = (Termostat.Tree.TreeNode)tb.DTm.Find_1(0xA0B0C1D1E0);
                Assert.True(tb.DB1.TVs[1].HasChanged && lamp.HasChanged);

                DriverTests.AfterSession(d, () => node.SetSettingsCommand.Execute(null));

                // записанное - значения прибора: лампы изменений погасли
                Assert.False(tb.DB1.TVs[1].HasChanged || lamp.HasChanged);

                // t_dogh ТВ2 БД1: 192 + 40 + 28; CRC блока 164..1159 в 580, полный CRC в 582
                byte[] regs = Regs(d);
                Assert.Equal(7.5f, BitConverter.ToSingle(regs, 260));
                byte[] crc = new byte[2];
                d.GetCRC(regs, ref crc, 164, 1160);
                Assert.Equal(crc, regs.Skip(1160).Take(2));
                Assert.Equal(d.CRCCur, regs.Skip(1164).Take(2));

                // в режиме 3 настройки пишутся, как в режиме 2
                AppContext.Instance.WorkMode = 3;
                d.DB1Buffer.lTVs[1].t_dogh = 8.5f;
                DriverMeterTests.Run(d, d.SetSetting);
                Assert.Equal(8.5f, BitConverter.ToSingle(Regs(d), 260));
            }
        }

        [Fact]
        public void ConnectParamsWrittenAfterDefaults()
        {
            using (var m = new MeterStandIn(150619, Image(), "--set 1372=3"))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                // настройки не читались: рабочей копии памяти прибора (CurrentDoc) нет
                File.Delete(DriverTests.WorkDoc(d));
                DriverMeterTests.Run(d, d.LoadDefaultSettings);
                Assert.Equal(3u, AppContext.Instance.WorkMode);
                // пункт меню "Записать параметры связи": адрес и скорость с экрана "Общие"
                new Buider((int)ConnectionType.DevV1, d.InOutProtocol.Device);
                Tree_Builder tb = AppContext.Instance.TBuilder;
                tb.SetValues(d);
                tb.ASettings.Address.Value = 5;
                tb.ASettings.BaudRate.Value = 19200;

                DriverMeterTests.Run(d, tb.SetConnectParams);

                byte[] regs = d.InOutProtocol.ReadBytesMassive(56, 4);
                Assert.Equal(5u, BitConverter.ToUInt32(regs, 0));
                Assert.Equal(19200u, BitConverter.ToUInt32(regs, 4));
            }
        }

        [Fact]
        public void PressureSensorOnChannel5IsNotWritten()
        {
            using (var m = new MeterStandIn(150619, Image(), "--set 1372=2"))
            {
                DriverBase d = ReadSettings(m);
                byte[] before = Regs(d);
                d.DB1Buffer.lTVs[1].t_dogh = 7.5f;
                d.DB2Buffer.lIKs[4].activ_p = 1;
                var msgs = new ArchiveModelTests.Msgs();
                AppContext.Instance._sysMsg = msgs;
                try
                {
                    DriverMeterTests.Run(d, d.SetSetting);
                }
                finally { AppContext.Instance._sysMsg = null; }

                Assert.True(d.InOutProtocol.HasError);
                Assert.Equal("Невозможно включить датчик давления на 5 канале.", msgs.Texts.Single());
                Assert.Equal(before, Regs(d));

                // режим работы не прочитан: ни настройки, ни параметры связи не пишутся, ошибка
                d.DB2Buffer.lIKs[4].activ_p = 0;
                d.DevSystembuf.Address = 5;
                AppContext.Instance.WorkMode = uint.MaxValue;
                AppContext.Instance._sysMsg = msgs;
                try
                {
                    DriverMeterTests.Run(d, d.SetSetting);
                    Assert.True(d.InOutProtocol.HasError);
                    DriverMeterTests.Run(d, d.SetConnectParamToDev);
                    Assert.True(d.InOutProtocol.HasError);
                }
                finally { AppContext.Instance._sysMsg = null; }
                Assert.Equal(2, msgs.Texts.Count(t => t.StartsWith("Режим работы прибора не определён")));
                Assert.Equal(before, Regs(d));
            }
        }
    }
}
