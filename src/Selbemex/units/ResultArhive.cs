/*
 * Groups one archive record's number with its three per-pipeline ResultRecord entries, kept in
 * Arch at indexes 0–2.
 */
using System.Collections.Generic;

namespace SelbeMex.units
{
    public class ResultArhive
    {
        /// <summary>
        /// Номер записи в архиве
        /// </summary>
        public int RecordNum { get; set; }
        
        /// <summary>
        /// Starts with three fresh records, so the TV1–TV3 accessors and index 0–2 lookups work
        /// right away.
        /// </summary>
        public ResultArhive()
        {
            Arch = new List<ResultRecord>();
            for (int i = 0; i < 3; i++) Arch.Add(new ResultRecord());
            RecordNum = 0;
            
        }
        public ResultArhive(ResultArhive Copy)
        {
            RecordNum = Copy.RecordNum;
            // _Arch is always null at this point, so a new list is created. A Copy with fewer than
            // three Arch entries throws.
            if (Arch == null) Arch = new List<ResultRecord>(); else Arch.Clear();
            // Adds Copy's first three entries to this instance's own new list.
            for (int i = 0; i < 3; i++) Arch.Add(Copy.Arch[i]);
        }
        private List<ResultRecord> _Arch;

        /// <summary>
        /// Массив архивов 3 трубопровода
        /// </summary>
        public List<ResultRecord> Arch { 
            get
            {
                return _Arch;
            }
            set
            {
                _Arch = value;
            }
        }
        /// <summary>
        /// A null or short Arch makes the getter return null and the setter do nothing, with no
        /// exception.
        /// </summary>
        public ResultRecord TV1
        {
            get { try { return Arch[0]; } catch { return null; } }
            set { try { Arch[0] = value; } catch { } }
        }
        public ResultRecord TV2 
        {
            get { try { return Arch[1]; } catch { return null; } }
            set { try { Arch[1]=value; } catch { } }
        }
        public ResultRecord TV3
        {
            get { try { return Arch[2]; } catch { return null; } }
            set { try { Arch[2]=value; } catch { } }
        }
    }
}
