/*
 * Declares a device protocol contract that can be disposed and reports property changes. It opens
 * and closes by a numeric type, keeps an error code and flag, and reads register blocks. Unlike
 * IProtocol, its ValidateDev returns a ConnectionType.
 */
using System;
using System.ComponentModel;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;

namespace DalriLin.Drivers.Test
{
    public interface IProtocolTest : INotifyPropertyChanged, IDisposable
    {
        void Dispose();

        int ERRNO { get; set; }

        bool HasError { get; set; }

        bool Open(int type);

        bool Open_();

        bool Close(int type);

        IDev Device { get; set; }

        byte[] ReadBytesMassive(ushort start, ushort registers);

        ConnectionType ValidateDev();
    }
}
