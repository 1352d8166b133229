/*
 * A WPF user control shows a date and time as text and lets the user choose a new value in a popup
 * TDateTimeView_H picker, which is seeded with the current text and both format strings. When the
 * picker reports a string, the handler shows it, adds the current year if DataFormat has no "y",
 * appends ":00" to the time only when TimeFormat lacks "mm", parses the text and stores it in
 * TDateTime. TDateTime's dependency property callback raises PropertyChanged, and its CLR setter
 * mirrors the value into the data context's DateTContent.Value. Loading and data-context changes
 * read that Value back and redraw the text.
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
    public partial class EXTDateTimeView_2 : UserControl, INotifyPropertyChanged
    {
        #region 依赖项
        /// <summary>
        /// 日期格式
        /// </summary>
        public static readonly DependencyProperty DataFormatProperty = DependencyProperty.Register(
            "DataFormat",
            typeof(string),
            typeof(EXTDateTimeView_2),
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
            typeof(EXTDateTimeView_2),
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
            typeof(EXTDateTimeView_2),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, DatePropertyChanged)
        );
        #endregion
        /// <summary>
        /// Raised only through OnCustomerChanged, with the name TDateTime, so it reports every
        /// TDateTime change, including changes made by bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propName = "")
        {
            this.PropertyChanged?.Invoke(this,
                 new PropertyChangedEventArgs(propName));
        }

        public EXTDateTimeView_2()
        {
            // Creates textBlock1 and popChioce for the handlers below, which cannot run before
            // this.
            InitializeComponent();
        }

        /// <summary>
        /// The string argument is never read; this overload only chains to the parameterless
        /// constructor.
        /// </summary>
        public EXTDateTimeView_2(string txt)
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
            // An open popup from a previous click is closed before a new picker takes its place.
            if (popChioce.IsOpen == true) { popChioce.IsOpen = false; }
            //浮动按钮弹出日期时间选择，并确定的时候赋值
            TDateTimeView_H controls = new TDateTimeView_H(textBlock1.Text, TimeFormat, DataFormat);
            // The handler belongs to this click's picker only; earlier pickers are no longer shown
            // once the popup's child is replaced.
            controls.DateTimeOK += dateTimeStr =>
            {
                // The unparsed picker text is displayed before parsing, so it remains visible if
                // the parse throws.
                textBlock1.Text = dateTimeStr;
                // A "y" in DataFormat means the picker text has its own year; without one, the
                // else branch supplies the current year.
                if (this.DataFormat.Contains("y") == true)
                {
                    string tdean = dateTimeStr;
                    // newStr[1] is the time part after the first space, and text without a space
                    // makes that index throw IndexOutOfRangeException.
                    string[] newStr = tdean.Split(' ');
                    //这个是用于格式化的年月日时分秒
                    if (this.TimeFormat.Contains("mm") == false) { if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00"; else if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00:00"; else tdean = newStr[0] + " " + newStr[1] + ":00"; }
                    // Parsing follows DataFormat, and unreadable text throws FormatException
                    // before the popup closes.
                    TDateTime = TDateTimeView_H.ParseText(tdean, this.DataFormat);//将获得的年月日时分秒转换成有有效性判断的
                }
                else
                {
                    string tdean = dateTimeStr;
                    string[] newStr = tdean.Split(' ');
                    // Adds "." and the current year as four digits to the date part, so a date
                    // part "15.03" gains a trailing year.
                    newStr[0] += "." + DateTime.Now.Year.ToString("d4");
                    // Rebuilds the text with the year included; this string is the one parsed
                    // whenever TimeFormat contains "mm", because the next line rewrites tdean only
                    // when "mm" is absent.
                    tdean = string.Join(" ", newStr);
                    if (this.TimeFormat.Contains("mm") == false) { if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00"; else if (this.TimeFormat.Contains("ss") == false) tdean = newStr[0] + " " + newStr[1] + ":00:00"; else tdean = newStr[0] + " " + newStr[1] + ":00"; }
                    // Convert.ToDateTime follows the current culture instead of DataFormat, and a
                    // FormatException leaves the popup open.
                    TDateTime = System.Convert.ToDateTime(tdean);//将获得的年月日时分秒转换成有有效性判断的
                }
                // Reached only after TDateTime was set without throwing.
                popChioce.IsOpen = false;
            };
            // The new picker becomes the popup's content, replacing any previous one, and then the
            // popup opens.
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
                // A null or foreign DataContext makes the cast throw, and the empty catch keeps
                // the current TDateTime.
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
            // The static callback finds the changed control through sender and ignores senders of
            // any other type.
            if (sender as EXTDateTimeView_2 != null)
            {
                EXTDateTimeView_2 tlabel = sender as EXTDateTimeView_2;
                tlabel.OnCustomerChanged();
            }
        }

        /// <summary>
        /// An override can react to TDateTime changes, but it must call the base method to keep
        /// PropertyChanged firing.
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
                // Only assignments in code pass through this setter, because bindings write the
                // dependency property directly; a DataContext that is not a DateTContent throws
                // below after SetValue has already stored the value.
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
                // Re-reads Value whenever the data context is replaced, in the same way as the
                // Loaded handler.
                TDateTime = ((Termostat.ContentClasess.DateTContent)this.DataContext).Value;
            }
            catch
            {
            }
            this.textBlock1.Text = TDateTime.ToString(DataFormat + ' ' + TimeFormat);

        }
    }
}
