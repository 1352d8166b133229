/*
 * Code-behind for a settings panel whose only logic is a help icon. Clicking it looks up entry 23
 * of the shared tpramhtm store and shows that entry's name and description in a modal HelpWin.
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
    /// Логика взаимодействия для SettingsDI.xaml
    /// </summary>
    public partial class SettingsDI : UserControl
    {
        public SettingsDI()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int n = 23;
            try
            {
                // A null entry opens no window; an out-of-range index or any other exception is
                // caught and ignored.
                htmlStore t = Singleton<Termostat.units.AppContext>.Instance.tpramhtm[n];
                if (t != null)
                {
                    HelpWin h = new HelpWin(t.name, t.description);
                    // ShowDialog blocks until the help window is closed.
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
