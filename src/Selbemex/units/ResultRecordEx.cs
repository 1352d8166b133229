/*
 * Extends ResultRecord with display-ready values for binding: three-slot string arrays for M and
 * V, flow values Q and Qc optionally scaled by a conversion factor, and time counters divided by
 * 3600. Each overridden setter stores the raw value and raises change notifications for every
 * derived property, so bound views refresh together. Every string getter returns an empty string
 * while isEmpty is set, whatever text is cached.
 */
using DalriLin.Common;
using Termostat.units;

namespace SelbeMex.units
{
	public class ResultRecordEx : ResultRecord
	{
		// out|in
		bool _isMKS = false;
		public ResultRecordEx() : base()
		{
			sV = new string[3];
			sM = new string[3];
			for (var i = 0; i < 3; ++i)
			{
				sM[i] = "---";
				sV[i] = "---";
			}

			isMKS = false;
		}
		/// <summary>
		/// Slots start as empty strings, and only indices below count are filled from M and V with
		/// three decimals, so count is expected to be at most 3.
		/// </summary>
		public ResultRecordEx(ResultRecord _coopy) : base(_coopy)
		{
			sV = new string[3];
			sM = new string[3];
			for (var i = 0; i < 3; ++i)
			{
				sV[i] = "";
				sM[i] = "";
			}
			for (var i = 0; i < count; ++i)
			{
				sV[i] = setsVi(i);
				sM[i] = setsMi(i);
			}
			isMKS = false;
		}

		/// <summary>
		/// Formats with three fixed decimals in the current culture; for example, 1.23456 gives
		/// "1.235". Returns an empty string when isEmpty.
		/// </summary>
		public string setsMi(int i)
		{
			return (isEmpty) ? "" : M[i].ToString("F3");
		}

		public string setsVi(int i)
		{
			return (isEmpty) ? "" : V[i].ToString("F3");
		}
		/// <summary>
		/// The isMKS setter only announces itself, so call this after changing it to rebuild the
		/// cached sdQ and sdQc and to notify dQ and dQc.
		/// </summary>
		public void OnisMKSUpdate()
		{
			set_sQc_p();
			set_sQ_p();
			OnPropertyChanged(() => dQ);
			OnPropertyChanged(() => dQc);

		}
		public bool isMKS
		{
			get { return _isMKS; }
			set { _isMKS = value; OnPropertyChanged(() => isMKS); }
		}

		/// <summary>
		/// Multiplies by _convertQpartam only when isMKS is true; otherwise the value passes
		/// through unchanged.
		/// </summary>
		double ismksQ(double value)
		{
			//если в мкс - преобразуем в литры
			//если не в мкс, то оно так и есть в - литры
			return (isMKS == false) ? value : value * _convertQpartam;
		}

		//m|v|dT
		string[] _sM = null;
		public string[] sM { get { return _sM; } set { _sM = value; OnPropertyChanged(() => sM); } }

		/// <summary>
		/// Setters write into the backing array, which both constructors allocate with three slots.
		/// </summary>
		public string sM1 { get { return (isEmpty) ? "" : _sM[0]; } set { _sM[0] = value; OnPropertyChanged(() => sM1); } }
		public string sM2 { get { return (isEmpty) ? "" : _sM[1]; } set { _sM[1] = value; OnPropertyChanged(() => sM2); } }
		public string sM3 { get { return (isEmpty) ? "" : _sM[2]; } set { _sM[2] = value; OnPropertyChanged(() => sM3); } }

		string[] _sV = null;
		public string[] sV { get { return _sV; } set { _sV = value; OnPropertyChanged(() => sV); } }
		public string sV1 { get { return (isEmpty) ? "" : _sV[0]; } set { _sV[0] = value; OnPropertyChanged(() => sV1); } }
		public string sV2 { get { return (isEmpty) ? "" : _sV[1]; } set { _sV[1] = value; OnPropertyChanged(() => sV2); } }
		public string sV3 { get { return (isEmpty) ? "" : _sV[2]; } set { _sV[2] = value; OnPropertyChanged(() => sV3); } }


		//Q|Qc|Tnr|Tfun|Tmin|Tmax|Tdt|Tpwr|Tos|Tns|Ta|FF
		public double dQ
		{
			get
			{
				//если в мкс - преобразуем в литры
				//если не в мкс, то оно так и есть в - литры
				return (ismksQ(_Q));
			}
		}
		/// <summary>
		/// The setter refreshes the cached sdQ before notifying, so a binding that reads sdQ in
		/// response already sees the new text.
		/// </summary>
		public override double Q
		{
			get { return _Q; }
			set {
				_Q = value; set_sQ_p();
				OnPropertyChanged(() => Q);
				OnPropertyChanged(() => dQ);
				OnPropertyChanged(() => sdQ);
			}
		}

