/*
 * Provides a month picker. A button opens the popup popChioce holding a MonthView, and the picked
 * month is stored in the MonthBase dependency property, which defaults to 1 and binds two-way by
 * default.
 */
using System.Windows;
using System.Windows.Controls;
using DalriLin.Win;

namespace Termostat.Common.FlatTextBOX
{
    /// <summary>
    /// Interaction logic for MonthViewEdit.xaml
    /// </summary>
    public partial class MonthViewEdit
    {

        #region Month
        #region Base
        #region Public Methods

        public int MonthBase
        {
            get
            {
                return (int)GetValue(MonthBaseProperty);
            }
            set
            {
                // The setter also copies the month into the IntContent data context; a binding
                // that sets the dependency property directly does not run this setter, so the
                // content is not updated that way.
                SetValue(MonthBaseProperty, value);
                (DataContext as Termostat.ContentClasess.IntContent).Value = value;
            }
        }

        public static readonly DependencyProperty MonthBaseProperty = DependencyProperty.Register("MonthBase",
            typeof(int), typeof(MonthViewEdit), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion
        
        #endregion

        #region Over
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MonthView view = new MonthView();
            view.MClick += (month) => {
                                                               popChioce.IsOpen = false;
                // The popup closes on every click, and a value of zero or below leaves MonthBase
                // unchanged.
                if (month > 0)
                    MonthBase = month;
            };
            popChioce.Child = view;
            popChioce.IsOpen = true;
        }

        #endregion
        #endregion
        public MonthViewEdit()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
