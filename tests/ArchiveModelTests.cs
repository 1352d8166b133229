/*
 * Drives the NS and admin-event archive models the way their screens do. Each test builds a memory
 * image or a MeterStandIn holding known records, calls GetArhives, and polls LoadArhiveNow until
 * the background read ends. It then checks the Result rows, the channel filters and range reads.
 * The models are never handed the driver that the helpers build. The hour archive is checked one
 * layer down, through DriverBase.ReadHourArciv and ArhivePage.SetVal. Tests share
 * AppContext.Instance, its event pool and its message sink, so anything they attach there is
 * detached in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.Drivers;
using SelbeMex.Protocol.MDEV;
using SelbeMex.Model;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// Модели экранов архивов (НС, журнал событий) так, как их вызывают экраны, над рабочим файлом
    /// (образ памяти, открытый как FileV1) или заменителем прибора (MeterStandIn) с записями теста.
    /// ArchModel (часовой архив) создает GridLength (WPF) в конструкторе: его диапазон проверяется
    /// на слое ниже - DriverBase.ReadHourArciv с IsARangeUse/StartA/StopA, как их задает
    /// ArchModel.GetArhives.
    /// </summary>
    public class ArchiveModelTests
    {
        /// <summary>
        /// Collects every reported text. The lock serialises appends from any thread. The shorter
        /// and longer overloads funnel into the three-argument one and always report success.
        /// </summary>
        internal class Msgs : IsysMsg
        {
            public List<string> Texts = new List<string>();
            public bool ReportMsg(string text, string header, MsgType type) { lock (Texts) Texts.Add(text); return true; }
            public bool ReportMsg(string text, MsgType type) { return ReportMsg(text, "", type); }
            public bool ReportMsg(string text, string header, MsgType type, string dest) { return ReportMsg(text, header, type); }
        }

        /// <summary>Образ памяти (заголовок + 4096 страниц, стертых в FF); page -> данные страниц.</summary>
        private static DriverBase FileDriver(Dictionary<int, byte[]> pages)
        {
            // The image is an 8-byte header followed by 4096 pages of 256 bytes. Everything after
            // the header starts as 0xFF, so unwritten pages read as erased.
            byte[] dump = new byte[8 + 4096 * 256];
            for (int i = 8; i < dump.Length; i++) dump[i] = 0xFF;
            BitConverter.GetBytes(710u).CopyTo(dump, 0);
            BitConverter.GetBytes(261218u).CopyTo(dump, 4);
            // Page data is copied to 8 + page*256, so page 3776 starts at byte 966664. Only the
            // array's own length is copied, and the rest of that page stays FF.
            foreach (var p in pages) Array.Copy(p.Value, 0, dump, 8 + p.Key * 256, p.Value.Length);
            // The image is written to a file and opened as a driver by the shared DriverTests
            // helpers.
            return DriverTests.FileDriver(DriverTests.WriteDump(dump));
        }

        /// <summary>Страница записей по 16 (НС, стр. 3776) или 32 байта (события, стр. 3888): время, слово 8, слово 10.</summary>
        private static Dictionary<int, byte[]> Journal(int page, int size, params (DateTime t, ushort a, ushort b)[] recs)
        {
            byte[] p = new byte[256];
            // Slots after the last record stay 0xFF, so the reader sees an erased tail. With three
            // 16-byte records, bytes 48..255 are FF.
            for (int i = size * recs.Length; i < 256; i++) p[i] = 0xFF;
            for (int i = 0; i < recs.Length; i++)
            {
                // Each record has its time at offset 0, the first word at 8 and the second at 10.
                // Any other bytes inside a record stay zero.
                MDevProtocol.DateToBytes(recs[i].t).CopyTo(p, size * i);
                BitConverter.GetBytes(recs[i].a).CopyTo(p, size * i + 8);
                BitConverter.GetBytes(recs[i].b).CopyTo(p, size * i + 10);
            }
            return new Dictionary<int, byte[]> { { page, p } };
        }

        /// <summary>Ждет, пока модель снимет LoadArhiveNow (конец Selected).</summary>
        private static void WaitLoaded(Func<bool> loading)
        {
            // Polls every 100 ms for up to 600 rounds, about a minute. It then asserts once more,
            // so a read that never clears the flag fails the test instead of hanging it.
            for (int i = 0; i < 600 && loading(); i++) Thread.Sleep(100);
            Assert.False(loading(), "чтение не завершилось");
        }

        private static readonly DateTime T0 = new DateTime(2020, 5, 2, 8, 30, 0);

        [Fact]
        public void NsArchive_RowsMatchRecords_ChannelFilterAndRange()
        {
            // состояние 1 = БД1 ТВ2, 4 = БД2 ТВ2; события 3, 13, 5
            FileDriver(Journal(3776, 16, (T0, 1, 3), (T0.AddMinutes(5), 4, 13), (T0.AddHours(2), 1, 5)));
            // The driver returned by FileDriver is not kept; the model is constructed without it.
            NsArchModel m = new NsArchModel();

            m.GetArhives();
            WaitLoaded(() => m.LoadArhiveNow);
            // One row per record, in record order. DateAndTime comes from offset 0 and Channal
            // from the word at offset 8.
            Assert.Equal(new[] { T0, T0.AddMinutes(5), T0.AddHours(2) }, m.Result.Select(r => r.DateAndTime));
            Assert.Equal(new ushort[] { 1, 4, 1 }, m.Result.Select(r => r.Channal));
            Assert.Equal("НС по температуре t2", m.Result[1].Text);

            // фильтр каналов: снять все, отметить БД2 ТВ2
            m.SelectAll = false;
            // Clearing SelectAll and setting one channel flag refilters the rows already read,
            // without a new GetArhives call; only the state-4 record is left.
            m.isitDB2tv2 = true;
            Assert.Equal(new ushort[] { 4 }, m.Result.Select(r => r.Channal));

            // диапазон: новое чтение с IsRangeUse, все каналы
            m.SelectAll = true;
            // A range needs a fresh GetArhives. Only the 08:35 record falls inside 08:31..09:30,
            // so the 08:30 and 10:30 records drop out.
            m.IsRangeUse = true;
            m.Begin.SetValue_n(T0.AddMinutes(1));
            m.End.SetValue_n(T0.AddHours(1));
            m.GetArhives();
            WaitLoaded(() => m.LoadArhiveNow);
            Assert.Equal(new[] { T0.AddMinutes(5) }, m.Result.Select(r => r.DateAndTime));
        }

        [Fact]
        public void EventsJournal_RowsMatchRecords_ChannelFilterAndRange()
        {
            // группа 6 (общие) код 5 и 9, группа 7 (системные параметры) код 1
            FileDriver(Journal(3888, 32, (T0, 6, 5), (T0.AddDays(1), 7, 1), (T0.AddDays(2), 6, 9)));
            // Same flow as the NS model, over the 32-byte event page: group in the word at 8, code
            // in the word at 10.
            ArchAdmEventsModel m = new ArchAdmEventsModel();

            m.GetArhives();
            WaitLoaded(() => m.LoadArhiveNow);
            Assert.Equal(new[] { T0, T0.AddDays(1), T0.AddDays(2) }, m.Result.Select(r => r.DateAndTime));
            // Row texts follow group and code: group 6 code 5 for the first row, group 6 code 9
            // for the third.
            Assert.Equal("Установлены параметры по умолчанию", m.Result[0].Text);
            Assert.Equal("Архивы удалены", m.Result[2].Text);

            m.SelectAll = false;
            // With only isitGeneral set, the two group-6 rows remain and the group-7 row is
            // hidden.
            m.isitGeneral = true;
            Assert.Equal(new ushort[] { 6, 6 }, m.Result.Select(r => r.Ch));

            m.SelectAll = true;
            m.IsRangeUse = true;
            // The range runs from 09:30 on day 0 to 09:30 on day 1. It keeps only the record at
            // 08:30 on day 1; the records on day 0 and day 2 lie outside it.
            m.Begin.SetValue_n(T0.AddHours(1));
            m.End.SetValue_n(T0.AddDays(1).AddHours(1));
            m.GetArhives();
            WaitLoaded(() => m.LoadArhiveNow);
            Assert.Equal(new[] { T0.AddDays(1) }, m.Result.Select(r => r.DateAndTime));
        }

        [Fact]
        public void PeriodPress_OnTheMeterV2()
        {
            // НС 08:30, 08:35; события 08:30, 09:30, 10:30
            byte[] ns = Journal(3776, 16, (T0, 1, 3), (T0.AddMinutes(5), 4, 13))[3776];
            // Only the page arrays are kept. They are placed at byte addresses page*256 of the
            // meter image, for example 3776*256 = 966656.
            byte[] ev = Journal(3888, 32, (T0, 6, 5), (T0.AddHours(1), 7, 1), (T0.AddHours(2), 6, 9))[3888];
            using (var meter = new MeterStandIn(151022, DriverMeterTests.Image((3776 * 256, ns), (3888 * 256, ev))))
            {
                // The return value is unused; the models below again are not given the driver.
                DriverMeterTests.Driver(meter, ConnectionType.DevV2);

                // "Период" во время чтения НС отбрасывается, чтение кончается своими строками
                NsArchModel m = new NsArchModel();
                m.GetArhives();
                // GetArhivesRange is called straight after GetArhives. The assertions below expect
                // it to leave the NS rows unchanged.
                m.GetArhivesRange();
                WaitLoaded(() => m.LoadArhiveNow);
                Assert.Equal(new[] { T0, T0.AddMinutes(5) }, m.Result.Select(r => r.DateAndTime));

                // журнал: чтение по диапазону 09:20-09:40, затем "Период" - первое и последнее событие
                ArchAdmEventsModel j = new ArchAdmEventsModel();
                // The range 09:20..09:40 keeps only the 09:30 event.
                j.IsRangeUse = true;
                j.Begin.SetValue_n(T0.AddMinutes(50));
                j.End.SetValue_n(T0.AddMinutes(70));
                j.GetArhives();
                WaitLoaded(() => j.LoadArhiveNow);
                Assert.Equal(new[] { T0.AddHours(1) }, j.Result.Select(r => r.DateAndTime));
                // The period request signals its end by firing Arch_J_PeriodGets on the shared
                // pool. The handler sets this event, which the test waits on for up to 20 s.
                ManualResetEventSlim period = new ManualResetEventSlim();
                UEventPools.MulticastDelegate onPeriod = (s, e) => period.Set();
                AppContext.Instance.Eventpool.Subscribe("Arch_J_PeriodGets", onPeriod);
                try { j.GetArhivesRange(); Assert.True(period.Wait(20000)); }
                finally { AppContext.Instance.Eventpool.UnSubscribe("Arch_J_PeriodGets", onPeriod); }
                // After the period request, Begin and End hold the first and last event times,
                // 08:30 and 10:30, replacing the 09:20..09:40 range set above.
                Assert.Equal(T0, j.Begin.Value);
                Assert.Equal(T0.AddHours(2), j.End.Value);
            }
        }

        [Fact]
        public void HourArchive_RangeKeepsItsHours_OnTheDriverLayer()
        {
            var pages = new Dictionary<int, byte[]>();
            DateTime t0 = new DateTime(2020, 3, 1, 10, 0, 0);
            // This first call builds the driver over no records, so that the scheme tree in
            // AppContext.Instance.TF exists before the records use its scheme words.
            DriverBase d = FileDriver(pages); // дерево схем (TF) для слов схем в записях
            // Takes num from the basearray entry with the smallest count; First throws if
            // basearray is empty.
            ushort sh = Convert.ToUInt16(AppContext.Instance.TF.basearray.OrderBy(it => it.count).First().num);
            for (int i = 0; i < 4; i++)
            {
                // Each record page holds the time at 0, the uint 1 at 8, the scheme word at 12, 14
                // and 16, and a float Q = 1 + i at 124. Pages 64..67 thus carry hours 10..13 with
                // Q 1..4.
                byte[] r = new byte[256];
                MDevProtocol.DateToBytes(t0.AddHours(i)).CopyTo(r, 0);
                BitConverter.GetBytes(1u).CopyTo(r, 8);
                for (int k = 0; k < 3; k++) BitConverter.GetBytes(sh).CopyTo(r, 12 + 2 * k);
                BitConverter.GetBytes(1f + i).CopyTo(r, 124);
                pages[64 + i] = r;
            }
            // The driver is rebuilt now that pages holds the four records; the dictionary was
            // still empty at the first call.
            d = FileDriver(pages);

            // чтение из файла идет целиком; диапазон (целые часы 11:00 .. 12:59:59) отбирает
            // ArchModel.Selected через ArhivePage.SetVal
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Error and Cancelled are checked first because reading e.Result after a failed job
            // throws. Otherwise only a ReadHourArhiv result releases the wait, not other jobs
            // finishing on the same worker.
            RunWorkerCompletedEventHandler h = (s, e) => { if (e.Error != null || e.Cancelled || (WorkProc_Type)e.Result == WorkProc_Type.ReadHourArhiv) done.Set(); };
            d.WorkProc.RunWorkerCompleted += h;
            d.ReadHourArciv();
            Assert.True(done.Wait(60000));
            d.WorkProc.RunWorkerCompleted -= h;
            // A file read ignores any range, so all four records are buffered.
            Assert.Equal(4, d.ArhBuffer.Count);

            // The Buider instance is not kept; it is created only for what its constructor sets up
            // before ArhivePage is built.
            new Termostat.TreeBuilder.Buider(-2, null);
            SelbeMex.units.ArhivePage page = new SelbeMex.units.ArhivePage(ArchType.HourArhiv);
            // SetVal gets 11:00 to 12:59:59, the whole-hour end the model builds. Hours 11 and 12,
            // with Q 2 and 3, are kept; hours 10 and 13 are dropped.
            Assert.True(page.SetVal(d.ArhBuffer, t0.AddHours(1), t0.AddHours(2).AddMinutes(59).AddSeconds(59), 0));
            Assert.Equal(new[] { t0.AddHours(1), t0.AddHours(2) }, page.StandartArh.Select(a => a.TV1.DT));
            Assert.Equal(new[] { 2f, 3f }, page.StandartArh.Select(a => a.TV1.Q));
        }

        [Fact]
        public void HourAndDayPages_RangeFromTheBoxesKeepsTheFirstRecordRead()
        {
            // записи 07:00 и 08:00; поля диапазона экрана пишут Begin/End.StrValue: 07:10 .. 08:20
            DateTime t0 = new DateTime(2020, 3, 1, 7, 0, 0);
            // Two hour records at pages 64 and 65, at 07:00 and 08:00, with Q 1 and 2.
            DriverBase d = FileDriver(new Dictionary<int, byte[]> { { 64, DriverMeterTests.Record(t0, 1f) }, { 65, DriverMeterTests.Record(t0.AddHours(1), 2f) } });
            DriverMeterTests.Run(d, d.ReadHourArciv, 60000);
            new Termostat.TreeBuilder.Buider(-2, null);
            foreach (ArchType at in new[] { ArchType.HourArhiv, ArchType.DayArhiv })
            {
                SelbeMex.units.ArhivePage page = new SelbeMex.units.ArhivePage(at);
                // The range is set as text in the sortable "s" format, the way the screen's range
                // boxes write it.
                page.Begin.StrValue = t0.AddMinutes(10).ToString("s");
                page.End.StrValue = t0.AddHours(1).AddMinutes(20).ToString("s");
                // конец и отбор - как в ArchModel.Selected
                DateTime e = page.End.Value;
                // The end widens to 08:59:59 for the hour archive and to 23:59:59 for the day
                // archive.
                DateTime end = at == ArchType.HourArhiv ? new DateTime(e.Year, e.Month, e.Day, e.Hour, 59, 59) : new DateTime(e.Year, e.Month, e.Day, 23, 59, 59);
                Assert.True(page.SetVal(d.ArhBuffer, page.Begin.Value, end, 0));
                // Both records are expected for either type, including 07:00, which lies before
                // Begin 07:10.
                Assert.Equal(new[] { t0, t0.AddHours(1) }, page.StandartArh.Select(a => a.TV1.DT));
            }
        }

        [Fact]
        public void EmptyArchives_NoRowsAndTheMessage()
        {
            Msgs msgs = new Msgs();
            // Replaces the shared message sink so that any reported message is captured; it is
            // reset to null in finally.
            AppContext.Instance._sysMsg = msgs;
            List<string> status = new List<string>();
            // Status-bar texts arrive as the string Param of ElementEventArgs; the lock guards
            // appends from other threads.
            UEventPools.MulticastDelegate onStatus = (s, e) => { lock (status) status.Add(((UEventPools.ElementEventArgs)e).Param as string); };
            AppContext.Instance.Eventpool.Subscribe("OnStatusBarMsgCame", onStatus);
            try
            {
                // No pages are written, so both journals read as all 0xFF.
                FileDriver(new Dictionary<int, byte[]>());
                NsArchModel ns = new NsArchModel();
                ns.GetArhives();
                WaitLoaded(() => ns.LoadArhiveNow);
                Assert.Empty(ns.Result);

                ArchAdmEventsModel ev = new ArchAdmEventsModel();
                ev.GetArhives();
                WaitLoaded(() => ev.LoadArhiveNow);
                Assert.Empty(ev.Result);

                // An empty archive is not reported as an error: no message is reported, and only
                // the two completion texts reach the status bar.
                Assert.Empty(msgs.Texts);
                Assert.Contains("Обработка архива НС завершена", status);
                Assert.Contains("Обработка журнала административных событий завершена", status);
            }
            finally
            {
                AppContext.Instance.Eventpool.UnSubscribe("OnStatusBarMsgCame", onStatus);
                AppContext.Instance._sysMsg = null;
            }
        }
    }
}
