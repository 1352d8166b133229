/*
 * Specialises IkParams so the _pwr_pp_ and _cnt_rev_ slots of Contens hold UIntContent values with
 * ranges 0..4 and 0..2. CreateContens must run before Subscribe, because Subscribe casts each slot
 * to a fixed content type and a mismatch throws InvalidCastException. Setval rebuilds every slot
 * between Unsubscribe and Subscribe so handlers follow the new objects. The StrGet*14 and
 * StrGet*15 methods turn the values returned by GetPreValue and GetValue for the two slots into
 * labels.
 */
using System;
using Unversal.Interfaces;
using Termostat.ContentClasess;

namespace DalriLin.Unit
{
    /// <summary>
    /// ИК для деревей v2 (-2, 0x10, 0x1000): контроль СФО - число (0 - нет, 1 - по D1, 2 - по D2),
    /// контроль U - пять значений (0 - нет, 1 - индивидуальный, 2 - общий, 3 - по U1, 4 - по U2).
    /// </summary>
    public class IkParams_2 : IkParams
    {
        public IkParams_2() : base()
        {
        }

        #region инициализация процедуры
        public override void CreateContens()
        {
            // Base setup runs first; the two assignments below then replace whatever it placed in
            // those two slots.
            base.CreateContens();
            // The 0 and 4 bounds match the five codes that ConvertPwr_pp labels.
            Contens[_pwr_pp_] = new UIntContent(0, "Контр. U", 0, 4, _pwr_pp_);
            Contens[_cnt_rev_] = new UIntContent(0, "Контр.СФО", 0, 2, _cnt_rev_);
        }

        /// <summary>
        /// подключение делегатов; место _cnt_rev_ здесь UIntContent
        /// </summary>
        public override void Subscribe()
        {
            ((UIntContent)Contens[0]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[0]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[1]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[1]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[5]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[5]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[9]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[9]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_pwr_pp_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_pwr_pp_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_cnt_rev_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_cnt_rev_]).eHAS_Error += Item_eHAS_Error;
            ((BoolContent)Contens[_activ_p_]).eHAS_Changed += Item_eHAS_Changed;
            ((BoolContent)Contens[_activ_p_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[2]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[2]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[6]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[6]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[7]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[7]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[8]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[8]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_t_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_t_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_Pdog_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_Pdog_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_Pdog_2_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_Pdog_2_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_Pmax_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_Pmax_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_Pmax_2_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_Pmax_2_]).eHAS_Error += Item_eHAS_Error;
        }

