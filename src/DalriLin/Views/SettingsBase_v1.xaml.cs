/*
 * Code-behind for the base settings panel, tied to a Settings_Base model. Setting model also makes
 * it the DataContext, so bindings follow whatever instance is assigned. The time button acts only
 * when the shared AppContext driver is a SelbeMex DriverBase. In that case the model's SetCur_time
 * runs first, its Cur_time is then copied into the driver's DevSystembuf, and SetDateTime is
 * called last. The help icon shows entry 13 of tpramhtm in a modal HelpWin.
 */
using DalriLin.ViewModel;
using DalriLin.ViewModel.Sections;
using DalriLin.Win;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Termostat.units;
using Unversal;
using Unversal.Interfaces;
using static System.Net.Mime.MediaTypeNames;
using Image = System.Windows.Controls.Image;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для SettingsBase_v1.xaml
    /// </summary>
    public partial class SettingsBase_v1 : UserControl
    {

        public SettingsBase_v1()
        {
            InitializeComponent();
        }

        private Settings_Base _model;


        public Settings_Base model { get => _model; set { _model = value; DataContext = _model; } }

        /// <summary>
        /// Время компьютера - в прибор: SetCurTime сравнивает DevSystembuf.CurrentDtime с часами
        /// прибора и корректирует их (или устанавливает заново с подтверждением).
        /// </summary>
        private void SetTimeButton_Click(object sender, RoutedEventArgs e)
        {
            SelbeMex.Drivers.DriverBase driver = Singleton<Termostat.units.AppContext>.Instance.Driver as SelbeMex.Drivers.DriverBase;
            // Any other driver type, or no driver, leaves the click with no effect.
            if (driver == null)
                return;
            _model.SetCur_time();
            // Cur_time is read only after SetCur_time has run, so the buffer gets the value that
            // call leaves.
            driver.DevSystembuf.CurrentDtime = _model.Cur_time;
            driver.SetDateTime();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int n = 13;
            try
            {
                // A null entry skips the window; an out-of-range index or any other exception is
                // caught below and ignored.
                htmlStore t = Singleton<Termostat.units.AppContext>.Instance.tpramhtm[n];
                if (t != null)
                {
                    HelpWin h = new HelpWin(t.name, t.description);
                    h.ShowDialog();
                    h = null;
                }
            }
            catch
            {

            }
        }
    }
}
