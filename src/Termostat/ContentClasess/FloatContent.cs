using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Вещественный параметр с пределами Min..Max и форматом вида "{0:0.0##}"; вводится строкой,
    /// точка и запятая принимаются как разделитель дробной части.
    /// </summary>
    public class FloatContent : EXTContent<float>, IDataErrorInfo
    {
        public delegate void ContentValidHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        #region Min&Max
        protected float _Max;
        protected float _Min;

        public float Max
        {
            get { return _Max; }
            set { _Max = value; OnPropertyChanged(() => Max); }
        }

        public float Min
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

        public override float Converter()
        {
            float result;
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

        protected bool TryParseStr(string value, out float result)
        {
            result = 0;
            if (String.IsNullOrEmpty(value)) return false;
            // запятая - разделитель ru-RU
            return float.TryParse(value.Replace(".", ","), NumberStyles.Float, _provider, out result);
        }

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
        /// Пусто, незаконченный ввод или не число - "Введите число.", вне Min..Max (включительно) -
        /// сообщение с пределами в формате параметра.
        /// </summary>
        public string ValidateStr(string iValue, string fieldName)
        {
            float result;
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
            if (result < _Min || result > _Max)
            {
                string fmt = String.IsNullOrEmpty(_Format) ? "{0}" : _Format;
                error = string.Format("Мин {0}; Макс {1}.", String.Format(_provider, fmt, _Min), String.Format(_provider, fmt, _Max));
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

        #region проверка всех полей перед их ввводом
        public void Validate()
        {
            eNeedValidate?.Invoke(this, new UEventPools.ElementEventArgs(true));
        }
        #endregion

        #region Конструкторы
        public FloatContent(FloatContent Copy)
            : base((EXTContent<float>)Copy)
        {
            _Min = Copy.Min;
            _Max = Copy.Max;
            _StrValue = StrGetVal();
        }

        public FloatContent(float Val, string name, float __Min, float __Max, int __indexarray)
            : this(Val, name, __Min, __Max, "{0}", "", __indexarray)
        {
        }

        public FloatContent(float Val, string name, float __Min, float __Max, string __Format, int __indexarray)
            : this(Val, name, __Min, __Max, __Format, "", __indexarray)
        {
        }

        public FloatContent(float Val, string name, float __Min, float __Max, string __Format, string desc, int __indexarray)
        {
            _OnlyOneStep = true;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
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
