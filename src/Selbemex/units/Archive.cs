/*
 * Holds one archive entry as a list of three Record objects, one per ТВ, exposed as TV1, TV2 and
 * TV3 by index 0, 1 and 2, plus a selected record and a record number. Setters raise change
 * notifications through BaseModel so bound views refresh. TV1–TV3 return null instead of throwing
 * when the list is missing or too short.
 */
using DalriLin.Common;
using System.Collections.Generic;
using System.Linq;

namespace SelbeMex.units
{
    /// <summary>
    /// собственный формат хранения архива
    /// </summary>
    public class Archive:DalriLin.Common.BaseModel
    {
        /// <summary>
        /// порядковый номер записи
        /// </summary>
        public int RecordNum { get; set; }

        /// <summary>
        /// Backing list for Arch. Index 0, 1 and 2 map to TV1, TV2 and TV3, so readers of those
        /// properties rely on at least three entries.
        /// </summary>
        private List<Record> _Arch;
        protected Record _SelectedRecord;

        //принудительно загоняет. только для создания для отображения заголовка
        public Archive()
        {
            RecordNum = 0;
            Arch = new List<Record>();
            // Three empty records are added so TV1–TV3 all resolve and First() below has something
            // to select.
            for (int i = 0; i < 3; i++) Arch.Add(new Record());
            SelectedRecord = Arch.First();
        }

        public Archive(Archive Copy)
        {
            RecordNum = Copy.RecordNum;
            // In a new instance Arch is still null here, so a fresh list is made rather than one
            // shared with Copy.
            if (Arch == null) Arch = new List<Record>(); else
                Arch.Clear();
            // Only the first three entries are taken. The same Record objects are added, so both
            // archives share them. Copy must hold at least three entries or this throws.
            for (int i = 0; i < 3; i++) Arch.Add(Copy.Arch[i]);
            SelectedRecord = Copy.SelectedRecord;
        }

        /// <summary>
        /// данные каждого ТВ
        /// </summary>
        public List<Record> Arch
        {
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
        /// параметры ТВ1
        /// </summary>
        public Record TV1
        {
            get
            {
                // Any failure, such as a null Arch or an empty list, yields null instead of an
                // exception.
                try { return Arch[0]; } catch { return null; };
            }
            set
            {
                // A failed write is swallowed, yet the change notification below still fires.
                try { Arch[0] = value; } catch { };
                OnPropertyChanged(() => TV1);
            }
        }

        /// <summary>
        /// параметры ТВ2
        /// </summary>
        public Record TV2
        {
            get
            {
                try { return Arch[1]; } catch { return null; };
            }
            set
            {
                try { Arch[1] = value; } catch { };
                OnPropertyChanged(() => TV2);
            }
        }
        /// <summary>
        /// параметры ТВ3
        /// </summary>
        public Record TV3
        {
            get
            {
                try { return Arch[2]; } catch { return null; };
            }
            set
            {
                try { Arch[2] = value; } catch { };
                OnPropertyChanged(() => TV3);
            }
        }
        /// <summary>
        /// выбранный в таблице ТВ
        /// </summary>
        public Record SelectedRecord
        {
            get
            {
                return _SelectedRecord;
            }
            set
            {
                _SelectedRecord = value;
                OnPropertyChanged(() => SelectedRecord);
            }
        }
    }
}
