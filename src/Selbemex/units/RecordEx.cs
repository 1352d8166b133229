/*
 * Wraps a base Record and turns its raw readings and two packed status words into display strings,
 * each marked with "!" when a matching status bit is set. The constructors copy the record, set
 * TypeofArch when it is given, then call ConvertNS. ConvertNS unpacks ns and nstv into the NSbits
 * and NStvbits flag arrays and fills the sP, st, sV and sM string arrays plus sdt, sdV, sdm, sQ
 * and sQc. The numbered properties such as sP1 or sdt read those arrays and raise change
 * notifications for binding. Methods ending in _p build print forms with the mark after the value.
 * Toggling isMKS changes how pressure and Q are scaled, but those strings are only rebuilt when
 * OnisMKSUpdate runs.
 */
using System;
using System.Runtime.CompilerServices;
using DalriLin.Common;
using Termostat.Common.Interfaces;

namespace SelbeMex.units
{
    /// <summary>
    /// Display wrapper over Record; every formatted string is held in a field whose setter raises
    /// OnPropertyChanged.
    /// </summary>
    public class RecordEx : Record
    {
        /// <summary>
        /// Pressures are divided by this factor in getfPi and multiplied by it in setfPi, but only
        /// when isMKS is set.
        /// </summary>
        private const float _convertPpartam = 0.0980665F;
        /// <summary>
        /// ismksQ multiplies Q and Qc by this factor when isMKS is set.
        /// </summary>
        public const float _convertQpartam = 0.238846F;
        /// <summary>
        /// Flags unpacked from ns by ConvertNS. Indices 0-2 mark the pressures, 12-14 the
        /// temperatures and 20 the difference; 4-6, 8-10, 16-18 and 24-30 mark the volumes.
        /// </summary>
        private bool[] NSbits;
        /// <summary>
        /// Flags unpacked from nstv. Index 0 marks Q, 1 marks Qc, 2 marks dm, and 4-6 and 8-10 mark
        /// the volumes.
        /// </summary>
        private bool[] NStvbits;

        /// <summary>
        /// NSbits index that setdt and setdt_p read as the status flag of the temperature
        /// difference.
        /// </summary>
        private const int _dt_ = 20;
        /// <summary>
        /// setdt, setdt_p and setsVi branch on HourArhiv, so this must be set before ConvertNS runs
        /// if it is to affect the first strings.
        /// </summary>
        public ArchType TypeofArch { get; set; }
        /// <summary>
        /// Only the three pressure strings are prefilled here; the isEmpty test then chooses
        /// between ConvertNS and blank Q and status strings.
        /// </summary>
        public RecordEx()
        {
            sP = new string[3];
            st = new string[4];
            sV = new string[4];
            sM = new string[3];
            NSbits = new bool[32];
            NStvbits = new bool[32];
            M_ns = new bool[3];

            for (int i = 0; i < 3; i++)
            {
                sP[i] = "---";

            }
            nsdt = false;
            // ConvertNS reads the status words and readings, so it runs only for a record that
            // holds data.
            if (!isEmpty)
                ConvertNS();
            else
            {
                sQ = "";
                sQc = "";
                SNS = "";
                bNS = false;
            }


        }

