/*
 * Backs a single-text-box editor whose data context is expected to be a FloatContent that
 * implements IDataErrorInfo, with the text bound to StrValue. It subscribes to the content's
 * eNeedValidate event on load and unsubscribes on unload. Each time the event fires, UpdateVaidate
 * pushes the text to the source and marks the binding invalid when the content reports an error
 * for StrValue. Keystrokes also push the text to the source right away.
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
    /// Логика взаимодействия для ExtUintContentView.xaml
    /// </summary>
    public partial class ExtUintContentView
    {

        #region Public Constructors

        public ExtUintContentView()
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
                // Validation.MarkInvalid takes a ValidationError, and a ValidationError needs a
                // rule object; the message shown is the one from the content.
                var validationError = new ValidationError(new ExceptionValidationRule(), be, errorMessage, null);
                Validation.MarkInvalid(be, validationError);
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
            // Detaching before attaching means Loaded can fire several times without leaving more
            // than one subscription.
            try
            {
                ((FloatContent)this.DataContext).eNeedValidate -= ExtFloatTextBox_eNeedValidate;

            }
            catch
            {
            }
            // With a data context of another type the cast throws, and the empty catch leaves the
            // control without eNeedValidate calls.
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




        private void test_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Committing on every keystroke lets the content see the typed value before any
            // validation request arrives.
            var bindingExpression = (this.Maintext as TextBox).GetBindingExpression(TextBox.TextProperty);
            bindingExpression.UpdateSource();
        }
    }
}
