/*
 * Edits the serial connection settings of a MechanismDev: address, COM port, baud rate and
 * read/write timeouts. The constructors build the baud-rate list from the device settings, then
 * LoadParams copies the device's current values in, rebuilding the port list and picking the
 * matching port. Setting Port loads timeouts from the device settings onto that SerialPort.
 * SetValue first runs SetsParams, which writes the five values to the application and device
 * settings and saves the application settings, and only then copies them onto the device object.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Termostat.ContentClasess;
using Termostat.Interfaces;
using Unversal.Interfaces;
using DalriLin.Common;
using Termostat.Common.Interfaces;
using DalriLin.Drivers.MDEV;
using Termostat.units;
using System.Globalization;

namespace Termostat.Win.models
{
    public class ConnectSettingsModel:BaseModel
    {
        protected SerialPort _Port;
        protected List<SerialPort> _PortsCollection;
        MechanismDev DevMech;
   
        public ConnectSettingsModel(IDev Devmech)
        {
            // The explicit cast throws InvalidCastException unless the IDev passed in is a
            // MechanismDev, and every load and save path below goes through this field.
            DevMech = (MechanismDev)Devmech;
            PortBaudRate = new List<int>();
            PortBaudRate = LoadBaudRate(Devmech.Settings);          
            CurrentAdds = new UIntContent(1, "Адрес", 1, 247, 0);
            CurrentAdds.NeedShowLamp = false;
            // First throws if LoadBaudRate found no parseable value, so DevConnectBaudRate must
            // hold at least one integer; the rate picked here is only a placeholder that
            // LoadParams replaces with the device's own rate.
            CurrentBaudRate = (PortBaudRate.First());
            LoadParams();
            Header = "";
        }

        public ConnectSettingsModel(IDev Devmech,string header)
        {
            DevMech = (MechanismDev)Devmech;
            PortBaudRate = new List<int>();
            PortBaudRate = LoadBaudRate(Devmech.Settings);
            CurrentAdds = new UIntContent(1, "Адрес", 1, 247, 0);
            CurrentAdds.NeedShowLamp = false;
            CurrentBaudRate = (PortBaudRate.First());
            LoadParams();
            Header = header;


        }

        public string Header {get; set;}
        //загружаем значения скоростей для прибора
        public List<int> LoadBaudRate(IUniversalSettings __settings)
        {
            List<int> _BaudRatelist  = new List<int>();
            List<string> resout      = __settings.Base["DevConnectBaudRate"].Select(it => it.Value).ToList();
            int out_dig;
          
            foreach (string res in resout)
            {
                // Entries that are not integers under _provider are skipped, so "9600", "abc",
                // "19200" yields two rates.
                if (int.TryParse(res, NumberStyles.Integer, _provider, out out_dig)) _BaudRatelist.Add(out_dig);
            }
           // Sorted ascending, so with 19200 and 9600 configured the list is 9600, 19200 and
           // First() in the constructors picks 9600.
           _BaudRatelist.Sort();
           return _BaudRatelist; 
        }
   
        //адрес прибора
        private UIntContent _CurrentAdds;
        public UIntContent CurrentAdds
        {
            get { return _CurrentAdds;}
            set
            {
                _CurrentAdds = value;
                OnPropertyChanged(()=>CurrentAdds);
            }
        }
        //скорость обмена
        private int _CurrentBaudRate;
        public int CurrentBaudRate
        {
            get { return _CurrentBaudRate; }
            set
            {
                _CurrentBaudRate = value;
                OnPropertyChanged(() => CurrentBaudRate);
            }
        }
        //таймаут на чтение
        public int ReadTimeout { get; set; }
        //таймаут на запись
        public int WriteTimeout { get; set; }
        //cохраняем текущие значения параметров
        public bool SetsParams()
        {
            // Without a selected port nothing is written to either settings store and false is
            // returned, which also makes SetValue leave the device untouched.
            if (Port != null)
            {
                //в конфигурационный файл вносим все данные о новых параметрах
                Singleton<Termostat.units.AppContext>.Instance.GetISettings().LoadAll();
                // These writes come after LoadAll, so the five keys land on top of the reloaded
                // application settings before Save; numbers are formatted with _provider, the
                // provider LoadBaudRate parses with.
                Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.setbykeyinsection("MechanismDevSettings", "Address", CurrentAdds.Value.ToString(_provider));
                Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.setbykeyinsection("MechanismDevSettings", "Port", Port.PortName);
                Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.setbykeyinsection("MechanismDevSettings", "BaudRate", CurrentBaudRate.ToString(_provider));
                Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.setbykeyinsection("MechanismDevSettings", "ReadTimeout", ReadTimeout.ToString(_provider));
                Singleton<Termostat.units.AppContext>.Instance.iuniversalSettings.setbykeyinsection("MechanismDevSettings", "WriteTimeout", WriteTimeout.ToString(_provider));
                //У ИСК так же
                DevMech.Settings.setbykeyinsection("MechanismDevSettings", "Address", CurrentAdds.Value.ToString(_provider));
                // The same values go into the device's own settings, and baud rate and timeouts
                // are also applied straight to the selected SerialPort.
                DevMech.Settings.setbykeyinsection("MechanismDevSettings", "Port", Port.PortName);
                DevMech.Settings.setbykeyinsection("MechanismDevSettings", "BaudRate", CurrentBaudRate.ToString(_provider));
                Port.BaudRate = CurrentBaudRate;
                DevMech.Settings.setbykeyinsection("MechanismDevSettings", "ReadTimeout", ReadTimeout.ToString(_provider));
                Port.ReadTimeout = ReadTimeout;
                DevMech.Settings.setbykeyinsection("MechanismDevSettings", "WriteTimeout", WriteTimeout.ToString(_provider));
                Port.WriteTimeout = WriteTimeout;
                // Only the application settings are saved here, and true is returned whatever Save
                // reports.
                Singleton<Termostat.units.AppContext>.Instance.GetISettings().Save();
                return true;
            }
            else return false;
        }

     
        //Доступные порты
        public SerialPort Port
        {
            get { return _Port; }
            set
            {
                _Port = value;
                // updateport runs before the change notification, so listeners already see the
                // port carrying the timeouts from the device settings.
                updateport();
                OnPropertyChanged(() => Port);
            }
        }
        public List<SerialPort> PortsCollection
        {
            get { return _PortsCollection; }
            set
            {
                _PortsCollection = value;
                OnPropertyChanged(() => PortsCollection);
            }
        }
        //Исходные установки
        public bool LoadParams()
        {
            CurrentAdds.SetValue_n((uint)DevMech.Address);
            // DevMech.Port must not be null here since its PortName is read; RefreshPort rebuilds
            // the list and, through the Port setter, loads timeouts from settings.
            RefreshPort(DevMech.Port.PortName);
            CurrentBaudRate = DevMech.BaudRate;
            if (Port != null) Port.BaudRate = CurrentBaudRate;
            // These replace the timeouts updateport just read from settings with the device's
            // current ones, while the SerialPort keeps the values from settings until SetsParams
            // applies these.
            ReadTimeout = DevMech.ReadTimeout;
            WriteTimeout = DevMech.WriteTimeout;
            return true;
        }
        public List<SerialPort> GetFreeComsCollection()
        {
            List<SerialPort> res = new List<SerialPort>();
            try
            {
                // One unopened SerialPort is created per name the system reports; a name whose
                // SerialPort cannot be constructed is dropped, and a failing GetPortNames yields
                // an empty list.
                string[] Coms = System.IO.Ports.SerialPort.GetPortNames();
                foreach (string t in Coms)
                {                    
                    SerialPort p = null;
                    try
                    {
                        p = new SerialPort(t);
                        res.Add(p);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {        
                    }
                    

                }
            }
            catch {}

            return res;
        }
        protected void updateport(   )
        {
            try
            {
                // Any exception, including a null Port, is swallowed; a timeout read before the
                // failing step stays in its property.
                ReadTimeout = DevMech.Settings.GetIntFromSettings("MechanismDevSettings", "ReadTimeout");
                WriteTimeout = DevMech.Settings.GetIntFromSettings("MechanismDevSettings", "WriteTimeout");
                Port.WriteTimeout = WriteTimeout;
                Port.ReadTimeout = ReadTimeout;
            }
            catch {
            }
        }
        protected void RefreshPort(string __portname)
        {
            PortsCollection = GetFreeComsCollection();
            if (_PortsCollection != null) if (_PortsCollection.Count > 0)
                {
                   // Names are compared after trimming; if the device's port, say COM3, is absent
                   // the first listed port is taken, and with an empty list Port keeps its
                   // previous value.
                   SerialPort p = _PortsCollection.FirstOrDefault(it => it.PortName.Trim() == __portname.Trim());
                   if (p != null)  Port = p;
                   else Port = _PortsCollection.FirstOrDefault(); 
                    
                }
        }
        // Обновляем настройки
        public bool SetValue()
        {
            // The device object changes only after SetsParams succeeded, so a missing port leaves
            // its address, port, rate and timeouts as they were.
            if (SetsParams())
            {
                DevMech.Address = (int)CurrentAdds.Value;
                DevMech.Port = Port;
                DevMech.BaudRate = CurrentBaudRate;
                DevMech.WriteTimeout = WriteTimeout;
                DevMech.ReadTimeout = ReadTimeout;
                return true;
            }
            else return false;
        }

        public List<int> PortBaudRate{ get; set; }
    }
}
