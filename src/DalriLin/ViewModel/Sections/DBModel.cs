/*
 * Keeps the measurement-scheme state of one numbered unit: a pool of five channel objects and
 * three inputs (TV1, TV2, TV3), each with a scheme number and an frt value. setIKnumandActivate
 * hands pool channels to the inputs in order, using the channel count that TreeFactory's basearray
 * gives for each input's scheme. A scheme-change event from the shared event pool is filtered by
 * this model's num and passed to OnSHch_Click. That method checks earlier inputs, may clear later
 * ones, shows a ShemChangedWin3 dialog with the allowed schemes, applies the choice through
 * setshem and writes all three scheme numbers to the tree builder. AppContext's TreeCode picks the
 * channel class, and the isMKS flag is pushed to every input and pool channel.
 */
using DalriLin.Common;
using DalriLin.Unit;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.Win;
using System;
using System.Collections.Generic;
using System.Linq;
using Termostat.Common.Interfaces;
using Termostat.TreeBuilder;
using Termostat.units;
using UEventPools;
using Unversal;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Derives from BaseModel, whose OnPropertyChanged is called with expression selectors to
    /// notify listeners of isMKS and TV1 to TV3.
    /// </summary>
    public class DBModel : BaseModel
    {
        public bool[] HASError_2;
        public bool[] HASChanged_2;
        public int indexarray;
        private const int count = 2;

        public delegate void ContentChangedHandler(object sender, ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, ElementEventArgs eventArgs);

        public event ContentChangedHandler eHAS_Changed;

        public event ContentErrorHandler eHAS_Error;

        /// <summary>
        /// Shared pool of five channels; inputs take values from consecutive slots of it in
        /// setIKnumandActivate, so slot order follows channel numbering across TV1, TV2 and TV3.
        /// </summary>
        public IkParams[] IKs { get; set; }
        /// <summary>
        /// The three inputs, always indexed 0 to 2 and exposed as TV1, TV2 and TV3.
        /// </summary>
        public tvparams[] TVs { get; set; }

        /// <summary>
        /// OnShemCH ignores events whose DB_num differs from this value, and OnSHch_Click uses 0
        /// versus any other value to choose which set of tree-builder keys receives the scheme
        /// numbers.
        /// </summary>
        public int num { get; set; }

        /// <summary>
        /// Public backing field; assigning it directly skips the change notification that the isMKS
        /// setter raises.
        /// </summary>
        public bool _ismks = false;
        public bool isMKS
        {
            get
            {
                return _ismks;

            }
            set
            {
                _ismks = value;
                OnPropertyChanged(() => isMKS);
            }
        }
        /// <summary>
        /// Picks the array element type from the tree code: -2, 16 and 4096 get an IkParams_2
        /// array, every other code an IkParams array. setNewik must match this choice, because an
        /// IkParams_2[] held as IkParams[] rejects a plain IkParams at run time. The slots start
        /// null and are filled by the constructors.
        /// </summary>
        void setIKArray()
        {
            switch ((int)AppContext.Instance.TreeCode)
            {
                case -2:
                case 16:
                case 4096:
                    {
                        IKs = new IkParams_2[5];
                        break;
                    }
                case -1:
                case 0:
                case 256:
                    {
                        IKs = new IkParams[5];
                        break;
                    }
                default:
                    IKs = new IkParams[5];
                    break;
            }
        }
        /// <summary>
        /// Builds one channel of the type setIKArray picks for the current tree code; used to fill
        /// the pool and to blank input channels before they are refilled.
        /// </summary>
        IkParams setNewik()
        {
            switch ((int)AppContext.Instance.TreeCode)
            {
                case -2:
                case 16:
                case 4096:
                    {
                        return new IkParams_2();
                    }
                case -1:
                case 0:
                case 256:
                    {
                        return new IkParams();
                    }
                default:
                    return new IkParams();
            }
        }
        /// <summary>
        /// Like the overload above, but for the listed codes the channel gets NUM = i; for any
        /// other tree code a plain IkParams is returned with NUM left at its default.
        /// </summary>
        IkParams setNewik(int i)
        {
            switch ((int)AppContext.Instance.TreeCode)
            {
                case -2:
                case 16:
                case 4096:
                    {
                        return new IkParams_2() { NUM = i };
                    }
                case -1:
                case 0:
                case 256:
                    {
                        return new IkParams() { NUM = i };
                    }
                default:
                    return new IkParams();
            }
        }
        /// <summary>
        /// Builds a unit with num 0. It detaches from the scheme-change event first, ignoring any
        /// failure, so construction goes on even if that event or subscription doesn't exist.
        /// Unlike the numbered constructor it does not subscribe to OnIsItMks.
        /// </summary>
        public DBModel()
        {
            try
            {
                AppContext.Instance.Eventpool.UnPublish(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString());
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
            }
            catch
            {
            }

            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);


            num = 0;
            setIKArray();
            // count + 3 fills all five channel slots, as the numbered constructor does.
            for (int i = 0; i < count + 3; i++)
            {
                IKs[i] = setNewik();
            }

            // setIKnumandActivate reads every input's ShemNum, so all three inputs must exist
            // before the layout passes below; the first two get 1 and 2 as last arguments, the
            // third 15 and 1.
            TVs = new tvparams[3];
            for (int j = 0; j < 3; j++)
            {
                if (j != 2)
                {
                    TVs[j] = new tvparams(j, num, 1, 2);
                }
                else
                {
                    TVs[j] = new tvparams(j, num, 15, 1);
                }
            }

            // Each pass rebuilds the inputs from index i onward. The first pass already lays out
            // all three; the later passes redo TV2 and TV3, then TV3 alone, from the same pool and
            // schemes.
            for (int i = 0; i < 3; i++)
            {
                setIKnumandActivate(i);
            }
        }

        /// <summary>
        /// Detaches both handlers that the numbered constructor attaches; every exception is
        /// swallowed, so repeated calls or missing subscriptions don't throw.
        /// </summary>
        public void UnSubscribe()
        {
            try
            {
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), OnIsItMksChanged);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Differs from the default constructor in three ways: it also subscribes to OnIsItMks,
        /// numbers pool channels 0 to 4 through setNewik(i), and builds the inputs with 1, 9 and 15
        /// as third argument and 1 as fourth.
        /// </summary>
        public DBModel(int _num)
        {
            try
            {
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
            }
            catch
            {
            }
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnIsItMks.ToString(), OnIsItMksChanged);
            num = _num;
            setIKArray();
            for (int i = 0; i < count + 3; i++)
            {
                IKs[i] = setNewik(i);
            }

            TVs = new tvparams[3];
            TVs[2] = new tvparams(2, num, 15, 1);
            TVs[1] = new tvparams(1, num, 9, 1);
            TVs[0] = new tvparams(0, num, 1, 1);

            for (int i = 0; i < 3; i++)
            {
                setIKnumandActivate(i);
            }
        }

        /// <summary>
        /// The argument must be an ElementEventArgs with a non-null Param holding a DBTV. DB_num
        /// picks the unit and TV_num the input (0 to 2) passed to OnSHch_Click.
        /// </summary>
        private void OnShemCH(object sender, EventArgs e)
        {
            DBTV TV_args = new DBTV() { DB_num = -1, TV_num = 0 };

            if (!(e is ElementEventArgs _args))
                return;

            if (_args.Param == null)
                return;

            TV_args = (DBTV)_args.Param;

            // For example, an event carrying DB_num 1 reaches every subscribed model, but the one
            // built with num 0 returns here.
            if (TV_args.DB_num != num)
                return;

            OnSHch_Click(TV_args.TV_num);
        }

        /// <summary>
        /// Повтяряет структуру схемы измерения для стека ИК
        /// </summary>
        /// <param name="tvnum">Номер тепловвода</param>
        public void setIKnumandActivate(int tvnum)
        {
            // ikstart (next pool slot) and ikcounter (next channel number, starting at 1) run
            // through all three inputs. Inputs before tvnum only advance them; inputs from tvnum
            // on get rebuilt channels. Example: TV1 scheme with 2 channels, TV2 with 3, tvnum 1.
            // TV1 is skipped and leaves ikcounter 3 and ikstart 2; TV2 then takes IKs[2] to
            // IKs[4], numbered 3, 4 and 5.
            TreeFactory TF = AppContext.Instance.TF;
            int ikstart = 0;
            int ikcounter = 1;

            // UnTVikSubscibe runs on every input before any channel is touched, and TVikSubscibe
            // after all are done, bracketing the whole rewrite.
            for (int i = 0; i < 3; i++)
            {
                TVs[i].UnTVikSubscibe();
            }

            for (int r = 0; r < 3; r++)
            {
                int shema = (int)TVs[r].ShemNum.Value;
                // If no basearray entry matches the input's scheme number, the input is left as it
                // is and adds nothing to ikstart or ikcounter.
                var b = TF.basearray.FirstOrDefault(it => it.num == shema);
                if (b != null)
                {
                    if (r >= tvnum)
                    {
                        // All three slots of the input are first reset to fresh channels, so a
                        // scheme with fewer channels than before leaves no old values behind. Only
                        // the first b.count slots are then filled from the pool, given the current
                        // _ismks, marked active and numbered.
                        for (int j = 0; j < 3; j++) TVs[r].TV_IKs[j].Setval(setNewik());
                        for (int j = 0; j < b.count; j++)
                        {
                            TVs[r].TV_IKs[j].Setval(IKs[j + ikstart]);
                        }
                        for (int j = 0; j < b.count; j++)
                        {
                            TVs[r].TV_IKs[j].SetISmks(_ismks);
                            TVs[r].TV_IKs[j].IsActive = true;
                            TVs[r].TV_IKs[j].NUM = ikcounter;
                            ikcounter++;
                        }
                    }
                    else
                    {
                        // A skipped input still consumes channel numbers, so numbering stays
                        // continuous for the inputs rebuilt after it.
                        for (int j = 0; j < b.count; j++)
                        {
                            ikcounter++;
                        }
                    }
                    // Advances the pool offset for inputs in both branches, so later inputs read
                    // the slots after this one's channels.
                    ikstart = ikstart + b.count;
                }
            }

            for (int i = 0; i < 3; i++)
            {
                TVs[i].TVikSubscibe();
            }
        }

        /// <summary>
        /// Изменить схему 
        /// </summary>
        private void OnSHch_Click(int tvnum)
        {
            // Each case handles a request for one input and keeps later inputs consistent with
            // earlier ones. TV2's choices come from the tree under TV1's scheme, and TV3's from
            // TV1 and TV2 together. Around each dialog the OnShemCH handler is detached and
            // attached again afterwards.
            switch (tvnum)
            {
                case 0:
                    // Changing TV1: if TV2 already has a scheme, the user is asked whether to keep
                    // the channel count. Yes shows only schemes with TV1's current count and
                    // leaves TV2 and TV3 untouched. No leads to a second question about clearing
                    // TV2 and TV3, and a second no aborts. A zero scheme, or any exception in this
                    // block, goes straight to the clearing path below.
                    int shema = 0;
                    try
                    {
                        shema = (int)TV2.ShemNum.Value;
                        if (shema != 0)
                        {
                            if (!AppContext.Instance.ErrorReportMSG("Установлена схема на 2 тепловводе.\nУстановить схему с таким же количеством каналов?", "", MsgType.Question))
                            {
                                if (!AppContext.Instance.ErrorReportMSG("Очистить схемы на 2 и 3 тепловводах?", "", MsgType.Question))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                TreeFactory TF = AppContext.Instance.TF;

                                // If TV1's scheme has no basearray entry, First throws; the catch
                                // swallows it and the code continues on the clearing path.
                                ShemChangedWin3 SHchWin =
                                    new ShemChangedWin3(TF.basearray.First(it => it.num == (int)TV1.ShemNum.Value).count) { };
                                SHchWin.Model.SetShemParam((int)TV1.ShemNum.Value, TV1.frt.Value);
                                bool? res = SHchWin.ShowDialog();
                                setshem(SHchWin, res, tvnum);
                                TV1.Update();
                                // When num is 0 the three scheme numbers go under the first set of
                                // keys, otherwise under the second, one key per input. The same
                                // block follows every dialog in this method, so the tree builder
                                // always gets all three values.
                                if (num == 0)
                                {
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938512, TV1.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938513, TV2.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938514, TV3.GetNum());
                                }
                                else
                                {
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938768, TV1.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938769, TV2.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938770, TV3.GetNum());
                                }
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                    }
                    catch
                    {
                    }

                    // TV3 is cleared before TV2, with the layout rebuilt after each. frt is then
                    // set to 1 and FRT replaced with a fresh FRTch, so neither input keeps
                    // scheme-specific values before TV1 is chosen again.
                    TV3.ShemNum.Value = 0;
                    setIKnumandActivate(tvnum);
                    TV3.frt.SetValue_n(1);
                    TV3.FRT = new SelbeMex.units.FRTch();
                    TV3.Update();

                    TV2.ShemNum.Value = 0;
                    setIKnumandActivate(tvnum);
                    TV2.frt.SetValue_n(1);
                    TV2.FRT = new SelbeMex.units.FRTch();
                    TV2.Update();

                    {
                        // Built without a channel count or a candidate list, unlike every other
                        // dialog in this method.
                        ShemChangedWin3 SHchWin =
                            new ShemChangedWin3() { };
                        SHchWin.Model.SetShemParam((int)TV1.ShemNum.Value, TV1.frt.Value);
                        bool? res = SHchWin.ShowDialog();
                        setshem(SHchWin, res, tvnum);
                        TV1.Update();
                        if (num == 0)
                        {
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938512, TV1.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938513, TV2.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938514, TV3.GetNum());
                        }
                        else
                        {
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938768, TV1.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938769, TV2.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938770, TV3.GetNum());
                        }
                    }

                    AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                    break;
                case 1:
                    #region Попытка с очисткой несоответствующего количества каналов
                    // Changing TV2 requires a scheme on TV1; a zero or failing read shows an error
                    // and stops. If TV3 has a scheme, the user may keep it by picking only among
                    // TV1's child schemes whose channel count equals TV2's current one. Otherwise
                    // TV3 is cleared and any child of TV1's scheme may be chosen.
                    TreeFactory TFt = AppContext.Instance.TF;
                    int shemtemp = 1;

                    try
                    {
                        shemtemp = (int)TV1.ShemNum.Value;
                        if (shemtemp == 0)
                        {
                            AppContext.Instance.ErrorReportMSG("Необходимо установить схему измерения для 1 тепловвода.", "", MsgType.Error);
                            break;
                        }
                    }
                    catch
                    {
                        AppContext.Instance.ErrorReportMSG("Необходимо установить схему измерения для 1 тепловвода.", "", MsgType.Error);
                        break;
                    }

                    UInt32 shema1 = 0;
                    try
                    {
                        shema1 = TV3.ShemNum.Value;
                        if (shema1 != 0)
                        {
                            if (!AppContext.Instance.ErrorReportMSG("Установлена схема на 3 тепловводе.\nУстановить схему сохраняющую количество каналов?", "", MsgType.Question))
                            {
                                if (!AppContext.Instance.ErrorReportMSG("Очистить схемы на 2 и 3 тепловводах.", "", MsgType.Question))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // FindByKey with TV1's scheme yields the candidate nodes. Only
                                // nodes whose ikcount equals the basearray count of TV2's present
                                // scheme are kept; for example, a 2-channel TV2 scheme keeps only
                                // 2-channel nodes, sorted by value.
                                List<Node> TT = TFt.Tree.FindByKey(shemtemp);
                                List<int> iTT = new List<int>();
                                foreach (var n in TT)
                                {
                                    if (n.ikcount == TFt.basearray.First(it => it.num == (int)TV2.ShemNum.Value).count) iTT.Add(n.Value);
                                }
                                iTT.Sort();
                                ShemChangedWin3 SHchWin2 = new ShemChangedWin3(iTT) { };

                                SHchWin2.Model.SetShemParam((int)TV2.ShemNum.Value, TV2.frt.Value);
                                bool? res = SHchWin2.ShowDialog();
                                setshem(SHchWin2, res, tvnum);
                                // The second input's scheme is the one that changed.
                                TV2.Update();
                                if (num == 0)
                                {
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938512, TV1.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938513, TV2.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938514, TV3.GetNum());
                                }
                                else
                                {
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938768, TV1.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938769, TV2.GetNum());
                                    ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938770, TV3.GetNum());
                                }
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                    }
                    catch
                    {
                    }

                    // On this path the candidates are every child of TV1's scheme, sorted, with no
                    // channel-count filter.
                    List<Node> TT1 = TFt.Tree.FindByKey(shemtemp);
                    List<int> iTT1 = new List<int>();
                    foreach (var n in TT1) iTT1.Add(n.Value);
                    iTT1.Sort();

                    // Only TV3 is cleared here. If the dialog is cancelled, setshem changes
                    // nothing, so TV2 keeps its old scheme while TV3 stays cleared.
                    TV3.ShemNum.Value = 0;
                    setIKnumandActivate(tvnum);
                    TV3.frt.SetValue_n(1);
                    TV3.FRT = new SelbeMex.units.FRTch();
                    TV3.Update();

                    ShemChangedWin3 SHchWin1 = new ShemChangedWin3(iTT1) { };

                    {
                        SHchWin1.Model.SetShemParam((int)TV2.ShemNum.Value, TV2.frt.Value);
                        bool? res = SHchWin1.ShowDialog();
                        setshem(SHchWin1, res, tvnum);
                        TV2.Update();
                        if (num == 0)
                        {
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938512, TV1.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938513, TV2.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938514, TV3.GetNum());
                        }
                        else
                        {
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938768, TV1.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938769, TV2.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938770, TV3.GetNum());
                        }
                    }
                    AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                    #endregion
                    break;
                case 2:
                    // Changing TV3 requires schemes on both TV1 and TV2. Candidates come from
                    // FindByKey with both schemes and, unlike the other cases, are not sorted.
                    // Nothing is cleared, because no input comes after TV3.
                    TreeFactory TFi = AppContext.Instance.TF;
                    int shemFirst = 15;
                    try
                    {
                        shemFirst = (int)TV1.ShemNum.Value;
                        if (shemFirst == 0)
                        {
                            AppContext.Instance.ErrorReportMSG("Необходимо установить схему измерения для 1 тепловвода.", "", MsgType.Error);
                            break;
                        }
                    }
                    catch
                    {
                        AppContext.Instance.ErrorReportMSG("Необходимо установить схему измерения для 1 тепловвода.", "", MsgType.Error);
                        break;
                    }

                    int shemIt = 0;
                    try
                    {
                        shemIt = (int)TV2.ShemNum.Value;
                        if (shemIt == 0)
                        {
                            AppContext.Instance.ErrorReportMSG("Необходимо установить схему измерения для 2 тепловвода.", "", MsgType.Error);
                            break;
                        }
                    }
                    catch
                    {
                        AppContext.Instance.ErrorReportMSG("Необходимо установить схему измерения для 2 тепловвода.", "", MsgType.Error);
                        break;
                    }

                    try
                    {
                        AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                    }
                    catch
                    {
                    }

                    List<Node> TTp = TFi.Tree.FindByKey(shemFirst, shemIt);
                    List<int> iTTp = new List<int>();

                    foreach (var n in TTp) iTTp.Add(n.Value);

                    ShemChangedWin3 SHchWinp = new ShemChangedWin3(iTTp) { };

                    {
                        SHchWinp.Model.SetShemParam((int)TV3.ShemNum.Value, TV3.frt.Value);
                        bool? res = SHchWinp.ShowDialog();
                        setshem(SHchWinp, res, tvnum);
                        TV3.Update();
                        if (num == 0)
                        {
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938512, TV1.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938513, TV2.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938514, TV3.GetNum());
                        }
                        else
                        {
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938768, TV1.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938769, TV2.GetNum());
                            ((Tree_Builder)AppContext.Instance.TBuilder).DTm.SetShemNum(2695938770, TV3.GetNum());
                        }
                    }

                    AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnShemCH.ToString(), OnShemCH);
                    break;
            }
        }

        /// <summary>
        /// Acts only when the dialog returned true; false or null leaves the input unchanged. If
        /// reading the selected scheme fails, the input falls back to scheme 0. If reading its frt
        /// fails, it gets frt 1 and a fresh FRTch, the same state the clearing paths in
        /// OnSHch_Click produce. The layout is rebuilt from tvnum on right after the scheme is set,
        /// before frt is applied.
        /// </summary>
        private void setshem(ShemChangedWin3 SHchWin0, bool? res, int tvnum)
        {
            if (res != null)
                if (res == true)
                {
                    try
                    {
                        TVs[tvnum].ShemNum.Value = (uint)SHchWin0.Model.SelectedItem.ShemNum;
                        setIKnumandActivate(tvnum);
                    }
                    catch
                    {
                        TVs[tvnum].ShemNum.Value = 0;
                        setIKnumandActivate(tvnum);
                    }
                    try
                    {
                        TVs[tvnum].frt.Value = SHchWin0.Model.SelectedItem.Selectedfrt.frt;
                        TVs[tvnum].FRT = new SelbeMex.units.FRTch(SHchWin0.Model.SelectedItem.Selectedfrt);
                    }
                    catch
                    {
                        TVs[tvnum].frt.Value = 1;
                        TVs[tvnum].FRT = new SelbeMex.units.FRTch();
                    }
                }
        }

        /// <summary>
        /// TV1 to TV3 are aliases of TVs[0] to TVs[2]. Their setters replace the array element and
        /// notify; writing through TVs directly raises no notification.
        /// </summary>
        public tvparams TV1
        {
            get { return TVs[0]; }
            set
            {
                TVs[0] = value;
                OnPropertyChanged(() => TV1);
            }
        }
        public tvparams TV2
        {
            get { return TVs[1]; }
            set
            {
                TVs[1] = value;
                OnPropertyChanged(() => TV2);
            }
        }
        public tvparams TV3
        {
            get { return TVs[2]; }
            set
            {
                TVs[2] = value;
                OnPropertyChanged(() => TV3);
            }
        }

        /// <summary>
        /// Attached only by the numbered constructor; the new flag is read from the event argument.
        /// </summary>
        private void OnIsItMksChanged(object sender, EventArgs e)
        {
            SetISmks(ElementEventArgs.GetBoolValueFromEventArg(e));
        }

        /// <summary>
        /// Sets the flag on the model, all three inputs and all five pool channels.
        /// setIKnumandActivate also applies _ismks to each channel it activates, so inputs rebuilt
        /// later keep the flag.
        /// </summary>
        public void SetISmks(bool isMks)
        {
            isMKS = isMks;

            for (int i = 0; i < 3; i++)
            {
                TVs[i].SetISmks(isMks);
            }
            for (int i = 0; i < 5; i++) IKs[i].SetISmks(isMks);
        }

        /// <summary>
        /// Passes another model's flag, pool channels, inputs and num into this one, element by
        /// element. Copy must have at least as many pool channels as this model and three inputs.
        /// Unlike SetVal, it calls no Update on the inputs and raises no notification for TV1 to
        /// TV3.
        /// </summary>
        public void SetCopy(DBModel Copy)
        {
            isMKS = Copy.isMKS;
            for (int i = 0; i < IKs.Length; i++)
            {
                IKs[i].Setval(Copy.IKs[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                TVs[i].setCopy(Copy.TVs[i]);
            }
            num = Copy.num;
        }

        /// <summary>
        /// Takes over the inputs before the pool and always walks five pool slots. Afterwards every
        /// input is updated and TV1 to TV3 are notified, so listeners see the new values.
        /// </summary>
        public void SetVal(DBModel Copy)
        {
            isMKS = Copy.isMKS;

            for (int i = 0; i < 3; i++)
            {
                TVs[i].setVal(Copy.TVs[i]);
            }

            for (int i = 0; i < 5; i++)
            {
                IKs[i].Setval(Copy.IKs[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                TVs[i].Update();
            }

            num = Copy.num;

            OnPropertyChanged(() => TV1);
            OnPropertyChanged(() => TV2);
            OnPropertyChanged(() => TV3);
        }
    }
}
