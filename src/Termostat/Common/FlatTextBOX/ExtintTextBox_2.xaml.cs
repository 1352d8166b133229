/*
 * Implements an integer editor over an IntContent data context, with undo and redo buttons that
 * call the content's Undo and Redo. On request, UpdateVaidate commits the text of Maintext, reads
 * the StrValue error through IDataErrorInfo, and marks the binding invalid if the message is not
 * empty. The eNeedValidate handler calls UpdateVaidate.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Termostat.ContentClasess;
using UFileLog;

namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Логика взаимодействия для ExtintTextBox_2.xaml
    /// </summary>
    public partial class ExtintTextBox_2
    {

        #region Public Constructors
        public ExtintTextBox_2()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Private Methods

        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            // The data context must be an IntContent; any other type makes the as-cast yield null,
            // and the Undo call then throws.
            IntContent content = this.DataContext as IntContent;
            content.Undo();
        }

        private void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            IntContent content = this.DataContext as IntContent;
            content.Redo();
        }

        #endregion Private Methods

        public void UpdateVaidate()
        {
            BindingExpression be = (BindingExpression)Maintext.GetBindingExpression(TextBox.TextProperty);
            // Pushing the text before querying makes the content validate the value the user typed
            // rather than a stale one.
            be.UpdateSource();

            string errorMessage = string.Empty;

            if (!IsValid("StrValue", out errorMessage))
            {
                // A rule is required by ValidationError; only the message from the content is
                // displayed.
                var validationError = new ValidationError(new ExceptionValidationRule(), be, errorMessage, null);
                Validation.MarkInvalid(be, validationError);
            }
        }

        /// <summary>
        /// For example, a null or empty message returns true, and any text returns false and is
        /// passed back to be shown.
        /// </summary>
        private bool IsValid(string path, out string errorMessage)
        {
            errorMessage = ((IDataErrorInfo)this.DataContext)[path];
            return string.IsNullOrEmpty(errorMessage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                Logger.instance().Error(this, ex);
            }
            try
            {

            }
            catch (Exception ex)
            {
                Logger.instance().Error(this, ex);
            }
        }


        private void ExtFloatTextBox_eNeedValidate(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            UpdateVaidate();
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                Logger.instance().Error(this, ex);
            }
        }
    }
}
