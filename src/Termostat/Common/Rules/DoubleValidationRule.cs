/*
 * Checks text entered in a bound field as a number within MinValue..MaxValue and returns a
 * Russian-language message on failure. The input must be non-empty and end with a digit. Dots are
 * turned into commas, and the text is parsed with ru-RU rules and currency number style before the
 * bounds are compared.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace Termostat.Common.Rules
{
    public class DoubleValidationRule : ValidationRule
    {

        public float MaxValue { get; set; }
        public float MinValue { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string valueStr = value as string;
            float valueFloat = 0;
            if (string.IsNullOrEmpty(valueStr))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }


            else if (!char.IsDigit(valueStr.Last()))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }
            
            else
            {
                // ru-RU uses the comma as its decimal separator, so "3.5" is rewritten as "3,5"
                // and parses to 3.5.
                if(valueStr.Contains(".")) valueStr = valueStr.Replace(".", ",");
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("ru-RU", false);
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Currency;
                if (!float.TryParse(valueStr, style, culture, out valueFloat))
                {
                    return new ValidationResult(false, "Пожалуйста введите число.");
                }
                else
                {
                    // Both bounds are inclusive: a value equal to MinValue or MaxValue passes.
                    if(valueFloat < MinValue || valueFloat > MaxValue)
                    {
                        string template = "{0}";
                        // Very small positive minimums are printed with fixed decimals. MinValue
                        // 0.000001 meets both checks, so the second template wins and the message
                        // shows six decimals, 0.000001.
                        if (MinValue <= 0.00001 && MinValue > 0) template = "{0,0:#0.00000}";
                        if (MinValue <= 0.000001 && MinValue > 0) template = "{0,0:#0.000000}";

                        return new ValidationResult(false, string.Format("Введённое число должно находится в диапазоне от " + template + " до {1}.", MinValue, MaxValue));
                    }
                    else
                    {
                        return ValidationResult.ValidResult;
                    }
                }
            }
        }
    }
}
