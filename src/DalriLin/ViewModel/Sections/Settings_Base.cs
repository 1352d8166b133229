/*
 * Defines the general settings section: four slots for network address, baud rate, report type and
 * a unit flag, plus the CRC text and a current-time value. User edits to the unit or report type
 * are broadcast through the ItemChanged override. Units read from the device come in through
 * SetUnitOfMeasure, which sets the flag and broadcasts it without going through the edit path.
 * UnitOfMeasure turns the flag back into the device form.
 */
using System;
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Общие системные настройки: адрес в сети, скорость обмена, единицы измерений, вид отчета
    /// </summary>
    public class Settings_Base : SettingsSection
    {
        /// <summary>
        /// Must match the four slot constants below.
        /// </summary>
        private const int count = 4;

        private const int _Address_ = 0;
        private const int _BaudRate_ = 1;
        private const int _Type_Rep_ = 2;
        private const int _IsMks_ = 3;

        /// <summary>
        /// узел дерева "Общие" (0xA0B0C0D0)
        /// </summary>
        private const long idPoint = 2695938256L;

        #region Constructor
        public Settings_Base() : base(count, idPoint)
        {
            // Address starts at 1 and is limited to 1..247; the baud rate starts at 9600 and
            // accepts any non-negative int.
            Contens[_Address_] = new IntContent(1, "Адрес в сети", 1, 247, _Address_);
            Contens[_BaudRate_] = new IntContent(9600, "Скорость обмена", 0, int.MaxValue, _BaudRate_);
            // The report type accepts only 0 or 1.
            Contens[_Type_Rep_] = new UIntContent(0, "Вид отчета", 0, 1, _Type_Rep_);
            Contens[_IsMks_] = new BoolContent(false, "Единицы измерений", "СИ", "МКС", _IsMks_);

            ((IntContent)Contens[_Address_]).eHAS_Changed += Item_eHAS_Changed;
            ((IntContent)Contens[_Address_]).eHAS_Error += Item_eHAS_Error;
            ((IntContent)Contens[_BaudRate_]).eHAS_Changed += Item_eHAS_Changed;
            ((IntContent)Contens[_BaudRate_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_Type_Rep_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Type_Rep_]).eHAS_Error += Item_eHAS_Error;
            ((BoolContent)Contens[_IsMks_]).eHAS_Changed += Item_eHAS_Changed;
            ((BoolContent)Contens[_IsMks_]).eHAS_Error += Item_eHAS_Error;
            // CRC and Cur_time are plain notifying properties with no slot, so they never affect
            // the lamps.
            CRC = "";
            Cur_time = DateTime.Now;
        }
        #endregion

        #region Content property
        public IntContent Address { get { return (IntContent)Contens[_Address_]; } set { Contens[_Address_] = value; } }
        public IntContent BaudRate { get { return (IntContent)Contens[_BaudRate_]; } set { Contens[_BaudRate_] = value; } }
        public UIntContent Type_Rep { get { return (UIntContent)Contens[_Type_Rep_]; } set { Contens[_Type_Rep_] = value; } }
        /// <summary>
        /// единицы измерений: false - СИ, true - МКС
        /// </summary>
        public BoolContent IsMks { get { return (BoolContent)Contens[_IsMks_]; } set { Contens[_IsMks_] = value; } }

        /// <summary>
        /// единицы измерений в виде прибора (0 - СИ, иначе МКС)
        /// </summary>
        public UInt32 UnitOfMeasure
        {
            // Maps the flag to 0 or 1, so a device value of 2 read through SetUnitOfMeasure comes
            // back here as 1.
            get { return (UInt32)(IsMks.Value ? 1 : 0); }
        }

        private string _CRC;
        public string CRC
        {
            get { return _CRC; }
            set { _CRC = value; OnPropertyChanged(() => CRC); }
        }

        private DateTime _Cur_time;
        public DateTime Cur_time
        {
            get { return _Cur_time; }
            set { _Cur_time = value; OnPropertyChanged(() => Cur_time); }
        }
        #endregion

        #region Methods
        public void SetUnitOfMeasure(UInt32 value)
        {
            // Any non-zero value means MKS: 0 gives false, while 1 or 2 both give true.
            IsMks.SetValue_n(value == 0 ? false : true);
            OnPropertyChanged(() => IsMks);
            // Broadcast on every call, whether or not the flag actually changed.
            Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), this, new ElementEventArgs(IsMks.Value));
        }

        public void SetCur_time()
        {
            Cur_time = DateTime.Now;
        }

        /// <summary>
        /// единицы измерений и вид отчета нужны архивам и текущим
        /// </summary>
        protected override void ItemChanged(int index)
        {
            switch (index)
            {
                case _IsMks_:
                    // Sent on user edits to the unit flag, the same event SetUnitOfMeasure sends
                    // for device values.
                    Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), this, new ElementEventArgs(IsMks.Value));
                    break;
                case _Type_Rep_:
                    // The report type is sent as an int, converted from the unsigned value.
                    Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnType_REP.ToString(), this, new ElementEventArgs((int)Type_Rep.Value));
                    break;
            }
        }
        #endregion
    }
}
