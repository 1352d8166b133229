using System.Windows;
using SelbeMex.units;

namespace SelbeMex.Win
{
    /// <summary>
    /// Список установленных НС записи: слово НС (ns / NS текущих) и, для архивов, слово НС ТВ.
    /// </summary>
    public partial class SumNSParsWindow : Window
    {
        public SumNSParsWindow(SumNsTranslator Translator, uint ns)
            : this(Translator, ns, 0)
        {
        }

        public SumNSParsWindow(SumNsTranslator Translator, uint ns, uint nstv)
        {
            InitializeComponent();
            var names = Translator.Translate(ns, nstv);
            if (names.Count == 0) names.Add("НС нет");
            NSList.ItemsSource = names;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
