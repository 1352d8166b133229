/*
 * Adds an inclusive Min..Max range to the text-edited setting, using .NET generic math
 * (INumber<T>) so one parser and one comparison serve int, uint and float. isValid and the
 * IDataErrorInfo indexer both run ValidateStr on the current text, which also fills the error
 * field. Converter then parses that text once it has passed. Subclasses change only the parser and
 * the limits message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Числовой параметр (IntContent, UIntContent, FloatContent) с пределами Min..Max, вводимый
    /// строкой.
    /// </summary>
    public abstract class NumContent<T> : EXTContent<T>, IDataErrorInfo where T : struct, INumber<T>
    {
        #region Min&Max
        protected T _Max;
        protected T _Min;

        public T Max
        {
            get { return _Max; }
            set { _Max = value; OnPropertyChanged(() => Max); }
        }

        public T Min
        {
            get { return _Min; }
            set { _Min = value; OnPropertyChanged(() => Min); }
        }
        #endregion

        #region EXTContent virtual Method
        public override string StrSetVal(string value)
        {
            // Null input becomes empty text, which ValidateStr then rejects with "Введите число.".
            if (value == null) return string.Empty;
            return value.Trim();
        }

        public override T Converter()
        {
            T result;
            // A parse failure keeps the current value; StrValue calls this only after the same
            // text has already parsed in ValidateStr.
            if (TryParseStr(_StrValue, out result) == false)
                return _Value;
            return result;
        }

        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return String.IsNullOrEmpty(error);
        }
        #endregion

        protected virtual bool TryParseStr(string value, out T result)
        {
            // The Integer style allows surrounding spaces and a leading sign but no decimal point
            // or exponent, so "2.5" is rejected here.
            return T.TryParse(value, NumberStyles.Integer, _provider, out result);
        }

        /// <summary>
        /// Сообщение о пределах Min..Max.
        /// </summary>
        protected virtual string LimitsMsg()
        {
            // Prints the raw limits, without applying _Format.
            return string.Format("Мин {0}; Макс {1}.", _Min, _Max);
        }

        #region IDataErrorInfo
        public string error;
        public string Error
        {
            get
            {
                // The indexer maps any name other than "StrValue" to an empty string, so Error
                // itself is always empty and messages come per property.
                return this[string.Empty];
            }
        }

        /// <summary>
        /// Пусто или не число - "Введите число.", вне Min..Max (включительно) - сообщение с пределами.
        /// </summary>
        public string ValidateStr(string iValue, string fieldName)
        {
            T result;
            // Text ending in anything but a digit is refused before parsing, for example "5." or
            // "-".
            if (String.IsNullOrEmpty(iValue) || Char.IsDigit(iValue.Last()) == false)
            {
                error = "Введите число.";
                return error;
            }
            if (TryParseStr(iValue, out result) == false)
            {
                error = "Введите число.";
                return error;
            }
            // Both ends are inclusive: with Min 1 and Max 31, "31" passes and "32" gets the limits
            // message.
            if (result < _Min || result > _Max)
            {
                error = LimitsMsg();
                return error;
            }
            error = "";
            return error;
        }

        public virtual string this[string propertyName]
        {
            get
            {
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

        #region Конструкторы
        protected NumContent(NumContent<T> Copy)
            : base((EXTContent<T>)Copy)
        {
            _Min = Copy.Min;
            _Max = Copy.Max;
            // The text is rebuilt from the copied value, so text that failed validation in the
            // source is not carried into the copy.
            _StrValue = StrGetVal();
        }

        protected NumContent(T Val, string name, T __Min, T __Max, string __Format, string desc, int __indexarray)
        {
            // Set before the two pushes below, so each stack starts with exactly one value.
            _OnlyOneStep = true;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<T>();
            RedoValue = new Stack<T>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            SetPrevValue(Val);
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            _Format = __Format;
            indexarray = __indexarray;
            // Done last because StrGetVal reads _Format, which is assigned just above.
            _StrValue = StrGetVal();
        }
        #endregion
    }
}
