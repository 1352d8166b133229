using System;
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Настройки БД: переход БД, время перехода на БД1 и БД2, текущая БД
    /// </summary>
    public class Settingsdb : Common.BaseModel
    {
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public bool[] HASError_2;
        public bool[] HASChanged_2;
        public int indexarray;

        protected IEXTContent[] Contens;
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
        public Settingsdb()
        {
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            Contens = new IEXTContent[count];

            Contens[_Type_DB_] = new UIntContent(0, "Переход БД", 0, 3, _Type_DB_);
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
            set { _Passwd = value; OnPropertyChanged(() => Passwd); }
        }

        /// <summary>
        /// Смена текущей БД
        /// </summary>
        public void DBCh()
        {
            CurrentDB.Value = !CurrentDB.Value;
            OnPropertyChanged(() => CurrentDB);
        }

        #region Handlers
        protected void Item_eHAS_Error(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                var sender_2 = (IEXTContent)sender;
                this.HASError_2[sender_2.indexarray_2] = ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            }
            catch { }
            this.HasError = hasitError();
        }

        protected void Item_eHAS_Changed(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                var sender_2 = (IEXTContent)sender;
                this.HASChanged_2[sender_2.indexarray_2] = ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            }
            catch { }
            this.HasChanged = isitchanged();
        }
        #endregion

        #region Event
        public event ContentChangedHandler eHAS_Changed;
        public event ContentErrorHandler eHAS_Error;

        protected bool _HasChanged;
        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                _HasChanged = value;
                eHAS_Changed?.Invoke(this, new ElementEventArgs(_HasChanged));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(idPoint, _HasChanged)));
                OnPropertyChanged(() => HasChanged);
            }
        }
        protected bool _HasError;
        public bool HasError
        {
            get { return _HasError; }
            set
            {
                _HasError = value;
                eHAS_Error?.Invoke(this, new ElementEventArgs(_HasError));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(idPoint, _HasError)));
                OnPropertyChanged(() => HasError);
            }
        }

        protected virtual bool isitchanged()
        {
            for (int i = 0; i < HASChanged_2.Length; i++)
                if (HASChanged_2[i] == true)
                    return true;
            return false;
        }
        protected virtual bool hasitError()
        {
            for (int i = 0; i < HASError_2.Length; i++)
                if (HASError_2[i] == true)
                    return true;
            return false;
        }
        #endregion
    }
}
