/*
 * Float setting whose text parser accepts point and comma alike and whose limits message uses the
 * parameter's own format. The inherited NumContent logic does the range check and the conversion.
 */
using System;
using System.Globalization;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Вещественный параметр с пределами Min..Max и форматом вида "{0:0.0##}"; вводится строкой,
    /// точка и запятая принимаются как разделитель дробной части.
    /// </summary>
    public class FloatContent : NumContent<float>
    {
        public delegate void ContentValidHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        protected override bool TryParseStr(string value, out float result)
        {
            result = 0;
            // Null or empty text fails here; otherwise "2.5" and "2,5" reach the parser as the
            // same text "2,5". NumberStyles.Float also lets through a sign and an exponent, which
            // the Integer style of the base parser refuses.
            if (String.IsNullOrEmpty(value)) return false;
            // запятая - разделитель ru-RU
            return float.TryParse(value.Replace(".", ","), NumberStyles.Float, _provider, out result);
        }

        /// <summary>
        /// Пределы в формате параметра.
        /// </summary>
        protected override string LimitsMsg()
        {
            // Same empty-format fallback as StrGetVal, so Min and Max appear with as many decimals
            // as the field itself shows.
            string fmt = String.IsNullOrEmpty(_Format) ? "{0}" : _Format;
            return string.Format("Мин {0}; Макс {1}.", String.Format(_provider, fmt, _Min), String.Format(_provider, fmt, _Max));
        }

        #region проверка всех полей перед их ввводом
        public void Validate()
        {
            // Only raises eNeedValidate with true; whatever checking happens is done by the
            // subscribers.
            eNeedValidate?.Invoke(this, new UEventPools.ElementEventArgs(true));
        }
        #endregion

        #region Конструкторы
        public FloatContent(FloatContent Copy)
            : base(Copy)
        {
        }

        /// <summary>
        /// Uses the plain "{0}" format and an empty description.
        /// </summary>
        public FloatContent(float Val, string name, float __Min, float __Max, int __indexarray)
            : this(Val, name, __Min, __Max, "{0}", "", __indexarray)
        {
        }

        public FloatContent(float Val, string name, float __Min, float __Max, string __Format, int __indexarray)
            : this(Val, name, __Min, __Max, __Format, "", __indexarray)
        {
        }

        public FloatContent(float Val, string name, float __Min, float __Max, string __Format, string desc, int __indexarray)
            : base(Val, name, __Min, __Max, __Format, desc, __indexarray)
        {
        }
        #endregion
    }
}
