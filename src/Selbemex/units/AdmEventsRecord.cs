/*
 * Holds one administrative-event record as raw fields plus display strings that start empty and
 * are filled later. DateAndTime and the seven string properties raise change notifications through
 * BaseModel's OnPropertyChanged. Ch, Code and the two byte arrays are plain auto-properties and
 * notify nothing when changed. The copy constructor gives the copy its own arrays, so later edits
 * to one record's bytes do not show in the other.
 */
using System;
using DalriLin.Common;

namespace SelbeMex.units
{
    /// <summary>
    /// Запись журнала административных событий: время, группа Ch (6 - общие, 7 - системные
    /// параметры, 8/10 - ТВ БД1/БД2, 9/11 - ИК БД1/БД2), код параметра Code, старое и новое
    /// значение (сырые 4 байта). Тексты заполняет AdmEventsTrnslator.Translate.
    /// </summary>
    public class AdmEventsRecord : BaseModel
    {
        /// <summary>
        /// The byte arrays are stored as passed, not copied, so the caller must not reuse or change
        /// them for another record. Null is accepted and kept as is.
        /// </summary>
        public AdmEventsRecord(DateTime dt, ushort _Ch, ushort _Code, byte[] _oldValue, byte[] _newValue)
        {
            DateAndTime = dt;
            Ch = _Ch;
            Code = _Code;
            oldValue = _oldValue;
            newValue = _newValue;
            // Chained assignment sets every display string to empty, so the report and the bound
            // views see "" rather than null before translation. Each setter still raises its own
            // notification.
            Text = ChStr = ChStrShort = "";
            OldValue = NewValue = OldValueShort = NewValueShort = "";
        }

        public AdmEventsRecord(AdmEventsRecord _copy)
        {
            DateAndTime = _copy.DateAndTime;
            Ch = _copy.Ch;
            Code = _copy.Code;
            // Clone makes a full copy here because bytes are value types. A null array in the
            // source stays null instead of throwing.
            oldValue = _copy.oldValue == null ? null : (byte[])_copy.oldValue.Clone();
            newValue = _copy.newValue == null ? null : (byte[])_copy.newValue.Clone();
            // Strings are immutable, so copying the references is enough.
            Text = _copy.Text;
            ChStr = _copy.ChStr;
            ChStrShort = _copy.ChStrShort;
            OldValue = _copy.OldValue;
            NewValue = _copy.NewValue;
            OldValueShort = _copy.OldValueShort;
            NewValueShort = _copy.NewValueShort;
        }

        private DateTime _DateAndTime;
        public DateTime DateAndTime
        {
            get { return _DateAndTime; }
            set { _DateAndTime = value; OnPropertyChanged(() => DateAndTime); }
        }

        /// <summary>
        /// группа события
        /// </summary>
        public ushort Ch { get; set; }

        /// <summary>
        /// код события / параметра
        /// </summary>
        public ushort Code { get; set; }

        /// <summary>
        /// старое значение, 4 байта
        /// </summary>
        public byte[] oldValue { get; set; }

        /// <summary>
        /// новое значение, 4 байта
        /// </summary>
        public byte[] newValue { get; set; }

        private string _Text;
        public string Text
        {
            get { return _Text; }
            set { _Text = value; OnPropertyChanged(() => Text); }
        }
        private string _ChStr;
        public string ChStr
        {
            get { return _ChStr; }
            set { _ChStr = value; OnPropertyChanged(() => ChStr); }
        }
        private string _ChStrShort;
        public string ChStrShort
        {
            get { return _ChStrShort; }
            set { _ChStrShort = value; OnPropertyChanged(() => ChStrShort); }
        }
        private string _OldValue;
        public string OldValue
        {
            get { return _OldValue; }
            set { _OldValue = value; OnPropertyChanged(() => OldValue); }
        }
        private string _NewValue;
        public string NewValue
        {
            get { return _NewValue; }
            set { _NewValue = value; OnPropertyChanged(() => NewValue); }
        }
        private string _OldValueShort;
        public string OldValueShort
        {
            get { return _OldValueShort; }
            set { _OldValueShort = value; OnPropertyChanged(() => OldValueShort); }
        }
        private string _NewValueShort;
        public string NewValueShort
        {
            get { return _NewValueShort; }
            set { _NewValueShort = value; OnPropertyChanged(() => NewValueShort); }
        }
    }
}
