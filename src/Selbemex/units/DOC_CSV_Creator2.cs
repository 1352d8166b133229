/*
 * Builds a daily heat-supply report as semicolon-separated text in the Windows-1251 code page and
 * writes it to the path given to DOC_Creator2. DOC_Creator2 first packs per-channel settings for
 * both databases and counts the visible columns from the Visirecord flags into VCount, TCount,
 * PCount, MCount and QCount. Only then does it write the title, the device and parameter block,
 * the main table header and body, and the start/end summary table. The header and body methods
 * share those counts and fixed flag indexes, so their column layouts must change together. The
 * body variants that take a path append rows to the file in batches while accumulating totals and
 * averages.
 */
using SelbeMex.Common.Shem_TREE;
using DalriLin.Unit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Termostat.Common.Interfaces;
using Termostat.units;
using Unversal.Interfaces;

namespace SelbeMex.units
{
    /// <summary>
    /// Callers fill the public fields before calling DOC_Creator2: device settings, two database
    /// buffers, the Values records, the summary ResultVlues records, two sets of visibility flags
    /// and the DBnum/TVNum pair that selects one channel group. Nothing checks these fields on
    /// entry. Each report method reads them directly, so a missing buffer or flag set shows up only
    /// when a method dereferences it.
    /// </summary>
    public class DOC_CSV_Creator2
    {
        /// <summary>
        /// Supplies the contract number, serial number, network address and CRC printed in the
        /// header block. UnitOfMeasure chooses the unit labels: nonzero gives kgf/cm2 and Gcal,
        /// zero gives MPa and GJ. Type_Rep decides in DOC_Creator2 whether the indicator-column
        /// tables (value 0) or the plain tables are produced.
        /// </summary>
        public DevSystemSettings DevSystemSettingsBuffer;
        /// <summary>
        /// The two buffers are alternatives picked by a database number: 0 selects DB1Buffer and
        /// any other value selects DB2Buffer, both in update and wherever DBnum is tested. Each
        /// buffer needs at least three lTVs entries, because update walks indexes 0 to 2 on both.
        /// </summary>
        public lDBSettings_print DB1Buffer;
        public lDBSettings_print DB2Buffer;
        /// <summary>
        /// Records printed one per row of the main table, in list order. The body methods overwrite
        /// their formatted strings (sV, st, sP, sdt, sdV, sdm) as rows are built, so these records
        /// are changed by building a report.
        /// </summary>
        public List<RecordEx> Values;
        /// <summary>
        /// Visibility flags for the main table. flagsarray is read at fixed indexes: 9 to 11 for
        /// t1-t3, 12 to 14 for P1-P3, 16 to 18 for V1-V3 and 20 to 22 for M1-M3. The dV, dt, dM, Q,
        /// Qc, Tnr, Tns and Tos switches are separate members.
        /// </summary>
        public VisibilityRecord Visirecord;
        /// <summary>
        /// Consulted only by the summary table for its V and M columns, at the same indexes 16-18
        /// and 20-22. The energy columns of that table still follow Visirecord.
        /// </summary>
        public VisibilityRecord Visirecordr;
        /// <summary>
        /// Summary records. tableresult1Create sorts them by DT and uses only the first and the
        /// last.
        /// </summary>
        public List<ResultRecordEx> ResultVlues;
        /// <summary>
        /// DBnum and TVNum pick the channel group whose limits and contract values CreateParamTblix
        /// prints. Both are printed 1-based, so DBnum 0 with TVNum 2 appears as БД = 1 and ТВ = 3.
        /// TVNum+1 also names the group in the summary title.
        /// </summary>
        public int DBnum;
        public int TVNum;
        public ArchType Atype;

        /// <summary>
        /// Read once, when the object is constructed, from the application-wide singleton. update
        /// and CreateParamTblix search its basearray for the entry whose num equals a group's SI
        /// value, and use that entry's count as the number of channels to handle.
        /// </summary>
        TreeFactory TF = Singleton<Termostat.units.AppContext>.Instance.TF;

        /// <summary>
        /// Numbers of visible columns per group, all zero until DOC_Creator2 sets them. Every
        /// header and body method skips a group whose count is 0, so calling them before
        /// DOC_Creator2 gives tables with only the date and time columns. QCount ranges from 0 to
        /// 2; the other four range from 0 to 3.
        /// </summary>
        int VCount = 0;
        int TCount = 0;
        int PCount = 0;
        int MCount = 0;
        int QCount = 0;


        /// <summary>
        /// Packs the first count entries of each of the three groups' TVIKs arrays back to back
        /// into the chosen buffer's lIKs. For example, counts 2, 3 and 1 put group 0 into
        /// lIKs[0..1], group 1 into lIKs[2..4] and group 2 into lIKs[5]. Array.Copy throws
        /// ArgumentException if lIKs cannot hold the summed counts or if a count exceeds the length
        /// of its TVIKs array.
        /// </summary>
        void update(int dbnum)
        {
            // собираем данных в един структуру
            int j = 0;
            for (int tr = 0; tr < 3; tr++)
            {
                // Database 0 reads DB1Buffer and any other number reads DB2Buffer; the group's SI
                // value is the key looked up in basearray.
                uint shaema = dbnum == 0 ? DB1Buffer.lTVs[tr].SI : DB2Buffer.lTVs[tr].SI;
                var ms = TF.basearray.FirstOrDefault(it => it.num == shaema);
                // The destination offset j is the running sum of the earlier groups' counts, which
                // keeps the groups from overlapping in lIKs.
                Array.Copy(dbnum == 0 ? DB1Buffer.lTVs[tr].TVIKs : DB2Buffer.lTVs[tr].TVIKs, 0, dbnum == 0 ? DB1Buffer.lIKs : DB2Buffer.lIKs, j, ms.count);
                j += ms.count;
            }
        }
        /// <summary>
        /// Returns how many of flagsarray[start], [start+1] and [start+2] are set, by starting from
        /// 3 and subtracting one for each clear flag. With start 16 and flags true, false, true it
        /// returns 2. The direction of the loop does not change the result.
        /// </summary>
        int calulatepramcount(int start)
        {
            int count = 3;
            for (int i = 2; i >= 0; i--)
            {
                if (!Visirecord.flagsarray[i + start]) count--;
            }
            return count;
        }

