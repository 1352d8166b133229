/*
 * Writes an HTML table report of a record list to a file in Windows-1251. DocCreator first writes
 * the head, title, period line, device line and table header with one WriteAllText.
 * CreateMainTableBody then appends the rows and the total row, and finally the table end and
 * footer are appended. Subclasses supply each record's date, the extra header and row cells, and
 * the column count. DevSystemSettingsBuffer and Values must be set before the call, and the order
 * of Values decides both the numbering and the period shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using DalriLin.Unit;

namespace SelbeMex.units
{
    /// <summary>
    /// Отчет-таблица записей (НС - DocCreator3, события - DocCreator4; HTML, 1251): №, дата и время,
    /// затем столбцы записи. Перед DocCreator_1 заполнить DevSystemSettingsBuffer и Values.
    /// </summary>
    public abstract class DocCreatorRecords<TRec> : DocCreatorBase where TRec : class
    {
        /// <summary>
        /// Read only in text1. Because the whole header string is built before anything is written,
        /// a null here throws before the file is created or overwritten.
        /// </summary>
        public DevSystemSettings DevSystemSettingsBuffer;
        /// <summary>
        /// Rows are written in list order, not date order. A null list throws in Createtitle3,
        /// before the file is touched.
        /// </summary>
        public List<TRec> Values;

        protected abstract DateTime DateOf(TRec val);

        /// <summary>
        /// Заголовки столбцов после "Дата и время"; последний с правой рамкой 2.
        /// </summary>
        protected abstract string HeaderCells();

        /// <summary>
        /// Ячейки строки после даты и времени; последняя с правой рамкой 2.
        /// </summary>
        protected abstract string RowCells(TRec val);

        /// <summary>
        /// Число столбцов таблицы (строка "Всего записей").
        /// </summary>
        protected abstract int Columns { get; }

        /// <summary>
        /// Период по первой и последней записи списка; закрывает блок названия.
        /// </summary>
        protected string Createtitle3()
        {
            // The period comes from list positions, not from the minimum and maximum dates. For a
            // list sorted newest first, the "за" date is the latest one. An empty list leaves both
            // dates empty and the line reads "за  - ".
            TRec first = Values.FirstOrDefault();
            string tdat1 = "";
            if (first != null) tdat1 = DateOf(first).ToString("HH:mm dd.MM.yyyy");

            TRec last = Values.LastOrDefault();
            string tdat2 = "";
            if (last != null) tdat2 = DateOf(last).ToString("HH:mm dd.MM.yyyy");

            // Finishes the title div opened by Createtitle2 after its "<br>".
            return "за " + tdat1 + " - " + tdat2 + "<br>\n\n </div>\n";
        }

        protected string text1()
        {
            return @"<br>
Вычислитель «ПРАМЕР-ТС-100» Заводской № " + DevSystemSettingsBuffer.SerNum + " сетевой № " + DevSystemSettingsBuffer.Address.ToString() + " КСН = " + DevSystemSettingsBuffer.CRC + @"
<br>
<br>
";
        }

        /// <summary>
        /// Border widths are in pixels. The table uses 2 for the outer frame and 1 between cells,
        /// so callers pass 2 for the header top and bottom and for the outer edge of the first and
        /// last column. value is inserted as is, so any markup in it is rendered.
        /// </summary>
        protected string CreateTablebody0_value(string value, int top, int bottom, int left, int right)
        {
            return "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"center\" valign=middle >" + value + "</td>\n";
        }

        /// <summary>
        /// Same cell as CreateTablebody0_value but left-aligned, used for long text columns.
        /// </summary>
        protected string CreateTablebody0_text(string value, int top, int bottom, int left, int right)
        {
            return "<td style =\"border-top: " + top.ToString() + "px solid #000000; border-bottom: " + bottom.ToString() + "px solid #000000; border-left: " + left.ToString() + "px solid #000000; border-right: " + right.ToString() + "px solid #000000\" align=\"left\" valign=middle >" + value + "</td>\n";
        }

        /// <summary>
        /// The № cell's left border of 2 opens the frame on the left; each subclass's last header
        /// cell closes it on the right with 2.
        /// </summary>
        private string CreateMainTableheader()
        {
            return table1heder0 +
                "         <tr>\n" +
                CreateTablebody0_value("№", 2, 2, 2, 1) +
                CreateTablebody0_value("Дата и время", 2, 2, 1, 1) +
                HeaderCells() +
                "         </tr>\n";
        }

        /// <summary>
        /// Строки таблицы дописываются в файл порциями по 10, как в DocCreator2.
        /// </summary>
        private void CreateMainTableBody(string docname_2)
        {
            // This local shadows the inherited docbody1 field and holds only the rows not yet
            // written to the file.
            string docbody1 = "";
            int j = 0;
            foreach (TRec val in Values)
            {
                docbody1 += "         <tr>\n";
                // Numbering starts at 1. The left border of 2 continues the table frame down the
                // first column.
                docbody1 += CreateTablebody0_value((j + 1).ToString(), 0, 1, 2, 1);
                // Row dates put the day first and include seconds, unlike the "HH:mm dd.MM.yyyy"
                // period line.
                docbody1 += CreateTablebody0_value(DateOf(val).ToString("dd.MM.yyyy HH:mm:ss"), 0, 1, 0, 1);
                docbody1 += RowCells(val);
                docbody1 += "         </tr>\n";
                j++;
                // Flushes every 10 rows so the pending string stays small. With 23 records, rows
                // 1–10 and 11–20 are appended inside the loop, and rows 21–23 go out together with
                // the total row.
                if (j % 10 == 0)
                {
                    File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
                    docbody1 = "";
                }
            }
            docbody1 += "         <tr>\n";
            // The total row spans Columns cells. If Columns differs from the real cell count, the
            // frame's right edge no longer lines up.
            docbody1 += "<td style =\"border-top: 2px solid #000000; border-bottom: 2px solid #000000; border-left: 2px solid #000000; border-right: 2px solid #000000\" colspan=" + Columns.ToString() + " align=\"left\" valign=middle >Всего записей: " + Values.Count.ToString() + "</td>\n";
            docbody1 += "         </tr>\n";
            File.AppendAllText(docname_2, docbody1, Encoding.GetEncoding(1251));
        }

        /// <summary>
        /// Пишет отчет в docname_2 (создает или перезаписывает) и возвращает этот путь; body -
        /// docbody0 или docbody1 (ширина страницы).
        /// </summary>
        protected string DocCreator(string docname_2, string body, string title)
        {
            string docbody = docstart + dochead + body + doctitle2 + Createtitle2(title) + this.Createtitle3() +
                this.text1() + CreateMainTableheader();
            // WriteAllText creates or overwrites the file, so a previous report at the same path
            // is replaced. Every later step appends to it.
            File.WriteAllText(docname_2, docbody, Encoding.GetEncoding(1251));
            CreateMainTableBody(docname_2);
            // The table must be closed before the footer, which closes the page div, body and
            // html.
            File.AppendAllText(docname_2, table1_Bottom + docottom, Encoding.GetEncoding(1251));
            return docname_2;
        }

        /// <summary>
        /// The field initializer calls GetName once per instance, putting the assembly name and
        /// version into the footer.
        /// </summary>
        string docottom = @"            </div>
       <div class=""maintext"">
          <table cellspacing=""0"" cellpadding=""0"" width=""100%"">
            <tr>
              <td align=""left""><font style=""font-family: 'Times New Roman'; font-size: 7pt;"">" + GetName() + @" </font></td>
              <td align=""right""><font style=""font-family: 'Times New Roman'; font-size: 9pt;"">ФИО ответственного лица/______________________________/Подпись________________</font></td>
            </tr>
          </table>
       </div>
       </div>
</body>
</html>";
    }
}
