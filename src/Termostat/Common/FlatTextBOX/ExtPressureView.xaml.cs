/*
 * Backs a two-field editor whose text boxes, Maintext and Maintext1, are bound to StrValue and
 * StrValue1 of a FloatContent data context that also implements IDataErrorInfo. While the control
 * is loaded, it listens to the content's eNeedValidate event. Each time that event fires,
 * UpdateVaidate pushes both texts to their sources and marks each binding invalid if the content
 * reports an error for its path. Unloading detaches the handler, so content that outlives the view
 * stops calling into it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Termostat.ContentClasess;
using UFileLog;

namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Interaction logic for ExtPressureView.xaml
    /// </summary>
    public partial class ExtPressureView
    {

        #region Public Constructors

        public ExtPressureView()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Methods

        public void UpdateVaidate()
        {
            BindingExpression be = Maintext.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();
            string errorMessage = string.Empty;

            if (!IsValid("StrValue", out errorMessage))
            {
                var validationError = new ValidationError(new ExceptionValidationRule(), be, errorMessage, null);
                Validation.MarkInvalid(be, validationError);
            }



            // The second field goes through the same steps as the first, using its own binding and
            // the StrValue1 error path.
            BindingExpression be1 = Maintext1.GetBindingExpression(TextBox.TextProperty);
            be1.UpdateSource();
            string errorMessage1 = string.Empty;

            if (!IsValid("StrValue1", out errorMessage1))
            {
                var validationError = new ValidationError(new ExceptionValidationRule(), be1, errorMessage1, null);
                Validation.MarkInvalid(be1, validationError);
            }
        }

        #endregion Public Methods

        #region Private Methods

        private bool IsValid(string path, out string errorMessage)
        {
            errorMessage = ((IDataErrorInfo)this.DataContext)[path];
            return string.IsNullOrEmpty(errorMessage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps repeated Loaded events from attaching it
            // twice; removing a handler that was never added has no effect.
            try
            {
                ((FloatContent)this.DataContext).eNeedValidate -= ExtFloatTextBox_eNeedValidate;
            }
            catch
            {
            }
            // If the data context is null or not a FloatContent, the cast throws, and the control
            // is left without validation requests.
            try
            {
                ((FloatContent)this.DataContext).eNeedValidate += ExtFloatTextBox_eNeedValidate;
            }
            catch
            {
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
                ((FloatContent)this.DataContext).eNeedValidate -= ExtFloatTextBox_eNeedValidate;

            }
            catch
            {
            }
        }

        #endregion Private Methods




        /// <summary>
        /// This pushes Maintext whatever the sender is; Maintext1 reaches its source through
        /// UpdateVaidate.
        /// </summary>
        private void test_TextChanged(object sender, TextChangedEventArgs e)
        {
            var bindingExpression = (this.Maintext as TextBox).GetBindingExpression(TextBox.TextProperty);
            bindingExpression.UpdateSource();
        }
    }
}