        /// <summary>
        /// Builds the period line from the DT of the first and the last record in Values as they
        /// are stored, without sorting, each written as dd.MM.yyyy. With an empty Values both dates
        /// are blank, so the line keeps only the fixed text and the separator.
        /// </summary>
        protected string Createtitle4()
        {
            RecordEx tmp = Values.FirstOrDefault();
            string tmp1 = "";
            if (tmp != null) tmp1 = tmp.DT.ToString("dd.MM.yyyy");
            tmp = Values.LastOrDefault();
            string tmp2 = "";
            if (tmp != null) tmp2 = tmp.DT.ToString("dd.MM.yyyy");
            return "за " + tmp1 + " - " + tmp2 + " ;\n";
        }
        /// <summary>
        /// Returns the fixed customer block: contract number, address and meter-type labels with
        /// their value cells left empty, and a device line holding the serial number and network
        /// address. Each ";\n" ends a CSV row, so a line holding only ";" appears as a blank row.
        /// </summary>
        protected string table1body()
        {
            string sHdr;

                sHdr = "Абонент:;; Договор:; " + DevSystemSettingsBuffer.DogovorID +";\n";
                sHdr += ";\n";
                sHdr += "Адрес:;;Тип расходомеров:;\n";
                sHdr += ";\n";
                sHdr += ";\n";
                sHdr += "Вычислитель «ПРАМЕР-ТС-100» Заводской № " + DevSystemSettingsBuffer.SerNum + " сетевой № " + DevSystemSettingsBuffer.Address + ";\n";
            return sHdr;
        }
        /// <summary>
        /// Prints the measurement limits, contract values and settings of the channel group chosen
        /// by DBnum and TVNum. Each quantity gets its own row. Within a row the per-channel values
        /// are separated by spaces, not semicolons, so all channels share one cell. The channel
        /// count is the count of the basearray entry whose num matches the group's SI, so that
        /// entry must exist for the loops to run.
        /// </summary>
        private string CreateParamTblix()
        {
            string a = "Пределы измерений:\n";
            uint shaema = DBnum == 0 ? DB1Buffer.lTVs[TVNum].SI : DB2Buffer.lTVs[TVNum].SI;
            var ms = TF.basearray.FirstOrDefault(it => it.num == shaema);
            for (int i = 0; i < ms.count; i++)
            {
                // F3 and F1 format with the current culture, so the decimal separator may be a
                // comma; this does not clash with the semicolon delimiter.
                a += "P" + (i + 1).ToString() + "max = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[i].Pmax.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[i].Pmax.ToString("F3"));
                // The unit follows each value directly: kgf/cm2 when UnitOfMeasure is nonzero, MPa
                // when it is 0. The Pdog and Pхв values below use the same rule.
                a += DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см2 " : "МПа ";
            }
            a += ";\n";
            for (int i = 0; i < ms.count; i++)
            {
                a += "V" + (i + 1).ToString() + "min = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[i].Vmin.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[i].Vmin.ToString("F3"));
                a += "м3 ";
            }
            a += ";\n";
            for (int i = 0; i < ms.count; i++)
            {
                a += "V" + (i + 1).ToString() + "max = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[i].Vmax.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[i].Vmax.ToString("F3"));
                a += "м3 ";
            }
            a += ";\n";
            a += "Договорные параметры:\n";
            for (int i = 0; i < ms.count; i++)
            {
                a += "tдог" + (i + 1).ToString() + " = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[i].t.ToString("F1") : DB2Buffer.lTVs[TVNum].TVIKs[i].t.ToString("F1"));
                a += "°C ";
            }
            // tхв and Pхв come from the group fields t_dogh and p_dogh rather than from a channel.
            // Each is written once, after its channel loop, on the same row.
            a += "tхв = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].t_dogh.ToString("F1") : DB2Buffer.lTVs[TVNum].t_dogh.ToString("F1"));
            a += "°C ";
            a += ";\n";
            for (int i = 0; i < ms.count; i++)
            {
                a += "Pдог" + (i + 1).ToString() + " = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[i].Pdog.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[i].Pdog.ToString("F3"));
                a += DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см2 " : "МПа ";
            }
            a += "Pхв = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].p_dogh.ToString("F3") : DB2Buffer.lTVs[TVNum].p_dogh.ToString("F3"));
            a += DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см2 " : "МПа ";
            a += ";\n";
            for (int i = 0; i < ms.count; i++)
            {
                a += "Vдог" + (i + 1).ToString() + " = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[i].Vdog.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[i].Vdog.ToString("F3"));
                a += "м3 ";
            }
            a += ";\n";



            a += "Настроечные параметры:;\n";
            // Settings row: group and database numbers written 1-based, SI as stored, the group's
            // frt and the device CRC, all in one cell.
            a += "ТВ = " + (TVNum + 1).ToString() + " БД = " + (DBnum + 1).ToString() + " СИ = " + shaema.ToString() + "  ФРТ = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].frt : DB2Buffer.lTVs[TVNum].frt).ToString() + " КСН = " + DevSystemSettingsBuffer.CRC + ";\n";

            a += ";\n";



            return a;
        }
        /// <summary>
        /// Returns val semicolons; for example, 3 gives ";;;", and zero or a negative val gives an
        /// empty string. Header row 1 uses it to stretch a group title over columns that take one
        /// cell each.
        /// </summary>
        private string drowstr(int val)
        {
            string a = "";
            for (int i = 0; i < val; i++) a += ";";
            return a;
        }
        /// <summary>
        /// Returns 2*val semicolons; for example, 3 gives six. It stretches the titles of groups
        /// whose columns take two cells each, an indicator cell and a value cell.
        /// </summary>
        private string drowstr_2(int val)
        {
            string a = "";
            for (int i = 0; i < val * 2; i++) a += ";";
            return a;
        }

