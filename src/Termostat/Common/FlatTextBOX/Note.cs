/*
 * Declares two WPF user controls whose constructors do nothing but call InitializeComponent, which
 * builds each control's markup-defined content.
 */
using Termostat.Common.FlatTextBOX;
namespace Termostat.Common.FlatTextBOX
{
    #region Snippet_1262678357
using System.Windows.Controls;

    public partial class ExtCheckBox : UserControl
    {
        public ExtCheckBox()
        { InitializeComponent(); }
    }
    #endregion

    public partial class ExtCheckBox_2 : UserControl
    {
        public ExtCheckBox_2()
        { InitializeComponent(); }
    }
}
