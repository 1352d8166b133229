/*
 * Represents an on/off setting whose two states are shown by the captions Content (false) and
 * Content2 (true). The current and previous states are the tops of RedoValue and UndoValue, and
 * StrGetVal, StrGetPreVal and Onchengedmsg turn them into captions and a change line. The non-copy
 * constructors point the Function delegates at these overrides. A tap on TapCommand flips Value,
 * and because Converter and isValid always succeed, any state is accepted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommandSample;

namespace Termostat.ContentClasess
{
    public class BoolContent : EXTContent<bool>

    {
        /// <summary>
        /// Command behind TapCommand; every constructor creates it around OnTapped, so a tap always
        /// acts on this instance.
        /// </summary>
        private ICommand tapCommand;
        /// <summary>
        /// Caption shown for the true state.
        /// </summary>
        protected string _Content2;
        /// <summary>
        /// Caption shown for the false state.
        /// </summary>
        protected string _Content;

        #region EXTContent virtual Method
        /// <summary>
        /// Text is returned exactly as given, with no parsing or normalization.
        /// </summary>
        public override string StrSetVal(string value)
        {
            string _Value = value;
            return _Value;
        }

        /// <summary>
        /// Always true, so the result does not depend on any entered text.
        /// </summary>
        public override bool Converter()
        {
            return true;
        }

        /// <summary>
        /// Any state of the switch is accepted, so validation never fails.
        /// </summary>
        public override bool isValid()
        {
            return true;
        }

        #endregion

        public ICommand TapCommand
        {
            get
            {
                   return tapCommand;
             }
         }

        private void OnTapped(object s)
        {
            // Toggles through the Value property rather than _Value, so whatever the property
            // setter does also applies to taps.
            Value = !Value;

        }
        #region Content&Content2

        public string Content2
        {
            get { return _Content2; }
            set
            { _Content2 = value; 
                // Raises a change notice so the true-state caption refreshes in bindings.
                OnPropertyChanged(() => Content2); 
            }
        }

        public string Content
        {
            get { return _Content; }
            set { _Content = value; OnPropertyChanged(() => Content); }
        }

        #endregion

        #region для Онлайна

        public override bool GetValue()
        {
            try
            {
                // The top of RedoValue is the current state; an empty stack makes Peek throw, and
                // the state then reads as false.
                return RedoValue.Peek();
            }
            catch
            {
                return false;
            }
        }

        public override bool GetPreValue()
        {
            try
            {
                // The top of UndoValue is the previous state, and it reads as false when the stack
                // is empty.
                return UndoValue.Peek();
            }
            catch
            {
                return false;
            }
        }

        public override string Onchengedmsg()
        {
            if (_HasChanged)
            {
                // Padded columns, with the name in 16, the Prev label in 17, the old caption in
                // 15, the NewValue label in 16 and the new caption in 15, so successive lines line
                // up. An unchanged setting yields an empty string.
                return String.Format("{0,-16}{1,-17}= {2,-15}{3,-16}= {4,-15}", Name, Prev, StrGetPreVal(), NewValue, StrGetVal());
            }
            else
                return "";
        }

        public override string StrGetPreVal()
        {

            // Example: with Content "Off" and Content2 "On", a true on top of UndoValue gives
            // "On"; an empty UndoValue reads as false and gives "Off".
            return GetPreValue() ? Content2 : Content;
        }

        public override string StrGetVal()
        {
            // Same mapping for the current state taken from RedoValue.
            return GetValue() ? Content2 : Content;
        }
        #endregion


        #region Конструкторы
        public BoolContent()
        {
           
            // Points the base-class delegates at this class's overrides, so they yield the
            // captions.
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();

            _HasError = false;
            _HasChanged = false;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            // _Value is set directly before SetValue, and the captions start empty, so the state
            // text is empty until captions are assigned.
            _Value = false;
            SetValue(false);
            SetPrevValue(false);
            Content = "";
            Content2 = "";
            _NeedShowLamp = true;
            _Name = "BOOL";
            _description = "";
            OnlyOneStep = true;
            tapCommand = new RelayCommand(OnTapped, null);
        
        }

        /// <summary>
        /// The copy takes over the captions and lamp flag and gets its own tap command.
        /// </summary>
        public BoolContent(BoolContent Copy)
            : base((EXTContent<Boolean>)Copy)
        {
            Content = Copy.Content;
            Content2 = Copy.Content2;
            NeedShowLamp = Copy.NeedShowLamp;
            OnlyOneStep = true;
            tapCommand = new RelayCommand(OnTapped, null);
      
        }

        public BoolContent(bool Val, bool Prev, string name, int __indexarray)
        {
           
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();

            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            // The previous state comes from the caller, so a new object can already differ from
            // its earlier state.
            PrevValue = Prev;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
        }

        public BoolContent(bool Val, bool Prev, string name, string Descript, int __indexarray)
        {
         
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            // Same as the overload above, plus a description.
            _description = Descript;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Prev;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
        }
        
        public BoolContent(bool Val, string name, int __indexarray)
        {
         
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            // No earlier state is given, so the previous state equals the current one.
            PrevValue = Val;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
        }
       
        public BoolContent(bool Val, string name, string Descript, int __indexarray)
        {
         
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _description = Descript;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
        }
        
        public BoolContent(bool Val, string name, string __Content, string __Content2, int __indexarray)
        {
            
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            // Captions given here: __Content for false, __Content2 for true.
            Content = __Content;
            Content2 = __Content2;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
        }

        public BoolContent(bool Val, string name, string __Content, string __Content2, string Descript, int __indexarray)
        {
          
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _description = Descript;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            Content = __Content;
            Content2 = __Content2;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
        }

        public BoolContent(bool Val, bool Prev, string name, string __Content, string __Content2, string Descript, int __indexarray, bool __HasError, bool __HasChanged)
        {
          
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _description = Descript;
            // The flags start false here and are overwritten at the end from the arguments.
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Prev;
            _Name = name;
            Content = __Content;
            Content2 = __Content2;
            indexarray = __indexarray;
            tapCommand = new RelayCommand(OnTapped, null);
            // Set last through the properties, after the value and captions are in place, so the
            // given error and change flags replace the false defaults above.
            HasError = __HasError;
            HasChanged = __HasChanged;
        }

        #endregion
    }
}