        /// <summary>
        /// Removes the base handlers first, then the _cnt_rev_ ones; any exception there, such as a
        /// slot holding another type, is swallowed so Setval can go on.
        /// </summary>
        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            try
            {
                ((UIntContent)Contens[_cnt_rev_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_cnt_rev_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
        }

        /// <summary>
        /// копирование элемента (как у IkParams, но контроль СФО - число)
        /// </summary>
        public override void Setval(IkParams _copy)
        {
            // Detaching must come first: the content objects are replaced below, and handlers left
            // on them would stay attached to objects this item no longer holds.
            Unsubscribe();
            _ismks = _copy._ismks;
            IsActive = _copy.IsActive;
            Contens[0] = new UIntContent(_copy.Type_pp);
            Contens[1] = new UIntContent(_copy.Class_pp);
            Contens[5] = new UIntContent(_copy.Cnt_V);
            Contens[9] = new UIntContent(_copy.Totc);
            Contens[_pwr_pp_] = new UIntContent(_copy.pwr_pp);
            // The as-cast gives null for a source that is not an IkParams_2 rather than throwing.
            IkParams_2 copy2 = _copy as IkParams_2;
            // Only an IkParams_2 source supplies a cnt_rev of this type; any other source leaves
            // the slot at a fresh default of 0 with the 0..2 range.
            Contens[_cnt_rev_] = copy2 != null ? new UIntContent(copy2.cnt_rev) : new UIntContent(0, "Контр.СФО", 0, 2, _cnt_rev_);
            Contens[_activ_p_] = new BoolContent(_copy.Activ_p);
            // These fields and the h* fields below are assigned directly, not wrapped in new
            // content objects.
            __Gmax = _copy.__Gmax;
            __Gmin = _copy.__Gmin;
            Contens[2] = new FloatContent(_copy.ves);
            Contens[6] = new FloatContent(_copy.Vmax);
            Contens[7] = new FloatContent(_copy.Vmin);
            Contens[8] = new FloatContent(_copy.Vdog);
            Contens[_t_] = new FloatContent(_copy.t);
            Contens[_Pdog_] = new FloatContent(_copy.Pdog);
            Contens[_Pdog_2_] = new FloatContent(_copy.Pdog_2);
            Contens[_Pmax_] = new FloatContent(_copy.Pmax);
            Contens[_Pmax_2_] = new FloatContent(_copy.Pmax_2);
            Pdog_base = _copy.Pdog_base;
            Pmax_base = _copy.Pmax_base;
            htype_pp = _copy.htype_pp;
            hclass_pp = _copy.hclass_pp;
            hTotc = _copy.hTotc;
            hpwr_pp = _copy.hpwr_pp;
            hcnt_V = _copy.hcnt_V;
            hcnt_rev = _copy.hcnt_rev;
            hactiv_p = _copy.hactiv_p;
            hves = _copy.hves;
            hVmax = _copy.hVmax;
            hVmin = _copy.hVmin;
            hVdog = _copy.hVdog;
            ht = _copy.ht;
            hPdog = _copy.hPdog;
            hPmax = _copy.hPmax;
            // Reattaches handlers to the freshly built objects; without it, edits would raise no
            // eHAS_Changed or eHAS_Error to this item.
            Subscribe();
        }
        #endregion

        #region вывод подсказок
        /// <summary>
        /// The as-cast yields null for anything but UIntContent, so a slot of another type throws
        /// NullReferenceException here.
        /// </summary>
        public override string StrGetPreVal14()
        {
            return ConvertCnt_rev((Contens[_cnt_rev_] as UIntContent).GetPreValue());
        }
        public override string StrGetVal14()
        {
            return ConvertCnt_rev((Contens[_cnt_rev_] as UIntContent).GetValue());
        }
        public override string StrGetPreVal15()
        {
            // Same cast rule applies to the _pwr_pp_ slot, with labels from ConvertPwr_pp.
            return ConvertPwr_pp((Contens[_pwr_pp_] as UIntContent).GetPreValue());
        }
        public override string StrGetVal15()
        {
            return ConvertPwr_pp((Contens[_pwr_pp_] as UIntContent).GetValue());
        }

        /// <summary>
        /// Codes outside 0..2 give an empty string, so a stored 3 shows as blank.
        /// </summary>
        protected static string ConvertCnt_rev(uint value)
        {
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Контроль по D1";
                case 2:
                    return "Контроль по D2";
            }
            return "";
        }

        /// <summary>
        /// Codes 1 to 4 map to individual, common, by U1 and by U2; 5 or above yields an empty
        /// string.
        /// </summary>
        protected static string ConvertPwr_pp(uint value)
        {
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Индивидуальный";
                case 2:
                    return "Общий";
                case 3:
                    return "по U1";
                case 4:
                    return "по U2";
            }
            return "";
        }
        #endregion

        #region SETS-GETS
        /// <summary>
        /// контроль СФО числом
        /// </summary>
        public new UIntContent cnt_rev
        {
            // The new modifier hides the base member, so code holding an IkParams reference
            // reaches the base one, not this slot.
            get
            {
                return (Contens[_cnt_rev_] as UIntContent);
            }
            set
            {
                // The setter only stores the object and attaches no eHAS_Changed or eHAS_Error
                // handlers to it.
                Contens[_cnt_rev_] = value;
            }
        }
        #endregion
    }
}
