/*
 * Lets the user edit an unsigned mask held by a UIntContent data context through a modal TVDoutWin
 * dialog; the result is written back only when the dialog is confirmed.
 */
using System.Windows;
using SelbeMex.Win;
using Termostat.ContentClasess;
using UFileLog;

namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Логика взаимодействия для Ext_mask_ns_out_View.xaml
    /// </summary>
    public partial class Ext_mask_ns_out_View
    {

        #region Public Constructors

        public Ext_mask_ns_out_View()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Returns the dialog's value1 when ShowDialog gives true, and null when it gives false or
        /// null, so a dialog that is cancelled or closed changes nothing.
        /// </summary>
        protected uint? OnTvDout(uint mask)
        {
            TVDoutWin window = new TVDoutWin(mask);
            bool? valuew = window.ShowDialog();
            if (valuew != null)
            {
                if (valuew.Value)
                {
                    return (window.Model.value1.Value);
                }
            }
            return (null);
        }

        #endregion Protected Methods
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The current mask seeds the dialog, and a null result leaves Value untouched.
            uint? value = OnTvDout((DataContext as UIntContent).Value);
            if (value != null)
                (DataContext as UIntContent).Value = (uint)value;
        }
    }
}
