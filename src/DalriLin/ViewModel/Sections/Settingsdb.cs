/*
 * Holds the four database-switch settings of the device tree's DB node as content items in the
 * base class's Contens array, one slot per index constant below. The constructor fills every slot,
 * then hooks each item's change and error events to the shared section handlers, so an edit to any
 * item goes through the same base-class handling. The typed properties cast the slots back to
 * their item types. DBCh flips the current-DB flag and raises a change notice for it.
 */
using System;
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Настройки БД: переход БД, время перехода на БД1 и БД2, текущая БД
    /// </summary>
    public class Settingsdb : SettingsSection
    {
        /// <summary>
        /// Passed to the base constructor as the number of slots, so each index constant below must
        /// stay under it.
        /// </summary>
        protected const int count = 4;

        protected const int _Type_DB_ = 0;
        protected const int _DB1Datetime_ = 1;
        protected const int _DB2Datetime_ = 2;
        protected const int _CurrentDB_ = 3;

        /// <summary>
        /// узел дерева "БД" (0xA0B0C0D2)
        /// </summary>
        private const long idPoint = 2695938258L;

        #region Constructor
        public Settingsdb() : base(count, idPoint)
        {
            Contens[_Type_DB_] = new UIntContent(0, "Переход БД", 0, 3, _Type_DB_);
            // The default switch moments fall in the year the section is created: 15 September
            // 00:00 for DB1 and 15 April 00:00 for DB2. The "HH:mm dd.MM" display format leaves
            // the year out.
            Contens[_DB1Datetime_] = new DateTContent(new DateTime(DateTime.Now.Year, 9, 15, 0, 0, 0), "Время перехода на БД 1", "HH:mm dd.MM", _DB1Datetime_);
            Contens[_DB2Datetime_] = new DateTContent(new DateTime(DateTime.Now.Year, 4, 15, 0, 0, 0), "Время перехода на БД 2", "HH:mm dd.MM", _DB2Datetime_);
            Contens[_CurrentDB_] = new BoolContent(false, "Текущая БД", "БД1", "БД2", _CurrentDB_);
            ((UIntContent)Contens[_Type_DB_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Type_DB_]).eHAS_Error += Item_eHAS_Error;
            ((DateTContent)Contens[_DB1Datetime_]).eHAS_Changed += Item_eHAS_Changed;
            ((DateTContent)Contens[_DB1Datetime_]).eHAS_Error += Item_eHAS_Error;
            ((DateTContent)Contens[_DB2Datetime_]).eHAS_Changed += Item_eHAS_Changed;
            ((DateTContent)Contens[_DB2Datetime_]).eHAS_Error += Item_eHAS_Error;
            ((BoolContent)Contens[_CurrentDB_]).eHAS_Changed += Item_eHAS_Changed;
            ((BoolContent)Contens[_CurrentDB_]).eHAS_Error += Item_eHAS_Error;
        }
        #endregion

        #region Content property
        /// <summary>
        /// Each getter casts its slot to the item type. If a different content type is put into a
        /// slot, reading the property throws InvalidCastException.
        /// </summary>
        public UIntContent Type_DB { get { return (UIntContent)Contens[_Type_DB_]; } set { Contens[_Type_DB_] = value; } }
        public DateTContent DB1Datetime { get { return (DateTContent)Contens[_DB1Datetime_]; } set { Contens[_DB1Datetime_] = value; } }
        public DateTContent DB2Datetime { get { return (DateTContent)Contens[_DB2Datetime_]; } set { Contens[_DB2Datetime_] = value; } }
        public BoolContent CurrentDB { get { return (BoolContent)Contens[_CurrentDB_]; } set { Contens[_CurrentDB_] = value; } }
        #endregion

        private UInt32 _Passwd;
        /// <summary>
        /// пароль прибора, хранится без изменений до записи
        /// </summary>
        public UInt32 Passwd
        {
            get { return _Passwd; }
            // Stores the value as given and raises the change notice on every set, even when the
            // value does not change.
            set { _Passwd = value; OnPropertyChanged(() => Passwd); }
        }

        /// <summary>
        /// Смена текущей БД
        /// </summary>
        public void DBCh()
        {
            // After the item's value is toggled, the change notice is raised for the CurrentDB
            // property itself, so views bound through this property are told to refresh.
            CurrentDB.Value = !CurrentDB.Value;
            OnPropertyChanged(() => CurrentDB);
        }
    }
}
