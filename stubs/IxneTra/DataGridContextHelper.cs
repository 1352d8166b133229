// Stand-in for the outside library IxneTra.Wpf.Common (not available): only the class the program constructs.
namespace IxneTra.Wpf.Common.GridContextHelper
{
    /// <summary>
    /// Замена внешнего помощника контекста DataGrid: программа только создает его экземпляр.
    /// </summary>
    public class DataGridContextHelper
    {
        public DataGridContextHelper()
        {
        }
    }
}
