/*
 * Holds one snapshot of a unit's current readings and turns it into display strings for a table
 * row. The readings are the per-channel P, t, Gv and Gm arrays, dt, ef and the fault words. The
 * scheme field count decides which channel strings appear, and isMKS switches how pressure is
 * shown. A few setters raise change notifications for derived strings that the plain
 * auto-properties do not raise. The copy constructors produce an independent snapshot, so one
 * record can be shown with another pressure mode without touching the source.
 */
using System;
using DalriLin.Common;

namespace SelbeMex.units
{
    /// <summary>
    /// Текущие значения одного ТВ: время, P, t, Gv, Gm по каналам, dt, ef, слова НС
    /// (NS, NSc) и НС дискретного выхода (uNSd с маской uNSd_1).
    /// Заполняется FileWorkProtocol.ConvertarrattoCurrent и драйвером (GetCurValue).
    /// </summary>
    public class curRecord : BaseModel
    {
        /// <summary>
        /// Pressure divisor used by getP when isMKS is set; for example a stored 0.5 is shown as
        /// 0.5 / 0.0980665 = 5.0986, printed "5.099" with F3.
        /// </summary>
        private const float _convertPpartam = 0.0980665F;
        /// <summary>
        /// Length of every channel array; the sX1..sX3 getters read indices 0 to 2, so this must
        /// stay at least 3.
        /// </summary>
        protected const int counttvik = 3;

        public curRecord()
        {
            P = new float[counttvik];
            t = new float[counttvik];
            Gv = new float[counttvik];
            Gm = new float[counttvik];
            // count stays 0 here, so every per-channel string is empty until count is set to the
            // scheme's channel number.
            frt = 1;
        }

        public curRecord(curRecord _copy)
        {
            // Cloning gives the copy its own channel arrays, so later writes to one record's
            // values do not show up in the other.
            P = (float[])_copy.P.Clone();
            t = (float[])_copy.t.Clone();
            Gv = (float[])_copy.Gv.Clone();
            Gm = (float[])_copy.Gm.Clone();
            DTime = _copy.DTime;
            shema = _copy.shema;
            frt = _copy.frt;
            count = _copy.count;
            bi = _copy.bi;
            cnt_Q = _copy.cnt_Q;
            cnt_dt = _copy.cnt_dt;
            dt_min = _copy.dt_min;
            NS = _copy.NS;
            NSc = _copy.NSc;
            dt = _copy.dt;
            ef = _copy.ef;
            uNSd = _copy.uNSd;
            uNSd_1 = _copy.uNSd_1;
            // Assigned through the property, so copying also raises PropertyChanged for isMKS, as
            // the DTime assignment above does for DTime.
            isMKS = _copy.isMKS;
        }

        public curRecord(curRecord _copy, bool ismks)
            : this(_copy)
        {
            // Runs after the full copy and overrides only the pressure display mode.
            isMKS = ismks;
        }

        #region Параметры схемы
        public int shema { get; set; }
        public int frt { get; set; }
        /// <summary>
        /// количество каналов по схеме
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// индекс первого значения ТВ в буфере текущих (в float)
        /// </summary>
        public int bi { get; set; }
        public int cnt_Q { get; set; }
        public int cnt_dt { get; set; }
        public int dt_min { get; set; }
        #endregion

        #region Значения
        private DateTime _DTime;
        public DateTime DTime
        {
            get { return _DTime; }
            set { _DTime = value; OnPropertyChanged(() => DTime); }
        }

        public float[] P { get; set; }
        public float[] t { get; set; }
        public float[] Gv { get; set; }
        public float[] Gm { get; set; }

        /// <summary>
        /// разность температур
        /// </summary>
        public float dt { get; set; }
        public float ef { get; set; }

        /// <summary>
        /// слово НС
        /// </summary>
        public uint NS { get; set; }
        public uint NSc { get; set; }

        /// <summary>
        /// НС, действующие на дискретный выход
        /// </summary>
        public uint uNSd { get; set; }

        /// <summary>
        /// маска НС дискретного выхода ТВ
        /// </summary>
        public uint uNSd_1 { get; set; }

        public void SetuNSd(uint value)
        {
            uNSd = value;
            OnPropertyChanged(() => uNSd);
            // sNSd is computed from uNSd and uNSd_1, so it has to be re-announced whenever either
            // changes; assigning those properties directly raises nothing.
            OnPropertyChanged(() => sNSd);
        }

        public void setValueUNSd_1(uint value)
        {
            uNSd_1 = value;
            OnPropertyChanged(() => uNSd_1);
            OnPropertyChanged(() => sNSd);
        }
        #endregion

        #region МКС
        private bool _isMKS;
        public bool isMKS
        {
            get { return _isMKS; }
            set { _isMKS = value; OnPropertyChanged(() => isMKS); }
        }

        public void SetIsMKS(bool ismks)
        {
            isMKS = ismks;
        }

        /// <summary>
        /// The isMKS setter announces only isMKS itself; the sP1..sP3 texts depend on it and
        /// refresh in a bound view only after this is called.
        /// </summary>
        public void OnisMKSUpdate()
        {
            OnPropertyChanged(() => sP1);
            OnPropertyChanged(() => sP2);
            OnPropertyChanged(() => sP3);
        }
        #endregion

        #region Строки для таблицы
        private string getv(float[] a, int i, string f)
        {
            // Channels at or beyond count give an empty cell; with count 2, for example, the third
            // column is blank.
            if (i >= count) return "";
            return a[i].ToString(f, _provider);
        }
        private string getP(int i)
        {
            if (i >= count) return "";
            // A negative pressure is shown as a dash placeholder, checked before any unit
            // conversion.
            if (P[i] < 0.0f) return " --- ";
            return (isMKS ? P[i] / _convertPpartam : P[i]).ToString("F3", _provider);
        }
        /// <summary>
        /// No format provider is passed, so the time separator comes from the current culture.
        /// </summary>
        public string sDTime { get { return DTime.ToString("dd.MM.yyyy HH:mm:ss"); } }
        public string sP1 { get { return getP(0); } }
        public string sP2 { get { return getP(1); } }
        public string sP3 { get { return getP(2); } }
        public string st1 { get { return getv(t, 0, "F2"); } }
        public string st2 { get { return getv(t, 1, "F2"); } }
        public string st3 { get { return getv(t, 2, "F2"); } }
        public string sGv1 { get { return getv(Gv, 0, "F3"); } }
        public string sGv2 { get { return getv(Gv, 1, "F3"); } }
        public string sGv3 { get { return getv(Gv, 2, "F3"); } }
        public string sGm1 { get { return getv(Gm, 0, "F3"); } }
        public string sGm2 { get { return getv(Gm, 1, "F3"); } }
        public string sGm3 { get { return getv(Gm, 2, "F3"); } }
        /// <summary>
        /// dt and ef are not gated by count and are always formatted.
        /// </summary>
        public string sdt { get { return dt.ToString("F2", _provider); } }
        public string sef { get { return ef.ToString("F3", _provider); } }
        /// <summary>
        /// "!" - есть НС
        /// </summary>
        public string SNS { get { return NS != 0 ? "!" : ""; } }
        /// <summary>
        /// "!" - есть НС, действующие на дискретный выход по маске
        /// </summary>
        public string sNSd { get { return (uNSd & uNSd_1) != 0 ? "!" : ""; } }
        #endregion
    }
}
