/*
 * Code-behind for a settings panel whose only logic is a help icon. A click reads entry 21 of the
 * shared tpramhtm store and presents that entry's name and description in a modal HelpWin.
 */
using Microsoft.Win32;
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
    /// Логика взаимодействия для SettingsDO.xaml
    /// </summary>
    public partial class SettingsDO : UserControl
    {
        public SettingsDO()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int n = 21;
            try
            {
                // A null entry shows nothing; any exception from the lookup, such as a bad index,
                // is caught and ignored.
                htmlStore t = Singleton<Termostat.units.AppContext>.Instance.tpramhtm[n];
                if (t != null)
                {
                    HelpWin h = new HelpWin(t.name, t.description);
                    // ShowDialog keeps the panel blocked until the help window is dismissed.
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
