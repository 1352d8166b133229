using System;
using System.IO;
using System.Linq;
using SelbeMex.Drivers;
using Termostat.Common.Interfaces;
using Termostat.TreeBuilder;
using Xunit;

namespace DalriLin.Tests
{
    /// <summary>
    /// Копия памяти прибора в рабочие файлы, дамп BIN и архивы с прибора: DriverBase над
    /// заменителем прибора (MeterStandIn), задачи через WorkProc, как их запускает программа.
    /// </summary>
    public class DriverCopyTests
    {
        const uint Fw = 150619;

        /// <summary>
        /// Страницы 0..63 (заголовок и настройки), ни одна не стерта.
        /// </summary>
        private static byte[] Pages64()
        {
            byte[] p = new byte[64 * 256];
            for (int i = 0; i < p.Length; i++) p[i] = (byte)(i / 256 + i * 7);
            return p;
        }

        /// <summary>
        /// Слот НС (16 байт) или события (32 байта): время 0, состояние 8, событие 10.
        /// </summary>
        private static byte[] Slot(int size, DateTime t, ushort state, ushort ev)
        {
            byte[] r = new byte[size];
            SelbeMex.Protocol.MDEV.MDevProtocol.DateToBytes(t).CopyTo(r, 0);
            BitConverter.GetBytes(state).CopyTo(r, 8);
            BitConverter.GetBytes(ev).CopyTo(r, 10);
            return r;
        }

        [Fact]
        public void CopyToPutsTheMeterSettingsIntoCurrentDoc()
        {
            byte[] pages = Pages64();
            using (var m = new MeterStandIn(Fw, DriverMeterTests.Image((0, pages))))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                DriverMeterTests.Run(d, d.CopyTo);

                // заголовок [710][дата ПО], образ настроек (регистры 0..583), остальное стерто;
                // архивы с прибора читаются по записям, их рабочие файлы пересозданы пустыми
                byte[] expect = Enumerable.Repeat((byte)0xFF, 8 + 64 * 256).ToArray();
                BitConverter.GetBytes(710u).CopyTo(expect, 0);
                BitConverter.GetBytes(Fw).CopyTo(expect, 4);
                Array.Copy(pages, 0, expect, 8, 1168);
                string doc = DriverTests.WorkDoc(d);
                Assert.Equal(expect, File.ReadAllBytes(doc));
                for (int i = 0; i < 6; i++) Assert.Empty(File.ReadAllBytes(doc + i));
            }
        }

