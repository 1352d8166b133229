/*
 * A WPF user control displays a date and time and replaces it with the string a popup
 * TDateTimeView_H picker returns; the picker is seeded with the current text, TimeFormat and
 * DataFormat. The returned string is shown at once, the current year is appended when DataFormat
 * has no "y", ":00" is appended to the time only when TimeFormat lacks "mm", and the parsed result
 * goes into TDateTime. The dependency property behind TDateTime raises PropertyChanged through its
 * change callback, and the CLR setter also stores the value in the data context's
 * DateTContent.Value. Loading and data-context changes pull that Value back and format the text
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Utility.Tool.Controls.View
{
    /// <summary>
    /// 1.一定要手动绑定依赖项，如下：
    /// DataFormat="{Binding DateFormat, Mode=TwoWay}"
    /// </summary>
    [ToolboxBitmap(typeof(EXTDateTimeView), "DateTimePicker.bmp")]
    public partial class EXTDateTimeView_3 : UserControl, INotifyPropertyChanged
    {
        #region 依赖项
        /// <summary>
        /// 日期格式
        /// </summary>
        public static readonly DependencyProperty DataFormatProperty = DependencyProperty.Register(
            "DataFormat",
            typeof(string),
            typeof(EXTDateTimeView_3),
            new FrameworkPropertyMetadata("dd.MM.yyyy")
            {
                BindsTwoWayByDefault = true
            }
        );

        /// <summary>
        /// 时间格式
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register(
            "TimeFormat",
            typeof(string),
            typeof(EXTDateTimeView_3),
            new FrameworkPropertyMetadata("HH:mm:ss")
            {
                BindsTwoWayByDefault = true
            }
        );
        /// <summary>
        /// 日期时间修改
        /// </summary>
        public static readonly DependencyProperty TDateTimeProperty = DependencyProperty.Register(
            "TDateTime",
            typeof(DateTime),
            typeof(EXTDateTimeView_3),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, DatePropertyChanged)
        );
        #endregion
        /// <summary>
        /// Fired solely by OnCustomerChanged with the name TDateTime, which covers changes coming
        /// from bindings as well as from the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propName = "")
        {
            this.PropertyChanged?.Invoke(this,
                 new PropertyChangedEventArgs(propName));
        }

        public EXTDateTimeView_3()
        {
            // Builds textBlock1 and popChioce; every handler in this class depends on them
            // existing.
            InitializeComponent();
        }

        /// <summary>
        /// The parameter is unused; this overload only delegates to the parameterless constructor.
        /// </summary>
        public EXTDateTimeView_3(string txt)
            : this()
        {
        }
        /// <summary>
        /// 文本框的更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void iconButton1_Click(object sender, RoutedEventArgs e)
        {
            // Closes a popup that is still open before a new picker is placed in it.
            if (popChioce.IsOpen == true) { popChioce.IsOpen = false; }
            //浮动按钮弹出日期时间选择，并确定的时候赋值
            TDateTimeView_H controls = new TDateTimeView_H(textBlock1.Text, TimeFormat, DataFormat);
            // This handler is attached only to the picker created by this click, so each new click
            // starts from a new subscription.
            controls.DateTimeOK += dateTimeStr =>
            {
                // The picker's text is displayed before any parsing, so it stays visible even when
                // parsing fails.
                textBlock1.Text = dateTimeStr;
                // "y" in DataFormat means the text carries its own year; otherwise the current
                // year is added below.
                if (this.DataFormat.Contains("y") == true)
                {
                    string tdean = dateTimeStr;
                    // The time part is newStr[1], taken after the first space; text with no space
                    // throws IndexOutOfRangeException where that index is read.
                    string[] newStr = tdean.Split(' ');
                    //这个是用于格式化的年月日时分秒
                    if (this.TimeFormat.Contains("mm") == false) { if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00"; else if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00:00"; else tdean = newStr[0] + " " + newStr[1] + ":00"; }
                    // Parsing by DataFormat throws FormatException on unreadable text, and the
                    // popup then stays open.
                    TDateTime = TDateTimeView_H.ParseText(tdean, this.DataFormat);//将获得的年月日时分秒转换成有有效性判断的
                }
                else
                {
                    string tdean = dateTimeStr;
                    string[] newStr = tdean.Split(' ');
                    // Appends "." and the current year as four digits to the date part, so a date
                    // part "15.03" ends up with a year after it.
                    newStr[0] += "." + DateTime.Now.Year.ToString("d4");
                    // Joins the parts back with the year added; when TimeFormat contains "mm",
                    // this joined text is what gets parsed.
                    tdean = string.Join(" ", newStr);
                    if (this.TimeFormat.Contains("mm") == false) { if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00"; else if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00:00"; else tdean = newStr[0] + " " + newStr[1] + ":00"; }
                    // Convert.ToDateTime reads by the current culture, not by DataFormat, and a
                    // FormatException skips the popup closing below.
                    TDateTime = System.Convert.ToDateTime(tdean);//将获得的年月日时分秒转换成有有效性判断的
                }
                // Reached only when TDateTime was set without an exception.
                popChioce.IsOpen = false;
            };
            // The new picker replaces any earlier one as the popup's content, and then the popup
            // opens.
            popChioce.Child = controls;
            popChioce.IsOpen = true;
        }
        /// <summary>
        /// 第一次从控件中获取数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the cast fails because DataContext is null or of another type, the empty
                // catch leaves TDateTime unchanged.
                TDateTime = ((Termostat.ContentClasess.DateTContent)this.DataContext).Value;
            }
            catch
            {
            }
            // Joining the formats with a space char gives the default pattern "dd.MM.yyyy
            // HH:mm:ss".
            this.textBlock1.Text = TDateTime.ToString(DataFormat + ' ' + TimeFormat);
        }
        /// <summary> 日期格式 </summary>
        public string DataFormat
        {
            get { return (string)GetValue(DataFormatProperty); }
            set { SetValue(DataFormatProperty, value); }
        }

        /// <summary> 时间格式 </summary>
        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }
        /// <summary>
        /// 日期时间修改
        /// </summary>
        private static void DatePropertyChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The shared static callback locates the instance through sender and skips senders of
            // any other type.
            if (sender as EXTDateTimeView_3 != null)
            {
                EXTDateTimeView_3 tlabel = sender as EXTDateTimeView_3;
                tlabel.OnCustomerChanged();
            }
        }

        /// <summary>
        /// Overrides can hook TDateTime changes, but PropertyChanged fires only if the base method
        /// runs.
        /// </summary>
        protected virtual void OnCustomerChanged()
        {
            OnPropertyChanged("TDateTime");
        }
        /// <summary>
        /// 日期修改
        /// </summary>
        public DateTime TDateTime
        {
            get { return (DateTime)GetValue(TDateTimeProperty); }
            set
            {
                // Bindings bypass this setter and write the dependency property directly; a
                // DataContext that is not a DateTContent throws on the next line after the value
                // is already stored.
                SetValue(TDateTimeProperty, value);
                ((Termostat.ContentClasess.DateTContent)this.DataContext).Value = value;
            }
        }
        /// <summary>
        /// 第一次从控件中获取数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Repeats the Loaded read whenever the data context is swapped, so the text tracks
                // the new object.
                TDateTime = ((Termostat.ContentClasess.DateTContent)this.DataContext).Value;
            }
            catch
            {
            }
            this.textBlock1.Text = TDateTime.ToString(DataFormat + ' ' + TimeFormat);

        }
    }
}
