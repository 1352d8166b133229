/*
 * Code-behind for a WPF user control that adds no behaviour of its own beyond building the layout
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DalriLin.Views;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для SettingsAdmin_v1.xaml
    /// </summary>
    public partial class SettingsAdmin_v1 : UserControl
    {
        public SettingsAdmin_v1()
        {
            // Named elements from the markup stay null until this call loads them.
            InitializeComponent();
        }
    }
}
