using System.Text;
using System.Windows;
using Termostat.TreeBuilder;
using AppContext = Termostat.units.AppContext;

namespace DalriLin
{
    /// <summary>
    /// Старт программы: контекст (настройки из config.xml, пул событий, справка, дерево),
    /// сеанс без подключения и главное окно.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Файлы и отчёты пишутся в кодировке 1251.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            AppContext.Instance._sysMsg = new MsgBoxReporter();
            new Buider(-2, null);
            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            AppContext.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OnExit.ToString());
            base.OnExit(e);
        }
    }
}
