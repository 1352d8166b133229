/*
 * Shows a dialog bound to a ConnectSettingsModel built for the given device with a fixed caption.
 * OK asks the model to save. If it succeeds, the window closes with DialogResult true; otherwise a
 * port warning is shown and the window stays open. Cancel closes it with DialogResult false.
 */
using System.Windows;
using Termostat.Interfaces;
using Termostat.Win.models;

namespace Termostat.Win
{
    /// <summary>
    /// Окно параметров последовательного подключения прибора (ConnectSettingsModel).
    /// "Подключить" сохраняет параметры и закрывает окно с DialogResult = true.
    /// </summary>
    public partial class ConnectSettingsWindow : Window
    {
        private readonly ConnectSettingsModel Model;

        public ConnectSettingsWindow(IDev dev)
        {
            InitializeComponent();
            Model = new ConnectSettingsModel(dev, "Подключение к прибору");
            DataContext = Model;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (Model.SetValue())
                DialogResult = true;
            else
                MessageBox.Show("Не выбран порт.", "Параметры подключения", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