        /// <summary>
        /// Copies a record and builds every display string from it. TypeofArch is not assigned
        /// here, so its default value decides the setdt and setsVi branches.
        /// </summary>
        public RecordEx(Record _copy)
            : base(_copy)
        {
            sP = new string[3];
            st = new string[4];
            sV = new string[4];
            sM = new string[3];
            NSbits = new bool[32];
            NStvbits = new bool[32];
            M_ns = new bool[3];
            // Cleared before ConvertNS so that pressures and Q are formatted without the
            // _convertPpartam or _convertQpartam scaling.
            isMKS = false;

            if (!isEmpty)
            {

                // Placeholders for the first three slots. ConvertNS overwrites the slots it
                // reaches, and the fourth slots of st and sV are filled by setdt and setdV.
                for (int i = 0; i < 3; i++)
                {
                    sM[i] = "---";
                    st[i] = "---";
                    sV[i] = "---";
                    sP[i] = "---";
                }
                ConvertNS();

            }
            else
            {
                // An empty record shows single spaces instead of dashes. ConvertNS is skipped, so
                // both flag arrays stay all false.
                for (int i = 0; i < 3; i++)
                {
                    sM[i] = " ";
                    st[i] = " ";
                    sV[i] = " ";
                    sP[i] = " ";
                }
                sQ = " ";
                sQc = " ";
                SNS = "";
                bNS = false;
            }

        }
        /// <summary>
        /// Same steps as the copying constructor, with the archive type added.
        /// </summary>
        public RecordEx(Record _copy, ArchType AT)
            : base(_copy)
        {
            // Assigned before ConvertNS so the first strings already follow the hourly or the
            // other archive rules.
            TypeofArch = AT;
            sP = new string[3];
            st = new string[4];
            sV = new string[4];
            sM = new string[3];
            NSbits = new bool[32];
            NStvbits = new bool[32];
            M_ns = new bool[3];
            isMKS = false;

            if (!isEmpty)
            {

                for (int i = 0; i < 3; i++)
                {
                    sM[i] = "---";
                    st[i] = "---";
                    sV[i] = "---";
                    sP[i] = "---";
                }
                ConvertNS();

            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    sM[i] = " ";
                    st[i] = " ";
                    sV[i] = " ";
                    sP[i] = " ";
                }
                sQ = " ";
                sQc = " ";
                SNS = "";
                bNS = false;
            }

        }
        
        #region isMKS
        private bool _isMKS;
        /// <summary>
        /// Setting isMKS only raises a notification. Call OnisMKSUpdate afterwards to reformat the
        /// pressure and Q strings.
        /// </summary>
        public bool isMKS
        {
            get { return _isMKS; }
            set { _isMKS = value; OnPropertyChanged(() => isMKS); }
        }


        /// <summary>
        /// Rebuilds the three pressure strings through setSPi, which scales through getfPi, and sQ
        /// and sQc through setQ and setQc. It then notifies each numbered property so bound views
        /// refresh.
        /// </summary>
        public void OnisMKSUpdate()
        {
            for (int i = 0; i < 3; i++)
            {
                sP[i] = setSPi(i);
            }
            OnPropertyChanged(()=>sP1);
            OnPropertyChanged(()=>sP2);
            OnPropertyChanged(()=>sP3);
            setQ();
            setQc();
            OnPropertyChanged(()=>sQ);
            OnPropertyChanged(()=>sQc);
        }
        #endregion
        #region NS
        /// <summary>
        /// Unpacks the status words first, because every set* call below tests NSbits or NStvbits.
        /// The per-channel strings, then the difference strings, then Q and Qc are built from the
        /// current readings.
        /// </summary>
        private void ConvertNS()
        {
            // The out arguments replace the 32-element arrays that were allocated in the
            // constructor.
            BConverter.Getbits(ns, out NSbits);
            BConverter.Getbits(nstv, out NStvbits);
            // count comes from the base record and bounds how many of the indexed slots are
            // filled.
            for (int i = 0; i < count; i++)
            {
                sP[i] = setSPi(i);
                st[i] = setsti(i);
                sV[i] = setsVi(i);
                sM[i] = setsMi(i);
            }
            sdV = setdV();
            sdt = setdt();
            sdm = setdm();
            setQ();
            setQc();
            // Summary mark: a nonzero ns + nstv sets bNS and puts "!" in SNS; a zero sum gives a
            // blank.
            if (ns + nstv == 0)
            {
                bNS = false;
                SNS = " ";
            }
            else { bNS = true; SNS = "!"; }

            // V_ns1-3 have no setters and are computed from the bit arrays, so their change is
            // announced here once the arrays are refreshed.
            OnPropertyChanged(()=>V_ns1);
            OnPropertyChanged(()=>V_ns2);
            OnPropertyChanged(()=>V_ns3);

        }

        #endregion
        #region SNS
        private bool _bNS;
        public bool bNS
        {
            get
            {
                return _bNS;
            }
            set { _bNS = value; OnPropertyChanged(() => bNS); }
        }
        private string _SNS;
        public string SNS
        {
            get { return _SNS; }
            set { _SNS = value; OnPropertyChanged(() => SNS); }
        }
        #endregion

