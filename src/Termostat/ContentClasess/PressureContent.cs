/*
 * Pressure setting edited in two units: StrValue and Value hold the stored unit, while Value1 and
 * StrValue1 divide or multiply by Kgs. They write back through the Value setter, so validation,
 * change flags and the stacks all stay in the stored unit.
 */
using System;
using System.Linq;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Давление в МПа (StrValue) с показом и вводом во второй единице, кгс/см2 (StrValue1):
    /// 1 кгс/см2 = 0.0980665 МПа.
    /// </summary>
    public class PressureContent : FloatContent
    {
        public const float Kgs = 0.0980665f;
        protected string _Format1 = "{0:0.0##}";

        public string Format1
        {
            get { return _Format1; }
            set { _Format1 = value; OnPropertyChanged(() => Format1); }
        }

        /// <summary> значение в кгс/см2 </summary>
        public float Value1
        {
            get { return Value / Kgs; }
            // Goes through Value, so Value1 = 10, for example, stores 0.980665 and reruns the
            // error and change checks.
            set { Value = value * Kgs; OnPropertyChanged(() => Value1); OnPropertyChanged(() => StrValue1); }
        }

        public string StrValue1
        {
            // Always formatted from the stored value, so after rejected input the field shows the
            // last accepted pressure, not the typed text.
            get { return String.Format(_provider, _Format1, GetValue() / Kgs); }
            set
            {
                float result;
                // TryParseStr is the FloatContent parser, so point and comma both work here as
                // well.
                if (String.IsNullOrEmpty(ValidateStr1(value)) && TryParseStr(value, out result))
                    Value = result * Kgs;
                else
                    HasError = true;
                OnPropertyChanged(() => StrValue1);
            }
        }

        /// <summary> проверка ввода во второй единице: пределы Min..Max пересчитаны в кгс/см2 </summary>
        public string ValidateStr1(string iValue)
        {
            float result;
            if (String.IsNullOrEmpty(iValue) || Char.IsDigit(iValue.Last()) == false || TryParseStr(iValue, out result) == false)
                return "Введите число.";
            // The typed value is converted before the comparison, and the message shows Min and
            // Max divided by Kgs in Format1; unlike ValidateStr, this leaves the error field
            // untouched.
            if (result * Kgs < _Min || result * Kgs > _Max)
                return string.Format("Мин {0}; Макс {1}.", String.Format(_provider, _Format1, _Min / Kgs), String.Format(_provider, _Format1, _Max / Kgs));
            return "";
        }

        public override string this[string propertyName]
        {
            get
            {
                // Validates the text produced from the stored value, not the last typed text.
                if (propertyName == "StrValue1") return ValidateStr1(StrValue1);
                return base[propertyName];
            }
        }

        public PressureContent(PressureContent Copy)
            : base(Copy)
        {
            _Format1 = Copy.Format1;
        }

        public PressureContent(float Val, string name, float __Min, float __Max, string __Format, int __indexarray)
            : base(Val, name, __Min, __Max, __Format, __indexarray)
        {
        }
    }
}
