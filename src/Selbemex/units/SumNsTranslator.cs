using System.Collections.Generic;

namespace SelbeMex.units
{
    /// <summary>
    /// Названия битов суммарных слов НС записи: слово НС вычислителя (ns / NS текущих)
    /// и слово НС ТВ (nstv). Номера битов - те же, что разбирает RecordEx.
    /// </summary>
    public class SumNsTranslator
    {
        /// <summary>
        /// биты слова НС вычислителя
        /// </summary>
        public Dictionary<int, string> NSNames { get; private set; }

        /// <summary>
        /// биты слова НС ТВ
        /// </summary>
        public Dictionary<int, string> NSTVNames { get; private set; }

        public SumNsTranslator()
        {
            NSNames = new Dictionary<int, string>();
            NSTVNames = new Dictionary<int, string>();
            for (int i = 0; i < 3; i++)
            {
                string n = (i + 1).ToString();
                NSNames.Add(i, "НС по давлению P" + n);
                NSNames.Add(4 + i, "НС по расходу V" + n + " (бит " + (4 + i).ToString() + ")");
                NSNames.Add(8 + i, "НС по расходу V" + n + " (бит " + (8 + i).ToString() + ")");
                NSNames.Add(12 + i, "НС по температуре t" + n);
                NSNames.Add(16 + i, "НС по расходу V" + n + " (бит " + (16 + i).ToString() + ")");
                NSNames.Add(24 + i, "НС по расходу V" + n + " (бит " + (24 + i).ToString() + ")");
                NSNames.Add(28 + i, "НС по расходу V" + n + " (бит " + (28 + i).ToString() + ")");

                NSTVNames.Add(4 + i, "V" + n + " больше верхней границы");
                NSTVNames.Add(8 + i, "V" + n + " меньше нижней границы");
            }
            NSNames.Add(20, "НС по разности температур dt");

            NSTVNames.Add(0, "НС по теплу Q");
            NSTVNames.Add(1, "НС по теплу Qc");
            NSTVNames.Add(2, "НС по разности масс dM");
        }

        /// <summary>
        /// название бита слова НС; неизвестный бит - его номер
        /// </summary>
        public string GetNSName(int bit)
        {
            string s;
            if (NSNames.TryGetValue(bit, out s)) return s;
            return "НС бит " + bit.ToString();
        }

        /// <summary>
        /// название бита слова НС ТВ; неизвестный бит - его номер
        /// </summary>
        public string GetNSTVName(int bit)
        {
            string s;
            if (NSTVNames.TryGetValue(bit, out s)) return s;
            return "НС ТВ бит " + bit.ToString();
        }

        /// <summary>
        /// названия всех установленных битов обоих слов, по порядку битов
        /// </summary>
        public List<string> Translate(uint ns, uint nstv)
        {
            List<string> res = new List<string>();
            for (int i = 0; i < 32; i++)
                if (((ns >> i) & 1) == 1) res.Add(GetNSName(i));
            for (int i = 0; i < 32; i++)
                if (((nstv >> i) & 1) == 1) res.Add(GetNSTVName(i));
            return res;
        }
    }
}