        #region t_ns
        /// <summary>
        /// Temperature marks sit at NSbits 12-14, so i from 0 to 2 selects the channel.
        /// </summary>
        public bool gett_ns(int i)
        {
            return NSbits[12 + i];
        }
        /// <summary>
        /// Reads and writes NSbits[12]; t_ns2 and t_ns3 map to 13 and 14.
        /// </summary>
        public bool t_ns1
        {
            get { return NSbits[12]; }
            set { NSbits[12] = value; setsti(0); OnPropertyChanged(() => t_ns1); }
        }
        public bool t_ns2
        {
            get { return NSbits[13]; }
            set { NSbits[13] = value; setsti(1); OnPropertyChanged(() => t_ns2); }
        }
        public bool t_ns3
        {
            get { return NSbits[14]; }
            set { NSbits[14] = value; setsti(2); OnPropertyChanged(() => t_ns3); }
        }
        #endregion
        #region st
        /// <summary>
        /// Four slots: temperatures 0-2, and at index 3 the difference exposed as sdt.
        /// </summary>
        private string[] _st;
        public string[] st
        {
            get
            {
                return _st;

            }
            set { _st = value; OnPropertyChanged(() => st); }
        }
        public string st1
        {
            get { return st[0]; }
            set { st[0] = value; OnPropertyChanged(() => st1); }
        }
        public string st2
        {
            get { return st[1]; }
            set { st[1] = value; OnPropertyChanged(() => st2); }
        }
        public string st3
        {
            get { return st[2]; }
            set { st[2] = value; OnPropertyChanged(() => st3); }
        }
        public string sdt
        {
            get { return st[3]; }
            set { st[3] = value; OnPropertyChanged(() => sdt); }
        }

        /// <summary>
        /// Formats temperature i for display with the mark in front. Under shema 16, values at or
        /// below -50.5 or at or above 80.5 show as dashes, so T = 85 gives " --- ". With NSbits[12]
        /// set, T = 21.5 gives "! 21.50". Other schemes dash only negative values.
        /// </summary>
        private string setsti(int i)
        {
            if (shema == 16)
            {
                if ((T[i] <= -50.5f) || (T[i] >= 80.5f))
                    return NSbits[i + 12] ? "! --- " : " --- ";
                return NSbits[i + 12] ? "! " + T[i].ToString("F2") : T[i].ToString("F2");
            }
            else
            {
                if (T[i] < 0.0f)
                    return NSbits[i + 12] ? "! --- " : " --- ";
                return NSbits[i + 12] ? "! " + T[i].ToString("F2") : T[i].ToString("F2");
            }
        }

        /// <summary>
        /// Print variant: the mark follows the value, as in "12.50 !". The mark is placed on the
        /// same branch as in setsti, so a reading with the bit gets it.
        /// </summary>
        public string setsti_p(int i)
        {

            // Empty records print a single space.
            if (isEmpty) return " ";
            if (shema == 16)
            {
                if ((T[i] <= -50.5f) || (T[i] >= 80.5f))
                    return NSbits[i + 12] ? " --- !" : " --- ";
                return NSbits[i + 12] ? T[i].ToString("F2") + " !" : T[i].ToString("F2");
            }
            else
            {
                if (T[i] < 0.0f)
                    return NSbits[i + 12] ? " --- !" : " --- ";
                return NSbits[i + 12] ? T[i].ToString("F2") + " !" : T[i].ToString("F2");
            }
        }
        #endregion
        #region dt
        /// <summary>
        /// Stores the counters first because setdt, setQ and setQc read them. Only sdt, sQ and sQc
        /// are re-rendered here.
        /// </summary>
        public void setParams(int __cntdt, float __dmin, int __cntQ)
        {
            cntdt = __cntdt;
            dmin = __dmin;
            cntQ = __cntQ;
            sdt = setdt();
            setQ();
            setQc();
        }

