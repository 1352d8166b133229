/*
 * Text setting whose value is the entered text itself: StrSetVal only turns null into an empty
 * string and Converter returns the text unchanged. ValidateStr requires text that is not empty and
 * no longer than MaxLength. The constructors mirror NumContent's and seed both stacks with the
 * initial value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Строковый параметр (заводской номер и т.п.); пустая строка - ошибка, длина не больше MaxLength.
    /// </summary>
    public class StringContent : EXTContent<string>, IDataErrorInfo
    {
        protected int _MaxLength;

        public int MaxLength
        {
            get { return _MaxLength; }
            set { _MaxLength = value; OnPropertyChanged(() => MaxLength); }
        }

        #region EXTContent virtual Method
        public override string StrSetVal(string value)
        {
            // No trimming, so leading and trailing spaces are kept and count toward MaxLength.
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

        #region IDataErrorInfo
        public string error;
        public string Error
        {
            get
            {
                return this[string.Empty];
            }
        }

        public string ValidateStr(string iValue, string fieldName)
        {
            if (String.IsNullOrEmpty(iValue))
            {
                error = "Необходимо задать значение.";
                return error;
            }
            // The limit is inclusive: with MaxLength 8 an 8-character text passes and a
            // 9-character one fails. With MaxLength 0 every text fails, since empty text is
            // already refused above.
            if (iValue.Length > _MaxLength)
            {
                error = string.Format("Должно быть не больше {0} символов.", _MaxLength);
                return error;
            }
            error = "";
            return error;
        }

        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "StrValue":
                        // Only "StrValue" is checked; every other name, including the empty one
                        // used by Error, yields no message.
                        return ValidateStr(_StrValue, "StrValue");
                    default:
                        return "";
                }
            }
        }
        #endregion

        #region Конструкторы
        public StringContent(StringContent Copy)
            : base((EXTContent<string>)Copy)
        {
            _MaxLength = Copy.MaxLength;
            // Rebuilt from the copied value, so only accepted text is carried over.
            _StrValue = StrGetVal();
        }

        public StringContent(string Val, string name, int __MaxLength, int __indexarray)
        {
            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            SetPrevValue(Val);
            _Name = name;
            _MaxLength = __MaxLength;
            indexarray = __indexarray;
            // _Format is never set here, so StrGetVal formats with "{0}" and the text equals the
            // initial value, with a null value giving an empty string.
            _StrValue = StrGetVal();
        }
        #endregion
    }
}
