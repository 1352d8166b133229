/*
 * Runs driver tasks against a DriverBase that is built the way the program builds it and is bound
 * to a MeterStandIn instead of a file. Driver installs a fresh tree factory and a new DriverBase
 * in AppContext, then binds a MechanismDev made from the meter's settings. Image and HourImage
 * write an erased 4096-page memory image with Record-built records at byte offsets, and the image
 * path is handed to the MeterStandIn constructor. Every test starts its task on d.WorkProc through
 * Run, which waits until the worker is idle. Run then checks that no completion in the chain
 * reported an error.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using DalriLin.Drivers.MDEV;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.Drivers;
using Termostat.Common.Interfaces;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// Задачи драйвера с прибором: DriverBase, как его создает программа, над заменителем прибора
    /// (MeterStandIn), задачи через WorkProc.
    /// </summary>
    public class DriverMeterTests
    {
        internal static DriverBase Driver(MeterStandIn m, ConnectionType ct)
        {
            // A new TreeFactory is installed and built on each call, so trees left by a previous
            // test are not reused by this driver.
            AppContext.Instance.TF = new TreeFactory(0x100);
            AppContext.Instance.TF.CreateTree();
            DriverBase d = new DriverBase();
            // CurrentResult_Model in the tests below acts on the driver held here, so this
            // instance must be the one in AppContext before any model is created.
            AppContext.Instance.Driver = d;
            // тип соединения у устройства ставит проверка прибора (Test*), как при подключении
            MechanismDev dev = new MechanismDev(m.Settings());
            dev.CT = ct;
            d.SetProtocol(ct, dev);
            return d;
        }

        /// <summary>
        /// Запускает задачу и ждет, пока WorkProc не освободится: следующую задачу цепочки
        /// (часть дампа BIN) драйвер запускает из своего завершения, до этого обработчика.
        /// </summary>
        internal static void Run(DriverBase d, Action start, int timeout = 20000)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Exception error = null;
            // The handler keeps the first error of a chained run (error ?? e.Error), so a later
            // clean part cannot hide it. The wait is released only by a completion that leaves the
            // worker idle.
            RunWorkerCompletedEventHandler h = (s, e) => { error = error ?? e.Error; if (!d.WorkProc.IsBusy) done.Set(); };
            // The handler is attached before start(), so a task that ends quickly cannot finish
            // before anyone is listening.
            d.WorkProc.RunWorkerCompleted += h;
            start();
            bool ok = done.Wait(timeout);
            // The handler is removed before the asserts, because tests call Run several times on
            // the same driver and an old handler would otherwise capture later errors.
            d.WorkProc.RunWorkerCompleted -= h;
            // The default timeout is 20 s. The factory reset test passes 30 s and the fault cases
            // pass 60 s.
            Assert.True(ok, "задача не завершилась");
            Assert.Null(error);
        }

        internal static ushort Shema()
        {
            // Builds a separate TreeFactory(0x100) and takes the num of the basearray entry with
            // the smallest count, the first one on ties. Convert.ToUInt16 throws if num does not
            // fit in a ushort.
            return Convert.ToUInt16(new TreeFactory(0x100).basearray.OrderBy(it => it.count).First().num);
        }

        /// <summary>
        /// Образ памяти прибора (4096 страниц, стерто 0xFF) с данными по байтовым адресам.
        /// </summary>
        internal static string Image(params (int at, byte[] data)[] parts)
        {
            // The image is 4096 × 256 = 1,048,576 bytes with no header, unlike the dump in
            // DriverTests. Parts are copied in order, so a later part overwrites an earlier one
            // where they overlap, and a part that runs past the end throws.
            byte[] flash = Enumerable.Repeat((byte)0xFF, 4096 * 256).ToArray();
            foreach (var p in parts) p.data.CopyTo(flash, p.at);
            // The Guid in "N" format gives 32 hex digits without hyphens, so images from repeated
            // or parallel tests never share a file.
            string path = Path.Combine(TestEnv.Home, "flash_" + Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, flash);
            return path;
        }

        /// <summary>
        /// Запись часов/суток/месяцев/итогов: время 0, БД 8, схемы 12/14/16, Q ТВ1 124 (у итогов
        /// дробная часть Q, целая в 120 - ноль).
        /// </summary>
        internal static byte[] Record(DateTime t, float q)
        {
            byte[] r = new byte[256];
            SelbeMex.Protocol.MDEV.MDevProtocol.DateToBytes(t).CopyTo(r, 0);
            BitConverter.GetBytes(1u).CopyTo(r, 8);
            for (int i = 0; i < 3; i++) BitConverter.GetBytes(Shema()).CopyTo(r, 12 + 2 * i);
            BitConverter.GetBytes(q).CopyTo(r, 124);
            return r;
        }

        internal static string HourImage(DateTime t0, int n, params (int at, byte[] data)[] more)
        {
            // Record k goes to page 64 + k with time t0 + k hours and Q = 1.5 + k. With n = 4 that
            // gives pages 64..67 holding Q 1.5, 2.5, 3.5 and 4.5. The extra parts are appended
            // last, so they can overwrite these pages.
            return Image(Enumerable.Range(0, n).Select(k => ((64 + k) * 256, Record(t0.AddHours(k), 1.5f + k))).Concat(more).ToArray());
        }

        [Fact]
        public void CurrentValuesAndTotals()
        {
            // dt ТВ1: байт 188 блока с регистра 584 = регистр 678
            using (var m = new MeterStandIn(150619, null, "--set 678=" + BitConverter.ToUInt32(BitConverter.GetBytes(12.25f), 0) + " --set 1372=1"))
            {
                DriverBase d = Driver(m, ConnectionType.DevV1);
                // как CurrentModel: буфер создает модель, схемы каналов известны из настроек
                d.BufferCurrent = new SelbeMex.units.Current.curPageElement();
                // The channel schemes are set from Shema, the same value that Record writes into
                // archive records.
                for (int i = 0; i < 3; i++) d.BufferCurrent.TV[i].shema = Shema();
                Run(d, d.GetCurrentValue);
                // The register holds the raw bit pattern of 12.25f (float to uint through
                // BitConverter), so decoding the same bits gives exactly 12.25 and an exact
                // comparison holds.
                Assert.Equal(12.25f, d.BufferCurrent.TV1.dt);

                Run(d, d.GetCurrentResValue);
                DateTime now = DateTime.Now;
                // The expected time is minute 59 of the previous hour. For example, at 14:23 it is
                // 13:59.
                DateTime last = new DateTime(now.Year, now.Month, now.Day, now.Hour, 59, 0).AddHours(-1);
                Assert.Equal(last, d.CurResultBuffer.Arch[0].DT);
            }
        }

        [Fact]
        public void CurrentTotalsStopDuringReadEndsTheRepeat()
        {
            using (var m = new MeterStandIn(150619, null, "--set 1372=1"))
            {
                // The session is created before Driver, so the driver that Driver installs
                // afterwards replaces the session's one in AppContext.Instance.Driver.
                new Termostat.TreeBuilder.Buider(-2, null);
                DriverBase d = Driver(m, ConnectionType.DevV1);
                int reads = 0;
                // Only clean GetCurrentResValue completions are counted. Interlocked is used
                // because the handler may run on a different thread than the polling loop below.
                d.WorkProc.RunWorkerCompleted += (s, e) => { if (e.Error == null && !e.Cancelled && (WorkProc_Type)e.Result == WorkProc_Type.GetCurrentResValue) Interlocked.Increment(ref reads); };
                var model = new DalriLin.ViewModel.CurrentResult_Model { IsPeriod = true };
                model.GetCurValue();
                // The worker is already busy right after the first GetCurValue, so the second call
                // below arrives while the read is running.
                Assert.True(d.WorkProc.IsBusy);
                // "Считать" еще раз во время чтения - стоп: после чтения за период и еще 3 с повтора нет
                model.GetCurValue();
                // The first read is polled for up to 200 × 100 ms = 20 s.
                for (int i = 0; i < 200 && reads == 0; i++) Thread.Sleep(100);
                // The test then waits the period plus 3 s; with a period of 10 that is 13 s. A
                // repeated read in that time would raise reads to 2.
                Thread.Sleep((model.PeriodValue.Value + 3) * 1000);
                Assert.Equal(1, reads);
                Assert.False(model.LoadArhiveNow);

                // новый заход на экран итогов, чтение прервано: одно сообщение - от его модели
                var msgs = new ArchiveModelTests.Msgs();
                // Messages are collected in msgs. The collector is taken out in finally so that
                // later tests do not write into it.
                AppContext.Instance._sysMsg = msgs;
                var again = new DalriLin.ViewModel.CurrentResult_Model();
                try { DriverTests.AfterSession(d, () => { again.GetCurValue(); d.WorkProc.CancelAsync(); }); }
                finally { AppContext.Instance._sysMsg = null; }
                // Single fails on zero messages and also on two, so the earlier model must not
                // report the interruption as well.
                Assert.Equal("Чтение прервано", msgs.Texts.Single());
            }
        }

        [Fact]
        public void FactoryResetRestoresStartSettings()
        {
            using (var m = new MeterStandIn(150619, null, "--set 1372=3"))
            {
                DriverBase d = Driver(m, ConnectionType.DevV1);
                // The register snapshot is taken before anything is changed, for comparison after
                // the reset.
                byte[] before = DriverSettingsTests.Regs(d);
                // This write goes straight through InOutProtocol, between Open(0) and Close(0),
                // outside WorkProc. SetCMD21 then runs as an ordinary task with a 30 s wait.
                d.InOutProtocol.Open(0);
                d.InOutProtocol.WriteMassiveNotReopen(56, new byte[] { 9, 0, 0, 0, 0, 0x4B, 0, 0 }, true);
                d.InOutProtocol.Close(0);
                Run(d, d.SetCMD21, 30000);
                Assert.True(d.NeedsetCMD2);
                // After the reset, every register byte has to match the snapshot taken before the
                // write.
                Assert.Equal(before, DriverSettingsTests.Regs(d));
            }
        }

        [Fact]
        public void HourArchiveByRangeFromTheMeter()
        {
            DateTime t0 = new DateTime(2024, 3, 1, 10, 0, 0);
            // The 16 bytes placed at page 3776 (date, database field and two schemes) make the
            // single NS record read by the last loop. The rest of that page stays 0xFF.
            using (var m = new MeterStandIn(150619, HourImage(t0, 4, (3776 * 256, Record(t0, 0).Take(16).ToArray()))))
            {
                DriverBase d = Driver(m, ConnectionType.DevV1);
                d.StartA = t0.AddHours(1);
                d.StopA = t0.AddHours(2);
                // Both range ends are included, so the range t0+1h..t0+2h yields two records.
                Run(d, d.GetHourArchivRange);
                Assert.False(d.work_haserro);
                Assert.Equal(new[] { t0.AddHours(1), t0.AddHours(2) }, d.ArhBuffer.Select(a => a.TV1.DT));
                // Index 1 is t0 + 2 h, which is record k = 2 of HourImage, so Q = 1.5 + 2 = 3.5.
                Assert.Equal(3.5f, d.ArhBuffer[1].TV1.Q);

                d.StartA = t0.AddYears(1);
                d.StopA = t0.AddYears(1).AddDays(1);
                Run(d, d.GetHourArchivRange);
                // A range a year after the data gives an empty buffer, and the error flag stays
                // clear, so an empty range is not treated as an error.
                Assert.Empty(d.ArhBuffer);
                Assert.False(d.work_haserro);

                // после последней записи (конец периода) прибор отвечает исключением: первая запись
                // периода не читается, чтение кончается с ошибкой, а не повторяется без конца
                d.StartA = t0;
                d.StopA = t0.AddHours(3);
                // The meter is told to fault whenever OnMaxCh is raised. The handler is subscribed
                // only around the run and removed in finally, so later runs see no fault.
                var fault = new UEventPools.MulticastDelegate((s, e) => m.Fault("exception"));
                AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), fault);
                try { Run(d, d.GetHourArchivRange, 60000); }
                finally { AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), fault); }
                Assert.True(d.work_haserro);
                Assert.Empty(d.ArhBuffer);

                // так же часы без диапазона и НС (в образе одна запись НС)
                foreach (Action read in new Action[] { d.GetHourArchiv, d.GetNSArchiv })
                {
                    m.Fault("");
                    AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), fault);
                    try { Run(d, read, 60000); }
                    finally { AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnMaxCh.ToString(), fault); }
                    // Each of the two reads has to end with the error flag set within the 60 s
                    // wait.
                    Assert.True(d.work_haserro);
                }
            }
        }

        [Fact]
        public void ClockReadSetAndSync()
        {
            DateTime t0 = new DateTime(2024, 3, 1, 10, 0, 0);
            using (var m = new MeterStandIn(150619, HourImage(t0, 2), "--set 1372=3"))
            {
                // сразу после подключения, до чтения настроек
                DriverBase d = Driver(m, ConnectionType.DevV1);
                // The clock is read right after connecting, with no settings read first, and has
                // to lie within ±5 s of the PC clock.
                Run(d, d.ReadCurrentDateTime);
                Assert.InRange((d.DevSystembuf.CurrentDtime - DateTime.Now).TotalSeconds, -5, 5);
                Assert.Equal(3u, AppContext.Instance.WorkMode);

                DateTime dev = new DateTime(2024, 3, 1, 10, 20, 0);
                // CMD1 sets the meter clock directly to 10:20. SetDateTime then writes 10:25, a
                // 5-minute difference, and the check allows 0..5 s for the time the run takes.
                Assert.True(((SelbeMex.Protocol.MDEV.MDevProtocol)d.InOutProtocol).CMD1(dev));
                d.DevSystembuf.CurrentDtime = dev.AddMinutes(5);
                Run(d, d.SetDateTime);
                Assert.InRange((d.DevSystembuf.CurrentDtime - dev.AddMinutes(5)).TotalSeconds, 0, 5);

                // синхронизация: коррекция только в пределах 15 мин и с чч:16 до чч:45 по часам прибора
                dev = DateTime.Now.AddMinutes(-3);
                // The window is judged by the meter's minute. At 12:30 the meter shows 12:27,
                // inside the window, so after the sync it should be within ±5 s. At 12:05 it shows
                // 12:02, outside the window, so it stays about 180 s behind (−185..−175 s).
                bool window = dev.Minute >= 16 && dev.Minute <= 45;
                Assert.True(((SelbeMex.Protocol.MDEV.MDevProtocol)d.InOutProtocol).CMD1(dev));
                Run(d, d.SyncCurrentDateTime);
                Run(d, d.ReadCurrentDateTime);
                Assert.InRange((d.DevSystembuf.CurrentDtime - DateTime.Now).TotalSeconds, window ? -5 : -185, window ? 5 : -175);

                // разница больше 15 мин: вопрос (ответ "да"), CMD1, затем очистка архивов
                d.DevSystembuf.CurrentDtime = DateTime.Now.AddHours(1);
                // Msgs stands in for the program's message handler while SetDateTime asks its
                // question. It is taken out in finally.
                AppContext.Instance._sysMsg = new ArchiveModelTests.Msgs();
                try { Run(d, d.SetDateTime); }
                finally { AppContext.Instance._sysMsg = null; }
                d.StartA = t0;
                d.StopA = t0.AddHours(1);
                // The records at t0 and t0 + 1 h fall in this range, so an empty buffer shows that
                // the archives were cleared.
                Run(d, d.GetHourArchivRange);
                Assert.Empty(d.ArhBuffer);
            }
        }
    }
}
