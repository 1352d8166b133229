/*
 * Holds one show-or-hide flag for each of 26 table columns in flagsarray, indexed by the constants
 * DToffset through _Qc, and exposes each flag as a bool property that raises a change notification
 * on set. The (shema, frt) constructor picks a mask table by AppContext.TreeCode and fills the T,
 * P and dt range and the V, M and Q range from the TF tables. The constructors leave columns 0 to
 * 8 visible. setTPVMflag can later switch parts of the T, P, V and M groups back on.
 */
using System;
using System.Collections.Generic;
using SelbeMex.Common.Shem_TREE;
using DalriLin.Common;
using Termostat.units;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.units
{
	public class VisibilityRecord : BaseModel
	{
		/// <summary>
		/// Because _Qc is 25 and the loop runs while i &lt;= _Qc, the list gets 26 entries, all
		/// true.
		/// </summary>
		public VisibilityRecord()
		{
			flagsarray = new List<bool>();
			for (int i = 0; i <= _Qc; ++i)
			{
				flagsarray.Add(true);
			}
		}

		/// <summary>
		/// Rebuilds the list as all true, then copies masks in which a cell equal to 1 means
		/// visible and any other value means hidden. Seven tmpTP cells fill indices 9 to 15 (T1 to
		/// dt), and _T2, that is 10, tmpVMQ cells fill indices 16 to 25 (V1 to Qc). For shema 3 and
		/// frt 2 the cells read are tmpTP[2, i] and tmpVMQ[2, 1, i]; shema 0 reads row _V1, index
		/// 16, and frt slot 0.
		/// </summary>
		void setvalueVRecord(int shema, int frt)
		{
			flagsarray = new List<bool>();
			for (int i = 0; i <= _Qc; ++i)
			{
				flagsarray.Add(true);
			}
			// The tables come from the shared AppContext singleton, so its TF must be set before a
			// record is built for a scheme.
			var TF = Singleton<AppContext>.Instance.TF;

			for (int i = 0; i < 7; ++i)
			{
				if (shema == 0) flagsarray[i + _T1] = (TF.tmpTP[_V1, i] == 1 ? (true) : (false));
				else
					flagsarray[i + _T1] = (TF.tmpTP[shema - 1, i] == 1 ? (true) : (false));
			}
			for (int i = 0; i < _T2; ++i)
			{
				if (shema == 0) flagsarray[i + _V1] = (TF.tmpVMQ[_V1, 0,i ] == 1 ? (true) : (false));
				else
					flagsarray[i + _V1] = (TF.tmpVMQ[shema - 1, frt-1, i] == 1 ? (true) : (false));
			}
		}
		/// <summary>
		/// Works like setvalueVRecord, except that the V to Qc range comes from tmpVMQ_2.
		/// </summary>
		void setvalueVRecord_2(int shema, int frt)
		{
			flagsarray = new List<bool>();
			for (int i = 0; i <= _Qc; ++i)
			{
				flagsarray.Add(true);
			}
			var TF = Singleton<AppContext>.Instance.TF;

			for (int i = 0; i < 7; ++i)
			{
				if (shema == 0) flagsarray[i + _T1] = (TF.tmpTP[_V1, i] == 1 ? (true) : (false));
				else
					flagsarray[i + _T1] = (TF.tmpTP[shema - 1, i] == 1 ? (true) : (false));
			}
			for (int i = 0; i < _T2; ++i)
			{
				if (shema == 0) flagsarray[i + _V1] = (TF.tmpVMQ_2[_V1, 0, i] == 1 ? (true) : (false));
				else
					flagsarray[i + _V1] = (TF.tmpVMQ_2[shema - 1, frt - 1, i] == 1 ? (true) : (false));
			}
		}
		/// <summary>
		/// TreeCode values -2, 16 and 4096 select the tmpVMQ_2 masks; -1, 0, 256 and any unlisted
		/// code use tmpVMQ.
		/// </summary>
		public VisibilityRecord(int shema, int frt)
		{
			int tc = Singleton<AppContext>.Instance.TreeCode;
			switch(tc)
				{
				case -1:
				case 0:
				case 256:
					{
						setvalueVRecord(shema, frt);//старые режимы схемы
					}
					;break;
				case -2:
				case 16:
				case 4096:
					{
						setvalueVRecord_2(shema, frt);//новые режимы схемы
					}
					;break;
				default:
					{
						setvalueVRecord(shema, frt);//старые режимы схемы
					}
					;break;
			}
		}

		/// <summary>
		/// For each i below count, sets the i-th flag of the T, P, V and M groups. Count 3 enables
		/// T1 to T3, P1 to P3, V1 to V3 and M1 to M3. Count 4 also reaches P1, dt, dV and dM, and
		/// any count above 6 indexes past the 26 entries and throws.
		/// </summary>
		public void setTPVMflag(int count)
		{
			for (int i = 0; i < count; i++)
			{
				flagsarray[i + _T1] = true;								
				flagsarray[i + _P1] = true;
				flagsarray[i + _V1] = true;							
				flagsarray[i + _M1] = true;
			}

		}


		/// <summary>
		/// Columns in a group sit next to each other, so code adds an offset to a group's first
		/// index, as in _T1 + i and _V1 + i.
		/// </summary>
		public const int DToffset = 0;
		public const int _db = 1;
		public const int _shema = 2;
		public const int _frt = 3;
		public const int _ns = 4;
		public const int _nstv = 5;
		public const int _Tnr = 6;
		public const int _Tos = 7;
		public const int _Tns = 8;
		public const int _T1 = 9;
		public const int _T2 = 10;
		public const int _T3 = 11;
		public const int _P1 = 12;
		public const int _P2 = 13;
		public const int _P3 = 14;
		public const int _dt = 15;
		public const int _V1 = 16;
		public const int _V2 = 17;
		public const int _V3 = 18;
		public const int _dV = 19;
		public const int _M1 = 20;
		public const int _M2 = 21;
		public const int _M3 = 22;
		public const int _dM = 23;
		public const int _Q = 24;
		public const int _Qc = 25;
		//если удаляетмся столбец ставится нет(номера обязательно должны совпадать с пользовательским интерфейсом

		#region "flagsarray"
		public List<bool> flagsarray { get; set; }
		#endregion
		#region "DT"
		public bool DT
		{
			// Uses the literal 0, the value of DToffset, just as db below uses 1, the value of
			// _db.
			get { return flagsarray[0]; }
			set { flagsarray[0] = value; OnPropertyChanged(() => DT); }
		}
		#endregion

		#region "db"
		public bool db
		{
			get { return flagsarray[1]; }
			set { flagsarray[1] = value; OnPropertyChanged(() => db); }
		}
		#endregion

		#region "shema"
		public bool shema
		{
			get { return flagsarray[_shema]; }
			set { flagsarray[_shema] = value; OnPropertyChanged(() => shema); }
		}
		#endregion

		
		#region "frt"
		public bool frt
		{
			get { return flagsarray[_frt]; }
			set { flagsarray[_frt] = value; OnPropertyChanged(() => frt); }
		}
		#endregion


		#region "ns"
		public bool ns
		{
			get { return flagsarray[_ns]; }
			set { flagsarray[_ns] = value; OnPropertyChanged(() => ns); }
		}
		#endregion

		#region "nstv"
		public bool nstv
		{
			get { return flagsarray[_nstv]; }
			set { flagsarray[_nstv] = value; OnPropertyChanged(() => nstv); }
		}
		#endregion

		#region "Tnr"
		public bool Tnr
		{
			get { return flagsarray[_Tnr]; }
			set { flagsarray[_Tnr] = value; OnPropertyChanged(() => Tnr); }
		}
		#endregion

		#region "Tos"
		public bool Tos
		{
			get { return flagsarray[_Tos]; }
			set { flagsarray[_Tos] = value; OnPropertyChanged(() => Tos); }
		}
		#endregion

		#region "Tns"
		public bool Tns
		{
			get { return flagsarray[_Tns]; }
			set { flagsarray[_Tns] = value; OnPropertyChanged(() => Tns); }
		}
		#endregion

		#region "T1"
		public bool T1
		{
			get { return flagsarray[_T1]; }
			set { flagsarray[_T1] = value; OnPropertyChanged(() => T1); }
		}
		#endregion

		#region "T2"
		public bool T2
		{
			get { return flagsarray[_T2]; }
			set { flagsarray[_T2] = value; OnPropertyChanged(() => T2); }
		}
		#endregion

		#region "T3"
		public bool T3
		{
			get { return flagsarray[_T3]; }
			set { flagsarray[_T3] = value; OnPropertyChanged(() => T3); }
		}
		#endregion

		#region "P1"
		public bool P1
		{
			get { return flagsarray[_P1]; }
			set { flagsarray[_P1] = value; OnPropertyChanged(() => P1); }
		}
		#endregion

		#region "P2"
		public bool P2
		{
			get { return flagsarray[_P2]; }
			set { flagsarray[_P2] = value; OnPropertyChanged(() => P2); }
		}
		#endregion

		#region "P3"
		public bool P3
		{
			get { return flagsarray[_P3]; }
			set { flagsarray[_P3] = value; OnPropertyChanged(() => P3); }
		}
		#endregion

		#region "dt"
		public bool dt
		{
			get { return flagsarray[_dt]; }
			set { flagsarray[_dt] = value; OnPropertyChanged(() => dt); }
		}
		#endregion

		#region "V1"
		public bool V1
		{
			get { return flagsarray[_V1]; }
			set { flagsarray[_V1] = value; OnPropertyChanged(() => V1); }
		}
		#endregion

		#region "V2"
		public bool V2
		{
			get { return flagsarray[_V2]; }
			set { flagsarray[_V2] = value; OnPropertyChanged(() => V2); }
		}
		#endregion

		#region "V3"
		public bool V3
		{
			get { return flagsarray[_V3]; }
			set { flagsarray[_V3] = value; OnPropertyChanged(() => V3); }
		}
		#endregion
		#region "dV"
		public bool dV
		{
			get { return flagsarray[_dV]; }
			set { flagsarray[_dV] = value; OnPropertyChanged(() => dV); }
		}
		#endregion

		#region "M1"
		public bool M1
		{
			get { return flagsarray[_M1]; }
			set { flagsarray[_M1] = value; OnPropertyChanged(() => M1); }
		}
		#endregion

		#region "M2"
		public bool M2
		{
			get { return flagsarray[_M2]; }
			set { flagsarray[_M2] = value; OnPropertyChanged(() => M2); }
		}
		#endregion

		#region "M3"
		public bool M3
		{
			get { return flagsarray[_M3]; }
			set { flagsarray[_M3] = value; OnPropertyChanged(() => M3); }
		}
		#endregion

		#region "dM"
		public bool dM
		{
			get { return flagsarray[_dM]; }
			set { flagsarray[_dM] = value; OnPropertyChanged(() => dM); }
		}
		#endregion

		#region "Q"
		public bool Q
		{
			get { return flagsarray[_Q]; }
			set { flagsarray[_Q] = value; OnPropertyChanged(() => Q); }
		}
		#endregion

		#region "Qc"
		public bool Qc
		{
			get { return flagsarray[_Qc]; }
			set { flagsarray[_Qc] = value; OnPropertyChanged(() => Qc); }
		}
		#endregion


	}
}
