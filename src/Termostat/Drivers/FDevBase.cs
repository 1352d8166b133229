/*
 * Base file device driver that keeps the connection type, the application settings and the file
 * names used by a file-backed device. The constructor first runs the virtual OnCreate, so a
 * subclass picks its connection type, and then stores the settings. SetConectSettings shows a
 * connection dialog and, on OK, calls the virtual LoadParams to refill both file names from the
 * app-wide settings.
 */
using System;
using Termostat.Interfaces;

using Termostat.Common.Interfaces;
using Termostat.Drivers;

using System.IO;

using System.IO.Ports;
using Termostat.Win;




namespace Termostat.Drivers
{
    public class FDevBase : Termostat.Interfaces.IDev, IDisposable
    {
        #region vars
        /// <summary>
        /// Connection type, set by OnCreate during construction: noConnect here, FileV1 in FileDev.
        /// </summary>
        protected Termostat.Common.Interfaces.ConnectionType _CT;
        public Termostat.Common.Interfaces.ConnectionType CT
        {
            get { return _CT; }
            set { _CT = value; }
        }
            protected Termostat.Common.Interfaces.IUniversalSettings _Settings;
       
        #region имя файла
        protected string _Filename;
        protected string _defaultFilename;
        #endregion

        #endregion

        #region конструктор

        /// <summary>
        /// Called from the base constructor before _Settings is stored and before any subclass
        /// constructor body runs, so overrides must not read _Settings or subclass fields.
        /// </summary>
        public virtual void OnCreate()
        {
         _CT = Termostat.Common.Interfaces.ConnectionType.noConnect;       
        }

        public FDevBase(Termostat.Common.Interfaces.IUniversalSettings __Settings)
        {
            OnCreate();

            #region Settings

            _Settings = __Settings;

            #endregion


        }
        #endregion

        #region Properies

        /// <summary>
        /// Настройки приложения
        /// <remarks>Для сохранения-чтения настроек приложения</remarks>
        /// </summary>
        public Termostat.Common.Interfaces.IUniversalSettings Settings
        {
            get
            {

                return _Settings;
            }
            set
            {

                _Settings = value;

            }
        }
        #region File

        /// <summary>
        /// Plain cached file name; unlike FileName it never consults the settings store.
        /// </summary>
        public string Filename
        {

            get
            {
                return _Filename;
            }
            set
            {
                _Filename = value;
            }
        }
        public string defaultFilename
        {

            get
            {
                return _defaultFilename;
            }
            set
            {
                _defaultFilename = value;
            }
        }
        /// <summary>
        /// имя файла для сохранения считанных данных
        /// </summary>
        public string FileName
        {
            // Reads the FileDevSettings/FileName key on every get; any exception from the store is
            // replaced by ArgumentNullException, so the original error is lost.
            get
            {
                String res = "";
                try
                {
                   res = _Settings.Getbykey("FileDevSettings", "FileName");
                }
                catch
                {
                    throw new System.ArgumentNullException("Имя файла не найдено, или не задано.");
                }
                return res;
            }
            set
            {
                try
                {
                    // The store is written first; if Setbykey throws, the exception is swallowed
                    // and _Filename keeps its old value.
                    _Settings.Setbykey("FileDevSettings", "FileName", value);
                    _Filename = value;
                }
                catch { }
            }
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Вызов окна подключения и инициализация подключения
        /// </summary>
        /// <returns>
        /// Нажата кнопка ок
        /// </returns>
        /// 
        public bool SetConectSettings()
        {
            ConnectFileSettingsWindow w = new ConnectFileSettingsWindow();
            // ShowDialog returns a nullable bool and Value throws if it is null; false (cancel)
            // returns false without reloading anything.
            if (w.ShowDialog().Value)
            {
                // Virtual, so a subclass override such as FileDev's runs here.
                LoadParams();

                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Инициализация параметров файлового драйвера.
        /// <remarks>В дочернем классе необходимо определить типовые параметры ( например по умолчанию)</remarks>
        /// </summary>
        public virtual void LoadParams()
        {
            // Reads through the AppContext singleton rather than _Settings; both names get the
            // same key's value, so defaultFilename mirrors Filename after each load.
            Filename = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Getbykey("FileDevSettings", "FileName"); 
            defaultFilename = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Getbykey("FileDevSettings", "FileName"); 

        }



        #endregion
        #region Receive Data


        #endregion
        #region Слежение за соединенем
        public void Dispose()
            {
     
            }
        #endregion

    }
}
