/*
 * Code-behind for a current-values grid backed by a CurrentModel in DataContext. When the event
 * pool raises CurrentValueValidate with action 0, the active view scrolls its grid to the entry at
 * the last position of the model's selected-TV list. Buttons and double-clicks call the model
 * directly, and two help icons open HelpWin for tpramhtm entries 8 and 9 through a shared helper.
 */
using SelbeMex.Model;
using SelbeMex.units;
using DalriLin.Win;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Termostat.units;
using Unversal.Interfaces;
using UEventPools;
using System;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для CurrentValueControl2.xaml
    /// </summary>
    public partial class CurrentValueControl2 : UserControl
    {
        /// <summary>
        /// Code-behind for the current values screen; handlers cast DataContext to CurrentModel. It
        /// subscribes once and forwards the event to the most recently constructed view.
        /// </summary>
        private static CurrentValueControl2 activeView;
        /// <summary>
        /// Static, so the pool subscription is made once per process however many views are built;
        /// the lambda reads activeView when it is called, so only the latest view reacts.
        /// </summary>
        private static bool subscribed;

        public CurrentValueControl2()
        {
          this.InitializeComponent();
          try
          {

             IxneTra.Wpf.Common.GridContextHelper.DataGridContextHelper DataGridContext = new IxneTra.Wpf.Common.GridContextHelper.DataGridContextHelper();
          }
          catch{}
          // Set on every construction, before the subscription check, so the newest instance takes
          // over the event even when the subscription already exists.
          activeView = this;
          if (!subscribed)
          {
             Singleton<AppContext>.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.CurrentValueValidate.ToString(), (s, ev) => { if (activeView != null) activeView.onCurrentValueValidate(s, ev); });
             subscribed = true;
          }
        }

        private void onCurrentValueValidate(object sender, EventArgs e)
        {
            // The action code comes out of the event args; only 0 is handled, and any other value
            // is ignored.
            int ACTION = ElementEventArgs.GetIntValueFromEventArg(e);

            switch (ACTION)
            {
                case 0: //Прокрутка курсора к последней записи
                    // An empty selected-TV list returns early, because Count − 1 would otherwise
                    // index item −1.
                    if ((this.DataContext as CurrentModel).cPage.SelectedTV.Count == 0)
                    { 
                        return;
                    } 
                    // With 3 selected entries this scrolls to Items[2], so the grid must hold at
                    // least as many items as the list has entries.
                    DGCurrenValue.ScrollIntoView(DGCurrenValue.Items[(this.DataContext as CurrentModel).cPage.SelectedTV.Count-1]);
                    
                  break;
            }
        }
        

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                ((CurrentModel)this.DataContext).SelectedElementNS();
        }

        private void PrintArchButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// установка DataContext для содержимого таблицы
        /// </summary>
        private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
         foreach (var column in (sender as DataGrid).Columns)
         {
            column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
         }
        }
        private void GETCurrentValueButton_Click(object sender, RoutedEventArgs e)
        {
            ((CurrentModel)this.DataContext).GetCurValue();
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ((CurrentModel)this.DataContext).Clear();
        }

        private void NSd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                ((CurrentModel)this.DataContext).ShowNSd();

        }
        /// <summary>
        /// Shared by the help icons: looks up the given tpramhtm entry and shows it in a modal
        /// HelpWin; a null entry shows nothing, and any exception is swallowed.
        /// </summary>
        private void showwin(int point)
        {
            try
            {
                //пробуем взять строку с помощью хелпа и отобразить его
                htmlStore c = Singleton<AppContext>.Instance.tpramhtm[point];
                if (c != null)
                {

                    HelpWin cw = new HelpWin(c.name, c.description);
                    cw.ShowDialog();
                    cw = null;

                }
            }
            catch
            {
            }
        }
        private void Image_MouseLeftButtonDown_ns(object sender, MouseButtonEventArgs e)
        {
            int point = 8;
            showwin(point);
        }
        private void Image_MouseLeftButtonDown_nsdi(object sender, MouseButtonEventArgs e)
        {
            int point = 9;
            showwin(point);

        } 
    }
}
