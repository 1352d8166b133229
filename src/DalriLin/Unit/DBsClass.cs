/*
 * Plain data holders for device settings: a numbered database entry with fixed-size slots for
 * lTVSetttings and lIKSettings, a pairing of a database number with a TV number, and a flat bag of
 * system-wide device values. Nothing here reads or links other members; callers fill the
 * properties.
 */
using System;

namespace DalriLin.Unit
{
    public class lDBSettings
    {
        public int num { get; set; }
        /// <summary>
        /// Leaves num at 0, gives lTVs 3 slots and lIKs 5 slots, each null until a caller assigns
        /// an element.
        /// </summary>
        public lDBSettings()
        {
            lTVs = new DalriLin.Unit.lTVSetttings[3];
            lIKs = new DalriLin.Unit.lIKSettings[5];
        }
        /// <summary>
        /// Allocates the same array sizes as the parameterless constructor, with num taken from the
        /// argument.
        /// </summary>
        public lDBSettings(int _num)
        {
            num = _num;
            lTVs = new DalriLin.Unit.lTVSetttings[3];
            lIKs = new DalriLin.Unit.lIKSettings[5];
        }
        /// <summary>
        /// The public setters can swap in an array of any length or null, so the 3 and 5 sizes hold
        /// only until then.
        /// </summary>
        public lTVSetttings[] lTVs { get; set; }
        public lIKSettings[] lIKs { get; set; }
    }

    public class DBTV
    {
        public int DB_num { get; set; }
        public int TV_num { get; set; }
        public DBTV() { }
    }

    public class DevSystemSettings
    {
        public UInt32 passwd { get; set; }
        public String SerNum { get; set; }
        public int Address { get; set; }
        public int BaudRate { get; set; }
        public UInt32 UnitOfMeasure { get; set; }
        public int ReportingDay { get; set; }
        public UInt32 OrganizationID { get; set; }
        public UInt32 DogovorID { get; set; }
        public Boolean NeedClockBrek { get; set; }
        public UInt32 mask_ns_out1i { get; set; }
        public UInt32 mask_ns_out2i { get; set; }
        public UInt32 mask_ns_out3i { get; set; }
        public UInt32 CurrentDB { get; set; }
        public UInt32 Type_Rep { get; set; }
        public UInt32 Type_DB { get; set; }
        public UInt32 iDB1Datetime { get; set; }
        public DateTime DB1Datetime { get; set; }
        public UInt32 iDB2Datetime { get; set; }
        public DateTime DB2Datetime { get; set; }
        public DateTime CurrentDtime { get; set; }
        public UInt32 Type_TC { get; set; }
        public UInt32 Type_IN { get; set; }
        public UInt32 Tpod_IN { get; set; }
        public UInt32 Level_IN { get; set; }
        public String CRC { get; set; }
        public byte[] CRC1 { get; set; }
        public String CRC_2 { get; set; }
        public DevSystemSettings() { }
    }

}
