/*
 * Builds one HTML report of a device's settings as a single string: a title block, a table of
 * system settings, a table of per-TV settings and a table of per-IK settings, then a signature
 * footer. The caller fills the public buffer fields first and then calls DocCreator_1.
 * DocCreator_1 first rewrites the IK arrays of both DB buffers through update, then concatenates
 * the pieces in page order. When Type_DB is nonzero, the TV and IK tables show DB1 and DB2 side by
 * side; otherwise they show only the set chosen by CurrentDB. Small switch helpers turn numeric
 * codes into Russian labels, and some of them also branch on the TreeCode of the shared AppContext
 * singleton.
 */
using System;
using DalriLin.Unit;
using DalriLin.Common;
using System.Linq;
using System.Linq;
using SelbeMex.Common.Shem_TREE;
using Unversal.Interfaces;
using Termostat.units;




namespace SelbeMex.units
{
	/// <summary>
	/// Report builder that reads its data from the public buffer fields below and from the
	/// AppContext singleton. The page scaffolding strings it concatenates (docstart, dochead,
	/// docbody0, docbody1, doctitle2, table1heder0, table1_Bottom) and Createtitle2 come from
	/// DocCreatorBase.
	/// </summary>
	public class DocCreator1 : DocCreatorBase
	{
		/// <summary>
		/// System-level settings read by almost every table method, so it must be set before
		/// DocCreator_1 runs. Its Type_DB and CurrentDB fields decide which DB columns the TV and
		/// IK tables print.
		/// </summary>
		public DevSystemSettings DevSystemSettingsBuffer;
		/// <summary>
		/// Settings for DB1. The code indexes three TV entries in lTVs and five IK entries (0 to 4)
		/// in lIKs. update(0) overwrites lIKs from the TVs' TVIKs before the report is built.
		/// </summary>
		public lDBSettings_print DB1Buffer;
		/// <summary>
		/// Settings for DB2, laid out like DB1Buffer. update(1) rewrites its lIKs on every
		/// DocCreator_1 call, even when only DB1 is printed.
		/// </summary>
		public lDBSettings_print DB2Buffer;
        /// <summary>
        /// Optional identity data for the title line. When it is null, Createtitle3 prints fill-in
        /// lines for the software version and the software CRC.
        /// </summary>
        public DevID DevIdBuffer;
        /// <summary>
        /// Temperature-control label through convertthree: codes 0, 1 and 2 get labels, and any
        /// other code prints as digits, so 7 gives "7".
        /// </summary>
        private string convertt(uint value)
        {
            return convertthree(value, "Счёт отм.", "Счёт ост.", "C подст.");
        }

        /// <summary>
        /// Energy-control label through convertfour for codes 0 to 3. The order differs from
        /// convertdt: here code 1 is "Без подст." and code 2 is "С подст.", while in convertdt code
        /// 0 is "Без подст." and code 1 is "C подст.".
        /// </summary>
        private string convertq(uint value)
        {
            return convertfour(value, "Нет", "Без подст.", "С подст.", "Счёт отм.");
        }

        /// <summary>
        /// Volume-control labels for codes 0 to 5, used for the cnt_V row of the IK table; any
        /// other code, such as 9, prints as its decimal digits.
        /// </summary>
        private string ConvertConrtV(uint value)
        {
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подст.1";
                case 2:
                    return "Без подст.2";
                case 3:
                    return "С подст.";
                case 4:
                    return "С подст. и U";
                case 5:
                    return "Счёт отм.";
            }
            // Codes outside the switch fall through to here and stay visible as numbers rather
            // than turning into a blank cell.
            return value.ToString();


        }
        /// <summary>
        /// Two-way label: 0 gives res1, 1 gives res2, and any other value gives its digits. A stray
        /// 2 therefore shows up as "2" instead of being folded into either label.
        /// </summary>
        private string convertifbinary(uint value, string res1, string res2)
        {
            if (value == 0)
                return res1;
            if (value == 1)
                return res2;
            return value.ToString();
        }

        /// <summary>
        /// Label for Type_DB: 0 none, 1 manual, 2 auto, 3 manual plus auto, other values as digits.
        /// Elsewhere in this class any nonzero Type_DB, unknown values included, makes the TV and
        /// IK tables print both DB sets.
        /// </summary>
        private string converttobd_typechenge(uint db)
        {
            switch (db)
            {

                case 0:
                    return "Нет";
                case 1:
                    return "Ручной";
                case 2:
                    return "Авто";
                case 3:
                    return "Ручной+Авто";
            }
            return db.ToString();
        }


        /// <summary>
        /// Generic three-way lookup: 0, 1 and 2 map to res1, res2 and res3 in that order. The
        /// ToString fallback keeps unknown device codes readable as numbers.
        /// </summary>
        private string convertthree(uint value, string res1, string res2, string res3)
        {
            switch (value)
            {
                case 0:
                    return res1;
                case 1:
                    return res2;
                case 2:
                    return res3;
            }
            return value.ToString();
        }

        /// <summary>
        /// Temperature-difference control label via convertfour: 0 without substitution, 1 with
        /// substitution, 2 and 3 the two counting labels, above 3 as digits.
        /// </summary>
        private string convertdt(uint value)
        {
            return convertfour(value, "Без подст.", "C подст.", "Счёт ост.", "Счёт отм.");
        }

        /// <summary>
        /// Four-way counterpart of convertthree: codes 0 to 3 pick res1 to res4, and every larger
        /// code prints its own number, so 4 gives "4".
        /// </summary>
        private string convertfour(uint value, string res1, string res2, string res3, string res4)
        {
            switch (value)
            {
                case 0:
                    return res1;
                case 1:
                    return res2;
                case 2:
                    return res3;
                case 3:
                    return res4;


            }
            return value.ToString();
        }

