/*
 * Code-behind for the database settings panel; its only logic forwards the change button to the
 * view model.
 */
using DalriLin.ViewModel;
using DalriLin.ViewModel.Sections;
using System.Windows;
using System.Windows.Controls;
namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для SettingsDB_v1.xaml
    /// </summary>
    public partial class SettingsDB_v1 : UserControl
    {
        public SettingsDB_v1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a hard cast, so the click throws if DataContext is not a Settingsdb.
        /// </summary>
        private void BD_Change_Click(object sender, RoutedEventArgs e)
        {
            ((Settingsdb)DataContext).DBCh();
        }
    }
}
