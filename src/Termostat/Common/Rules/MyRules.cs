/*
 * Provides WPF validation rules for typed text. The float and int rules compare the parsed number
 * with the bounds in a FloatWrapper or intWrapper, the serial rule limits length and characters,
 * and the digits-only rule checks that the text fits a uint. The numeric rules parse with a new
 * ru-RU culture and NumberStyles.Currency, not the culture WPF passes in. Each rule fails on the
 * first check that does not hold.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Termostat.Common.Rules
{
    
    /// <summary>
    /// Wrapper must be assigned before validation runs, because the range check reads its bounds
    /// with no null test.
    /// </summary>
    public class DoubleValidationRule2 : ValidationRule
    {

        public FloatWrapper Wrapper { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            string str = value as string;
            float ret = 0.0f;

            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }
            // The last character must be a digit, so "5," fails before parsing. Dots then become
            // commas because ru-RU uses the comma as its decimal separator: "1.5" becomes "1,5"
            // and parses to 1.5.
            if (!char.IsDigit(str.Last())) return new ValidationResult(false, "Пожалуйста введите число."); else
                if (str.Contains(".")) str = str.Replace(".", ",");

            CultureInfo ci = new CultureInfo("ru-RU", false);
            // Currency style does not allow exponents, so "1e5" fails TryParse even though it ends
            // in a digit.
            System.Globalization.NumberStyles Styles = System.Globalization.NumberStyles.Currency;

            if (!float.TryParse(str, Styles, ci, out ret))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }


            // Both bounds are inclusive: with MinValue 0 and MaxValue 100, 100 passes and 100.5
            // fails.
            if ( ret < Wrapper.MinValue || ret > Wrapper.MaxValue  )
            {
                string z = "{0}";
                // A tiny positive MinValue is printed with fixed decimals instead of the default
                // float text. The second test overrides the first, so MinValue 0.000005 gets five
                // decimals and 0.0000005 gets six.
                if (Wrapper.MinValue <= 0.00001 && Wrapper.MinValue > 0.0) z = "{0,0:#0.00000}";
                if (Wrapper.MinValue <= 0.000001 && Wrapper.MinValue > 0.0) z = "{0,0:#0.000000}";
                return new ValidationResult(false, string.Format("Введённое число должно находится в диапазоне от " + z + " до {1}.", Wrapper.MinValue, Wrapper.MaxValue));
            }   
            else return ValidationResult.ValidResult;


            
        }
    }


    /// <summary>
    /// Unset bounds default to int.MinValue and int.MaxValue, so every value that parses passes the
    /// range check.
    /// </summary>
    public class intWrapper : DependencyObject
    {
        static public readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(intWrapper)
            , new FrameworkPropertyMetadata(int.MaxValue));

        public int MaxValue
        {
            get
            {
                return (int)this.GetValue(MaxValueProperty);
            }
            set
            {
                this.SetValue(MaxValueProperty, value);
            }
        }


        static public readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(intWrapper)
            , new FrameworkPropertyMetadata(int.MinValue));

        public int MinValue
        {
            get
            {
                return (int)this.GetValue(MinValueProperty);
            }
            set
            {
                this.SetValue(MinValueProperty, value);
            }
        }
    }
    /// <summary>
    /// Unlike the float rule, this rule does no dot-to-comma replacement, and it also needs Wrapper
    /// set before it is used.
    /// </summary>
    public class IntValidationRule2 : ValidationRule
    {

        public intWrapper Wrapper { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            string str = value as string;
            int ret = 0;

            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }
            if (!char.IsDigit(str.Last())) return new ValidationResult(false, "Пожалуйста введите число."); 

            CultureInfo ci = new CultureInfo("ru-RU", false);
            System.Globalization.NumberStyles Styles = System.Globalization.NumberStyles.Currency;

            if (!int.TryParse(str, Styles, ci, out ret))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }

          
   
            if ( ret < Wrapper.MinValue || ret > Wrapper.MaxValue )
            {
                string z = "{0}";
                return new ValidationResult(false, string.Format("Введённое число должно находится в диапазоне от " + z + " до {1}.", Wrapper.MinValue, Wrapper.MaxValue));
            }
          
            else return ValidationResult.ValidResult;



        }
    }

    /// <summary>
    /// float.MinValue is the most negative finite float, not the smallest positive one, so the
    /// default lower bound admits negative values.
    /// </summary>
    public class FloatWrapper : DependencyObject
    {
        static public readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(float), typeof(FloatWrapper)
            , new FrameworkPropertyMetadata(float.MaxValue)); // МАКС. ДОПУСТИМОЕ ЗНАЧЕНИЕ

        public float MaxValue
        {
            get
            {
                return (float)this.GetValue(MaxValueProperty);
            }
            set
            {
                this.SetValue(MaxValueProperty, value);
            }
        }


        static public readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(float), typeof(FloatWrapper)
            , new FrameworkPropertyMetadata(float.MinValue)); // МИН. ДОПУСТИМОЕ ЗНАЧЕНИЕ

        public float MinValue
        {
            get
            {
                return (float)this.GetValue(MinValueProperty);
            }
            set
            {
                this.SetValue(MinValueProperty, value);
            }
        }
    }

    public class SerNumRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // A non-string value makes this cast throw, and the catch turns that into the
                // format message.
                string s = (string)value;

                if (String.IsNullOrEmpty(s))
                {
                    return new ValidationResult(false, " Необходимо задать заводской номер.");
                }

                if (s.Length == 0)
                {
                    return new ValidationResult(false, " Необходимо задать заводской номер.");
                }

                // Eleven characters is the longest accepted value: "ABC-1234567" passes, while a
                // 12-character string fails.
                if (s.Length > 11)
                {
                    return new ValidationResult(false, " Слишком большая длинна заводского номера.  ");
                }

                // Keeps only letters, digits, whitespace, underscores and hyphens. If anything was
                // dropped, the copy differs from the input: "AB/12" becomes "AB12" and fails.
                string s1 = new string(s.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || Object.Equals(c, '_') || Object.Equals(c, '-')).ToArray());

                if (s != s1)
                {
                    return new ValidationResult(false, " содержит не допустимые символы.");
                }
            }
            catch (Exception)
            {
                return new ValidationResult(false, " не корректный формат.");
            }

            return ValidationResult.ValidResult;
        }
    }
    public class ValidationUintPasswd : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // This cast is outside any try block, so a non-string value throws out of Validate.
            string str = (string)value;

            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }

            // char.IsDigit also accepts non-ASCII decimal digits, so these pass this filter and
            // then fail TryParse, which returns the number message.
            string s1 = new string(str.Where(c => char.IsDigit(c)).ToArray());

            if (str != s1)
            {
                return new ValidationResult(false, "Пароль содержит запрещенные символы."); 
            }

           CultureInfo ci = new CultureInfo("ru-RU", false);
            System.Globalization.NumberStyles Styles = System.Globalization.NumberStyles.Currency;

            uint ret = 0;

            // Input made only of digits can still fail on overflow: "4294967296" exceeds
            // uint.MaxValue (4294967295), so TryParse returns false.
            if (!uint.TryParse(str, Styles, ci, out ret))
            {
                return new ValidationResult(false, "Пожалуйста введите число.");
            }
            else return ValidationResult.ValidResult;
          
        }
    }

}