        /// <summary>
        /// Mass-difference control labels for codes 0 to 4, with two variants each for with and
        /// without substitution. Codes from 5 upward print as digits.
        /// </summary>
        private string convertContrdM(uint value)
        {
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подст.1";
                case 2:
                    return "Без подст.2";
                case 3:
                    return "С подст.1";
                case 4:
                    return "С подст.2";

            }
            return value.ToString();
        }

        /// <summary>
        /// Power-control labels for the three-value layout. Unlike the convert helpers, it returns
        /// an empty string for unknown codes, so a code of 5 leaves the cell blank.
        /// </summary>
        private string UintToStr_pwr_pp3(uint pwr_pp)
        {
            switch (pwr_pp)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Общий";
                case 2:
                    return "Индивидуальный";
            }
            // Unknown codes become an empty cell here, not a number.
            return "";
        }
        /// <summary>
        /// Five-value layout. Codes 1 and 2 have swapped meanings compared with UintToStr_pwr_pp3:
        /// here 1 is "Индивидуальный" and 2 is "Общий". The same stored code therefore reads
        /// differently depending on TreeCode. Unknown codes give an empty string.
        /// </summary>
        private string UintToStr_pwr_pp5(uint pwr_pp)
        {
            switch (pwr_pp)
            {
                case 0:
                    return "Нет";
                case 2:
                    return "Общий";
                case 1:
                    return "Индивидуальный";
                case 3:
                    return "по U1";
                case 4:
                    return "по U2";
            }
            return "";
        }
        /// <summary>
        /// On/off label: 0 is off, 1 is on, and any other value prints as digits. UintToStr_cnt_rev
        /// uses it for the TreeCode groups without the D1/D2 table.
        /// </summary>
        private string converttoonoff(uint value)
        {
            if (value == 0)
                return "Выкл";
            if (value == 1)
                return "Вкл";
            return value.ToString();
        }

        /// <summary>
        /// Chooses the power-control table by the current TreeCode. 0x1000, 0x10 and -2 use the
        /// five-value mapping; -1, 0x100 and every other value use the three-value mapping. For
        /// example, pwr_pp 1 reads "Индивидуальный" under TreeCode 0x10 but "Общий" under 0x100.
        /// </summary>
        public string UintToStr_pwr_pp(uint pwr_pp)
        {
            // TreeCode is read from the singleton on every call, so cells in one report follow
            // whatever value it holds while the report is built.
            switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
            {

                case 0x1000:
                case 0x10:
                case -2: return UintToStr_pwr_pp5(pwr_pp);
                case -1:
                case 0x100: return UintToStr_pwr_pp3(pwr_pp);
            }
            // TreeCode values not listed above fall back to the three-value mapping, the same
            // result as -1 and 0x100.
            return UintToStr_pwr_pp3(pwr_pp);
        }

        /// <summary>
        /// Three-value labels for SFO control per IK: none, by D1, by D2. Unknown codes give an
        /// empty string.
        /// </summary>
        private string UintToStr_cnt_rev3(uint cnt_rev)
        {
            switch (cnt_rev)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Контроль по D1";
                case 2:
                    return "Контроль по D2";

            }
            return "";
        }



        /// <summary>
        /// Same TreeCode grouping as UintToStr_pwr_pp. 0x1000, 0x10 and -2 use the D1/D2 table; all
        /// other values show the code as on/off. So cnt_rev 2 prints "Контроль по D2" in the first
        /// group but plain "2" in the second.
        /// </summary>
        public string UintToStr_cnt_rev(uint cnt_rev)
        {
            switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
            {
                case 0x1000:
                case 0x10:
                case -2: return UintToStr_cnt_rev3(cnt_rev);
                case -1:
                case 0x100: return converttoonoff(cnt_rev);
            }

            // Any unlisted TreeCode is treated like -1 and 0x100.
            return converttoonoff(cnt_rev);
        }

        /// <summary>
        /// Builds the device line of the title, with serial number, software version, software CRC
        /// and settings CRC. It also adds the report time, taken from DateTime.Now when this runs
        /// and formatted as "HH:mm dd.MM.yyyy" in the current culture.
        /// </summary>
        public string Createtitle3()
        {
            // Without identity data, the version and software CRC stay as underscore fill-in
            // lines. The settings CRC is concatenated as is, so a null or empty CRC leaves "КСН="
            // with nothing after it.
            if (DevIdBuffer == null) { 
            return    "Вычислитель «ПРАМЕР-ТС-100»  Заводской № " + DevSystemSettingsBuffer.SerNum + " версия ПО _______ CRC16 ПО ________ КСН=" + DevSystemSettingsBuffer.CRC +
            "\n <br> Дата формирования отчета " + System.DateTime.Now.ToString("HH:mm dd.MM.yyyy") + ".<br>\n" +
            "\n </ div >\n";
            }
            else
            {
                // Each of the three fields falls back to a run of underscores when null or empty,
                // so the printed form still has a line to write on.
                string bb = "___________";
                if (!string.IsNullOrEmpty(DevIdBuffer.versDevPO)) bb = DevIdBuffer.versDevPO;
                string cc = "________";
                if (!string.IsNullOrEmpty(DevIdBuffer.CRCPO)) cc = DevIdBuffer.CRCPO;
                string dd = "________";
                if (!string.IsNullOrEmpty(DevSystemSettingsBuffer.CRC)) dd = DevSystemSettingsBuffer.CRC;
                    // Same layout as the null branch, only with the resolved values. Both strings
                    // end with the same line break and closing div fragment, so a change to the
                    // title needs to be made in both branches.
                    return "Вычислитель «ПРАМЕР-ТС-100»  Заводской № " + DevSystemSettingsBuffer.SerNum + " версия ПО " + bb + " CRC16 ПО " + cc + " КСН=" + dd +
                "\n <br> Дата формирования отчета " + System.DateTime.Now.ToString("HH:mm dd.MM.yyyy") + ".<br>\n" +
                "\n </ div >\n";
            }
        }







        #region Системные настроечные параметры 
        /// <summary>
        /// Left-aligned label cell of the system table. The four ints are border widths in pixels
        /// for top, bottom, left and right. Callers pass 2 on the table's outer edges and 1 inside,
        /// for example (1,1,2,1) for a label in the left column. The text is inserted as raw HTML,
        /// which is why "&lt;br&gt;" can stand in for an empty cell.
        /// </summary>
        private string CreateTable1body0_header
        (string text, int top, int bottom, int left, int right)
        { return "<td style=\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"left\" valign=middle>" + text +
                 "</td>"; }
        /// <summary>
        /// Centered value cell with the same border parameters; it differs from the label cell only
        /// in alignment.
        /// </summary>
        private string CreateTable1body0_value
            (string text, int top, int bottom, int left, int right)
        { return "<td style=\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle >" + text +
                "</td>"; }
        /// <summary>
        /// Unit cell for the right column; callers pass a right width of 2 because it sits on the
        /// table's right edge. Its markup is the same as CreateTable1body0_value apart from
        /// whitespace.
        /// </summary>
        private string CreateTable1body0_edism
           (string text, int top, int bottom, int left, int right)
        { return "<td style=\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle>" + text +
                 "</td>"; }


        /// <summary>
        /// Produces the discrete-input rows of the system table, with wording chosen by TreeCode.
        /// It emits only cells and row separators. The caller has already opened a &lt;tr&gt;, and
        /// this method ends with "&lt;/tr&gt;\n&lt;tr&gt;\n", so the caller's next cells land in a
        /// fresh row.
        /// </summary>
        private string CreateSTR_VD()
        {
            string temp = "";
            {
                // The 0x1000, 0x10 and -2 group reads the same three fields with other meanings:
                // Type_IN as a confirmation time in seconds, and Tpod_IN and Level_IN as the logic
                // of D1 and D2. For those two, 0 prints "НЗ" and any other value prints "НР".
                switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                {
                    case 0x1000:
                    case 0x10:

                    case -2:
                        // Rows inside one branch are joined by "</tr>\n<tr>\n"; the last row's
                        // closing is added after the switch.
                        temp +=
                            CreateTable1body0_header("Время подтверждения срабатывания D,U", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Type_IN.ToString(), 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("сек.", 1, 1, 1, 2) + "\n" +
                            "     </tr>\n<tr>\n" +
                            CreateTable1body0_header("Логика работы D1 СФО", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Tpod_IN == 0 ? "НЗ" : "НР", 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                            "     </tr>\n<tr>\n" +
                            CreateTable1body0_header("Логика работы D2 СФО", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Level_IN == 0 ? "НЗ" : "НР", 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n";
                        break;
                    // The 0x100 branch and the default branch print identical rows: the input
                    // function via convertthree (0 none, 1 voltage, 2 SFO), the confirmation time
                    // in seconds, and the normal level, where 0 is "НЗ".
                    case 0x100:
                        temp +=
                            CreateTable1body0_header("Функция дискретного входа (ДВ)", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(convertthree(DevSystemSettingsBuffer.Type_IN, "Нет", "Контр. U", "Контр. СФО"), 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                            "     </tr>\n<tr>\n" +
                            CreateTable1body0_header("Время подтверждения состояния ДВ", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Tpod_IN.ToString(), 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("сек.", 1, 1, 1, 2) + "\n" +
                            "     </tr>\n<tr>\n" +
                            CreateTable1body0_header("Уровень нормального состояния ДВ", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Level_IN == 0 ? "НЗ" : "НР", 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n";
                        break;
                    default:
                        temp +=
                            CreateTable1body0_header("Функция дискретного входа (ДВ)", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(convertthree(DevSystemSettingsBuffer.Type_IN, "Нет", "Контр. U", "Контр. СФО"), 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                            "     </tr>\n<tr>\n" +
                            CreateTable1body0_header("Время подтверждения состояния ДВ", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Tpod_IN.ToString(), 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("сек.", 1, 1, 1, 2) + "\n" +
                            "     </tr>\n<tr>\n" +
                            CreateTable1body0_header("Уровень нормального состояния ДВ", 1, 1, 2, 1) + "\n" +
                            CreateTable1body0_value(DevSystemSettingsBuffer.Level_IN == 0 ? "НЗ" : "НР", 1, 1, 1, 1) + "\n" +
                            CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n";
                        break;
                }
            }
            // Closes the last discrete-input row and opens the next one, which CreateTable1body0
            // fills with the DB-change row.
            temp += "     </tr>\n<tr>\n";
            return temp;
        }
        /// <summary>
        /// Builds the rows of the system-settings table from DevSystemSettingsBuffer as a
        /// three-column grid of label, value and unit. The header row uses top borders of 2 and the
        /// last mask row uses bottom borders of 2, which frames the table; a row added or moved at
        /// either end must take over those widths. The table's opening and closing come from
        /// table1heder0 and table1_Bottom in DocCreator_1.
        /// </summary>
        private string CreateTable1body0()
        {
            // Two-way fields print one label for 0 and another for every other value; for example,
            // UnitOfMeasure 0 gives "СИ", and 1 or 2 gives "МКС". The two DB-change times print
            // hour, minute, day and month only, followed by the literal ".20XX" where a year would
            // be. The three ТВ masks pass mask_ns_out1i to mask_ns_out3i through
            // BConverter.GetbitList with 10 as its second argument.
            return 
                "				<tr>\n" +
                    CreateTable1body0_value("Системные настроечные параметры", 2, 1, 2, 1) + "\n" +
                    CreateTable1body0_value("Значения", 2, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("Размерность", 2, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Адрес в сети", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.Address.ToString(), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Скорость обмена", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.BaudRate.ToString(), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("бит/сек", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Единицы измерений", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.UnitOfMeasure == 0 ? "СИ" : "МКС", 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Отчетный день", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.ReportingDay.ToString(), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Код организации", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.OrganizationID.ToString(), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Номер договора", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.DogovorID.ToString(), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Автоматический перевод времени зима-лето", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(!DevSystemSettingsBuffer.NeedClockBrek ? "НЕТ" : "ДА", 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Вид отчета", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.Type_Rep == 0 ? "С НС" : "Без НС", 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Тип термопреобразователей", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.Type_TC == 0 ? "Pt100" : "100П", 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +

                    CreateSTR_VD() +

                    CreateTable1body0_header("Переход БД", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(converttobd_typechenge(DevSystemSettingsBuffer.Type_DB), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Время перехода на БД 1", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.DB1Datetime.ToString("HH:mm dd.MM") + ".20XX", 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Время перехода на БД 2", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(DevSystemSettingsBuffer.DB2Datetime.ToString("HH:mm dd.MM") + ".20XX", 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Битовая маска НС для дискр.выхода ТВ1", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(BConverter.GetbitList(DevSystemSettingsBuffer.mask_ns_out1i,10), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Битовая маска НС для дискр.выхода ТВ2", 1, 1, 2, 1) + "\n" +
                    CreateTable1body0_value(BConverter.GetbitList(DevSystemSettingsBuffer.mask_ns_out2i, 10), 1, 1, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 1, 1, 2) + "\n" +
                 "     </tr>\n<tr>\n" +
                    CreateTable1body0_header("Битовая маска НС для дискр.выхода ТВ3", 1, 2, 2, 1) + "\n" +
                    CreateTable1body0_value(BConverter.GetbitList(DevSystemSettingsBuffer.mask_ns_out3i, 10), 1, 2, 1, 1) + "\n" +
                    CreateTable1body0_edism("<br>", 1, 2, 1, 2) + "\n" +
                 "     </tr>\n";

             }

        

        /// <summary>
        /// Returns a fixed fragment: a closed label cell followed by a &lt;td&gt; that is left
        /// open. Any caller must append the value and the closing tags itself.
        /// </summary>
        private string CreateTable1body()
        { return 
            "<td Align= \"Left\"> Адрес в сети </td> <td> ";
        }

        #endregion


		#region Настроечные параметры ТВ 
		/// <summary>
		/// Builds the two header rows of the TV table. The title cell spans two columns and two
		/// rows, and the unit cell spans both rows. The first row adds a three-column group per DB
		/// shown; the second row lists ТВ1 to ТВ3 under each group, giving six TV cells when
		/// Type_DB is nonzero and three otherwise. The DB choice here must match the one in every
		/// body row, or the values shift under the wrong heading.
		/// </summary>
		private string CreateTable2Header()
        { return
"	<tr>\n" +
		"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 2px solid #000000; border-right: 1px solid #000000\" colspan=2 rowspan=2  align=\"center\" valign=middle >Настроечные параметры ТВ</td>\n" +

        (DevSystemSettingsBuffer.Type_DB != 0 ?
        "		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" colspan=3 align=\"center\" valign=middle>Настройки БД1</td>\n" +		
		"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" colspan=3 align=\"center\" valign=middle>Настройки БД2</td>\n"
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        "		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" colspan=3 align=\"center\" valign=middle>Настройки БД1</td>\n"
        :
        "		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" colspan=3 align=\"center\" valign=middle>Настройки БД2</td>\n"
        )) +


		"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000\" rowspan=2 align=\"center\" valign=middle>Размерность</td>\n" +
		"	</tr>\n" +
		"  <tr>\n" +
   	"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ТВ1</td>\n" +
   	"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ТВ2</td>\n" +
   	"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ТВ3</td>\n" +
        (DevSystemSettingsBuffer.Type_DB != 0 ? 
   	    "  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ТВ1</td>\n" +
   	    "  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ТВ2</td>\n" +
   	    "  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ТВ3</td>\n"
        : "") +
        "  	</tr>\n";
        }
        /// <summary>
        /// Centered cell for the TV table. Unlike the system-table helpers it adds no newline, so
        /// each TV row comes out as a single line of HTML.
        /// </summary>
        private string CreateTable2body0_value(String value, int top, int bottom, int left, int right)
        { return 
        "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle >" + value + "</td>";
        }
        /// <summary>
        /// Scheme row: each TV's SI number, or "НЕТ" when it is 0. As the first body row it passes
        /// a top border of 1; the rows after it pass 0 and rely on the bottom border of the row
        /// above. The value cells follow the header's choice: both DBs when Type_DB is nonzero,
        /// otherwise DB1 when CurrentDB is 0 and DB2 for any other CurrentDB.
        /// </summary>
        private string CreateTable2body0_SI()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("СИ", 1, 1, 2, 1) +
	    CreateTable2body0_value("Схема измерения", 1, 1, 0, 1) +
	    (DevSystemSettingsBuffer.Type_DB != 0 ? 
	    CreateTable2body0_value(DB1Buffer.lTVs[0].SI == 0 ? "НЕТ" : DB1Buffer.lTVs[0].SI.ToString(),1,1, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[1].SI == 0 ? "НЕТ" : DB1Buffer.lTVs[1].SI.ToString(), 1, 1, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[2].SI == 0 ? "НЕТ" : DB1Buffer.lTVs[2].SI.ToString(), 1, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[0].SI == 0 ? "НЕТ" : DB2Buffer.lTVs[0].SI.ToString(),1,1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[1].SI == 0 ? "НЕТ" : DB2Buffer.lTVs[1].SI.ToString(), 1, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[2].SI == 0 ? "НЕТ" : DB2Buffer.lTVs[2].SI.ToString(), 1, 1, 0, 1) 
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ? 
        CreateTable2body0_value(DB1Buffer.lTVs[0].SI == 0 ? "НЕТ" : DB1Buffer.lTVs[0].SI.ToString(), 1, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[1].SI == 0 ? "НЕТ" : DB1Buffer.lTVs[1].SI.ToString(), 1, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[2].SI == 0 ? "НЕТ" : DB1Buffer.lTVs[2].SI.ToString(), 1, 1, 0, 1) 
        :
        CreateTable2body0_value(DB2Buffer.lTVs[0].SI == 0 ? "НЕТ" : DB2Buffer.lTVs[0].SI.ToString(), 1, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[1].SI == 0 ? "НЕТ" : DB2Buffer.lTVs[1].SI.ToString(), 1, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[2].SI == 0 ? "НЕТ" : DB2Buffer.lTVs[2].SI.ToString(), 1, 1, 0, 1)          
        )) +
	    CreateTable2body0_value("<br>",1,1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Heat-formula row. As with SI, a code of 0 prints "НЕТ" and any other code prints its
        /// number, so frt 3 shows "3".
        /// </summary>
        private string CreateTable2body0_FRT()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("ФРТ", 0, 1, 2, 1) +
	    CreateTable2body0_value("Формула расчета тепла ", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ? 
	    CreateTable2body0_value(DB1Buffer.lTVs[0].frt == 0 ? "НЕТ" : DB1Buffer.lTVs[0].frt.ToString(), 0, 1, 0, 1)+
	    CreateTable2body0_value(DB1Buffer.lTVs[1].frt == 0 ? "НЕТ" : DB1Buffer.lTVs[1].frt.ToString(), 0, 1, 0, 1)+
	    CreateTable2body0_value(DB1Buffer.lTVs[2].frt == 0 ? "НЕТ" : DB1Buffer.lTVs[2].frt.ToString(), 0, 1, 0, 1)+
	    CreateTable2body0_value(DB2Buffer.lTVs[0].frt == 0 ? "НЕТ" : DB2Buffer.lTVs[0].frt.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[1].frt == 0 ? "НЕТ" : DB2Buffer.lTVs[1].frt.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[2].frt == 0 ? "НЕТ" : DB2Buffer.lTVs[2].frt.ToString(), 0, 1, 0, 1) 
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(DB1Buffer.lTVs[0].frt == 0 ? "НЕТ" : DB1Buffer.lTVs[0].frt.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[1].frt == 0 ? "НЕТ" : DB1Buffer.lTVs[1].frt.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[2].frt == 0 ? "НЕТ" : DB1Buffer.lTVs[2].frt.ToString(), 0, 1, 0, 1)
        :
        CreateTable2body0_value(DB2Buffer.lTVs[0].frt == 0 ? "НЕТ" : DB2Buffer.lTVs[0].frt.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[1].frt == 0 ? "НЕТ" : DB2Buffer.lTVs[1].frt.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[2].frt == 0 ? "НЕТ" : DB2Buffer.lTVs[2].frt.ToString(), 0, 1, 0, 1) 
        )) +
	    CreateTable2body0_value("<br>", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Minimum temperature difference per TV in °C. It is printed with parameterless ToString,
        /// so no fixed number of decimals is applied.
        /// </summary>
        private string CreateTable2body0_dt_min()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("dt_min", 0, 1, 2, 1) +
	    CreateTable2body0_value("Минимальная разность температур", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(DB1Buffer.lTVs[0].dt_min.ToString() , 0, 1, 0, 1)+
	    CreateTable2body0_value(DB1Buffer.lTVs[1].dt_min.ToString(), 0, 1, 0, 1)+
	    CreateTable2body0_value(DB1Buffer.lTVs[2].dt_min.ToString(), 0, 1, 0, 1)+
	    CreateTable2body0_value(DB2Buffer.lTVs[0].dt_min.ToString() , 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[1].dt_min.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[2].dt_min.ToString(), 0, 1, 0, 1) 
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(DB1Buffer.lTVs[0].dt_min.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[1].dt_min.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[2].dt_min.ToString(), 0, 1, 0, 1)
        :
        CreateTable2body0_value(DB2Buffer.lTVs[0].dt_min.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[1].dt_min.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[2].dt_min.ToString(), 0, 1, 0, 1)
        )) +
	    CreateTable2body0_value("°C", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Temperature-difference control per TV through convertdt; codes above 3 print as digits.
        /// </summary>
        private string CreateTable2body0_cntdt()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("Контр. dt", 0, 1, 2, 1) +
	    CreateTable2body0_value("Контроль разности температур", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(convertdt(DB1Buffer.lTVs[0].cnt_dt), 0, 1, 0, 1)+
	    CreateTable2body0_value(convertdt(DB1Buffer.lTVs[1].cnt_dt), 0, 1, 0, 1)+
	    CreateTable2body0_value(convertdt(DB1Buffer.lTVs[2].cnt_dt), 0, 1, 0, 1)+
	    CreateTable2body0_value(convertdt(DB2Buffer.lTVs[0].cnt_dt) , 0, 1, 0, 1) +
	    CreateTable2body0_value(convertdt(DB2Buffer.lTVs[1].cnt_dt) , 0, 1, 0, 1) +
	    CreateTable2body0_value(convertdt(DB2Buffer.lTVs[2].cnt_dt) , 0, 1, 0, 1)
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(convertdt(DB1Buffer.lTVs[0].cnt_dt) , 0, 1, 0, 1) +
        CreateTable2body0_value(convertdt(DB1Buffer.lTVs[1].cnt_dt) , 0, 1, 0, 1) +
        CreateTable2body0_value(convertdt(DB1Buffer.lTVs[2].cnt_dt) , 0, 1, 0, 1)
        :
        CreateTable2body0_value(convertdt(DB2Buffer.lTVs[0].cnt_dt), 0, 1, 0, 1) +
        CreateTable2body0_value(convertdt(DB2Buffer.lTVs[1].cnt_dt), 0, 1, 0, 1) +
        CreateTable2body0_value(convertdt(DB2Buffer.lTVs[2].cnt_dt), 0, 1, 0, 1)
        )) +
        CreateTable2body0_value("<br>", 0, 1, 0, 2)+
        "	</tr>\n";
        }
        /// <summary>
        /// Temperature control per TV through convertt, which has labels only for codes 0 to 2, so
        /// a stored 3 prints "3".
        /// </summary>
        private string CreateTable2body0_cntt()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("Контр. t", 0, 1, 2, 1) +
	    CreateTable2body0_value("Контроль температур", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(convertt(DB1Buffer.lTVs[0].cnt_t), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertt(DB1Buffer.lTVs[1].cnt_t), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertt(DB1Buffer.lTVs[2].cnt_t), 0, 1, 0, 1)+
	    CreateTable2body0_value(convertt(DB2Buffer.lTVs[0].cnt_t) , 0, 1, 0, 1)+
	    CreateTable2body0_value(convertt(DB2Buffer.lTVs[1].cnt_t) , 0, 1, 0, 1)+
	    CreateTable2body0_value(convertt(DB2Buffer.lTVs[2].cnt_t) , 0, 1, 0, 1) 
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(convertt(DB1Buffer.lTVs[0].cnt_t), 0, 1, 0, 1) +
        CreateTable2body0_value(convertt(DB1Buffer.lTVs[1].cnt_t), 0, 1, 0, 1) +
        CreateTable2body0_value(convertt(DB1Buffer.lTVs[2].cnt_t), 0, 1, 0, 1)
        :
        CreateTable2body0_value(convertt(DB2Buffer.lTVs[0].cnt_t), 0, 1, 0, 1) +
        CreateTable2body0_value(convertt(DB2Buffer.lTVs[1].cnt_t), 0, 1, 0, 1) +
        CreateTable2body0_value(convertt(DB2Buffer.lTVs[2].cnt_t), 0, 1, 0, 1)
        )) +
        CreateTable2body0_value("<br>", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Energy control per TV through convertq, which has labels for codes 0 to 3.
        /// </summary>
        private string CreateTable2body0_cntQ()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("Контр. Q", 0, 1, 2, 1) +
	    CreateTable2body0_value("Контроль тепловой энергии ", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(convertq(DB1Buffer.lTVs[0].cnt_Q), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertq(DB1Buffer.lTVs[1].cnt_Q) , 0, 1, 0, 1) +
	    CreateTable2body0_value(convertq(DB1Buffer.lTVs[2].cnt_Q) , 0, 1, 0, 1)+
	    CreateTable2body0_value(convertq(DB2Buffer.lTVs[0].cnt_Q) , 0, 1, 0, 1) +
	    CreateTable2body0_value(convertq(DB2Buffer.lTVs[1].cnt_Q) , 0, 1, 0, 1)+
	    CreateTable2body0_value(convertq(DB2Buffer.lTVs[2].cnt_Q) , 0, 1, 0, 1) 
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(convertq(DB1Buffer.lTVs[0].cnt_Q), 0, 1, 0, 1) +
        CreateTable2body0_value(convertq(DB1Buffer.lTVs[1].cnt_Q), 0, 1, 0, 1) +
        CreateTable2body0_value(convertq(DB1Buffer.lTVs[2].cnt_Q), 0, 1, 0, 1)
        :
        CreateTable2body0_value(convertq(DB2Buffer.lTVs[0].cnt_Q), 0, 1, 0, 1) +
        CreateTable2body0_value(convertq(DB2Buffer.lTVs[1].cnt_Q), 0, 1, 0, 1) +
        CreateTable2body0_value(convertq(DB2Buffer.lTVs[2].cnt_Q), 0, 1, 0, 1)
        )) +
        CreateTable2body0_value("<br>", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Mass-difference control per TV through convertContrdM, which has labels for codes 0 to
        /// 4.
        /// </summary>
        private string CreateTable2body0_cntdM()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("Контр. dM", 0, 1, 2, 1) +
	    CreateTable2body0_value("Контроль разности масс", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(convertContrdM(DB1Buffer.lTVs[0].cnt_dM), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertContrdM(DB1Buffer.lTVs[1].cnt_dM), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertContrdM(DB1Buffer.lTVs[2].cnt_dM), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertContrdM(DB2Buffer.lTVs[0].cnt_dM), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertContrdM(DB2Buffer.lTVs[1].cnt_dM), 0, 1, 0, 1) +
	    CreateTable2body0_value(convertContrdM(DB2Buffer.lTVs[2].cnt_dM), 0, 1, 0, 1)
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(convertContrdM(DB1Buffer.lTVs[0].cnt_dM), 0, 1, 0, 1) +
        CreateTable2body0_value(convertContrdM(DB1Buffer.lTVs[1].cnt_dM), 0, 1, 0, 1) +
        CreateTable2body0_value(convertContrdM(DB1Buffer.lTVs[2].cnt_dM), 0, 1, 0, 1)
        :
        CreateTable2body0_value(convertContrdM(DB2Buffer.lTVs[0].cnt_dM), 0, 1, 0, 1) +
        CreateTable2body0_value(convertContrdM(DB2Buffer.lTVs[1].cnt_dM), 0, 1, 0, 1) +
        CreateTable2body0_value(convertContrdM(DB2Buffer.lTVs[2].cnt_dM), 0, 1, 0, 1)
        )) +
	    
	    CreateTable2body0_value("<br>", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Allowed mass imbalance per TV; the unit cell shows percent and the value is printed with
        /// parameterless ToString.
        /// </summary>
        private string CreateTable2body0_dMmax()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("dMmax", 0, 1, 2, 1) +
	    CreateTable2body0_value("Допустимый небаланс масс", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(DB1Buffer.lTVs[0].dMmax.ToString(), 0, 1, 0, 1)+
	    CreateTable2body0_value(DB1Buffer.lTVs[1].dMmax.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[2].dMmax.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[0].dMmax.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[1].dMmax.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[2].dMmax.ToString(), 0, 1, 0, 1) 
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(DB1Buffer.lTVs[0].dMmax.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[1].dMmax.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[2].dMmax.ToString(), 0, 1, 0, 1)
        :
        CreateTable2body0_value(DB2Buffer.lTVs[0].dMmax.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[1].dMmax.ToString(), 0, 1, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[2].dMmax.ToString(), 0, 1, 0, 1) 
        )) +
        CreateTable2body0_value("%", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Contract cold-water temperature per TV in °C, taken from t_dogh with parameterless
        /// ToString.
        /// </summary>
        private string CreateTable2body0_t()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("tхв", 0, 1, 2, 1) +
	    CreateTable2body0_value("Договорная температура холодной воды", 0, 1, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(DB1Buffer.lTVs[0].t_dogh.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[1].t_dogh.ToString(), 0, 1, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[2].t_dogh.ToString()  , 0, 1, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[0].t_dogh.ToString() , 0, 1, 0, 1)+
	    CreateTable2body0_value(DB2Buffer.lTVs[1].t_dogh.ToString() , 0, 1, 0, 1)+
	    CreateTable2body0_value(DB2Buffer.lTVs[2].t_dogh.ToString(), 0, 1, 0, 1)
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ?
        CreateTable2body0_value(DB1Buffer.lTVs[0].t_dogh.ToString() , 0, 1, 0, 1)+
        CreateTable2body0_value(DB1Buffer.lTVs[1].t_dogh.ToString() , 0, 1, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[2].t_dogh.ToString(), 0, 1, 0, 1) 
        :
        CreateTable2body0_value(DB2Buffer.lTVs[0].t_dogh.ToString() , 0, 1, 0, 1)+
        CreateTable2body0_value(DB2Buffer.lTVs[1].t_dogh.ToString() , 0, 1, 0, 1)+
        CreateTable2body0_value(DB2Buffer.lTVs[2].t_dogh.ToString(), 0, 1, 0, 1)
        )) +
        CreateTable2body0_value("°C", 0, 1, 0, 2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Last TV row, so every cell takes a bottom border of 2 to close the frame. The unit
        /// depends only on UnitOfMeasure: nonzero prints kgf/cm² and 0 prints MPa. The CurrentDB
        /// test around it chooses between two identical expressions.
        /// </summary>
        private string CreateTable2body0_P()
        { return 
        "	<tr>\n" +
	    CreateTable2body0_value("Pхв", 0, 2, 2, 1) +
	    CreateTable2body0_value("Договорное давление холодной воды", 0, 2, 0, 1) +
        (DevSystemSettingsBuffer.Type_DB != 0 ?
	    CreateTable2body0_value(DB1Buffer.lTVs[0].p_dogh.ToString(), 0, 2, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[1].p_dogh.ToString(), 0, 2, 0, 1) +
	    CreateTable2body0_value(DB1Buffer.lTVs[2].p_dogh.ToString(), 0, 2, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[0].p_dogh.ToString() , 0, 2, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[1].p_dogh.ToString() , 0, 2, 0, 1) +
	    CreateTable2body0_value(DB2Buffer.lTVs[2].p_dogh.ToString(), 0, 2, 0, 1)
        :
        (DevSystemSettingsBuffer.CurrentDB == 0 ? 
        CreateTable2body0_value(DB1Buffer.lTVs[0].p_dogh.ToString() , 0, 2, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[1].p_dogh.ToString() , 0, 2, 0, 1) +
        CreateTable2body0_value(DB1Buffer.lTVs[2].p_dogh.ToString(), 0, 2, 0, 1)
        :
        CreateTable2body0_value(DB2Buffer.lTVs[0].p_dogh.ToString() , 0, 2, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[1].p_dogh.ToString() , 0, 2, 0, 1) +
        CreateTable2body0_value(DB2Buffer.lTVs[2].p_dogh.ToString(), 0, 2, 0, 1)      
        )) +
        CreateTable2body0_value((DevSystemSettingsBuffer.CurrentDB == 0 ?
        (DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см&sup2" : "МПа")
        : 
        (DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см&sup2" : "МПа")), 0, 2, 0,2) +
        "	</tr>\n";
        }
        /// <summary>
        /// Joins the TV header and the ten body rows in a fixed order, then closes tbody and the
        /// table itself. The system table, by contrast, is closed by table1_Bottom. SI must stay
        /// first and P last, because their top and bottom borders frame the table.
        /// </summary>
        private string CreateTable2body0(){ return 
        CreateTable2Header() +
        CreateTable2body0_SI() +
	    CreateTable2body0_FRT() +
	    CreateTable2body0_dt_min() +
	    CreateTable2body0_cntdt() +
	    CreateTable2body0_cntt() +
	    CreateTable2body0_cntQ() +
	    CreateTable2body0_cntdM() +
	    CreateTable2body0_dMmax() +
	    CreateTable2body0_t() +
	    CreateTable2body0_P() +
    "    	</tbody>\n" +
	"		</table>\n" +
    "<br>\n";
        }

        #endregion
        #region Настроечные параметры ИК 
        /// <summary>
        /// Header of the IK table. The title cell spans two columns and two rows, and the unit
        /// column "Разм." spans both rows. The first row adds one five-column group per DB shown,
        /// using the same Type_DB and CurrentDB choice as the body rows. The second row lists ИК1
        /// to ИК5 under each group, and the final cell carries the right border of 2.
        /// </summary>
        private string CreateTable3Header()
        {
            return
"	<tr>\n" +
"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 2px solid #000000; border-right: 1px solid #000000\" colspan=2 rowspan=2  align=\"center\" valign=middle >Настроечные параметры ИК</td>\n" +
"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" rowspan=2 align=\"center\" valign=middle>Разм.</td>\n" +
           (DevSystemSettingsBuffer.Type_DB != 0 ?
"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" colspan=5 align=\"center\" valign=middle>Настройки БД1</td>\n" +
"		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000\" colspan=5 align=\"center\" valign=middle>Настройки БД2</td>\n" 
           :
            (DevSystemSettingsBuffer.CurrentDB == 0 ? 
           "		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000\" colspan=5 align=\"center\" valign=middle>Настройки БД1</td>\n"
           :
            "		<td style=\"border-top: 2px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000\" colspan=5 align=\"center\" valign=middle>Настройки БД2</td>\n"
           ))+
"	</tr>\n" +
"  <tr>\n" +
        (DevSystemSettingsBuffer.Type_DB != 0 ? 
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК1</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК2</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК3</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК4</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК5</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК1</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК2</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК3</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК4</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000\" align=\"center\" >ИК5</td>\n"
        :
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК1</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК2</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК3</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 1px solid #000000\" align=\"center\" >ИК4</td>\n" +
"  	   <td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 1px solid #000000; border-right: 2px solid #000000\" align=\"center\" >ИК5</td>\n"
        ) +
"  	</tr>\n";
        }


        /// <summary>
        /// Centered cell for the IK table. It ends with a newline, so each IK cell sits on its own
        /// HTML line.
        /// </summary>
        private string CreateTable3body0_value
            (String value,  int top, int bottom, int left, int right)
        { return 
        "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle >" + value + "</td>\n";
        }
        /// <summary>
        /// Same cell as CreateTable3body0_value, except that the text "white-space: nowrap;" is
        /// appended after valign=middle inside the tag. It is used for the l/imp and pressure unit
        /// cells and for the cnt_V values.
        /// </summary>
        private string CreateTable3body0_value1
            (String value, int top, int bottom, int left, int right)
        { return
        "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle white-space: nowrap;>" + value + "</td>\n";
        }

        /// <summary>
        /// First IK body row: for each IK it prints the number of the TV it belongs to, counted
        /// from one, or "-" when tvnum is negative. update sets tvnum to -1 on IK slots that no TV
        /// scheme claims, so those cells show "-". For example, tvnum 0 prints "1" and tvnum 2
        /// prints "3".
        /// </summary>
        private string CreateTableLINEiknum()
        {
            // The label cell spans two columns in place of the short-name and description cells
            // the other rows have; the "<br>" cell after it fills the unit column.
            string temp =
        "	<tr>\n" +
    	    "		<td style=\"border-top: 1px solid #000000; border-bottom: 1px solid #000000; border-left: 2px solid #000000; border-right: 1px solid #000000\" colspan=2   align=\"center\" valign=middle >ТВ</td>\n" +

    		CreateTable3body0_value("<br>", 1, 1, 0, 1);
            // Two-DB branch: ten value cells, DB1's five followed by DB2's five, matching the
            // header's column groups.
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                // IKs 0 to 3 get a right border of 1; the fifth is handled after the loop.
                for (int i = 0; i<4;i++)
                {
                    lIKSettings t= DB1Buffer.lIKs[i];
                    if(t.tvnum>=0)
                    temp += CreateTable3body0_value((t.tvnum+1).ToString(), 1, 1, 0, 1);
                    else
                    temp += CreateTable3body0_value("-", 1, 1, 0, 1);
                }
                // The fifth DB1 IK is handled outside the loop only to give its cell a right
                // border of 2.
                lIKSettings ttt = DB1Buffer.lIKs[4];
                if (ttt.tvnum >= 0)
                    temp += CreateTable3body0_value((ttt.tvnum + 1).ToString(), 1, 1, 0, 2);
                else
                    temp += CreateTable3body0_value("-", 1, 1, 0, 2);


                for (int i = 0; i < 4; i++)
                {
                    lIKSettings t = DB2Buffer.lIKs[i];
                    if (t.tvnum >= 0)
                        temp += CreateTable3body0_value((t.tvnum + 1).ToString(), 1, 1, 0, 1);
                    else
                        temp += CreateTable3body0_value("-", 1, 1, 0, 1);
                }
                // The fifth DB2 IK closes the row, so its cell also takes the right border of 2.
                lIKSettings tt = DB2Buffer.lIKs[4];
                if (tt.tvnum >= 0)
                   temp += CreateTable3body0_value((tt.tvnum + 1).ToString(), 1, 1, 0, 2);
                 else
                     temp += CreateTable3body0_value("-", 1, 1, 0, 2);
            }
            else
            {
                // Single-DB branch: CurrentDB 0 selects DB1, and any other value selects DB2, the
                // same rule as in the header.
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        lIKSettings t = DB1Buffer.lIKs[i];
                        if (t.tvnum >= 0)
                            temp += CreateTable3body0_value((t.tvnum + 1).ToString(), 1, 1, 0, 1);
                        else
                            temp += CreateTable3body0_value("-", 1, 1, 0, 1);
                    }
                    lIKSettings ttt = DB1Buffer.lIKs[4];
                    if (ttt.tvnum >= 0)
                        temp += CreateTable3body0_value((ttt.tvnum + 1).ToString(), 1, 1, 0, 2);
                    else
                        temp += CreateTable3body0_value("-", 1, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        lIKSettings t = DB2Buffer.lIKs[i];
                        if (t.tvnum >= 0)
                            temp += CreateTable3body0_value((t.tvnum + 1).ToString(), 1, 1, 0, 1);
                        else
                            temp += CreateTable3body0_value("-", 1, 1, 0, 1);
                    }
                    lIKSettings tt = DB2Buffer.lIKs[4];
                    if (tt.tvnum >= 0)
                        temp += CreateTable3body0_value((tt.tvnum + 1).ToString(), 1, 1, 0, 2);
                    else
                        temp += CreateTable3body0_value("-", 1, 1, 0, 2);
                }   

            }
	
            // Closes the row; CreateTable3body0 appends the next row directly after it.
            temp += "	</tr>\n";
        return temp;
        }

        /// <summary>
        /// Sensor-type row per IK: 0 is electronic, 1 is mechanical, and other codes print as
        /// digits. Only the final cell of the row gets a right border of 2.
        /// </summary>
        private string CreateTableLINEtypepr()
        {
            string temp = "	<tr>\n";

            // The short name, the description and an empty unit cell come first, matching the
            // three leading columns of the header.
            temp += CreateTable3body0_value("Тип ПР", 0, 1, 2, 1);
            temp += CreateTable3body0_value("Тип ПР", 0, 1, 0, 1);
            temp +=  CreateTable3body0_value("<br>", 0, 1, 0, 1);
            // With both DBs shown, five DB1 cells are followed by five DB2 cells.
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for(int i=0;i<4;i++) { 
                temp += CreateTable3body0_value(convertifbinary(DB1Buffer.lIKs[i].type_pp,"Электронный","Механический"), 0, 1, 0, 1);
                }
                temp += CreateTable3body0_value(convertifbinary(DB1Buffer.lIKs[4].type_pp, "Электронный", "Механический"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    temp += CreateTable3body0_value(convertifbinary(DB2Buffer.lIKs[i].type_pp, "Электронный", "Механический"), 0, 1, 0, 1);
                }
                temp += CreateTable3body0_value(convertifbinary(DB2Buffer.lIKs[4].type_pp, "Электронный", "Механический"), 0, 1, 0, 2);

            }
            else
            {
                // CurrentDB 0 selects DB1, and any other value selects DB2.
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(convertifbinary(DB1Buffer.lIKs[i].type_pp, "Электронный", "Механический"), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(convertifbinary(DB1Buffer.lIKs[4].type_pp, "Электронный", "Механический"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(convertifbinary(DB2Buffer.lIKs[i].type_pp, "Электронный", "Механический"), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(convertifbinary(DB2Buffer.lIKs[4].type_pp, "Электронный", "Механический"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }


        /// <summary>
        /// Power-control row per IK. Each code goes through UintToStr_pwr_pp, so its wording
        /// depends on the TreeCode in effect while the report is built.
        /// </summary>
        private string CreateTableLINEpwr_pp()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Контр. U", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Контр. пит. ПР", 0, 1, 0, 1);
                temp += CreateTable3body0_value("<br>", 0, 1, 0, 1);
                // Two-DB branch: DB1's five cells, then DB2's five, with the right border of 2 on
                // the last one.
                if (DevSystemSettingsBuffer.Type_DB != 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_pwr_pp(DB1Buffer.lIKs[i].pwr_pp), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_pwr_pp(DB1Buffer.lIKs[4].pwr_pp), 0, 1, 0, 1);

                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_pwr_pp(DB2Buffer.lIKs[i].pwr_pp), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_pwr_pp(DB2Buffer.lIKs[4].pwr_pp), 0, 1, 0, 2);

                }
                else
            {
                // Single-DB branch: DB1 for CurrentDB 0, otherwise DB2; the fifth cell closes the
                // row with a right border of 2.
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_pwr_pp(DB1Buffer.lIKs[i].pwr_pp), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_pwr_pp(DB1Buffer.lIKs[4].pwr_pp), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_pwr_pp(DB2Buffer.lIKs[i].pwr_pp), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_pwr_pp(DB2Buffer.lIKs[4].pwr_pp), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
      /// <summary>
      /// SFO-control row per IK. UintToStr_cnt_rev picks the D1/D2 labels or the on/off labels by
      /// TreeCode.
      /// </summary>
      private string CreateTableLINEcnt_rev()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Контр.СФО", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Контроль СФО", 0, 1, 0, 1);
                temp += CreateTable3body0_value("<br>", 0, 1, 0, 1);
                // Two-DB branch: DB1 then DB2, each code converted separately.
                if (DevSystemSettingsBuffer.Type_DB != 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_cnt_rev(DB1Buffer.lIKs[i].cnt_rev), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_cnt_rev(DB1Buffer.lIKs[4].cnt_rev), 0, 1, 0, 1);

                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_cnt_rev(DB2Buffer.lIKs[i].cnt_rev), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_cnt_rev(DB2Buffer.lIKs[4].cnt_rev), 0, 1, 0, 2);
                }
                else
           {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_cnt_rev(DB1Buffer.lIKs[i].cnt_rev), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_cnt_rev(DB1Buffer.lIKs[4].cnt_rev), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(UintToStr_cnt_rev(DB2Buffer.lIKs[i].cnt_rev), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(UintToStr_cnt_rev(DB2Buffer.lIKs[4].cnt_rev), 0, 1, 0, 2);
                }   

           }
        temp +="	</tr>\n";
        return temp;
        }


        /// <summary>
        /// Accuracy class per IK, printed one higher than stored: class_pp 0 prints "1" and
        /// class_pp 2 prints "3".
        /// </summary>
        private string CreateTableLINEclass_pp()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Класс ПР", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Класс точн.ПР", 0, 1, 0, 1);
                temp += CreateTable3body0_value("<br>", 0, 1, 0, 1);
                if (DevSystemSettingsBuffer.Type_DB != 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // The sum is computed and cast as uint before ToString, so the displayed
                        // value is the stored class plus one in unsigned form.
                        temp += CreateTable3body0_value(((uint)(DB1Buffer.lIKs[i].class_pp + (uint)1)).ToString(), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(((uint)(DB1Buffer.lIKs[4].class_pp + (uint)1)).ToString(), 0, 1, 0, 1);

                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(((uint)(DB2Buffer.lIKs[i].class_pp + (uint)1)).ToString(), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(((uint)(DB2Buffer.lIKs[4].class_pp + (uint)1)).ToString(), 0, 1, 0, 2);
                }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(((uint)(DB1Buffer.lIKs[i].class_pp + (uint)1)).ToString(), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(((uint)(DB1Buffer.lIKs[4].class_pp + (uint)1)).ToString(), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value(((uint)(DB2Buffer.lIKs[i].class_pp + (uint)1)).ToString(), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value(((uint)(DB2Buffer.lIKs[4].class_pp + (uint)1)).ToString(), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
        /// <summary>
        /// Pulse weight in litres per pulse. Each value is formatted with a pattern from vesforma,
        /// so the number of decimals shrinks as the integer part grows.
        /// </summary>
        private string CreateTableLINE_Vimp()
        {
            string temp = "	<tr>\n";

            temp += CreateTable3body0_value("Вес имп.", 0, 1, 2, 1);
            temp += CreateTable3body0_value("Вес имп.ПР", 0, 1, 0, 1);
            // The unit cell uses the nowrap variant of the cell helper.
            temp += CreateTable3body0_value1("л/имп", 0, 1, 0, 1);

            // One variable is reused for every cell; the format pattern is computed from each
            // value separately.
            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                     ll= (DB1Buffer.lIKs[i].ves);
                    temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].ves);
                temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].ves);
                    temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].ves);
                temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].ves);
                        temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].ves);
                    temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].ves);
                        temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].ves);
                    temp += CreateTable3body0_value(ll.ToString(vesforma(ll)), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }

        /// <summary>
        /// Builds a custom numeric format that keeps about seven digits in all: "#0.0" plus extra
        /// zeros, one for each character short of six in the integer part. For example, 2.5 has
        /// integer part "2" (one character), so five zeros are added; "#0.000000" prints 2.500000.
        /// 123.4 gives "#0.0000" and prints 123.4000. A minus sign counts as a character, so -2.5
        /// gets one decimal fewer than 2.5. Six or more characters leave just "#0.0".
        /// </summary>
        private string vesforma(float value)
        {
            // Truncation goes toward zero, so 0.7 becomes 0; its string "0" still counts as one
            // character and yields six decimals.
            double d = Math.Truncate((double)value);
            int ddd = d.ToString().Length;
            
            // The base pattern always shows at least one integer digit and one decimal, even when
            // no zeros are added.
            string s = "#0.0";
            try
            {
                for (int i = 0; i < 6 - ddd; i++)
                    s += "0";
            }
            catch
            {
            }
            return s;
        }

        /// <summary>
        /// Hourly volume control per IK via ConvertConrtV, written with the nowrap cell variant.
        /// </summary>
        private string CreateTableLINEcnt_V()
        {
            string temp = "	<tr>\n";

            temp += CreateTable3body0_value("Контр.V", 0, 1, 2, 1);
            temp += CreateTable3body0_value("Контр. час. объема", 0, 1, 0, 1);
            temp += CreateTable3body0_value("<br>", 0, 1, 0, 1);
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    temp += CreateTable3body0_value1(ConvertConrtV(DB1Buffer.lIKs[i].cnt_V), 0, 1, 0, 1);
                }
                temp += CreateTable3body0_value1(ConvertConrtV(DB1Buffer.lIKs[4].cnt_V), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    temp += CreateTable3body0_value1(ConvertConrtV(DB2Buffer.lIKs[i].cnt_V), 0, 1, 0, 1);
                }
                temp += CreateTable3body0_value1(ConvertConrtV(DB2Buffer.lIKs[4].cnt_V), 0, 1, 0, 2);
            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value1(ConvertConrtV(DB1Buffer.lIKs[i].cnt_V), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value1(ConvertConrtV(DB1Buffer.lIKs[4].cnt_V), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        temp += CreateTable3body0_value1(ConvertConrtV(DB2Buffer.lIKs[i].cnt_V), 0, 1, 0, 1);
                    }
                    temp += CreateTable3body0_value1(ConvertConrtV(DB2Buffer.lIKs[4].cnt_V), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
       /// <summary>
       /// Upper volume limit in m³ with exactly three decimals ("F3"); for example, 12.5 prints
       /// 12.500, and 0.0004 rounds to 0.000.
       /// </summary>
       private string CreateTableLINE_Vmax()
        {
            string temp = "	<tr>\n";

            temp += CreateTable3body0_value("Vmax", 0, 1, 2, 1);
            temp += CreateTable3body0_value("Верхняя гр.объема", 0, 1, 0, 1);
            // The unit is written as an HTML entity, so the cell renders the superscript 3 rather
            // than the entity text.
            temp += CreateTable3body0_value("м&sup3", 0, 1, 0, 1);
            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].Vmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].Vmax);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].Vmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].Vmax);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].Vmax);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].Vmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].Vmax);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].Vmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
        /// <summary>
        /// Lower volume limit in m³, in the same F3 format as Vmax.
        /// </summary>
        private string CreateTableLINE_Vmin()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Vmin", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Нижняя гр.объема", 0, 1, 0, 1);
                temp += CreateTable3body0_value("м&sup3", 0, 1, 0, 1);

            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].Vmin);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].Vmin);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].Vmin);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].Vmin);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].Vmin);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].Vmin);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].Vmin);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].Vmin);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
        /// <summary>
        /// Contract volume in m³, in F3 format.
        /// </summary>
        private string CreateTableLINE_Vdog()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Vдог", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Дог. объема", 0, 1, 0, 1);
                temp += CreateTable3body0_value("м&sup3", 0, 1, 0, 1);

            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].Vdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].Vdog);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].Vdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].Vdog);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].Vdog);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].Vdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].Vdog);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].Vdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
        return temp;
        }
     /// <summary>
     /// Time in seconds after which the flow shown on the display is zeroed, as its label says. It
     /// is an unsigned integer printed without any format.
     /// </summary>
     private string CreateTableLINE_Totc()
        {
            string temp = "	<tr>\n"; 

                temp += CreateTable3body0_value("Tотс", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Время обнуления расхода на ЖКИ", 0, 1, 0, 1);
                temp += CreateTable3body0_value("сек.", 0, 1, 0, 1);

            uint ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].Totc);
                    temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].Totc);
                temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].Totc);
                    temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].Totc);
                temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].Totc);
                        temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].Totc);
                    temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].Totc);
                        temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].Totc);
                    temp += CreateTable3body0_value(ll.ToString(), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }

        /// <summary>
        /// Contract temperature per IK in °C, with two decimals ("F2"), so 4.125 prints about 4.13
        /// depending on float rounding.
        /// </summary>
        private string CreateTableLINE_tdog()
        {
            String temp = "	<tr>\n"; 

                temp += CreateTable3body0_value("tдог", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Дог.темп.", 0, 1, 0, 1);
                temp += CreateTable3body0_value("°C", 0, 1, 0, 1);

            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].t);
                    temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].t);
                temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].t);
                    temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].t);
                temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].t);
                        temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].t);
                    temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].t);
                        temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].t);
                    temp += CreateTable3body0_value(ll.ToString("F2"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
       /// <summary>
       /// Pressure limit per IK in F3 format. The unit cell reads UnitOfMeasure the same way as the
       /// TV pressure row: nonzero gives kgf/cm² and 0 gives MPa.
       /// </summary>
       private string CreateTableLINE_Pmax()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Pmax", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Предел давл.", 0, 1, 0, 1);
                temp += CreateTable3body0_value1(DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см&sup2" : "МПа", 0, 1, 0, 1);

            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].Pmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].Pmax);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].Pmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].Pmax);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].Pmax);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].Pmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].Pmax);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].Pmax);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
        /// <summary>
        /// Contract pressure per IK in F3 format, with the same unit rule as Pmax.
        /// </summary>
        private string CreateTableLINE_Pdog()
        {
            String temp = "	<tr>\n";

                temp += CreateTable3body0_value("Pдог", 0, 1, 2, 1);
                temp += CreateTable3body0_value("Дог.давл.", 0, 1, 0, 1);
                temp += CreateTable3body0_value1(DevSystemSettingsBuffer.UnitOfMeasure != 0 ? "кгс/см&sup2;" : "МПа", 0, 1, 0, 1);

            float ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].Pdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].Pdog);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].Pdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].Pdog);
                temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].Pdog);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].Pdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].Pdog);
                        temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].Pdog);
                    temp += CreateTable3body0_value(ll.ToString("F3"), 0, 1, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
/// <summary>
/// Pressure-sensor presence per IK; any nonzero activ_p prints "Вкл" and 0 prints "Выкл". As the
/// last IK row, every cell has a bottom border of 2.
/// </summary>
private string CreateTableLINE_Activ_p()
        {
            string temp = "	<tr>\n";

                temp += CreateTable3body0_value("Датчик P", 0, 2, 2, 1);
                temp += CreateTable3body0_value("Наличие датчика", 0, 2, 0, 1);
                temp += CreateTable3body0_value("<br>", 0, 2, 0, 1);
            uint ll;
            if (DevSystemSettingsBuffer.Type_DB != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ll = (DB1Buffer.lIKs[i].activ_p);
                    temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 1);
                }
                ll = (DB1Buffer.lIKs[4].activ_p);
                temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 1);

                for (int i = 0; i < 4; i++)
                {
                    ll = (DB2Buffer.lIKs[i].activ_p);
                    temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 1);
                }
                ll = (DB2Buffer.lIKs[4].activ_p);
                temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 2);

            }
            else
            {
                if (DevSystemSettingsBuffer.CurrentDB == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB1Buffer.lIKs[i].activ_p);
                        temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 1);
                    }
                    ll = (DB1Buffer.lIKs[4].activ_p);
                    temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 2);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ll = (DB2Buffer.lIKs[i].activ_p);
                        temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 1);
                    }
                    ll = (DB2Buffer.lIKs[4].activ_p);
                    temp += CreateTable3body0_value(ll != 0 ? "Вкл" : "Выкл", 0, 2, 0, 2);
                }   

            }
