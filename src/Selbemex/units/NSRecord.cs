/*
 * Holds one abnormal-situation archive record: time, event code, channel, and a display text that
 * starts empty and is set later. ChStr has no backing field and is computed from Channal on every
 * read via NSTarnslator.GetChName. For that reason the Channal setter also raises a notification
 * for ChStr, which keeps bound views in sync. Every other property notifies only itself.
 */
using System;
using DalriLin.Common;

namespace SelbeMex.units
{
    /// <summary>
    /// Запись архива НС: время, канал (0..2 - БД1 ТВ1..ТВ3, 3..5 - БД2 ТВ1..ТВ3, 6 - общие),
    /// код события и его текст (NSTarnslator).
    /// </summary>
    public class NSRecord : BaseModel
    {
        public NSRecord(DateTime dt, ushort _Event, ushort _Channal)
        {
            DateAndTime = dt;
            Event = _Event;
            Channal = _Channal;
            Text = "";
        }

        public NSRecord(NSRecord _copy)
        {
            DateAndTime = _copy.DateAndTime;
            Event = _copy.Event;
            Channal = _copy.Channal;
            Text = _copy.Text;
        }

        private DateTime _DateAndTime;
        public DateTime DateAndTime
        {
            get { return _DateAndTime; }
            set { _DateAndTime = value; OnPropertyChanged(() => DateAndTime); }
        }

        private ushort _Event;
        /// <summary>
        /// код НС
        /// </summary>
        public ushort Event
        {
            get { return _Event; }
            set { _Event = value; OnPropertyChanged(() => Event); }
        }

        private ushort _Channal;
        /// <summary>
        /// канал (состояние) записи
        /// </summary>
        public ushort Channal
        {
            get { return _Channal; }
            // Example: Channal 4 gives ChStr "БД2 ТВ2" because 4 - 2 = 2. Values of 7 and above
            // show as the raw number.
            set { _Channal = value; OnPropertyChanged(() => Channal); OnPropertyChanged(() => ChStr); }
        }

        /// <summary>
        /// название канала для таблицы
        /// </summary>
        public string ChStr
        {
            // Computed on every read, so it always matches the current Channal without being
            // stored.
            get { return NSTarnslator.GetChName(Channal); }
        }

        private string _Text;
        public string Text
        {
            get { return _Text; }
            set { _Text = value; OnPropertyChanged(() => Text); }
        }
    }
}
