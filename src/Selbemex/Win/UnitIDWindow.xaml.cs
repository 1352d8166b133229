/*
 * Window that displays a UnitIDWindowModel created from the DevID passed to its constructor. The
 * Model setter makes that model the DataContext for the XAML bindings. The OK button only closes
 * the window and sets no DialogResult, so a caller using ShowDialog gets false back.
 */
using System.Windows;
using System.Windows.Controls;
using SelbeMex.Model;
using SelbeMex.units;
using Microsoft.Win32;

namespace SelbeMex.Win
{
    public partial class UnitIDWindow : Window
    {

        #region Properties ***********************************************************************

        private UnitIDWindowModel _model;
        /// <summary>
        /// Модель представления
        /// </summary>
        public UnitIDWindowModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // Keeping DataContext in step with _model lets the bindings move to any model
                // assigned later through this property.
                DataContext = _model;
            }
        }
        #endregion //Properties


        #region Costructors **********************************************************************

        public UnitIDWindow(DevID __Id)
        {
            InitializeComponent();
            Model = new UnitIDWindowModel(__Id);
        }

        #endregion //Constructors


        #region Handlers *************************************************************************

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion //Handlers
    }
}
