/*
 * Code-behind that only builds the XAML-defined controls through InitializeComponent; the panel
 * keeps no state and handles no events in code.
 */
using DalriLin.ViewModel.Sections;
using DalriLin.Win;
using System.Windows;
using System.Windows.Controls;
using Termostat.units;
using Unversal;
using static System.Net.Mime.MediaTypeNames;
using Image = System.Windows.Controls.Image;
using DalriLin.ViewModel;

namespace DalriLin.Views
{
	/// <summary>
	/// Логика взаимодействия для Settings_TVIK_View.xaml
	/// </summary>
	public partial class Settings_TVIK_View : UserControl
	{
		public Settings_TVIK_View()
		{
			InitializeComponent();
		}
	}
}
