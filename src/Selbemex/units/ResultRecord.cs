/*
 * Holds one result record as a set of change-notifying properties: a timestamp, the integers db,
 * shema and frt, unsigned T values, the doubles Q and Qc, and two three-element arrays M and V
 * exposed both whole and per element. A new record starts with every M and V entry at -1.0, shema
 * 0 and frt 1. The copy constructor produces a duplicate whose arrays are not shared with the
 * source.
 */
using System;
using System.Collections.Generic;
using DalriLin.Common;
using Termostat.Common.Interfaces;

namespace SelbeMex.units
{
    
    public class ResultRecord:BaseModel
    {                
        protected const int counttvik = 3;       
        protected const double _convertQpartam = 0.23884600400924683;
        protected bool _isEmpty;
        /// <summary>
        /// count is a plain auto-property and raises no change notification, unlike the other
        /// public members.
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// M1 to M3 and V1 to V3 index straight into these arrays, so a shorter array later
        /// assigned through M or V makes them throw IndexOutOfRangeException.
        /// </summary>
        public ResultRecord()
        {
            M = new double[3];V = new double[3];
            for (int qq = 0; qq < 3; qq++) { M[qq] = -1.0; V[qq] = -1.0; }
            shema = 0;frt = 1;            
        }

        public bool isEmpty
        {
            get 
            {
                return _isEmpty;
            }
            set
            {
                _isEmpty = value;
                OnPropertyChanged(() => isEmpty);
            }
        }

        /// <summary>
        /// Allocates new arrays and fills them with CopyTo, so editing the copy's M or V leaves the
        /// source untouched. CopyTo throws ArgumentException if a source array has more than three
        /// entries. The timestamp is rebuilt from its parts, which drops fractional seconds and
        /// resets DateTimeKind to Unspecified.
        /// </summary>
        public ResultRecord(ResultRecord _copy)
        {
            M = new double[3]; V = new double[3];
            _copy.M.CopyTo(_M, 0);
            _copy.V.CopyTo(_V, 0);
            count = _copy.count;
            db = _copy.db;
            shema = _copy.shema;
            frt = _copy.frt;
            Tnr = _copy.Tnr;
            Tos = _copy.Tos;
            Tns = _copy.Tns;
            Tfun = _copy.Tfun;
            Tmin = _copy.Tmin;
            Tmax = _copy.Tmax;
            Tdt = _copy.Tdt;
            Tpwr = _copy.Tpwr;
            Q = _copy.Q;
            Qc = _copy.Qc;
            isEmpty = _copy.isEmpty;
            DT = new DateTime(_copy.DT.Year, _copy.DT.Month, _copy.DT.Day, _copy.DT.Hour, _copy.DT.Minute, _copy.DT.Second);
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

        protected uint _Tnr;
        /// <summary>
        /// The T properties, Q and Qc are virtual, so a derived class can replace their getters and
        /// setters; here each one just stores the value and notifies.
        /// </summary>
        public virtual uint Tnr
        {
            get { return _Tnr; }
            set { _Tnr = value; OnPropertyChanged(() => Tnr); }
        }
        protected uint _Tfun;
        public virtual uint Tfun
        {
            get { return _Tfun; }
            set { _Tfun = value; OnPropertyChanged(() => Tfun); }
        }
        protected uint _Tmin;
        public virtual uint Tmin
        {
            get { return _Tmin; }
            set { _Tmin = value; OnPropertyChanged(() => Tmin); }
        }
        protected uint _Tmax;
        public virtual uint Tmax
        {
            get { return _Tmax; }
            set { _Tmax = value; OnPropertyChanged(() => Tmax); }
        }
        protected uint _Tdt;
        public virtual uint Tdt
        {
            get { return _Tdt; }
            set { _Tdt = value; OnPropertyChanged(() => Tdt); }
        }
        protected uint _Tpwr;
        public virtual uint Tpwr
        {
            get { return _Tpwr; }
            set { _Tpwr = value; OnPropertyChanged(() => Tpwr); }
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
            get
            {
                return _Tns;
            }
            set
            {
                _Tns = value;
                OnPropertyChanged(() => Tns);
            }
        }

        protected double _Q;

        public virtual double Q 
        { 
            get { return _Q; } 
            set { _Q = value; OnPropertyChanged(() => Q); }
        }

        protected double _Qc;
        public virtual double Qc
        {
            get
            {
                return _Qc;
            }
            set
            {
                _Qc = value;
                OnPropertyChanged(() => Qc);
            }
        }

        /// <summary>
        /// Replacing the whole array notifies M only; bindings on M1 to M3 are not told that their
        /// values changed.
        /// </summary>
        private double[] _M;
        public double[] M
        {
            get
            {
                return _M;
            }
            set
            {
                _M = value;
                OnPropertyChanged(() => M);
            }
        }


        /// <summary>
        /// M1 to M3 write into the current M array and notify only their own name, so a view bound
        /// to M does not see the change; writing M[0] directly notifies nobody.
        /// </summary>
        public double M1 
        { 
            get 
            { 
                return M[0]; 
            } 
            set 
            { 
                M[0] = value; 
                OnPropertyChanged(() => M1); 
            } 
        }
        
        public double M2 
        { 
            get 
            {
                return M[1]; 
            } 
            set 
            { 
                M[1] = value; 
                OnPropertyChanged(() => M2); 
            } 
        }
        
        public double M3 
        { 
            get 
            {
                return M[2]; 
            } 
            set 
            { 
                M[2] = value; 
                OnPropertyChanged(() => M3); 
            } 
        }

        private double[] _V;
        public double[] V
        {
            get
            {
                return _V;
            }
            set
            {
                _V = value;
                OnPropertyChanged(() => V);
            }
        }

        /// <summary>
        /// V1 to V3 follow the same rules for the V array as M1 to M3 do for M.
        /// </summary>
        public double V1 { get { return V[0]; } set { V[0] = value; OnPropertyChanged(() => V1); } }
        public double V2 { get { return V[1]; } set { V[1] = value; OnPropertyChanged(() => V2); } }
        public double V3 { get { return V[2]; } set { V[2] = value; OnPropertyChanged(() => V3); } }

    }
}
