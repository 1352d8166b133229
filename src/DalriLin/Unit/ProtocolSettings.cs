/*
 * Plain settings containers with no logic of their own. An lDBSettings_print object identified by
 * num holds fixed-size arrays of three lTVSetttings_print records and five lIKSettings records.
 * Each lTVSetttings_print can also carry its own lIKSettings array. lIKSettings also stores tvnum,
 * so it can be linked to an lTVSetttings_print by number as well as by nesting.
 */
namespace DalriLin.Unit
{
    public class lDBSettings_print
    {
        public int num { get; set; }


        /// <summary>
        /// Both constructors size lTVs to 3 and lIKs to 5, but every slot starts null, so callers
        /// must fill an element before reading its members.
        /// </summary>
        public lDBSettings_print()
        {
            lTVs = new lTVSetttings_print[3];
            lIKs = new lIKSettings[5];
        }
        /// <summary>
        /// Matches the parameterless constructor apart from setting num, which otherwise stays 0.
        /// </summary>
        public lDBSettings_print(int _num)
        {
            num= _num;
            lTVs = new lTVSetttings_print[3];
            lIKs = new lIKSettings[5];
        }
        
        /// <summary>
        /// The public setters accept any array, so assigning lTVs or lIKs can replace the lengths
        /// set by the constructors.
        /// </summary>
        public lTVSetttings_print[] lTVs { get; set; }

        public lIKSettings[] lIKs { get; set; }

    }
    public class lIKSettings
    {
        public int num { get; set; }
        public int tvnum { get; set; }
        public uint type_pp { get; set; }
        public uint class_pp { get; set; }
        public float ves { get; set; }
        public float Gmin { get; set; }
        public float Gmax { get; set; }
        public uint cnt_V { get; set; }
        public float Vmax { get; set; }
        public float Vmin { get; set; }
        public float Vdog { get; set; }
        public uint Totc { get; set; }
        public float t { get; set; }
        public float Pdog { get; set; }
        public uint activ_p { get; set; }
        public float Pmax { get; set; }
        public uint cnt_rev { get; set; }
        public uint pwr_pp { get; set; }
    }
    /// <summary>
    /// Has the same fields as lTVSetttings_print except tvnum and the nested TVIKs array.
    /// </summary>
    public class lTVSetttings
    {
        public int num { get; set; }
        public uint SI { get; set; }
        public uint frt { get; set; }
        public uint cnt_t { get; set; }
        public uint cnt_dt { get; set; }
        public uint cnt_Q { get; set; }
        public uint cnt_dM { get; set; }
        public float dMmax { get; set; }
        public float t_dogh { get; set; }
        public float p_dogh { get; set; }
        public float dt_min { get; set; }
    }
    public class lTVSetttings_print
    {
        /// <summary>
        /// Nothing here allocates TVIKs, so it stays null until a caller assigns it.
        /// </summary>
        public lIKSettings[] TVIKs { get; set; }
        public int tvnum { get; set; }
        public int num { get; set; }
        public uint SI { get; set; }
        public uint frt { get; set; }
        public uint cnt_t { get; set; }
        public uint cnt_dt { get; set; }
        public uint cnt_Q { get; set; }
        public uint cnt_dM { get; set; }
        public float dMmax { get; set; }
        public float t_dogh { get; set; }
        public float p_dogh { get; set; }
        public float dt_min { get; set; }
    }
}
