/*
 * Holds one interval-archive record for one ТВ: time, db, scheme, formula number, two status
 * words, three times, heat and difference values, counters, and four channel arrays of three
 * floats. Every property except count raises a change notification through BaseModel. Both
 * constructors create the arrays, so the indexed accessors T1..V3 work at once. Those accessors
 * index whatever array is currently assigned. The copy constructor copies array contents instead
 * of sharing the arrays.
 */
using System;
using DalriLin.Common;

namespace SelbeMex.units
{
    /// <summary>
    /// Одна запись интервального архива (час/сутки/месяц) по одному ТВ:
    /// время, БД, схема, НС и значения по каналам P, T, M, V.
    /// </summary>
    public class Record : BaseModel
    {
        /// <summary>
        /// количество каналов ТВ (P, T, M, V)
        /// </summary>
        protected const int counttvik = 3;

        protected bool _isEmpty;

        /// <summary>
        /// A default record has all channel values at 0, shema 0, frt 1, isEmpty false and DT at
        /// DateTime.MinValue.
        /// </summary>
        public Record()
        {
            // Массивы по каналам ТВ создаются сразу: конвертеры и отчеты пишут в них по индексу.
            T = new float[counttvik];
            P = new float[counttvik];
            M = new float[counttvik];
            V = new float[counttvik];
            // frt starts at 1 rather than 0.
            shema = 0; frt = 1;
        }

        /// <summary>
        /// Копия записи: массивы копируются, а не разделяются с исходной записью
        /// </summary>
        public Record(Record _copy)
        {
            // Fresh arrays of counttvik length are made before copying. CopyTo throws if a source
            // array is longer than 3 or null, and leaves trailing zeros if it is shorter.
            T = new float[counttvik];
            P = new float[counttvik];
            M = new float[counttvik];
            V = new float[counttvik];
            // CopyTo writes into the backing arrays directly, so no notifications are raised for
            // the copied channel values.
            _copy.T.CopyTo(_T, 0);
            _copy.P.CopyTo(_P, 0);
            _copy.M.CopyTo(_M, 0);
            _copy.V.CopyTo(_V, 0);
            count = _copy.count;
            DT = _copy.DT;
            db = _copy.db;
            shema = _copy.shema;
            frt = _copy.frt;
            ns = _copy.ns;
            nstv = _copy.nstv;
            // Tnr, Tos and Tns are virtual. Writing to the backing fields skips any subclass
            // override of their setters, while reading through the getters uses any override.
            _Tnr = _copy.Tnr;
            _Tos = _copy.Tos;
            _Tns = _copy.Tns;
            Q = _copy.Q;
            Qc = _copy.Qc;
            // dM and cntdt also go straight to their backing fields and raise no notification; the
            // other values go through their setters.
            _dM = _copy.dM;
            dV = _copy.dV;
            dT = _copy.dT;
            _cntdt = _copy.cntdt;
            dmin = _copy.dmin;
            cntQ = _copy.cntQ;
            isEmpty = _copy.isEmpty;
        }

        /// <summary>
        /// количество каналов в схеме
        /// </summary>
        public int count { get; set; }

        public bool isEmpty
        {
            get { return _isEmpty; }
            set { _isEmpty = value; OnPropertyChanged(() => isEmpty); }
        }

        protected DateTime _DT;
        public DateTime DT
        {
            get { return _DT; }
            set { _DT = value; OnPropertyChanged(() => DT); }
        }

        protected int _db;
        public int db
        {
            get { return _db; }
            set { _db = value; OnPropertyChanged(() => db); }
        }

        protected int _shema;
        public int shema
        {
            get { return _shema; }
            set { _shema = value; OnPropertyChanged(() => shema); }
        }

        protected int _frt;
        public int frt
        {
            get { return _frt; }
            set { _frt = value; OnPropertyChanged(() => frt); }
        }

        #region НС
        protected uint _ns;
        /// <summary>
        /// слово НС вычислителя
        /// </summary>
        public uint ns
        {
            get { return _ns; }
            set { _ns = value; OnPropertyChanged(() => ns); }
        }

        protected uint _nstv;
        /// <summary>
        /// слово НС ТВ
        /// </summary>
        public uint nstv
        {
            get { return _nstv; }
            set { _nstv = value; OnPropertyChanged(() => nstv); }
        }
        #endregion

