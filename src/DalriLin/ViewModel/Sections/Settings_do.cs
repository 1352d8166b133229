/*
 * Tracks three UIntContent settings and combines their per-item changed and error flags into two
 * aggregate properties. The constructor creates the three contents and subscribes to their
 * eHAS_Changed and eHAS_Error events. Each handler records the reported flag in HASChanged_2 or
 * HASError_2, in the slot given by the sender's indexarray_2. It then recomputes HasChanged or
 * HasError as the OR of that whole array. On a change, the handler also stores on the content a
 * two-line old/new text built from its previous and current values. Setting either aggregate
 * raises this class's own event, fires a lamp event through the application's event pool and sends
 * a property-change notification; for HasChanged these steps go through UiDispatcher.BeginInvoke.
 */
using DalriLin.Common;
using System;
using System.Windows;
using System.Windows.Threading;
using Termostat.ContentClasess;
using Unversal.Interfaces;
using UEventPools;
using Termostat.units;


namespace DalriLin.ViewModel.Sections
{ /// <summary>    /// DO  out_ns
    /// </summary>
    public class Settings_do : Common.BaseModel
    {
        /// <summary>
        /// Signature for eHAS_Changed and eHAS_Error; the ElementEventArgs passed by the setters
        /// below carries the aggregated bool.
        /// </summary>
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        /// <summary>
        /// One error flag per slot, indexed by the _tv constants and written by Item_eHAS_Error;
        /// being public, outside code can read or overwrite it too.
        /// </summary>
        public bool[] HASError_2;
        /// <summary>
        /// One changed flag per slot, written by Item_eHAS_Changed and combined by isitchanged.
        /// </summary>
        public bool[] HASChanged_2;
        public int indexarray;

        private Termostat.ContentClasess.IEXTContent[] Contens;
        /// <summary>
        /// Sizes Contens and both flag arrays, so every _tv constant must stay below it.
        /// </summary>
        private const int count = 3;

        /// <summary>
        /// Slot indices shared by Contens, the two flag arrays and the switch in Item_eHAS_Changed.
        /// </summary>
        private const int _tv1_ = 0;
        private const int _tv2_ = 1;
        private const int _tv3_ = 2;

        #region Constructor

        public Settings_do()
        {
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            this.Contens = new Termostat.ContentClasess.IEXTContent[count];

            // Each content is built with its own slot constant as the last argument, the same
            // index it is stored at.
            this.Contens[_tv1_] = new Termostat.ContentClasess.UIntContent(0, "ТВ1 СигналНС", 0, 1111111111, _tv1_);
            this.Contens[_tv2_] = new Termostat.ContentClasess.UIntContent(0, "ТВ2 СигналНС", 0, 1111111111, _tv2_);
            this.Contens[_tv3_] = new Termostat.ContentClasess.UIntContent(0, "ТВ3 СигналНС", 0, 1111111111, _tv3_);
            ((Termostat.ContentClasess.UIntContent)Contens[_tv1_]).eHAS_Changed += Item_eHAS_Changed;
            ((Termostat.ContentClasess.UIntContent)Contens[_tv1_]).eHAS_Error += Item_eHAS_Error;

            ((Termostat.ContentClasess.UIntContent)Contens[_tv2_]).eHAS_Changed += Item_eHAS_Changed;
            ((Termostat.ContentClasess.UIntContent)Contens[_tv2_]).eHAS_Error += Item_eHAS_Error;

            ((Termostat.ContentClasess.UIntContent)Contens[_tv3_]).eHAS_Changed += Item_eHAS_Changed;
            ((Termostat.ContentClasess.UIntContent)Contens[_tv3_]).eHAS_Error += Item_eHAS_Error;
        }


        #endregion
        #region  Content property
        /// <summary>
        /// Exposes slot _tv1_ cast to UIntContent; the setter replaces the slot directly, and the
        /// two properties below do the same for the other slots.
        /// </summary>
        public Termostat.ContentClasess.UIntContent mask_ns_out1
       
        { get { return (Termostat.ContentClasess.UIntContent)(this.Contens[_tv1_]); } set { this.Contens[_tv1_] = value; } }