        /// <summary>
        /// Builds the difference string and also sets dT, with -1 standing for no value. T1 - T2 is
        /// shown only when both T[0] and T[1] are non-negative; shema 16 always yields dashes.
        /// </summary>
        private string setdt()
        {
            string s = "";
            string s1 = "";
            if (isEmpty) return s;
            if (TypeofArch == ArchType.HourArhiv)
            {
                if (shema == 16)
                {
                    dT = -1.0f;
                    return " --- ";
                }
                else
                {
                    if ((T[0] >= 0.0f) && (T[1] >= 0.0f))
                    {
                        dT = T1 - T2;
                        s += dT.ToString("F2");
                    }
                    else
                    {
                        s += " --- ";
                        dT = -1.0f;
                    }
                    // With the difference flag set in the hourly archive, _cntdt picks the value.
                    // Above 1 gives dashes, so the text becomes "!  --- " with two spaces. Exactly
                    // 1 substitutes dmin, so dmin = 0.5 gives "! 0.50" and dT = 0.5. Any other
                    // value keeps the computed text behind the mark.
                    if (NSbits[_dt_])
                    {
                        nsdt = true;
                        s1 = "! ";
                        if (_cntdt > 1)
                        {
                            dT = -1.0f;
                            s1 += " --- ";
                        }
                        else if (_cntdt == 1)
                        {
                            dT = dmin;
                            s1 += dmin.ToString("F2");
                        }
                        else
                            s1 += s;
                        return s1;
                    }
                    return s;
                }
            }
            else
            {
                if (shema == 16)
                {
                    dT = -1.0f;
                    return " --- ";
                }
                else
                {
                    if ((T[0] >= 0.0f) && (T[1] >= 0.0f))
                    {
                        dT = T1 - T2;
                        s += (T1 - T2).ToString("F2");
                    }
                    else
                    {
                        s += " --- ";
                        dT = -1.0f;
                    }
                    // Other archives keep the computed text and only add the "!" prefix.
                    if (NSbits[_dt_])
                    {
                        nsdt = true;
                        s1 = "! ";
                        s1 += s;
                        return s1;
                    }
                    return s;
                }
            }

        }
        /// <summary>
        /// Set true by setdt and setdt_p whenever the difference flag is on; neither method sets it
        /// back to false.
        /// </summary>
        private bool _nsdt;
        public bool nsdt
        {
            get { return _nsdt; }
            set { _nsdt = value; OnPropertyChanged(() => nsdt); }
        }
        /// <summary>
        /// Print form of setdt with the same branches and dT updates. The dashes lose their padding
        /// and the mark follows the value, as in "0.50!" or "---!".
        /// </summary>
        public string setdt_p()
        {
            string s = "";
            string s1 = "";
            if (isEmpty) return "";
            if (TypeofArch == ArchType.HourArhiv)
            {
                if (shema == 16)
                {
                    dT = -1.0f;
                    return "---";
                }
                else
                {
                    if ((T[0] >= 0.0f) && (T[1] >= 0.0f))
                    {
                        dT = T1 - T2;
                        s += (T1 - T2).ToString("F2");
                    }
                    else
                    {
                        dT = -1.0f;
                        s += "---";
                    }
                    if (NSbits[_dt_])
                    {
                        if (_cntdt > 1)
                        {
                            nsdt = true;
                            dT = -1.0f;
                            s1 = "---!";
                        }
                        else if (_cntdt == 1)
                        {
                            nsdt = true;
                            dT = dmin;
                            s1 = dmin.ToString("F2") + "!";
                        }
                        else
                        {
                            nsdt = true;
                            s1 = s + "!";
                        }

                        return s1;
                    }
                    else return s;
                }
            }
            else
            {
                if (shema == 16)
                {
                    dT = -1.0f;
                    return "---";
                }
                else
                {
                    if ((T[0] >= 0.0f) && (T[1] >= 0.0f))
                    {
                        dT = T1 - T2;
                        s += (T1 - T2).ToString("F2");
                    }
                    else
                    {
                        dT = -1.0f;
                        s += "---" ;
                    }
                    if (NSbits[_dt_])
                    {
                        nsdt = true;
                        s1 = s + "!";
                        return s1;
                    }
                    return s;
                }
            }

        }
        #endregion
        #region sM
        /// <summary>
        /// -1 in M counts as no reading; any other value is shown with three decimals.
        /// </summary>
        public string setsMi(int i)
        {
            if (M[i] == -1f)
            {
                return " --- ";
            }
            return M[i].ToString("F3");

        }
        private bool[] _M_ns;
        public bool[] M_ns
        {
            get { return _M_ns; }
            set { _M_ns = value; OnPropertyChanged(() => M_ns); }
        }
        public bool M_ns1
        {
            get { return M_ns[0]; }
            set { M_ns[0] = value; OnPropertyChanged(() => M_ns1); }
        }
        public bool M_ns2
        {
            get { return M_ns[1]; }
            set { M_ns[1] = value; OnPropertyChanged(() => M_ns2); }
        }
        public bool M_ns3
        {
            get { return M_ns[2]; }
            set { M_ns[2] = value; OnPropertyChanged(() => M_ns3); }
        }
        #region sM
        /// <summary>
        /// Three slots, one per channel.
        /// </summary>
        private string[] _sM;
        public string[] sM
        {
            get
            {
                return _sM;

            }
            set { _sM = value; OnPropertyChanged(() => sM); }
        }
        public string sM1
        {
            get { return sM[0]; }
            set { sM[0] = value; OnPropertyChanged(() => sM1); }
        }
        public string sM2
        {
            get { return sM[1]; }
            set { sM[1] = value; OnPropertyChanged(() => sM2); }
        }
        public string sM3
        {
            get { return sM[2]; }
            set { sM[2] = value; OnPropertyChanged(() => sM3); }
        }
        private string _sdm;
        public string sdm
        {
            get
            {

                return _sdm;

            }
            set { _sdm = value; OnPropertyChanged(() => sdm); }
        }
        /// <summary>
        /// The mark for dm is stored at NStvbits[2].
        /// </summary>
        public bool dm_ns
        {
            get { return NStvbits[2]; }
            set { NStvbits[2] = value; OnPropertyChanged(() => dm_ns); }
        }
        /// <summary>
        /// Shows _dM with three decimals, prefixed by "!" when dm_ns is set; empty records give an
        /// empty string.
        /// </summary>
        private string setdm()
        {
            if (isEmpty) return "";
            return dm_ns ? "! " + _dM.ToString("F3") : _dM.ToString("F3");
        }
        /// <summary>
        /// Print form of setdm with the mark after the value, as in "1.250 !".
        /// </summary>
        public string setdm_p()
        {
            if (isEmpty) return "";
            return dm_ns ? _dM.ToString("F3") + " !" : _dM.ToString("F3");
        }

