/*
 * Help window: the two-argument constructor sets the window title and passes the given HTML string
 * to WB.NavigateToString for display.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalriLin.Win
{
    /// <summary>
    /// Логика взаимодействия для HelpWin.xaml
    /// </summary>
    public partial class HelpWin : Window
    {
        public HelpWin()
        {
            InitializeComponent();
        }
        public HelpWin(string title, string html)
        {
            InitializeComponent();

            Title = title;
            WB.NavigateToString(html);
        }
    }
}
