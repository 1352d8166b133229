/*
 * Holds the 18 parameter slots of one channel as typed content objects in the Contens array,
 * tracks which slots are changed or in error, and keeps each pressure value in step with a copy of
 * it on a second scale. Constructors or Setval fill the slots. Subscribe then wires each slot's
 * change and error events to Item_eHAS_Changed and Item_eHAS_Error, which store a per-slot flag by
 * the sender's indexarray_2 and fold all flags into HasChanged and HasError. The change handler
 * also builds old/new text for the enumerated slots and rewrites the partner slot of pressure
 * pairs 11/17 and 13/16 through a stored base value. Upload calls Upload on the slots in a fixed
 * order, and each hint string comes from the AppContext.IKhtm entry with the same index as its
 * slot.
 */
using System;
using Unversal.Interfaces;
using Termostat.ContentClasess;
using CommandSample;
using System.Windows.Input;
using Termostat.units;

namespace DalriLin.Unit
{
    /// <summary>
    /// Slots 3 and 4 of Contens are not filled by any constructor or by Setval, so they stay null;
    /// the loops over Contens pass over them through their try/catch.
    /// </summary>
    public class IkParams : Common.BaseModel
    {
        /// <summary>
        /// Per-slot error flags, indexed like Contens. Item_eHAS_Error writes them from events and
        /// hasitError reads them back, so HasError reflects these cached values rather than a fresh
        /// query of the slots.
        /// </summary>
        public bool[] HASError_2;
        /// <summary>
        /// Per-slot change flags, the change counterpart of HASError_2; isitchanged scans them and
        /// CopyFlags copies them between instances.
        /// </summary>
        public bool[] HASChanged_2;
        /// <summary>
        /// Raised from the HasChanged setter on the UI dispatcher, carrying the aggregated flag of
        /// the whole set rather than that of one slot.
        /// </summary>
        public event ContentChangedHandler eHAS_Changed;
        /// <summary>
        /// Raised synchronously from the HasError setter with the aggregated error flag.
        /// </summary>
        public event ContentErrorHandler eHAS_Error;
        public int indexarray = 0;
        /// <summary>
        /// Slot table. The index of each slot equals the matching constant below, and the last
        /// constructor argument of each content is that same index.
        /// </summary>
        protected IEXTContent[] Contens;
        /// <summary>
        /// Sizes Contens and both flag arrays; every index constant must stay below it, and
        /// CopyFlags copies exactly this many entries.
        /// </summary>
        protected const int count = 18;
        
        /// <summary>
        /// Label used by the FunctionOnchengedmsg methods; its length plus 4 sets the width of the
        /// old-value column.
        /// </summary>
        protected const String Prev = "cтарое значение";
        protected const String NewValue = "новое значение";

        #region оригинал XML-файла
        /// <summary>
        /// Slot indices into Contens. Indices 3 and 4 have no constant; 16 and 17 hold the
        /// second-scale copies of Pmax (13) and Pdog (11).
        /// </summary>
        public const int _type_pp_ = 0;
        public const int _class_pp_ = 1;
        public const int _ves_ = 2;
        public const int _cnt_V_ = 5;
        public const int _Vmax_ = 6;
        public const int _Vmin_ = 7;
        public const int _Vdog_ = 8;
        public const int _Totc_ = 9;
        public const int _t_ = 10;
        public const int _Pdog_ = 11;
        public const int _activ_p_ = 12;
        public const int _Pmax_ = 13;
        public const int _cnt_rev_ = 14;
        public const int _pwr_pp_ = 15;
        //существующий код оставляем как есть, так как что меньше будет накладок с платой
        public const int _Pmax_2_ = 16;
        public const int _Pdog_2_ = 17;

        /// <summary>
        /// преобразование в строку если биты
        /// </summary>
        protected string convertifbinary(uint value, string res1, string res2)
        {
            // Example: value 0 gives res1, 1 gives res2, and 7 falls through to "7".
            if (value == 0)
                return res1;
            else
                if (value == 1)
                return res2;
            else
                return value.ToString();
        }
        /// <summary>
        /// преобразование в строку если тройное в значения XML-файла
        /// </summary>
        protected string convertthree(uint value, string res1, string res2, string res3)
        {
            // Only 0, 1 and 2 map to the given labels; any other value is returned as its decimal
            // text.
            switch (value)
            {
                case 0:
                    return res1;
                case 1:
                    return res2;
                case 2:
                    return res3;
            }
            return value.ToString();
        }
        /// <summary>
        /// Форматирование строки веса
        /// </summary>
        protected string vesforma(float value)
        {
            // Builds a format pattern whose count of fixed decimals shrinks as the integer part
            // grows. Example: value 12.5 truncates to 12 (two characters), the loop runs 6 - 2 - 1
            // = 3 times, and the result is "{0:0.0000#}"; for 0.5 it is "{0:0.00000#}".
            double count_left = Math.Truncate(value);
            int count_int_p1 = count_left.ToString().Length;
            string str_res = "{0:0.0";
            try
            {
                // When the integer part has six or more characters the bound is zero or negative,
                // the loop does not run and the result is "{0:0.0#}". A minus sign counts toward
                // the length.
                for (int i = 0; i < 6 - count_int_p1 - 1; i++)
                {
                    str_res += "0";
                }
                str_res += "#}";
            }
            catch { }
            // Returns the pattern itself, not the formatted number; the caller must apply it with
            // string.Format.
            return str_res;
        }
        /// <summary>
        /// конструктор, по умолч
        /// </summary>
        public IkParams()
        {
            // The arrays must exist before CreateContens writes into them. Both methods are
            // virtual, so a subclass override runs here before that subclass's own constructor
            // body. Handlers are not attached by this constructor; Subscribe has to be called
            // afterwards.
            CreateArrays();
            // Sets the field directly, bypassing isMKS, so no property notifications are raised
            // during construction.
            _ismks = false;
            CreateContens();
            this.IsActive = false;
        }
        #endregion
        #region команды для вызова подсказок