        [Fact]
        public void BinDumpHoldsTheMeterPages()
        {
            byte[] pages = Pages64();
            using (var m = new MeterStandIn(Fw, DriverMeterTests.Image((0, pages))))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                // сеанс: имя файла дампа берет заводской номер из его раздела
                new Buider((int)ConnectionType.DevV1, d.InOutProtocol.Device);
                byte[] expect = new byte[8 + pages.Length];
                expect[0] = 101;
                BitConverter.GetBytes(Fw).CopyTo(expect, 4);
                string dir = Path.GetDirectoryName(DriverTests.WorkDoc(d));
                Action dump = () =>
                {
                    foreach (string f in Directory.GetFiles(dir, "full_sn*.bin")) File.Delete(f);
                    // как пункт меню "Копия памяти (BIN)": части 0..7 идут цепочкой, файл пишет последняя
                    DriverMeterTests.Run(d, d.DCreateBIN);
                    pages.CopyTo(expect, 8);
                    Assert.Equal(expect, File.ReadAllBytes(Directory.GetFiles(dir, "full_sn*.bin").Single()));
                };
                dump();
                // второй дамп сеанса - после записи в настройки прибора (регистр 200 - байт 400, страница 1)
                Assert.True(d.InOutProtocol.WriteMassive(200, new byte[] { 1, 2, 3, 4 }, true));
                new byte[] { 1, 2, 3, 4 }.CopyTo(pages, 400);
                d.InOutProtocol.ReadBytesMassive(580, 4).CopyTo(pages, 1160); // CRC настроек считает прибор
                dump();

                // прибор молчит: дамп кончается ошибкой, порт закрыт
                m.Fault("silent");
                DriverMeterTests.Run(d, d.DCreateBIN);
                Assert.True(d.work_haserro);
                Assert.False(d.InOutProtocol.IsActive());
            }
        }

        [Fact]
        public void IntervalArchivesFromTheMeterWholeAndByRange()
        {
            // по три записи: часы через час, сутки и итоги через день, месяцы через месяц;
            // Q = 0/10/20/30 + номер
            DateTime t0 = new DateTime(2024, 1, 1);
            var parts = Enumerable.Range(0, 3).SelectMany(k => new[]
            {
                ((64 + k) * 256, DriverMeterTests.Record(t0.AddHours(k), k)),
                ((1520 + k) * 256, DriverMeterTests.Record(t0.AddDays(k), 10 + k)),
                ((2608 + k) * 256, DriverMeterTests.Record(t0.AddMonths(k), 20 + k)),
                ((2688 + k) * 256, DriverMeterTests.Record(t0.AddDays(k), 30 + k)),
            }).ToArray();
            using (var m = new MeterStandIn(Fw, DriverMeterTests.Image(parts)))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                d.StartA = t0.AddDays(1);
                d.StopA = t0.AddMonths(2);
                // часы целиком (по диапазону - DriverMeterTests.HourArchiveByRangeFromTheMeter)
                DriverMeterTests.Run(d, d.GetHourArchiv);
                Assert.Equal(new[] { 0f, 1f, 2f }, d.ArhBuffer.Select(a => a.TV1.Q));
                foreach (bool range in new[] { false, true })
                {
                    d.IsARangeUse = range;
                    int[] k = range ? new[] { 1, 2 } : new[] { 0, 1, 2 };
                    DriverMeterTests.Run(d, d.ReadDayArciv);
                    Assert.Equal(k.Select(i => 10f + i), d.ArhDayBuffer.Select(a => a.TV1.Q));
                    DriverMeterTests.Run(d, d.ReadMonthArciv);
                    Assert.Equal(k.Select(i => t0.AddMonths(i)), d.ArhMonthBuffer.Select(a => a.TV1.DT));
                    Assert.Equal(k.Select(i => 20f + i), d.ArhMonthBuffer.Select(a => a.TV1.Q));
                    DriverMeterTests.Run(d, d.ReadResultArciv);
                    Assert.Equal(k.Select(i => 30.0 + i), d.ArhResultBuffer.Select(a => a.TV1.Q));
                    Assert.False(d.work_haserro);
                }
            }
        }

        [Fact]
        public void NSAndEventsFromTheMeterWholeAndByRange()
        {
            DateTime t0 = new DateTime(2024, 5, 2, 8, 30, 0);
            var parts = Enumerable.Range(0, 3).SelectMany(k => new[]
            {
                (3776 * 256 + 16 * k, Slot(16, t0.AddMinutes(k), 1, (ushort)(3 + k))),
                (3888 * 256 + 32 * k, Slot(32, t0.AddHours(k), 6, 5)),
            }).ToArray();
            using (var m = new MeterStandIn(Fw, DriverMeterTests.Image(parts)))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                d.StartNS = t0.AddMinutes(1);
                d.StopNS = t0.AddMinutes(2);
                d.StartJ = t0.AddHours(1);
                d.StopJ = t0.AddHours(2);
                foreach (bool range in new[] { false, true })
                {
                    // как NsArchModel и ArchAdmEventsModel: флаг диапазона, затем чтение
                    d.NsIsRangeUse = range;
                    d.IsJRangeUse = range;
                    int[] k = range ? new[] { 1, 2 } : new[] { 0, 1, 2 };
                    DriverMeterTests.Run(d, d.GetNSArchiv);
                    Assert.Equal(k.Select(i => (ushort)(3 + i)), d.NSArhivBuffer.Select(r => r.Event));
                    DriverMeterTests.Run(d, d.GetAdmEventsArchiv);
                    Assert.Equal(k.Select(i => t0.AddHours(i)), d.AdmEventsArhivBuffer.Select(r => r.DateAndTime));
                    Assert.False(d.work_haserro);
                }
            }
        }

        [Fact]
        public void LostLinkEndsTheArchiveReadWithError()
        {
            // архив не пуст, прибор молчит: первая же запись не читается - work_haserro, а не
            // "записей нет"; модель архива по нему сообщает об ошибке чтения
            using (var m = new MeterStandIn(Fw, DriverMeterTests.Image((1520 * 256, DriverMeterTests.Record(new DateTime(2024, 1, 1), 10)))))
            {
                DriverBase d = DriverMeterTests.Driver(m, ConnectionType.DevV1);
                m.Fault("silent");
                DriverMeterTests.Run(d, d.ReadDayArciv);
                Assert.True(d.work_haserro);
                Assert.Empty(d.ArhDayBuffer);
            }
        }
    }
}
