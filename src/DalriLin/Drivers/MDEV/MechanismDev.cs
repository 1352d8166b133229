/*
 * Keeps the serial-port settings of a device driver in a section named MechanismDevSettings of the
 * supplied settings store, covering address, port name, baud rate, timeouts and RTS. The
 * constructor creates a default SerialPort and calls LoadParams. LoadParams reads the section,
 * lets RefreshPort pick or create the SerialPort for the stored name, and then applies the values
 * to that port; SetsParams writes them back. SetConectSettings shows a settings dialog and reloads
 * on confirmation, and Dispose closes and releases the current port.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;
using Termostat.Win;
namespace DalriLin.Drivers.MDEV
{
	public class MechanismDev :Termostat.Interfaces.IDev,IDisposable
	{
		private ConnectionType _CT;
		public ConnectionType CT
		{
			get
			{
				return _CT;
			}
			set
			{
				_CT = value;
			}
		}

		protected CultureInfo _provider = new CultureInfo("ru-RU", false);

		public IUniversalSettings Settings { get; set; }

		public int Address { get; set; }

		public SerialPort Port { get; set; }

		public int BaudRate { get; set; }

		public int ReadTimeout { get; set; }

		public int WriteTimeout { get; set; }

		public bool RTS { get; set; }

		/// <summary>
		/// Values are read from Port itself rather than from the BaudRate, ReadTimeout,
		/// WriteTimeout and RTS properties, so changes made directly on Port are the ones saved;
		/// with no port, nothing is written and false is returned.
		/// </summary>
		public bool SetsParams()
		{
			if (Port != null)
			{
				Settings.setbykeyinsection("MechanismDevSettings", "Address", Address.ToString(_provider));
				Settings.setbykeyinsection("MechanismDevSettings", "BaudRate", Port.BaudRate.ToString(_provider));
				Settings.setbykeyinsection("MechanismDevSettings", "ReadTimeout", Port.ReadTimeout.ToString(_provider));
				Settings.setbykeyinsection("MechanismDevSettings", "WriteTimeout", Port.WriteTimeout.ToString(_provider));
				Settings.setbykeyinsection("MechanismDevSettings", "Port", Port.PortName);
				Settings.setbykeyinsection("MechanismDevSettings", "RTS", Port.RtsEnable.ToString(_provider));
				return true;
			}
			return false;
		}
		public bool LoadParams()
		{
			try
			{
				Address = Settings.GetIntFromSettings("MechanismDevSettings", "Address");
				// RefreshPort runs before the values below are applied, so they land on the port
				// it selects.
				RefreshPort(Settings.Getbykey("MechanismDevSettings", "Port"));
				BaudRate = Settings.GetIntFromSettings("MechanismDevSettings", "BaudRate");
				ReadTimeout = Settings.GetIntFromSettings("MechanismDevSettings", "ReadTimeout");
				WriteTimeout = Settings.GetIntFromSettings("MechanismDevSettings", "WriteTimeout");
				RTS = Settings.GetBoolFromSettings("MechanismDevSettings", "RTS");
				try
				{
					Port.BaudRate = BaudRate;
					Port.WriteTimeout = WriteTimeout;
					Port.ReadTimeout = ReadTimeout;
					Port.RtsEnable = RTS;
				}
				catch
				{
                    // A failure here returns false after Address, the port and the properties have
                    // already been updated.
                    return false;
				}
				return true;
			}
			catch
			{
                return false;
			}
		}

        /// <summary>
        /// Builds one unopened SerialPort per name from GetPortNames; a name whose SerialPort
        /// cannot be created is skipped, and a failure in GetPortNames gives an empty list.
        /// </summary>
        public List<SerialPort> GetFreeComsCollection()
        {
            List<SerialPort> resport = new List<SerialPort>();

            try
            {
                string[] stringArray = SerialPort.GetPortNames();
                foreach (string s in stringArray)
                {
                    SerialPort port = null;
                    try
                    {
                        port = new SerialPort(s);
                        resport.Add(port);
                    }
                    catch (Exception exc) { }
                    finally
                    { }

                }
            }
            catch
            {
            }

            return resport;
        }


        protected void RefreshPort(string __portname)
        {

            List<SerialPort> portcollection = GetFreeComsCollection();
            if (portcollection != null)
                if (portcollection.Count > 0)
                {
                    SerialPort c;
                    SerialPort old = Port;
                    // Names are compared after trimming; when ports are listed, a null name throws
                    // here, which LoadParams catches and reports as false.
                    c = portcollection.FirstOrDefault(it => it.PortName.Trim() == __portname.Trim());
                    if (c != null)
                        Port = c;
                    else
                        Port = portcollection.FirstOrDefault();
                    // The replaced port is closed and disposed, and so is every listed candidate
                    // not chosen, leaving only the selected SerialPort undisposed.
                    if (old != null && old != Port)
                    {
                        old.Close();
                        old.Dispose();
                    }
                    foreach (SerialPort p in portcollection)
                        if (p != Port)
                            p.Dispose();
                }
            // A path (a pty on Linux, e.g. /tmp/ttyA) is not listed by GetPortNames; it is used as given.
            if (!string.IsNullOrEmpty(__portname) && __portname.Trim().StartsWith("/") && Port.PortName != __portname.Trim())
                Port = new SerialPort(__portname.Trim());



            // Timeouts and RTS sit in separate try blocks, so a failure reading or applying one
            // still lets the other be applied.
            try
            {
                ReadTimeout = Settings.GetIntFromSettings("MechanismDevSettings", "ReadTimeout");
                WriteTimeout = Settings.GetIntFromSettings("MechanismDevSettings", "WriteTimeout");
                Port.WriteTimeout = WriteTimeout;
                Port.ReadTimeout = ReadTimeout;
            }
            catch
            {
            }
            try
            {
                RTS = Settings.GetBoolFromSettings("MechanismDevSettings", "RTS");
                Port.RtsEnable = RTS;
            }
            catch
            {

            }
        }
        public void Dispose()
        {
            try
            {
                // The finally block closes and disposes the port even when IsOpen or Close throws.
                if (Port.IsOpen)
                    Port.Close();
            }
            finally
            {
                Port.Close();
                Port.Dispose();
                GC.ReRegisterForFinalize(this);
            }
        }

        public bool SetConectSettings()
        {
            bool settingsLoad;
            ConnectSettingsWindow setWindow = new ConnectSettingsWindow(this);
            if (setWindow.ShowDialog().Value)
            {
                // The result of LoadParams is ignored; the return value reflects only the dialog
                // outcome.
                LoadParams();
                settingsLoad = true;
            }
            else
            {
                settingsLoad = false;
            }

            return settingsLoad;
        }
        public string Name
        {
            get
            {
                return "Dev";
            }

        }
        public int iName
        {
            get { return 0; }

        }

        /// <summary>
        /// Port is created first so that, when no serial ports are listed, RefreshPort and
        /// LoadParams still have a SerialPort to read and configure.
        /// </summary>
        public MechanismDev(IUniversalSettings __Settings)
		{
            Port = new SerialPort();
            
			Settings = __Settings;
            _CT= ConnectionType.DevV1;
			LoadParams();
		}


	}

}
