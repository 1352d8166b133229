using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Беззнаковый параметр (адрес, коды выбора, маски НС) с пределами Min..Max, вводимый строкой.
    /// </summary>
    public class UIntContent : EXTContent<uint>, IDataErrorInfo
    {
        #region Min&Max
        protected uint _Max;
        protected uint _Min;

        public uint Max
        {
            get { return _Max; }
            set { _Max = value; OnPropertyChanged(() => Max); }
        }

        public uint Min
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

        public override uint Converter()
        {
            uint result;
            if (uint.TryParse(_StrValue, NumberStyles.Integer, _provider, out result) == false)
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
            uint result;
            if (String.IsNullOrEmpty(iValue) || Char.IsDigit(iValue.Last()) == false)
            {
                error = "Введите число.";
                return error;
            }
            if (uint.TryParse(iValue, NumberStyles.Integer, _provider, out result) == false)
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
        public UIntContent(UIntContent Copy)
            : base((EXTContent<uint>)Copy)
        {
            _Min = Copy.Min;
            _Max = Copy.Max;
            _StrValue = StrGetVal();
        }

        public UIntContent(uint Val, string name, uint __Min, uint __Max, int __indexarray)
            : this(Val, name, __Min, __Max, "{0}", __indexarray)
        {
        }

        public UIntContent(uint Val, string name, uint __Min, uint __Max, string __Format, int __indexarray)
        {
            _OnlyOneStep = true;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<uint>();
            RedoValue = new Stack<uint>();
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
