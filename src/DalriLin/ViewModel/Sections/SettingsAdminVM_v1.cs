using System;
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Административные настройки: заводской номер, код организации, номер договора, отчетный день, перевод времени, тип термопреобразователей
    /// </summary>
    public class SettingsAdminVM_v1 : Common.BaseModel
    {
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public bool[] HASError_2;
        public bool[] HASChanged_2;
        public int indexarray;

        protected IEXTContent[] Contens;
        protected const int count = 6;

        protected const int _SerNum_ = 0;
        protected const int _OrganizationID_ = 1;
        protected const int _DogovorID_ = 2;
        protected const int _ReportingDays_ = 3;
        protected const int _NeedClockBrek_ = 4;
        protected const int _Type_TC_ = 5;

        /// <summary>
        /// узел дерева "Административные" (0xA0B0C0D1)
        /// </summary>
        private const long idPoint = 2695938257L;

        #region Constructor
        public SettingsAdminVM_v1()
        {
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            Contens = new IEXTContent[count];

            Contens[_SerNum_] = new StringContent("", "Заводской №", 12, _SerNum_);
            Contens[_OrganizationID_] = new UIntContent(0, "Код организации", 0, UInt32.MaxValue, _OrganizationID_);
            Contens[_DogovorID_] = new UIntContent(0, "Номер договора", 0, UInt32.MaxValue, _DogovorID_);
            Contens[_ReportingDays_] = new IntContent(1, "Отчетный день", 1, 31, _ReportingDays_);
            Contens[_NeedClockBrek_] = new BoolContent(false, "Перевод времени", "НЕТ", "ДА", _NeedClockBrek_);
            Contens[_Type_TC_] = new UIntContent(0, "Тип термопреобразователей", 0, 1, _Type_TC_);
            ((StringContent)Contens[_SerNum_]).eHAS_Changed += Item_eHAS_Changed;
            ((StringContent)Contens[_SerNum_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_OrganizationID_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_OrganizationID_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_DogovorID_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_DogovorID_]).eHAS_Error += Item_eHAS_Error;
            ((IntContent)Contens[_ReportingDays_]).eHAS_Changed += Item_eHAS_Changed;
            ((IntContent)Contens[_ReportingDays_]).eHAS_Error += Item_eHAS_Error;
            ((BoolContent)Contens[_NeedClockBrek_]).eHAS_Changed += Item_eHAS_Changed;
            ((BoolContent)Contens[_NeedClockBrek_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_Type_TC_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_Type_TC_]).eHAS_Error += Item_eHAS_Error;
        }
        #endregion

        #region Content property
        public StringContent SerNum { get { return (StringContent)Contens[_SerNum_]; } set { Contens[_SerNum_] = value; } }
        public UIntContent OrganizationID { get { return (UIntContent)Contens[_OrganizationID_]; } set { Contens[_OrganizationID_] = value; } }
        public UIntContent DogovorID { get { return (UIntContent)Contens[_DogovorID_]; } set { Contens[_DogovorID_] = value; } }
        public IntContent ReportingDays { get { return (IntContent)Contens[_ReportingDays_]; } set { Contens[_ReportingDays_] = value; } }
        public BoolContent NeedClockBrek { get { return (BoolContent)Contens[_NeedClockBrek_]; } set { Contens[_NeedClockBrek_] = value; } }
        public UIntContent Type_TC { get { return (UIntContent)Contens[_Type_TC_]; } set { Contens[_Type_TC_] = value; } }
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
