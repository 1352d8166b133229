/*
 * Code-behind that forwards each of the three buttons to the archive model held in DataContext: a
 * full read, a range read or a print. Every handler casts DataContext directly, so an
 * ArchAdmEventsModel must be set before any button is pressed, or the cast throws.
 */
using SelbeMex.Model;
using System.Windows;
using System.Windows.Controls;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для AdmEventsControl.xaml (журнал административных событий);
    /// кнопки приводят DataContext к ArchAdmEventsModel.
    /// </summary>
    public partial class AdmEventsControl : UserControl
    {
        public AdmEventsControl()
        {
            this.InitializeComponent();
        }

        private void ArchPeriodButton_Click(object sender, RoutedEventArgs e)
        {
            ((ArchAdmEventsModel)this.DataContext).GetArhivesRange();
        }

        private void ArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((ArchAdmEventsModel)this.DataContext).GetArhives();
        }

        private void PrintArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((ArchAdmEventsModel)this.DataContext).Print();
        }
    }
}
