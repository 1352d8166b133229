/*
 * Defines the discrete-input settings section as five unsigned content slots on SettingsSection.
 * The constructor fills all five slots and subscribes all of them to the base handlers, so slots 3
 * and 4 affect this section's lamps even though only the first three have properties here.
 * SettingsDI_VM_2 inherits this constructor unchanged and adds properties for the last two slots.
 */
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
    public class SettingsDI_VM : SettingsSection
    {
        /// <summary>
        /// Sized for all five slots, including the two without properties in this class.
        /// </summary>
        protected const int count = 5;

        protected const int _Type_IN_ = 0;
        protected const int _Tpod_IN_ = 1;
        protected const int _Level_IN_ = 2;
        /// <summary>
        /// Protected so that SettingsDI_VM_2 can expose these slots.
        /// </summary>
        protected const int _Level_IN_1_ = 3;
        protected const int _Level_IN_2_ = 4;

        /// <summary>
        /// узел дерева "Дискретный Вход" (0xA0B0C0D4)
        /// </summary>
        private const long idPoint = 2695938260L;

        #region Constructor
        public SettingsDI_VM() : base(count, idPoint)
        {
            // The function takes 0..2; the confirmation time takes any UInt32; each level is
            // limited to 0 or 1.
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
        /// <summary>
        /// Setting a slot through these properties replaces the object without attaching handlers.
        /// </summary>
        public UIntContent Type_IN { get { return (UIntContent)Contens[_Type_IN_]; } set { Contens[_Type_IN_] = value; } }
        public UIntContent Tpod_IN { get { return (UIntContent)Contens[_Tpod_IN_]; } set { Contens[_Tpod_IN_] = value; } }
        public UIntContent Level_IN { get { return (UIntContent)Contens[_Level_IN_]; } set { Contens[_Level_IN_] = value; } }
        #endregion
    }
}