temp +="	</tr>\n";
return temp;
        }
        /// <summary>
        /// Joins the IK header and its fifteen rows in a fixed order, then closes tbody and the
        /// table. The TV-number row depends on update having rebuilt lIKs, which DocCreator_1 does
        /// first. Activ_p must stay last to carry the bottom border.
        /// </summary>
        private string CreateTable3body0(){ return 
        CreateTable3Header() +
	    CreateTableLINEiknum() +
	    CreateTableLINEtypepr() +
	    CreateTableLINEpwr_pp() +
	    CreateTableLINEcnt_rev() +
	    CreateTableLINEclass_pp() +
	    CreateTableLINE_Vimp() +
	    CreateTableLINEcnt_V() +
	    CreateTableLINE_Vmax() +
	    CreateTableLINE_Vmin() +
	    CreateTableLINE_Vdog() +
	    CreateTableLINE_Totc() +
	    CreateTableLINE_tdog() +
	    CreateTableLINE_Pmax() +
	    CreateTableLINE_Pdog() +
	    CreateTableLINE_Activ_p() +
        "    	</tbody>\n" +
		"		</table>\n" +
        "<br>\n";
        }
        #endregion

        /// <summary>
        /// Rebuilds the lIKs array of one DB (0 for DB1, any other value for DB2) from its three
        /// TVs. For each TV it finds the scheme in TreeFactory.basearray whose num equals the TV's
        /// SI, then copies that scheme's count of entries from the TV's TVIKs into lIKs, packing
        /// them back to back. For example, counts of 2, 1 and 0 fill slots 0 and 1 from TV1 and
        /// slot 2 from TV2; slots 3 and 4 are then marked tvnum -1.
        /// </summary>
        private void update(int dbnum)
        {
            TreeFactory tf = Singleton<Termostat.units.AppContext>.Instance.TF;
            // Next free slot in lIKs; it grows by each TV's IK count.
            int ooo=0;
            for (int n = 0; n < 3; n++)
            {
                // The scheme number comes from the same DB as the lIKs being filled, so DB1 and
                // DB2 can use different layouts.
                uint shaema = dbnum == 0 ? DB1Buffer.lTVs[n].SI : DB2Buffer.lTVs[n].SI;
                // The TV's SI number selects the scheme, and the scheme's count says how many of
                // the TV's TVIKs entries are copied.
                var ttt = tf.basearray.FirstOrDefault(it => it.num == shaema);
                // Array.Copy reads from index 0 of the TV's TVIKs and writes at offset ooo in
                // lIKs, so IKs appear in lIKs grouped in TV order.
                Array.Copy
                    (dbnum == 0 ? 
                    DB1Buffer.lTVs[n].TVIKs
                    : DB2Buffer.lTVs[n].TVIKs ,
                    0,
                    dbnum == 0 ?
                    DB1Buffer.lIKs
                    : DB2Buffer.lIKs
                    ,ooo,
                    ttt.count
                    );
                ooo+=ttt.count;
            }
            // Slots that no TV claims get tvnum -1, which the IK table prints as "-". When all
            // five slots are claimed, this loop does nothing.
            for (int n = ooo; n < 5; n++)
            {
                (dbnum == 0 ? DB1Buffer.lIKs : DB2Buffer.lIKs)[n].tvnum=-1;
            }
            

            
        }

        /// <summary>
        /// Entry point: returns the whole HTML page as one string. update runs for both DBs first
        /// because the IK table reads the rebuilt lIKs; it runs for DB2 even when only DB1 is
        /// printed. The lIKs arrays are changed in place, so they stay rewritten after the call.
        /// </summary>
        public string DocCreator_1()
        {
            update(0);
            update(1);

            // Pieces in page order: base-class scaffolding, a body opening chosen by Type_DB, the
            // title lines, then the three tables, each opened by table1heder0. Only the system
            // table needs table1_Bottom, because the TV and IK tables close themselves. docottom
            // ends the page.
            string bodytxt =
                docstart +
                dochead +
                (DevSystemSettingsBuffer.Type_DB != 0? docbody1 : docbody0) +
                doctitle2 + Createtitle2("ОТЧЕТ О НАСТРОЕЧНЫХ ПАРАМЕТРАХ") + Createtitle3() +
                table1heder0 + CreateTable1body0() + table1_Bottom +
                table1heder0 + CreateTable2body0() +
                table1heder0 + CreateTable3body0() + 
               docottom;
            return bodytxt;
        }

        /// <summary>
        /// Footer with the name from DocCreatorBase.GetName() on the left and a line for the
        /// responsible person's name and signature on the right. It closes the page's divs, body
        /// and html. As a field initializer, it is built once when the instance is created, so
        /// GetName() is read then and not on each DocCreator_1 call.
        /// </summary>
        private string docottom = "" +
            "            </div>\n" +
        "        \t<div class=\"maintext\">" +
        "\t\t\t\t<table cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">\n" +
					"\t\t\t\t\t\t\t\t\t<tr>\n" +
"\t\t\t\t\t\t<td align=\"left\"><font style=\"font-family: 'Times New Roman'; font-size: 7pt;\">" + DocCreatorBase.GetName() + " </font></td>\n" +
"\t\t\t\t\t\t<td align=\"center\"><font style=\"font-family: 'Times New Roman'; font-size: 7pt;\">   </font></td>\n" +
"\t\t\t\t\t\t<td align=\"right\"><font style=\"font-family: 'Times New Roman'; font-size: 9pt;\">ФИО ответственного лица/______________________________/Подпись________________</font></td>\n" +
"\t\t\t\t</tr>\n" +
				"\t\t\t\t</table>\n" +
        	"        \t</div>\n" +
       "       </div>\n" +
          "          </body>\n" +
        "        </html>";

    }
}
