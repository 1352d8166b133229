/*
 * Holds the settings of one heat input of one database as eleven content objects in Contens,
 * addressed by the slot constants, plus three IK parameter sets in TV_IKs. Each content's change
 * and error events go to Item_eHAS_Changed or Item_eHAS_Error, which store a per-slot flag, OR all
 * flags into HasChanged or HasError, and through those setters light the lamp of the TV settings
 * node in the event pool. The IK events are ORed the same way into HASChanged_1 and HASError_1 for
 * the IK settings node. The two pressure slots share _p_dogh_base in MPa and are kept in step.
 * setCopy rebuilds the contents from another instance with subscriptions detached, setVal then
 * recomputes the lamps, and Update raises PropertyChanged for every value and each IK.
 */
using System;
using Unversal.Interfaces;
using Termostat.ContentClasess;
using UEventPools;

namespace DalriLin.Unit
{
    /// <summary>
    /// Настройки одного тепловвода (ТВ) одной БД: схема измерения, ФРТ, контроли, договорные
    /// значения и три места под ИК (TV_IKs), которые DBModel заполняет по схеме.
    /// HasChanged/HasError - лампы узла "Настройки ТВ", HASChanged_1/HASError_1 - узла "Настройки ИК".
    /// </summary>
    public class tvparams : Common.BaseModel
    {
        /// <summary>
        /// Per-slot error flags, indexed by the slot constants through the sender's indexarray_2;
        /// that index is expected to match the slot constant passed as the last constructor
        /// argument of each content, otherwise a flag lands in the wrong slot or the write throws
        /// and is swallowed.
        /// </summary>
        public bool[] HASError_2;
        /// <summary>
        /// Per-slot "differs from device" flags; HasChanged is true while any of them is true.
        /// </summary>
        public bool[] HASChanged_2;
        /// <summary>
        /// Raised by the HasChanged setter on every assignment, including assignments that repeat
        /// the same value.
        /// </summary>
        public event ContentChangedHandler eHAS_Changed;
        public event ContentErrorHandler eHAS_Error;
        public int indexarray = 0;
        protected IEXTContent[] Contens;
        /// <summary>
        /// Must equal the number of slot constants (0..10); the flag arrays and Contens are sized
        /// by it, so a new slot needs a new constant below and a larger count.
        /// </summary>
        protected const int count = 11;

        public const int _ShemNum_ = 0;
        public const int _frt_ = 1;
        public const int _cnt_t_ = 2;
        public const int _cnt_dt_ = 3;
        public const int _cnt_Q_ = 4;
        public const int _cnt_dM_ = 5;
        public const int _dMmax_ = 6;
        public const int _t_dogh_ = 7;
        public const int _p_dogh_ = 8;
        public const int _p_dogh_2_ = 9;
        public const int _dt_min_ = 10;

        /// <summary>
        /// количество мест под ИК одного тепловвода
        /// </summary>
        public const int ikcount = 3;

