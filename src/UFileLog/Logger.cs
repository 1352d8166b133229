using System;
using System.IO;

namespace UFileLog
{
    /// <summary>
    /// Журнал ошибок программы: текстовый файл log.txt в рабочей папке рядом с config.xml
    /// (Документы\ПрамерТС-100_Мастер_2).
    /// </summary>
    public class Logger
    {
        private static Logger _instance;
        private static readonly object _lock = new object();
        private readonly string _fileName;

        private Logger()
        {
            string folder = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), "ПрамерТС-100_Мастер_2");
            _fileName = Path.Combine(folder, "log.txt");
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
