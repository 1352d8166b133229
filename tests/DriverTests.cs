/*
 * Runs driver tasks on a file-backed memory image. NewDump makes an 8-byte header followed by 4096
 * erased pages, tests place settings, archive and journal pages with Page, WriteDump saves the
 * image, and FileDriver binds a FileDev to it with FileV1. Run waits for the completion of one
 * chosen WorkProc_Type, because tasks chain and reads follow a copy. Results are checked in the
 * DriverBase buffers, in the session's sections or in the working copy found through WorkDoc.
 * Settings tests go through a Buider session, and AfterSession waits until the session's own
 * completion handler has run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.Drivers;
using SelbeMex.Protocol.MDEV;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Termostat.TreeBuilder;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// Задачи драйвера над рабочими файлами: тест пишет образ памяти прибора (заголовок и 4096
    /// страниц по 256 байт), открывает его как файл (FileV1) и запускает задачи через WorkProc.
    /// </summary>
    public class DriverTests
    {
        /// <summary>
        /// 4096 pages of 256 bytes, the same image size that DriverMeterTests.Image uses.
        /// </summary>
        private const int Pages = 4096;

        // --- образ памяти -------------------------------------------------------------------

        private static byte[] NewDump()
        {
            // The dump is 8 + 1,048,576 = 1,048,584 bytes. Everything from byte 8 on is erased to
            // 0xFF, so only the header starts as zeros.
            byte[] dump = new byte[8 + Pages * 256];
            for (int i = 8; i < dump.Length; i++) dump[i] = 0xFF;
            // Two uint values form the header at offsets 0 and 4.
            BitConverter.GetBytes(710u).CopyTo(dump, 0);
            BitConverter.GetBytes(261218u).CopyTo(dump, 4);
            return dump;
        }

        /// <summary>
        /// Образ настроек (1168 байт): адрес 112, скорость 116, номер 100, ТВ1 БД1 SI 192,
        /// Gmax ИК3 БД2 676+120+80+8; CRC блока 164..1159 в 1160, полный CRC 0..1163 в 1164.
        /// </summary>
        private static byte[] SettingsImage(DriverBase d)
        {
            // Apart from the fields written below, the 1168 bytes stay zero.
            byte[] img = new byte[1168];
            System.Text.Encoding.ASCII.GetBytes("12345678").CopyTo(img, 100);
            BitConverter.GetBytes(7u).CopyTo(img, 112);
            BitConverter.GetBytes(19200u).CopyTo(img, 116);
            img[168] = 9; img[169] = 15; img[172] = 4; img[173] = 15;
            BitConverter.GetBytes(12u).CopyTo(img, 192);
            BitConverter.GetBytes(42.5f).CopyTo(img, 676 + 120 + 80 + 8);
            byte[] crc = new byte[2];
            // The block CRC is written to 1160 first because the full CRC over 0..1163 covers it.
            // Reversing the two steps would leave the full CRC wrong.
            d.GetCRC(img, ref crc, 164, 1160);
            crc.CopyTo(img, 1160);
            d.GetCRC(img, ref crc, 0, 1164);
            crc.CopyTo(img, 1164);
            return img;
        }

        private static void Page(byte[] dump, int page, byte[] data)
        {
            // Page p starts at 8 + p × 256 because of the header; page 64, for example, starts at
            // byte 16,392. Longer data runs on into the following pages, so the 1168-byte settings
            // image at page 0 fills pages 0..3 and 144 bytes of page 4.
            Array.Copy(data, 0, dump, 8 + page * 256, data.Length);
        }

        /// <summary>
        /// Итоговая запись: Q ТВ1 - целая часть в 120, дробная (float) в 124.
        /// </summary>
        private static byte[] ResultRecord(DateTime t, int q)
        {
            // Unlike DriverMeterTests.Record, no database field is written at 8. The integer q
            // goes to 120 and 0.5 to 124, so q = 125 is expected back as Q 125.5.
            byte[] r = new byte[256];
            MDevProtocol.DateToBytes(t).CopyTo(r, 0);
            for (int i = 0; i < 3; i++) BitConverter.GetBytes(DriverMeterTests.Shema()).CopyTo(r, 12 + 2 * i);
            BitConverter.GetBytes(q).CopyTo(r, 120);
            BitConverter.GetBytes(0.5f).CopyTo(r, 124);
            return r;
        }

        internal static string WriteDump(byte[] dump)
        {
            // The Guid keeps dumps from different tests in separate files.
            string path = Path.Combine(TestEnv.Home, "dump_" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, dump);
            return path;
        }

        // --- драйвер, как его создает программа ----------------------------------------------

        internal static DriverBase FileDriver(string path)
        {
            AppContext.Instance.TF = new TreeFactory(0x100);
            AppContext.Instance.TF.CreateTree();
            DriverBase d = new DriverBase();
            AppContext.Instance.Driver = d;
            // The FileDev is made from the program's universal settings and starts with Filename
            // and defaultFilename both set to the dump. Tests rewrite the dump through
            // InOutProtocol.Device.Filename and read the working copy through WorkProtocol.Device
            // (WorkDoc).
            FileDev dev = new FileDev(AppContext.Instance.iuniversalSettings);
            dev.Filename = path;
            dev.defaultFilename = path;
            d.SetProtocol(ConnectionType.FileV1, dev);
            return d;
        }

        /// <summary>
        /// Запускает задачу и ждет завершения задачи until (задачи *Copy_To сами переходят к чтению).
        /// </summary>
        private static void Run(DriverBase d, Action start, WorkProc_Type until, bool fails = false)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Exception error = null;
            RunWorkerCompletedEventHandler h = (s, e) =>
            {
                // An error or a cancellation ends the wait at once, whichever task raised it.
                // Otherwise only a completion whose Result is until ends it, so intermediate tasks
                // of a chain such as Copy_To are skipped.
                if (e.Error != null) { error = e.Error; done.Set(); return; }
                if (e.Cancelled) { done.Set(); return; }
                if (e.Result is WorkProc_Type && (WorkProc_Type)e.Result == until) done.Set();
            };
            d.WorkProc.RunWorkerCompleted += h;
            start();
            bool ok = done.Wait(60000);
            d.WorkProc.RunWorkerCompleted -= h;
            Assert.True(ok, until + " не завершилась");
            // The check passes only when the presence of an error matches fails, and the error
            // text is shown when it does not.
            Assert.True(fails == (error != null), error?.ToString());
        }

        /// <summary>
        /// Задача сеанса (Tree_Builder подписывается на ее окончание в start): ждать, пока отработает
        /// и его обработчик.
        /// </summary>
        internal static void AfterSession(DriverBase d, Action start)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            start();
            // The handler is attached after start(), where the session subscribes its own, so it
            // runs after the session's handler. By the time done is set, the session has finished
            // its work.
            d.WorkProc.RunWorkerCompleted += (s, e) => done.Set();
            Assert.True(done.Wait(60000));
        }

        /// <summary>
        /// Рабочая копия памяти прибора (CurrentDoc в рабочей папке программы).
        /// </summary>
        internal static string WorkDoc(DriverBase d)
        {
            return ((FileDev)d.WorkProtocol.Device).defaultFilename;
        }

        // --- задачи ------------------------------------------------------------------------

        [Fact]
        public void CopyToMakesCurrentDocFromTheFile()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            // The settings image needs d for GetCRC, so it is placed only after the driver exists.
            // The file on disk is then rewritten with the full dump.
            Page(dump, 0, SettingsImage(d));
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.CopyTo, WorkProc_Type.Copy_To);

            byte[] doc = File.ReadAllBytes(WorkDoc(d));
            // The working copy is 8 + 64 × 256 = 16,392 bytes: the header plus the first 64 pages.
            Assert.Equal(8 + 64 * 256, doc.Length);
            Assert.Equal(dump.Take(8 + 1168), doc.Take(8 + 1168));
            // Pages 8..15 are erased in the dump, since the settings end in page 4, and they have
            // to stay 0xFF in the copy.
            Assert.All(doc.Skip(8 + 8 * 256).Take(8 * 256), b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void ReadSettingsFromTheFile()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            byte[] img = SettingsImage(d);
            Page(dump, 0, img);
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            // команда "Прочитать" узла "Параметры", как ее дает сеанс Buider
            new Buider((int)ConnectionType.FileV1, d.InOutProtocol.Device);
            Tree_Builder tb = AppContext.Instance.TBuilder;
            // First throws if the first device has no node with ParamsNodeID.
            var node = (Termostat.Tree.Node2)tb.DTm.Devices[0].Childrens.First(n => n.ID == Tree_Builder.ParamsNodeID);
            ManualResetEventSlim done = new ManualResetEventSlim();
            node.GetSettingsCommand.Execute(null);
            // после обработчика сеанса: значения уже в разделах
            d.WorkProc.RunWorkerCompleted += (s, e) => { if (!e.Cancelled && e.Error == null && (WorkProc_Type)e.Result == WorkProc_Type.SettingsLoad) done.Set(); };
            Assert.True(done.Wait(60000));
            Assert.Equal(7, tb.ASettings.Address.Value);
            Assert.Equal("12345678", tb.settingsAdmin_V1.SerNum.Value);

            Assert.Equal(7, d.DevSystembuf.Address);
            Assert.Equal(19200, d.DevSystembuf.BaudRate);
            Assert.Equal("12345678", d.DevSystembuf.SerNum);
            // The CRC string is "0x" followed by the high byte at 1161 and then the low byte at
            // 1160. For example, bytes 0x34 and 0x12 at 1160/1161 give "0x1234".
            Assert.Equal("0x" + img[1161].ToString("X2") + img[1160].ToString("X2"), d.DevSystembuf.CRC);
            Assert.Equal(12u, d.DB1Buffer.lTVs[0].SI);
            // 42.5 was written at offset 676 + 120 + 80 + 8 = 884 and comes back as Gmax of the
            // third IK in DB2.
            Assert.Equal(42.5f, d.DB2Buffer.lIKs[2].Gmax);
        }

        [Fact]
        public void LoadDefaultSettings()
        {
            // Defaults are loaded with no protocol bound, so this test needs no image or device.
            DriverBase d = new DriverBase();
            AppContext.Instance.Driver = d;

            Run(d, d.LoadDefaultSettings, WorkProc_Type.LoadDefaultSettings);

            Assert.Equal(1, d.DevSystembuf.Address);
            Assert.Equal(9600, d.DevSystembuf.BaudRate);
            Assert.Equal("0xECE7", d.DevSystembuf.CRC);
            Assert.Equal(60f, d.DB1Buffer.lIKs[0].Gmax);
            Assert.Equal(5f, d.DB2Buffer.lTVs[2].t_dogh);
        }

        [Fact]
        public void SaveSettingsFileAndOpenIt()
        {
            // меню "Настройки" сеанса без соединения: по умолчанию, правка разделов, сохранить, открыть
            new Buider(-2, null);
            Tree_Builder tb = AppContext.Instance.TBuilder;
            DriverBase d = (DriverBase)AppContext.Instance.Driver;
            // The session's settings menu with no file gives the defaults, the same t_dogh of 5
            // that LoadDefaultSettings shows.
            AfterSession(d, () => tb.LoadSettings(null));
            Assert.Equal(5f, tb.DB1.TVs[0].t_dogh.Value);
            tb.ASettings.Address.Value = 33;
            tb.DB1.TVs[1].t_dogh.Value = 7.5f;
            string file = Path.Combine(TestEnv.Home, "settings_" + Guid.NewGuid().ToString("N"));

            Run(d, () => tb.SaveSettingsFile(file), WorkProc_Type.SaveToFile);

            byte[] saved = File.ReadAllBytes(file);
            // The saved file is 8 + 1168 = 1176 bytes: a header followed by the settings image.
            Assert.Equal(8 + 1168, saved.Length);
            Assert.Equal(101u, BitConverter.ToUInt32(saved, 0));
            byte[] crc = new byte[2];
            // The block CRC is recomputed over 8+164..8+1159, shifted by the header, and has to
            // equal the two bytes stored at 8+1160.
            d.GetCRC(saved, ref crc, 8 + 164, 8 + 1160);
            Assert.Equal(crc, saved.Skip(8 + 1160).Take(2));

            // The edited values are overwritten before reopening, so finding them again proves
            // they came from the file.
            tb.ASettings.Address.Value = 1;
            tb.DB1.TVs[1].t_dogh.Value = 0f;
            AfterSession(d, () => tb.LoadSettings(file));
            Assert.Equal(7.5f, tb.DB1.TVs[1].t_dogh.Value);
            Assert.Equal(33, tb.ASettings.Address.Value);
            // The same high-byte-first format as in ReadSettingsFromTheFile, built from the CRC
            // recomputed above.
            Assert.Equal("0x" + crc[1].ToString("X2") + crc[0].ToString("X2"), d.DevSystembuf.CRC);
        }

        [Fact]
        public void SessionHandlersTakeOnlyTheirOwnJob()
        {
            new Buider(-2, null);
            Tree_Builder tb = AppContext.Instance.TBuilder;
            DriverBase d = (DriverBase)AppContext.Instance.Driver;
            AfterSession(d, () => tb.LoadSettings(null));
            tb.DB1.TVs[1].t_dogh.Value = 7.5f;

            // "Прочитать" без соединения кончается тихо; "По умолчанию" при занятом драйвере
            // отброшено, и окончание чужой задачи правки разделов не трогает
            var node = (Termostat.Tree.Node2)tb.DTm.Devices[0].Childrens.First(n => n.ID == Tree_Builder.ParamsNodeID);
            // Both actions run in one start, and AfterSession waits for the next completion after
            // them.
            AfterSession(d, () => { node.GetSettingsCommand.Execute(null); tb.LoadSettings(null); });
            Assert.Equal(7.5f, tb.DB1.TVs[1].t_dogh.Value);
        }

        [Fact]
        public void SettingsFileOfAnotherVersionIsRejected()
        {
            new Buider(-2, null);
            DriverBase d = (DriverBase)AppContext.Instance.Driver;
            // Loading defaults first sets Address to 1, the value that has to survive the rejected
            // file.
            Run(d, d.LoadDefaultSettings_2, WorkProc_Type.LoadDefaultSettings_2);
            byte[] other = new byte[8 + 1168];
            // The header is 1, not the 101 that SaveSettingsFile writes, and the address field
            // carries 55.
            BitConverter.GetBytes(1u).CopyTo(other, 0);
            BitConverter.GetBytes(55u).CopyTo(other, 8 + 112);
            string path = Path.Combine(TestEnv.Home, "v1_" + Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, other);

            Run(d, () => d.ReadSystemSettings_tmp(path), WorkProc_Type.SysSettigs_tmp, fails: true);

            // Address is still 1, so the 55 from the rejected file was not applied.
            Assert.Equal(1, d.DevSystembuf.Address);

            // "Открыть" с текстовым файлом: отказ - в сообщении программы
            File.WriteAllText(path, "Это не файл настроек.");
            var msgs = new ArchiveModelTests.Msgs();
            AppContext.Instance._sysMsg = msgs;
            try { AfterSession(d, () => AppContext.Instance.TBuilder.LoadSettings(path)); }
            finally { AppContext.Instance._sysMsg = null; }
            // Single requires exactly one message from the failed open.
            Assert.Equal("Невозможно разобрать файл.", msgs.Texts.Single());
        }

        [Fact]
        public void HourArchiveFromTheFile()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            DateTime t0 = new DateTime(2020, 3, 1, 10, 0, 0);
            // Pages 64..66 hold Q 1.5, 2.5 and 3.5, so record 2 has Q 3.5.
            for (int i = 0; i < 3; i++) Page(dump, 64 + i, DriverMeterTests.Record(t0.AddHours(i), 1.5f + i));
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.ReadHourArciv, WorkProc_Type.ReadHourArhiv);

            Assert.False(d.work_haserro);
            Assert.Equal(3, d.ArhBuffer.Count);
            Assert.Equal(t0, d.ArhBuffer[0].TV1.DT);
            Assert.Equal(3.5f, d.ArhBuffer[2].TV1.Q);

            // по одной стертой странице в первом и во втором блоке из 16 страниц: копируются оба блока
            dump = NewDump();
            // Pages 64..81 are filled except i = 1 (first block, pages 64..79) and i = 16 (second
            // block, pages 80..95). Q equals i, converted to float.
            foreach (int i in Enumerable.Range(0, 18).Where(i => i != 1 && i != 16))
                Page(dump, 64 + i, DriverMeterTests.Record(t0.AddHours(i), i));
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);
            Run(d, d.ReadHourArciv, WorkProc_Type.ReadHourArhiv);
            // The hour file has no header: record 17 sits at 17 × 256. Finding it there shows that
            // the second block was copied despite the erased page.
            byte[] hours = File.ReadAllBytes(WorkDoc(d) + "0");
            Assert.Equal(DriverMeterTests.Record(t0.AddHours(17), 17), hours.Skip(17 * 256).Take(256));
        }

        [Fact]
        public void DayArchiveFromTheFileFillsMissingDays()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            DateTime t0 = new DateTime(2020, 3, 1);
            // Records for day 0 and day 3 sit on adjacent pages 1520 and 1521.
            Page(dump, 1520, DriverMeterTests.Record(t0, 2f));
            Page(dump, 1521, DriverMeterTests.Record(t0.AddDays(3), 4f));
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.ReadDayArciv, WorkProc_Type.ReadDayArhiv);

            // Two records give four entries, so days 1 and 2 were added. The last entry is the
            // day-3 record with Q 4.
            Assert.Equal(4, d.ArhDayBuffer.Count);
            Assert.Equal(t0.AddDays(3), d.ArhDayBuffer[3].TV1.DT);
            Assert.Equal(4f, d.ArhDayBuffer[3].TV1.Q);
        }

        [Fact]
        public void MonthArchiveFromTheFileAfterTheRingWrapped()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            // кольцо: новая запись в начале области, стертый остаток блока, затем старые записи
            Page(dump, 2608, DriverMeterTests.Record(new DateTime(2021, 1, 1), 3f));
            Page(dump, 2608 + 16, DriverMeterTests.Record(new DateTime(2020, 11, 1), 1f));
            Page(dump, 2608 + 17, DriverMeterTests.Record(new DateTime(2020, 12, 1), 2f));
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.ReadMonthArciv, WorkProc_Type.ReadMonthArhiv);

            // Q 1, 2, 3 puts November first, so the records are ordered oldest first across the
            // wrap.
            Assert.Equal(new[] { 1f, 2f, 3f }, d.ArhMonthBuffer.Select(a => a.TV1.Q));
        }

        [Fact]
        public void ResultArchiveFromTheFile()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            DateTime t0 = new DateTime(2020, 3, 1);
            Page(dump, 2688, ResultRecord(t0, 100));
            Page(dump, 2689, ResultRecord(t0.AddDays(1), 125));
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.ReadResultArciv, WorkProc_Type.ReadResultArhiv);

            Assert.Equal(2, d.ArhResultBuffer.Count);
            // 125 + 0.5 is compared to three decimal places.
            Assert.Equal(125.5f, d.ArhResultBuffer[1].TV1.Q, 3);
        }

        [Fact]
        public void NSArchiveFromTheFile()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            DateTime t0 = new DateTime(2020, 5, 2, 8, 30, 0);
            byte[] page = new byte[256];
            // Bytes 32..255 are erased and bytes 0..31 hold two 16-byte records. Each record has
            // the date at +0, 1 at +8 and the event code 3 + i at +10.
            for (int i = 16 * 2; i < 256; i++) page[i] = 0xFF;
            for (int i = 0; i < 2; i++)
            {
                MDevProtocol.DateToBytes(t0.AddMinutes(i)).CopyTo(page, 16 * i);
                BitConverter.GetBytes((ushort)1).CopyTo(page, 16 * i + 8);
                BitConverter.GetBytes((ushort)(3 + i)).CopyTo(page, 16 * i + 10);
            }
            Page(dump, 3776, page);
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.GetNSArchiv, WorkProc_Type.NSArchiv);

            Assert.Equal(2, d.NSArhivBuffer.Count);
            Assert.Equal(t0.AddMinutes(1), d.NSArhivBuffer[1].DateAndTime);
            // The second record (i = 1) has time t0 + 1 min and event 3 + 1 = 4.
            Assert.Equal((ushort)4, d.NSArhivBuffer[1].Event);
        }

        [Fact]
        public void EventsJournalFromTheFile()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));
            DateTime t0 = new DateTime(2020, 6, 1, 12, 0, 0);
            byte[] page = new byte[256];
            // Only bytes 32 and on are erased, so bytes 16..31 stay zero, and exactly one record
            // is expected from page 3888.
            for (int i = 32; i < 256; i++) page[i] = 0xFF;
            MDevProtocol.DateToBytes(t0).CopyTo(page, 0);
            BitConverter.GetBytes((ushort)6).CopyTo(page, 8);
            BitConverter.GetBytes((ushort)5).CopyTo(page, 10);
            Page(dump, 3888, page);
            File.WriteAllBytes(((FileDev)d.InOutProtocol.Device).Filename, dump);

            Run(d, d.GetAdmEventsArchiv, WorkProc_Type.AdmEventsArchiv);

            Assert.Single(d.AdmEventsArhivBuffer);
            Assert.Equal(t0, d.AdmEventsArhivBuffer[0].DateAndTime);
            Assert.Equal("Установлены параметры по умолчанию", d.AdmEventsArhivBuffer[0].Text);
        }

        [Fact]
        public void EmptyHourArchiveGivesNoRecords()
        {
            byte[] dump = NewDump();
            DriverBase d = FileDriver(WriteDump(dump));

            // On an all-erased dump the hour read ends with an empty buffer and a clear error
            // flag. The meter fault cases in DriverMeterTests set the flag instead.
            Run(d, d.GetHourArchiv, WorkProc_Type.ReadHourArhiv);

            Assert.Empty(d.ArhBuffer);
            Assert.False(d.work_haserro);
        }
    }
}
