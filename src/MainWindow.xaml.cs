/*
 * The main window shows the device tree and, beside it, the screen for the selected node. It also
 * runs the connect, file, settings and device-command menu actions. Status and progress events
 * from the application event pool are marshalled onto the window's dispatcher. Each connect or
 * disconnect builds a new builder through Buider, and ShowTree then re-binds the window to the
 * tree taken from AppContext's TBuilder. A tree selection change goes through
 * OnSelectedItem_Changed. That handler releases the old screen's model before CreateView maps the
 * node ID to a new view.
 */
using System;
using System.Windows;
using AlneTro.Model;
using Microsoft.Win32;
using DalriLin.Drivers.Test;
using DalriLin.Tree;
using DalriLin.Unit;
using DalriLin.ViewModel;
using DalriLin.ViewModel.Sections;
using DalriLin.Views;
using SelbeMex.Drivers;
using SelbeMex.Model;
using SelbeMex.Win;
using Termostat.Common.Interfaces;
using Termostat.TreeBuilder;
using UEventPools;
using AppContext = Termostat.units.AppContext;

namespace DalriLin
{
    /// <summary>
    /// Главное окно: дерево прибора слева, справа экран выбранного узла (по ID узла).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // BeginInvoke queues the update onto this window's dispatcher, whichever thread raised
            // the pool event.
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnStatusBarMsgCame.ToString(),
                (s, e) => Dispatcher.BeginInvoke(new Action(() => Status.Text = Convert.ToString(((ElementEventArgs)e).Param))));
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OnNeedVisibleProgress.ToString(),
                (s, e) => Dispatcher.BeginInvoke(new Action(() => Busy.Visibility = ElementEventArgs.GetBoolValueFromEventArg(e) ? Visibility.Visible : Visibility.Collapsed)));
            // Binds the tree that exists at start-up, before any connection is made.
            ShowTree();
        }

        private DevTreeModel _tree;

        /// <summary>
        /// Дерево текущего сеанса; Buider создаёт новый сеанс при каждом подключении.
        /// </summary>
        private void ShowTree()
        {
            // The old tree's handler is detached first. Otherwise selection changes from a
            // discarded session would still replace the screen.
            if (_tree != null)
                _tree.SelectedItem_Changed -= OnSelectedItem_Changed;
            _tree = AppContext.Instance.TBuilder.DTm;
            _tree.SelectedItem_Changed += OnSelectedItem_Changed;
            Tree.DataContext = _tree;
            // The current screen's model is released before Host is cleared, because ReleaseView
            // finds the model through Host.Content.
            ReleaseView();
            Host.Content = null;
        }

        /// <summary>
        /// Уход с экрана: его чтение останавливается, модель отпускается.
        /// </summary>
        private void ReleaseView()
        {
            // Only the three model types below need releasing. Any other DataContext, or an empty
            // Host, is passed over.
            object model = (Host.Content as FrameworkElement)?.DataContext;
            if (model is CurrentModel) ((CurrentModel)model).ClearALL();
            if (model is ArchModel) ((ArchModel)model).ClearALL();
            if (model is CurrentResult_Model) ((CurrentResult_Model)model).IsPeriod = false;
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Forwards the WPF selection to the tree model, which raises SelectedItem_Changed and
            // so reaches OnSelectedItem_Changed.
            _tree.SelectedItem = e.NewValue;
        }

        private void OnSelectedItem_Changed(object sender, ElementEventArgs eventArgs)
        {
            // Must run before Host.Content is replaced, since it reads the old view's DataContext.
            ReleaseView();
            // The event parameter carries the node ID. A null view from CreateView leaves the
            // right side empty.
            Host.Content = CreateView(Convert.ToInt64(eventArgs.Param), AppContext.Instance.TBuilder);
        }

        /// <summary>
        /// Экран узла: A0B0C0D0..D4 - общие, админ., БД, дискр. выходы и входы;
        /// A0B0C1/C2 D0..D2 E0/E1 - ТВ и ИК тепловводов БД1/БД2; A0B1C0..C2 - архивы, НС, события;
        /// A0B2C0/C1 - текущие значения и итоги.
        /// </summary>
        private static FrameworkElement CreateView(long id, Tree_Builder tb)
        {
            switch (id)
            {
                // Both the settings group node and its first child open the base settings screen.
                case 0xA0B0C0:
                case 0xA0B0C0D0: return new SettingsBase_v1 { model = tb.ASettings };
                case 0xA0B0C0D1: return new SettingsAdmin_v1 { DataContext = tb.settingsAdmin_V1 };
                case 0xA0B0C0D2: return new SettingsDB_v1 { DataContext = tb.settingsdb };
                case 0xA0B0C0D3: return new SettingsDO { DataContext = tb.settings_Do };
                case 0xA0B0C0D4:
                    // The settings DI view model type decides which of the two views is used.
                    if (tb.settingsDI is SettingsDI_VM_2)
                        return new SettingsDI_2 { DataContext = tb.settingsDI };
                    return new SettingsDI { DataContext = tb.settingsDI };
                // Archive, event and current-value screens get a new model on every selection.
                // Settings screens share the builder's models.
                case 0xA0B1C0: return new Arhive_View { DataContext = new ArchModel() };
                case 0xA0B1C1: return new NSArchiveControl2 { DataContext = new NsArchModel() };
                case 0xA0B1C2: return new AdmEventsControl { DataContext = new ArchAdmEventsModel() };
                case 0xA0B2C0: return new CurrentValueControl2 { DataContext = new CurrentModel() };
                case 0xA0B2C1: return new CurrentResultView { DataContext = new CurrentResult_Model() };
            }
            // Тепловводы: 0x00A0B0C{1,2}D{0..2}E{0,1}; сам тепловвод открывает свои параметры (E0).
            if ((id >> 16) == 0xA0B0)
                id = (id << 8) | 0xE0;
            // Example: a heat-input node 0xA0B0C1D0 has id >> 16 == 0xA0B0, so it becomes
            // 0xA0B0C1D0E0. That gives db = 0xC1, tv = 0xD0 and page = 0xE0, which opens DB1's
            // first heat input parameters. The leaf 0xA0B0C2D1E1 is left as is and gives DB2,
            // TVs[1] and the channel page.
            long db = (id >> 16) & 0xFF, tv = (id >> 8) & 0xFF, page = id & 0xFF;
            // Only DB nodes C1/C2 and heat inputs D0..D2 pass. Other IDs, such as 0xA0B0C0D5
            // (which becomes 0xA0B0C0D5E0 with db = 0xC0), fall through and return null.
            if ((id >> 24) == 0xA0B0 && (db == 0xC1 || db == 0xC2) && tv >= 0xD0 && tv <= 0xD2)
            {
                DBModel model = db == 0xC1 ? tb.DB1 : tb.DB2;
                // The index is 0..2 because tv is limited to D0..D2 above.
                object tvModel = model.TVs[(int)(tv - 0xD0)];
                if (page == 0xE0)
                    return new Settings_TV_View { DataContext = tvModel };
                // The type of the first channel of the heat input selects the newer channel view.
                if (page == 0xE1 && ((tvparams)tvModel).TV_IKs[0] is IkParams_2)
                    return new Settings_TVIK_View_2 { DataContext = tvModel };
                if (page == 0xE1)
                    return new Settings_TVIK_View { DataContext = tvModel };
            }
            // Any ID not matched above gives no screen.
            return null;
        }

        private void DevConnect_Click(object sender, RoutedEventArgs e)
        {
            DevTest test = new DevTest();
            ConnectionType code = test.TestDev();
            // Both no-connection codes are treated as failure, and the current session is kept.
            if (code == ConnectionType.noConnect || code == ConnectionType.noConnect_)
            {
                AppContext.Instance.ErrorReportMSG("Прибор не найден", "Подключение", MsgType.Error);
                return;
            }
            // The test's result code selects the builder's mode, and ShowTree then shows the new
            // tree.
            new Buider((int)code, test.CurProtocol.Device);
            ShowTree();
        }

        private void FileConnect_Click(object sender, RoutedEventArgs e)
        {
            FileTest test = new FileTest();
            ConnectionType code = test.File_Test();
            if (code == ConnectionType.noConnect || code == ConnectionType.noConnect_)
            {
                AppContext.Instance.ErrorReportMSG("Рабочий файл не открыт", "Подключение", MsgType.Error);
                return;
            }
            new Buider((int)code, test.CurProtocol.Device);
            ShowTree();
        }

        private void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            // -2 is the same value as SchemeCodes.Code_TREE_13, the no-connection code.
            new Buider(-2, null);
            ShowTree();
        }

        private void SaveSettings_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog { Filter = "Файл настроек|*.*" };
            // ShowDialog returns bool?, so comparing to true also skips a null result.
            if (dlg.ShowDialog(this) == true)
                AppContext.Instance.TBuilder.SaveSettingsFile(dlg.FileName);
        }

        private void OpenSettings_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog { Filter = "Файл настроек|*.*" };
            if (dlg.ShowDialog(this) == true)
                AppContext.Instance.TBuilder.LoadSettings(dlg.FileName);
        }

        private void DefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            // Passes null instead of a file name.
            AppContext.Instance.TBuilder.LoadSettings(null);
        }

        /// <summary>
        /// Casts the application's driver on each use, so the cast throws if the driver is not a
        /// DriverBase.
        /// </summary>
        private static DriverBase Driver { get { return (DriverBase)AppContext.Instance.Driver; } }

        /// <summary>
        /// Идентификация: по окончании GetID_Info - окно с версией, CRC и датой ПО.
        /// </summary>
        private void DevID_Click(object sender, RoutedEventArgs e)
        {
            // The follow-up is registered before the job starts, so it is already in place when
            // the GetID_Info job completes. The window then reads the buffer that the job filled.
            Driver.AfterJob(() => new UnitIDWindow(Driver.DevIDBuffer) { Owner = this }.ShowDialog(), WorkProc_Type.GetID_Info);
            Driver.GetID_Info();
        }

        private void SyncTime_Click(object sender, RoutedEventArgs e)
        {
            Driver.SyncCurrentDateTime();
        }

        private void ConnectParams_Click(object sender, RoutedEventArgs e)
        {
            AppContext.Instance.TBuilder.SetConnectParams();
        }

        private void Bin_Click(object sender, RoutedEventArgs e)
        {
            Driver.DCreateBIN();
        }

        private void ClearArchives_Click(object sender, RoutedEventArgs e)
        {
            // The command is sent only when the question returns true, that is, when it is
            // answered yes.
            if (AppContext.Instance.ErrorReportMSG("Очистить архивы прибора?", "Очистка архивов", MsgType.Question))
                Driver.SetCMD2();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (AppContext.Instance.ErrorReportMSG("Сбросить настройки прибора?", "Сброс настроек", MsgType.Question))
                Driver.SetCMD21();
        }
    }
}
