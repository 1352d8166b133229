/*
 * Code-behind for an NS archive screen backed by an NsArchModel in DataContext. On construction it
 * calls UnPublish for the ArchPeriodGets event in the shared pool, ignoring any failure, and then
 * subscribes this view's handler to that event. The range, full-archive and print buttons each
 * make one direct call on the model, so the DataContext must be an NsArchModel before they are
 * used.
 */
using SelbeMex.Model;
using SelbeMex.units;
using DalriLin.Win;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Termostat.units;
using Unversal.Interfaces;
using UEventPools;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для NSArchiveControl2.xaml
    /// </summary>
    public partial class NSArchiveControl2 : UserControl
    {
        public NSArchiveControl2()
        {
          
          this.InitializeComponent();
          
          try
          {
            // Wrapped in try so that a failure here does not stop construction.
            Singleton<AppContext>.Instance.Eventpool.UnPublish(EventPoolEnum.EventPoolAllowedEvents.ArchPeriodGets.ToString());
          }
          catch { }

          // The subscription is made after UnPublish, and it is done once for every instance
          // constructed.
          Singleton<AppContext>.Instance.Eventpool.Subscribe(
            EventPoolEnum.EventPoolAllowedEvents.ArchPeriodGets.ToString(),
            OnArchPeriodGets);
        }

        #region OnEvents
        private void OnArchPeriodGets(object sender, EventArgs e)
        {
        }

        #endregion 

        #region Personal events
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }



        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {

        }


        /// <summary>
        /// Asks the model for the archive over a range, while the button below asks for the archive
        /// without a range.
        /// </summary>
        private void ArchPeriodButton_Click(object sender, RoutedEventArgs e)
        {
            ((NsArchModel)this.DataContext).GetArhivesRange();
        }

        private void ArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((NsArchModel)this.DataContext).GetArhives();
        }

        private void PrintArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((NsArchModel)this.DataContext).Print(); 
        }
        #endregion

        #region Base Event

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }
        private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        #endregion
    }

}
