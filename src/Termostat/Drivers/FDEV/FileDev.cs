using System;
using Termostat.Interfaces;

using Termostat.Common.Interfaces;
using Termostat.Drivers;


using System.IO.Ports;
using Termostat.Win;
using Termostat.Drivers.FDEV;

namespace Termostat.Drivers.FDEV
{
    /// <summary>
    /// Класс-драйвер для записи в файл. Для дебага.
    /// цель - запись и чтения данных в файл для использования в дебаге.
    /// </summary>
    public class FileDev : FDevBase
    {
        /// <summary>
        /// Called from the base constructor before the settings field is assigned, so this override
        /// only sets the connection type.
        /// </summary>
        public override void OnCreate()
        {
         _CT = Termostat.Common.Interfaces.ConnectionType.FileV1;       
        }
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="__Settings">Настройки приложения</param>
        public FileDev(Termostat.Common.Interfaces.IUniversalSettings __Settings)
            : base(__Settings)
        {
        }

        /// <summary>
        /// Same lookup as the base version, again through the shared AppContext settings; both
        /// fields end up holding the same file name.
        /// </summary>
        public override void LoadParams()
        {
            
            Filename = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Getbykey("FileDevSettings", "FileName");
            defaultFilename = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.Getbykey("FileDevSettings", "FileName");
        }
        #region Receive Data


        #endregion
        #region Слежение за соединенем


        #endregion

    }
}
