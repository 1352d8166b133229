/*
 * Plain holder with a settable double value and a settable int value.
 */
using Termostat.units;

namespace DalriLin.Unit
{
    public class arhparam
    {
        public double cur { get; set; }
        public int icur { get; set; }
        public arhparam()
        { }
    }
}