        /// <summary>
        /// Turns value into one CSV cell by appending a semicolon, so "V1" becomes "V1;". An empty
        /// value yields a bare ";", which is an empty cell.
        /// </summary>
        private string CreateTablebody0_value1(string value, int top, int bottom, int left, int right)
        {
            return value  + ";";

        }
        /// <summary>
        /// Produces the same text as CreateTablebody0_value1: value followed by one semicolon.
        /// </summary>
        private string CreateTablebody0_value(string value, int top, int bottom, int left, int right)
        {
            return  value + ";";
        }
        /// <summary>
        /// Writes the three header rows (group titles, column names and units) for the layout of
        /// CreateMainTableBody(string). Volumes, temperatures, pressures and energies take two
        /// cells per column, an empty cell and then the name. Masses take one cell per channel, dM
        /// takes two, and each time column takes one. Row 1 pads every title to that width, so
        /// changing the layout of a body column means changing all three rows here.
        /// </summary>
        public string CreateMainTableheader()
        {
            string sUP = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см2" : "МПа";
            string sCAL = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "Гкал" : "ГДж";

            string a = "";
            // первая строка заголовка;
            a += "Дата и время;";
            if (VCount > 0)
            {
                // With VCount 2 and dV set, the title gets six semicolons and so covers six cells,
                // matching the ";V1;", ";V2;" and ";dV;" pairs written in row 2. The trailing
                // space becomes the start of the next title's cell.
                a += "Расход" + drowstr_2(VCount + (Visirecord.dV ? 1 : 0)) + " ";
            }
            if (TCount > 0)
            {
                // Temperatures are padded for TCount columns plus one for dt, at two cells each.
                a += "Температура" + drowstr_2(TCount + (Visirecord.dt ? 1 : 0));
            }
            if (PCount > 0)
            {
                // Pressures have no difference column, so only PCount pairs are padded.
                a += "Давление" + drowstr_2(PCount);
            }
            if (MCount > 0)
            {
                // Each mass channel takes one cell but dM takes two, which is why this uses
                // drowstr plus 2 rather than drowstr_2.
                a += "Масса" + drowstr(MCount + ((Visirecord.dM) ? 2 : 0));
            }
            if (QCount > 0)
            {
                a += "Тепл. энергия" + drowstr_2(QCount);
            }
            // The time group always gets three cells (the title and two empty ones) plus one НС
            // cell, whichever of Tnr, Tns and Tos are visible.
            if (true)
            {
                a += "Время;;;";
                a += "НС;";
            }
            a += "\n";
// вторая строка заголовка;
            a += ";";
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Flags 16-18 select V1-V3. Each visible volume writes an empty cell followed
                    // by its name, matching the indicator/value pair in the file-writing bodies.
                    if (Visirecord.flagsarray[16 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("V"+ (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    a += ";";
                    a += CreateTablebody0_value("dV", 1, 0, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("t" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    a += ";";
                    a += CreateTablebody0_value("dt", 1, 0, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("P" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Mass names get no empty cell in front, unlike the other groups, so each mass
                    // channel is one cell wide.
                    if (Visirecord.flagsarray[20 + i])
                    {
                        a += CreateTablebody0_value("M" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    a += ";";
                    a += CreateTablebody0_value("dM", 1, 0, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    a += ";";
                    a += CreateTablebody0_value("Qи", 1, 0, 1, 1);
                }
                if (Visirecord.Qc)
                {
                    a += ";";
                    a += CreateTablebody0_value("Qc", 1, 0, 1, 1);
                }
            }
            if (true)
            {
                // The time labels follow with no padding and only the enabled ones appear, so this
                // part can be shorter than the three fixed time cells in row 1.
                if (Visirecord.Tnr) a += CreateTablebody0_value("Трб", 1, 0, 1, 1);
                if (Visirecord.Tns) a += CreateTablebody0_value("Тнш", 1, 0, 1, 1);
                if (Visirecord.Tos) a += CreateTablebody0_value("Tос", 1, 0, 1, 1);
            }
            a += ";\n";
// трерья строка заголовка (ед. изм);
            a += ";";
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("м3", 0, 2, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    a += ";";
                    a += CreateTablebody0_value("м3", 0, 2, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("°C", 0, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    a += ";";
                    a += CreateTablebody0_value("°C", 0, 2, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value(sUP, 0, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        a += CreateTablebody0_value("т", 0, 2, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    a += ";";
                    a += CreateTablebody0_value("т", 0, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    a += ";";
                    a += CreateTablebody0_value(sCAL, 0, 2, 1, 1);
                }
                if (Visirecord.Qc)
                {
                    a += ";";
                    a += CreateTablebody0_value(sCAL, 0, 2, 1, 1);
                }
            }
            if (true)
            {
                if (Visirecord.Tnr) a += CreateTablebody0_value("ч", 0, 2, 1, 1);
                if (Visirecord.Tns) a += CreateTablebody0_value("ч", 0, 2, 1, 1);
                if (Visirecord.Tos) a += CreateTablebody0_value("ч", 0, 2, 1, 1);
            }
            a += "         ;\n";
            return a;
        }

        /// <summary>
        /// Builds the whole main-table body as one string and writes nothing to a file. It produces
        /// one row per record, then a blank row and a totals row, with every value in a single
        /// cell. Volumes, masses, energies and time counters are summed into totalvalues.
        /// Temperatures and pressures are averaged only over records that are not empty and whose
        /// text lacks "---".
        /// </summary>
        public string CreateMainTableBody()
        {
            string a = "";
            // A fresh RecordEx that accumulates the totals row. Its T, P, M and V arrays and dT
            // are zeroed explicitly. isMKS is copied from the first record so that the total
            // strings are formatted with that record's setting.
            RecordEx totalvalues = new RecordEx();
            for (int i = 0; i < 3; i++)
            {
                totalvalues.T[i] = 0;
                totalvalues.P[i] = 0;
                totalvalues.M[i] = 0;
                totalvalues.V[i] = 0;
            }
            var tmp = Values.FirstOrDefault();
            if (tmp != null)
            {
                totalvalues.isMKS = tmp.isMKS;
            }
            totalvalues.dT = 0;
            // Rows follow the list order of Values. The first cell holds the date with the hour.
            foreach (RecordEx it in Values)
            {
                // первая часть строки
                a += CreateTablebody0_value1(it.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);
                // поток
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            // The volume string is regenerated from the record before use. A value
                            // whose text contains "---" is still shown but is not added to the
                            // sum.
                            it.sV[i] = it.setsVi_p(i);
                            a += CreateTablebody0_value1(it.sV[i], 0, 1, 0, 1);
                            if (!it.sV[i].Contains("---"))
                            {
                                totalvalues.V[i] += it.V[i];
                            }
                        }
                    }
                    if (Visirecord.dV)
                    {
                        it.sdV = it.setdV();
                        a += CreateTablebody0_value1(it.sdV, 0, 1, 0, 1);
                        // dV and dM are summed even when they show "---", and they are later
                        // divided by the count of non-empty records, not of valid entries.
                        totalvalues.dV += it.dV;
                    }
                }
                // температуры
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            it.st[i] = it.setsti_p(i);
                            a += CreateTablebody0_value1(it.st[i], 0, 1, 0, 1);
                            if (!it.st[i].Contains("---"))
                            {
                                totalvalues.T[i] += it.T[i];
                            }
                        }
                    }
                    // Only records whose dt text lacks "---" add to dT, and the totals step counts
                    // the same records, so the sum and the divisor stay consistent.
                    if (Visirecord.dt)
                    {
                        it.sdt = it.setdt_p();
                        a += CreateTablebody0_value1(it.sdt, 0, 1, 0, 1);
                        if (!it.sdt.Contains("---"))
                        {
                            totalvalues.dT += it.dT;
                        }
                    }
                }
                // давления;
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            it.sP[i] = it.setSPi_p(i);
                            a += CreateTablebody0_value1(it.sP[i], 0, 1, 0, 1);
                            if (!it.sP[i].Contains("---"))
                            {
                                totalvalues.P[i] += it.P[i];
                            }
                        }
                    }
                }
                // массы;
                if (MCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[20 + i])
                        {
                            // Mass strings are printed as already stored in the record; unlike the
                            // other groups, no formatting call runs first.
                            a += CreateTablebody0_value1(it.sM[i], 0, 1, 0, 1);
                            if (!it.sM[i].Contains("---"))
                            {
                                totalvalues.M[i] += it.M[i];
                            }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        it.sdm = it.setdm_p();
                        a += CreateTablebody0_value1(it.sdm, 0, 1, 0, 1);
                        totalvalues.dM += it.dM;
                    }
                }
                // тепловая нергия "Q;
                    if (QCount > 0)
                    {
                        if (Visirecord.Q)
                        {
                            // setQ_p is called before sQ is read, and the same order is used for
                            // setQc_p and sQc; keep that order if the block is rearranged.
                            it.setQ_p();
                            a += CreateTablebody0_value1(it.sQ, 0, 1, 0, 1);
                            if (!it.sQ.Contains("---"))
                            {
                                totalvalues.Q += it.Q;
                            }
                        }
                        if (Visirecord.Qc)
                        {
                            it.setQc_p();
                            a += CreateTablebody0_value1(it.sQc, 0, 1, 0, 1);
                            if (!it.sQc.Contains("---"))
                            {
                                totalvalues.Qc += it.Qc;
                            }
                        }
                    }
                    // время наработки;
                    if (Visirecord.Tnr)
                    {
                        // Time counters print the record's preformatted strings without a "---"
                        // check, and every value is added to the sum.
                        a += CreateTablebody0_value(it.sTnr, 0, 1, 0, 1);
                        totalvalues.Tnr += it.Tnr;
                    }
                    if (Visirecord.Tns)
                    {
                        a += CreateTablebody0_value(it.sTns, 0, 1, 0, 1);
                        totalvalues.Tns += it.Tns;
                    }
                    if (Visirecord.Tos)
                    {
                        a += CreateTablebody0_value(it.sTos, 0, 1, 0, 1);
                        totalvalues.Tos += it.Tos;
                    }
                    // The last cell holds "*" when bNS is set and is empty otherwise.
                    a += CreateTablebody0_value(it.bNS ? "*" : "", 0, 1, 0, 2);
                a += " ;\n";
            }

            // подводим итоги;
            a += " ;\n";
            // In the totals row, the V entries are the plain sums already in totalvalues; the
            // averaging blocks below divide in place before formatting.
            a += CreateTablebody0_value1("Итого/Средн" , 1, 2, 2, 1);
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            totalvalues.sV[i] = totalvalues.setsVi_p(i);
                            a += CreateTablebody0_value1(totalvalues.sV[i], 1, 2, 1, 1);

                        }
                    }
                    if (Visirecord.dV)
                    {
                        // The divisor is raised from 0 to 1 when every record is empty, so the
                        // cell shows the undivided sum instead of causing a division by zero.
                        int itmp = Values.Count(it => !it.isEmpty);
                        if (itmp == 0) itmp = 1;
                        var ftmp2 = totalvalues.dV / itmp;
                        totalvalues.dV = ftmp2;
                        totalvalues.sdV = totalvalues.setdV();
                        a += CreateTablebody0_value1(totalvalues.sdV, 1, 2, 1, 1);
                    }
                }
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            // The average divides by the number of non-empty records whose string
                            // is not "---". For example, temperatures 70, --- and 80 average to
                            // 150/2 = 75. With no valid records the cell shows "---" and nothing is
                            // divided.
                            int itmp = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                            if (itmp == 0) totalvalues.st[i] = "---";
                            else
                            {
                                if (itmp == 0) itmp = 1;
                                var ftmp2 = totalvalues.T[i] / itmp;
                                totalvalues.T[i] = ftmp2;
                                totalvalues.st[i] = totalvalues.setsti_p(i);
                            }
                            a += CreateTablebody0_value1(totalvalues.st[i], 1, 2, 1, 1);
                        }
                    }
                    if (Visirecord.dt)
                    {
                        // The dt average follows the rule used for the channel temperatures but is
                        // keyed on sdt. A record whose dt text is "---" is not counted, and it was
                        // not summed either.
                        int itmp = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.sdt = "---";
                        else
                        {
                            if (itmp == 0) itmp = 1;
                            var ftmp2 = totalvalues.dT / itmp;
                            totalvalues.dT = ftmp2;
                            totalvalues.sdt = totalvalues.setdt_p();
                        }
                        a += CreateTablebody0_value1(totalvalues.sdt, 1, 2, 1, 1);
                    }
                }
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            // Count() runs at once, so the lambda sees the current value of i. A
                            // query kept and evaluated after the loop would read i after it
                            // reached 3.
                            int itmp = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                            if (itmp == 0) totalvalues.sP[i] = "---";
                            else
                            {
                                if (itmp == 0) itmp = 1;
                                var ftmp2 = totalvalues.P[i] / itmp;
                                totalvalues.P[i] = ftmp2;
                                totalvalues.sP[i] = totalvalues.setSPi_p(i);
                            }
                            a += CreateTablebody0_value1(totalvalues.sP[i], 1, 2, 1, 1);
                        }
                    }
                }
                // массы;
                if (MCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[20 + i])
                        {
                            // Mass totals are sums formatted by setsMi; no division happens for
                            // M1-M3.
                            totalvalues.sM[i] = totalvalues.setsMi(i);
                            a += CreateTablebody0_value1(totalvalues.sM[i], 1, 2, 1, 1);
                        }
                    }
                    if (Visirecord.dM)
                    {
                        int itmp = Values.Count(it => !it.isEmpty);
                        if (itmp == 0) itmp = 1;
                        var ftmp2 = totalvalues.dM / itmp;
                        totalvalues.dM = ftmp2;
                        totalvalues.sdm = totalvalues.setdm_p();
                        a += CreateTablebody0_value1(totalvalues.sdm, 1, 2, 1, 1);
                    }
                }
                // тепловая энергия "Q;
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        // Q and Qc totals are the sums of rows whose text lacked "---". setQ_p and
                        // setQc_p are called before sQ and sQc are read, as in the rows.
                        totalvalues.setQ_p();
                        a += CreateTablebody0_value1(totalvalues.sQ, 1, 2, 1, 1);
                    }

                    if (Visirecord.Qc)
                    {
                        totalvalues.setQc_p();
                        a += CreateTablebody0_value1(totalvalues.sQc, 1, 2, 1, 1);
                    }
                }
            if (true)
            {
                // The time totals print totalvalues.sTnr, sTns and sTos. This method only adds to
                // Tnr, Tns and Tos and does not assign those strings itself.
                if (Visirecord.Tnr) a += CreateTablebody0_value1(totalvalues.sTnr, 1, 2, 1, 1);
                if (Visirecord.Tns) a += CreateTablebody0_value1(totalvalues.sTns, 1, 2, 1, 1);
                if (Visirecord.Tos) a += CreateTablebody0_value1(totalvalues.sTos, 1, 2, 1, 1);
            }
            a += CreateTablebody0_value("", 1, 2, 1, 2);
            a += "\n";
            return a;
        }
        /// <summary>
        /// Header for the report chosen when Type_Rep is 0, whose rows add one indicator column per
        /// visible quantity after the time columns. The value columns match CreateMainTableheader.
        /// Row 1 then covers the indicator block with an НС title padded by one semicolon per
        /// indicator column and followed by a second НС title. Row 2 appends the names of the
        /// indicator columns.
        /// </summary>
        public string CreateMainTableheader_ns()
        {
            string sUP = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см2" : "МПа";
            string sCAL = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "Гкал" : "ГДж";

            string a = "";
            // первая строка заголовка;
            a += ("Дата и время;");
            if (VCount > 0)
            {
                a += ("Расход" + drowstr_2(VCount + (Visirecord.dV ? 1 : 0)));
            }
            if (TCount > 0)
            {
                a += ("Температура" + drowstr_2(TCount + (Visirecord.dt ? 1 : 0)));
            }
            if (PCount > 0)
            {
                a += ("Давление" + drowstr_2(PCount));
            }
            if (MCount > 0)
            {
                a += ("Масса" + drowstr(MCount + ((Visirecord.dM) ? 2 : 0)));
            }
            if (QCount > 0)
            {
                a += ("Тепл. энергия" + drowstr_2(QCount));
            }
            if (true)
            {
                a += "Время;;;";
                // The padding equals the number of indicator cells in a _ns body row: VCount +
                // TCount + 1 for dt + PCount + QCount + 1 for dM. For example, V1, V2, t1, dt and
                // Qи give 2 + 1 + 1 + 1 = 5 semicolons.
                a += ("НС" + drowstr(VCount + TCount + ((Visirecord.dt) ? 1 : 0)
                    + PCount + QCount + ((Visirecord.dM) ? 1 : 0)));
                a += "НС";
            }
            a += ("\n");
            // вторая строка заголовка;
            a += (";");
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("V" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    a += ";";
                    a += CreateTablebody0_value("dV", 1, 0, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("t" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    a += ";";
                    a += CreateTablebody0_value("dt", 1, 0, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("P" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        a += CreateTablebody0_value("M" + (i + 1).ToString(), 1, 0, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    a += ";";
                    a += CreateTablebody0_value("dM", 1, 0, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    a += ";";
                    a += CreateTablebody0_value("Qи", 1, 0, 1, 1);
                }
                if (Visirecord.Qc)
                {
                    a += ";";
                    a += CreateTablebody0_value("Qc", 1, 0, 1, 1);
                }
            }
            if (true)
            {
                if (Visirecord.Tnr)
                {
                    a += CreateTablebody0_value("Трб", 1, 0, 1, 1);
                }
                if (Visirecord.Tns)
                {
                    a += CreateTablebody0_value("Тнш", 1, 0, 1, 1);
                }
                if (Visirecord.Tos)
                {
                    a += CreateTablebody0_value("Tос", 1, 0, 1, 1);
                }
            }

            // Names the indicator columns in the order the _ns bodies write their "!" cells:
            // volumes, temperatures and dt, pressures, dM, then Qи and Qc. Masses and dV have no
            // indicator column. dM is tested without checking MCount, as in the bodies.
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        a += $"V{i + 1};";
                    }
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        a += $"t{i + 1};";
                    }
                }
                if (Visirecord.dt)
                {
                    a += "dt;";
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        a += $"P{i + 1};";
                    }
                }
            }
            if (Visirecord.dM) a += "dM;";
            if (QCount > 0)
            {
                if (Visirecord.Q) a += "Qи;";
                if (Visirecord.Qc) a += "Qc;";
            }
            a += "\n";
            // трерья строка заголовка (ед. изм);
            a += ";";
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("м3", 0, 2, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    a += ";";
                    a += CreateTablebody0_value("м3", 0, 2, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value("°C", 0, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    a += ";";
                    a += CreateTablebody0_value("°C", 0, 2, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        a += ";";
                        a += CreateTablebody0_value(sUP, 0, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        a += CreateTablebody0_value("т", 0, 2, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    a += ";";
                    a += CreateTablebody0_value("т", 0, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    a += ";";
                    a += CreateTablebody0_value(sCAL, 0, 2, 1, 1);
                }
                if (Visirecord.Qc)
                {
                    a += ";";
                    a += CreateTablebody0_value(sCAL, 0, 2, 1, 1);
                }
            }
            if (true)
            {
                if (Visirecord.Tnr) a += CreateTablebody0_value("ч", 0, 2, 1, 1);
                if (Visirecord.Tns) a += CreateTablebody0_value("ч", 0, 2, 1, 1);
                if (Visirecord.Tos) a += CreateTablebody0_value("ч", 0, 2, 1, 1);
            }
            a += ("\n");
            return a;
        }
        /// <summary>
        /// String-only form of the indicator-column body. Each value takes one cell. Then comes one
        /// cell per indicator, holding "!" when the record's flag (getVns, gett_ns, nsdt, getP_ns,
        /// dm_ns, Q_NS, Qc_NS) is set, and then the "*" cell for bNS. Totals follow
        /// CreateMainTableBody, except that dV and dM are formatted from their plain sums without
        /// division.
        /// </summary>
        public string CreateMainTableBody_ns()
        {
            string a = "";
            RecordEx totalvalues = new RecordEx();

            for (int i = 0; i < 3; i++)
            {
                totalvalues.T[i] = 0;
                totalvalues.P[i] = 0;
                totalvalues.M[i] = 0;
                totalvalues.V[i] = 0;
            }
            var tmp = Values.FirstOrDefault();
            if (tmp != null)
            {
                totalvalues.isMKS = tmp.isMKS;
            }
            totalvalues.dT = 0;
            foreach (RecordEx it in Values)
            {
                a += ("         <tr>\n");
                // первая часть строки
                    a += CreateTablebody0_value1(it.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);
                // поток
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            it.sV[i] = it.setsVi_p(i);
                            a += CreateTablebody0_value1(it.sV[i], 0, 1, 0, 1);
                            if (!it.sV[i].Contains("---"))
                            {
                                totalvalues.V[i] += it.V[i];
                            }
                        }
                    }
                    if (Visirecord.dV)
                    {
                        it.sdV = it.setdV();
                        a += CreateTablebody0_value1(it.sdV, 0, 1, 0, 1);
                        totalvalues.dV += it.dV;
                    }
                }
                // температуры;
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            it.st[i] = it.setsti_p(i);
                            a += CreateTablebody0_value1(it.st[i], 0, 1, 0, 1);
                            if (!it.st[i].Contains("---"))
                            {
                                totalvalues.T[i] += it.T[i];
                            }
                        }
                    }
                    if (Visirecord.dt)
                    {
                        it.sdt = it.setdt_p();
                        a += CreateTablebody0_value1(it.sdt, 0, 1, 0, 1);
                        if (!it.sdt.Contains("---"))
                        {
                            totalvalues.dT += it.dT;
                        }
                    }
                }
                // давления;
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            it.sP[i] = it.setSPi_p(i);
                            a += CreateTablebody0_value1(it.sP[i], 0, 1, 0, 1);
                            if (!it.sP[i].Contains("---"))
                            {
                                totalvalues.P[i] += it.P[i];
                            }
                        }
                    }
                }
                // массы;
                if (MCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[20 + i])
                        {
                            a += CreateTablebody0_value1(it.sM[i], 0, 1, 0, 1);
                            if (!it.sM[i].Contains("---"))
                            {
                                totalvalues.M[i] += it.M[i];
                            }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        it.sdm = it.setdm_p();
                        a += CreateTablebody0_value1(it.sdm, 0, 1, 0, 1);
                        totalvalues.dM += it.dM;
                    }
                }
                // тепловая энергия "Q;
                    if (QCount > 0)
                    {
                        if (Visirecord.Q)
                        {
                            it.setQ_p();
                            a += CreateTablebody0_value1(it.sQ, 0, 1, 0, 1);
                            if (!it.sQ.Contains("---"))
                            {
                                totalvalues.Q += it.Q;
                            }
                        }
                        if (Visirecord.Qc)
                        {
                            it.setQc_p();
                            a += CreateTablebody0_value1(it.sQc, 0, 1, 0, 1);
                            if (!it.sQc.Contains("---"))
                            {
                                totalvalues.Qc += it.Qc;
                            }
                        }
                    }
                    // время наработки;
                    if (Visirecord.Tnr)
                    {
                        a += CreateTablebody0_value1(it.sTnr, 0, 1, 0, 1);
                        totalvalues.Tnr += it.Tnr;
                    }
                    if (Visirecord.Tns)
                    {
                        a += CreateTablebody0_value1(it.sTns, 0, 1, 0, 1);
                        totalvalues.Tns += it.Tns;
                    }
                    if (Visirecord.Tos)
                    {
                        a += CreateTablebody0_value(it.sTos, 0, 1, 0, 1);
                        totalvalues.Tos += it.Tos;
                    }

                  
                    // Indicator cells come after the time columns, and their order must match the
                    // name list in row 2 of CreateMainTableheader_ns.
                    if (VCount > 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (Visirecord.flagsarray[16 + i])
                            {
                                a += CreateTablebody0_value(it.getVns(i) ? "!" : "", 1, 1, 1, 1);
                            }
                        }
                    }
                    if (TCount > 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (Visirecord.flagsarray[9 + i])
                            {
                                a += CreateTablebody0_value(it.gett_ns(i) ? "!" : "", 1, 1, 1, 1);
                            }
                        }
                        if (Visirecord.dt)
                        {
                            a += CreateTablebody0_value(it.nsdt ? "!" : "", 1, 1, 1, 1);
                        }
                    }
                    if (PCount > 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (Visirecord.flagsarray[12 + i])
                            {
                                a += CreateTablebody0_value(it.getP_ns(i) ? "!" : "", 1, 1, 1, 1);
                            }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        a += CreateTablebody0_value(it.dm_ns ? "!" : "", 1, 1, 1, 1);
                    }
                    if (QCount > 0)
                    {
                        if (Visirecord.Q)
                        {
                            a += CreateTablebody0_value(it.Q_NS ? "!" : "", 1, 1, 1, 1);
                        }
                        if (Visirecord.Qc) a += CreateTablebody0_value(it.Qc_NS ? "!" : "", 1, 1, 1, 1);
                    }
              
                    a += CreateTablebody0_value(it.bNS ? "*" : "", 1, 1, 1, 2);
                a += ("\n");
            }

            // подводим итоги;
            a += ("\n");
            a += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        totalvalues.sV[i] = totalvalues.setsVi_p(i);
                        a += CreateTablebody0_value1(totalvalues.sV[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dV)
                {
                    totalvalues.sdV = totalvalues.setdV();
                    a += CreateTablebody0_value1(totalvalues.sdV, 1, 2, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        int itmp = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.st[i] = "---";
                        else
                        {
                            var ftmp2 = totalvalues.T[i] / itmp;
                            totalvalues.T[i] = ftmp2;
                            totalvalues.st[i] = totalvalues.setsti_p(i);
                        }
                        a += CreateTablebody0_value1(totalvalues.st[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    int itmp = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (itmp == 0) totalvalues.sdt = "---";
                    else
                    {
                        var ftmp2 = totalvalues.dT / itmp;
                        totalvalues.dT = ftmp2;
                        totalvalues.sdt = totalvalues.setdt_p();
                    }
                    a += CreateTablebody0_value1(totalvalues.sdt, 1, 2, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        int itmp = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.sP[i] = "---";
                        else
                        {
                            var ftmp2 = totalvalues.P[i] / itmp;
                            totalvalues.P[i] = ftmp2;
                            totalvalues.sP[i] = totalvalues.setSPi_p(i);
                        }
                        a += CreateTablebody0_value1(totalvalues.sP[i], 1, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        totalvalues.sM[i] = totalvalues.setsMi(i);
                        a += CreateTablebody0_value1(totalvalues.sM[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    totalvalues.sdm = totalvalues.setdm_p();
                    a += CreateTablebody0_value1(totalvalues.sdm, 1, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    totalvalues.setQ_p();
                    a += CreateTablebody0_value1(totalvalues.sQ, 1, 2, 1, 1);
                }

                if (Visirecord.Qc)
                {
                    totalvalues.setQc_p();
                    a += CreateTablebody0_value1(totalvalues.sQc, 1, 2, 1, 1);
                }
            }
            if (Visirecord.Tnr) a += CreateTablebody0_value(totalvalues.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns) a += CreateTablebody0_value(totalvalues.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos) a += CreateTablebody0_value(totalvalues.sTos, 1, 2, 1, 1);

            {
                // One empty cell per indicator column keeps the totals row as wide as the data
                // rows; the conditions mirror those that wrote indicator cells in the rows.
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            a += CreateTablebody0_value("", 1, 2, 1, 1);
                        }
                    }
                }
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            a += CreateTablebody0_value("", 1, 2, 1, 1);
                        }
                    }
                    if (Visirecord.dt)
                    {
                        a += CreateTablebody0_value("", 1, 2, 1, 1);
                    }
                }
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            a += CreateTablebody0_value("", 1, 2, 1, 1);
                        }
                    }
                }
                if (Visirecord.dM)
                {
                    a += CreateTablebody0_value("", 1, 2, 1, 1);
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        a += CreateTablebody0_value("", 1, 2, 1, 1);
                    }
                    if (Visirecord.Qc) a += CreateTablebody0_value("", 1, 2, 1, 1);
                }
                a += CreateTablebody0_value("", 1, 2, 1, 2);
                a += ("\n");
            }
            return a;
        }
        /// <summary>
        /// File-writing body used by DOC_Creator2 when Type_Rep is 0. Most value columns take two
        /// cells: the first holds "!" when the formatted text contains "!", the second holds the
        /// raw number with three decimals or "---". Rows are appended to docname_2 in Windows-1251
        /// as they pile up, then the totals row is appended. The returned string holds only what
        /// the last append wrote.
        /// </summary>
        public string CreateMainTableBody_ns(string docname_2)
        {
            string a = "";
            RecordEx totalvalues = new RecordEx();

            for (int i = 0; i < 3; i++)
            {
                totalvalues.T[i] = 0;
                totalvalues.P[i] = 0;
                totalvalues.M[i] = 0;
                totalvalues.V[i] = 0;
            }
            var tmp = Values.FirstOrDefault();
            if (tmp != null)
            {
                totalvalues.isMKS = tmp.isMKS;
            }
            totalvalues.dT = 0;
            // Counts records for batching. The test ix % 10 == 0 runs before ix is increased, so
            // the first write follows record 0 alone and later writes follow every tenth record.
            // With 25 records the writes follow records 0, 10 and 20, and records 21 to 24 go out
            // with the totals row.
            int ix = 0;
            foreach (RecordEx it in Values)
            {
                 // первая часть строки
                    a += CreateTablebody0_value1(it.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);
                // поток
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            it.sV[i] = it.setsVi_p(i);
                            // The indicator cell is filled when setsVi_p's text contains "!". The
                            // value cell then prints V[i] itself rather than that text, so only
                            // the "!" and "---" markers carry over from sV.
                            if (it.sV[i].Contains("!")) a += "!";
                            a += ";";
                            if (!it.sV[i].Contains("---"))
                            {
                                a += it.V[i].ToString("F3") + ";";
                                totalvalues.V[i] += it.V[i];
                            }
                            else a += "---;";
                        }
                    }
                    // dV gets an empty cell before its formatted text, giving it the same two-cell
                    // width as the volume columns; no "!" is placed there.
                    if (Visirecord.dV)
                    {
                        it.sdV = it.setdV();
                        a += ";";
                        a += CreateTablebody0_value1(it.sdV, 0, 1, 0, 1);
                        totalvalues.dV += it.dV;
                    }
                }
                // температуры;
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            it.st[i] = it.setsti_p(i);
                            if (it.st[i].Contains("!")) a += "!";
                            a += ";";
                            if (!it.st[i].Contains("---"))
                            {
                                a += it.T[i].ToString("F3") + ";";
                                totalvalues.T[i] += it.T[i];
                            }
                            else a += "---;";
                        }
                    }
                    if (Visirecord.dt)
                    {
                        it.sdt = it.setdt_p();
                        if (it.sdt.Contains("!")) a += "!";
                        a += ";";
                        if (!it.sdt.Contains("---"))
                        {
                            a += it.dT.ToString("F3") + ";";
                            totalvalues.dT += it.dT;
                        }
                        else a += "---;";
                    }
                }
                // давления;
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            it.sP[i] = it.setSPi_p(i);
                            if (it.sP[i].Contains("!")) a += "!";
                            a += ";";
                            if (!it.sP[i].Contains("---"))
                            {
                                a += it.P[i].ToString("F3") + ";";
                                totalvalues.P[i] += it.P[i];
                            }
                            else a += "---;";
                        }
                    }
                }
                // массы;
                if (MCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[20 + i])
                        {
                            // Mass channels keep a single cell holding the stored sM text, with no
                            // indicator cell in front.
                            a += CreateTablebody0_value1(it.sM[i], 0, 1, 0, 1);
                            if (!it.sM[i].Contains("---"))
                            {
                                totalvalues.M[i] += it.M[i];
                            }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        it.sdm = it.setdm_p();
                        if (it.sdm.Contains("!")) a += "!";
                        a += ";";
                        // dM is written as a number without a "---" check and is always added to
                        // the sum.
                        a += it.dM.ToString("F3") + ";";
                        totalvalues.dM += it.dM;
                    }
                }
                // тепловая энергия "Q;
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        it.setQ_p();
                        if (it.sQ.Contains("!")) a += "!";
                        a += ";";
                        if (!it.sQ.Contains("---"))
                        {
                            // The energy cell prints the value returned by ismksQ with default
                            // ToString, not F3. The sum adds it.Q itself, not the ismksQ result.
                            a += it.ismksQ(it.Q).ToString() + ";";
                            totalvalues.Q += it.Q;
                        }
                        else a += "---;";
                    }
                    if (Visirecord.Qc)
                    {
                        it.setQc_p();
                        if (it.sQc.Contains("!")) a += "!";
                        a += ";";
                        if (!it.sQc.Contains("---"))
                        {
                            a += it.ismksQ(it.Qc).ToString() + ";";
                            totalvalues.Qc += it.Qc;
                        }
                        else a += "---;";
                    }
                }
                // время наработки;
                if (Visirecord.Tnr)
                {
                    a += CreateTablebody0_value1(it.sTnr, 0, 1, 0, 1);
                    totalvalues.Tnr += it.Tnr;
                }
                if (Visirecord.Tns)
                {
                    a += CreateTablebody0_value1(it.sTns, 0, 1, 0, 1);
                    totalvalues.Tns += it.Tns;
                }
                if (Visirecord.Tos)
                {
                    a += CreateTablebody0_value(it.sTos, 0, 1, 0, 1);
                    totalvalues.Tos += it.Tos;
                }
                // The indicator block repeats the one in the string-only _ns body, so both match
                // the header's second name list.
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            a += CreateTablebody0_value(it.getVns(i) ? "!" : "", 1, 1, 1, 1);
                        }
                    }
                }
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            a += CreateTablebody0_value(it.gett_ns(i) ? "!" : "", 1, 1, 1, 1);
                        }
                    }
                    if (Visirecord.dt)
                    {
                        a += CreateTablebody0_value(it.nsdt ? "!" : "", 1, 1, 1, 1);
                    }
                }
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            a += CreateTablebody0_value(it.getP_ns(i) ? "!" : "", 1, 1, 1, 1);
                        }
                    }
                }
                if (Visirecord.dM)
                {
                    a += CreateTablebody0_value(it.dm_ns ? "!" : "", 1, 1, 1, 1);
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        a += CreateTablebody0_value(it.Q_NS ? "!" : "", 1, 1, 1, 1);
                    }
                    if (Visirecord.Qc) a += CreateTablebody0_value(it.Qc_NS ? "!" : "", 1, 1, 1, 1);
                }
              
                a += CreateTablebody0_value(it.bNS ? "*" : "", 1, 1, 1, 2);
                a += ";\n";
                // File.AppendAllText creates the file if needed and opens, writes and closes it on
                // every call. Clearing the text afterwards keeps rows already written from being
                // appended twice.
                if (ix % 10 == 0)
                {
                    File.AppendAllText(docname_2, a, Encoding.GetEncoding(1251));
                    a = "";
                }
                ix++;
            }
            // подводим итоги;
            a += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        totalvalues.sV[i] = totalvalues.setsVi_p(i);
                        // Each total gets a ";" in front where the rows have an indicator cell, so
                        // the total lines up with the value cell of the pair. Mass totals get
                        // none, since their rows use a single cell.
                        a += ";";
                        a += CreateTablebody0_value1(totalvalues.sV[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dV)
                {
                    // The dV and dM totals here are formatted from plain sums, as in the
                    // string-only _ns body. CreateMainTableBody(string) divides them by the count
                    // of non-empty records instead.
                    totalvalues.sdV = totalvalues.setdV();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sdV, 1, 2, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        int itmp = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.st[i] = "---";
                        else
                        {
                            var ftmp2 = totalvalues.T[i] / itmp;
                            totalvalues.T[i] = ftmp2;
                            totalvalues.st[i] = totalvalues.setsti_p(i);
                        }
                        a += ";";
                        a += CreateTablebody0_value1(totalvalues.st[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    int itmp = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (itmp == 0) totalvalues.sdt = "---";
                    else
                    {
                        var ftmp2 = totalvalues.dT / itmp;
                        totalvalues.dT = ftmp2;
                        totalvalues.sdt = totalvalues.setdt_p();
                    }
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sdt, 1, 2, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        int itmp = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.sP[i] = "---";
                        else
                        {
                            var ftmp2 = totalvalues.P[i] / itmp;
                            totalvalues.P[i] = ftmp2;
                            totalvalues.sP[i] = totalvalues.setSPi_p(i);
                        }
                        a += ";";
                        a += CreateTablebody0_value1(totalvalues.sP[i], 1, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        totalvalues.sM[i] = totalvalues.setsMi(i);
                        a += CreateTablebody0_value1(totalvalues.sM[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    totalvalues.sdm = totalvalues.setdm_p();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sdm, 1, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    totalvalues.setQ_p();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sQ, 1, 2, 1, 1);
                }

                if (Visirecord.Qc)
                {
                    totalvalues.setQc_p();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sQc, 1, 2, 1, 1);
                }
            }
            if (Visirecord.Tnr) a += CreateTablebody0_value(totalvalues.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns) a += CreateTablebody0_value(totalvalues.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos) a += CreateTablebody0_value(totalvalues.sTos, 1, 2, 1, 1);

            // Trailing cells for the indicator columns. Each call here adds ";" plus ";", so every
            // indicator column gets two semicolons.
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        a += CreateTablebody0_value(";", 1, 2, 1, 1);
                    }
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        a += CreateTablebody0_value(";", 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    a += CreateTablebody0_value(";", 1, 2, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        a += CreateTablebody0_value(";", 1, 2, 1, 1);
                    }
                }
            }
            if (Visirecord.dM)
            {
                a += CreateTablebody0_value(";", 1, 2, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    a += CreateTablebody0_value( ";", 1, 2, 1, 1);
                }
                if (Visirecord.Qc) a += CreateTablebody0_value(";", 1, 2, 1, 1);
            }
            a += CreateTablebody0_value(";", 1, 2, 1, 2);
            a += ";\n";
            // Appends the totals row together with any rows left since the last batch write; the
            // same text is returned.
            File.AppendAllText(docname_2, a, Encoding.GetEncoding(1251));

            return a;
        }
        /// <summary>
        /// File-writing body used when Type_Rep is nonzero. Rows have the same paired
        /// indicator/value cells as CreateMainTableBody_ns(string) but no indicator block, and end
        /// with the "*" cell for bNS. Rows are appended to docname_2 one alone, then in groups of
        /// ten. The totals row averages temperatures, pressures, dt, dV and dM as
        /// CreateMainTableBody does.
        /// </summary>
        public string CreateMainTableBody(string docname_2)
        {
            string a = "";
            RecordEx totalvalues = new RecordEx();

            for (int i = 0; i < 3; i++)
            {
                totalvalues.T[i] = 0;
                totalvalues.P[i] = 0;
                totalvalues.M[i] = 0;
                totalvalues.V[i] = 0;
            }
            var tmp = Values.FirstOrDefault();
            if (tmp != null)
            {
               totalvalues.isMKS = tmp.isMKS;
            }
            totalvalues.dT = 0;
            int ix = 0;
            foreach (RecordEx it in Values)
            {
                // первая часть строки
                    a += CreateTablebody0_value1(it.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);
                // поток
                if (VCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[16 + i])
                        {
                            it.sV[i] = it.setsVi_p(i);
                            if (it.sV[i].Contains("!")) a += "!";
                            a += ";";
                            if (!it.sV[i].Contains("---"))
                            {
                                a += it.V[i].ToString("F3") + ";";
                                totalvalues.V[i] += it.V[i];
                            }
                            else a += "---;";
                        }
                    }
                    if (Visirecord.dV)
                    {
                        it.sdV = it.setdV();
                        // As in the _ns file body, dV keeps an empty cell before its formatted
                        // text so that it spans two cells like the other volume columns.
                        a += ";";
                        a += CreateTablebody0_value1(it.sdV, 0, 1, 0, 1);
                        totalvalues.dV += it.dV;
                    }
                }
                // температуры;
                if (TCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[9 + i])
                        {
                            it.st[i] = it.setsti_p(i);
                            if (it.st[i].Contains("!")) a += "!";
                            a += ";";
                            if (!it.st[i].Contains("---"))
                            {
                                a += it.T[i].ToString("F3") + ";";
                                totalvalues.T[i] += it.T[i];
                            }
                            else a += "---;";
                        }
                    }
                    if (Visirecord.dt)
                    {
                        it.sdt = it.setdt_p();
                        if (it.sdt.Contains("!")) a += "!";
                        a += ";";
                        if (!it.sdt.Contains("---"))
                        {
                            a += it.dT.ToString("F3") + ";";
                            totalvalues.dT += it.dT;
                        }
                        else a += "---;";
                    }
                }
                // давления;
                if (PCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[12 + i])
                        {
                            it.sP[i] = it.setSPi_p(i);
                            if (it.sP[i].Contains("!")) a += "!";
                            a += ";";
                            if (!it.sP[i].Contains("---"))
                            {
                                a += it.P[i].ToString("F3") + ";";
                                totalvalues.P[i] += it.P[i];
                            }
                            else a += "---;";
                        }
                    }
                }
                // массы;
                if (MCount > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Visirecord.flagsarray[20 + i])
                        {
                            a += CreateTablebody0_value1( it.sM[i], 0, 1, 0, 1);
                            if (!it.sM[i].Contains("---"))
                            {
                                totalvalues.M[i] += it.M[i];
                            }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        it.sdm = it.setdm_p();
                        if (it.sdm.Contains("!")) a += "!";
                        a += ";";
                        a += it.dM.ToString("F3") + ";";
                        totalvalues.dM += it.dM;
                    }
                }
                // тепловая энергия "Q;
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        it.setQ_p();
                        if (it.sQ.Contains("!")) a += "!";
                        a += ";";
                        if (!it.sQ.Contains("---"))
                        {
                            a += it.ismksQ(it.Q).ToString() + ";";
                            totalvalues.Q += it.Q;
                        }
                        else a += "---;";
                    }
                    if (Visirecord.Qc)
                    {
                        it.setQc_p();
                        if (it.sQc.Contains("!")) a += "!";
                        a += ";";
                        if (!it.sQc.Contains("---"))
                        {
                            a += it.ismksQ(it.Qc).ToString() + ";";
                            totalvalues.Qc += it.Qc;
                        }
                        else a += "---;";
                    }
                }
                // время наработки;
                if (Visirecord.Tnr)
                {
                    a += CreateTablebody0_value(it.sTnr, 0, 1, 0, 1);
                    totalvalues.Tnr += it.Tnr;
                }
                if (Visirecord.Tns)
                {
                    a += CreateTablebody0_value(it.sTns, 0, 1, 0, 1);
                    totalvalues.Tns += it.Tns;
                }
                if (Visirecord.Tos)
                {
                    a += CreateTablebody0_value(it.sTos, 0, 1, 0, 1);
                        totalvalues.Tos += it.Tos;
                }
                // The record's bNS marker is the last cell of the row.
                a += CreateTablebody0_value(it.bNS ? "*" : "", 0, 1, 0, 2) ;
                a += "\n";
                if (ix % 10 == 0)
                {
                    File.AppendAllText(docname_2, a, Encoding.GetEncoding(1251));
                    a = "";
                }
                ix++;
            }
            // подводим итоги;
            a += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        totalvalues.sV[i] = totalvalues.setsVi_p(i);
                        a += ";";
                        a += CreateTablebody0_value1(totalvalues.sV[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dV)
                {
                    // dV and dM are averaged over the non-empty records, with a zero count raised
                    // to 1 so the division never fails.
                    int itmp = Values.Count(it => !it.isEmpty);
                    if (itmp == 0) itmp = 1;
                    var ftmp2 = totalvalues.dV / itmp;
                    totalvalues.dV = ftmp2;
                    totalvalues.sdV = totalvalues.setdV();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sdV, 1, 2, 1, 1);
                }
            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        int itmp = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.st[i] = "---";
                        else
                        {
                            if (itmp == 0) itmp = 1;
                            var ftmp2 = totalvalues.T[i] / itmp;
                            totalvalues.T[i] = ftmp2;
                            totalvalues.st[i] = totalvalues.setsti_p(i);
                        }
                        a += ";";
                        a += CreateTablebody0_value1(totalvalues.st[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    int itmp = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (itmp == 0) totalvalues.sdt = "---";
                    else
                    {
                        if (itmp == 0) itmp = 1;
                        var ftmp2 = totalvalues.dT / itmp;
                        totalvalues.dT = ftmp2;
                        totalvalues.sdt = totalvalues.setdt_p();
                    }
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sdt, 1, 2, 1, 1);
                }
            }
            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        int itmp = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (itmp == 0) totalvalues.sP[i] = "---";
                        else
                        {
                            if (itmp == 0) itmp = 1;
                            var ftmp2 = totalvalues.P[i] / itmp;
                            totalvalues.P[i] = ftmp2;
                            totalvalues.sP[i] = totalvalues.setSPi_p(i);
                        }
                        a += ";";
                        a += CreateTablebody0_value1(totalvalues.sP[i], 1, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        totalvalues.sM[i] = totalvalues.setsMi(i);
                        a += CreateTablebody0_value1(totalvalues.sM[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dM)
                {
                    int itmp = Values.Count(it => !it.isEmpty);
                    if (itmp == 0) itmp = 1;
                    var ftmp2 = totalvalues.dM / itmp;
                    totalvalues.dM = ftmp2;
                    totalvalues.sdm = totalvalues.setdm_p();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sdm, 1, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    totalvalues.setQ_p();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sQ, 1, 2, 1, 1);
                }

                if (Visirecord.Qc)
                {
                    totalvalues.setQc_p();
                    a += ";";
                    a += CreateTablebody0_value1(totalvalues.sQc, 1, 2, 1, 1);
                }
            }
            if (Visirecord.Tnr) a += CreateTablebody0_value1(totalvalues.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns) a += CreateTablebody0_value1(totalvalues.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos) a += CreateTablebody0_value1(totalvalues.sTos, 1, 2, 1, 1);

            a += CreateTablebody0_value(";", 1, 2, 1, 2);
            a += ";\n";
            File.AppendAllText(docname_2, a, Encoding.GetEncoding(1251));

            return a;
        }

        /// <summary>
        /// Header of the start/end summary table. It has one column per V and M channel enabled in
        /// Visirecordr (row 1 also requires VCount or MCount to be above 0), the energy columns
        /// enabled in Visirecord, and eight fixed time-counter columns. The units row tests only
        /// Visirecordr for V and M, not VCount or MCount.
        /// </summary>
        private string CreateResultTableheader()
        {
            string sCAL = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "Гкал" : "ГДж";

            string a = "";
            // первая строка заголовка;
            a += "Дата и время;";
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecordr.flagsarray[16 + i])
                        a += CreateTablebody0_value("V" + (i + 1).ToString(), 1, 0, 1, 1);
                }
            }
            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecordr.flagsarray[20 + i])
                        a += CreateTablebody0_value("M" + (i + 1).ToString(), 1, 0, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                    a += CreateTablebody0_value("Qи", 1, 0, 1, 1);
                if (Visirecord.Qc)
                    a += CreateTablebody0_value("Qc", 1, 0, 1, 1);
            }
            a += CreateTablebody0_value("Трб", 1, 0, 1, 1);
            a += CreateTablebody0_value("Тфо", 1, 0, 1, 1);
            a += CreateTablebody0_value("Тmn", 1, 0, 1, 1);
            a += CreateTablebody0_value("Tmх", 1, 0, 1, 1);
            a += CreateTablebody0_value("Tdt", 1, 0, 1, 1);
            a += CreateTablebody0_value("Тэп", 1, 0, 1, 1);
            a += CreateTablebody0_value("Тнш", 1, 0, 1, 1);
            a += CreateTablebody0_value("Tос", 1, 0, 1, 2);
            a += ";\n";
            // трерья строка заголовка (ед. изм);
            a += ";";
            for (int i = 0; i < 3; i++)
            {
                if (Visirecordr.flagsarray[16 + i])
                    a += CreateTablebody0_value("м3", 0, 1, 1, 1);
            }
            for (int i = 0; i < 3; i++)
            {
                if (Visirecordr.flagsarray[20 + i])
                    a += CreateTablebody0_value("т", 0, 1, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                    a += CreateTablebody0_value(sCAL, 0, 1, 1, 1);
                if (Visirecord.Qc)
                    a += CreateTablebody0_value(sCAL, 0, 1, 1, 1);
            }
            // Seven plus one "ч" cells give the eight time columns of row 1.
            for (int i = 0; i < 7; i++)
                a += CreateTablebody0_value("ч", 0, 1, 1, 1);
            a += CreateTablebody0_value("ч", 0, 1, 1, 2);
            a += ";\n";
            return a;
        }
        /// <summary>
        /// Expects at least three records: val[0] and val[1] are printed as dated rows and val[2]
        /// as the totals row, as tableresult1Create supplies. With fewer entries the list indexer
        /// throws ArgumentOutOfRangeException. V and M are printed with three decimals from the
        /// numeric arrays, while energies and time counters come from the preformatted sdQ, sdQc
        /// and sfT strings.
        /// </summary>
        private string CreateResultTablebody(List<ResultRecordEx> val)
        {
            string a = "";
            int i = 0;
            for (; i < 2; i++)
            {
                a += CreateTablebody0_value1(val[i].DT.ToString("dd.MM.yyyy"),
                    1, 0, 2, 1);
                for (int j = 0; j < 3; j++)
                {
                    if (Visirecordr.flagsarray[16 + j])
                        a += CreateTablebody0_value1(val[i].V[j].ToString("F3"),
                            1, 0, 1, 1);
                }
                for (int j = 0; j < 3; j++)
                {
                    if (Visirecordr.flagsarray[20 + j])
                        a += CreateTablebody0_value1(val[i].M[j].ToString("F3"),
                            1, 0, 1, 1);
                }
                // Energy cells test QCount and Visirecord exactly as the header does, so header
                // and body have the same energy columns.
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                        a += CreateTablebody0_value1(val[i].sdQ,
                            1, 0, 1, 1);
                    if (Visirecord.Qc)
                        a += CreateTablebody0_value1(val[i].sdQc,
                            1, 0, 1, 1);
                }
                // The eight time counters are always printed, matching the eight fixed header
                // columns.
                a += CreateTablebody0_value1(val[i].sfTnr,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTfun,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTmin,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTmax,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTdt,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTpwr,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTns,
                    1, 0, 1, 1);
                a += CreateTablebody0_value1(val[i].sfTos,
                    1, 0, 1, 2);
                a += ";\n";
            }
            // Index 2 is the difference record built by tableresult1Create; its first cell carries
            // the totals label in place of a date.
            i = 2;
            a += CreateTablebody0_value("Итого", 2, 2, 2, 1);
            for (int j = 0; j < 3; j++)
            {
                if (Visirecordr.flagsarray[16 + j])
                    a += CreateTablebody0_value1(val[i].V[j].ToString("F3"),
                        2, 2, 1, 1);
            }
            for (int j = 0; j < 3; j++)
            {
                if (Visirecordr.flagsarray[20 + j])
                    a += CreateTablebody0_value1(val[i].M[j].ToString("F3"),
                        2, 2, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                    a += CreateTablebody0_value1(val[i].sdQ,
                        2, 2, 1, 1);
                if (Visirecord.Qc)
                    a += CreateTablebody0_value1(val[i].sdQc,
                        2, 2, 1, 1);
            }
            a += CreateTablebody0_value1(val[i].sfTnr,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTfun,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTmin,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTmax,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTdt,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTpwr,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTns,
                2, 2, 1, 1);
            a += CreateTablebody0_value1(val[i].sfTos,
                2, 2, 1, 2);
            a += ("\n");
            return a;
        }
        /// <summary>
        /// Builds the consumption summary for the group numbered TVNum+1 from the earliest and
        /// latest ResultVlues by DT, plus a third record holding the latest minus the earliest
        /// value of every counter.
        /// </summary>
        private string tableresult1Create()
        {
            TimeSpan ts = new TimeSpan(1, 23, 0, 0);
            TimeSpan ts2 = new TimeSpan(0, 0, 0, 0);
            List<ResultRecordEx> CurrResultValues = new List<ResultRecordEx>();
            // With no summary records the list stays empty, and only the table header is
            // written.
            if (ResultVlues.Count() > 0)
            {
                // Sorting by DT makes the first and last entries the start and end of the period,
                // whatever order the list had.
                List<ResultRecordEx> tmp1 = ResultVlues.OrderBy(it => it.DT).ToList();
                List<RecordEx> tmp2 = Values.OrderBy(it => it.DT).ToList();
                ResultRecordEx tmp3 = tmp1.FirstOrDefault();
                ResultRecordEx tmp4 = tmp1.LastOrDefault();
                CurrResultValues.Add(tmp3);
                CurrResultValues.Add(tmp4);
                // tmp5 is created from the end record, and then every counter is replaced by end
                // minus start. For example, Tnr of 100 at the start and 148 at the end gives 48,
                // and V[0] of 1200.5 and 1250.0 gives 49.5. With a single summary record, start
                // and end are the same object and every difference is 0.
                ResultRecordEx tmp5 = new ResultRecordEx(tmp4);
                tmp5.isMKS = tmp4.isMKS;
                tmp5.Tnr = tmp4.Tnr - tmp3.Tnr;
                tmp5.Tos = tmp4.Tos - tmp3.Tos;
                tmp5.Tns = tmp4.Tns - tmp3.Tns;
                tmp5.Tfun = tmp4.Tfun - tmp3.Tfun;
                tmp5.Tmin = tmp4.Tmin - tmp3.Tmin;
                tmp5.Tmax = tmp4.Tmax - tmp3.Tmax;
                tmp5.Tdt = tmp4.Tdt - tmp3.Tdt;
                tmp5.Tpwr = tmp4.Tpwr - tmp3.Tpwr;
                tmp5.Q = tmp4.Q - tmp3.Q;
                tmp5.Qc = tmp4.Qc - tmp3.Qc;
                for (int i = 0; i < 3; i++)
                {
                    tmp5.V[i] = tmp4.V[i] - tmp3.V[i];
                    tmp5.M[i] = tmp4.M[i] - tmp3.M[i];
                }
                // OnisMKSUpdate runs after isMKS and all the differences have been assigned.
                tmp5.OnisMKSUpdate();
                CurrResultValues.Add(tmp5);
            }
            string s ="";
            // Two leading rows separate the summary from the main table before its title line.
            s += "\n;\nИтоговое потребление ТВ" + (TVNum+1).ToString() + " на начало и конец периода:;\n";
            s += CreateResultTableheader();
            if (CurrResultValues.Count > 0) s += CreateResultTablebody(CurrResultValues);
            return s;
        }

        /// <summary>
        /// Produces the whole report at docname_2 and returns only the last fragment appended, the
        /// summary table and signature lines. update fills lIKs in both buffers, and the column
        /// counts are set before any header or body method runs. WriteAllText creates or overwrites
        /// the file with the title and parameter block, and every later step appends. Type_Rep 0
        /// picks the indicator-column header and body; other values pick the plain pair.
        /// </summary>
        public string DOC_Creator2(string docname_2)
        {
            update(0);
            update(1);
            // The index bases 16, 9, 12 and 20 are the ones the header and body methods test;
            // changing one set means changing the other.
            VCount = calulatepramcount(16);
            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            // QCount is 0, 1 or 2 according to the Q and Qc switches.
            if (Visirecord.Q)
                QCount++;
            if (Visirecord.Qc)
                QCount++;
            string a;
            a=  "ОТЧЕТ О СУТОЧНЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ ;\n";
            a +=  Createtitle4();
            a +=  table1body();
            a +=  CreateParamTblix();
            // Code page 1251 is the Windows Cyrillic encoding. On .NET Core and later,
            // Encoding.GetEncoding(1251) works only after CodePagesEncodingProvider has been
            // registered, and throws otherwise.
            File.WriteAllText(docname_2,a,Encoding.GetEncoding(1251));

            a= DevSystemSettingsBuffer.Type_Rep == 0 ? CreateMainTableheader_ns() : CreateMainTableheader();
            // The main header is appended before the body, so the body's batched appends land
            // after it.
            File.AppendAllText(docname_2,a,Encoding.GetEncoding(1251));
             // Both body methods append to the file themselves, so their return values are not
             // used here.
             if (DevSystemSettingsBuffer.Type_Rep == 0) CreateMainTableBody_ns(docname_2);
            else CreateMainTableBody(docname_2);
            // tableresult1Create only returns text; it is appended together with the signature
            // lines in one write.
            a = tableresult1Create();

            a +=";\n";
           // The signature rows put the two labels in the first and sixth cells, with empty cells
           // between them.
           a += "Представитель абонента;;;;;Представитель РСО;\n" +
                "Дата;;;;;Дата; ";
            File.AppendAllText(docname_2,a,Encoding.GetEncoding(1251));

            return a;
        }

    }
}
