/*
 * Writes each kind of report (hour, day, day CSV, totals, NS, events, settings) and checks titles,
 * periods, values and closing markup, reading files back from the folder the models use. Helpers
 * build the inputs: Schemes picks scheme numbers from a new tree, Db fills the database settings
 * for three channels, Rec and Res make archive and totals records for TV1, and Archive2 wires them
 * into a DocCreator2. Schemes replaces AppContext.Instance.TF, which is global state, so these
 * tests rely on TestEnv turning off parallel runs. ReportPath gives each report a name not yet on
 * disk, so several reports written in one test never overwrite each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DalriLin.Unit;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.units;
using Termostat.Common.Interfaces;
using Termostat.Drivers;
using Termostat.Drivers.FDEV;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// Reports through the creators the screens' Print actions call, into the folder the models
    /// use (FileWorkProtocol.CretePath("sum_sn" + SN)), read back in code page 1251.
    /// </summary>
    public class ReportsTests
    {
        /// <summary>
        /// The same number goes into Sys, the folder name and the file heads, so the "Заводской № "
        /// asserts check the value that was put in.
        /// </summary>
        const string SN = "00123";

        static FileWorkProtocol Protocol()
        {
            // In this file the protocol only builds the report folder path and turns record bytes
            // into NS and event records.
            return new FileWorkProtocol(new FDevBase(null));
        }

        /// <summary>Path as the models build it: Save\sum_snSN\head_time_N.ext.</summary>
        static string ReportPath(string head, string ext)
        {
            // The folder is named "sum_sn00123", as the models name it for this serial number.
            string dir = Protocol().CretePath("sum_sn" + SN);
            // The time stamp has whole-second resolution, so two reports from one test can share
            // this name.
            string name = head + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");
            string path;
            int cnt = 0;
            // Suffixes _0, _1, … are tried until a path does not exist: if
            // head_05032024_101500_0.html is already there, the report goes to
            // head_05032024_101500_1.html.
            do
            {
                path = Path.Combine(dir, name + "_" + cnt.ToString() + ext);
                cnt++;
            } while (File.Exists(path));
            return path;
        }

        static string Read(string path)
        {
            Assert.True(File.Exists(path));
            // Code page 1251 is only available because TestEnv registers
            // CodePagesEncodingProvider; without it GetEncoding(1251) throws on .NET Core.
            return File.ReadAllText(path, Encoding.GetEncoding(1251));
        }

        static DevSystemSettings Sys()
        {
            // DogovorID 4711 is what the settings report test looks for, and Type_Rep 1 gives the
            // CSV layout without NS columns.
            return new DevSystemSettings
            {
                SerNum = SN, Address = 5, DogovorID = 4711, CRC = "1A2B", Type_Rep = 1, UnitOfMeasure = 0,
                BaudRate = 9600, DB1Datetime = new DateTime(2024, 1, 1), DB2Datetime = new DateTime(2024, 6, 1)
            };
        }

        /// <summary>
        /// Tree of the session; TV1 gets the one-channel scheme, TV2 and TV3 a scheme without
        /// channels when the table has one.
        /// </summary>
        static uint[] Schemes()
        {
            var tf = new TreeFactory(16);
            tf.CreateTree();
            AppContext.Instance.TF = tf;
            // First throws if the tree has no one-channel scheme, so such a table fails every test
            // that calls Schemes.
            var one = tf.basearray.First(it => it.count == 1);
            // Appending the one-channel scheme means that a table with no zero-channel scheme
            // gives TV2 and TV3 the same scheme as TV1, instead of First throwing.
            var none = tf.basearray.Where(it => it.count == 0).Concat(new[] { one }).First();
            return new uint[] { (uint)one.num, (uint)none.num, (uint)none.num };
        }

        static lDBSettings_print Db(int num, uint[] si)
        {
            // Both databases are built from the same schemes, so DB1 and DB2 print the same
            // channel settings.
            var db = new lDBSettings_print(num);
            for (int i = 0; i < 3; i++)
            {
                db.lTVs[i] = new lTVSetttings_print { num = i, tvnum = i, SI = si[i], frt = 1, t_dogh = 5f, p_dogh = 0.1f, TVIKs = new lIKSettings[3] };
                for (int j = 0; j < 3; j++)
                    db.lTVs[i].TVIKs[j] = new lIKSettings { num = j, tvnum = i, Pmax = 1.6f, Vmin = 0.3f, Vmax = 30f, ves = 10f };
            }
            // The five standalone IK entries are left at their defaults; only the per-channel
            // TVIKs carry limits.
            for (int i = 0; i < 5; i++) db.lIKs[i] = new lIKSettings();
            return db;
        }

        /// <summary>Archive record of TV1 as the protocol fills it, copied as ArchModel does.</summary>
        static RecordEx Rec(DateTime dt, uint si, float v)
        {
            // DT and db are set on all three channel records, but only Arch[0] gets values, so
            // reports see data on TV1 alone.
            var a = new Archive();
            for (int i = 0; i < 3; i++)
            {
                a.Arch[i].DT = dt;
                a.Arch[i].db = 0;
            }
            SelbeMex.units.Record r = a.Arch[0];
            r.shema = (ushort)si;
            r.frt = (ushort)1;
            r.count = 1;
            r.V[0] = v;
            r.M[0] = v;
            r.T[0] = 70f;
            r.P[0] = 0.5f;
            r.Tnr = 1u;
            // isMKS is set before OnisMKSUpdate is called, so the update sees the non-MKS setting.
            var rec = new RecordEx(r) { isMKS = false };
            rec.OnisMKSUpdate();
            return rec;
        }

        static ResultRecordEx Res(DateTime dt, uint si, double v)
        {
            var a = new ResultArhive();
            ResultRecord r = a.Arch[0];
            r.DT = dt;
            r.shema = (ushort)si;
            r.frt = 1;
            r.count = 1;
            r.V[0] = v;
            r.M[0] = v;
            r.Tnr = 24u;
            var rec = new ResultRecordEx(r) { isMKS = false };
            rec.OnisMKSUpdate();
            // rec is replaced by the results of Set_sV and then Set_sM, and those results are what
            // the creators receive.
            rec = ConvertToSettings.Set_sV(rec);
            rec = ConvertToSettings.Set_sM(rec);
            return rec;
        }

        static DocCreator2 Archive2(uint[] si, List<RecordEx> values)
        {
            var c = new DocCreator2();
            c.DevSystemSettingsBuffer = Sys();
            c.DB1Buffer = Db(1, si);
            c.DB2Buffer = Db(2, si);
            c.DBnum = 0;
            c.TVNum = 0;
            c.Values = values;
            c.Visirecord = new VisibilityRecord();
            c.Visirecordr = new VisibilityRecord();
            return c;
        }

        [Fact]
        public void HourReportHasValuesPeriodAndTotal()
        {
            uint[] si = Schemes();
            // Two hourly rows of 1.25 and 2.5; the report's total row must then contain 3.75.
            var c = Archive2(si, new List<RecordEx> { Rec(new DateTime(2024, 3, 5, 10, 0, 0), si[0], 1.25f), Rec(new DateTime(2024, 3, 5, 11, 0, 0), si[0], 2.5f) });
            c.Atype = ArchType.HourArhiv;
            string path = ReportPath("hour_SN_" + SN + "_1_1", ".html");
            c.DocCreator_1(path);

            string html = Read(path);
            Assert.Contains("ОТЧЕТ О ЧАСОВЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ", html);
            Assert.Contains("id=\"Test2\"", html);
            // The period runs from the first row's time to the last one's, written as HH:mm
            // dd.MM.yyyy.
            Assert.Contains("за 10:00 05.03.2024 - 11:00 05.03.2024", html);
            Assert.Contains("Заводской № " + SN, html);
            Assert.Contains("05.03.2024 10", html);
            Assert.Contains(1.25f.ToString("F3"), html);
            Assert.Contains(2.5f.ToString("F3"), html);
            Assert.Contains(3.75f.ToString("F3"), html);
            Assert.EndsWith("</html>", html.TrimEnd());
        }

        [Fact]
        public void DayReportAndCsvHaveDaysAndDifference()
        {
            uint[] si = Schemes();
            var days = new List<RecordEx> { Rec(new DateTime(2024, 3, 5), si[0], 10f), Rec(new DateTime(2024, 3, 6), si[0], 20.5f) };
            // Totals of 100.0 on 05.03 and 130.5 on 07.03 give the difference 30.5 that is
            // asserted below.
            var res = new List<ResultRecordEx> { Res(new DateTime(2024, 3, 5), si[0], 100.0), Res(new DateTime(2024, 3, 7), si[0], 130.5) };
            var c = Archive2(si, days);
            c.Atype = ArchType.DayArhiv;
            c.ResultVlues = res;
            string path = ReportPath("day_SN_" + SN + "_1_1", ".html");
            c.DocCreator_2(path);

            string html = Read(path);
            Assert.Contains("ОТЧЕТ О СУТОЧНЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ", html);
            Assert.Contains("за 05.03.2024 - 06.03.2024", html);
            Assert.Contains(20.5f.ToString("F3"), html);
            Assert.Contains(30.5.ToString("F3"), html);

            // без итоговых записей: таблица итогов - только заголовок, отчет дописан до конца
            c.ResultVlues = new List<ResultRecordEx>();
            path = ReportPath("day_SN_" + SN + "_1_1", ".html");
            c.DocCreator_2(path);
            Assert.EndsWith("</html>", Read(path).TrimEnd());

            var csv = new DOC_CSV_Creator2();
            csv.DevSystemSettingsBuffer = Sys();
            csv.DB1Buffer = Db(1, si);
            csv.DB2Buffer = Db(2, si);
            csv.Values = days;
            csv.ResultVlues = res;
            csv.Visirecord = new VisibilityRecord();
            csv.Visirecordr = new VisibilityRecord();
            csv.Atype = ArchType.DayArhiv;
            string cpath = ReportPath("day_SN_" + SN + "_1_1", ".csv");
            csv.DOC_Creator2(cpath);

            string text = Read(cpath);
            Assert.Contains("ОТЧЕТ О СУТОЧНЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ", text);
            // CSV rows are split by ';' and start with the row date and hour.
            Assert.Contains("05.03.2024 00;", text);
            Assert.Contains("06.03.2024 00;", text);
            Assert.Contains(20.5f.ToString("F3"), text);
        }

        [Fact]
        public void DayCsvAveragesSkipTheMissingDay()
        {
            uint[] si = Schemes();
            // 06.03 нет в архиве: пустую строку вставляет драйвер (FillingInTheBlanks)
            var two = new List<Archive> { new Archive(), new Archive() };
            for (int i = 0; i < 3; i++) { two[0].Arch[i].DT = new DateTime(2024, 3, 5); two[1].Arch[i].DT = new DateTime(2024, 3, 7); }
            // Two archives one day apart are passed with a one-day step, and element [1] of the
            // result, Arch[0], is taken as the row for 06.03.
            var blank = new RecordEx(two.FillingInTheBlanks(new TimeSpan(1, 0, 0, 0), 1)[1].Arch[0]);
            var days = new List<RecordEx> { Rec(new DateTime(2024, 3, 5), si[0], 10f), blank, Rec(new DateTime(2024, 3, 7), si[0], 20f) };

            var csv = new DOC_CSV_Creator2();
            csv.DevSystemSettingsBuffer = Sys();
            csv.DB1Buffer = Db(1, si);
            csv.DB2Buffer = Db(2, si);
            csv.Values = days;
            csv.ResultVlues = new List<ResultRecordEx> { Res(new DateTime(2024, 3, 4), si[0], 100.0), Res(new DateTime(2024, 3, 7), si[0], 130.0) };
            // Visibility here comes from getnewline over the three rows rather than from an empty
            // VisibilityRecord.
            csv.Visirecord = DBArhRecords.getnewline(0, days);
            csv.Visirecordr = new VisibilityRecord();
            csv.Atype = ArchType.DayArhiv;
            string cpath = ReportPath("day_SN_" + SN + "_1_1", ".csv");
            csv.DOC_Creator2(cpath);

            // строка итогов: t1 и dt - средние по двум дням, как в HTML-отчете (не по трем строкам)
            string[] total = Read(cpath).Split('\n').First(l => l.StartsWith("Итого/Средн")).Split(';');
            // Both real days have a temperature of 70, so their average is 70.00; if the blank row
            // were averaged in as zero, the value would be 46.67.
            Assert.StartsWith(70f.ToString("F2"), total[4]);
            Assert.Equal(70f.ToString("F2"), total[8]);

            // без колонок НС (Type_Rep 1): "Время" над тремя колонками времени, "НС" - за ними
            string[] head = Read(cpath).Split('\n').SkipWhile(l => !l.StartsWith("Дата и время;")).ToArray();
            // The "НС" cell of the first header row must sit one column right of "Tос" in the
            // second: with Tос at index 6, НС is at 7.
            Assert.Equal(Array.IndexOf(head[1].Split(';'), "Tос") + 1, Array.IndexOf(head[0].Split(';'), "НС"));

            // с колонками НС (Type_Rep 0): dV в строке - под своим заголовком
            csv.DevSystemSettingsBuffer.Type_Rep = 0;
            csv.Visirecord.dV = true;
            cpath = ReportPath("day_SN_" + SN + "_1_1", ".csv");
            csv.DOC_Creator2(cpath);
            string[] lines = Read(cpath).Split('\n');
            // k is found in the header line containing ";dV;", and the 05.03 row must hold that
            // record's sdV in the same column.
            int k = Array.IndexOf(lines.First(l => l.Contains(";dV;")).Split(';'), "dV");
            Assert.Equal(days[0].sdV, lines.First(l => l.StartsWith("05.03.2024 00")).Split(';')[k]);
        }

        [Fact]
        public void TotalsReportHasEveryDayAndLastTotals()
        {
            uint[] si = Schemes();
            var c = Archive2(si, new List<RecordEx>());
            c.Atype = ArchType.DayArhiv;
            // Three daily totals make the period 05.03–07.03, and the middle day and the last
            // value both have to appear.
            c.ResultVlues = new List<ResultRecordEx> { Res(new DateTime(2024, 3, 5), si[0], 100.0), Res(new DateTime(2024, 3, 6), si[0], 112.25), Res(new DateTime(2024, 3, 7), si[0], 130.5) };
            string path = ReportPath("Result_SN_" + SN + "_1_1", ".html");
            c.DocCreator_4(path);

            string html = Read(path);
            Assert.Contains("ОТЧЕТ ОБ ИТОГОВЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ", html);
            Assert.Contains("за 05.03.2024 - 07.03.2024", html);
            Assert.Contains("06.03.2024", html);
            Assert.Contains(112.25.ToString("F3"), html);
            Assert.Contains(130.5.ToString("F3"), html);
        }

        [Fact]
        public void NsReportListsEveryRecord()
        {
            var wp = Protocol();
            var values = new List<NSRecord>();
            for (int i = 0; i < 12; i++)
            {
                byte[] b = new byte[16];
                BitConverter.GetBytes((ushort)2024).CopyTo(b, 0);
                // Minute i gives times 10:00 to 10:11, which become the asserted period and the
                // last row.
                b[2] = 3; b[3] = 5; b[4] = 10; b[5] = (byte)i;
                BitConverter.GetBytes((ushort)0).CopyTo(b, 6);
                // Word 8 is the channel state 1, and word 10 cycles the event code through 0..3.
                BitConverter.GetBytes((ushort)1).CopyTo(b, 8);
                BitConverter.GetBytes((ushort)(i % 4)).CopyTo(b, 10);
                values.Add(new NSRecord(wp.convertarraytoNS(b)));
            }
            var doc = new DocCreator3 { DevSystemSettingsBuffer = Sys(), Values = values };
            string path = ReportPath("ns_SN_" + SN, ".html");
            // DocCreator_1 returns the path it wrote, which must equal the one it was given.
            Assert.Equal(path, doc.DocCreator_1(path));

            string html = Read(path);
            Assert.Contains("ОТЧЕТ О НЕШТАТНЫХ СИТУАЦИЯХ", html);
            Assert.Contains("за 10:00 05.03.2024 - 10:11 05.03.2024", html);
            Assert.Contains("05.03.2024 10:11:00", html);
            Assert.Contains(values[3].Text, html);
            Assert.Contains(values[3].ChStr, html);
            Assert.Contains("Всего записей: 12", html);
            Assert.EndsWith("</html>", html.TrimEnd());
        }

        [Fact]
        public void EventsReportListsEveryRecord()
        {
            var wp = Protocol();
            byte[] b = new byte[32];
            BitConverter.GetBytes((ushort)2024).CopyTo(b, 0);
            b[2] = 4; b[3] = 1; b[4] = 8; b[5] = 30;
            // Group 6 at offset 8 and code 0 at offset 10; ChStr and Text come from the
            // conversion, so the asserts compare against them.
            BitConverter.GetBytes((ushort)6).CopyTo(b, 8);
            BitConverter.GetBytes((ushort)0).CopyTo(b, 10);
            var rec = new AdmEventsRecord(wp.convertarraytoAdmEvents(b));

            var dc = new DocCreator4 { DevSystemSettingsBuffer = Sys(), Values = new List<AdmEventsRecord> { rec } };
            string path = ReportPath("gs_SN_" + SN, ".html");
            dc.DocCreator_1(path);

            string html = Read(path);
            Assert.Contains("Заводской № " + SN, html);
            Assert.Contains("01.04.2024 08:30:00", html);
            Assert.Contains(rec.ChStr, html);
            Assert.Contains(rec.Text, html);
            Assert.Contains("Всего записей: 1", html);
        }

        [Fact]
        public void SettingsReportRowsAreClosed()
        {
            uint[] si = Schemes();
            var dc = new DocCreator1 { DevSystemSettingsBuffer = Sys(), DB1Buffer = Db(1, si), DB2Buffer = Db(2, si) };
            // The settings report comes back as an HTML string and no file is written.
            string html = dc.DocCreator_1();

            Assert.Contains("ОТЧЕТ О НАСТРОЕЧНЫХ ПАРАМЕТРАХ", html);
            Assert.Contains("Заводской № " + SN, html);
            Assert.Contains(">4711<", html);
            // Only exact "<tr>" tags are counted, so rows opened with attributes would not take
            // part in this balance check.
            Assert.Equal(Regex.Matches(html, "<tr>").Count, Regex.Matches(html, "</tr>").Count);
        }
    }
}
