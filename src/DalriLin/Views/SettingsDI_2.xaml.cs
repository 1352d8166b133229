/*
 * Code-behind for a settings panel whose only logic is a help icon. Clicking it fetches entry 22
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
    /// Логика взаимодействия для SettingsDI_2.xaml
    /// </summary>
    public partial class SettingsDI_2 : UserControl
    {
        public SettingsDI_2()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int n = 22;
            try
            {
                // When the entry is null no window opens; lookup exceptions such as a bad index
                // are caught and dropped.
                htmlStore t = Singleton<Termostat.units.AppContext>.Instance.tpramhtm[n];
                if (t != null)
                {
                    HelpWin h = new HelpWin(t.name, t.description);
                    // The call returns only after the user closes the help window.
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
