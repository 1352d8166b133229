/*
 * Probes the ModBus device set in the application settings and records the result. Each call
 * builds a fresh TestDevProtocol over a new MechanismDev and applies its connection settings. The
 * ConnectionType from ValidateDev is then stored on the device and returned.
 */
using Common;
using DalriLin.Drivers.MDEV;
using System;
using Termostat.Interfaces;
using Termostat.units;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Drivers.Test
{
    public class DevTest
    {
        public IProtocolTest CurProtocol;
        public DevTest()
        {

        }
       
        public Termostat.Common.Interfaces.ConnectionType TestDev()
        {
            CurProtocol = new TestDevProtocol(
                new MechanismDev(Singleton<AppContext>.Instance.iuniversalSettings)); 
            bool SetPort = CurProtocol.Device.SetConectSettings();
            // If the settings step fails, the device is marked noConnect and nothing is probed.
            if (!SetPort)
                CurProtocol.Device.CT = Termostat.Common.Interfaces.ConnectionType.noConnect;
            if (!SetPort)
                return Termostat.Common.Interfaces.ConnectionType.noConnect;

            Termostat.Common.Interfaces.ConnectionType res = CurProtocol.ValidateDev();
            CurProtocol.Device.CT = res;

            return res;
        }


    }


}