        #region Constructor
        /// <summary>
        /// _num - номер ТВ (0..2), _dbnum - номер БД (0..1), схема и ФРТ по умолчанию
        /// </summary>
        public tvparams(int _num, int _dbnum, UInt32 __ShemNum, int __frt)
        {
            // num and dbnum feed TVid, so they fix which tree node lamps this instance drives.
            num = _num;
            dbnum = _dbnum;
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            Contens = new IEXTContent[count];

            // Every slot is filled before Subscribe, because Subscribe casts each slot to its
            // concrete type and would throw on a null slot.
            Contens[_ShemNum_] = new UIntContent(__ShemNum, "СИ", 0, UInt32.MaxValue, _ShemNum_);
            Contens[_frt_] = new IntContent(__frt, "ФРТ", 0, int.MaxValue, _frt_);
            Contens[_cnt_t_] = new UIntContent(0, "Контр. t", 0, 2, _cnt_t_);
            Contens[_cnt_dt_] = new UIntContent(0, "Контр. dt", 0, 3, _cnt_dt_);
            Contens[_cnt_Q_] = new UIntContent(0, "Контр. Q", 0, 3, _cnt_Q_);
            Contens[_cnt_dM_] = new UIntContent(0, "Контр. dM", 0, 4, _cnt_dM_);
            Contens[_dMmax_] = new FloatContent(0, "dMmax", 0, 100, "{0:0.0##}", _dMmax_);
            Contens[_t_dogh_] = new FloatContent(0, "tхв", 0, 180, "{0:0.0##}", _t_dogh_);
            Contens[_p_dogh_] = new FloatContent(0, "Pхв", 0, 2.5f, "{0:0.0###}", _p_dogh_);
            // Upper limit of the kgf/cm2 slot is the 2.5 MPa limit converted: 2.5 / 0.0980665 =
            // 25.4929..., rounded to 25.493.
            Contens[_p_dogh_2_] = new FloatContent(0, "Pхв", 0, (float)Math.Round(2.5f / 0.0980665, 3), "{0:0.0##}", _p_dogh_2_);
            Contens[_dt_min_] = new UIntContent(0, "dt_min", 0, UInt32.MaxValue, _dt_min_);
            // Starts at 0 to match the 0 held in both pressure slots.
            _p_dogh_base = 0;
            _ismks = false;

            // The three IK sets are created before TVikSubscibe, which walks TV_IKs and needs
            // every element present.
            TV_IKs = new IkParams[ikcount];
            for (int j = 0; j < ikcount; j++)
            {
                TV_IKs[j] = NewIk();
            }
            FRT = new SelbeMex.units.FRTch();
            Subscribe();
            TVikSubscibe();
        }
        #endregion

        /// <summary>
        /// тип ИК зависит от дерева, как в DBModel
        /// </summary>
        private IkParams NewIk()
        {
            // The IK type is chosen only here; setCopy keeps the existing IK instances and only
            // copies values into them, so a later TreeCode change does not swap their type.
            switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
            {
                case -2:
                case 16:
                case 4096:
                    return new IkParams_2();
                default:
                    return new IkParams();
            }
        }

        #region подписки
        /// <summary>
        /// Attaches both handlers to each of the eleven slots; the casts must match the types
        /// created in the constructor and in setCopy.
        /// </summary>
        protected virtual void Subscribe()
        {
            ((UIntContent)Contens[_ShemNum_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_ShemNum_]).eHAS_Error += Item_eHAS_Error;
            ((IntContent)Contens[_frt_]).eHAS_Changed += Item_eHAS_Changed;
            ((IntContent)Contens[_frt_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_cnt_t_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_cnt_t_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_cnt_dt_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_cnt_dt_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_cnt_Q_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_cnt_Q_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_cnt_dM_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_cnt_dM_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_dMmax_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_dMmax_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_t_dogh_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_t_dogh_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_p_dogh_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_p_dogh_]).eHAS_Error += Item_eHAS_Error;
            ((FloatContent)Contens[_p_dogh_2_]).eHAS_Changed += Item_eHAS_Changed;
            ((FloatContent)Contens[_p_dogh_2_]).eHAS_Error += Item_eHAS_Error;
            ((UIntContent)Contens[_dt_min_]).eHAS_Changed += Item_eHAS_Changed;
            ((UIntContent)Contens[_dt_min_]).eHAS_Error += Item_eHAS_Error;
        }