        /// <summary>
        /// dV is shown with two decimals and no status mark.
        /// </summary>
        public string setdV()
        {
            if (isEmpty) return "";
            return dV.ToString("F2");
        }

        #endregion
        #endregion
        #region sV
        /// <summary>
        /// Formats volume i. In the hourly archive the NSbits flags take priority and give "!";
        /// otherwise NStvbits[i + 4] gives "&gt;" and NStvbits[i + 8] gives "&lt;". Other archives
        /// fold all seven flags into "!". The result is the mark, a space and the value. For
        /// example, V = 12.3456 in the hourly archive with only NStvbits[4] set gives "&gt;
        /// 12.346"; with no flag it gives " 12.346".
        /// </summary>
        private string setsVi(int i)
        {
            if (V[i] == -1f) return " --- ";
            string St = "";
            if (TypeofArch == ArchType.HourArhiv)
            {
                if (NSbits[i + 16] || NSbits[i + 24] || NSbits[i + 28] || NSbits[i + 4] || NSbits[i + 8])
                {
                    St += "!";
                }
                else
                    if (NStvbits[i + 4])
                {
                    St += ">";
                }
                else
                        if (NStvbits[i + 8])
                {
                    St += "<";
                }
            }
            else
            {
                if (NSbits[i + 16] || NSbits[i + 24] || NSbits[i + 28] || NSbits[i + 4] || NSbits[i + 8] || NStvbits[i + 4] || NStvbits[i + 8])
                    St += "!";
            }


            return St + " " + V[i].ToString("F3");

        }
        /// <summary>
        /// Print form: every flag collapses to a trailing "!", with no "&gt;" or "&lt;"
        /// distinction.
        /// </summary>
        public string setsVi_p(int i)
        {
            if (isEmpty) return " ";
            if (V[i] == -1f) return "---";
            if (NSbits[i + 16] || NSbits[i + 24] || NSbits[i + 28] || NSbits[i + 4] || NSbits[i + 8] || NStvbits[i + 4] || NStvbits[i + 8])
                return V[i].ToString("F3") + "!";
            else return V[i].ToString("F3");
        }

