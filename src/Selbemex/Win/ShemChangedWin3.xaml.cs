/*
 * Dialog window bound to a ShemChangedWinModel. Each constructor builds the XAML content and then
 * assigns a new model through the Model property, which also makes it the DataContext. The four
 * constructors differ only in which model constructor they call: with no arguments, with a count,
 * with a Shemch collection plus a key list, or with a key list alone. The apply and cancel buttons
 * set DialogResult to true or false, so a caller that opened the window with ShowDialog reads the
 * user's choice from the return value.
 */
using System.Windows;
using SelbeMex.Model;

namespace SelbeMex.Win
{
    public partial class ShemChangedWin3 : Window
    {
        #region Properties ***********************************************************************

        protected ShemChangedWinModel _model;
        /// <summary>
        /// Модель представления
        /// </summary>
        public ShemChangedWinModel Model
        {
            get { return _model; }
            set
            {
                // Setting DataContext together with the field means the bindings follow whichever
                // model was assigned last. Writing _model directly would leave them on the old
                // model.
                _model = value;
                DataContext = _model;
            }
        }
        #endregion //Properties


        #region Costructors **********************************************************************

        public ShemChangedWin3()
            : base()
        {
            InitializeComponent();
            Model = new ShemChangedWinModel();
        }

        public ShemChangedWin3(int count)
            :  base()
        {
            InitializeComponent();

            Model = new SelbeMex.Model.ShemChangedWinModel(count);
        }

        public ShemChangedWin3(System.Collections.ObjectModel.ObservableCollection<SelbeMex.units.Shemch> Shems, System.Collections.Generic.List<int> keys)
        {
            InitializeComponent();
            Model = new SelbeMex.Model.ShemChangedWinModel(Shems, keys);
        }

        public ShemChangedWin3(System.Collections.Generic.List<int> keys)
        {
            InitializeComponent();
            Model = new SelbeMex.Model.ShemChangedWinModel(keys);
        }

        #endregion //Constructors


        #region Handlers *************************************************************************

        private void AppalyButton_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult ends the dialog and becomes
            // the ShowDialog return value.
            this.DialogResult = true;
            this.Close();
        }

        private void CanselButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion //Handlers
    }


}
