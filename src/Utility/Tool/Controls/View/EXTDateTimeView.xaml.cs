/*
 * A WPF user control shows a date and time as text and lets the user pick a new value from a
 * popup. A button click closes any open popup, builds a TDateTimeView_H picker from the current
 * text and the two format strings, and opens it. When the picker reports its string, the handler
 * shows that string, pads the time to hours, minutes and seconds, adds the current year if
 * DataFormat has none, parses the result and stores it in TDateTime. TDateTime's change callback
 * raises PropertyChanged, and its CLR setter also copies the value into the data context's
 * DateTContent.Value. On load and whenever the data context changes, the value is read back from
 * that object and the text is redrawn.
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
    public partial class EXTDateTimeView : UserControl, INotifyPropertyChanged
    {
        #region 依赖项
        /// <summary>
        /// 日期格式
        /// </summary>
        public static readonly DependencyProperty DataFormatProperty = DependencyProperty.Register(
            "DataFormat",
            typeof(string),
            typeof(EXTDateTimeView),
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
            typeof(EXTDateTimeView),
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
            typeof(EXTDateTimeView),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, DatePropertyChanged)
        );
        #endregion
        /// <summary>
        /// Raised only from OnCustomerChanged, always with the name TDateTime, so listeners hear of
        /// every change to that dependency property, whether it comes from the setter or from a
        /// binding.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The caller-name default goes unused here, because the one call passes the name
        /// explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propName = "")
        {
            this.PropertyChanged?.Invoke(this,
                 new PropertyChangedEventArgs(propName));
        }

        public EXTDateTimeView()
        {
            // Creates textBlock1 and popChioce, which every handler below uses, so it has to run
            // before any of them.
            InitializeComponent();
        }

        /// <summary>
        /// The text argument is ignored; this overload only runs the parameterless constructor.
        /// </summary>
        public EXTDateTimeView(string txt)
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
            // Closes a popup left open by an earlier click before its child is swapped for the new
            // picker below.
            if (popChioce.IsOpen == true) { popChioce.IsOpen = false; }
            //浮动按钮弹出日期时间选择，并确定的时候赋值
            TDateTimeView_H controls = new TDateTimeView_H(textBlock1.Text, TimeFormat, DataFormat);
            // Each click subscribes to a fresh picker, so only the picker currently shown in the
            // popup can write a value back.
            controls.DateTimeOK += dateTimeStr =>
            {
                // The raw picker text is shown first, so it stays on screen even if the parse
                // below throws.
                textBlock1.Text = dateTimeStr;
                // A DataFormat containing "y" means the picker text already carries a year;
                // otherwise the else branch adds the current one.
                if (this.DataFormat.Contains("y") == true)
                {
                    string tdean = dateTimeStr;
                    // Splits the date from the time at the space; every branch reads newStr[1], so
                    // text with no space throws IndexOutOfRangeException.
                    string[] newStr = tdean.Split(' ');
                    //这个是用于格式化的年月日时分秒
                    if (this.TimeFormat.Contains("s") == true) tdean = newStr[0] + " " + newStr[1];
                    else if (this.TimeFormat.Contains("mm") == true) tdean = newStr[0] + " " + newStr[1] + ":00";
                    else tdean = newStr[0] + " " + newStr[1] + ":00:00";
                    // The text is read by DataFormat, not by the culture's order, and throws
                    // FormatException if it cannot, so the popup below is not closed.
                    TDateTime = TDateTimeView_H.ParseText(tdean, this.DataFormat);//将获得的年月日时分秒转换成有有效性判断的
                }
                else
                {
                    string tdean = dateTimeStr;
                    string[] newStr = tdean.Split(' ');
                    // Appends "." and the current year as four digits to the date part, so with
                    // DataFormat "dd.MM" a date part "15.03" becomes "15.03." followed by the
                    // year.
                    newStr[0] += "." + DateTime.Now.Year.ToString("d4");
                    // A TimeFormat with seconds needs nothing, one with "mm" gets one ":00",
                    // otherwise ":00:00", so an hour-only "14" becomes "14:00:00".
                    if (this.TimeFormat.Contains("s") == true)
                        tdean = newStr[0] + " " + newStr[1];
                    else if (this.TimeFormat.Contains("mm") == true)
                        tdean = newStr[0] + " " + newStr[1] + ":00";
                    else
                    {
                        tdean = newStr[0] + " " + newStr[1] + ":00:00";
                    }
                    // Convert.ToDateTime reads the text by the current culture's rules rather than
                    // by DataFormat, and a FormatException here also skips the closing of the
                    // popup.
                    TDateTime = System.Convert.ToDateTime(tdean);//将获得的年月日时分秒转换成有有效性判断的
                }
                // This line is reached only after TDateTime was set without an exception.
                popChioce.IsOpen = false;
            };
            // The new picker replaces any earlier one as the popup's content before the popup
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
            // If DataContext is null or not a DateTContent, the cast throws and the empty catch
            // keeps the current TDateTime, which may still be its registered default.
            try
            {
                // Going through the setter writes the same value back into DataContext, and
                // PropertyChanged fires only if the value actually differs.
                TDateTime = ((Termostat.ContentClasess.DateTContent)this.DataContext).Value;
            }
            catch
            {
            }
            // A char added to a string concatenates, so the default formats give the pattern
            // "dd.MM.yyyy HH:mm:ss".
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
            // The callback is static and shared by every instance, so it finds the changed control
            // through sender; the type test passes over any other sender.
            if (sender as EXTDateTimeView != null)
            {
                EXTDateTimeView tlabel = sender as EXTDateTimeView;
                tlabel.OnCustomerChanged();
            }
        }

        /// <summary>
        /// Derived classes can override this to react to TDateTime changes; an override that skips
        /// the base call stops PropertyChanged.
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
                // Bindings and direct SetValue calls bypass this setter, so only assignments in
                // code reach the DataContext write below; a DataContext that is not a DateTContent
                // throws there after the value is already stored.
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
                // Repeats the Loaded read whenever the data context is replaced, so the text
                // follows the new object's Value.
                TDateTime = ((Termostat.ContentClasess.DateTContent)this.DataContext).Value;
            }
            catch
            {
            }
            this.textBlock1.Text = TDateTime.ToString(DataFormat + ' ' + TimeFormat);

        }
    }
}