        #region Времена
        protected uint _Tnr;
        public virtual uint Tnr
        {
            get { return _Tnr; }
            set { _Tnr = value; OnPropertyChanged(() => Tnr); }
        }
        protected uint _Tos;
        public virtual uint Tos
        {
            get { return _Tos; }
            set { _Tos = value; OnPropertyChanged(() => Tos); }
        }
        protected uint _Tns;
        public virtual uint Tns
        {
            get { return _Tns; }
            set { _Tns = value; OnPropertyChanged(() => Tns); }
        }
        #endregion

        #region Тепло, разности
        protected float _Q;
        public float Q
        {
            get { return _Q; }
            set { _Q = value; OnPropertyChanged(() => Q); }
        }
        protected float _Qc;
        public float Qc
        {
            get { return _Qc; }
            set { _Qc = value; OnPropertyChanged(() => Qc); }
        }
        protected float _dM;
        public float dM
        {
            get { return _dM; }
            set { _dM = value; OnPropertyChanged(() => dM); }
        }
        protected float _dV;
        public float dV
        {
            get { return _dV; }
            set { _dV = value; OnPropertyChanged(() => dV); }
        }
        protected float _dT;
        /// <summary>
        /// разность температур T1-T2, -1 - нет значения
        /// </summary>
        public float dT
        {
            get { return _dT; }
            set { _dT = value; OnPropertyChanged(() => dT); }
        }
        #endregion

        #region Параметры ТВ (cnt_dt, dt_min, cnt_Q)
        protected int _cntdt;
        /// <summary>
        /// кол-во отклонений dt
        /// </summary>
        public int cntdt
        {
            get { return _cntdt; }
            set { _cntdt = value; OnPropertyChanged(() => cntdt); }
        }
        protected float _dmin;
        public float dmin
        {
            get { return _dmin; }
            set { _dmin = value; OnPropertyChanged(() => dmin); }
        }
        protected int _cntQ;
        public int cntQ
        {
            get { return _cntQ; }
            set { _cntQ = value; OnPropertyChanged(() => cntQ); }
        }
        #endregion

        #region Каналы
        /// <summary>
        /// The setter replaces the array reference without checking its length. An array shorter
        /// than 3 makes T3 throw, and null makes T1..T3 throw.
        /// </summary>
        private float[] _T;
        public float[] T
        {
            get { return _T; }
            set { _T = value; OnPropertyChanged(() => T); }
        }
        /// <summary>
        /// T1..T3 write into the current array elements. Setting T1 notifies only T1, not T, and
        /// replacing the array through T notifies only T, not T1..T3.
        /// </summary>
        public float T1 { get { return T[0]; } set { T[0] = value; OnPropertyChanged(() => T1); } }
        public float T2 { get { return T[1]; } set { T[1] = value; OnPropertyChanged(() => T2); } }
        public float T3 { get { return T[2]; } set { T[2] = value; OnPropertyChanged(() => T3); } }

        private float[] _P;
        /// <summary>
        /// Same rules as T: both constructors create this array, the copy constructor copies its
        /// contents, and P1..P3 index it directly.
        /// </summary>
        public float[] P
        {
            get { return _P; }
            set { _P = value; OnPropertyChanged(() => P); }
        }
        public float P1 { get { return P[0]; } set { P[0] = value; OnPropertyChanged(() => P1); } }
        public float P2 { get { return P[1]; } set { P[1] = value; OnPropertyChanged(() => P2); } }
        public float P3 { get { return P[2]; } set { P[2] = value; OnPropertyChanged(() => P3); } }

        private float[] _M;
        /// <summary>
        /// Same rules as T for the mass channel array and M1..M3.
        /// </summary>
        public float[] M
        {
            get { return _M; }
            set { _M = value; OnPropertyChanged(() => M); }
        }
        public float M1 { get { return M[0]; } set { M[0] = value; OnPropertyChanged(() => M1); } }
        public float M2 { get { return M[1]; } set { M[1] = value; OnPropertyChanged(() => M2); } }
        public float M3 { get { return M[2]; } set { M[2] = value; OnPropertyChanged(() => M3); } }

        private float[] _V;
        /// <summary>
        /// Same rules as T for the volume channel array and V1..V3.
        /// </summary>
        public float[] V
        {
            get { return _V; }
            set { _V = value; OnPropertyChanged(() => V); }
        }
        public float V1 { get { return V[0]; } set { V[0] = value; OnPropertyChanged(() => V1); } }
        public float V2 { get { return V[1]; } set { V[1] = value; OnPropertyChanged(() => V2); } }
        public float V3 { get { return V[2]; } set { V[2] = value; OnPropertyChanged(() => V3); } }
        #endregion
    }
}
