/*
 * Defines the administrative settings section as six typed content slots on top of
 * SettingsSection. The constructor lets the base allocate the flag arrays for count slots, fills
 * each slot with its default and limits, then wires every slot's change and error events to the
 * base handlers. Those handlers set the per-slot flags and drive the lamps of this section's tree
 * node. The properties expose the slots by name and can replace them.
 */
using System;
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Административные настройки: заводской номер, код организации, номер договора, отчетный день, перевод времени, тип термопреобразователей
    /// </summary>
    public class SettingsAdminVM_v1 : SettingsSection
    {
        /// <summary>
        /// Must equal the number of slot constants, since the base sizes Contens and both flag
        /// arrays by it.
        /// </summary>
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
        /// <summary>
        /// The base constructor runs first, so Contens already exists, with every slot null, when
        /// the slots are filled below.
        /// </summary>
        public SettingsAdminVM_v1() : base(count, idPoint)
        {
            Contens[_SerNum_] = new StringContent("", "Заводской №", 12, _SerNum_);
            // Organization code and contract number accept the whole UInt32 range and start at 0.
            Contens[_OrganizationID_] = new UIntContent(0, "Код организации", 0, UInt32.MaxValue, _OrganizationID_);
            Contens[_DogovorID_] = new UIntContent(0, "Номер договора", 0, UInt32.MaxValue, _DogovorID_);
            // Reporting day starts at 1 and is limited to 1..31.
            Contens[_ReportingDays_] = new IntContent(1, "Отчетный день", 1, 31, _ReportingDays_);
            Contens[_NeedClockBrek_] = new BoolContent(false, "Перевод времени", "НЕТ", "ДА", _NeedClockBrek_);
            // Only the values 0 and 1 are accepted for the thermal converter type.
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
        /// <summary>
        /// A content set through these setters has no handlers attached, so its edits no longer
        /// reach the lamps.
        /// </summary>
        public StringContent SerNum { get { return (StringContent)Contens[_SerNum_]; } set { Contens[_SerNum_] = value; } }
        public UIntContent OrganizationID { get { return (UIntContent)Contens[_OrganizationID_]; } set { Contens[_OrganizationID_] = value; } }
        public UIntContent DogovorID { get { return (UIntContent)Contens[_DogovorID_]; } set { Contens[_DogovorID_] = value; } }
        public IntContent ReportingDays { get { return (IntContent)Contens[_ReportingDays_]; } set { Contens[_ReportingDays_] = value; } }
        public BoolContent NeedClockBrek { get { return (BoolContent)Contens[_NeedClockBrek_]; } set { Contens[_NeedClockBrek_] = value; } }
        public UIntContent Type_TC { get { return (UIntContent)Contens[_Type_TC_]; } set { Contens[_Type_TC_] = value; } }
        #endregion
    }
}
