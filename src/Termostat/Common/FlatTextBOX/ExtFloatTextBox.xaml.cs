/*
 * Backs a text box that edits the StrValue of its data context and shows the errors that the
 * context reports through IDataErrorInfo. Every text change pushes Maintext to its source at once.
 * UpdateVaidate pushes the text again, then asks the context for the StrValue error and marks the
 * binding invalid when a message comes back. The data context must implement IDataErrorInfo, or
 * the cast in IsValid throws.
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
    /// Логика взаимодействия для ExtFloatTextBox.xaml
    /// </summary>
    public partial class ExtFloatTextBox
    {

        #region Public Constructors

        public ExtFloatTextBox()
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
                // ValidationError needs a rule object, so one is passed here; the text the user
                // sees is the message taken from the data context.
                var validationError = new ValidationError(new ExceptionValidationRule(), be, errorMessage, null);
                Validation.MarkInvalid(be, validationError);
            }
        }

        #endregion Public Methods

        #region Private Methods
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private bool IsValid(string path, out string errorMessage)
        {
            errorMessage = ((IDataErrorInfo)this.DataContext)[path];
            return string.IsNullOrEmpty(errorMessage);
        }

        private void ExtFloatTextBox_eNeedValidate(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            UpdateVaidate();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {


        }

        #endregion Private Methods




        /// <summary>
        /// Committing on each keystroke keeps the bound value current, so a later validation sees
        /// what is on screen.
        /// </summary>
        private void test_TextChanged(object sender, TextChangedEventArgs e)
        {
            var bindingExpression = (this.Maintext as TextBox).GetBindingExpression(TextBox.TextProperty);
            bindingExpression.UpdateSource();
        }
    }
}