        /// <summary>
        /// Checks the same seven flags as setsVi_p and returns true when any of them is set for
        /// volume i.
        /// </summary>
        public bool getVns(int i)
        {
            if (NStvbits[i + 4]
                || NStvbits[i + 8]
                || NSbits[i + 4]
                || NSbits[i + 8]
                || NSbits[i + 16]
                || NSbits[i + 24]
                || NSbits[i + 28])
                return true;
            return false;
        }
        /// <summary>
        /// Read-only; ConvertNS raises its change notification after the bit arrays are refreshed.
        /// </summary>
        public bool V_ns1
        {
            get
            {
                return getVns(0);
            }
        }
        public bool V_ns2
        {
            get
            {
                return getVns(1);
            }
        }
        public bool V_ns3
        {
            get
            {
                return getVns(2);
            }
        }

        /// <summary>
        /// NStvbits 4-6 feed the "&gt;" mark in the hourly setsVi.
        /// </summary>
        public bool V_mns1
        {
            get { return NStvbits[4]; }
            set { NStvbits[4] = value; OnPropertyChanged(() => V_mns1); }
        }
        public bool V_mns2
        {
            get { return NStvbits[5]; }
            set { NStvbits[5] = value; OnPropertyChanged(() => V_mns2); }
        }
        public bool V_mns3
        {
            get { return NStvbits[6]; }
            set { NStvbits[6] = value; OnPropertyChanged(() => V_mns3); }
        }
        /// <summary>
        /// NStvbits 8-10 feed the "&lt;" mark in the hourly setsVi.
        /// </summary>
        public bool V_Mns1
        {
            get { return NStvbits[8]; }
            set { NStvbits[8] = value; OnPropertyChanged(() => V_Mns1); }
        }
        public bool V_Mns2
        {
            get { return NStvbits[9]; }
            set { NStvbits[9] = value; OnPropertyChanged(() => V_Mns2); }
        }
        public bool V_Mns3
        {
            get { return NStvbits[10]; }
            set { NStvbits[10] = value; OnPropertyChanged(() => V_Mns3); }
        }
        /// <summary>
        /// Four slots: volumes 0-2, and at index 3 the value exposed as sdV.
        /// </summary>
        private string[] _sV;
        public string[] sV
        {
            get
            {
                return _sV;

            }
            set { _sV = value; OnPropertyChanged(() => sV); }
        }
        public string sV1
        {
            get { return _sV[0]; }
            set { _sV[0] = value; OnPropertyChanged(() => sV1); }
        }
        public string sV2
        {
            get { return _sV[1]; }
            set { _sV[1] = value; OnPropertyChanged(() => sV2); }
        }
        public string sV3
        {
            get { return _sV[2]; }
            set { _sV[2] = value; OnPropertyChanged(() => sV3); }
        }
        public string sdV
        {
            get { return _sV[3]; }
            set { _sV[3] = value; OnPropertyChanged(() => sdV); }
        }


        #endregion
        #region sQ
        private string _sQ;
        public string sQ
        {
            get
            {
                return _sQ;

            }
            set { _sQ = value; OnPropertyChanged(() => sQ); }
        }
        /// <summary>
        /// Scales a Q value only when isMKS is set, so 100 becomes 23.8846.
        /// </summary>
        public float ismksQ(float value)
        {
            return isMKS ? value * RecordEx._convertQpartam : value;
        }

        /// <summary>
        /// Builds a custom numeric format whose number of decimals depends on how many characters
        /// the integer part of value takes; a minus sign counts. With max = 5, 5.3 has c = 1 and
        /// gets "#0.0" plus four zeros, which is five decimals. 12.3 has c = 2, switches to
        /// "#0.000" and adds three zeros, which is six decimals. 123456.0 has c = 6, gets "#0.000",
        /// and the loop adds nothing.
        /// </summary>
        string format(float value, int max)
        {
            double d = Math.Truncate(value);
            int c = d.ToString().Length;
            string s = "#0.0";
            if (max - c <= 3) s = "#0.000";
            try
            {
                for (int i = 0; i < max - c; i++)
                {
                    s += "0";
                }
            }
            catch { }
            return s;
        }
        public bool Q_NS
        {
            get { return NStvbits[0]; }
            set { NStvbits[0] = value; OnPropertyChanged(() => Q_NS); }
        }

