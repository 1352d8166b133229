using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Целый параметр (период опроса, день отчёта и т.п.) с пределами Min..Max, вводимый строкой.
    /// </summary>
    public class IntContent : EXTContent<int>, IDataErrorInfo
    {
        #region Min&Max
        protected int _Max;
        protected int _Min;

        public int Max
        {
            get { return _Max; }
            set { _Max = value; OnPropertyChanged(() => Max); }
        }

        public int Min
        {
            get { return _Min; }
            set { _Min = value; OnPropertyChanged(() => Min); }
        }
        #endregion

        #region EXTContent virtual Method
        public override string StrSetVal(string value)
        {
            if (value == null) return string.Empty;
            return value.Trim();
        }

        public override int Converter()
        {
            int result;
            if (int.TryParse(_StrValue, NumberStyles.Integer, _provider, out result) == false)
                return _Value;
            return result;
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

        /// <summary>
        /// Пусто или не число - "Введите число.", вне Min..Max (включительно) - сообщение с пределами.
        /// </summary>
        public string ValidateStr(string iValue, string fieldName)
        {
            int result;
            if (String.IsNullOrEmpty(iValue) || Char.IsDigit(iValue.Last()) == false)
            {
                error = "Введите число.";
                return error;
            }
            if (int.TryParse(iValue, NumberStyles.Integer, _provider, out result) == false)
            {
                error = "Введите число.";
                return error;
            }
            if (result < _Min || result > _Max)
            {
                error = string.Format("Мин {0}; Макс {1}.", _Min, _Max);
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
                        return ValidateStr(_StrValue, "StrValue");
                    default:
                        return "";
                }
            }
        }
        #endregion

        #region Конструкторы
        public IntContent(IntContent Copy)
            : base((EXTContent<int>)Copy)
        {
            _Min = Copy.Min;
            _Max = Copy.Max;
            _StrValue = StrGetVal();
        }

        public IntContent(int Val, string name, int __Min, int __Max, int __indexarray)
            : this(Val, name, __Min, __Max, "{0}", __indexarray)
        {
        }

        public IntContent(int Val, string name, int __Min, int __Max, string __Format, int __indexarray)
        {
            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            SetPrevValue(Val);
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            _Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        #endregion
    }
}
