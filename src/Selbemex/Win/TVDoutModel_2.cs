using DalriLin.Common;

namespace SelbeMex.Win
{
    /// <summary>
    /// Модель окна НС дискретного выхода текущих значений: uNSd - действующие НС,
    /// uNSd_1 - маска НС дискретного выхода ТВ. Только просмотр.
    /// </summary>
    public class TVDoutModel_2 : BaseModel
    {
        public const int BitCount = 10;

        public TVDoutModel_2(uint __unsd, uint __unsd_1)
        {
            uNSd = __unsd;
            uNSd_1 = __unsd_1;
        }

        public uint uNSd { get; private set; }
        public uint uNSd_1 { get; private set; }

        public string suNSd { get { return BConverter.GetbitList(uNSd, BitCount); } }
        public string suNSd_1 { get { return BConverter.GetbitList(uNSd_1, BitCount); } }
        /// <summary>
        /// НС, которые включают дискретный выход (есть и в uNSd, и в маске)
        /// </summary>
        public string sActive { get { return BConverter.GetbitList(uNSd & uNSd_1, BitCount); } }
        public bool IsActive { get { return (uNSd & uNSd_1) != 0; } }
    }
}