        private ICommand _cntCommand;
        public ICommand cntCommand
        {
            get
            {
                if (_cntCommand == null)
                {
                    // Created on first read and reused afterwards; the null second argument is
                    // passed to RelayCommand as it stands.
                    _cntCommand = new RelayCommand(OncntCommand, null);
                }
                return _cntCommand;
            }
        }
        public virtual void OncntCommand(object obj)
        {
            // The parameter is expected to be a slot number as text; for example "5" opens the
            // help entry IKhtm[5]. A null or non-numeric parameter, or a failing lookup, ends in
            // the empty catch and nothing is shown.
            string strobj = obj as string;
            int a = -1;
            try
            {
                a = int.Parse(strobj);
                htmlStore help = Singleton<Termostat.units.AppContext>.Instance.IKhtm[a];
                if (help != null)
                {
                    Win.HelpWin win = new Win.HelpWin(help.name, help.description);
                    // ShowDialog blocks until the help window is closed.
                    win.ShowDialog();
                    win = null;
                }
            }
            catch { }
        }
        #endregion
        #region инициализация процедуры
        /// <summary>
        /// Called by the default constructor; it replaces all three arrays, so any flags and
        /// contents held before are discarded.
        /// </summary>
        public virtual void CreateArrays()
        {
            //таблицы обработки ошибок TC-100
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];

            //таблица данных
            Contens = new IEXTContent[count];
        }

