/*
 * A WPF date-time field shows a DateTime in a text block using DataFormat and TimeFormat, and
 * edits it through a TDateTimeView_H picker placed in a popup. When the picker raises DateTimeOK,
 * the text is parsed into TDateTime. It is parsed first as returned and, if that fails, after
 * being rebuilt with each missing time part set to 00; the popup then closes. TDateTime is a
 * two-way dependency property whose setter also writes into the DataContext, which is cast to
 * DateTContent. Loaded and DataContextChanged read that Value back and refresh the text.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Markup;

namespace Utility.Tool.Controls.View
{
    /// <summary>
    /// Interaction logic for EXTDateTimeView_H.xaml
    /// </summary>
    [ToolboxBitmap(typeof(EXTDateTimeView_H), ("DateTimePicker.bmp"))]
    public partial class EXTDateTimeView_H: System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public EXTDateTimeView_H()
        {
            InitializeComponent();
        }

        public EXTDateTimeView_H(string txt)
            : this()
        {
        }

        private void iconButton1_Click(object sender, RoutedEventArgs e)
        {
            if (popChioce.IsOpen)
            {
                popChioce.IsOpen = false;
            }
            // Each click builds a fresh picker from the shown text and both formats, and sets it
            // as the popup's only child.
            TDateTimeView_H d = new TDateTimeView_H(textBlock1.Text, TimeFormat, DataFormat);
            d.DateTimeOK += (string dateTimeStr) =>
            {
                // The text block takes the picker's text before any parsing, so it changes even if
                // both parses below fail.
                textBlock1.Text = dateTimeStr;
                if (DataFormat.Contains("y"))
                {
                    try
                    {
                        // The text is rebuilt below only if this parse by DataFormat fails.
                        TDateTime = TDateTimeView_H.ParseText(dateTimeStr, DataFormat);
                    }
                    catch
                    {
                        // The date is kept as it is, and the time is rebuilt as exactly three
                        // colon-separated parts.
                        string s1 = dateTimeStr;
                        string s2 = "";
                        string[] st = dateTimeStr.Split(' '); //отделение даты
                        s2 = st[0] + " ";
                        if (st.Length != 0)
                        {
                            string[] stt = st[1].Split(':'); //отделение time
                            // The loop always writes three parts. An empty part becomes 00, and an
                            // index past the end of stt lands in the catch, which also writes 00.
                            // For example, "05.03.2024 14:" splits to ["14", ""] and gives
                            // "05.03.2024 14:00:00".
                            for (int i = 0; i <= 2; i++)
                            {
                                try
                                {
                                    if (string.IsNullOrEmpty(stt[i]))
                                    {
                                        s2 += "00";
                                    }
                                    else s2 += stt[i];
                                    if (i != 2) s2 += ":";
                                }                                
                                catch 
                                {
                                    s2 += "00";
                                    if (i != 2) s2 += ":";
                                }
                            }
                        }
                        // This second parse has no catch, so when it throws, the close below is
                        // skipped and the popup stays open.
                        TDateTime = TDateTimeView_H.ParseText(s2, DataFormat);
                    }
                }
                else //года на 2 цифры
                {
                    try
                    {
                        // The raw text is tried first by the current culture's rules. Whether or
                        // not this succeeds, the value is then overwritten by the rebuilt text
                        // below, which is parsed without a catch.
                        TDateTime = Convert.ToDateTime(dateTimeStr);
                    }
                    catch{};
                    string s1 = dateTimeStr;
                    string[] st = s1.Split(' '); //отделение даты
                    // DataFormat has no year, so the current year is appended to the date part.
                    st[0] += "." + System.DateTime.Now.Year.ToString("d4");
                    // The suffix depends on TimeFormat, not on how many parts the text has: with
                    // "HH:mm" the text gets ":00", and with no "mm" it gets ":00:00".
                    if (TimeFormat.Contains("ss"))
                        s1 = st[0] + " " + st[1];
                    else if (TimeFormat.Contains("mm"))
                        s1 = st[0] + " " + st[1] + ":00";
                    else
                    {
                        s1 = st[0] + " " + st[1] + ":00:00";
                    }
                    TDateTime = Convert.ToDateTime(s1);
                }
                popChioce.IsOpen = false;
            };
            popChioce.Child = d;
            popChioce.IsOpen = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When DataContext is not a DateTContent, the cast throws and TDateTime keeps its
                // current value. Otherwise the setter writes the same value back into the
                // DataContext.
                TDateTime = ((Termostat.ContentClasess.DateTContent)DataContext).Value;
            }
            catch { }
            // The value is formatted as date and time joined by one space, which is the layout the
            // click handler splits on.
            textBlock1.Text = TDateTime.ToString(DataFormat + " " + TimeFormat);
        }

        public string DataFormat
        {
            get { return (string)GetValue(DataFormatProperty); }
            set { SetValue(DataFormatProperty, value); }
        }
        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }
        // Using a DependencyProperty as the backing store for DataFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataFormatProperty =
            DependencyProperty.Register("DataFormat", typeof(string), typeof(EXTDateTimeView_H),
            new FrameworkPropertyMetadata("dd.MM.yyyy", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        // Using a DependencyProperty as the backing store for TimeFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(string), typeof(EXTDateTimeView_H),
            new FrameworkPropertyMetadata("HH:mm:ss", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// This callback is registered on TDateTimeProperty, so it runs for every change, whether
        /// it comes from the setter or a binding, and raises PropertyChanged for TDateTime.
        /// </summary>
        private static void DatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as EXTDateTimeView_H;
            if (instance != null)
            {
                instance.OnCustomerChanged();
            }
        }

        protected virtual void OnCustomerChanged()
        {
            OnPropertyChanged("TDateTime");
        }

        // Using a DependencyProperty as the backing store for TDateTime.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TDateTimeProperty =
            DependencyProperty.Register("TDateTime", typeof(DateTime), typeof(EXTDateTimeView_H),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, DatePropertyChanged));
        /// <summary>
        /// The default DateTime.Now is read once when the static fields are initialised. The setter
        /// stores the value, then copies it into the DataContext's Value; a binding that sets the
        /// dependency property directly does not run this copy.
        /// </summary>
        public DateTime TDateTime
        {
            get { return (DateTime)GetValue(TDateTimeProperty); }
            set
            {
                SetValue(TDateTimeProperty, value);
                ((Termostat.ContentClasess.DateTContent)DataContext).Value = value;

            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The control reloads on every DataContext change so that the value and the text
                // follow the newly bound object.
                TDateTime = ((Termostat.ContentClasess.DateTContent)DataContext).Value;
            }
            catch { }
            textBlock1.Text = TDateTime.ToString(DataFormat + " " + TimeFormat);
        }

    }
}
