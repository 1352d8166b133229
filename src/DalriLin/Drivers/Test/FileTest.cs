/*
 * Does the same probing for a binary file in place of a device, through TestFileProtocol over a
 * FileDev built from the application settings. Each method replaces CurProtocol, so the protocol
 * left there belongs to the latest call. File_Test reads and validates the file and stores the
 * type it finds on the device. FileProtocl_set assigns a type without reading the file.
 */
using Common;
using DalriLin.Drivers.MDEV;
using System;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Termostat.units;
using Unversal.Interfaces;
using Termostat.Common.Interfaces;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Drivers.Test
{
    public class FileTest
    {
        public IProtocolTest CurProtocol;
        public FileTest()
        {
        }

        public void FileProtocl_set(ConnectionType vers)
        {
            CurProtocol = new TestFileProtocol(
                new FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
            // Maps the requested version to the stored state: noConnect_, DevV2 and FileV2 give
            // noConnect_, while FileV1 and any other value give noConnect.
            switch (vers)
            {
                case ConnectionType.noConnect_:
                    CurProtocol.Device.CT = ConnectionType.noConnect_;
                    return;
                case ConnectionType.DevV2:
                    CurProtocol.Device.CT = ConnectionType.noConnect_;
                    return;
                case ConnectionType.FileV1:
                    CurProtocol.Device.CT = ConnectionType.noConnect;
                    return;
                case ConnectionType.FileV2:
                    CurProtocol.Device.CT = ConnectionType.noConnect_;
                    return;
                default:
                    CurProtocol.Device.CT = ConnectionType.noConnect;
                    return;
            }
        }
        public Termostat.Common.Interfaces.ConnectionType File_Test()
        {
            CurProtocol = new TestFileProtocol(new FileDev( Singleton<AppContext>.Instance.iuniversalSettings));
            bool SetPort = CurProtocol.Device.SetConectSettings();
            // When the settings cannot be applied, the device is marked noConnect and no file read
            // is tried.
            if (!SetPort)
                CurProtocol.Device.CT = Termostat.Common.Interfaces.ConnectionType.noConnect;
            if (!SetPort)
                return Termostat.Common.Interfaces.ConnectionType.noConnect;

            Termostat.Common.Interfaces.ConnectionType res = CurProtocol.ValidateDev();
            CurProtocol.Device.CT = res;
            return res;
        }
        public Termostat.Common.Interfaces.ConnectionType File_Test(int point)
        {
            CurProtocol = new TestFileProtocol(new FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
            bool SetPort = CurProtocol.Device.SetConectSettings();
            if (!SetPort)
                CurProtocol.Device.CT = Termostat.Common.Interfaces.ConnectionType.noConnect;
            if (!SetPort)
                return Termostat.Common.Interfaces.ConnectionType.noConnect;

            Termostat.Common.Interfaces.ConnectionType res = CurProtocol.ValidateDev();
            // With point 1, a FileV2 file is reported as noConnect, so only FileV1 or noConnect
            // can come back. Any other point returns the ValidateDev result unchanged.
            if (point == 1)
            {
                if (res == Termostat.Common.Interfaces.ConnectionType.FileV2)
                {
                    res = Termostat.Common.Interfaces.ConnectionType.noConnect;
                }
            }
            CurProtocol.Device.CT = res;
            return res;
        }

    }


}
