using DalriLin.ViewModel.Sections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Termostat.units;
using DalriLin.ViewModel;
using System.Timers;
using DalriLin.Win;
using System.Windows.Threading;
using Unversal.Interfaces;
using Unversal;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для Settings_TV_View.xaml
    /// </summary>
    public partial class Settings_TV_View : UserControl
    {
        /// <summary>
        /// Only loads the XAML. Unlike the views with a help icon, this panel defines no help
        /// handler in code, so nothing here opens a help window.
        /// </summary>
        public Settings_TV_View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext - tvparams этого ТВ (MainWindow.CreateView).
        /// </summary>
        private void Shem_Change_Click(object sender, RoutedEventArgs e)
        {
            ((DalriLin.Unit.tvparams)DataContext).ShemCH();
        }
    }
}
