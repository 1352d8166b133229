/*
 * A WPF picker that edits a date-and-hour string. The three-argument constructor stores the
 * starting text and the time and date format strings, and Loaded parses that text, falling back to
 * the current time, to fill the hour button. The calendar supplies the date, and either a
 * THourView popup or the toggle button supplies the hour. OK formats the calendar date with the
 * date format, appends the time built by cteatestrtime and hands the result to the DateTimeOK
 * callback, while the close button hands back the starting text instead. ParseText reads such a
 * result back into a DateTime.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Utility.Tool.Controls.View
{
    /// <summary>
    /// TDateTimeView.xaml 的交互逻辑
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]

    public partial class TDateTimeView_H : UserControl
    {
        /// <summary>
        /// Receives the final text; if it is left null, a selection is made but no one is told.
        /// </summary>
        public Action<string> DateTimeOK = null;   //当根据选择

        private string formerDateTimeStr = string.Empty;
        /// <summary>
        /// Time and date format strings. They are set only by the three-argument constructor, and
        /// Loaded and cteatestrtime call Contains on them, so the control needs that constructor
        /// before it loads.
        /// </summary>
        private string timef;
        private string datef;

        public TDateTimeView_H()
        {
            InitializeComponent();


        }
        public TDateTimeView_H(string txt, string formatT, string formatD) : this()
        {
            formerDateTimeStr = txt;
            this.timef = formatT;
            this.datef = formatD;

        }

        /// <summary>
        /// 窗口被加载后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            #region 日期部份

            bool isDateT = false, isDateM = false, isDateS = false;

            // Only the "HH" test decides anything below: it shows or hides the hour button.
            isDateT |= timef.Contains("HH");
            isDateM |= timef.Contains("mm");
            isDateS |= timef.Contains("ss");
            //格式化窗口传来的日期字符
            string sdateTime = formerDateTimeStr;
            DateTime dt = DateTime.Now;

            // A "y" in the date format means the text is expected to carry its own year.
            if (datef.Contains("y"))
            {
                try
                {
                    dt = Convert.ToDateTime(sdateTime);
                }
                catch
                {
                    // Falls back for text that carries only an hour: "12.05.2024 14" becomes
                    // "12.05.2024 14:00:00". A second failure falls back to the current time.
                    sdateTime = sdateTime + ":00:00";
                    if (!DateTime.TryParse(sdateTime, out dt)) dt = DateTime.Now;
                }
            }
            else
            {
                // With no year in the date format, the text is taken as "date time" split on one
                // space. The current year is appended to the date part, so "12.05 14" becomes
                // "12.05.<current year> 14:00:00". Text that cannot be parsed falls back to the current time.
                string str = sdateTime;
                string[] ss = str.Split(new char[] { ' ' });
                ss[0] += "." + DateTime.Now.Year.ToString("d4");
                // The time part is normalised to hours, minutes and seconds: "12.05 14:30" becomes
                // "12.05.<current year> 14:30:00", and "12.05 14:0:0" produced by OK keeps its
                // three parts.
                if (ss.Length < 2)
                    str = ss[0];
                else if (ss[1].Split(':').Length >= 3)
                    str = ss[0] + " " + ss[1];
                else if (ss[1].Contains(":"))
                    str = ss[0] + " " + ss[1] + ":00";
                else
                    str = ss[0] + " " + ss[1] + ":00:00";

                if (!DateTime.TryParse(str, out dt)) dt = DateTime.Now;
            }



            // The hour is shown as two digits, so 7 becomes "07". With no "HH" the button is
            // hidden and empty, and cteatestrtime then leaves the hour out.
            btnhh.Content = isDateT ? dt.Hour.ToString().PadLeft(2, '0') : "";
            btnhh.Visibility = isDateT ? Visibility.Visible : Visibility.Hidden;


            #endregion


        }

        /// <summary>
        /// 关闭视图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void iBtnCloseView_Click(object sender, RoutedEventArgs e)
        {
            #region 使用日历日期，时钟时间，构造回调日期时间期
            DateTime? selDate = null;

            // With no calendar selection, today's date is used.
            if (!calDate.SelectedDate.HasValue)
            {
                selDate = DateTime.Now.Date;
            }
            else
            {
                selDate = calDate.SelectedDate;
            }

            DateTime tm = Convert.ToDateTime(selDate);

            string timefstr = timef;
            timefstr = cteatestrtime(tm);



            string datestr = tm.ToString(datef);

            string dateTimestr = datestr + " " + timefstr;

            string str = string.Empty;
            str = dateTimestr;


            // Builds the same text as OK but reports the text the view was opened with, so the
            // caller gets its starting value back.
            OnDateTimeContent(formerDateTimeStr);
            #endregion
        }

        /// <summary>
        /// Текст выбора (дата по datef, время "ч:м:с" или "ч:м", как его пишет cteatestrtime) -
        /// в дату по формату, а не по порядку дня и месяца культуры.
        /// </summary>
        internal static DateTime ParseText(string text, string datef)
        {
            // Both patterns use the current culture's separators. A single-digit minute or second
            // such as "14:0:0" matches, because H, m and s accept one or two digits.
            return DateTime.ParseExact(text, new[] { datef + " H:m:s", datef + " H:m" }, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None);
        }

        private string cteatestrtime(DateTime dtCal)
        {
            string tmstr = timef;
            bool isDateT = true, isDateM = true, isDateS = true;
            isDateT &= timef.Contains("HH");
            isDateM &= timef.Contains("mm");
            isDateS &= timef.Contains("ss");
            string timeStr = "";
            // Minutes and seconds are always written as 0 and are not read from the calendar date.
            // With "HH:mm:ss" and hour "14" the result is "14:0:0"; without "HH" but with "mm" it
            // starts with ":0".
            if (isDateT) timeStr += btnhh.Content?.ToString();
            if (isDateM) timeStr = timeStr + ":" + 0;
            if (isDateS) timeStr = timeStr + ":" + 0;
            return timeStr;
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            #region 使用日历日期，时钟时间，构造回调日期时间期
            DateTime? selDate = null;

            if (!calDate.SelectedDate.HasValue)
            {
                selDate = DateTime.Now.Date;
            }
            else
            {
                selDate = calDate.SelectedDate;
            }

            DateTime tm = Convert.ToDateTime(selDate);

            string timefstr = timef;
            timefstr = cteatestrtime(tm);



            // Only the date part of the calendar value is formatted, and the time comes from
            // cteatestrtime. With "dd.MM" and hour "14" the callback gets "12.05 14:0:0".
            string datestr = tm.ToString(datef);

            string dateTimestr = datestr + " " + timefstr;

            string str = string.Empty;
            str = dateTimestr;

            OnDateTimeContent(str);
            #endregion

        }

        /// <summary>
        /// 选择日期时间后
        /// 调转到外观，关闭窗口
        /// </summary>
        /// <param name="dateTimeStr"></param>
        protected void OnDateTimeContent(string dateTimeStr)
        {

            if (DateTimeOK != null) DateTimeOK(dateTimeStr);      //回调日期好字符



        }
        /// <summary>
        /// 时分秒日期响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNow_Click(object sender, RoutedEventArgs e)
        {
            popChioce.IsOpen = false;
            // The button text names the next action. At "Ноль" the hour is reset to "00" and the
            // text switches to "Текущее"; otherwise the current hour is taken and the text goes
            // back to "Ноль". Either way the hour popup is closed first.
            if (object.Equals(btnNow.Content, "Ноль"))
            {
                btnhh.Content = "00";
                btnNow.Content = "Текущее";
                btnNow.Background = Brushes.LightBlue;
            }
            else
            {
                DateTime dt = DateTime.Now;

                btnhh.Content = dt.Hour.ToString().PadLeft(2, '0');
                btnNow.Content = "Ноль";
                btnNow.Background = Brushes.LightGreen;
            }
        }

        /// <summary>
        /// 当点击时钟时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnhh_Click(object sender, RoutedEventArgs e)
        {
            // The calendar is disabled while the hour popup is open and is re-enabled by the
            // second HourClick handler. A click while the popup is open re-enables the calendar
            // and closes the popup before a fresh THourView replaces the popup content.
            calDate.IsEnabled = false;
            if (popChioce.IsOpen)
            {
                calDate.IsEnabled = true;
                popChioce.IsOpen = false;
            }
            THourView tmView = new THourView(btnhh.Content.ToString());

            tmView.HourClick += (hourstr) =>
            {


                btnhh.Content = hourstr;
                popChioce.IsOpen = false;
            };
            tmView.HourClick += (hourstr) =>
            {
                // Pauses 300 ms before the calendar takes input again.
                System.Threading.Thread.Sleep(300);
                calDate.IsEnabled = true;
            };
            popChioce.Child = tmView;
            popChioce.IsOpen = true;
        }
        private void calDate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // While the hour popup is open, capture is left alone. Otherwise a CalendarItem still
            // holding mouse capture after a date click is released, so the next click on another
            // control reaches it.
            if (popChioce.IsOpen) return;
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }


    }
}
