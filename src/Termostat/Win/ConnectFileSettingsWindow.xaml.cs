using System.Windows;
using Termostat.Win.models;

namespace Termostat.Win
{
    /// <summary>
    /// Окно выбора рабочего файла (SetFileNameModel). "Открыть" доступно только для существующего
    /// файла; путь сохраняется в настройках, окно закрывается с DialogResult = true.
    /// </summary>
    public partial class ConnectFileSettingsWindow : Window
    {
        private readonly SetFileNameModel Model;

        public ConnectFileSettingsWindow()
        {
            InitializeComponent();
            Model = new SetFileNameModel();
            DataContext = Model;
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            Model.Select();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (Model.SetValue())
                DialogResult = true;
            else
                MessageBox.Show("Файл не найден или настройки не сохранены.", "Выбор файла", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