        /// <summary>
        /// Called before slots are replaced so the old content objects stop feeding the flag
        /// arrays; exceptions such as a null slot or a failed cast are swallowed and the remaining
        /// detaches in the block are skipped.
        /// </summary>
        protected virtual void Unsubscribe()
        {
            try
            {
                ((UIntContent)Contens[_ShemNum_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_ShemNum_]).eHAS_Error -= Item_eHAS_Error;
                ((IntContent)Contens[_frt_]).eHAS_Changed -= Item_eHAS_Changed;
                ((IntContent)Contens[_frt_]).eHAS_Error -= Item_eHAS_Error;
                ((UIntContent)Contens[_cnt_t_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_cnt_t_]).eHAS_Error -= Item_eHAS_Error;
                ((UIntContent)Contens[_cnt_dt_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_cnt_dt_]).eHAS_Error -= Item_eHAS_Error;
                ((UIntContent)Contens[_cnt_Q_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_cnt_Q_]).eHAS_Error -= Item_eHAS_Error;
                ((UIntContent)Contens[_cnt_dM_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_cnt_dM_]).eHAS_Error -= Item_eHAS_Error;
                ((FloatContent)Contens[_dMmax_]).eHAS_Changed -= Item_eHAS_Changed;
                ((FloatContent)Contens[_dMmax_]).eHAS_Error -= Item_eHAS_Error;
                ((FloatContent)Contens[_t_dogh_]).eHAS_Changed -= Item_eHAS_Changed;
                ((FloatContent)Contens[_t_dogh_]).eHAS_Error -= Item_eHAS_Error;
                ((FloatContent)Contens[_p_dogh_]).eHAS_Changed -= Item_eHAS_Changed;
                ((FloatContent)Contens[_p_dogh_]).eHAS_Error -= Item_eHAS_Error;
                ((FloatContent)Contens[_p_dogh_2_]).eHAS_Changed -= Item_eHAS_Changed;
                ((FloatContent)Contens[_p_dogh_2_]).eHAS_Error -= Item_eHAS_Error;
                ((UIntContent)Contens[_dt_min_]).eHAS_Changed -= Item_eHAS_Changed;
                ((UIntContent)Contens[_dt_min_]).eHAS_Error -= Item_eHAS_Error;
            }
            catch { }
        }

        /// <summary>
        /// подключение ламп ИК этого тепловвода
        /// </summary>
        public void TVikSubscibe()
        {
            // Both IK handlers recompute over all IKs, so attaching them to each IK is enough for
            // any single IK to refresh the IK lamp.
            for (int j = 0; j < TV_IKs.Length; j++)
            {
                TV_IKs[j].eHAS_Changed += IK_eHAS_Changed;
                TV_IKs[j].eHAS_Error += IK_eHAS_Error;
            }
        }

        public void UnTVikSubscibe()
        {
            for (int j = 0; j < TV_IKs.Length; j++)
            {
                // Each IK is detached inside its own try so a failure on one does not stop the
                // others from being detached.
                try
                {
                    TV_IKs[j].eHAS_Changed -= IK_eHAS_Changed;
                    TV_IKs[j].eHAS_Error -= IK_eHAS_Error;
                }
                catch { }
            }
        }
        #endregion

        #region Handlers
        protected void Item_eHAS_Error(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                IEXTContent myobj = sender as IEXTContent;
                // A sender that is not an IEXTContent gives null here, the write throws and is
                // swallowed, yet HasError below is still recomputed from the existing flags.
                HASError_2[myobj.indexarray_2] = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            }
            catch { }
            // Assigned on every event, so the lamp event is fired even if the result did not
            // change.
            HasError = hasitError();
        }

