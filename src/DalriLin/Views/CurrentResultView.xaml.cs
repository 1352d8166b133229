/*
 * Code-behind for a current-result grid: its buttons forward to the CurrentResult_Model in
 * DataContext, and when the grid's context changes it is copied onto every column, which does not
 * inherit it on its own.
 */
using System.Windows;
using System.Windows.Controls;
using DalriLin.ViewModel;
using System.Windows.Threading;
using Unversal.Interfaces;
using Termostat.units;
using SelbeMex;
using SelbeMex.Model;
using DalriLin.Common;
using SelbeMex.units;
using DalriLin.Win;

namespace DalriLin.Views
{
	/// <summary>
	/// Логика взаимодействия для CurrentResultView.xaml
	/// </summary>
  public partial class CurrentResultView : UserControl
	{

      public CurrentResultView()
      {
         this.InitializeComponent();
         try
         {
            IxneTra.Wpf.Common.GridContextHelper.DataGridContextHelper DataGridContext = new IxneTra.Wpf.Common.GridContextHelper.DataGridContextHelper();
         }
         catch{}
      }      

      /// <summary>
      /// A direct cast, so any other DataContext type makes the click throw.
      /// </summary>
      private void GETCurrentValueButton_Click(object sender, RoutedEventArgs e)
      {
         ((CurrentResult_Model)this.DataContext).GetCurValue();
      }

      private void ClearButton_Click(object sender, RoutedEventArgs e)
      {
         ((CurrentResult_Model)this.DataContext).Clear();
      }
      private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
      {

      }
      
      /// <summary>
      /// установка DataContext для содержимого таблицы
      /// </summary>
      private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         // Columns sit outside the visual tree, so bindings on column properties would find no
         // DataContext without this loop.
         foreach (var column in (sender as DataGrid).Columns)
         {
            column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
         }
      }
	}
	
}
