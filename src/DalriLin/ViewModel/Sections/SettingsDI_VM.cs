using System;
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Дискретный вход: функция ДВ, время подтверждения состояния, уровень нормального состояния.
    /// Места 3 и 4 (логика работы D1 и D2 СФО) показывает SettingsDI_VM_2.
    /// </summary>
    public class SettingsDI_VM : Common.BaseModel
    {
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public bool[] HASError_2;
        public bool[] HASChanged_2;
        public int indexarray;

        protected IEXTContent[] Contens;
        protected const int count = 5;

        protected const int _Type_IN_ = 0;
        protected const int _Tpod_IN_ = 1;
        protected const int _Level_IN_ = 2;
        protected const int _Level_IN_1_ = 3;
        protected const int _Level_IN_2_ = 4;

        /// <summary>
        /// узел дерева "Дискретный Вход" (0xA0B0C0D4)
        /// </summary>
        private const long idPoint = 2695938260L;

        #region Constructor
        public SettingsDI_VM()
        {
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            Contens = new IEXTContent[count];

            Contens[_Type_IN_] = new UIntContent(0, "Функция ДВ", 0, 2, _Type_IN_);
            Contens[_Tpod_IN_] = new UIntContent(0, "Время подтверждения", 0, UInt32.MaxValue, _Tpod_IN_);
            Contens[_Level_IN_] = new UIntContent(0, "Уровень нормального состояния", 0, 1, _Level_IN_);
            Contens[_Level_IN_1_] = new UIntContent(0, "Логика работы D1 СФО", 0, 1, _Level_IN_1_);
            Contens[_Level_IN_2_] = new UIntContent(0, "Логика работы D2 СФО", 0, 1, _Level_IN_2_);
            ((UIntContent)Contens[_Type_IN_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Type_IN_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_Tpod_IN_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Tpod_IN_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_Level_IN_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Level_IN_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_Level_IN_1_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Level_IN_1_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_Level_IN_2_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Level_IN_2_]).eHAS_Error += Item_eHAS_Error;
        }
        #endregion

        #region Content property
        public UIntContent Type_IN { get { return (UIntContent)Contens[_Type_IN_]; } set { Contens[_Type_IN_] = value; } }
        public UIntContent Tpod_IN { get { return (UIntContent)Contens[_Tpod_IN_]; } set { Contens[_Tpod_IN_] = value; } }
        public UIntContent Level_IN { get { return (UIntContent)Contens[_Level_IN_]; } set { Contens[_Level_IN_] = value; } }
        #endregion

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
