/*
 * Builds a 7-by-5 grid of day buttons in code. Each button is bound to its own small view model,
 * and a click reports that button's day through the MClick delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DalriLin.Common.Convertors;
using Termostat.Common.FlatTextBOX;

namespace DalriLin.Win
{
    /// <summary>
    /// Выбор дня месяца: страница из 35 клеток (7 в ряд), дни 1..31, пустые клетки (0) не активны;
    /// щелчок передаёт номер дня в MClick.
    /// </summary>
    public class MonthView : UserControl
    {
        public Action<int> MClick = null;

        public MonthView()
        {
            UniformGrid grid = new UniformGrid() { Columns = 7, Rows = 5 };
            for (int i = 1; i <= 35; i++)
            {
                // Cells 1..31 get their own day number. Cells 32..35 get 0, the value that the
                // IsEnabled and Content bindings below pass through their converters.
                MonthEditVM vm = new MonthEditVM() { Monthbase = i <= 31 ? i : 0, Buttonbackground = Brushes.White };
                Button btn = new Button() { DataContext = vm, MinWidth = 26, Margin = new Thickness(1) };
                btn.SetBinding(ContentControl.ContentProperty, new Binding("Monthbase") { Converter = new MonthToString() });
                btn.SetBinding(UIElement.IsEnabledProperty, new Binding("Monthbase") { Converter = new MonthToEnabled() });
                btn.SetBinding(Control.BackgroundProperty, new Binding("Buttonbackground"));
                // The lambda captures this cell's vm, so it sends the day stored there at click
                // time. If MClick is unset, the click does nothing.
                btn.Click += (s, e) => { if (MClick != null) MClick(vm.Monthbase); };
                grid.Children.Add(btn);
            }
            // The white bordered frame is the whole content of the control.
            Content = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Background = Brushes.White, Child = grid };
        }
    }
}
