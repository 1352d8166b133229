namespace SelbeMex.units
{
    /// <summary>
    /// Тексты записей архива НС. Канал (состояние) 0..5 - ТВ БД1/БД2: код события - номер бита
    /// слова НС (названия из SumNsTranslator); канал 6 - общие НС вычислителя.
    /// </summary>
    public class NSTarnslator
    {
        private SumNsTranslator Bits;

        public NSTarnslator()
        {
            Bits = new SumNsTranslator();
        }

        /// <summary>
        /// название канала: 0..2 - БД1 ТВ1..ТВ3, 3..5 - БД2 ТВ1..ТВ3, 6 - общие
        /// </summary>
        public static string GetChName(ushort state)
        {
            if (state < 3) return "БД1 ТВ" + (state + 1).ToString();
            if (state < 6) return "БД2 ТВ" + (state - 2).ToString();
            if (state == 6) return "Общие";
            return state.ToString();
        }

        public string GetNSName(ushort state, ushort Event)
        {
            if (state < 6)
                return Bits.GetNSName(Event);
            return "НС " + Event.ToString();
        }
    }
}
