/*
 * Hour picker: builds a 6-by-4 grid of 24 buttons labelled 00 to 23, highlights the button whose
 * label equals the text passed in, and reports a clicked label through HourClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Utility.Tool.Controls.View
{
    /// <summary>
    /// Выбор часа: 24 кнопки 00..23, выбранный час подсвечен; щелчок передаёт час строкой ("07") в HourClick.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class THourView : UserControl
    {
        public Action<string> HourClick = null;

        public THourView(string txt)
        {
            UniformGrid grid = new UniformGrid() { Columns = 6, Rows = 4 };
            for (int i = 0; i < 24; i++)
            {
                string hourstr = i.ToString().PadLeft(2, '0');
                Button btn = new Button() { Content = hourstr, MinWidth = 30, Margin = new Thickness(1) };
                if (hourstr == txt) btn.Background = Brushes.LightGreen;
                // Each lambda captures the hourstr declared inside the loop, so each button
                // reports its own hour; while HourClick is null a click does nothing.
                btn.Click += (s, e) => { if (HourClick != null) HourClick(hourstr); };
                grid.Children.Add(btn);
            }
            Content = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Background = Brushes.White, Child = grid };
        }
    }
}
