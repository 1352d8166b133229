/*
 * Declares shared contracts for settings, error reporting and messages, plus enums for archive
 * kinds, connection kinds, log and message levels and work steps. IAppContext ties together one
 * settings store, one error reporter and one message sink. Settings are held as a two-level map of
 * string values, which typed getters convert on read.
 */
using System.Collections.Concurrent;

namespace Termostat.Common.Interfaces
{
    public enum ArchType
    {
        AdmArhiv,
        HourArhiv,
        DayArhiv,
        MonthArhiv,
        ResultArhiv,
        HsArhiv
    }

    /// <summary>
    /// The two negative members mark no connection. DevV1 is 0 and so is the default of an unset
    /// field. DevV2, FileV1 and FileV2 are the single bits 0x10, 0x100 and 0x1000, though the enum
    /// has no Flags attribute.
    /// </summary>
    public enum ConnectionType
    {
        noConnect = -1,
        noConnect_ = -2,
        DevV1 = 0,
        DevV2 = 0x10,
        FileV1 = 0x100,
        FileV2 = 0x1000
    }

    public interface IAppContext
    {
        IUniversalSettings iuniversalSettings { get; set; }

        IErrorReport _ErrorReporter { get; set; }

        IsysMsg _sysMsg { get; set; }
    }

    /// <summary>
    /// Its three ReportMsg overloads have the same signatures as IsysMsg's, so one class can
    /// implement both interfaces with a single set of methods.
    /// </summary>
    public interface IErrorReport
    {
        long logsize { get; set; }

        LogType logType { get; set; }

        bool PackFile(string headerFile, string destFile);

        bool ReportMsg(string text, string header, MsgType type);

        bool ReportMsg(string text, MsgType type);

        bool ReportMsg(string text, string header, MsgType Type, string dest);

        bool Report(string text, string header, MsgType type);

        bool Report(string text, MsgType type);

        bool Report(string text, string header, MsgType Type, string dest);
    }

    /// <summary>
    /// The load operations come in pairs that differ only by letter case: Loadall and Loadsection
    /// return the loaded IUniversalSettings, while LoadAll and LoadSection return a bool.
    /// </summary>
    public interface ISettings
    {
        IUniversalSettings Base { get; set; }

        IUniversalSettings Loadall();

        bool LoadAll();

        IUniversalSettings Loadsection(string Key);

        bool LoadSection(string Key);

        IUniversalSettings Loadsection(string Key, object param);

        bool LoadSection(string Key, object param);

        /// <summary>
        /// One overload saves a given dictionary; the parameterless one has no such argument.
        /// </summary>
        bool Save(IUniversalSettings _BaseDictionary);

        bool Save();

        bool SaveSection(IUniversalSettings _BaseDictionary, string Key, object param);

        bool SaveSection(string Key, object param);
    }

    public interface IUniversalSettings
    {
        /// <summary>
        /// The outer key selects an inner dictionary, and the inner key maps to a string value;
        /// both levels are concurrent collections, so several threads may read and update them.
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<string, string>> Base { get; set; }

        bool IsNull();

        bool IsNullSection(string key);

        string Getbykey(string _key0, string _key1);

        bool setbykeyinsection(string _section, string _key, string value);

        bool Setbykey(string _section, string _key, string value);

        bool DelElement(string _section, string _key);

        bool ClearSection(string key);

        bool ClearAll();

        /// <summary>
        /// Every stored value is a string, so these getters convert text. Float, double, int and
        /// bool each have a plain and an Ex variant with the same parameters; long has only the Ex
        /// one.
        /// </summary>
        long GetLongExFromSettings(string p1, string p2);

        float GetFloatFromSettings(string _section, string _Name);

        float GetFloatExFromSettings(string _section, string _Name);

        double GetDoubleFromSettings(string _section, string _Name);

        double GetDoubleExFromSettings(string _section, string _Name);

        int GetIntFromSettings(string _section, string _Name);

