/*
 * Builds the event-journal report from AdmEventsRecord lists through DocCreatorRecords. It adds
 * group, event, old value and new value columns, and it uses the wide page body docbody1.
 */
using System;

namespace SelbeMex.units
{
    /// <summary>
    /// Отчет о журнале событий (HTML, 1251). Перед DocCreator_1 заполнить
    /// DevSystemSettingsBuffer и Values.
    /// </summary>
    public class DocCreator4 : DocCreatorRecords<AdmEventsRecord>
    {
        protected override DateTime DateOf(AdmEventsRecord val)
        {
            return val.DateAndTime;
        }

        protected override string HeaderCells()
        {
            return CreateTablebody0_value("Группа", 2, 2, 1, 1) +
                CreateTablebody0_value("Событие", 2, 2, 1, 1) +
                CreateTablebody0_value("Старое значение", 2, 2, 1, 1) +
                CreateTablebody0_value("Новое значение", 2, 2, 1, 2);
        }

        /// <summary>
        /// The value cells show the translated strings OldValue and NewValue, not the raw bytes.
        /// Records that were never translated produce empty cells.
        /// </summary>
        protected override string RowCells(AdmEventsRecord val)
        {
            return CreateTablebody0_value(val.ChStr, 0, 1, 0, 1) +
                CreateTablebody0_text(val.Text, 0, 1, 0, 1) +
                CreateTablebody0_value(val.OldValue, 0, 1, 0, 1) +
                CreateTablebody0_value(val.NewValue, 0, 1, 0, 2);
        }

        /// <summary>
        /// Six = №, date and time, plus the four cells from RowCells. The total row's colspan uses
        /// this value, so it must track any added or removed cell.
        /// </summary>
        protected override int Columns { get { return 6; } }

        public string DocCreator_1(string docname_2)
        {
            return DocCreator(docname_2, docbody1, "ОТЧЕТ О СОБЫТИЯХ (ЖУРНАЛ СОБЫТИЙ)");
        }
    }
}