        public Termostat.ContentClasess.UIntContent mask_ns_out2  { get { return (Termostat.ContentClasess.UIntContent)(this.Contens[_tv2_]); } set { this.Contens[_tv2_] = value; } }

         public Termostat.ContentClasess.UIntContent mask_ns_out3  { get { return (Termostat.ContentClasess.UIntContent)(this.Contens[_tv3_]); } set { this.Contens[_tv3_] = value; } }
        #endregion
        #region Handlers
        private void Item_eHAS_Error(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                var sender_2 = (Termostat.ContentClasess.IEXTContent)sender;
                // A sender that is not an IEXTContent, or whose index falls outside 0..2, throws
                // here; the exception is swallowed and the flags stay as they were.
                this.HASError_2[sender_2.indexarray_2] = ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            }
            catch { }
            // Runs even when the try failed, so HasError and its notifications are raised on every
            // error event.
            this.HasError = hasitError();
        }
        public string StrGetPreVal0()
        {
            uint val0_ = ((Termostat.ContentClasess.UIntContent)Contens[_tv1_]).GetPreValue();
            // Renders the previous value as text with GetbitList, passing 10 as the second
            // argument; StrGetVal0 does the same for the current value.
            return DalriLin.Common.BConverter.GetbitList(val0_, 10);
        }
        public string StrGetVal0()
        {
            uint val1_ = ((Termostat.ContentClasess.UIntContent)Contens[_tv1_]).GetValue();
            return DalriLin.Common.BConverter.GetbitList(val1_, 10);
        }
        string FunctionOnchengedmsg0()
        {

            // Returns an empty string when the content reports no change, and the handler then
            // stores that empty string in msgonCH.
            if (((Termostat.ContentClasess.UIntContent)Contens[_tv1_]).HasChanged == true)
            {
                string left_ = StrGetPreVal0();
                string right_ = StrGetVal0();
                // Builds a composite format with left-aligned widths. The label widths are 15+4=19
                // and 14+4=18, and each value width is that value's length plus 4. A 10-character
                // bit string gives {0,-0}{1,-19}= {2,-14}\n{3,-18}= {4,-14}.
                string p = "{0,-" + string.Format("{0}", 0) +
              "}{1,-" + string.Format("{0}", ("cтарое значение".Length + 4)) + "}= {2,-" + string.Format("{0}", (left_.Length + 4)) + "}" +
              "\n{3,-"+ string.Format("{0}", ("новое значение".Length + 4)) + "}= {4,-" + string.Format("{0}", (right_.Length + 4)) + "}";

                // Argument 0 is an empty string under width 0, so it adds nothing and the line
                // starts with the old-value label.
                return string.Format(p, "", "cтарое значение", left_, "новое значение", right_);
            }

            else
                return "";
        }
        /// <summary>
        /// Same as the slot-0 helpers, but for _tv2_; the next group handles _tv3_.
        /// </summary>
        public string StrGetPreVal1()
        {
            uint val0_ = ((Termostat.ContentClasess.UIntContent)Contens[_tv2_]).GetPreValue();
            return DalriLin.Common.BConverter.GetbitList(val0_, 10);
        }
        public string StrGetVal1()
        {
            uint val1_ = ((Termostat.ContentClasess.UIntContent)Contens[_tv2_]).GetValue();
            return DalriLin.Common.BConverter.GetbitList(val1_, 10);
        }
        string FunctionOnchengedmsg1()
        {

            if (((Termostat.ContentClasess.UIntContent)Contens[_tv2_]).HasChanged == true)
            {
                string left_ = StrGetPreVal1();
                string right_ = StrGetVal1();
                string p = "{0,-" + string.Format("{0}", 0) +
              "}{1,-" + string.Format("{0}", ("cтарое значение".Length + 4)) + "}= {2,-" + string.Format("{0}", (left_.Length + 4)) + "}" +
              "\n{3,-" + string.Format("{0}", ("новое значение".Length + 4)) + "}= {4,-" + string.Format("{0}", (right_.Length + 4)) + "}";

                return string.Format(p, "", "cтарое значение", left_, "новое значение", right_);
            }

            else
                return "";
        }
        public string StrGetPreVal2()
        {
            uint val0_ = ((Termostat.ContentClasess.UIntContent)Contens[_tv3_]).GetPreValue();
            return DalriLin.Common.BConverter.GetbitList(val0_, 10);
        }
        public string StrGetVal2()
        {
            uint val1_ = ((Termostat.ContentClasess.UIntContent)Contens[_tv3_]).GetValue();
            return DalriLin.Common.BConverter.GetbitList(val1_, 10);
        }

