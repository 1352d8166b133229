/*
 * Code-behind for an archive screen whose commands and data come from an ArchModel held in
 * DataContext. The constructor first calls UnPublish for the hourly, daily and monthly period
 * events in the shared event pool, ignoring any error, and then subscribes this view's handlers to
 * them. Buttons and a double-click on a text block forward straight to the model. When the grid
 * copies a row, the clipboard content is rebuilt so that a marked cell splits into its marker and
 * a value freshly formatted from the RecordEx behind the row. Two help icons open a modal HelpWin
 * for fixed entries of tpramhtm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalriLin.Win;
using SelbeMex.units;
using EventPoolEnum;
using Unversal.Interfaces;
using Termostat.units;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Views
{
    /// <summary>
    /// Логика взаимодействия для Arhive_View.xaml
    /// </summary>
    public partial class Arhive_View : UserControl
    {
        public Arhive_View()
        {
            // The XAML has to be loaded first, because the handlers below work on the named grid
            // and its columns.
            this.InitializeComponent();
            
            // Each UnPublish sits in its own try, so a failure for one period event does not skip
            // the other two, and none of them stops construction.
            try
            {
                Singleton<AppContext>.Instance.Eventpool.UnPublish(EventPoolAllowedEvents.Arch_H_PeriodGets.ToString());
            }
            catch{}
            try
            {
                Singleton<AppContext>.Instance.Eventpool.UnPublish(EventPoolAllowedEvents.Arch_D_PeriodGets.ToString());
            }
            catch{}
            try
            {
                Singleton<AppContext>.Instance.Eventpool.UnPublish(EventPoolAllowedEvents.Arch_M_PeriodGets.ToString());
            }
            catch{}
            
            // Subscribing happens after the UnPublish calls, so these subscriptions are the ones
            // in place once the constructor returns.
            Singleton<AppContext>.Instance.Eventpool.Subscribe(EventPoolAllowedEvents.Arch_H_PeriodGets.ToString(), OnArchHPeriodGets);
            Singleton<AppContext>.Instance.Eventpool.Subscribe(EventPoolAllowedEvents.Arch_D_PeriodGets.ToString(), OnArchDPeriodGets);
            Singleton<AppContext>.Instance.Eventpool.Subscribe(EventPoolAllowedEvents.Arch_M_PeriodGets.ToString(), OnArchMPeriodGets);
            
            try
            {
                IxneTra.Wpf.Common.GridContextHelper.DataGridContextHelper DataGridContext = new IxneTra.Wpf.Common.GridContextHelper.DataGridContextHelper();
            }
            catch{}
        }
        #region OnEvent methods
        
        private void OnArchHPeriodGets(object sender, EventArgs e)
        {
        }
        private void OnArchDPeriodGets(object sender, EventArgs e)
        {
        }
        private void OnArchMPeriodGets(object sender, EventArgs e)
        {
        }

        #endregion
        
        /// <summary>
        /// DataContext is cast directly, so if it is not an ArchModel the click throws
        /// InvalidCastException, and a null DataContext throws NullReferenceException.
        /// </summary>
        private void ArchPeriodButton_Click(object sender, RoutedEventArgs e)
        {
            ((AlneTro.Model.ArchModel)this.DataContext).GetArhPeriod();
        }

        private void ArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((AlneTro.Model.ArchModel)this.DataContext).GetArhives();
        }
        
        private void PrintArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((AlneTro.Model.ArchModel)this.DataContext).Print();
        }
        private void PrintResArchButton_Click(object sender, RoutedEventArgs e)
        {
            ((AlneTro.Model.ArchModel)this.DataContext).PrintResult();
        }
        /// <summary>
        /// установка DataContext для содержимого таблицы
        /// </summary>
        private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // DataGrid columns are not in the visual tree and do not inherit DataContext, so the
            // new value is pushed into each column by hand; bindings on column properties, such as
            // headers, then resolve against it.
            foreach (var column in (sender as DataGrid).Columns)
            {
                column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
            }
        }
        
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a double-click (ClickCount 2) asks the model for the selected element; a single
            // click does nothing.
            if (e.ClickCount == 2)
                ((AlneTro.Model.ArchModel)this.DataContext).SelectedElementNS();
        }

        private void TextBlock_MouseLeftButtonDown_3(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        #region DataGrid Copy to clipboard
        
        /// <summary>
        /// Maps a column's display index to a RecordEx field and its number of decimals; for
        /// example index 4 with Q = 1.5 gives "1.500000", and index 15 with T1 = 20 gives "20.00".
        /// Formatting follows the current culture, and any index outside 4–20 gives an empty
        /// string.
        /// </summary>
        private string getstring(int i, RecordEx Value)
        {
            switch (i)
            {
                case 4:
                        return Value.Q.ToString("F6");
                case 5:
                        return Value.Qc.ToString("F6");
                case 6:
                        return Value.dT.ToString("F2");
                case 7:
                        return Value.dM.ToString("F3");
                case 8:
                        return Value.M1.ToString("F3");
                case 9:
                        return Value.M2.ToString("F3");
                case 10:
                        return Value.M3.ToString("F3");
                case 11:
                        return Value.dV.ToString("F3");
                case 12:
                        return Value.V1.ToString("F3");
                case 13:
                        return Value.V2.ToString("F3");
                case 14:
                        return Value.V3.ToString("F3");
                case 15:
                        return Value.T1.ToString("F2");
                case 16:
                        return Value.T2.ToString("F2");
                case 17:
                        return Value.T3.ToString("F2");
                case 18:
                        return Value.P1.ToString("F3");
                case 19:
                        return Value.P2.ToString("F3");
                case 20:
                        return Value.P3.ToString("F3");
                default:
                    return "";

            }

        }
        private string getNS(RecordEx Value)
        {
            return Value.SNS;
        }

        /// <summary>
        /// The markers are checked in a fixed order, so a value holding both "!" and "&gt;" is
        /// classed as 1; 0 means no marker was found.
        /// </summary>
        private int isContenetHasMetapoint(string val)
        {
            if (val.Contains("!")) return 1;                
            else if (val.Contains(">")) return 2;
            else if (val.Contains("<")) return 3;
            else
                return 0;
        }

        /// <summary>
        /// Builds a replacement list for the row's clipboard cells. The counter i follows the order
        /// in which cells are enumerated and picks the grid column at that same position for each
        /// new entry.
        /// </summary>
        private void RowCopyToClipboard(object sender, DataGridRowClipboardEventArgs e)
        {
            List<DataGridClipboardCellContent> ctContents = new List<DataGridClipboardCellContent>(); 
            int i = 0;
            foreach (var cell in e.ClipboardRowContent)
            {
                Console.WriteLine(cell.Column.DisplayIndex);
                // The cell at display position 0 is copied unchanged.
                if (cell.Column.DisplayIndex == 0)
                {
                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], cell.Content));
                }
                else if (cell.Column.DisplayIndex == 3)
                {
                    // For display position 3 the shown text is replaced by the record's SNS
                    // string, so the row item must be a RecordEx.
                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], getNS((RecordEx)cell.Item)));
                }
                else if (cell.Content is string)
                {
                    string temp;
                    // A marked string cell becomes two clipboard entries: the marker, then either
                    // "---" when the text contains it, or the value from getstring. For example,
                    // "!…" at display index 16 yields "!" and T2 with two decimals.
                    switch (isContenetHasMetapoint((string)cell.Content))
                    {
                        case 1: 
                                ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], "!"));
                                if(((string)cell.Content).Contains("---")) 
                                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], "---"));
                                else
                                { 
                                    temp = getstring(cell.Column.DisplayIndex, (RecordEx)cell.Item);
                                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], getstring(cell.Column.DisplayIndex, (RecordEx)cell.Item)));
                                }
                                break;
                        case 2:    
                                ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], ">"));
                                if(((string)cell.Content).Contains("---")) 
                                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], "---"));
                                else
                                ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], getstring(cell.Column.DisplayIndex, (RecordEx)cell.Item)));
                                break;
                        case 3:    
                                ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], "<"));
                                if(((string)cell.Content).Contains("---")) 
                                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], "---"));
                                else
                                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], getstring(cell.Column.DisplayIndex, (RecordEx)cell.Item)));
                                break;
                        // An unmarked string cell also yields two entries, an empty one and then
                        // the original content, so it takes the same two-entry width as a marked
                        // cell.
                        default:
                                string str="";
                                ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], str));
                                ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], cell.Content));
                                break;
                    }
                }
                else
                    ctContents.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[i], cell.Content));
                // Incremented for every cell, including those that took the non-string branch, so
                // positions stay in step with the enumeration.
                i++;
            }
            // The original content is cleared and the built list is added in its place, so WPF
            // copies only the rewritten cells.
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.AddRange(ctContents);
        }
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {

            RowCopyToClipboard(sender, e);
        }
        #endregion



        /// <summary>
        /// Help entry 4 of tpramhtm is shown in a modal window; any exception from the lookup or
        /// the window is swallowed, and a null entry shows nothing.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int point = 4;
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

        /// <summary>
        /// Same help lookup as the handler above, but for entry 7.
        /// </summary>
        private void Image_MouseLeftButtonDown_ns(object sender, MouseButtonEventArgs e)
        {
            int point = 7;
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

    }
}