		string _sdQ = null;
		/// <summary>
		/// Cached text, updated only by set_sQ, set_sQ_p or the Q setter. The sfT strings below are
		/// instead formatted on every read.
		/// </summary>
		public string sdQ { get { return (isEmpty) ? "" : _sdQ; } set { _sdQ = value; OnPropertyChanged(() => sdQ); } }
		public void set_sQ()
		{
			// Format "#0.00#" keeps two or three decimals: 12.3 gives "12.30", 12.3456 gives
			// "12.346", and 0.5 gives "0.50".
			sdQ = (dQ).ToString("#0.00#");
		}
		public void set_sQ_p()
		{
			sdQ = (dQ).ToString("#0.00#");
			OnPropertyChanged(() => dQ);
			OnPropertyChanged(() => sdQ);
		}
		public double dQc
		{
			// Recomputed from _Qc on every read, so it follows isMKS immediately, while sdQc lags
			// until set_sQc_p runs.
			get
			{
				//если в мкс - преобразуем в литры
				//если не в мкс, то оно так и есть в - литры
				return (ismksQ(_Qc));
			}
		}
		public override double Qc
		{
			get { return _Qc; }
			set
			{
				_Qc = value;
				set_sQc_p();
				OnPropertyChanged(() => Qc); OnPropertyChanged(() => dQ); OnPropertyChanged(() => dQc);
				OnPropertyChanged(() => sdQc);
			}
		}
		public void set_sQc()
		{
			sdQc = dQc.ToString("#0.00#");
		}
		public void set_sQc_p()
		{
			sdQc = dQc.ToString("#0.00#");
			OnPropertyChanged(() => dQc);
			OnPropertyChanged(() => sdQc);
		}
		string _sdQc = null;
		public string sdQc { get { return (isEmpty) ? "" : _sdQc; } set { _sdQc = value; OnPropertyChanged(() => sdQc); } }

		public double fTnr
		{
			// Casting to float first avoids integer division: 5400 gives 1.5, which sfTnr shows as
			// "1.50", and 100 gives about 0.0278, shown as "0.03".
			get { return ((float)_Tnr) / 3600f; }
		}
		public override uint Tnr
		{
			get { return _Tnr; }
			set
			{
				// Notifies the raw, divided and text forms together. The same pattern repeats for
				// Tfun, Tmin, Tmax, Tdt, Tpwr, Tos and Tns.
				_Tnr = value;
				OnPropertyChanged(() => Tnr); OnPropertyChanged(() => fTnr); OnPropertyChanged(() => sfTnr);
			}
		}
		public string	sfTnr
		{
			get { return (isEmpty) ? "" : fTnr.ToString("F2"); }
		}

		public double fTfun
		{
			get { return ((float)_Tfun) / 3600f; }
		}
		public override uint Tfun
		{
			get { return _Tfun; }
			set
			{
				_Tfun = value; OnPropertyChanged(() => Tfun); OnPropertyChanged(() => fTfun); OnPropertyChanged(() => sfTfun);
			}
		}
		public string	sfTfun
		{
			get { return (isEmpty) ? "" : fTfun.ToString("F2"); }
		}

		public double fTmin
		{
			get { return ((float)_Tmin) / 3600f; }
		}
		public override uint Tmin
		{
			get { return _Tmin; }
			set
			{
				_Tmin = value;
				OnPropertyChanged(() => Tmin); OnPropertyChanged(() => fTmin); OnPropertyChanged(() => sfTmin);
			}
		}
		public string	sfTmin
		{
			get { return (isEmpty) ? "" : fTmin.ToString("F2"); }
		}

		public double fTmax
		{
			get { return ((float)_Tmax) / 3600f; }
		}
		public override uint Tmax
		{
			get { return _Tmax; }
			set
			{
				_Tmax = value;
				OnPropertyChanged(() => Tmax); OnPropertyChanged(() => fTmax); OnPropertyChanged(() => sfTmax);
			}
		}
		public string	sfTmax
		{
			get { return (isEmpty) ? "" : fTmax.ToString("F2"); }
		}

		public double fTdt
		{
			get { return ((float)_Tdt) / 3600f; }
		}
		public override uint Tdt
		{
			get { return _Tdt; }
			set
			{
				_Tdt = value;
				OnPropertyChanged(() => Tdt); OnPropertyChanged(() => fTdt); OnPropertyChanged(() => sfTdt);
			}
		}
		public string	sfTdt
		{
			get { return (isEmpty) ? "" : fTdt.ToString("F2"); }
		}

		public double fTpwr
		{
			get { return ((float)_Tpwr) / 3600f; }
		}
		public override uint Tpwr
		{
			get { return _Tpwr; }
			set
			{
				_Tpwr = value;
				OnPropertyChanged(() => Tpwr); OnPropertyChanged(() => fTpwr); OnPropertyChanged(() => sfTpwr);
			}
		}
		public string	sfTpwr
		{
			get { return (isEmpty) ? "" : fTpwr.ToString("F2"); }
		}

		public double fTos
		{
			get { return ((float)_Tos) / 3600f; }
		}
		public override uint Tos
		{
			get { return _Tos; }
			set
			{
				_Tos = value;
				OnPropertyChanged(() => Tos); OnPropertyChanged(() => fTos); OnPropertyChanged(() => sfTos);
			}
		}
		public string	sfTos
		{
			get { return (isEmpty) ? "" : fTos.ToString("F2"); }
		}

		public double fTns
		{
			get { return ((float)_Tns) / 3600f; }
		}
		public override uint Tns
		{
			get { return _Tns; }
			set
			{
				_Tns = value;
				OnPropertyChanged(() => Tns); OnPropertyChanged(() => fTns); OnPropertyChanged(() => sfTns);
			}
		}
		public string	sfTns
		{
			get { return (isEmpty) ? "" : fTns.ToString("F2"); }
		}
	}
}
