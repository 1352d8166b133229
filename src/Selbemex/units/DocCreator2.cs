/*
 * Builds HTML heat-supply reports (hourly, daily, monthly and totals) for one heat input of one
 * device database, using public buffers that the caller fills first. Each DocCreator_* method
 * first flattens both database buffers with update. It then counts the visible column groups into
 * VCount…QCount and joins the base-class page fragments with a title, the subscriber block, the
 * device parameter block and a main table. The header and body methods of that table must emit
 * columns in the same order. Type_Rep 0 selects table variants that add a per-parameter НС flag
 * column. Overloads that take a file path write in code page 1251 and let the body methods append
 * rows in batches, while the parameterless overloads return the whole page as one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;

using DalriLin.Unit;
using Termostat.Common.Interfaces;
using SelbeMex.Common.Shem_TREE;
using Unversal.Interfaces;
using Termostat.units;

namespace SelbeMex.units
{
    /// <summary>
    /// Report builder layered on DocCreatorBase. The page pieces docstart, dochead, docbody1,
    /// table1_Bottom, Createtitle2 and GetName are not declared in this class, so they come from
    /// the base type. The report methods are not reentrant, because they keep state in the count
    /// fields and write formatted strings back into the records.
    /// </summary>
    public class DocCreator2 : DocCreatorBase
    {
        /// <summary>
        /// Read once, when the instance is created, from the AppContext singleton. Its basearray
        /// maps an SI scheme number to a paramtr whose count is the number of channels that update
        /// and CreateParamTblix iterate over.
        /// </summary>
        private TreeFactory TF = Singleton<Termostat.units.AppContext>.Instance.TF;
        /// <summary>
        /// Device settings used throughout. UnitOfMeasure picks kgf/cm² with Gcal (non-zero) or MPa
        /// with GJ (zero), Type_Rep 0 picks the НС table variants, and DogovorID, SerNum, Address
        /// and CRC are printed in the header blocks. It must be set before any Create method runs.
        /// </summary>
        public DevSystemSettings DevSystemSettingsBuffer;
        /// <summary>
        /// Number of visible volume, temperature, pressure and mass channels (0 to 3 each) and of
        /// heat-energy columns (0 to 2). Every DocCreator_* method recomputes them before building
        /// tables. The header and body methods only read them, so calling those methods on their
        /// own uses whatever values were left, which start at 0 and hide whole groups.
        /// </summary>
        int VCount = 0, TCount = 0, PCount = 0, MCount = 0, QCount = 0;

        /// <summary>
        /// Both buffers must be non-null, because every DocCreator_* method runs update on database
        /// 0 and database 1 whatever DBnum says. Elsewhere a DBnum of 0 reads DB1Buffer and any
        /// other value reads DB2Buffer.
        /// </summary>
        public lDBSettings_print DB1Buffer;
        public lDBSettings_print DB2Buffer;
        /// <summary>
        /// Rows of the main table, emitted in list order without sorting. Createtitle3 and
        /// Createtitle4 take the period from the first and last elements. The body methods
        /// overwrite the sV, st, sP, sdV, sdt and sdm strings and call setQ_p on these same
        /// objects, so the list changes as it is rendered.
        /// </summary>
        public List<RecordEx> Values;
        /// <summary>
        /// Database selector: 0 reads DB1Buffer and any other value reads DB2Buffer. It is printed
        /// one-based as БД.
        /// </summary>
        public int DBnum;
        /// <summary>
        /// Zero-based index into lTVs of the selected database. It is printed one-based as ТВ, so 0
        /// appears as ТВ = 1.
        /// </summary>
        public int TVNum;
        public ArchType Atype;
        /// <summary>
        /// Column visibility for the main table. flagsarray indexes 9–11 are temperatures, 12–14
        /// pressures, 16–18 volumes and 20–22 masses, each block in channel order 1..3. The
        /// separate booleans switch the dV, dt, dM, Q, Qc, Tnr, Tns and Tos columns.
        /// </summary>
        public VisibilityRecord Visirecord;
        /// <summary>
        /// Visibility used for the V and M columns of the result tables. In those tables the Q
        /// columns still follow Visirecord, and the V and M groups are gated by counts computed
        /// from Visirecord.
        /// </summary>
        public VisibilityRecord Visirecordr;

        /// <summary>
        /// Summary records for the result tables of the daily and totals reports. Createtitle5
        /// takes its period from the first and last entries in list order.
        /// </summary>
        public List<ResultRecordEx> ResultVlues;

        /// <summary>
        /// Concatenates the TVIK arrays of the three heat inputs of one database into its flat lIKs
        /// array. Each heat input contributes as many entries as its SI scheme declares in
        /// TF.basearray.
        /// </summary>
        private void update(int dbnum)
        {
            // Running write offset into lIKs. After the loop it equals the sum of the three
            // channel counts.
            int ibufer = 0;
            for (int n = 0; n < 3; n++)
            {
                // Looks up the scheme by exact SI number. An SI that is absent from basearray
                // makes FirstOrDefault return its default, and pr.count is read from that result
                // on the next line.
                uint shaema = dbnum == 0 ? DB1Buffer.lTVs[n].SI : DB2Buffer.lTVs[n].SI;
                TreeFactory.paramtr pr = TF.basearray.FirstOrDefault(it => it.num == shaema);
                // Copies pr.count entries from lTVs[n].TVIKs into lIKs starting at ibufer. With
                // counts 2, 3 and 1, input 1 fills slots 0–1, input 2 fills slots 2–4 and input 3
                // fills slot 5. Array.Copy throws if either array is too short for the copy.
                Array.Copy(dbnum == 0 ? DB1Buffer.lTVs[n].TVIKs : DB2Buffer.lTVs[n].TVIKs, 0, dbnum == 0 ? DB1Buffer.lIKs : DB2Buffer.lIKs, ibufer, pr.count);
                ibufer += pr.count;
            }
        }

        /// <summary>
        /// Period line for the hourly report, with hour and minute precision. The text ends with
        /// "&lt;/div&gt;", which closes the maintext div that the DocCreator_* methods open just
        /// before Createtitle2.
        /// </summary>
        protected string Createtitle3()
        {
            // First and last are taken by list position, not by DT. An empty Values list gives "за
            // - " with both dates blank rather than throwing.
            RecordEx first = Values.FirstOrDefault();
            string tdat1 = "";
            if (first != null) tdat1 = first.DT.ToString("HH:mm dd.MM.yyyy");

            RecordEx last = Values.LastOrDefault();
            string tdat2 = "";
            if (last != null) tdat2 = last.DT.ToString("HH:mm dd.MM.yyyy");

            // The literal "за" prefix and the closing div are shared by Createtitle4 and
            // Createtitle5. Changing the markup here without changing it there breaks layout
            // consistency between report types.
            return "за " + tdat1 + " - " + tdat2 + "<br>\n\n </div>\n";
        }
        /// <summary>
        /// Date-only variant used by the daily and monthly reports. It follows the same
        /// first/last-by-position rule and the same empty-list behaviour as Createtitle3.
        /// </summary>
        protected string Createtitle4()
        {
            RecordEx first = Values.FirstOrDefault();
            string tdat1 = "";
            if (first != null) tdat1 = first.DT.ToString("dd.MM.yyyy");

            RecordEx last = Values.LastOrDefault();
            string tdat2 = "";
            if (last != null) tdat2 = last.DT.ToString("dd.MM.yyyy");

            return "за " + tdat1 + " - " + tdat2 + "<br>\n\n </div>\n";
        }

        /// <summary>
        /// Period line for the totals report, taken from ResultVlues instead of Values. It yields
        /// blank dates when that list is empty.
        /// </summary>
        protected string Createtitle5()
        {
            ResultRecordEx first = ResultVlues.FirstOrDefault();
            string tdat1 = "";
            if (first != null) tdat1 = first.DT.ToString("dd.MM.yyyy");

            ResultRecordEx last = ResultVlues.LastOrDefault();
            string tdat2 = "";
            if (last != null) tdat2 = last.DT.ToString("dd.MM.yyyy");

            return "за " + tdat1 + " - " + tdat2 + "<br>\n\n </div>\n";
        }
        /// <summary>
        /// Opens a centred table with a fixed point width and an open tbody. Callers close it by
        /// appending table1_Bottom right after the body rows.
        /// </summary>
        protected string table1heder2(int width)
        {
            // The width is inserted in points, so table1heder2(600) gives "width: 600pt". The
            // later width="100 %" attribute follows a style attribute that already sets the width.
            return @"			<table style=""font-family: 'Times New Roman'; font-size: 10pt; width: " + width.ToString() + @"pt; ""width=""100 %"" cellspacing=""0"" cellpadding=""0"" align=""center"">
				  			<tbody>
";
        }

        /// <summary>
        /// Subscriber block of two data rows with a 10pt spacer row between them. Only the contract
        /// number is filled from DogovorID. The subscriber name, address and flowmeter type cells
        /// are left as blank placeholders for handwriting.
        /// </summary>
        protected string table1body()
        {
            return @"                     <tr>
				       <td style=""width: 50pt; "">Абонент:</td>
				       <td style=""width: 200pt; ""><br></td>
				       <td style=""width: 90pt; "">Договор:</td>
				       <td style=""align-content: left; "">" + DevSystemSettingsBuffer.DogovorID.ToString() + @"</td>
				   </tr>
				   <tr>
				       <td style=""height: 10pt; ""></td>
				       <td></td>
				       <td></td>
				       <td></td>
				   </tr>	
				   <tr>
				       <td>Адрес:</td>
				       <td><br></td>
				       <td>Тип расходомеров:</td>
				       <td style=""border-top: 0px solid #000000; border-bottom: 1px solid #000000; border-left: 0px solid #000000; border-right: 0px solid #000000;white-space: nowrap;""><br></td>
    			</tr>
";
        }

        /// <summary>
        /// Device line with the factory serial number and the network address from
        /// DevSystemSettingsBuffer, framed by line breaks.
        /// </summary>
        protected string text1()
        {
            return @"<br>
Вычислитель «ТЕРМОКС-ТС-100» Заводской № " + DevSystemSettingsBuffer.SerNum + " сетевой № " + DevSystemSettingsBuffer.Address.ToString() + @"
<br>
";
        }
        /// <summary>
        /// Builds the measurement limits, contract parameters and tuning line for heat input TVNum
        /// of the database chosen by DBnum, as one maintext paragraph.
        /// </summary>
        private string CreateParamTblix()
        {
            string dochead1 = "<div class=\"maintext\">\n";
            dochead1 += "  <p>\n";

            dochead1 += "    Пределы измерений:<br>";
            // The SI scheme number decides how many channels are printed, through pr.count. It is
            // also shown as СИ in the tuning line at the end.
            uint shaema = DBnum == 0 ? DB1Buffer.lTVs[TVNum].SI : DB2Buffer.lTVs[TVNum].SI;
            TreeFactory.paramtr pr = TF.basearray.FirstOrDefault(it => it.num == shaema);
            // Prints one "Pnmax" entry per scheme channel, with three decimals. A scheme with
            // count 2 yields "P1max = … P2max = …" on one line, and each value is followed by the
            // pressure unit chosen from UnitOfMeasure.
            for (int n = 0; n < pr.count; n++)
            {
                // The unit text "кгс/см&sup2" has no trailing semicolon on the entity, and a space
                // follows so that consecutive values stay apart.
                dochead1 += "P" + (n + 1).ToString() + "max = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[n].Pmax.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[n].Pmax.ToString("F3")); dochead1 += DevSystemSettingsBuffer.UnitOfMeasure != 0 ? ("кгс/см&sup2 ") : "МПа ";

            }
            dochead1 += "<br>\n";
            for (int n = 0; n < pr.count; n++)
            {
                dochead1 += "V" + (n + 1).ToString() + "min = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[n].Vmin.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[n].Vmin.ToString("F3"));
                dochead1 += ("м&sup3 ");
            }
            dochead1 += "<br>\n";
            for (int n = 0; n < pr.count; n++)
            {
                dochead1 += "V" + (n + 1).ToString() + "max = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[n].Vmax.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[n].Vmax.ToString("F3"));
                dochead1 += ("м&sup3 ");
            }
            dochead1 += "<br>\n";
            // The contract block prints per-channel temperatures (F1), then the cold-water
            // temperature t_dogh, then per-channel pressures and p_dogh (F3), then contract
            // volumes (F3).
            dochead1 += "Договорные параметры:<br>";
            for (int n = 0; n < pr.count; n++)
            {
                dochead1 += "tдог" + (n + 1).ToString() + " = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[n].t.ToString("F1") : DB2Buffer.lTVs[TVNum].TVIKs[n].t.ToString("F1"));
                dochead1 += ("°C ");
            }
            // tхв comes from the heat input record itself, not from a channel, so it is printed
            // once after the per-channel loop.
            dochead1 += "tхв = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].t_dogh.ToString("F1") : DB2Buffer.lTVs[TVNum].t_dogh.ToString("F1"));
            dochead1 += ("°C ");
            dochead1 += "<br>\n";
            for (int n = 0; n < pr.count; n++)
            {
                dochead1 += "Pдог" + (n + 1).ToString() + " = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[n].Pdog.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[n].Pdog.ToString("F3"));
                dochead1 += DevSystemSettingsBuffer.UnitOfMeasure != 0 ? ("кгс/см&sup2 ") : "МПа ";
            }
            dochead1 += "Pхв = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].p_dogh.ToString("F3") : DB2Buffer.lTVs[TVNum].p_dogh.ToString("F3"));
            dochead1 += DevSystemSettingsBuffer.UnitOfMeasure != 0 ? ("кгс/см&sup2 ") : "МПа ";
            dochead1 += "<br>\n";
            for (int n = 0; n < pr.count; n++)
            {
                dochead1 += "Vдог" + (n + 1).ToString() + " = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].TVIKs[n].Vdog.ToString("F3") : DB2Buffer.lTVs[TVNum].TVIKs[n].Vdog.ToString("F3"));
                dochead1 += ("м&sup3 ");
            }
            dochead1 += "<br>\n";
            dochead1 += @" Настроечные параметры:<br>
";
            // Tuning line: one-based ТВ and БД, the raw SI number, the heat input's frt value and
            // the device CRC, separated by fixed spacing.
            dochead1 += "        ТВ = " + (TVNum + 1).ToString() + " БД = " + (DBnum + 1).ToString() + " СИ = " + shaema.ToString() + "  ФРТ = " + (DBnum == 0 ? DB1Buffer.lTVs[TVNum].frt : DB2Buffer.lTVs[TVNum].frt).ToString() +
                " КСН = " + DevSystemSettingsBuffer.CRC + @"<br>
";
            dochead1 += @"  </p>
</div>
";
            return dochead1;
        }

        /// <summary>
        /// Table cell with independent border widths in pixels for top, bottom, left and right,
        /// centred both ways. This variant adds white-space: nowrap so that dates and numbers do
        /// not wrap.
        /// </summary>
        private string CreateTablebody0_value1(string value, int top, int bottom, int left, int right)
        {
            return "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000; white-space: nowrap;\" align=\"center\" valign=middle >" + value + "</td>\n";
        }
        /// <summary>
        /// Same cell as CreateTablebody0_value1 but without nowrap. It is used for header labels,
        /// unit rows, time counters and flag cells, where wrapping is acceptable.
        /// </summary>
        private string CreateTablebody0_value(string value, int top, int bottom, int left, int right)
        {
            return "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle >" + value + "</td>\n";
        }

        /// <summary>
        /// Counts the visible channels in one three-flag block of Visirecord.flagsarray, starting
        /// at start. It begins at 3 and subtracts one for each false flag. For example, flags at
        /// 16, 17 and 18 of true, false, true give 2.
        /// </summary>
        private int calulatepramcount(int start)
        {
            int count = 3;
            for (int n = 2; n >= 0; n--)
            {
                if (!Visirecord.flagsarray[n + start]) count--;
            }
            return count;
        }

        /// <summary>
        /// Three-row header of the main table without НС flag columns. Row 1 holds group titles,
        /// row 2 parameter labels and row 3 units. Every conditional cell here must match the cell
        /// order of CreateMainTableBody: V, dV, t, dt, P, M, dM, Qи, Qc, Trb, Tnsh, Tos, then НС.
        /// </summary>
        public string CreateMainTableheader()
        {

            // Pressure unit for the unit row and energy unit for the Q columns. A non-zero
            // UnitOfMeasure gives kgf/cm² and Gcal, and zero gives MPa and GJ.
            string shEd = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? ("кгс/см&sup2") : "МПа";
            string Que = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "Гкал" : "ГДж";



            string docbody1 = "";

            docbody1 += @"			<table style=""font-family: 'Times New Roman'; font-size: 10pt; ""width=""100 %"" cellspacing=""0"" cellpadding=""0"" align=""center"">
				  			<tbody>
           <tr>
";

            // The date column spans all three header rows, so rows 2 and 3 start directly with
            // parameter cells.
            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 2px solid #000000; border-left: 2px solid #000000; border-right: 1px solid #000000"" rowspan=3 align=""center"" valign=middle >Дата и время</td>
";
            // The group width adds one for the derived column. With two visible volumes and dV on,
            // "Расход" spans 3. Pressure has no derived column, so its span is just PCount.
            if (VCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (VCount + (Visirecord.dV ? 1 : 0)).ToString() + @" align=""center"" valign=middle >Расход</td>
";

            if (TCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (TCount + (Visirecord.dt ? 1 : 0)).ToString() + @" align=""center"" valign=middle >Температура</td>
";
            if (PCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + PCount.ToString() + @" align=""center"" valign=middle >Давление</td>
";
            if (MCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (MCount + (Visirecord.dM ? 1 : 0)).ToString() + @" align=""center"" valign=middle >Масса</td>
";


            if (QCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (QCount).ToString() + @" align=""center"" valign=middle >Тепл. энергия</td>
";
            // The "Время" group always spans 3 columns. Rows 2 and 3 add one cell for each of Tnr,
            // Tns and Tos that is switched on.
            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=3 align=""center"" valign=middle >Время</td>
";
            // Trailing НС column spanning all three rows, with a 2px right border that closes the
            // table frame. The body fills it with "*" for flagged records.
            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 2px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000"" rowspan=3 align=""center"" valign=middle >НС</td>
";
            docbody1 += @"         </tr>
";

            // Row 2 labels use the same flag tests and order as row 1, so each label falls under
            // its group title.
            docbody1 += @"         <tr>
";
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[16 + n])
                        docbody1 += CreateTablebody0_value("V" + (n + 1).ToString(), 1, 0, 1, 1);
                }
                if (Visirecord.dV)
                    docbody1 += CreateTablebody0_value("dV", 1, 0, 1, 1);
            }
            if (TCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[9 + n])
                        docbody1 += CreateTablebody0_value("t" + (n + 1).ToString(), 1, 0, 1, 1);
                }
                if (Visirecord.dt)
                    docbody1 += CreateTablebody0_value("dt", 1, 0, 1, 1);
            }
            if (PCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[12 + n])
                        docbody1 += CreateTablebody0_value("P" + (n + 1).ToString(), 1, 0, 1, 1);
                }


            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value("M" + (n + 1).ToString(), 1, 0, 1, 1);
                }
                if (Visirecord.dM)
                    docbody1 += CreateTablebody0_value("dM", 1, 0, 1, 1);
            }

            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value("Qи", 1, 0, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value("Qc", 1, 0, 1, 1);
            }
            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value("Трб", 1, 0, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value("Тнш", 1, 0, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value("Tос", 1, 0, 1, 1);

            docbody1 += @"         </tr>
";

            // Row 3 carries units in the same order. Its 2px bottom border marks the end of the
            // header before the data rows.
            docbody1 += @"         <tr>
";
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[16 + n])
                        docbody1 += CreateTablebody0_value("м&sup3", 0, 2, 1, 1);
                }
                if (Visirecord.dV)
                    docbody1 += CreateTablebody0_value("м&sup3", 0, 2, 1, 1);
            }
            if (TCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[9 + n])
                        docbody1 += CreateTablebody0_value("°C", 0, 2, 1, 1);
                }
                if (Visirecord.dt)
                    docbody1 += CreateTablebody0_value("°C", 0, 2, 1, 1);
            }
            if (PCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[12 + n])
                        docbody1 += CreateTablebody0_value(shEd, 0, 2, 1, 1);
                }
            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value("т", 0, 2, 1, 1);
                }
                if (Visirecord.dM)
                    docbody1 += CreateTablebody0_value("т", 0, 2, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value(Que, 0, 2, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value(Que, 0, 2, 1, 1);
            }
            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value("ч", 0, 2, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value("ч", 0, 2, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value("ч", 0, 2, 1, 1);
            docbody1 += @"         </tr>
";

            return docbody1;
        }

        /// <summary>
        /// Emits one row per record plus a closing "Итого/Средн" row, and returns everything as one
        /// string. Values are summed into rtotal while rows are rendered. Volumes and masses appear
        /// as totals, dV and dM as sums divided by the number of non-empty records, and t, dt and P
        /// as averages over usable rows.
        /// </summary>
        public string CreateMainTableBody()
        {
            string docbody1 = "";
            docbody1 += @"
";
            // Scratch record that holds the running sums and is then formatted through the same
            // setters as a data row. Its channel arrays are zeroed explicitly before summing.
            RecordEx rtotal = new RecordEx();
            for (int i = 0; i < 3; i++)
            {
                rtotal.T[i] = 0;
                rtotal.P[i] = 0;
                rtotal.M[i] = 0;
                rtotal.V[i] = 0;
            }

            // The total row takes its unit system flag from the first record, so the setters
            // format totals with the same units as the rows. An empty list leaves the default of
            // RecordEx.
            var firstval = Values.FirstOrDefault();
            if (firstval != null)
            {
                rtotal.isMKS = firstval.isMKS;
            }

            rtotal.dT = 0;
            // Per record, the formatted string is computed first and then used as the gate for
            // summing. A cell shown as "---" is left out of the total, so the total matches what
            // is printed.
            foreach (RecordEx val in Values)
            {
                docbody1 += @"         <tr>
";
                // Row timestamp at hour precision without minutes, for example "05.03.2024 14" in
                // this format. nowrap keeps it on one line.
                docbody1 += CreateTablebody0_value1(val.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);

                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[16 + n])
                        {
                            // Stores the formatted volume back into the record. The average count
                            // in the total row depends on these stored strings.
                            val.sV[n] = val.setsVi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sV[n], 0, 1, 0, 1);
                            // The null or whitespace check comes before Contains, so a record with
                            // no volume string is skipped instead of throwing. In this overload
                            // isEmpty is not checked for volumes.
                            if (!string.IsNullOrWhiteSpace(val.sV[n]))
                                if (!val.sV[n].Contains("---"))
                                {
                                    rtotal.V[n] += val.V[n];
                                }
                        }
                    }
                    if (Visirecord.dV)
                    {
                        val.sdV = val.setdV();
                        docbody1 += CreateTablebody0_value1(val.sdV, 0, 1, 0, 1);
                        // dV is summed for every non-empty record whatever its string shows. The
                        // total row divides by the same non-empty count.
                        if (!val.isEmpty) rtotal.dV += val.dV;
                    }
                }

                if (TCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[9 + n])
                        {
                            val.st[n] = val.setsti_p(n);
                            docbody1 += CreateTablebody0_value1(val.st[n], 0, 1, 0, 1);
                            // Temperatures are summed only when the cell is not "---" and the
                            // record is not empty. These are the same two conditions the average
                            // count uses later, so the mean stays consistent.
                            if (!val.st[n].Contains("---") && !val.isEmpty)
                            {
                                rtotal.T[n] += val.T[n];
                            }
                        }
                    }
                    if (Visirecord.dt)
                    {
                        val.sdt = val.setdt_p();
                        docbody1 += CreateTablebody0_value1(val.sdt, 0, 1, 0, 1);
                        if (!val.sdt.Contains("---") && !val.isEmpty)
                        {
                            rtotal.dT += val.dT;
                        }
                    }
                }
                if (PCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[12 + n])
                        {
                            val.sP[n] = val.setSPi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sP[n], 0, 1, 0, 1);
                            if (!val.sP[n].Contains("---") && !val.isEmpty)
                            {
                                rtotal.P[n] += val.P[n];
                            }
                        }
                    }
                }

                if (MCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[20 + n])
                        {
                            // Mass cells print the existing sM string, since no setter is called
                            // for them here. Summing follows the same null, whitespace and "---"
                            // gating as volumes.
                            docbody1 += CreateTablebody0_value1(val.sM[n], 0, 1, 0, 1);
                            if (!string.IsNullOrWhiteSpace(val.sM[n]))
                                if (!val.sM[n].Contains("---"))
                                {
                                    rtotal.M[n] += val.M[n];
                                }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        val.sdm = val.setdm_p();
                        docbody1 += CreateTablebody0_value1(val.sdm, 0, 1, 0, 1);
                        if (!val.isEmpty) rtotal.dM += val.dM;
                    }
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        // setQ_p fills val.sQ as a side effect, and that string is both printed
                        // and tested for "---" before Q is summed.
                        val.setQ_p();
                        docbody1 += CreateTablebody0_value1(val.sQ, 0, 1, 0, 1);
                        if (!val.sQ.Contains("---"))
                        {
                            rtotal.Q += val.Q;
                        }
                    }
                    if (Visirecord.Qc)
                    {
                        val.setQc_p();
                        docbody1 += CreateTablebody0_value1(val.sQc, 0, 1, 0, 1);
                        if (!val.sQc.Contains("---"))
                        {
                            rtotal.Qc += val.Qc;
                        }
                    }
                }



                // Time counters are summed for every record in this overload, with no emptiness or
                // "---" test.
                if (Visirecord.Tnr)
                {
                    docbody1 += CreateTablebody0_value(val.sTnr, 0, 1, 0, 1);
                    rtotal.Tnr += val.Tnr;
                }
                if (Visirecord.Tns)
                {
                    docbody1 += CreateTablebody0_value(val.sTns, 0, 1, 0, 1);
                    rtotal.Tns += val.Tns;
                }
                if (Visirecord.Tos)
                {
                    docbody1 += CreateTablebody0_value(val.sTos, 0, 1, 0, 1);
                    rtotal.Tos += val.Tos;
                }

                // Last cell of a data row, with "*" when bNS is set, otherwise empty. Its 2px
                // right border continues the table frame.
                docbody1 += CreateTablebody0_value(val.bNS ? "*" : "", 0, 1, 0, 2);
                docbody1 += @"         </tr>
";
            }

            // Total row with 1px top and 2px bottom borders. The left 2px border of its label cell
            // aligns with the date column.
            docbody1 += @"         <tr>
";
            docbody1 += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);

            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        rtotal.sV[i] = rtotal.setsVi_p(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sV[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    // The dV total is the sum over non-empty records divided by their count. A
                    // count of 0 is replaced by 1 so that the division stays defined. Sums of 3.0,
                    // 5.0 and 4.0 over 3 non-empty records print 4.0 after formatting.
                    int count = Values.Count(it => !it.isEmpty);
                    if (count == 0) count = 1;
                    float ddv2 = rtotal.dV / count;
                    rtotal.dV = ddv2;
                    rtotal.sdV = rtotal.setdV();
                    docbody1 += CreateTablebody0_value1(rtotal.sdV, 1, 2, 1, 1);
                }

            }

            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        // The divisor counts only rows whose stored temperature string is not
                        // "---" and that are not empty, so the per-record loop must run first to
                        // fill st. With 60, 62 and a "---" row the mean is 122 / 2 = 61. When no
                        // row qualifies the cell shows "---".
                        int count = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.st[i] = "---";
                        else
                        {
                            if (count == 0) count = 1;
                            float dT2 = rtotal.T[i] / count;
                            rtotal.T[i] = dT2;
                            rtotal.st[i] = rtotal.setsti_p(i);
                        }

                        docbody1 += CreateTablebody0_value1(rtotal.st[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dt)
                {
                    // The mean of dt uses its own qualifying-row count, independent of the
                    // individual temperature channels, with the same "---" fallback when none
                    // qualify.
                    int count = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (count == 0)
                        rtotal.sdt = "---";
                    else
                    {
                        if (count == 0) count = 1;
                        float dT2 = rtotal.dT / count;
                        rtotal.dT = dT2;
                        rtotal.sdt = rtotal.setdt_p();
                    }
                    docbody1 += CreateTablebody0_value1(rtotal.sdt, 1, 2, 1, 1);

                }

            }

            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        // Pressures are averaged like temperatures, with their own count of rows
                        // that are not "---" and not empty, and with "---" when no row qualifies.
                        int count = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.sP[i] = "---";
                        else
                        {
                            if (count == 0) count = 1;
                            float dT2 = rtotal.P[i] / count;
                            rtotal.P[i] = dT2;
                            rtotal.sP[i] = rtotal.setSPi_p(i);
                        }
                        docbody1 += CreateTablebody0_value1(rtotal.sP[i], 1, 2, 1, 1);
                    }
                }
            }

            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        // Masses are shown as plain sums formatted by setsMi, not averaged.
                        rtotal.sM[i] = rtotal.setsMi(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sM[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dM)
                {
                    // dM is averaged over all non-empty records, with 1 as the fallback divisor,
                    // matching the dV rule.
                    int count = Values.Count(it => !it.isEmpty);
                    if (count == 0) count = 1;
                    float dT2 = rtotal.dM / count;
                    rtotal.dM = dT2;
                    rtotal.sdm = rtotal.setdm_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sdm, 1, 2, 1, 1);

                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    // Energy totals are formatted from the summed Q and Qc without averaging.
                    rtotal.setQ_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQ, 1, 2, 1, 1);
                }
                if (Visirecord.Qc)
                {

                    rtotal.setQc_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQc, 1, 2, 1, 1);
                }
            }

            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value1(rtotal.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value1(rtotal.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value1(rtotal.sTos, 1, 2, 1, 1);
            // Empty closing cell under the НС column, with 2px right and bottom borders to finish
            // the frame.
            docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 2);
            docbody1 += @"         </tr>
";
            return docbody1;
        }


        /// <summary>
        /// Streaming form of CreateMainTableBody that appends rows to docname_2 in code page 1251
        /// while it iterates. It returns just the last unwritten chunk and the total row, which it
        /// has also appended to the file. The file must already contain the page head and table
        /// header.
        /// </summary>
        public string CreateMainTableBody(string docname_2)
        {
            string docbody1 = "";
            docbody1 += @"
";
            RecordEx rtotal = new RecordEx();
            for (int i = 0; i < 3; i++)
            {
                rtotal.T[i] = 0;
                rtotal.P[i] = 0;
                rtotal.M[i] = 0;
                rtotal.V[i] = 0;
            }

            var firstval = Values.FirstOrDefault();
            if (firstval != null)
            {
                rtotal.isMKS = firstval.isMKS;
            }

            rtotal.dT = 0;
            int j = 0;
            foreach (RecordEx val in Values)
            {
                docbody1 += @"         <tr>
";
                docbody1 += CreateTablebody0_value1(val.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);

                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[16 + n])
                        {
                            val.sV[n] = val.setsVi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sV[n], 0, 1, 0, 1);
                            // Unlike the parameterless overload, volumes here also require a
                            // non-empty record, and there is no null or whitespace guard before
                            // Contains.
                            if (!val.sV[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.V[n] += val.V[n];
                                }
                        }
                    }
                    if (Visirecord.dV)
                    {
                        val.sdV = val.setdV();
                        docbody1 += CreateTablebody0_value1(val.sdV, 0, 1, 0, 1);
                        if (!val.isEmpty)
                            rtotal.dV += val.dV;
                    }
                }

                if (TCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[9 + n])
                        {
                            val.st[n] = val.setsti_p(n);
                            docbody1 += CreateTablebody0_value1(val.st[n], 0, 1, 0, 1);
                            if (!val.st[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.T[n] += val.T[n];
                                }
                        }
                    }
                    if (Visirecord.dt)
                    {
                        val.sdt = val.setdt_p();
                        docbody1 += CreateTablebody0_value1(val.sdt, 0, 1, 0, 1);
                        if (!val.sdt.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.dT += val.dT;
                            }
                    }
                }
                if (PCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[12 + n])
                        {
                            val.sP[n] = val.setSPi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sP[n], 0, 1, 0, 1);
                            if (!val.sP[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.P[n] += val.P[n];
                                }
                        }
                    }
                }

                if (MCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[20 + n])
                        {
                            docbody1 += CreateTablebody0_value1(val.sM[n], 0, 1, 0, 1);
                            if (!val.sM[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.M[n] += val.M[n];
                                }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        val.sdm = val.setdm_p();
                        docbody1 += CreateTablebody0_value1(val.sdm, 0, 1, 0, 1);
                        if (!val.isEmpty)
                            rtotal.dM += val.dM;
                    }
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        val.setQ_p();
                        docbody1 += CreateTablebody0_value1(val.sQ, 0, 1, 0, 1);
                        if (!val.sQ.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.Q += val.Q;
                            }
                    }
                    if (Visirecord.Qc)
                    {
                        val.setQc_p();
                        docbody1 += CreateTablebody0_value1(val.sQc, 0, 1, 0, 1);
                        if (!val.sQc.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.Qc += val.Qc;
                            }
                    }
                }



                if (Visirecord.Tnr)
                {
                    docbody1 += CreateTablebody0_value(val.sTnr, 0, 1, 0, 1);
                    // Time counters are summed only for non-empty records in this overload.
                    if (!val.isEmpty)
                        rtotal.Tnr += val.Tnr;
                }
                if (Visirecord.Tns)
                {
                    docbody1 += CreateTablebody0_value(val.sTns, 0, 1, 0, 1);
                    if (!val.isEmpty)
                        rtotal.Tns += val.Tns;
                }
                if (Visirecord.Tos)
                {
                    docbody1 += CreateTablebody0_value(val.sTos, 0, 1, 0, 1);
                    if (!val.isEmpty)
                        rtotal.Tos += val.Tos;
                }

                docbody1 += CreateTablebody0_value(val.bNS ? "*" : "", 0, 1, 0, 2);
                docbody1 += @"         </tr>
";
                // Flushes when j is 0, 10, 20 and so on, which means after the first row and then
                // after every ten rows. With 25 records the writes hold row 1, rows 2–11 and rows
                // 12–21. Rows 22–25 stay in docbody1 and are written with the total row.
                if (j % 10 == 0)
                {
                    File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
                    docbody1 = "";
                }
                j++;
            }
            // The totals below follow the same rules as in CreateMainTableBody: sums for V and M,
            // averages over non-empty records for dV and dM, and "---"-aware means for t, dt and
            // P.
            docbody1 += @"         <tr>
";
            docbody1 += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);

            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        rtotal.sV[i] = rtotal.setsVi_p(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sV[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    int count = Values.Count(it => !it.isEmpty);
                    if (count == 0) count = 1;
                    float ddv2 = rtotal.dV / count;
                    rtotal.dV = ddv2;
                    rtotal.sdV = rtotal.setdV();
                    docbody1 += CreateTablebody0_value1(rtotal.sdV, 1, 2, 1, 1);
                }

            }

            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        int count = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.st[i] = "---";
                        else
                        {
                            if (count == 0) count = 1;
                            float dT2 = rtotal.T[i] / count;
                            rtotal.T[i] = dT2;
                            rtotal.st[i] = rtotal.setsti_p(i);
                        }

                        docbody1 += CreateTablebody0_value1(rtotal.st[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dt)
                {
                    int count = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (count == 0)
                        rtotal.sdt = "---";
                    else
                    {
                        if (count == 0) count = 1;
                        float dT2 = rtotal.dT / count;
                        rtotal.dT = dT2;
                        rtotal.sdt = rtotal.setdt_p();
                    }
                    docbody1 += CreateTablebody0_value1(rtotal.sdt, 1, 2, 1, 1);

                }

            }

            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        int count = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.sP[i] = "---";
                        else
                        {
                            if (count == 0) count = 1;
                            float dT2 = rtotal.P[i] / count;
                            rtotal.P[i] = dT2;
                            rtotal.sP[i] = rtotal.setSPi_p(i);
                        }
                        docbody1 += CreateTablebody0_value1(rtotal.sP[i], 1, 2, 1, 1);
                    }
                }
            }

            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        rtotal.sM[i] = rtotal.setsMi(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sM[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dM)
                {
                    int count = Values.Count(it => !it.isEmpty);
                    if (count == 0) count = 1;
                    float dT2 = rtotal.dM / count;
                    rtotal.dM = dT2;
                    rtotal.sdm = rtotal.setdm_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sdm, 1, 2, 1, 1);

                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    rtotal.setQ_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQ, 1, 2, 1, 1);
                }
                if (Visirecord.Qc)
                {

                    rtotal.setQc_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQc, 1, 2, 1, 1);
                }
            }

            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value1(rtotal.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value1(rtotal.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value1(rtotal.sTos, 1, 2, 1, 1);
            docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 2);
            docbody1 += @"         </tr>
";
            // Final append of the remaining rows and the total row. The caller adds table1_Bottom
            // and the footer afterwards.
            File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
            return docbody1;
        }

        /// <summary>
        /// Header for the variant with НС flags. It adds a flag column after the value columns for
        /// each visible V, t and P channel, and for dt, dM, Qи and Qc, matching the cells
        /// CreateMainTableBody_ns adds per row.
        /// </summary>
        public string CreateMainTableheader_ns()
        {

            string shEd = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? ("кгс/см&sup2") : "МПа";
            string Que = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "Гкал" : "ГДж";


            string docbody1 = "";
            docbody1 += @"			<table style=""font-family: 'Times New Roman'; font-size: 10pt; ""width=""100 %"" cellspacing=""0"" cellpadding=""0"" align=""center"">
				  			<tbody>
           <tr>
";

            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 2px solid #000000; border-left: 2px solid #000000; border-right: 1px solid #000000"" rowspan=3 align=""center"" valign=middle >Дата и время</td>
";
            if (VCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (VCount + (Visirecord.dV ? 1 : 0)).ToString() + @" align=""center"" valign=middle >Расход</td>
";

            if (TCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (TCount + (Visirecord.dt ? 1 : 0)).ToString() + @" align=""center"" valign=middle >Температура</td>
";
            if (PCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (PCount).ToString() + @" align=""center"" valign=middle >Давление</td>
";
            if (MCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (MCount + (Visirecord.dM ? 1 : 0)).ToString() + @" align=""center"" valign=middle >Масса</td>
";

            if (QCount > 0)
                docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (QCount).ToString() + @" align=""center"" valign=middle >Тепл. энергия</td>
";
            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=3 align=""center"" valign=middle >Время</td>
";
            // Width of the "НС" flag group. With 2 volumes, 3 temperatures and dt, 1 pressure, 2
            // energy columns and dM it is 2 + 3 + 1 + 1 + 2 + 1 = 10, which equals the number of
            // flag cells per body row. M channels and dV have no flag column.
            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" colspan=" + (VCount + (TCount + (Visirecord.dt ? 1 : 0) + PCount + QCount + (Visirecord.dM ? 1 : 0))).ToString() + @" align=""center"" valign=middle >НС</td>
";

            // This second "НС" cell spans all three rows and holds the per-record "*" column, as
            // in the plain header.
            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000"" rowspan=3 align=""center"" valign=middle >НС</td>
";
            docbody1 += @"         </tr>
";

            docbody1 += @"         <tr>
";
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[16 + n])
                        docbody1 += CreateTablebody0_value("V" + (n + 1).ToString(), 1, 0, 1, 1);
                }
                if (Visirecord.dV)
                    docbody1 += CreateTablebody0_value("dV", 1, 0, 1, 1);
            }
            if (TCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[9 + n])
                        docbody1 += CreateTablebody0_value("t" + (n + 1).ToString(), 1, 0, 1, 1);
                }
                if (Visirecord.dt)
                    docbody1 += CreateTablebody0_value("dt", 1, 0, 1, 1);
            }
            if (PCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[12 + n])
                        docbody1 += CreateTablebody0_value("P" + (n + 1).ToString(), 1, 0, 1, 1);
                }


            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value("M" + (n + 1).ToString(), 1, 0, 1, 1);
                }
                if (Visirecord.dM)
                    docbody1 += CreateTablebody0_value("dM", 1, 0, 1, 1);
            }

            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value("Qи", 1, 0, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value("Qc", 1, 0, 1, 1);
            }
            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value("Трб", 1, 0, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value("Тнш", 1, 0, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value("Tос", 1, 0, 1, 1);

            // Flag column labels span rows 2–3 through rowspan=2. Row 3 therefore only carries
            // units for the value columns, and no unit cells are added for the flag columns.
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[16 + n])
                        docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >V" + (n + 1).ToString() + @"</td>
";
                }

            }
            if (TCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[9 + n])
                        docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >t" + (n + 1).ToString() + @"</td>
";

                }
                if (Visirecord.dt)
                    docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >dt</td>
";
            }
            if (PCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[12 + n])
                        docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >P" + (n + 1).ToString() + @"</td>
";
                }


            }
            // The dM flag label is not nested under the MCount check, in line with the body, which
            // emits its flag cell based only on Visirecord.dM.
            if (Visirecord.dM)
                docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >dM</td>
";

            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >Qи</td>
";
                if (Visirecord.Qc) docbody1 += @"                <td style =""border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >Qc</td>
";
            }


            docbody1 += @"         </tr>
";

            // The unit row repeats the value-column order of the plain header. The flag columns
            // are already covered by their rowspan.
            docbody1 += @"         <tr>
";
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[16 + n])
                        docbody1 += CreateTablebody0_value("м&sup3", 0, 2, 1, 1);
                }
                if (Visirecord.dV)
                    docbody1 += CreateTablebody0_value("м&sup3", 0, 2, 1, 1);
            }
            if (TCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[9 + n])
                        docbody1 += CreateTablebody0_value("°C", 0, 2, 1, 1);
                }
                if (Visirecord.dt)
                    docbody1 += CreateTablebody0_value("°C", 0, 2, 1, 1);
            }
            if (PCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[12 + n])
                        docbody1 += CreateTablebody0_value(shEd, 0, 2, 1, 1);
                }
            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecord.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value("т", 0, 2, 1, 1);
                }
                if (Visirecord.dM)
                    docbody1 += CreateTablebody0_value("т", 0, 2, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value(Que, 0, 2, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value(Que, 0, 2, 1, 1);
            }
            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value("ч", 0, 2, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value("ч", 0, 2, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value("ч", 0, 2, 1, 1);
            docbody1 += @"         </tr>
";

            return docbody1;
        }

        /// <summary>
        /// Row and total builder for the НС variant. Each data row has the value cells, then one
        /// "!"-or-blank flag cell per flag column, then the "*" column. The total row pads every
        /// flag column with a blank cell so the frame stays aligned.
        /// </summary>
        public string CreateMainTableBody_ns()
        {
            string docbody1 = "";
            docbody1 += @"
";
            RecordEx rtotal = new RecordEx();
            for (int i = 0; i < 3; i++)
            {
                rtotal.T[i] = 0;
                rtotal.P[i] = 0;
                rtotal.M[i] = 0;
                rtotal.V[i] = 0;
            }

            var firstval = Values.FirstOrDefault();
            if (firstval != null)
            {
                rtotal.isMKS = firstval.isMKS;
            }

            rtotal.dT = 0;
            foreach (RecordEx val in Values)
            {
                docbody1 += @"         <tr>
";
                docbody1 += CreateTablebody0_value1(val.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);

                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[16 + n])
                        {
                            val.sV[n] = val.setsVi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sV[n], 0, 1, 0, 1);
                            if (!val.sV[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.V[n] += val.V[n];
                                }
                        }
                    }
                    if (Visirecord.dV)
                    {
                        val.sdV = val.setdV();
                        docbody1 += CreateTablebody0_value1(val.sdV, 0, 1, 0, 1);
                        // dV and dM are summed here like in the plain variant, but the total row
                        // below formats them from the raw sums without dividing by a record count.
                        if (!val.isEmpty) rtotal.dV += val.dV;
                    }
                }

                if (TCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[9 + n])
                        {
                            val.st[n] = val.setsti_p(n);
                            docbody1 += CreateTablebody0_value1(val.st[n], 0, 1, 0, 1);
                            if (!val.st[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.T[n] += val.T[n];
                                }
                        }
                    }
                    if (Visirecord.dt)
                    {
                        val.sdt = val.setdt_p();
                        docbody1 += CreateTablebody0_value1(val.sdt, 0, 1, 0, 1);
                        if (!val.sdt.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.dT += val.dT;
                            }
                    }
                }
                if (PCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[12 + n])
                        {
                            val.sP[n] = val.setSPi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sP[n], 0, 1, 0, 1);
                            if (!val.sP[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.P[n] += val.P[n];
                                }
                        }
                    }
                }

                if (MCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[20 + n])
                        {
                            docbody1 += CreateTablebody0_value1(val.sM[n], 0, 1, 0, 1);
                            if (!val.sM[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.M[n] += val.M[n];
                                }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        val.sdm = val.setdm_p();
                        docbody1 += CreateTablebody0_value1(val.sdm, 0, 1, 0, 1);
                        if (!val.isEmpty) rtotal.dM += val.dM;
                    }
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        val.setQ_p();
                        docbody1 += CreateTablebody0_value1(val.sQ, 0, 1, 0, 1);
                        if (!val.sQ.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.Q += val.Q;
                            }
                    }
                    if (Visirecord.Qc)
                    {
                        val.setQc_p();
                        docbody1 += CreateTablebody0_value1(val.sQc, 0, 1, 0, 1);
                        if (!val.sQc.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.Qc += val.Qc;
                            }
                    }
                }



                if (Visirecord.Tnr)
                {
                    docbody1 += CreateTablebody0_value1(val.sTnr, 0, 1, 0, 1);
                    rtotal.Tnr += val.Tnr;
                }
                if (Visirecord.Tns)
                {
                    docbody1 += CreateTablebody0_value1(val.sTns, 0, 1, 0, 1);
                    rtotal.Tns += val.Tns;
                }
                if (Visirecord.Tos)
                {
                    docbody1 += CreateTablebody0_value(val.sTos, 0, 1, 0, 1);
                    rtotal.Tos += val.Tos;
                }

                // Flag cells follow the header's flag column order: V channels, t channels, dt, P
                // channels, dM, Qи, Qc. A "!" marks a set flag and "<br>" keeps an empty cell from
                // collapsing.
                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[16 + n])
                        {
                            docbody1 += CreateTablebody0_value(val.getVns(n) ? "!" : "<br>", 1, 1, 1, 1);
                        }
                    }
                }

                if (TCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[9 + n])
                        {
                            docbody1 += CreateTablebody0_value(val.gett_ns(n) ? "!" : "<br>", 1, 1, 1, 1);
                        }
                    }
                    if (Visirecord.dt)
                    {
                        docbody1 += CreateTablebody0_value(val.nsdt ? "!" : "<br>", 1, 1, 1, 1);
                    }
                }
                if (PCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[12 + n])
                        {
                            docbody1 += CreateTablebody0_value(val.getP_ns(n) ? "!" : "<br>", 1, 1, 1, 1);
                        }
                    }
                }
                if (Visirecord.dM)
                {
                    docbody1 += CreateTablebody0_value(val.dm_ns ? "!" : "<br>", 1, 1, 1, 1);
                }

                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        docbody1 += CreateTablebody0_value(val.Q_NS ? "!" : "<br>", 1, 1, 1, 1);
                    }
                    if (Visirecord.Qc)
                        docbody1 += CreateTablebody0_value(val.Qc_NS ? "!" : "<br>", 1, 1, 1, 1);
                }

                // Record-level "*" marker in the last column, with all borders drawn so it joins
                // the flag grid.
                docbody1 += CreateTablebody0_value(val.bNS ? "*" : "", 1, 1, 1, 2);
                docbody1 += @"         </tr>
";
            }

            docbody1 += @"         <tr>
";
            docbody1 += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        rtotal.sV[i] = rtotal.setsVi_p(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sV[i], 1, 2, 1, 1);
                    }
                }
                // No division here: the dV total cell shows the accumulated sum, and the same
                // holds for dM further down.
                if (Visirecord.dV)
                {
                    rtotal.sdV = rtotal.setdV();
                    docbody1 += CreateTablebody0_value1(rtotal.sdV, 1, 2, 1, 1);
                }

            }

            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        // Temperature and pressure means follow the plain variant: divide by rows
                        // that are not "---" and not empty, or print "---" when none qualify.
                        int count = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.st[i] = "---";
                        else
                        {
                            float dT2 = rtotal.T[i] / count;
                            rtotal.T[i] = dT2;
                            rtotal.st[i] = rtotal.setsti_p(i);
                        }
                        docbody1 += CreateTablebody0_value1(rtotal.st[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dt)
                {
                    int count = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (count == 0)
                        rtotal.sdt = "---";
                    else
                    {
                        float dT2 = rtotal.dT / count;
                        rtotal.dT = dT2;
                        rtotal.sdt = rtotal.setdt_p();
                    }
                    docbody1 += CreateTablebody0_value1(rtotal.sdt, 1, 2, 1, 1);

                }

            }

            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        int count = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.sP[i] = "---";
                        else
                        {
                            float dT2 = rtotal.P[i] / count;
                            rtotal.P[i] = dT2;
                            rtotal.sP[i] = rtotal.setSPi_p(i);
                        }
                        docbody1 += CreateTablebody0_value1(rtotal.sP[i], 1, 2, 1, 1);
                    }
                }
            }

            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        rtotal.sM[i] = rtotal.setsMi(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sM[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dM)
                {
                    rtotal.sdm = rtotal.setdm_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sdm, 1, 2, 1, 1);

                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    rtotal.setQ_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQ, 1, 2, 1, 1);
                }
                if (Visirecord.Qc)
                {

                    rtotal.setQc_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQc, 1, 2, 1, 1);
                }
            }

            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value(rtotal.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value(rtotal.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value(rtotal.sTos, 1, 2, 1, 1);

            // Blank total cells for the flag columns in the same order and under the same
            // conditions as the header's flag labels. Removing any of them shifts the closing cell
            // out of alignment.
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                    }
                }

            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                }

            }

            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                    }
                }
            }
            if (Visirecord.dM)
            {
                docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                }
                if (Visirecord.Qc)
                    docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
            }
           
            // Closing cell under the "*" column, with 2px right and bottom borders.
            docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 2);
            docbody1 += @"         </tr>
";
            return docbody1;
        }


        /// <summary>
        /// Streaming form of CreateMainTableBody_ns that appends to docname_2 every time j is a
        /// multiple of 10 and writes the rest with the total row at the end. It returns only that
        /// final fragment.
        /// </summary>
        public string CreateMainTableBody_ns(string docname_2)
        {
            string docbody1 = "";
            docbody1 += @"
";
            RecordEx rtotal = new RecordEx();
            for (int i = 0; i < 3; i++)
            {
                rtotal.T[i] = 0;
                rtotal.P[i] = 0;
                rtotal.M[i] = 0;
                rtotal.V[i] = 0;
            }

            var firstval = Values.FirstOrDefault();
            if (firstval != null)
            {
                rtotal.isMKS = firstval.isMKS;
            }

            rtotal.dT = 0;
            int j = 0;
            foreach (RecordEx val in Values)
            {
                docbody1 += @"         <tr>
";
                docbody1 += CreateTablebody0_value1(val.DT.ToString("dd.MM.yyyy HH"), 0, 1, 2, 1);

                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[16 + n])
                        {
                            val.sV[n] = val.setsVi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sV[n], 0, 1, 0, 1);
                            // Volumes and masses here check for null or whitespace, then "---",
                            // then isEmpty before summing. Q and Qc below check only "---", and
                            // time counters are summed unconditionally.
                            if (!string.IsNullOrWhiteSpace(val.sV[n]))
                                if (!val.sV[n].Contains("---")) if (!val.isEmpty)
                                    {
                                        rtotal.V[n] += val.V[n];
                                    }
                        }
                    }
                    if (Visirecord.dV)
                    {
                        val.sdV = val.setdV();
                        docbody1 += CreateTablebody0_value1(val.sdV, 0, 1, 0, 1);
                        if (!val.isEmpty)
                        {
                            rtotal.dV += val.dV;
                        }
                    }
                }

                if (TCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[9 + n])
                        {
                            val.st[n] = val.setsti_p(n);
                            docbody1 += CreateTablebody0_value1(val.st[n], 0, 1, 0, 1);
                            if (!val.st[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.T[n] += val.T[n];
                                }
                        }
                    }
                    if (Visirecord.dt)
                    {
                        val.sdt = val.setdt_p();
                        docbody1 += CreateTablebody0_value1(val.sdt, 0, 1, 0, 1);
                        if (!val.sdt.Contains("---")) if (!val.isEmpty)
                            {
                                rtotal.dT += val.dT;
                            }
                    }
                }
                if (PCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[12 + n])
                        {
                            val.sP[n] = val.setSPi_p(n);
                            docbody1 += CreateTablebody0_value1(val.sP[n], 0, 1, 0, 1);
                            if (!val.sP[n].Contains("---")) if (!val.isEmpty)
                                {
                                    rtotal.P[n] += val.P[n];
                                }
                        }
                    }
                }

                if (MCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[20 + n])
                        {
                            docbody1 += CreateTablebody0_value1(val.sM[n], 0, 1, 0, 1);
                            if (!string.IsNullOrWhiteSpace(val.sM[n]))
                                if (!val.sM[n].Contains("---")) if (!val.isEmpty)
                                    {
                                        rtotal.M[n] += val.M[n];
                                    }
                        }
                    }
                    if (Visirecord.dM)
                    {
                        val.sdm = val.setdm_p();
                        docbody1 += CreateTablebody0_value1(val.sdm, 0, 1, 0, 1);
                        if (!val.isEmpty)
                        {
                            rtotal.dM += val.dM;
                        }
                    }
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        val.setQ_p();
                        docbody1 += CreateTablebody0_value1(val.sQ, 0, 1, 0, 1);
                        if (!val.sQ.Contains("---"))
                        {
                            rtotal.Q += val.Q;
                        }
                    }
                    if (Visirecord.Qc)
                    {
                        val.setQc_p();
                        docbody1 += CreateTablebody0_value1(val.sQc, 0, 1, 0, 1);
                        if (!val.sQc.Contains("---"))
                        {
                            rtotal.Qc += val.Qc;
                        }
                    }
                }



                if (Visirecord.Tnr)
                {
                    docbody1 += CreateTablebody0_value1(val.sTnr, 0, 1, 0, 1);
                    rtotal.Tnr += val.Tnr;
                }
                if (Visirecord.Tns)
                {
                    docbody1 += CreateTablebody0_value1(val.sTns, 0, 1, 0, 1);
                    rtotal.Tns += val.Tns;
                }
                if (Visirecord.Tos)
                {
                    docbody1 += CreateTablebody0_value(val.sTos, 0, 1, 0, 1);
                    rtotal.Tos += val.Tos;
                }
                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[16 + n])
                        {
                            docbody1 += CreateTablebody0_value(val.getVns(n) ? "!" : "<br>", 1, 1, 1, 1);
                        }
                    }
                }

                if (TCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[9 + n])
                        {
                            docbody1 += CreateTablebody0_value(val.gett_ns(n) ? "!" : "<br>", 1, 1, 1, 1);
                        }
                    }
                    if (Visirecord.dt)
                    {
                        docbody1 += CreateTablebody0_value(val.nsdt ? "!" : "<br>", 1, 1, 1, 1);
                    }
                }
                if (PCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecord.flagsarray[12 + n])
                        {
                            docbody1 += CreateTablebody0_value(val.getP_ns(n) ? "!" : "<br>", 1, 1, 1, 1);
                        }
                    }
                }
                if (Visirecord.dM)
                {
                    docbody1 += CreateTablebody0_value(val.dm_ns ? "!" : "<br>", 1, 1, 1, 1);
                }

                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        docbody1 += CreateTablebody0_value(val.Q_NS ? "!" : "<br>", 1, 1, 1, 1);
                    }
                    if (Visirecord.Qc)
                        docbody1 += CreateTablebody0_value(val.Qc_NS ? "!" : "<br>", 1, 1, 1, 1);
                }
                docbody1 += CreateTablebody0_value(val.bNS ? "*" : "", 1, 1, 1, 2);
                docbody1 += @"         </tr>
";
                // Same batching as the plain streaming body: the first row is written alone, then
                // ten rows per write.
                if (j % 10 == 0)
                {
                    File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
                    docbody1 = "";
                }
                j++;
            }
            docbody1 += @"         <tr>
";
            docbody1 += CreateTablebody0_value1("Итого/Средн", 1, 2, 2, 1);
            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        rtotal.sV[i] = rtotal.setsVi_p(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sV[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dV)
                {
                    rtotal.sdV = rtotal.setdV();
                    docbody1 += CreateTablebody0_value1(rtotal.sdV, 1, 2, 1, 1);
                }

            }

            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        int count = Values.Where(it => !it.st[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.st[i] = "---";
                        else
                        {
                            float dT2 = rtotal.T[i] / count;
                            rtotal.T[i] = dT2;
                            rtotal.st[i] = rtotal.setsti_p(i);
                        }
                        docbody1 += CreateTablebody0_value1(rtotal.st[i], 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    int count = Values.Where(it => !it.sdt.Contains("---") && !it.isEmpty).Count();
                    if (count == 0)
                        rtotal.sdt = "---";
                    else
                    {
                        float dT2 = rtotal.dT / count;
                        rtotal.dT = dT2;
                        rtotal.sdt = rtotal.setdt_p();
                    }
                    docbody1 += CreateTablebody0_value1(rtotal.sdt, 1, 2, 1, 1);

                }
            }

            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        int count = Values.Where(it => !it.sP[i].Contains("---") && !it.isEmpty).Count();
                        if (count == 0)
                            rtotal.sP[i] = "---";
                        else
                        {
                            float dT2 = rtotal.P[i] / count;
                            rtotal.P[i] = dT2;
                            rtotal.sP[i] = rtotal.setSPi_p(i);
                        }
                        docbody1 += CreateTablebody0_value1(rtotal.sP[i], 1, 2, 1, 1);
                    }
                }
            }

            if (MCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[20 + i])
                    {
                        rtotal.sM[i] = rtotal.setsMi(i);
                        docbody1 += CreateTablebody0_value1(rtotal.sM[i], 1, 2, 1, 1);

                    }
                }
                if (Visirecord.dM)
                {
                    rtotal.sdm = rtotal.setdm_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sdm, 1, 2, 1, 1);

                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    rtotal.setQ_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQ, 1, 2, 1, 1);
                }
                if (Visirecord.Qc)
                {

                    rtotal.setQc_p();
                    docbody1 += CreateTablebody0_value1(rtotal.sQc, 1, 2, 1, 1);
                }
            }

            if (Visirecord.Tnr)
                docbody1 += CreateTablebody0_value(rtotal.sTnr, 1, 2, 1, 1);
            if (Visirecord.Tns)
                docbody1 += CreateTablebody0_value(rtotal.sTns, 1, 2, 1, 1);
            if (Visirecord.Tos)
                docbody1 += CreateTablebody0_value(rtotal.sTos, 1, 2, 1, 1);

            if (VCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[16 + i])
                    {
                        docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                    }
                }

            }
            if (TCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[9 + i])
                    {
                        docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                    }
                }
                if (Visirecord.dt)
                {
                    docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                }

            }

            if (PCount > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Visirecord.flagsarray[12 + i])
                    {
                        docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                    }
                }
            }
            if (Visirecord.dM)
            {
                docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                {
                    docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
                }
                if (Visirecord.Qc)
                    docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 1);
            }
          
            docbody1 += CreateTablebody0_value("<br>", 1, 2, 1, 2);
            docbody1 += @"         </tr>
";
            // Writes the remaining rows and the total row. table1_Bottom and the footer are
            // appended by the caller.
            File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
            return docbody1;
        }


        /// <summary>
        /// Two-row header for the result tables. It has a date column, the V and M columns selected
        /// by Visirecordr, the Q columns selected by Visirecord, and a fixed set of eight time
        /// counter columns.
        /// </summary>
        private string CreateResultTableheader()
        {

            string Que = DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "Гкал" : "ГДж";

            string docbody1 = "";
            docbody1 += @"			<table style=""font-family: 'Times New Roman'; font-size: 10pt; ""width=""100 %"" cellspacing=""0"" cellpadding=""0"" align=""center"">
				  			<tbody>
           <tr>
";

            docbody1 += @"                <td style =""border-top: 2px solid #000000; border-bottom: 2px solid #000000; border-left: 2px solid #000000; border-right: 1px solid #000000"" rowspan=2 align=""center"" valign=middle >Дата и время</td>
";
            // The group gates use VCount and MCount, which are computed from Visirecord, while
            // each column inside them follows Visirecordr.flagsarray.
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[16 + n])
                        docbody1 += CreateTablebody0_value("V" + (n + 1).ToString(), 1, 0, 1, 1);
                }
            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value("M" + (n + 1).ToString(), 1, 0, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value("Qи", 1, 0, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value("Qc", 1, 0, 1, 1);
            }
            // The eight time columns are emitted unconditionally, in the order Трб, Тфо, Тmn, Tmх,
            // Tdt, Тэп, Тнш, Tос. The body methods print sfTnr, sfTfun, sfTmin, sfTmax, sfTdt,
            // sfTpwr, sfTns and sfTos in that same order.
            docbody1 += CreateTablebody0_value("Трб", 1, 0, 1, 1);
            docbody1 += CreateTablebody0_value("Тфо", 1, 0, 1, 1);
            docbody1 += CreateTablebody0_value("Тmn", 1, 0, 1, 1);
            docbody1 += CreateTablebody0_value("Tmх", 1, 0, 1, 1);

            docbody1 += CreateTablebody0_value("Tdt", 1, 0, 1, 1);
            docbody1 += CreateTablebody0_value("Тэп", 1, 0, 1, 1);
            docbody1 += CreateTablebody0_value("Тнш", 1, 0, 1, 1);
            docbody1 += CreateTablebody0_value("Tос", 1, 0, 1, 2);
            docbody1 += @"         </tr>
";

            docbody1 += @"         <tr>
";
            for (int n = 0; n < 3; n++)
            {
                if (Visirecordr.flagsarray[16 + n])
                    docbody1 += CreateTablebody0_value("м&sup3", 0, 1, 1, 1);
            }
            for (int n = 0; n < 3; n++)
            {
                if (Visirecordr.flagsarray[20 + n])
                    docbody1 += CreateTablebody0_value("т", 0, 1, 1, 1);
            }
            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value(Que, 0, 1, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value(Que, 0, 1, 1, 1);
            }


            // Seven hour-unit cells from the loop plus the one after it make eight, one per time
            // column. The last one carries the 2px right border.
            for (int n = 0; n < 7; n++)
                docbody1 += CreateTablebody0_value("ч", 0, 1, 1, 1);
            docbody1 += CreateTablebody0_value("ч", 0, 1, 1, 2);
            docbody1 += @"         </tr>
";

            return docbody1;
        }

        /// <summary>
        /// Renders the start, end and difference list built by tableresult1Create. It requires
        /// exactly the layout start at index 0, end at index 1 and difference at index 2, and
        /// indexes val[0] to val[2] without checks.
        /// </summary>
        private string CreateResultTablebody(List<ResultRecordEx> val)
        {
            string docbody1 = "";
            // The start and end rows print blank cells for a record marked isEmpty, so a missing
            // reading shows as empty rather than as zeros. The date is printed in every case.
            for (int i = 0; i < 2; i++)
            {
                docbody1 += @"           <tr>
";
                docbody1 += CreateTablebody0_value1(val[i].DT.ToString("dd.MM.yyyy"), 1, 0, 2, 1);
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[16 + n])
                    {
                        docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sV[n], 1, 0, 1, 1);
                    }
                }
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sM[n], 1, 0, 1, 1);
                }

                if (QCount > 0)
                {
                    if (Visirecord.Q) docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sdQ, 1, 0, 1, 1);
                    if (Visirecord.Qc) docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sdQc, 1, 0, 1, 1);
                }
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTnr, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTfun, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTmin, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTmax, 1, 0, 1, 1);

                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTdt, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTpwr, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTns, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value1(val[i].isEmpty ? "" : val[i].sfTos, 1, 0, 1, 2);
                docbody1 += @"         </tr>
";
            }
            // Index 2 is the difference record. Its row is labelled "Итого" and is printed without
            // the isEmpty blanking, with 2px top and bottom borders.
            int n1 = 2;
            docbody1 += @"           <tr>
";
            docbody1 += CreateTablebody0_value("Итого", 2, 2, 2, 1);
            for (int n = 0; n < 3; n++)
            {
                if (Visirecordr.flagsarray[16 + n])
                {
                    docbody1 += CreateTablebody0_value1(val[n1].sV[n], 2, 2, 1, 1);
                }
            }
            for (int n = 0; n < 3; n++)
            {
                if (Visirecordr.flagsarray[20 + n])
                    docbody1 += CreateTablebody0_value1(val[n1].sM[n], 2, 2, 1, 1);
            }

            if (QCount > 0)
            {
                if (Visirecord.Q) docbody1 += CreateTablebody0_value1(val[n1].sdQ, 2, 2, 1, 1);
                if (Visirecord.Qc) docbody1 += CreateTablebody0_value1(val[n1].sdQc, 2, 2, 1, 1);
            }
            docbody1 += CreateTablebody0_value1(val[n1].sfTnr, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value1(val[n1].sfTfun, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value1(val[n1].sfTmin, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value1(val[n1].sfTmax, 2, 2, 1, 1);

            docbody1 += CreateTablebody0_value1(val[n1].sfTdt, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value1(val[n1].sfTpwr, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value1(val[n1].sfTns, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value1(val[n1].sfTos, 2, 2, 1, 2);
            docbody1 += @"         </tr>
";

            return docbody1;
        }

        /// <summary>
        /// Lists every ResultVlues entry except the last as a normal row and the last as a framed
        /// closing row. V, M, Q and Qc are printed from their numbers in F3 format. The list must
        /// hold at least one record, since val[Count - 1] is read without a check.
        /// </summary>
        private string CreateResultTablebody1(List<ResultRecordEx> val)
        {
            string docbody1 = "";
            for (int i = 0; i < val.Count - 1; i++)
            {
                docbody1 += @"           <tr>
";
                docbody1 += CreateTablebody0_value1(val[i].DT.ToString("dd.MM.yyyy"), 1, 0, 2, 1);
                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecordr.flagsarray[16 + n])
                        {
                            docbody1 += CreateTablebody0_value1(val[i].V[n].ToString("F3"), 1, 0, 1, 1);
                        }
                    }
                }
                if (MCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecordr.flagsarray[20 + n])
                            docbody1 += CreateTablebody0_value1(val[i].M[n].ToString("F3"), 1, 0, 1, 1);
                    }
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        docbody1 += CreateTablebody0_value1(val[i].Q.ToString("F3"), 1, 0, 1, 1);
                    }
                    if (Visirecord.Qc)
                    {
                        docbody1 += CreateTablebody0_value1(val[i].Qc.ToString("F3"), 1, 0, 1, 1);
                    }
                }
                docbody1 += CreateTablebody0_value(val[i].sfTnr, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTfun, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTmin, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTmax, 1, 0, 1, 1);

                docbody1 += CreateTablebody0_value(val[i].sfTdt, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTpwr, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTns, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTos, 1, 0, 1, 2);
                docbody1 += @"         </tr>
";
            }
            // The last element is treated as the closing row with its own date. With 5 records,
            // indexes 0–3 are body rows and index 4 is the closing row.
            int n1 = val.Count - 1;
            docbody1 += @"           <tr>
";
            docbody1 += CreateTablebody0_value1(val[n1].DT.ToString("dd.MM.yyyy"), 2, 2, 2, 1);
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[16 + n])
                    {
                        // The volume of the closing row is rounded to three decimals with
                        // Math.Round before being formatted with F3.
                        docbody1 += CreateTablebody0_value1(Math.Round(val[n1].V[n], 3).ToString("F3"), 2, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value1(val[n1].M[n].ToString("F3"), 2, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                    docbody1 += CreateTablebody0_value1(val[n1].Q.ToString("F3"), 2, 2, 1, 1);
                if (Visirecord.Qc)
                    docbody1 += CreateTablebody0_value1(val[n1].Qc.ToString("F3"), 2, 2, 1, 1);
            }

            docbody1 += CreateTablebody0_value(val[n1].sfTnr, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTfun, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTmin, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTmax, 2, 2, 1, 1);

            docbody1 += CreateTablebody0_value(val[n1].sfTdt, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTpwr, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTns, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTos, 2, 2, 1, 2);
            docbody1 += @"         </tr>
";

            return docbody1;
        }


        /// <summary>
        /// Streaming version of the result list used by DocCreator_4. Body rows print the stored
        /// sV, sM, sdQ and sdQc strings, while the closing row prints numeric V and M in F3 and the
        /// sdQ and sdQc strings for energy.
        /// </summary>
        private string CreateResultTablebody1_2(List<ResultRecordEx> val, string docname_2)
        {
            string docbody1 = "";
            for (int i = 0; i < val.Count - 1; i++)
            {
                docbody1 += @"           <tr>
";
                docbody1 += CreateTablebody0_value1(val[i].DT.ToString("dd.MM.yyyy"), 1, 0, 2, 1);
                if (VCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecordr.flagsarray[16 + n])
                        {
                            docbody1 += CreateTablebody0_value1(val[i].sV[n], 1, 0, 1, 1);
                        }
                    }
                }
                if (MCount > 0)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        if (Visirecordr.flagsarray[20 + n])
                            docbody1 += CreateTablebody0_value1(val[i].sM[n], 1, 0, 1, 1);
                    }
                }
                if (QCount > 0)
                {
                    if (Visirecord.Q)
                    {
                        docbody1 += CreateTablebody0_value1(val[i].sdQ, 1, 0, 1, 1);
                    }
                    if (Visirecord.Qc)
                    {
                        docbody1 += CreateTablebody0_value1(val[i].sdQc, 1, 0, 1, 1);
                    }

                }
                docbody1 += CreateTablebody0_value(val[i].sfTnr, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTfun, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTmin, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTmax, 1, 0, 1, 1);

                docbody1 += CreateTablebody0_value(val[i].sfTdt, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTpwr, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTns, 1, 0, 1, 1);
                docbody1 += CreateTablebody0_value(val[i].sfTos, 1, 0, 1, 2);
                docbody1 += @"         </tr>
";
                // Writes to the file when i is 0, 10, 20 and so on, so the first body row goes out
                // alone and then batches of ten. The remainder and the closing row are written at
                // the end.
                if (i % 10 == 0)
                {
                    File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
                    docbody1 = "";
                }
            }
            int n1 = val.Count - 1;
            docbody1 += @"           <tr>
";
            docbody1 += CreateTablebody0_value1(val[n1].DT.ToString("dd.MM.yyyy"), 2, 2, 2, 1);
            if (VCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[16 + n])
                    {
                        docbody1 += CreateTablebody0_value1(Math.Round(val[n1].V[n], 3).ToString("F3"), 2, 2, 1, 1);
                    }
                }
            }
            if (MCount > 0)
            {
                for (int n = 0; n < 3; n++)
                {
                    if (Visirecordr.flagsarray[20 + n])
                        docbody1 += CreateTablebody0_value1(val[n1].M[n].ToString("F3"), 2, 2, 1, 1);
                }
            }
            if (QCount > 0)
            {
                if (Visirecord.Q)
                    docbody1 += CreateTablebody0_value1(val[n1].sdQ, 2, 2, 1, 1);
                if (Visirecord.Qc)
                    docbody1 += CreateTablebody0_value1(val[n1].sdQc, 2, 2, 1, 1);
            }

            docbody1 += CreateTablebody0_value(val[n1].sfTnr, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTfun, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTmin, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTmax, 2, 2, 1, 1);

            docbody1 += CreateTablebody0_value(val[n1].sfTdt, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTpwr, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTns, 2, 2, 1, 1);
            docbody1 += CreateTablebody0_value(val[n1].sfTos, 2, 2, 1, 2);
            docbody1 += @"         </tr>
";

            // Final append of the remaining rows and the closing row. DocCreator_4 appends the
            // footer right after this call.
            File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
            return docbody1;
        }


        /// <summary>
        /// Sets volume channel i of the difference record from the start and end readings. Both
        /// strings empty gives an empty cell. If one string is empty, the other string is copied as
        /// it is. If both are present, V[i] becomes dlast − dfirst, shown in F3.
        /// </summary>
        private ResultRecordEx setsV(ResultRecordEx curres, string last, string first, int i, double dlast, double dfirst)
        {
            // With first "100.000" and last "112.500" and numeric values 100 and 112.5, the last
            // branch stores 12.5 and shows "12.500". With first "" the cell simply shows
            // "112.500".
            if (string.IsNullOrEmpty(last) && string.IsNullOrEmpty(first)) curres.sV[i] = "";
            else
                if (string.IsNullOrEmpty(last) || string.IsNullOrEmpty(first))
                {
                    if (string.IsNullOrEmpty(last)) curres.sV[i] = first;
                    else if (string.IsNullOrEmpty(first)) curres.sV[i] = last;
                }
                else
                {
                    curres.V[i] = dlast - dfirst;
                    curres.sV[i] = curres.V[i].ToString("F3");
                }
            return curres;
        }


        /// <summary>
        /// Mass counterpart of setsV, with the same three cases, writing to M[i] and sM[i].
        /// </summary>
        private ResultRecordEx setsM(ResultRecordEx curres, string last, string first, int i, double dlast, double dfirst)
        {
            if (string.IsNullOrEmpty(last) && string.IsNullOrEmpty(first)) curres.sM[i] = "";
            else
                if (string.IsNullOrEmpty(last) || string.IsNullOrEmpty(first))
                {
                    if (string.IsNullOrEmpty(last)) curres.sM[i] = first;
                    else if (string.IsNullOrEmpty(first)) curres.sM[i] = last;
                }
                else
                {
                    curres.M[i] = dlast - dfirst;
                    curres.sM[i] = curres.M[i].ToString("F3");
                }
            return curres;
        }



        /// <summary>
        /// Builds the start, end and difference table of the daily report. Records are ordered by
        /// DT first, so the earliest and latest readings are used whatever the input order.
        /// With no summary records only the table header is written.
        /// </summary>
        private string tableresult1Create()
        {
            TimeSpan MaxTime = new TimeSpan(1, 23, 0, 0);
            TimeSpan MinTime = new TimeSpan();

            // Collects the three records that CreateResultTablebody expects, in the order start,
            // end, difference. It stays empty when there are no summary records.
            List<ResultRecordEx> str = new List<ResultRecordEx>();
            if (ResultVlues.Count() > 0)
            {
                List<ResultRecordEx> itemstmp = ResultVlues.OrderBy(it => it.DT).ToList();
                List<RecordEx> curVals = Values.OrderBy(it => it.DT).ToList();

                // Set_sV and Set_sM are applied to the earliest and latest records to refresh
                // their display strings before setsV and setsM compare those strings.
                ResultRecordEx first = itemstmp.FirstOrDefault();
                first = ConvertToSettings.Set_sV(first);
                first = ConvertToSettings.Set_sM(first);

                ResultRecordEx last = itemstmp.LastOrDefault();
                last = ConvertToSettings.Set_sV(last);
                last = ConvertToSettings.Set_sM(last);

                str.Add(first);
                str.Add(last);

                // The difference record starts as a copy built from the end record and takes its
                // unit flag from it. The fields below are then replaced by end − start values.
                ResultRecordEx dif = new ResultRecordEx(last);
                dif.isMKS = last.isMKS;

                // Time counters are differenced directly as numbers. For example, a start Tnr of
                // 100 and an end Tnr of 124 give 24.
                dif.Tnr = last.Tnr - first.Tnr;
                dif.Tos = last.Tos - first.Tos;
                dif.Tns = last.Tns - first.Tns;

                dif.Tfun = last.Tfun - first.Tfun;
                dif.Tmin = last.Tmin - first.Tmin;
                dif.Tmax = last.Tmax - first.Tmax;
                dif.Tdt = last.Tdt - first.Tdt;

                dif.Tpwr = last.Tpwr - first.Tpwr;

                dif.Q = last.Q - first.Q;
                dif.Qc = last.Qc - first.Qc;

                // Volumes and masses go through setsV and setsM so that a missing reading on
                // either side shows the other side's string instead of a wrong difference.
                for (int n = 0; n < 3; n++)
                {
                    dif = setsV(dif, last.sV[n], first.sV[n], n, last.V[n], first.V[n]);
                    dif = setsM(dif, last.sM[n], first.sM[n], n, last.M[n], first.M[n]);
                }

                // Called after all fields are set so that the difference record refreshes its
                // unit-dependent data before rendering.
                dif.OnisMKSUpdate();

                str.Add(dif);
            }



            string socbody1 = "";
            // Closes the div left open by the main report section, then prints the heading with
            // the one-based heat input number.
            socbody1 += @"</div><br><div>";
            socbody1 += @"       Итоговое потребление ТВ" + (TVNum + 1).ToString() + " на начало и конец периода:\n";

            socbody1 += CreateResultTableheader();
            socbody1 += @"         <tr>
";
            // With no summary records the table keeps only its header rows before table1_Bottom
            // closes it.
            if (str.Count > 0) socbody1 += CreateResultTablebody(str);
            socbody1 += table1_Bottom;


            return socbody1;
        }

        /// <summary>
        /// Hourly report written straight to docname_2. It overwrites the file with the page head,
        /// appends the table header, lets the body method append rows in batches, then appends the
        /// table end and the footer. It returns just that last fragment, not the whole page.
        /// </summary>
        public string DocCreator_1(string docname_2)
        {
            // Both databases are flattened first because CreateParamTblix and the tables read the
            // per-database buffers.
            update(0);
            update(1);
            // The counts must be set before any table header or body is built, since both use them
            // to include or skip whole column groups.
            VCount = calulatepramcount(16);
            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            if (Visirecord.Q) QCount++;
            if (Visirecord.Qc) QCount++;
            // Page head: base fragments, an open maintext div that Createtitle3 closes, the
            // year-check script, the subscriber table, the device line and the parameter block.
            string docbody = docstart + dochead + docbody1 + @"<div  class=""maintext"">" + Createtitle2("ОТЧЕТ О ЧАСОВЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ") + this.Createtitle3() + SCRIPT() +
                "<br>" + table1heder2(600) + this.table1body() + table1_Bottom +
                this.text1() + CreateParamTblix();
            // WriteAllText replaces any existing file, so every later write here and in the body
            // methods appends to a fresh file.
            File.WriteAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            // Type_Rep 0 selects the header and body with НС flag columns, and any other value
            // selects the plain pair. The header and body must come from the same pair or the
            // columns misalign.
            docbody = DevSystemSettingsBuffer.Type_Rep == 0 ? CreateMainTableheader_ns() : CreateMainTableheader();
            File.AppendAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            if (DevSystemSettingsBuffer.Type_Rep == 0)
                CreateMainTableBody_ns(docname_2);
            else
                CreateMainTableBody(docname_2);
            // The streaming body has already written the total row, so only the table end and the
            // footer remain.
            docbody = table1_Bottom +
                 docottom;
            File.AppendAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            return docbody;
        }
        /// <summary>
        /// In-memory hourly report. It builds the same page as the streaming overload but returns
        /// the whole HTML string and writes nothing.
        /// </summary>
        public string DocCreator_1()
        {
            update(0);
            update(1);
            VCount = calulatepramcount(16);
            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            if (Visirecord.Q) QCount++;
            if (Visirecord.Qc) QCount++;
            // Header and body are chosen as one matched pair by Type_Rep, as in the streaming
            // overload, and joined into one string.
            string docbody = docstart + dochead + docbody1 + @"<div  class=""maintext"">" + Createtitle2("ОТЧЕТ О ЧАСОВЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ") + this.Createtitle3() + SCRIPT() + 
                "<br>" + table1heder2(600) + this.table1body() + table1_Bottom + 
                this.text1() + CreateParamTblix() + 
                (DevSystemSettingsBuffer.Type_Rep == 0 ? CreateMainTableheader_ns() + CreateMainTableBody_ns() : CreateMainTableheader() + CreateMainTableBody()) + 
                table1_Bottom 
                 + docottom;
            return docbody;
        }


        /// <summary>
        /// Builds an inline script that warns in the browser when the report year differs from the
        /// current year.
        /// </summary>
        public string SCRIPT() {

            string docbody = "";
            docbody += @"<script>

";
// The current date is formatted with the viewer's browser locale, and its last four characters are
// compared below.
docbody += @"let date = (new Date()).toLocaleDateString();

";
docbody += @"id= 'Test2';

";
docbody += @"var elements = document.getElementById(id).childNodes;

";
// Reads the text of the third child node of the element with id Test2 and takes its last four
// characters. That element must exist in the page with at least three child nodes, or the script
// fails before the comparison.
docbody += @"let date1=elements[2].textContent;

";
docbody += @"let str1 = date.substr(-4, 4);

";
docbody += @"let str2 = date1.substr(-4, 4);

";
// A mismatch of the two four-character tails shows the alert warning that the report does not
// carry the current year.
docbody += @"if(str1!=str2)

";
docbody += @" alert(""Внимание! В отчёте указан не текущий год."");

";
docbody += @"</script> 

";
            return docbody;
        }
        /// <summary>
        /// Daily report written to docname_2, in the same sequence as the hourly streaming report.
        /// It uses the date-only title and adds the start, end and difference table from
        /// tableresult1Create after the main table.
        /// </summary>
        public string DocCreator_2(string docname_2)
        {
            update(0);
            update(1);
            VCount = calulatepramcount(16);
            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            if (Visirecord.Q) QCount++;
            if (Visirecord.Qc) QCount++;
            string docbody = docstart + dochead + docbody1 + @"<div class=""maintext"">" + Createtitle2("ОТЧЕТ О СУТОЧНЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ") + this.Createtitle4() + SCRIPT() +
                "<br>" + table1heder2(600) + this.table1body() + table1_Bottom +
                this.text1() + CreateParamTblix();
            File.WriteAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            docbody = DevSystemSettingsBuffer.Type_Rep == 0 ? CreateMainTableheader_ns() : CreateMainTableheader();
            File.AppendAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            if (DevSystemSettingsBuffer.Type_Rep == 0)
                CreateMainTableBody_ns(docname_2);
            else
                CreateMainTableBody(docname_2);
            // tableresult1Create begins with "</div>", which closes the section left open before
            // the main table, and opens its own div for the result table.
            docbody = table1_Bottom + tableresult1Create() +
                 docottom;
            File.AppendAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            return docbody;
        }

        /// <summary>
        /// In-memory monthly report. It matches the hourly in-memory one except for its title and
        /// the date-only period line.
        /// </summary>
        public string DocCreator_3()
        {
            update(0);
            update(1);
            VCount = calulatepramcount(16);
            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            if (Visirecord.Q) QCount++;
            if (Visirecord.Qc) QCount++;
            string docbody = docstart + dochead + docbody1 + @"<div class=""maintext"">" + Createtitle2("ОТЧЕТ О МЕСЯЧНЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ") + this.Createtitle4() + SCRIPT() +
                "<br>" + table1heder2(600) + this.table1body() + table1_Bottom +
                this.text1() + CreateParamTblix() +
                (DevSystemSettingsBuffer.Type_Rep == 0 ? CreateMainTableheader_ns() + CreateMainTableBody_ns() : CreateMainTableheader() + CreateMainTableBody()) +
                table1_Bottom
                 + docottom;
            return docbody;
        }
        /// <summary>
        /// Monthly report streamed to docname_2 with the same write, append, body and footer
        /// sequence as the hourly streaming report.
        /// </summary>
        public string DocCreator_3(string docname_2)
        {
            update(0);
            update(1);
            VCount = calulatepramcount(16);

            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            if (Visirecord.Q) QCount++;
            if (Visirecord.Qc) QCount++;
            string docbody = docstart + dochead + docbody1 + @"<div class=""maintext"">" + Createtitle2("ОТЧЕТ О МЕСЯЧНЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ") + this.Createtitle4() + SCRIPT() +
               "<br>" + table1heder2(600) + this.table1body() + table1_Bottom +
               this.text1() + CreateParamTblix();
            File.WriteAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            docbody = DevSystemSettingsBuffer.Type_Rep == 0 ? CreateMainTableheader_ns() : CreateMainTableheader();
            File.AppendAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            if (DevSystemSettingsBuffer.Type_Rep == 0)
                CreateMainTableBody_ns(docname_2);
            else
                CreateMainTableBody(docname_2);
            docbody = table1_Bottom +
                 docottom;
            File.AppendAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            return docbody;
        }


        /// <summary>
        /// Totals report over ResultVlues, streamed to docname_2. The main record table is replaced
        /// by the result list rendered by CreateResultTablebody1_2. It returns the page head and
        /// result header, not the whole file.
        /// </summary>
        internal string DocCreator_4(string docname_2)
        {
            update(0);
            update(1);
            VCount = calulatepramcount(16);
            TCount = calulatepramcount(9);
            PCount = calulatepramcount(12);
            MCount = calulatepramcount(20);
            QCount = 0;
            if (Visirecord.Q) QCount++;
            if (Visirecord.Qc) QCount++;
            string docbody = docstart + dochead + docbody1 + @"<div class=""maintext"">" + Createtitle2("ОТЧЕТ ОБ ИТОГОВЫХ ПАРАМЕТРАХ ТЕПЛОСНАБЖЕНИЯ") + Createtitle5() + SCRIPT() +
                "<br>" + table1heder2(600) + this.table1body() + table1_Bottom +
                this.text1() + CreateParamTblix() + "</div><br>";
            // The result table header is placed in a new div and written together with the head,
            // because the result body method only appends.
            docbody += @"<div>" + CreateResultTableheader();
            File.WriteAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            // Writes the body rows and the closing row of ResultVlues. The list must not be empty,
            // since its last element is read as the closing row.
            this.CreateResultTablebody1_2(ResultVlues, docname_2);
            File.AppendAllText(docname_2, docottom, Encoding.GetEncoding(1251));
            return docbody;
        }

        /// <summary>
        /// Shared footer with signature and date placeholders for both parties and a small-print
        /// line from GetName. Because a field initializer cannot call instance members, GetName has
        /// to be static. It is evaluated once, when the object is created.
        /// </summary>
        string docottom = @"            </div>
       <div>
        <center>
          <table width=""100%"" cellpadding=""0"" cellspacing=""0"">
            <col width=""44*""/>
            <col width=""86*""/>
            <col width=""44*""/>
            <col width=""82*""/>
            <tr>
              <td width=""17%"" style=""border: none; padding: 0cm"" align=""left""> <font style=""font-family: 'Times New Roman'; font-size: 10pt;"">
Представитель абонента</font>
              </td>
              <td width=""34%"" style=""border: none; padding: 0cm""></td>
              <td width=""17%"" style=""border: none; padding: 0cm"" align=""left""> <font style=""font-family: 'Times New Roman'; font-size: 10pt;"">
Представитель РСО</font>
              </td>
              <td width=""32%"" style=""border: none; padding: 0cm""></td>
            </tr>
            <tr>
              <td width=""17%"" style=""border: none; padding: 0cm"" align=""left""><font style=""font-family: 'Times New Roman'; font-size: 10pt;"">
Дата</font>
              </td>
              <td width=""34%"" style=""border: none; padding: 0cm"" align=""left""><font style=""font-family: 'Times New Roman'; font-size: 10pt;"">
Подпись</font>
              </td>
              <td width=""17%"" style=""border: none; padding: 0cm"" align=""left""><font style=""font-family: 'Times New Roman'; font-size: 10pt;"">
Дата</font>
              </td>
              <td width=""32%"" style=""border: none; padding: 0cm"" align=""left""><font style=""font-family: 'Times New Roman'; font-size: 10pt;"">
Подпись</font>
              </td>
            </tr>
            <tr>
              <td colspan=""4"" width=""100%"" style=""border: none; padding: 0cm"" align=""left"">
                <font style=""font-family: 'Times New Roman'; font-size: 7pt;"" font size=""1"" >
                " + GetName() + @" </font>
              </td>
            </tr>
          </table>
        </center>
         </div>
</body>
</html>";
    }
}
