/*
 * Window that shows a TVDoutModel_2 built from the two UInt32 values given to its only
 * constructor, bound through the Model setter so the XAML reads from that model. Its one button
 * closes the window without setting DialogResult, so ShowDialog returns false when the window is
 * closed this way.
 */
using System;
using System.Windows;
using SelbeMex.Model;
using SelbeMex.units;
using System.Windows.Controls;
using Microsoft.Win32;

namespace SelbeMex.Win
{
    public partial class TVDoutWin_2 : Window
    {

        #region Properties ***********************************************************************

        private TVDoutModel_2 _model;
        /// <summary>
        /// Модель представления
        /// </summary>
        public TVDoutModel_2 Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // The model becomes the DataContext here, so assigning a new Model later rebinds
                // the whole window.
                DataContext = _model;
            }
        }
        #endregion //Properties


        #region Costructors **********************************************************************

        public TVDoutWin_2(UInt32 __unsd, UInt32 __unsd_1)
        {
            InitializeComponent();
            Model = new TVDoutModel_2(__unsd, __unsd_1);
        }

        #endregion //Constructors


        #region Handlers *************************************************************************

        private void button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion //Handlers
    }
}
