/*
 * Window that shows a TVDoutModel built from one UInt32 value, bound through the Model setter,
 * which also sets DataContext. Its button sets DialogResult to true, so ShowDialog returns true
 * when the button is pressed and false when the window is closed any other way.
 */
using System;
using System.Windows;
using SelbeMex.Model;

namespace SelbeMex.Win
{
    public partial class TVDoutWin : Window
    {

        #region Properties ***********************************************************************

        private TVDoutModel _model;
        /// <summary>
        /// Модель представления
        /// </summary>
        public TVDoutModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // Assigning DataContext here makes a replaced model take over all bindings at
                // once.
                DataContext = _model;
            }
        }
        #endregion //Properties


        #region Costructors **********************************************************************

        public TVDoutWin(UInt32 __mask_ns_outi)
        {
            InitializeComponent();
            Model = new TVDoutModel(__mask_ns_outi);
        }

        #endregion //Constructors


        #region Handlers *************************************************************************

        private void button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        #endregion //Handlers
    }
}
