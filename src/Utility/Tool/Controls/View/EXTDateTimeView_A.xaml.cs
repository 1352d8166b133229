/*
 * A WPF date-time field: a text block shows a DateTime formatted by DataFormat and TimeFormat, and
 * a button opens a popup that holds a TDateTimeView_H picker. When the picker raises DateTimeOK,
 * the click handler pads the returned text to full seconds, parses it into TDateTime and closes
 * the popup. TDateTime is a two-way dependency property whose setter also writes into the
 * DataContext, which is cast to DateTContent. Loaded and DataContextChanged read that object's
 * Value back and refresh the text.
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
    /// Interaction logic for EXTDateTimeView_A.xaml
    /// </summary>
    [ToolboxBitmap(typeof(EXTDateTimeView_A), ("DateTimePicker.bmp"))]
    public partial class EXTDateTimeView_A : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public EXTDateTimeView_A()
        {
            InitializeComponent();
        }

        public EXTDateTimeView_A(string txt)
            : this()
        {
        }

        private void iconButton1_Click(object sender, RoutedEventArgs e)
        {
            if (popChioce.IsOpen)
            {
                popChioce.IsOpen = false;
            }
            // Each click builds a new picker from the shown text and both formats, and this picker
            // replaces any earlier popup child.
            TDateTimeView_H d = new TDateTimeView_H(textBlock1.Text, TimeFormat, DataFormat);
            // The text block is updated before parsing, so it shows the picker's text even when
            // the parse below then throws.
            d.DateTimeOK += (string dateTimeStr) =>
            {
                textBlock1.Text = dateTimeStr;
                if (DataFormat.Contains("y")) //года на 4 цифры
                {
                    string s1 = dateTimeStr;
                    string[] st = s1.Split(' '); //отделение даты
                    // st[0] is the date and st[1] the time, which is padded to hours, minutes and
                    // seconds: "05.03.2024 14:30" becomes "05.03.2024 14:30:00". With an empty
                    // TimeFormat the time is set to midnight.
                    if (string.IsNullOrEmpty(TimeFormat))
                        s1 = st[0] + " 00:00:00";
                    else
                        if (st[1].Split(':').Length >= 3) //время с сек
                        s1 = st[0] + " " + st[1];
                    else if (st[1].Split(':').Length == 2) //время с мин
                        s1 = st[0] + " " + st[1] + ":00";
                    else s1 = st[0] + " " + st[1] + ":00:00";
                    // ParseText reads the text by DataFormat and throws
                    // FormatException on unreadable text. The close below is then skipped and the
                    // popup stays open.
                    TDateTime = TDateTimeView_H.ParseText(s1, this.DataFormat);
                }
                else //года на 2 цифры
                {
                    string s1 = dateTimeStr;
                    string[] st = s1.Split(' '); //отделение даты
                    // DataFormat has no year here, so the current year is appended: "05.03"
                    // becomes "05.03.<current year>", and the time is then padded as above.
                    st[0] += "." + System.DateTime.Now.Year.ToString("d4");
                    if (st[1].Split(':').Length >= 3) //время с сек
                        s1 = st[0] + " " + st[1];
                    else if (st[1].Split(':').Length == 2) //время с мин
                        s1 = st[0] + " " + st[1] + ":00";
                    else s1 = st[0] + " " + st[1] + ":00:00";
                    // Convert.ToDateTime reads the rebuilt text by the current culture's rules,
                    // not by DataFormat.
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
                // If DataContext is not a DateTContent, the cast throws and the empty catch keeps
                // the current TDateTime. Otherwise the setter writes the same value back into the
                // DataContext.
                TDateTime = ((Termostat.ContentClasess.DateTContent)DataContext).Value;
            }
            catch { }
            // Shows the value as the two formats joined by one space, which is the layout the
            // click handler later splits on.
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
            DependencyProperty.Register("DataFormat", typeof(string), typeof(EXTDateTimeView_A),
            new FrameworkPropertyMetadata("dd.MM.yyyy", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        // Using a DependencyProperty as the backing store for TimeFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(string), typeof(EXTDateTimeView_A),
            new FrameworkPropertyMetadata("HH:mm:ss", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// The property-changed callback of TDateTimeProperty raises PropertyChanged for TDateTime
        /// on every change, including changes made by bindings.
        /// </summary>
        private static void DatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as EXTDateTimeView_A;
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
            DependencyProperty.Register("TDateTime", typeof(DateTime), typeof(EXTDateTimeView_A),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, DatePropertyChanged));
        /// <summary>
        /// The registered default, DateTime.Now, is read once when the static fields are
        /// initialised, so it is not taken per instance. A binding that sets the dependency
        /// property directly does not run this setter or its copy into the DataContext.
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
                TDateTime = ((Termostat.ContentClasess.DateTContent)DataContext).Value;
            }
            catch { }
            textBlock1.Text = TDateTime.ToString(DataFormat + " " + TimeFormat);
        }
    }
}
