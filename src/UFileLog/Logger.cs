using System;
using System.IO;

namespace UFileLog
{
    /// <summary>
    /// Журнал ошибок программы: текстовый файл log.txt в рабочей папке рядом с config.xml.
    /// </summary>
    public class Logger
    {
        private static Logger _instance;
        private static readonly object _lock = new object();
        private readonly string _fileName;

        private Logger()
        {
            _fileName = Path.Combine(((Common.SettingsXML.AppSettingsXML)Termostat.units.AppContext.Instance.GetISettings()).Path, "log.txt");
        }

        public static Logger instance()
        {
            lock (_lock)
            {
                if (_instance == null) _instance = new Logger();
                return _instance;
            }
        }

        /// <summary>
        /// Дописывает в журнал время, источник и текст исключения; ошибка записи журнала не передаётся дальше.
        /// </summary>
        public void Error(object sender, Exception ex)
        {
            string line = string.Format("{0:dd.MM.yyyy HH:mm:ss} ОШИБКА {1}: {2}{3}",
                DateTime.Now, sender == null ? "" : sender.GetType().FullName, ex, Environment.NewLine);
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
                    File.AppendAllText(_fileName, line);
                }
                catch
                {
                }
            }
        }
    }
}
