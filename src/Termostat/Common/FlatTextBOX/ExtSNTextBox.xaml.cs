/*
 * Code-behind for a string editor whose undo and redo buttons call Undo and Redo on the
 * StringContent held in its data context.
 */
using System.Windows;
using Termostat.ContentClasess;

namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Логика взаимодействия для ExtSNTextBox.xaml
    /// </summary>
    public partial class ExtSNTextBox
    {

        #region Public Constructors
        public ExtSNTextBox()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Private Methods

        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            // The data context must be a StringContent; with any other, the as-cast gives null and
            // the call that follows throws.
            StringContent content = this.DataContext as StringContent;
            content.Undo();
        }

        private void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            StringContent content = this.DataContext as StringContent;
            content.Redo();
        }

        #endregion Private Methods
    }
}
