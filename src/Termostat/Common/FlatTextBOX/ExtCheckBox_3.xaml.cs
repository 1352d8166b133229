/*
 * Provides the code-behind of a check box control, which does nothing beyond loading its
 * markup-defined elements through InitializeComponent.
 */
using Termostat.ContentClasess;
using UFileLog;

namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Логика взаимодействия для ExtCheckBox_3.xaml
    /// </summary>
    public partial class ExtCheckBox_3
    {

        #region Public Constructors
        public ExtCheckBox_3()
    {
        InitializeComponent();
    }
    #endregion Public Constructors
}
}