        int GetIntExFromSettings(string _section, string _Name);

        bool GetBoolFromSettings(string _section, string _Name);

        bool GetBoolExFromSettings(string _section, string _Name);
    }

    public interface IsysMsg
    {
        bool ReportMsg(string text, string header, MsgType type);

        bool ReportMsg(string text, MsgType type);

        bool ReportMsg(string text, string header, MsgType Type, string dest);
    }

    public enum LogType
    {
        Error,
        Warning,
        Info,
        noLog
    }

    public enum MsgType
    {
        Error,
        Warning,
        Info,
        Question,
        ASK,
        ExtendedAsk,
        Null
    }

    /// <summary>
    /// Every value is explicit, and 0 through 80 each appear once, so a new member given a used
    /// number would alias an existing one.
    /// </summary>
    public enum WorkProc_Type
    {
        Copy_To = 0,
        ReadHourArhiv = 1,
        ReadDayArhiv = 2,
        ReadMonthArhiv = 3,
        ReadResultArhiv = 4,
        NSArchiv = 5,
        /// <summary>
        /// Declared out of numeric order, but its explicit 70 keeps it unique; position has no
        /// effect.
        /// </summary>
        DevReadNS = 70,
        AdmEventsArchiv = 6,
        SysSettigs = 7,
        DB1Settins = 8,
        DB2Settins = 9,
        GetDB1Settins = 10,
        SettingsLoad = 11,
        GetDB2Settins = 12,
        HourCopy_To = 13,
        DayCopy_To = 14,
        MonthCopy_To = 15,
        ResCopy_To = 16,
        NSCopy_To = 17,
        JASCopy_To = 18,
        GetCurTime = 19,
        ReadHourArhivFromDev = 20,
        ReadMonthArhivFromDev = 21,
        ReadDayArhivFromDev = 22,
        ReadResultArhivFromDev = 23,
        ReadNSArhivFromDev = 24,
        ReadJASArhivFromDev = 25,
        SyncCurTime = 26,
        SaveToFile = 27,
        SetCurTime = 28,
        /// <summary>
        /// Digits in the CMD names do not match their values; for example, CMD2 is 29 and CMD60 is
        /// 56.
        /// </summary>
        CMD2 = 29,
        GetFlag = 30,
        GetCurValue = 31,
        SaveToDev = 32,
        CurMode = 33,
        SetConnectParamToDev = 34,
        GetID_Info = 35,
        CMD21 = 36,
        LoadDefaultSettings = 37,
        DevReadWithBorderNS = 38,
        ReadNSDevRange = 39,
        DevReadJAS = 40,
        DevReadWithBorderJAS = 41,
        ReadJASDevRange = 42,
        ReadHourDevRange = 43,
        DevReadWithBorderHour = 44,
        DevReadHour = 45,
        FileReadNS = 46,
        FileReadWithBorderNS = 47,
        ReadNSFileRange = 48,
        FileReadJAS = 49,
        FileReadWithBorderJAS = 50,
        ReadFileDevRange = 51,
        ReadJASFileRange = 52,
        FileReadHour = 53,
        FileReadWithBorderHour = 54,
        ReadHourFileRange = 55,
        CMD60 = 56,
        CMD61 = 57,
        GetRCurValue = 58,
        GetFCurValue = 59,
        CMD17 = 60,
        CMD18 = 61,
        CMD22 = 62,
        GetCalibratePoint = 63,
        CreateParam = 64,
        SysSettigs_tmp = 65,
        CMD66 = 66,
        CMD2_ext = 67,
        CMD20 = 68,
        TimePress = 69,
        NSArchivRange = 71,
        ReadDayDevRange = 72,
        ReadMonthDevRange = 73,
        GetCurrentResValue = 74,
        CMD2_ = 75,
        GetFlag_ = 76,
        SetConnectParamToDev_ = 77,
        LoadDefaultSettings_2 = 78,
        GetDBFlag = 79,
        BIN = 80
    }
}