        /// <summary>
        /// Builds sQ from Q scaled by ismksQ, with decimals from format(Q, 5). When the Q flag is
        /// set, a cntQ of 3 replaces the value with "! --- "; otherwise the value gets a "!"
        /// prefix.
        /// </summary>
        private void setQ()
        {
            if (isEmpty)
            {
                // For an empty record sQ is blanked, as setQc blanks sQc.
                sQ = " ";
            }
            else if (NStvbits[0])
            {
                if (cntQ == 3)
                {
                    sQ = "! --- ";
                }
                else
                    sQ = "! " + ismksQ(Q).ToString(format(Q, 5));
            }
            else
                sQ = ismksQ(Q).ToString(format(Q, 5));
        }
        /// <summary>
        /// Print form that writes straight into sQ, replacing the display text until setQ runs
        /// again. It uses three fixed decimals instead of format.
        /// </summary>
        public void setQ_p()
        {
            if (isEmpty)
            {
                sQ = "";
            }
            else if (NStvbits[0])
            {
                if (cntQ == 3)
                {
                    sQ = "---!";
                }
                else
                    sQ = ismksQ(Q).ToString("f3") + "!";
            }
            else
                sQ = ismksQ(Q).ToString("f3");
        }
        public bool Qc_NS
        {
            get { return NStvbits[1]; }
            set { NStvbits[1] = value; OnPropertyChanged(() => Qc_NS); }
        }

        /// <summary>
        /// Same rules as setQ, applied to Qc and the NStvbits[1] flag; the decimals come from
        /// format(Q, 5).
        /// </summary>
        private void setQc()
        {
            if (isEmpty)
            {
                sQc = " ";
            }
            else
            if (NStvbits[1])
            {
                if (cntQ == 3)
                {
                    sQc = "! --- ";
                }
                else
                    sQc = "! " + ismksQ(Qc).ToString(format(Q, 5));
            }
            else
                sQc = ismksQ(Qc).ToString(format(Q, 5));
        }
        /// <summary>
        /// Overwrites sQc in the same way that setQ_p overwrites sQ. With cntQ = 3 it keeps the
        /// prefixed "! --- " form.
        /// </summary>
        public void setQc_p()
        {
            if (isEmpty)
            {
                sQc = "";
            }
            else if (NStvbits[1])
            {
                if (cntQ == 3)
                {
                    sQc = "! --- ";
                }
                else
                    sQc = ismksQ(Qc).ToString("F3") + "!";
            }
            else
                sQc = ismksQ(Qc).ToString("F3");
        }
        private string _sQc;
        public string sQc
        {
            get
            {
                return _sQc;

            }
            set { _sQc = value; OnPropertyChanged(() => sQc); }
        }

        #endregion
        #region sP
        /// <summary>
        /// Pressure marks occupy NSbits 0-2.
        /// </summary>
        public bool getP_ns(int i)
        {
            return NSbits[i];
        }

        public bool P_ns1
        {
            get { return NSbits[0]; }
            set { NSbits[0] = value; setSPi(0); OnPropertyChanged(() => P_ns1); }
        }
        public bool P_ns2
        {
            get { return NSbits[1]; }
            set { NSbits[1] = value; setSPi(1); OnPropertyChanged(() => P_ns2); }
        }
        public bool P_ns3
        {
            get { return NSbits[2]; }
            set { NSbits[2] = value; setSPi(2); OnPropertyChanged(() => P_ns3); }
        }
        /// <summary>
        /// fP1-fP3 expose pressure in the unit chosen by isMKS; the setter converts back before
        /// storing into P.
        /// </summary>
        public float fP1
        {
            get { return getfPi(0); }
            set { setfPi(0, value); OnPropertyChanged(() => fP1); }
        }
        public float fP2
        {
            get { return getfPi(1); }
            set { setfPi(1, value); OnPropertyChanged(() => fP2); }
        }
        public float fP3
        {
            get { return getfPi(2); }
            set { setfPi(2, value); OnPropertyChanged(() => fP3); }
        }

