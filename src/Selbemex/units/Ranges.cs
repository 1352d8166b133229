using System;

namespace SelbeMex.units
{
    /// <summary>
    /// диапазон индексов записей (включительно)
    /// </summary>
    public class Ranges
    {
        public int Begin { get; set; }
        public int End { get; set; }
    }

    /// <summary>
    /// диапазон дат записей (включительно)
    /// </summary>
    public class DTRanges
    {
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
    }
}
