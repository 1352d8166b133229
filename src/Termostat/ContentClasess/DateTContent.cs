/*
 * Represents a date-and-time setting kept between Min and Max and shown in the pattern held in
 * _Format. By default that pattern is day, month and four-digit year, then 24-hour time, all
 * separated by dots. StrSetVal tidies typed text, ValidateStr checks it and Converter turns it
 * into a DateTime. SetValue stores a value as the single entry of RedoValue, which GetValue and
 * the string methods read. The previous value comes from UndoValue, and Onchengedmsg combines both
 * into a two-line change record. IDataErrorInfo checks the Value and StrValue columns against the
 * range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Globalization;

namespace Termostat.ContentClasess
{
    public class DateTContent:EXTContent<DateTime>, IDataErrorInfo
    {

        #region Min&Max
        /// <summary>
        /// Upper bound, inclusive, used by ValidateStr and ValidateMinMax; constructors without
        /// bounds set DateTime.MaxValue so no date fails it.
        /// </summary>
        protected DateTime _Max;
        /// <summary>
        /// Lower bound, inclusive; constructors without bounds set DateTime.MinValue.
        /// </summary>
        protected DateTime _Min;

        public DateTime Max
        {
            get { return _Max; }
            // Setting a bound only raises a change notice; text that was already validated is not
            // rechecked here.
            set { _Max = value; OnPropertyChanged(() => Max); }
        }

        public DateTime Min
        {
            get { return _Min; }
            set { _Min = value; OnPropertyChanged(() => Min); }
        }
        #endregion

        #region для Онлайна

        public override DateTime GetValue()
        {
            try
            {
                // The current value is the top of RedoValue; an empty stack falls back to the
                // current clock time.
                return RedoValue.Peek();
            }
            catch
            {
                return DateTime.Now;
            }
        }

        public override DateTime GetPreValue()
        {
            try
            {
                // The previous value is the top of UndoValue.
                return UndoValue.Peek();
            }
            catch
            {
                // When UndoValue is empty, the current value from RedoValue is returned, and only
                // if both are empty the clock time.
                if (UndoValue.Count == 0)
                {
                    if (RedoValue.Count > 0)
                        return RedoValue.Peek();

                    return DateTime.Now;
                }
                else
                    return DateTime.Now;
            }
        }

        public override string Onchengedmsg()
        {
            if (_HasChanged)
            {
                string preVal = StrGetPreVal();
                string newVal = StrGetVal();
                // The first line pads the name to 16 and the Prev label to 17, so its "=" is at
                // column 34. The second line right-aligns the NewValue label in 31 and adds two
                // spaces, so its "=" is also at column 34 and the old and new dates stack under
                // each other.
                return String.Format("{0,-16}{1,-17}= {2,-15}\n{3,31}  = {4,-17}", Name, Prev, preVal, NewValue, newVal);

            }
            else
                return "";
        }

        public override string StrGetPreVal()
        {
            // Formatted with _Format, so changing the format alters this text the next time it is
            // read.
            return GetPreValue().ToString(_Format);
        }

        public override string StrGetVal()
        {
            return GetValue().ToString(_Format);
        }
        #endregion

        #region EXTContent virtual Method

        public override string StrSetVal(string value)
        {
            string _Value = value;
            DateTime timeZ = DateTime.Now;
            // Commas become dots, so input typed with commas parses the same as input with dots.
            if (_Value.Contains(","))
                _Value = _Value.Replace(",", ".");
            CultureInfo ci = new CultureInfo("ru-RU", false);

            // Parsing uses the current culture; text that does not parse is returned as typed so
            // editing can go on. Empty text ends here, because it never parses.
            if (DateTime.TryParse(_Value, out timeZ) == false)
            {
                return value;
            }
            string strRet = timeZ.ToString(_Format);
            // Text that ends in anything but a digit, such as a trailing dot, is kept as typed
            // rather than reformatted.
            if (!Char.IsDigit(_Value.Last()))
            {
                return value;
            }
            // Parsable text that ends in a digit is rewritten in _Format.
            return strRet;
        }

        public override DateTime Converter()
        {
            DateTime time = DateTime.Now;
            CultureInfo ci = new CultureInfo("ru-RU", false);

            // The current culture is tried first, then the exact _Format under ru-RU. When both
            // fail, the out value is DateTime.MinValue, and that is what is returned.
            if (DateTime.TryParse(_StrValue, out time) == false)
            {
                DateTime.TryParseExact(_StrValue, _Format, ci, DateTimeStyles.None, out time);
            }

            return time;
        }

        public override bool isValid()
        {
            // Stores the outcome in error; an empty string means valid.
            error = ValidateStr(_StrValue, "StrValue");

            return String.IsNullOrEmpty(error);
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Set on every path of ValidateStr, so it holds the outcome of the last check from isValid
        /// or the StrValue column; empty means valid.
        /// </summary>
        public string error;
        public string Error
        {
            get
            {
                // The indexer's default case gives an empty string, so no object-wide error is
                // reported.
                return this[string.Empty];
            }
        }

        public string ValidateStr(string fValue, string fieldName)
        {
            string value = fValue;
            DateTime result = DateTime.Now;
            // Empty text and text ending in a non-digit get the same entry message before any
            // parsing, which also keeps Last from running on an empty string.
            if (String.IsNullOrEmpty(value))
            { error = "Введите число."; return error; }
            else
            {
                if (Char.IsDigit(value.Last()) == false)
                {
                    error = "Введите число.";
                    return error;
                }
            }

            if (value.Contains(","))
                value = value.Replace(",", ".");

            CultureInfo ci = new CultureInfo("ru-RU", false);

            // Text counts as a date if either the current culture or the exact _Format under ru-RU
            // accepts it; only when both fail is the entry message returned.
            if (DateTime.TryParse(value, out result) == false && DateTime.TryParseExact(value, _Format, ci, DateTimeStyles.None, out result) == false)
            {
                error = "Введите число.";
                return error;
            }
            else
            {
                // Bounds are inclusive, so a value equal to _Min or _Max passes. The message shows
                // both bounds in a fixed dot pattern whatever _Format is.
                if (result < _Min || result > _Max)
                {
                    error = string.Format("Мин {0:dd.MM.yyyy HH.mm.ss}; Макс {1:dd.MM.yyyy HH.mm.ss}.", _Min, _Max);
                    return error;
                }

                else
                {
                    error = "";
                    return error;
                }

            }

        }

        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {

                    // Value is already a DateTime, so it is checked against the range only.
                    case "Value":
                        string validateResultMinMax = ValidateMinMax(Value, "Value");
                        return validateResultMinMax;

                    // StrValue is read through the property here, while isValid reads the
                    // _StrValue field.
                    case "StrValue":
                        {
                            string validateResultStr = ValidateStr(StrValue, "StrValue");
                            return validateResultStr;
                        }

                    default:
                        return "";
                }
            }
        }

        #region проверка всех полей перед их ввводом
        public delegate void ContentValidHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        public void Validate()
        {
            // Notifies subscribers with an argument of true; does nothing when there are no
            // handlers.
            this.eNeedValidate?.Invoke(this, new UEventPools.ElementEventArgs(true));
        }

        #endregion

        #endregion
        #region IDBARSContent override
        /// <summary>
        /// Pushing after Clear leaves RedoValue with exactly one entry, the new value, which
        /// GetValue then returns. UndoValue is left as it is, and the Count2 and Value notices let
        /// bindings refresh.
        /// </summary>
        public override void SetValue(DateTime value)
        {
            if (value != DateTime.MinValue && value != DateTime.MaxValue)
            {
                _Value = value;
            }
            else _Value = value;
            RedoValue.Clear();
            RedoValue.Push(_Value);
            OnPropertyChanged(() => Count2);
            OnPropertyChanged(() => Value);
        }
        #endregion

        public DateTContent()
        {
            
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = DateTime.Now;
            SetValue(DateTime.Now);
            SetPrevValue( DateTime.Now);
            // Widest possible range, so the default object accepts any date.
            _Min = DateTime.MinValue;
            _Max = DateTime.MaxValue;
            _NeedShowLamp = true;
            _Name = "DateTime";
            _Format = "dd.MM.yyyy HH.mm.ss";
            // Filled after _Format is set, because StrGetVal formats with it.
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// The range is copied here on top of the base copy, then the text is rebuilt from the
        /// current value.
        /// </summary>
        public DateTContent(DateTContent Copy)
            : base((EXTContent<DateTime>)Copy)
        {
            _Min = Copy.Min;
            _Max = Copy.Max;
            _StrValue = StrGetVal();
        }
        
        /// <summary>
        /// The __HASError and __HASChanged arrays are accepted but not used. _Min and _Max take the
        /// widest range, as in the default constructor.
        /// </summary>
        public DateTContent(DateTime Val, DateTime Prev, string name, ref bool[] __HASError, ref bool[] __HASChanged, int __indexarray)
        {
          
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            // The previous value is taken from the Prev argument.
            SetPrevValue(Prev);
            _Name = name;
            _Min = DateTime.MinValue;
            _Max = DateTime.MaxValue;
            Format = "dd.MM.yyyy HH.mm.ss";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        public DateTContent(DateTime Val, string name, int __indexarray)
        {
          
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            // Without a previous value, the previous value equals the current one.
            SetPrevValue(Val);
            _Name = name;
            _Min = DateTime.MinValue;
            _Max = DateTime.MaxValue;
            Format = "dd.MM.yyyy HH.mm.ss";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        public DateTContent(DateTime Val, DateTime __Prev, string name, int __indexarray)
        {
            
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            SetPrevValue(__Prev);
            _Name = name;
            _Min = DateTime.MinValue;
            _Max = DateTime.MaxValue;
            Format = "dd.MM.yyyy HH.mm.ss";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// The display format comes from the caller, and the range stays unrestricted.
        /// </summary>
        public DateTContent(DateTime Val, string name, string __Format, int __indexarray)
        {
         
            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = DateTime.MinValue;
            _Max = DateTime.MaxValue;
            Format = __Format;
            indexarray = __indexarray;
            // Built after Format is assigned, so the text uses the caller's pattern.
            _StrValue = StrGetVal();
        }

        public DateTContent(DateTime Val, string name, string __Format, string desc, int __indexarray)
        {
           
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = DateTime.MinValue;
            _Max = DateTime.MaxValue;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// The range comes from the caller; Val is not checked against it here, only by the later
        /// validation calls.
        /// </summary>
        public DateTContent(DateTime Val, string name, DateTime __Min, DateTime __Max, int __indexarray)
        {
          
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = "dd.MM.yyyy HH.mm.ss";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Same as above, plus a description.
        /// </summary>
        public DateTContent(DateTime Val, string name, string desc, DateTime __Min, DateTime __Max, int __indexarray)
        {
         
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = "dd.MM.yyyy HH.mm.ss";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Both the range and the display format come from the caller.
        /// </summary>
        public DateTContent(DateTime Val, string name, DateTime __Min, DateTime __Max, string __Format, int __indexarray)
        {
          
            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Fullest form: the range, format and description all come from the caller.
        /// </summary>
        public DateTContent(DateTime Val, string name, DateTime __Min, DateTime __Max,
                              string __Format, string desc, int __indexarray)
        {

            FunctionOnchengedmsg = () => Onchengedmsg();
            FunctionStrGetPreVal = () => StrGetPreVal();
            FunctionStrGetVal = () => StrGetVal();


            _OnlyOneStep = true;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<DateTime>();
            RedoValue = new Stack<DateTime>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }

        #region Min Max Error message
        /// <summary>
        /// Null passes, because lifted comparisons with null are false and a null value gets an
        /// empty message. With the default full range, no non-null value can fail either.
        /// </summary>
        private string ValidateMinMax(DateTime? DateTimeValue, string fieldName)
        {
            if (DateTimeValue < _Min || DateTimeValue > _Max)
            {
                return string.Format("Мин {0:dd.MM.yyyy HH.mm.ss}, Макс {1:dd.MM.yyyy HH.mm.ss}.", _Min, _Max);
            }
            else
                return "";

        }
        #endregion

    }
}