        /// <summary>
        /// With isMKS set, the stored value is divided by _convertPpartam, so 0.980665 reads as
        /// 10.0.
        /// </summary>
        private float getfPi(int i)
        {
            return isMKS ? P[i] / RecordEx._convertPpartam : P[i];
        }
        /// <summary>
        /// Inverse of getfPi: 10.0 written with isMKS set stores 0.980665, so reading it back
        /// returns 10.0. The returned string from setSPi is not kept.
        /// </summary>
        private void setfPi(int i, float value)
        {
            if (!isMKS) P[i] = value;
            else P[i] = value * RecordEx._convertPpartam;
            setSPi(i);
        }
        /// <summary>
        /// Negative P[i] shows as dashes. Other values go through getfPi and are formatted with
        /// three decimals using _provider, prefixed by "!" when NSbits[i] is set.
        /// </summary>
        private string setSPi(int i)
        {
            if (isEmpty) return " ";
            if (P[i] < 0.0f)
            {
                if (NSbits[i]) return "! --- ";
                else return " --- ";
            }
            else
                if (NSbits[i]) return "! " + getfPi(i).ToString("F" + 3, _provider);
            else return getfPi(i).ToString("F" + 3, _provider);

        }

        /// <summary>
        /// Print form of setSPi: empty records give "", and the mark follows the value, as in
        /// "10.000!" or "---!".
        /// </summary>
        public string setSPi_p(int i)
        {
            if (isEmpty) return "";
            if (P[i] < 0.0f)
            {
                if (NSbits[i]) return "---!";
                else return "---";
            }
            else
                if (NSbits[i]) return getfPi(i).ToString("F" + 3, _provider) + "!";
            else return getfPi(i).ToString("F" + 3, _provider);

        }
        /// <summary>
        /// Three slots, one per pressure channel.
        /// </summary>
        private string[] _sP;
        public string[] sP
        {
            get
            {
                return _sP;

            }
            set { _sP = value; OnPropertyChanged(() => sP); }
        }
        public string sP1
        {
            get { return sP[0]; }
            set { sP[0] = value; OnPropertyChanged(() => sP1); }
        }
        public string sP2
        {
            get { return sP[1]; }
            set { sP[1] = value; OnPropertyChanged(() => sP2); }
        }
        public string sP3
        {
            get { return sP[2]; }
            set { sP[2] = value; OnPropertyChanged(() => sP3); }
        }
        #endregion
        #region Tnr
        /// <summary>
        /// fTnr and sTnr are also notified because both are derived from _Tnr.
        /// </summary>
        override public uint Tnr
        {
            get { return _Tnr; }
            set
            {
                _Tnr = value; OnPropertyChanged(() => Tnr);
                OnPropertyChanged(() => fTnr);
                OnPropertyChanged(() => sTnr);

            }
        }
        /// <summary>
        /// Divides the stored count by 3600, so 5400 gives 1.5 and sTnr shows it with four
        /// decimals.
        /// </summary>
        public float fTnr
        {
            get { return (float)_Tnr / 3600.0f; }
        }
        public string sTnr
        {
            get
            {
                if (isEmpty) return "";
                return fTnr.ToString("F4", _provider);
            }
        }
        #endregion
        #region Tos
        /// <summary>
        /// fTos and sTos are derived from _Tos, so they are notified together with Tos.
        /// </summary>
        override public uint Tos
        {
            get { return _Tos; }
            set
            {
                _Tos = value; OnPropertyChanged(() => Tos);
                OnPropertyChanged(() => fTos);
                OnPropertyChanged(() => sTos);
            }
        }
        /// <summary>
        /// Same division by 3600 as fTnr; 7200 gives 2.0, and sTos shows two decimals.
        /// </summary>
        public float fTos
        {
            get { return (float)_Tos / 3600.0f; }
        }
        public string sTos
        {
            get
            {
                if (isEmpty) return "";
                return fTos.ToString("F2", _provider);
            }
        }
        #endregion
        #region Tns
        /// <summary>
        /// fTns and sTns are derived from _Tns, so they are notified together with Tns.
        /// </summary>
        override public uint Tns
        {
            get { return _Tns; }
            set
            {
                _Tns = value; OnPropertyChanged(() => Tns);
                OnPropertyChanged(() => fTns);
                OnPropertyChanged(() => sTns);
            }
        }
        /// <summary>
        /// Same division by 3600; sTns shows two decimals and is empty for an empty record.
        /// </summary>
        public float fTns
        {
            get { return (float)_Tns / 3600.0f; }
        }
        public string sTns
        {
            get
            {
                if (isEmpty) return "";
                return fTns.ToString("F2", _provider);
            }
        }
        #endregion
    }
}