        public virtual void CreateContens()
        {
            // Slots are placed by literal index here, and each content receives that same index as
            // its last argument.
            Contens[0] = new UIntContent(0, "Тип ПР", 0, 1, _type_pp_);
            Contens[1] = new UIntContent(0, "Класс ПР", 0, 1, _class_pp_);
            Contens[5] = new UIntContent(0, "Контр. V", 0, 5, _cnt_V_);
            Contens[9] = new UIntContent(1000, "Tотс.", 60, 1000, _Totc_);
            Contens[_pwr_pp_] = new UIntContent(0, "Контр. U", 0, 2, _pwr_pp_);
            // Slot 14 is labelled "Нет"/"Контроль" here, matching StrGetVal14, while the
            // parameterized constructor labels it "Выкл"/"Вкл".
            Contens[_cnt_rev_] = new BoolContent(false, "Контр.СФО", "Нет", "Контроль", _cnt_rev_);
            Contens[_activ_p_] = new BoolContent(false, "Датчик P", "Выкл", "Вкл", _activ_p_);
            // Plain values with no slot in Contens, so they take no part in flags or Upload.
            __Gmax = 0;
            __Gmin = 0;
            Contens[2] = new FloatContent(1, "Вес имп.", 0.000001f, 999.999999f, "{0:0.0#####}", "", _ves_);
            Contens[6] = new FloatContent(100, "Vmax", 0, 9999.999f, "{0:0.0##}", _Vmax_);
            Contens[7] = new FloatContent(1, "Vmin", 0, 9999.999f, "{0:0.0##}", _Vmin_);
            Contens[8] = new FloatContent(1, "V дог.", 0, 9999.999f, "{0:0.0##}", _Vdog_);
            Contens[_t_] = new FloatContent(70, "t дог.", 0, 180, _t_);
            // The default 0.2941995 equals 3 × 0.0980665, so the second-scale copy in slot 17
            // starts at exactly 3.0.
            Contens[_Pdog_] = new FloatContent((float)Math.Round(0.2941995f, 4), "P дог.", 0, 2.5f, "{0:0.0###}", _Pdog_);
            // The value 2.5 / 0.0980665 = 25.4929..., rounded to 25.493, is passed in the same
            // position as the 2.5 of slot 11, expressed on the second scale.
            Contens[_Pdog_2_] = new FloatContent((float)Math.Round(3.0, 3), "P дог.", 0, (float)Math.Round(2.5f / 0.0980665, 3), "{0:0.0##}", _Pdog_2_);
            Contens[_Pmax_] = new FloatContent(1.6f, "Pmax.", 0, 2.5f, "{0:0.0###}", _Pmax_);
            // 16.3149 rounds to 16.315, the same as 1.6 / 0.0980665 = 16.3155 rounded to three
            // decimals, so slots 13 and 16 start in step.
            Contens[_Pmax_2_] = new FloatContent((float)Math.Round(16.3149, 3), "Pmax.", 0, (float)Math.Round(2.5f / 0.0980665, 3), "{0:0.0##}", _Pmax_2_);
            // The bases match the defaults of slots 11 and 13, so the first change event compares
            // against matching values and does not rewrite a partner slot that is already in step.
            _Pdog_base = 0.2941995f;
            _Pmax_base = 1.6f;
            // Entries 0, 1, 2 and 5 to 15 of IKhtm are read here directly, so each of them must
            // exist and be non-null when a default instance is built.
            htype_pp = Singleton<Termostat.units.AppContext>.Instance.IKhtm[0].brief;
            hclass_pp = Singleton<Termostat.units.AppContext>.Instance.IKhtm[1].brief;
            hTotc = Singleton<Termostat.units.AppContext>.Instance.IKhtm[9].brief;
            hpwr_pp = Singleton<Termostat.units.AppContext>.Instance.IKhtm[15].brief;
            hcnt_V = Singleton<Termostat.units.AppContext>.Instance.IKhtm[5].brief;
            hcnt_rev = Singleton<Termostat.units.AppContext>.Instance.IKhtm[14].brief;
            hactiv_p = Singleton<Termostat.units.AppContext>.Instance.IKhtm[12].brief;
            hves = Singleton<Termostat.units.AppContext>.Instance.IKhtm[2].brief;
            hVmax = Singleton<Termostat.units.AppContext>.Instance.IKhtm[6].brief;
            hVmin = Singleton<Termostat.units.AppContext>.Instance.IKhtm[7].brief;
            hVdog = Singleton<Termostat.units.AppContext>.Instance.IKhtm[8].brief;
            ht = Singleton<Termostat.units.AppContext>.Instance.IKhtm[10].brief;
            hPdog = Singleton<Termostat.units.AppContext>.Instance.IKhtm[11].brief;
            hPmax = Singleton<Termostat.units.AppContext>.Instance.IKhtm[13].brief;
            
        }
        /// <summary>
        /// подключение делегатов
        /// </summary>
        public virtual void Subscribe()
        {


            (Contens[0] as UIntContent).eHAS_Changed += Item_eHAS_Changed;//0
            (Contens[0] as UIntContent).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[1]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[1]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[5]).eHAS_Changed += Item_eHAS_Changed; ;
            ((UIntContent)Contens[5]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[9]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[9]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_pwr_pp_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_pwr_pp_]).eHAS_Error += Item_eHAS_Error;
            ((BoolContent)Contens[_cnt_rev_]).eHAS_Changed += Item_eHAS_Changed;
            ((BoolContent)Contens[_cnt_rev_]).eHAS_Error += Item_eHAS_Error;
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
        /// Each detach sits in its own try, so a null slot or a content of another type only skips
        /// that one pair while the rest are still detached.
        /// </summary>
        protected virtual void Unsubscribe()
        {
            try
            {
                ((UIntContent)Contens[0]).eHAS_Changed -= Item_eHAS_Changed;//0
            }
            catch { }
            try
            {
                ((UIntContent)Contens[0]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[1]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[1]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[5]).eHAS_Changed -= Item_eHAS_Changed; ;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[5]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[9]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[9]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[_pwr_pp_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((UIntContent)Contens[_pwr_pp_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((BoolContent)Contens[_cnt_rev_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((BoolContent)Contens[_cnt_rev_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((BoolContent)Contens[_activ_p_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((BoolContent)Contens[_activ_p_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[2]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[2]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[6]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[6]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[7]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[7]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[8]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[8]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[_t_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[_t_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((PressureContent)Contens[_Pdog_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((PressureContent)Contens[_Pdog_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((PressureContent)Contens[_Pdog_2_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((PressureContent)Contens[_Pdog_2_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((PressureContent)Contens[_Pmax_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((PressureContent)Contens[_Pmax_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[_Pmax_2_]).eHAS_Changed -= Item_eHAS_Changed;
            }
            catch { }
            try
            {
                ((FloatContent)Contens[_Pmax_2_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch
            { }
        }
        /// <summary>
        /// Maps the previous boolean of slot 14 to "Контроль" for true and "Нет" for false.
        /// </summary>
        public virtual string StrGetPreVal14()
        {
            return (Contens[_cnt_rev_] as BoolContent).GetPreValue() ? "Контроль" : "Нет";
        }
        public virtual string StrGetVal14()
        {
            return (Contens[_cnt_rev_] as BoolContent).GetValue() ? "Контроль" : "Нет";
        }
        /// <summary>
        /// копирование элемента
        /// </summary>
        /// <param name="_copy"></param>
        public virtual void Setval(IkParams _copy)
        {
            // Detaches the handlers from the current slot objects before they are replaced, so the
            // old objects no longer call into this instance.
            Unsubscribe();
            // Direct field copy, so no isMKS notification is raised here.
            _ismks = _copy._ismks;
            IsActive = _copy.IsActive;
            // Wrapping the source's contents in new objects gives this instance its own content
            // objects for these slots. Subscribe at the end attaches handlers to them; no property
            // change is raised here, the caller raises it (tvparams.Update).
            Contens[0] = new UIntContent(_copy.Type_pp);
            Contens[1] = new UIntContent(_copy.Class_pp);
            Contens[5] = new UIntContent(_copy.Cnt_V);
            Contens[9] = new UIntContent(_copy.Totc);
            Contens[_pwr_pp_] = new UIntContent(_copy.pwr_pp);
            Contens[_cnt_rev_] = new BoolContent(_copy.cnt_rev);
            Contens[_activ_p_] = new BoolContent(_copy.Activ_p);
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
            // Goes through the Pdog_base setter: when the copied base differs, a rewrite of slots
            // 11 and 17 from that base is queued to run later on the UI dispatcher.
            Pdog_base = _copy.Pdog_base;
            Pmax_base = _copy.Pmax_base;
            // Hint texts are reloaded from IKhtm rather than taken from _copy.
            htype_pp = Singleton<Termostat.units.AppContext>.Instance.IKhtm[0].brief;
            hclass_pp = Singleton<Termostat.units.AppContext>.Instance.IKhtm[1].brief;
            hTotc = Singleton<Termostat.units.AppContext>.Instance.IKhtm[9].brief;
            hpwr_pp = Singleton<Termostat.units.AppContext>.Instance.IKhtm[15].brief;
            hcnt_V = Singleton<Termostat.units.AppContext>.Instance.IKhtm[5].brief;
            hcnt_rev = Singleton<Termostat.units.AppContext>.Instance.IKhtm[14].brief;
            hactiv_p = Singleton<Termostat.units.AppContext>.Instance.IKhtm[12].brief;
            hves = Singleton<Termostat.units.AppContext>.Instance.IKhtm[2].brief;
            hVmax = Singleton<Termostat.units.AppContext>.Instance.IKhtm[6].brief;
            hVmin = Singleton<Termostat.units.AppContext>.Instance.IKhtm[7].brief;
            hVdog = Singleton<Termostat.units.AppContext>.Instance.IKhtm[8].brief;
            ht = Singleton<Termostat.units.AppContext>.Instance.IKhtm[10].brief;
            hPdog = Singleton<Termostat.units.AppContext>.Instance.IKhtm[11].brief;
            hPmax = Singleton<Termostat.units.AppContext>.Instance.IKhtm[13].brief;
            // Re-attaches the handlers to the new slot objects; without it their changes and
            // errors would not reach the flag arrays.
            Subscribe();
        }

        /// <summary>
        /// Builds a wired instance from raw values. Both pressures are given on the first scale,
        /// and their second-scale copies are derived by dividing by 0.0980665. The pressure bases
        /// and hint strings are not set here, so _Pdog_base and _Pmax_base start at 0.
        /// </summary>
        public IkParams(
       bool __ismks,
       bool __IsActive,
        uint __type_pp/*0*/,
        uint __class_pp/*1*/,
        float __ves/*2*/,
        float __Gmax/*fload*/,
        float __Gmin/*fload*/,
        uint __cnt_V/*5*/,
        float __Vmax/*6*/,
        float __Vmin/*7*/,
        float __Vdog/*8*/,
        uint __Totc/*9*/,
        float __t/*10*/,
        float __Pdog/*11*/,
        uint __activ_p/*12*/, // 4-byte - 7 bit
        float __Pmax/*13*/,
        uint __cnt_rev,
        uint __pwr_pp)
        {
            //таблицы обработки ошибок TC-100
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            //таблица данных
            Contens = new IEXTContent[count];
            this.IsActive = __IsActive;
            _ismks = __ismks;

            Contens[0] = new UIntContent(__type_pp, "Тип ПР", 0, 1, 0);
            Contens[1] = new UIntContent(__class_pp, "Класс ПР", 0, 1, 1);
            Contens[5] = new UIntContent(__cnt_V, "Контр. V", 0, 5, 5);
            Contens[9] = new UIntContent(__Totc, "Tотс", 60, 1000, 9);
            Contens[_pwr_pp_] = new UIntContent(__pwr_pp, "Контр. U", 0, 2, _pwr_pp_);
            // Any non-zero __cnt_rev or __activ_p becomes true.
            Contens[_cnt_rev_] = new BoolContent(__cnt_rev == 0 ? false : true, "Контр.СФО", "Выкл", "Вкл", _cnt_rev_);
            Contens[_activ_p_] = new BoolContent(__activ_p == 0 ? false : true, "Датчик P", "Выкл", "Вкл", _activ_p_);
            this.__Gmax = __Gmax;
            this.__Gmin = __Gmin;
            Contens[2] = new FloatContent(__ves, "Вес имп.", 0.000001f, 999.999999f, "{0:0.0#####}", "", 2);
            Contens[6] = new FloatContent(__Vmax, "Vmax", 0, 9999.999f, "{0:0.0##}", 6);
            Contens[7] = new FloatContent(__Vmin, "Vmin", 0, 9999.999f, "{0:0.0##}", 7);
            Contens[8] = new FloatContent(__Vdog, "V дог.", 0, 9999.999f, "{0:0.0##}", 8);
            Contens[_t_] = new FloatContent(__t, "t дог.", 0, 180, _t_);
            // Example: __Pdog 0.2941995 becomes 0.2942 after four-decimal rounding, and slot 17
            // gets 0.2941995 / 0.0980665 = 3.0.
            Contens[_Pdog_] = new FloatContent((float)Math.Round(__Pdog, 4), "P дог.", 0, 2.5f, "{0:0.0###}", _Pdog_);
            Contens[_Pdog_2_] = new FloatContent((float)Math.Round(__Pdog / 0.0980665f, 3), "P дог.", 0, (float)Math.Round(2.5f / 0.0980665, 3), "{0:0.0##}", _Pdog_2_);
            Contens[_Pmax_] = new FloatContent((float)Math.Round(__Pmax, 4), "Pmax.", 0, 2.5f, "{0:0.0###}",_Pmax_);
            // Example: __Pmax 1.6 gives slot 16 the value 16.315.
            Contens[_Pmax_2_] = new FloatContent((float)Math.Round(__Pmax / 0.0980665f, 3), "Pmax.", 0, (float)Math.Round(2.5f / 0.0980665, 3), "{0:0.0##}", _Pmax_2_);
            // Called last so that every slot exists before the handlers are attached.
            Subscribe();
        }
        /// <summary>
        /// выгрузка всех значений
        /// </summary>
        internal void Upload()
        {
            // Calls Upload on each slot in this fixed order, with slot 14 handled by the switch
            // below and pwr_pp last.
            Type_pp.Upload();
            Class_pp.Upload();
            ves.Upload();
            Cnt_V.Upload();
            Vmax.Upload();
            Vmin.Upload();
            Vdog.Upload();
            Totc.Upload();
            t.Upload();
            Pdog.Upload();
            Pdog_2.Upload();
            Activ_p.Upload();
            Pmax.Upload();
            Pmax_2.Upload();
            // For TreeCode -2, 16 and 4096 this instance is cast to IkParams_2 and the cnt_rev of
            // that type is used. For those codes the instance must actually be an IkParams_2, or
            // the cast throws InvalidCastException, which is not caught here.
            switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
            {
                case -2:
                case 16:
                case 4096:
                    ((IkParams_2)this).cnt_rev.Upload();
                    break;
                default:
                    cnt_rev.Upload();
                    break;
            }
            pwr_pp.Upload();
        }
        protected void Item_eHAS_Error(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                // The sender is matched to its slot by indexarray_2. A sender that is not an
                // IEXTContent leaves myobj null and lands in the empty catch.
                IEXTContent myobj = sender as IEXTContent;
                HASError_2[myobj.indexarray_2] = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            }
            catch { }
            // Runs even when the flag update failed, so every error event refreshes the aggregate
            // from the cached flags.
            HasError = hasitError();
        }
        #endregion
        #region вывод подсказок

        /// <summary>
        /// Hint texts for the bound fields, filled by CreateContens and Setval.
        /// </summary>
        public string htype_pp { get; set; }
        public string hclass_pp { get; set; }
        public string hTotc { get; set; }
        public string hpwr_pp { get; set; }
        public string hcnt_V { get; set; }
        public string hcnt_rev { get; set; }
        public string hactiv_p { get; set; }
        public string hves { get; set; }
        public string hVmax { get; set; }
        public string hVmin { get; set; }
        public string hVdog { get; set; }
        public string ht { get; set; }
        public string hPdog { get; set; }
        public string hPmax { get; set; }

        public string StrGetPreVal0()
        {
            // Shows the previous value of slot 0; values other than 0 and 1 give an empty string.
            uint value = (Contens[0] as UIntContent).GetPreValue();
            switch (value)
            {
                case 0:
                    return "1-Электронный";
                case 1:
                    return "2-Механический";
            }
            return "";
        }
        public string StrGetVal0()
        {
            uint value = (Contens[0] as UIntContent).GetValue();
            switch (value)
            {
                case 0:
                    return "1-Электронный";
                case 1:
                    return "2-Механический";
            }
            return "";
        }

        /// <summary>
        /// Returns text only while slot 0 reports HasChanged, otherwise "", so storing the result
        /// clears a message left from an earlier change.
        /// </summary>
        protected string FunctionOnchengedmsg0()
        {
            if ((Contens[0] as UIntContent).HasChanged)
            {
                string olvval = StrGetPreVal0();
                string newval = StrGetVal0();
                // Builds a two-line layout whose column widths come from the text lengths.
                // Example: old "1-Электронный" (13 chars) and new "2-Механический" (14) give
                // "{0,-0}{1,-19}= {2,-17}\n{3,-18}= {4,-18}", so the labels are padded with four
                // spaces and each value carries four trailing spaces.
                string fmtstr = string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n{{3,-{3}}}= {{4,-{4}}}", new object[] { 0, Prev.Length + 4, olvval.Length + 4, NewValue.Length + 4, newval.Length + 4 });
                return string.Format(fmtstr, new object[] { "", Prev, olvval, NewValue, newval });
            }
            return "";
        }
        /// <summary>
        /// Аналогично
        /// </summary>
        public string StrGetPreVal1()
        {
            uint value = (Contens[1] as UIntContent).GetPreValue();
            switch (value)
            {
                case 0:
                    return "1";
                case 1:
                    return "2";
            }
            return "";
        }
        public string StrGetVal1()
        {
            uint value = (Contens[1] as UIntContent).GetValue();
            switch (value)
            {
                case 0:
                    return "1";
                case 1:
                    return "2";
            }
            return "";
        }

        /// <summary>
        /// Same layout as FunctionOnchengedmsg0, applied to slot 1, whose codes 0 and 1 show as "1"
        /// and "2".
        /// </summary>
        protected string FunctionOnchengedmsg1()
        {
            if ((Contens[1] as UIntContent).HasChanged)
            {
                string olvval = StrGetPreVal1();
                string newval = StrGetVal1();
                string fmtstr = string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n{{3,-{3}}}= {{4,-{4}}}", new object[] { 0, Prev.Length + 4, olvval.Length + 4, NewValue.Length + 4, newval.Length + 4 });
                return string.Format(fmtstr, new object[] { "", Prev, olvval, NewValue, newval });
            }
            return "";
        }
        /// <summary>
        /// Codes 0 to 2 map to labels and any other code gives ""; it is virtual so a subclass can
        /// relabel slot 15.
        /// </summary>
        public virtual string StrGetPreVal15()
        {
            uint value = (Contens[_pwr_pp_] as UIntContent).GetPreValue();
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Общий";
                case 2:
                    return "Индивидуальный";
            }
            return "";
        }
        public virtual string StrGetVal15()
        {
            uint value = (Contens[_pwr_pp_] as UIntContent).GetValue();
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Общий";
                case 2:
                    return "Индивидуальный";
            }
            return "";
        }

        /// <summary>
        /// Virtual so that a subclass can change this message together with StrGetPreVal15 and
        /// StrGetVal15.
        /// </summary>
        protected virtual string FunctionOnchengedmsg15()
        {
            if ((Contens[_pwr_pp_] as UIntContent).HasChanged)
            {
                string olvval = StrGetPreVal15();
                string newval = StrGetVal15();
                string fmtstr = string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n{{3,-{3}}}= {{4,-{4}}}", new object[] { 0, Prev.Length + 4, olvval.Length + 4, NewValue.Length + 4, newval.Length + 4 });
                return string.Format(fmtstr, new object[] { "", Prev, olvval, NewValue, newval });
            }
            return "";
        }
        /// <summary>
        /// Slot 5 has the six codes 0 to 5; the long labels here differ from the short ones in
        /// ConvertConrtV.
        /// </summary>
        public string StrGetPreVal5()
        {
            uint value = (Contens[5] as UIntContent).GetPreValue();
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подстановки1";
                case 2:
                    return "Без подстановки2";
                case 3:
                    return "С подстановкой";
                case 4:
                    return "С подстановкой и U";
                case 5:
                    return "Счёт отменён";
            }
            return "";
        }
        public string StrGetVal5()
        {
            uint value = (Contens[5] as UIntContent).GetValue();
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подстановки1";
                case 2:
                    return "Без подстановки2";
                case 3:
                    return "С подстановкой";
                case 4:
                    return "С подстановкой и U";
                case 5:
                    return "Счёт отменён";
            }
            return "";
        }

        protected string FunctionOnchengedmsg5()
        {
            if ((Contens[5] as UIntContent).HasChanged)
            {
                string olvval = StrGetPreVal5();
                string newval = StrGetVal5();
                string fmtstr = string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n{{3,-{3}}}= {{4,-{4}}}", new object[] { 0, Prev.Length + 4, olvval.Length + 4, NewValue.Length + 4, newval.Length + 4 });
                return string.Format(fmtstr, new object[] { "", Prev, olvval, NewValue, newval });
            }
            return "";
        }
        #endregion
        #region Установка или получение статусов

        /// <summary>
        /// Stores the sender's change flag, refreshes the message of enumerated slots 0, 1, 5 and
        /// 15, and keeps each pressure pair in step through its base field. Any exception inside is
        /// swallowed, and the aggregate is still recomputed at the end.
        /// </summary>
        protected virtual void Item_eHAS_Changed(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                IEXTContent myobj = sender as IEXTContent;
                HASChanged_2[myobj.indexarray_2] = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
                // Cases 13, 16 and 11 are written as literals but match the constants _Pmax_,
                // _Pmax_2_ and _Pdog_.
                switch (myobj.indexarray_2)
                {
                    case 0:
                        (Contens[0] as UIntContent).msgonCH = FunctionOnchengedmsg0();
                        break;
                    case 1:
                        (Contens[1] as UIntContent).msgonCH = FunctionOnchengedmsg1();
                        break;
                    case 15:
                        (Contens[15] as UIntContent).msgonCH = FunctionOnchengedmsg15();
                        break;
                    case 5:
                        (Contens[5] as UIntContent).msgonCH = FunctionOnchengedmsg5();
                        break;

                    case 13:
                        {
                            // Example: Pmax set to 2.0 while the base is 1.6. The rounded values
                            // differ, so the base becomes 2.0, and slot 16 is set to 2.0 /
                            // 0.0980665 = 20.394 after rounding and then uploaded.
                            float value = (Contens[13] as FloatContent).Value;
                            float v = (float)Math.Round(value, 4);
                            // Comparing at four decimals lets a value already in step with the
                            // base leave the partner untouched. In the 2.0 example, if slot 16's
                            // change comes back through this handler, 20.394 × 0.0980665 = 1.99997
                            // rounds to 2.0 and matches the base, so nothing further is written.
                            if (((float)Math.Round(_Pmax_base, 4)).Equals(v) == false)
                            {
                                _Pmax_base = value;
                                (Contens[_Pmax_2_] as FloatContent).SetValue_n((float)Math.Round(_Pmax_base / 0.0980665f, 3));
                                OnPropertyChanged(() => Pmax_2);
                                (Contens[_Pmax_2_] as FloatContent).Upload();
                            }
                            OnPropertyChanged(() => Pmax);
                            OnPropertyChanged(() => Pmax_2);
                            break;
                        }
                    case 16:
                        {
                            // Slot 16 is converted back to the first scale before the comparison;
                            // the base then stores the converted, unrounded value, while slot 13
                            // receives it rounded to four decimals.
                            float value = (Contens[_Pmax_2_] as FloatContent).Value * 0.0980665f;
                            float v = (float)Math.Round(value, 4);
                            if (((float)Math.Round(_Pmax_base, 4)).Equals(v) == false)
                            {
                                _Pmax_base = value;
                                (Contens[13] as FloatContent).SetValue_n((float)Math.Round(_Pmax_base, 4));
                                OnPropertyChanged(() => Pmax);
                                (Contens[13] as FloatContent).Upload();
                            }
                            OnPropertyChanged(() => Pmax);
                            OnPropertyChanged(() => Pmax_2);
                            break;
                        }
                    case _Pdog_2_:
                        {
                            // Same steps as case 16, applied to the Pdog pair; slot 11 is set here
                            // without an Upload call.
                            float value = (Contens[_Pdog_2_] as FloatContent).Value * 0.0980665f;
                            float v = (float)Math.Round(value, 4);
                            if (((float)Math.Round(_Pdog_base, 4)).Equals(v) == false)
                            {
                                _Pdog_base = value;
                                (Contens[11] as FloatContent).SetValue_n((float)Math.Round(_Pdog_base, 4));
                                OnPropertyChanged(() => Pdog);
                            }
                            OnPropertyChanged(() => Pdog);
                            OnPropertyChanged(() => Pdog_2);
                            break;
                        }
                    case 11:
                        {
                            // Example: Pdog 0.5 while the base is 0.2941995 sets the base to 0.5
                            // and slot 17 to 0.5 / 0.0980665 = 5.099.
                            float value = (Contens[11] as FloatContent).Value;
                            float v = (float)Math.Round(value, 4);
                            if (((float)Math.Round(_Pdog_base, 4)).Equals(v) == false)
                            {
                                _Pdog_base = value;
                                (Contens[_Pdog_2_] as FloatContent).SetValue_n((float)Math.Round(_Pdog_base / 0.0980665f, 3));
                            }
                            OnPropertyChanged(() => Pdog_2);
                            OnPropertyChanged(() => Pdog);
                            break;
                        }
                }
            }
            catch { }
            // Recomputed from the cached per-slot flags after every change event, whichever path
            // the switch took.
            HasChanged = isitchanged();
        }
        /// <summary>
        /// задание об изменении контенка
        /// </summary>

        public bool HasChanged
        {
            get
            {
                return _HasChanged;
            }
            set
            {
                // The field changes at once, but the event and the notification are queued on the
                // UI dispatcher; the lambda reads _HasChanged when it runs, so two quick sets both
                // report the later value.
                _HasChanged = value;
                DalriLin.Common.UiDispatcher.BeginInvoke(new Action(() =>
                {
                    eHAS_Changed?.Invoke(this, new UEventPools.ElementEventArgs(_HasChanged));
                    OnPropertyChanged(() => HasChanged);
                }), true);
            }
        }
        /// <summary>
        /// Задание об ошибки контрола
        /// </summary>
        public bool HasError
        {
            get
            {
                return _HasError;
            }
            set
            {
                _HasError = value;
                // Unlike HasChanged, the error event and the notification are raised on the
                // calling thread before the setter returns.
                eHAS_Error?.Invoke(this, new UEventPools.ElementEventArgs(_HasError));
                OnPropertyChanged(() => HasError);
            }
        }
        /// <summary>
        /// Обновление состояния изменений, если хотябы один контент имеет TRUE то результат TRUE
        /// </summary>
        /// <returns> результат</returns>
        public virtual bool ISitchanged()
        {
            // Queries every slot directly and refreshes HASChanged_2 from the answers, unlike
            // isitchanged, which only reads the cached array; it does not assign HasChanged.
            bool result = false;
            for (int index = 0; index < Contens.Length; index++)
            {
                try
                {
                    HASChanged_2[index] = Contens[index].HasChanged;
                    result |= Contens[index].HasChanged;
                }
                catch
                {
                    // A null slot, such as 3 or 4, throws here; its cached flag is forced to false
                    // and the running result is kept.
                    result = result;
                    HASChanged_2[index] = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Checks the cached flags only and returns true at the first flagged slot.
        /// </summary>
        protected virtual bool isitchanged()
        {
            for (int i = 0; i < HASChanged_2.Length; i++)
                if (HASChanged_2[i]) return true;
            return false;
        }
        /// <summary>
        /// Обновления состояния ошибок, если хотябы один контент имеет TRUE то результат TRUE
        /// </summary>
        public bool ISitError()
        {
            // Error counterpart of ISitchanged: refreshes HASError_2 from each slot and returns
            // the OR of them without assigning HasError.
            bool result = false;
            for (int index = 0; index < Contens.Length; index++)
            {
                try
                {
                    HASError_2[index] = Contens[index].HasError;
                    result |= Contens[index].HasError;
                }
                catch
                {
                    result = result;
                    HASError_2[index] = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Used by Item_eHAS_Error; it reads the cached flags only.
        /// </summary>
        protected virtual bool hasitError()
        {
            for (int i = 0; i < HASError_2.Length; i++)
                if (HASError_2[i]) return true;
            return false;
        }
        public void ClearFlags()
        {
            // Only the aggregates are reset. HASChanged_2 and HASError_2 keep their entries, so
            // the next slot event recomputes the aggregates from them and may set them true again.
            HasChanged = false;
            HasError = false;
        }
        #endregion
        #region SETS-GETS
        public bool isMKS
        {
            get
            {
                return this._ismks;
            }
            set
            {
                // Pmax and Pdog are notified as well because their display depends on this flag;
                // Pmax_2 and Pdog_2 are notified by SetISmks, not here.
                _ismks = value;
                OnPropertyChanged(() => isMKS);
                OnPropertyChanged(() => Pmax);
                OnPropertyChanged(() => Pdog);
            }
        }
        /// <summary>
        /// копирование элемента.
        /// </summary>
        /// <param name="_copy"></param>
        public IkParams(IkParams _copy)
        {
            // Builds the arrays itself instead of calling CreateArrays. Unlike Setval it does not
            // subscribe, copy the pressure bases or load hints, so _Pdog_base and _Pmax_base stay
            // 0 and slot events go unseen until Subscribe is called.
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            Contens = new IEXTContent[count];
            _ismks = _copy._ismks;
            IsActive = _copy.IsActive;
            Contens[0] = new UIntContent(_copy.Type_pp);
            Contens[1] = new UIntContent(_copy.Class_pp);
            Contens[5] = new UIntContent(_copy.Cnt_V);
            Contens[9] = new UIntContent(_copy.Totc);
            Contens[_pwr_pp_] = new UIntContent(_copy.pwr_pp);
            Contens[_cnt_rev_] = new BoolContent(_copy.cnt_rev);
            Contens[_activ_p_] = new BoolContent(_copy.Activ_p);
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
        }
        /// <summary>
        /// Установка флагов ошибок
        /// </summary>
        /// <param name="Copy"></param>
        public void CopyFlags(IkParams Copy)
        {
            // Copies count entries of both flag arrays, so Copy must have arrays of at least that
            // length.
            for (int i = 0; i < count; i++)
            {
                HASChanged_2[i] = Copy.HASChanged_2[i];
                HASError_2[i] = Copy.HASError_2[i];
            }
            // Only HasChanged is pushed through its setter; HasError keeps its current value.
            HasChanged = Copy.HasChanged;
        }
        public void SetISmks(bool __isMks)
        {
            // isMKS is set first, so the check below sees the new value. Upload goes to the pair
            // for the chosen scale: slots 17 and 16 when true, and 11 and 13 otherwise.
            isMKS = __isMks;
            if (isMKS)
            {
                (Contens[_Pdog_2_] as FloatContent).Upload();
                (Contens[_Pmax_2_] as FloatContent).Upload();
            }
            else
            {
                (Contens[_Pdog_] as FloatContent).Upload();
                (Contens[_Pmax_] as FloatContent).Upload();
            }
            OnPropertyChanged(() => Pdog);
            OnPropertyChanged(() => Pdog_2);
            OnPropertyChanged(() => Pmax);
            OnPropertyChanged(() => Pmax_2);
            OnPropertyChanged(() => isMKS);
        }
        public Nullable<Boolean> IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                _IsActive = value;
                OnPropertyChanged(() => IsActive);
            }
        }
        public int NUM
        {
            get
            {
                return _NUM;
            }
            set
            {
                _NUM = value;
                OnPropertyChanged(() => NUM);
            }
        }
        #endregion
        #region контент и статус
        protected bool _HasChanged;
        protected bool _HasError;
        /// <summary>
        /// Public field read by Setval and the copy constructor; writing it directly skips the
        /// notifications raised by isMKS.
        /// </summary>
        public bool _ismks;
        #endregion
        //базовые поля в зависимости от mks
        #region параметры ИК

        private Nullable<Boolean> _IsActive;
        protected int _NUM;

        /// <summary>
        /// Short labels for the slot 5 codes. An unknown code shows as its number, whereas
        /// StrGetVal5 returns "" for it.
        /// </summary>
        public static string ConvertConrtV(uint value)
        {
            switch (value)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подст.1";
                case 2:
                    return "Без подст.2";
                case 3:
                    return "С подст.";
                case 4:
                    return "С подст. и U";
                case 5:
                    return "Счёт отм.";
            }
            return value.ToString();
        }

        /// <summary>
        /// Обновления 
        /// </summary>
        public void Update()
        {
            // Raises a notification for each bound property so that views re-read every slot, for
            // example after Setval has swapped the slot objects.
            OnPropertyChanged(() => IsActive);
            OnPropertyChanged(() => Type_pp);
            OnPropertyChanged(() => Class_pp);
            OnPropertyChanged(() => ves);
            OnPropertyChanged(() => Cnt_V);
            OnPropertyChanged(() => Vmax);
            OnPropertyChanged(() => Vmin);
            OnPropertyChanged(() => Vdog);
            OnPropertyChanged(() => Totc);
            OnPropertyChanged(() => t);
            OnPropertyChanged(() => Pdog);
            OnPropertyChanged(() => Pdog_2);
            OnPropertyChanged(() => Activ_p);
            OnPropertyChanged(() => Pmax);
            OnPropertyChanged(() => Pmax_2);
            OnPropertyChanged(() => cnt_rev);
            OnPropertyChanged(() => pwr_pp);
            OnPropertyChanged(() => isMKS);
        }
        /// <summary>
        /// Setters of these slot properties replace the object in Contens without touching
        /// handlers, so an object assigned here raises no change or error events into this instance
        /// until Subscribe runs again. Getters use as and return null when the slot holds another
        /// type.
        /// </summary>
        public UIntContent Type_pp
        {
            get
            {
                return (Contens[0] as UIntContent);
            }
            set
            {
                Contens[0] = value;
            }
        }
        public UIntContent Class_pp
        {
            get
            {
                return (Contens[1] as UIntContent);
            }
            set
            {
                Contens[1] = value;
            }
        }
        /// <summary>
        /// Virtual, so a subclass can serve slot 5 through a different getter or setter.
        /// </summary>
        public virtual UIntContent Cnt_V
        {
            get
            {
                return (Contens[5] as UIntContent);
            }
            set
            {
                Contens[5] = value;
            }
        }
        public UIntContent Totc
        {
            get
            {
                return (Contens[9] as UIntContent);
            }
            set
            {
                Contens[9] = value;
            }
        }
        public UIntContent pwr_pp
        {
            get
            {
                return (Contens[_pwr_pp_] as UIntContent);
            }
            set
            {
                Contens[_pwr_pp_] = value;
            }
        }
        public BoolContent cnt_rev
        {
            get
            {
                return (Contens[_cnt_rev_] as BoolContent);
            }
            set
            {
                Contens[_cnt_rev_] = value;
            }
        }
        public BoolContent Activ_p
        {
            get
            {
                return (Contens[_activ_p_] as BoolContent);
            }
            set
            {
                Contens[_activ_p_] = value;
            }
        }
        /// <summary>
        /// Plain values outside Contens: they have no slot, flags or Upload call and are only
        /// carried along by the constructors and Setval.
        /// </summary>
        public float __Gmax { get; set; }
        public float __Gmin { get; set; }
        public FloatContent ves
        {
            get
            {
                return (Contens[2] as FloatContent);
            }
            set
            {
                Contens[2] = value;
            }
        }
        public FloatContent Vmax
        {
            get
            {
                return (Contens[6] as FloatContent);
            }
            set
            {
                Contens[6] = value;
            }
        }
        public FloatContent Vmin
        {
            get
            {
                return (Contens[7] as FloatContent);
            }
            set
            {
                Contens[7] = value;
            }
        }
        public FloatContent Vdog
        {
            get
            {
                return (Contens[8] as FloatContent);
            }
            set
            {
                Contens[8] = value;
            }
        }
        public FloatContent t
        {
            get
            {
                return (Contens[_t_] as FloatContent);
            }
            set
            {
                Contens[_t_] = value;
            }
        }
        public FloatContent Pdog
        {
            get
            {
                return (Contens[_Pdog_] as FloatContent);
            }
            set
            {
                Contens[_Pdog_] = value;
            }
        }
        public FloatContent Pdog_2
        {
            get
            {
                return (Contens[_Pdog_2_] as FloatContent);
            }
            set
            {
                Contens[_Pdog_2_] = value;
            }
        }
        /// <summary>
        /// пересчитывание давления
        /// </summary>
        public float Pdog_base
        {
            get
            {
                return _Pdog_base;
            }
            set
            {
                // base_ is captured by the queued lambda, so the slots receive the value of this
                // call even if the property changes again before the lambda runs.
                float base_ = value;
                // Exact float comparison: an identical base returns without queuing anything.
                if (_Pdog_base.Equals(base_)) return;
                _Pdog_base = value;
                // Slot 11 is rounded to three decimals here, while the change handler rounds it to
                // four; slot 17 gets base / 0.0980665 rounded to three. For example, base
                // 0.2941995 gives 0.294 and 3.0.
                DalriLin.Common.UiDispatcher.BeginInvoke(new Action(() =>
                {
                    (Contens[_Pdog_] as FloatContent).SetValue_n((float)Math.Round(base_, 3));
                    (Contens[_Pdog_2_] as FloatContent).SetValue_n((float)Math.Round(base_ / 0.0980665f, 3));
                    (Contens[_Pdog_] as FloatContent).Upload();
                    (Contens[_Pdog_2_] as FloatContent).Upload();
                    OnPropertyChanged(() => Pdog);
                    OnPropertyChanged(() => Pdog_2);
                }));
            }
        }
        public FloatContent Pmax
        {
            get
            {
                return (Contens[_Pmax_] as FloatContent);
            }
            set
            {
                Contens[_Pmax_] = value;
            }
        }
        public FloatContent Pmax_2
        {
            get
            {
                return (Contens[_Pmax_2_] as FloatContent);
            }
            set
            {
                Contens[_Pmax_2_] = value;
            }
        }
        public float Pmax_base
        {
            get
            {
                return _Pmax_base;
            }
            set
            {
                // Same steps as Pdog_base, applied to slots 13 and 16; for example, base 1.6 gives
                // 1.6 and 16.315.
                float base_ = value;
                if (_Pmax_base.Equals(base_)) return;
                _Pmax_base = value;
                DalriLin.Common.UiDispatcher.BeginInvoke(new Action(() =>
                {
                    (Contens[_Pmax_] as FloatContent).SetValue_n((float)Math.Round(base_, 3));
                    (Contens[_Pmax_2_] as FloatContent).SetValue_n((float)Math.Round(base_ / 0.0980665f, 3));
                    (Contens[_Pmax_] as FloatContent).Upload();
                    (Contens[_Pmax_2_] as FloatContent).Upload();
                    OnPropertyChanged(() => Pmax);
                    OnPropertyChanged(() => Pmax_2);
                }));
            }
        }
        /// <summary>
        /// Pressure on the first scale, kept unrounded. The change handler compares against it at
        /// four decimals to decide whether the partner slot must be rewritten.
        /// </summary>
        protected float _Pdog_base;
        protected float _Pmax_base;
        #endregion
        #region Делегаты
        /// <summary>
        /// Signature shared by eHAS_Changed and eHAS_Error. The args are built from a single bool,
        /// which the handlers read back with GetBoolValueFromEventArg.
        /// </summary>
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        #endregion
    }
}