        /// <summary>
        /// Давление хранится в двух единицах, как у ИК: правка одного пересчитывает другое
        /// </summary>
        protected void Item_eHAS_Changed(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                IEXTContent myobj = sender as IEXTContent;
                HASChanged_2[myobj.indexarray_2] = UEventPools.ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
                // Only the two pressure slots need extra work; every other slot just records its
                // flag.
                switch (myobj.indexarray_2)
                {
                    case _p_dogh_:
                        {
                            float value = (Contens[_p_dogh_] as FloatContent).Value;
                            // The comparison at four decimals keeps a value already derived from
                            // the current base from overwriting it; for example a base of 0.5 MPa
                            // gives 5.099 kgf/cm2, and 5.099 × 0.0980665 = 0.500041, which rounds
                            // to 0.5000 and leaves the base at 0.5.
                            if (((float)Math.Round(_p_dogh_base, 4)).Equals((float)Math.Round(value, 4)) == false)
                            {
                                // For example an edit to 0.6 MPa sets the base to 0.6 and the
                                // other slot to 0.6 / 0.0980665 = 6.1183..., shown as 6.118.
                                _p_dogh_base = value;
                                (Contens[_p_dogh_2_] as FloatContent).SetValue_n((float)Math.Round(_p_dogh_base / 0.0980665f, 3));
                            }
                            OnPropertyChanged(() => p_dogh);
                            OnPropertyChanged(() => p_dogh_2);
                            break;
                        }
                    case _p_dogh_2_:
                        {
                            // Converts kgf/cm2 back to MPa before comparing, so _p_dogh_base
                            // always stays in MPa.
                            float value = (Contens[_p_dogh_2_] as FloatContent).Value * 0.0980665f;
                            if (((float)Math.Round(_p_dogh_base, 4)).Equals((float)Math.Round(value, 4)) == false)
                            {
                                // The MPa slot is written with four decimals, the same precision
                                // the comparison uses.
                                _p_dogh_base = value;
                                (Contens[_p_dogh_] as FloatContent).SetValue_n((float)Math.Round(_p_dogh_base, 4));
                            }
                            OnPropertyChanged(() => p_dogh);
                            OnPropertyChanged(() => p_dogh_2);
                            break;
                        }
                }
            }
            catch { }
            // Recomputed after the switch and outside the try, so the lamp is refreshed even when
            // the flag write failed.
            HasChanged = isitchanged();
        }

        private void IK_eHAS_Changed(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            // Ignores which IK raised the event and ORs HasChanged of all IKs, so the IK lamp
            // stays on while any IK is changed.
            bool res = false;
            for (int j = 0; j < TV_IKs.Length; j++)
                res |= TV_IKs[j].HasChanged;
            HASChanged_1 = res;
        }

        private void IK_eHAS_Error(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            // Same OR over all IKs for errors.
            bool res = false;
            for (int j = 0; j < TV_IKs.Length; j++)
                res |= TV_IKs[j].HasError;
            HASError_1 = res;
        }
        #endregion

        #region статусы
        /// <summary>
        /// узел ТВ в дереве: 0xA0B0C1D0 (БД1) и 0xA0B0C2D0 (БД2) плюс номер ТВ
        /// </summary>
        protected long TVid
        {
            // Worked example: dbnum 1 and num 2 give 0xA0B0C1D0 + 0x100 + 2 = 0xA0B0C2D2.
            get { return 0xA0B0C1D0L + 0x100L * dbnum + num; }
        }
        /// <summary>
        /// узел "Настройки ТВ" (E0)
        /// </summary>
        protected long TVsetid
        {
            // Shifts the TV node left by one byte and appends E0, so TV node 0xA0B0C2D2 gives
            // 0xA0B0C2D2E0.
            get { return (TVid << 8) | 0xE0L; }
        }
        /// <summary>
        /// узел "Настройки ИК" (E1)
        /// </summary>
        protected long IKsetid
        {
            // Same shift with E1, giving 0xA0B0C2D2E1 for the example above.
            get { return (TVid << 8) | 0xE1L; }
        }

        protected bool _HasChanged;
        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                _HasChanged = value;
                // Notifies local subscribers first, then the tree lamp of TVsetid, then bindings.
                eHAS_Changed?.Invoke(this, new UEventPools.ElementEventArgs(_HasChanged));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(TVsetid, _HasChanged)));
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
                eHAS_Error?.Invoke(this, new UEventPools.ElementEventArgs(_HasError));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(TVsetid, _HasError)));
                OnPropertyChanged(() => HasError);
            }
        }
        /// <summary>
        /// The IK lamp has no local event of its own, only the tree lamp for IKsetid and
        /// PropertyChanged.
        /// </summary>
        protected bool _HASChanged_1;
        /// <summary>
        /// изменены ИК этого тепловвода
        /// </summary>
        public bool HASChanged_1
        {
            get { return _HASChanged_1; }
            set
            {
                _HASChanged_1 = value;
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(IKsetid, _HASChanged_1)));
                OnPropertyChanged(() => HASChanged_1);
            }
        }
        protected bool _HASError_1;
        /// <summary>
        /// ошибки в ИК этого тепловвода
        /// </summary>
        public bool HASError_1
        {
            get { return _HASError_1; }
            set
            {
                _HASError_1 = value;
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(IKsetid, _HASError_1)));
                OnPropertyChanged(() => HASError_1);
            }
        }

        /// <summary>
        /// True as soon as any slot flag is set; false when all eleven are clear.
        /// </summary>
        protected virtual bool isitchanged()
        {
            for (int i = 0; i < HASChanged_2.Length; i++)
                if (HASChanged_2[i]) return true;
            return false;
        }
        protected virtual bool hasitError()
        {
            for (int i = 0; i < HASError_2.Length; i++)
                if (HASError_2[i]) return true;
            return false;
        }
        #endregion

        #region Методы
        /// <summary>
        /// ФРТ по номеру из настроек прибора
        /// </summary>
        public void FRTSetValue(UInt32 __SI, UInt32 __frt)
        {
            // Replaces the FRT object rather than changing it, so the FRT setter raises
            // PropertyChanged; only __frt is used.
            FRT = new SelbeMex.units.FRTch() { frt = (int)__frt };
        }

        /// <summary>
        /// номер схемы для подписи узла дерева
        /// </summary>
        public string GetNum()
        {
            // Gives the scheme number as plain decimal text.
            return ShemNum.Value.ToString();
        }

        /// <summary>
        /// смена схемы: DBModel этой БД открывает окно выбора схемы для этого ТВ
        /// </summary>
        public void ShemCH()
        {
            // Only broadcasts the database and TV numbers; the scheme is not changed here, and the
            // listener is expected to pick the scheme for this pair.
            Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), this, new UEventPools.ElementEventArgs(new DBTV() { DB_num = dbnum, TV_num = num }));
        }

        public void SetISmks(bool __isMks)
        {
            // The isMKS setter also re-announces both pressure properties, so views can switch the
            // unit shown.
            isMKS = __isMks;
            for (int j = 0; j < TV_IKs.Length; j++)
                TV_IKs[j].SetISmks(__isMks);
        }

        /// <summary>
        /// копирование без уведомлений
        /// </summary>
        public void setCopy(tvparams _copy)
        {
            // Detached first so that replacing the slots does not leave handlers on objects this
            // instance no longer holds.
            Unsubscribe();
            num = _copy.num;
            dbnum = _copy.dbnum;
            // The field is set directly so that no PropertyChanged is raised during the copy.
            _ismks = _copy._ismks;
            Contens[_ShemNum_] = new UIntContent(_copy.ShemNum);
            Contens[_frt_] = new IntContent(_copy.frt);
            Contens[_cnt_t_] = new UIntContent(_copy.cnt_t);
            Contens[_cnt_dt_] = new UIntContent(_copy.cnt_dt);
            Contens[_cnt_Q_] = new UIntContent(_copy.cnt_Q);
            Contens[_cnt_dM_] = new UIntContent(_copy.cnt_dM);
            Contens[_dMmax_] = new FloatContent(_copy.dMmax);
            Contens[_t_dogh_] = new FloatContent(_copy.t_dogh);
            Contens[_p_dogh_] = new FloatContent(_copy.p_dogh);
            Contens[_p_dogh_2_] = new FloatContent(_copy.p_dogh_2);
            Contens[_dt_min_] = new UIntContent(_copy.dt_min);
            // Copied straight to the field; going through p_dogh_base would rewrite both pressure
            // slots and raise notifications.
            _p_dogh_base = _copy._p_dogh_base;
            FRT = new SelbeMex.units.FRTch(_copy.FRT);
            // Attaches to the newly created contents; the flag arrays keep their old values and
            // are only read again by setVal.
            Subscribe();
            UnTVikSubscibe();
            // Assumes _copy has at least as many IKs as this instance; both get ikcount from the
            // constructor.
            for (int j = 0; j < TV_IKs.Length; j++)
            {
                TV_IKs[j].Setval(_copy.TV_IKs[j]);
                TV_IKs[j].NUM = _copy.TV_IKs[j].NUM;
            }
            TVikSubscibe();
        }

        /// <summary>
        /// копирование значений; обновление делает вызывающий (Update)
        /// </summary>
        public void setVal(tvparams _copy)
        {
            // After the copy, the lamps are recomputed from the flag arrays, which setCopy does
            // not clear.
            setCopy(_copy);
            HasChanged = isitchanged();
            HasError = hasitError();
        }

        /// <summary>
        /// Обновления
        /// </summary>
        public void Update()
        {
            // Raises PropertyChanged for every bound value, since setCopy replaced the objects
            // silently; meant to follow setVal.
            OnPropertyChanged(() => ShemNum);
            OnPropertyChanged(() => frt);
            OnPropertyChanged(() => FRT);
            OnPropertyChanged(() => cnt_t);
            OnPropertyChanged(() => cnt_dt);
            OnPropertyChanged(() => cnt_Q);
            OnPropertyChanged(() => cnt_dM);
            OnPropertyChanged(() => dMmax);
            OnPropertyChanged(() => t_dogh);
            OnPropertyChanged(() => p_dogh);
            OnPropertyChanged(() => p_dogh_2);
            OnPropertyChanged(() => dt_min);
            OnPropertyChanged(() => TV_IKs);
            OnPropertyChanged(() => isMKS);
            // Each IK refreshes its own bindings as well.
            for (int j = 0; j < TV_IKs.Length; j++)
                TV_IKs[j].Update();
        }
        #endregion

        #region SETS-GETS
        public int num { get; set; }
        public int dbnum { get; set; }

        public IkParams[] TV_IKs { get; set; }

        private SelbeMex.units.FRTch _FRT;
        public SelbeMex.units.FRTch FRT
        {
            get { return _FRT; }
            // Every assignment notifies, including FRTSetValue and setCopy.
            set { _FRT = value; OnPropertyChanged(() => FRT); }
        }

        public bool _ismks;
        public bool isMKS
        {
            get { return _ismks; }
            set
            {
                // Set without touching the IKs; SetISmks also passes the value to each IK.
                _ismks = value;
                OnPropertyChanged(() => isMKS);
                OnPropertyChanged(() => p_dogh);
                OnPropertyChanged(() => p_dogh_2);
            }
        }

        /// <summary>
        /// These setters replace the slot object without rebinding handlers; the new object stays
        /// unsubscribed until Subscribe runs.
        /// </summary>
        public UIntContent ShemNum { get { return (UIntContent)Contens[_ShemNum_]; } set { Contens[_ShemNum_] = value; } }
        public IntContent frt { get { return (IntContent)Contens[_frt_]; } set { Contens[_frt_] = value; } }
        public UIntContent cnt_t { get { return (UIntContent)Contens[_cnt_t_]; } set { Contens[_cnt_t_] = value; } }
        public UIntContent cnt_dt { get { return (UIntContent)Contens[_cnt_dt_]; } set { Contens[_cnt_dt_] = value; } }
        public UIntContent cnt_Q { get { return (UIntContent)Contens[_cnt_Q_]; } set { Contens[_cnt_Q_] = value; } }
        public UIntContent cnt_dM { get { return (UIntContent)Contens[_cnt_dM_]; } set { Contens[_cnt_dM_] = value; } }
        public FloatContent dMmax { get { return (FloatContent)Contens[_dMmax_]; } set { Contens[_dMmax_] = value; } }
        public FloatContent t_dogh { get { return (FloatContent)Contens[_t_dogh_]; } set { Contens[_t_dogh_] = value; } }
        /// <summary>
        /// Pхв в МПа
        /// </summary>
        public FloatContent p_dogh { get { return (FloatContent)Contens[_p_dogh_]; } set { Contens[_p_dogh_] = value; } }
        /// <summary>
        /// Pхв в кгс/см2
        /// </summary>
        public FloatContent p_dogh_2 { get { return (FloatContent)Contens[_p_dogh_2_]; } set { Contens[_p_dogh_2_] = value; } }
        public UIntContent dt_min { get { return (UIntContent)Contens[_dt_min_]; } set { Contens[_dt_min_] = value; } }

        /// <summary>
        /// Pressure in MPa, the common source for both pressure slots.
        /// </summary>
        protected float _p_dogh_base;
        /// <summary>
        /// Pхв в МПа, как в приборе; задаёт обе единицы
        /// </summary>
        public float p_dogh_base
        {
            get { return _p_dogh_base; }
            set
            {
                // Writes both slots from the same value, for example 0.6 gives 0.6 and 6.118, then
                // notifies both properties.
                _p_dogh_base = value;
                (Contens[_p_dogh_] as FloatContent).SetValue_n((float)Math.Round(value, 4));
                (Contens[_p_dogh_2_] as FloatContent).SetValue_n((float)Math.Round(value / 0.0980665f, 3));
                OnPropertyChanged(() => p_dogh);
                OnPropertyChanged(() => p_dogh_2);
            }
        }
        #endregion

        #region Делегаты
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        #endregion
    }
}
