/*
 * Defines the device, driver and protocol contracts. A driver holds two IProtocol instances and
 * sets them from a ConnectionType and an IDev. Each protocol also holds the IDev it works with,
 * and each device carries its own connection type and IUniversalSettings. The protocol exposes
 * register reads and writes, sheet and archive requests, an error code and a bus status text.
 */
using System;
using System.ComponentModel;
using Termostat.Common.Interfaces;

namespace Termostat.Interfaces
{
    internal interface IConnection
    {
        IDev DEV { get; set; }

        ConnectionType TypeOfConnetion { get; set; }
    }

    /// <summary>
    /// Disposable, so whoever owns a device must call Dispose.
    /// </summary>
    public interface IDev : IDisposable
    {
        ConnectionType CT { get; set; }

        IUniversalSettings Settings { get; set; }

        bool SetConectSettings();
    }

    public interface IDriver
    {
        bool isitUse { get; set; }

        ConnectionType TypeOfConnetion { get; set; }

        IProtocol WorkProtocol { get; set; }

        IProtocol InOutProtocol { get; set; }

        void SetProtocol(ConnectionType Connect, IDev _dev);

        void MSG(IProtocol result);

        string WorkFileName { get; set; }

        void GetSettings();

        void LoadDefaultSettings();

        void StopSettinsRead();

        void SetSetting();

        void SetConnectParamToDev();

        void CopyTo();

        /// <summary>
        /// Current with Min and Max form a double-valued range, alongside the progress and label
        /// visibility flags below.
        /// </summary>
        double Current { get; set; }

        bool NeedVisibleProgress { get; set; }

        double Min { get; set; }

        double Max { get; set; }

        int iCount { get; set; }

        bool NeedVisibleLabel { get; set; }

        bool NeedVisibleProgressToolTip { get; set; }

        void GetID_Info();

        string ReadSerNum();

        void SetSerNum(string Value);

        void Iopen();

        void IClose();

        void GetCurrentValue();

        void GetFCurrentValue();

        void StatusFlagValue();

        void GetHourArchivRange();

        void GetHourArchiv();

        void GetNSArchivRange();

        void GetNSArchiv();

        void GetJASArchivRange();

        void GetJASArchiv();

        void CreateFile();
    }

    /// <summary>
    /// Dispose is declared again although IDisposable already declares it; one public Dispose
    /// method satisfies both.
    /// </summary>
    public interface IProtocol : INotifyPropertyChanged, IDisposable
    {
        void Dispose();

        int ERRNO { get; set; }

        bool HasError { get; set; }

        bool Open(int type);

        bool Open_();

        bool Close(int type);

        bool IsActive();

        IDev Device { get; set; }

        byte[] ReadBytesMassive(ushort start, ushort registers);

        /// <summary>
        /// Takes the same parameters as ReadBytesMassive, as WriteMassiveNotReopen does against
        /// WriteMassive.
        /// </summary>
        byte[] ReadBytesMassive_not_reopen(ushort start, ushort registers);

        bool WriteMassive(ushort start, byte[] value, bool NeedTransposition);

        bool WritenoConvBytes(byte address, ushort start, ushort registers, ushort[] values);

        byte[] GetArhiveNOC(ushort TypeRequest, byte TypeArch, byte Channel, byte[] DateTime);

        byte[] GetSheetNOC(ushort sheetnum);

        byte[] Creatheader();

        /// <summary>
        /// Two overloads: one takes the date as raw bytes in a parameter named DateTime, the other
        /// a nullable DateTime start.
        /// </summary>
        byte[] GetArhive(ushort TypeRequest, byte TypeArch, byte Channel, byte[] DateTime);

        byte[] GetArhive(DateTime? begin, ushort TypeRequest, byte TypeArch);

        /// <summary>
        /// Returns bool here but ConnectionType in IProtocolTest, so a class implementing both
        /// needs an explicit implementation for one of them.
        /// </summary>
        bool ValidateDev();

        string BusStatus { get; set; }

        byte[] ReadSheetOffset(ushort i);

        bool WriteMassiveNotReopen(ushort mask_ns_out, byte[] value2, bool v);
    }
}