        string FunctionOnchengedmsg2()
        {

            if (((Termostat.ContentClasess.UIntContent)Contens[_tv3_]).HasChanged == true)
            {
                string left_ = StrGetPreVal2();
                string right_ = StrGetVal2();
                string p = "{0,-" + string.Format("{0}", 0) +
              "}{1,-" + string.Format("{0}", ("cтарое значение".Length + 4)) + "}= {2,-" + string.Format("{0}", (left_.Length + 4)) + "}" +
              "\n{3,-" + string.Format("{0}", ("новое значение".Length + 4)) + "}= {4,-" + string.Format("{0}", (right_.Length + 4)) + "}";

                return string.Format(p, "", "cтарое значение", left_, "новое значение", right_);
            }

            else
                return "";
        }

        private void Item_eHAS_Changed(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                var sender_2 = (Termostat.ContentClasess.IEXTContent)sender;
                // The flag is stored before the message is built, and the switch below picks the
                // builder for the sender's slot.
                this.HASChanged_2[sender_2.indexarray_2] = ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
                switch(sender_2.indexarray_2)
                {
                    case _tv1_:
                        ((Termostat.ContentClasess.UIntContent)Contens[_tv1_]).msgonCH = FunctionOnchengedmsg0();
                        break;

                    case _tv2_:
                        ((Termostat.ContentClasess.UIntContent)Contens[_tv2_]).msgonCH = FunctionOnchengedmsg1();
                        break;

                    case _tv3_:
                        ((Termostat.ContentClasess.UIntContent)Contens[_tv3_]).msgonCH = FunctionOnchengedmsg2();
                        break;
                }
                       
            }

            catch  {  }
           
            // The overall changed state is the OR of all three slot flags, reassigned on every
            // change event even when the result is unchanged.
            this.HasChanged = isitchanged();
        }
        #endregion

        #region  Labels property
        #endregion
        #region   Event

        public event ContentChangedHandler eHAS_Changed;
        public event ContentErrorHandler eHAS_Error;

        #region Common property
        protected bool _HasChanged;
        public bool HasChanged
        {
            get
            {
                 return _HasChanged; 

            }
            set
            {
                // Stored before dispatch so the getter sees the new value at once; the dispatched
                // delegate reads _HasChanged when it runs instead of capturing this value.
                _HasChanged = value;
                DalriLin.Common.UiDispatcher.BeginInvoke(new Action(() =>
                {
                    eHAS_Changed?.Invoke(this, new ElementEventArgs(_HasChanged));
                    // The pool event carries an ActivateParam holding a fixed number and the
                    // current flag; HasError fires the error counterpart with the same number.
                    Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(2695938259L, _HasChanged)));
                    OnPropertyChanged(() => HasChanged);
                }), true);
            }
        }
        protected bool _HasError;
        public bool HasError
        {
            get
            {
                return _HasError;
            }
            set
            {
                _HasError = value;
                // Unlike HasChanged, the event, the pool firing and the notification all run
                // directly on the thread that set the property.
                eHAS_Error?.Invoke(this, new ElementEventArgs(_HasError));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(2695938259L, _HasError)));
                OnPropertyChanged(() => HasError);
            }
        }

        /// <summary>
        /// Returns true at the first set flag and false when none is set, including for an empty
        /// array; subclasses can override it to change the rule.
        /// </summary>
        protected virtual bool isitchanged()
        {
            for (int i = 0; i < HASChanged_2.Length; i++)
                if (HASChanged_2[i] == true)
                    return true;
            return false;
        }
        /// <summary>
        /// Same OR over HASError_2, used by Item_eHAS_Error to derive HasError.
        /// </summary>
        protected virtual bool hasitError()
        {
            for (int i = 0; i < HASError_2.Length; i++)
                if (HASError_2[i] == true)
                    return true;
            return false;
        }
        #endregion
        #endregion
    }






}
