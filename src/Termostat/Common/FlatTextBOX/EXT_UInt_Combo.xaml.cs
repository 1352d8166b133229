/*
 * Defines an unsigned-integer combo control whose code-behind only builds its markup-defined
 * content when constructed.
 */
namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Логика взаимодействия для EXT_UInt_Combo.xaml
    /// </summary>
    public partial class EXT_UInt_Combo
    {

        #region Public Constructors
        public EXT_UInt_Combo()
        {
            InitializeComponent();
        }

        #endregion Public Constructors
    }
}
