/*
 * Builds the abnormal-situation archive report by supplying NSRecord specifics to
 * DocCreatorRecords. It provides the record date, two extra header and row cells, a column count
 * of 4, and the narrow page body docbody0.
 */
using System;

namespace SelbeMex.units
{
    /// <summary>
    /// Отчет об архиве нештатных ситуаций (HTML, 1251). Перед DocCreator_1 заполнить
    /// DevSystemSettingsBuffer и Values.
    /// </summary>
    public class DocCreator3 : DocCreatorRecords<NSRecord>
    {
        protected override DateTime DateOf(NSRecord val)
        {
            return val.DateAndTime;
        }

        protected override string HeaderCells()
        {
            return CreateTablebody0_value("Канал", 2, 2, 1, 1) +
                CreateTablebody0_value("Нештатная ситуация", 2, 2, 1, 2);
        }

        protected override string RowCells(NSRecord val)
        {
            return CreateTablebody0_value(val.ChStr, 0, 1, 0, 1) +
                CreateTablebody0_text(val.Text, 0, 1, 0, 2);
        }

        /// <summary>
        /// 4 = №, date and time, channel and situation. This value sets the colspan of the total
        /// row, so it must change whenever cells are added above.
        /// </summary>
        protected override int Columns { get { return 4; } }

        public string DocCreator_1(string docname_2)
        {
            return DocCreator(docname_2, docbody0, "ОТЧЕТ О НЕШТАТНЫХ СИТУАЦИЯХ");
        }
    }
}
