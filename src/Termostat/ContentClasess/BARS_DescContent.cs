/*
 * Holds a free-text description of at most 127 characters on top of the generic EXTContent<string>
 * base. Typed text goes through StrSetVal, Converter hands it back unchanged as the value, and
 * isValid stores the length check in error. The current and previous values are read from the tops
 * of RedoValue and UndoValue, with an empty string when a stack is empty. IDataErrorInfo checks
 * only the StrValue column, and Validate lets an owner ask subscribers to run their checks before
 * input is accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    public class BARS_DescContent:EXTContent<string>, IDataErrorInfo
    {
        public delegate void ContentValidHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        /// <summary>
        /// Holds the result of the last isValid call; a successful ValidateStr, including one run
        /// through the indexer, also clears it.
        /// </summary>
        public string error;
        public string Error
        {
            get
            {
                // This goes through the indexer's default case, so the object-wide error is always
                // an empty string and only the StrValue column reports problems.
                return this[string.Empty];
            }
        }

        #region EXTContent virtual Method

        public override string StrSetVal(string value)
        {
            // Null is turned into an empty string, so later length checks work on a real string.
            if (value == null) return string.Empty; else return value;
        }

        public override string Converter()
        {
            return _StrValue;
        }

        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");

            return String.IsNullOrEmpty(error);
        }

        #endregion



        private string ValidateStr(string iValue, string fieldName)
        {
            try
            {
                string value = iValue;
                // The limit includes 127: a 127-character text passes and a 128-character one
                // returns the length message. A null value throws on Length, and the catch reports
                // it as the format message.
                if (value.Length>127) return "Должно быть меньше 127 символов.";
            }
            catch
            {
                return "Не корректный формат.";
            }
            // Only the success path clears the error field; the failure returns leave it for the
            // caller to assign.
            error = "";
            return error;
        }

        public BARS_DescContent()
        {
            _HasError = false;
            _HasChanged = false;
            OnlyOneStep = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Value = "";
            SetValue("");
            SetPrevValue("");
            _NeedShowLamp = true;
            _Name = "string";
            // Filled last, once the value setup above has run.
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// State comes from the base copy constructor; this class then fixes single-step mode and
        /// rebuilds _StrValue from the copied value.
        /// </summary>
        public BARS_DescContent(IDBARSContent Copy)
            : base((EXTContent<String>)Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }
      
        public BARS_DescContent(string Val, string Prev, string name, int __indexarray)
        {
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _BasicValue = Val;
            _Name = name;
            indexarray = __indexarray;
            SetValue(Val);
            // The previous value is set apart from Val, so a record can start with a known earlier
            // value.
            PrevValue = Prev;
            _StrValue = StrGetVal();
        }
      
        public BARS_DescContent(string Val, string name, int __indexarray)
        {
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Name = name;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            // With no earlier value given, the previous value starts equal to the current one.
            PrevValue = Val;
            _StrValue = StrGetVal();
        }

        #region IDataErrorInfo

        public string this[string propertyName]
        {
            get
            {
                // Only StrValue is validated; any other column name yields no error.
                switch (propertyName)
                {
                    case "StrValue":
                        return ValidateStr(_StrValue, "StrValue");
                    default:
                        return "";
                }
            }
        }

        #endregion
        #region проверка всех полей перед их ввводом
        public void Validate()
        {
            // Raised with an argument of true; nothing happens when no handler is attached.
            eNeedValidate?.Invoke(this, new UEventPools.ElementEventArgs(true));
        }
        #endregion

        #region для Онлайна

        public override string GetValue()
        {
            try
            {
                // The current value is the top of RedoValue; Peek throws on an empty stack, and
                // that is turned into an empty string.
                return RedoValue.Peek();
            }
            catch
            {
                return "";
            }
        }

        public override string GetPreValue()
        {
            try
            {
                // The previous value is the top of UndoValue, with the same empty-string fallback.
                return UndoValue.Peek();
            }
            catch
            {
                return "";
            }
        }
        #endregion
    }
}
