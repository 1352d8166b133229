/*
 * Turns a list of archives into three parallel record tables for display, plus one
 * column-visibility row per table and a current selection. Entry n of each Archive's Arch becomes
 * a RecordEx in table n, so each table gets one row per archive, in archive order. A table's
 * visibility row takes shema and frt from the entry with the largest count. It then turns on the
 * dM, Q, Qc, dV and dt flags by looking up each shema/frt pair in flag arrays on the
 * application-wide TreeFactory singleton, and TreeCode picks which array. The constructors and
 * both SetVal overloads rebuild the tables, the per-table picks and the visibility rows together,
 * and SetSelected then switches SelectedTV, SelectedRecored and Selectedvr to one table index.
 */
using SelbeMex.Common;
using DalriLin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using SelbeMex.units;
using Unversal.Interfaces;
using Termostat.Common.Interfaces;

namespace SelbeMex.units
{
    public class DBArhRecords : BaseModel
    {
        /// <summary>
        /// The three tables; index n holds the RecordEx made from Arch[n] of every archive. Both
        /// constructors add exactly three collections and nothing adds more, so indexes 0 to 2 are
        /// what TV1 to TV3, SetVal and SetSelected rely on.
        /// </summary>
        List<ObservableCollection<RecordEx>> TV = new List<ObservableCollection<RecordEx>>();
        public DBArhRecords()
        {
            for (int i = 0; i < 3; i++)
            {
                TV.Add(new ObservableCollection<RecordEx>());
                // With no data each FirstOrDefault gives null, so selectedrecoreds holds three
                // nulls; selectedTV1 to selectedTV3 need it to have three entries.
                selectedrecoreds.Add(TV[i].FirstOrDefault());
            }
            SelectedRecored = selectedrecoreds.First();
            SelectedTV = TV.First();
            VColumns = new ObservableCollection<VisibilityRecord>();
            Selectedvr = VColumns.FirstOrDefault();
        }
        public DBArhRecords(List<Archive> ArhiveList)
        {
            VColumns = new ObservableCollection<VisibilityRecord>();
            for (int i = 0; i < 3; i++)
            {
                TV.Add(new ObservableCollection<RecordEx>());
            }
            VColumns = new ObservableCollection<VisibilityRecord>();
            // Every archive must have at least three Arch entries; a shorter one throws here and
            // nothing in this constructor catches it, so construction fails.
            foreach (var it in ArhiveList)
            {
                for (int i = 0; i < 3; i++)
                    TV[i].Add(new RecordEx(it.Arch[i]));
            }
            // Cleared before the refill so the list holds exactly three picks, one per table.
            selectedrecoreds.Clear();
            for (int i = 0; i < 3; i++)
                selectedrecoreds.Add(TV[i].FirstOrDefault());
            SelectedRecored = selectedrecoreds.First();
            SelectedTV = TV.First();
            try
            {
                // If this line throws, VColumns stays the empty collection set above and
                // Selectedvr keeps its default.
                VColumns = BConverter.ToObservableCollection(GetMostBoldArchive(ArhiveList));
                Selectedvr = VColumns.FirstOrDefault();
            }
            catch { }
        }
        /// <summary>
        /// Builds the visibility row for table i from tmpVMQ. Ordering by count descending and
        /// taking First picks the entry with the highest count, the earliest archive on ties
        /// because OrderByDescending is stable; an empty list throws here. Then, for each distinct
        /// shema, it collects that shema's distinct frt values and sets a flag when any of them has
        /// 1 in the matching tmpVMQ slot: 7 for dM, 8 for Q, 9 for Qc and 3 for dV.
        /// </summary>
        private VisibilityRecord getnewline1(int i, List<Archive> ArhiveList)
        {
            Archive dest = ArhiveList.OrderByDescending(it => it.Arch[i].count).First();
            List<int> _listshemall = ArhiveList.Select(it => it.Arch[i].shema).Distinct().ToList();
            int _collshemobshghstart = _listshemall.Count();
            VisibilityRecord dest2 = new VisibilityRecord(dest.Arch[i].shema, dest.Arch[i].frt);
            Common.Shem_TREE.TreeFactory TF = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF;
            foreach (var _shema in _listshemall)
            {
                List<int> _listfrt = ArhiveList.Where(it => it.Arch[i].shema == _shema).Select(it => it.Arch[i].frt).Distinct().ToList();
                int sk = 0;
                // shema 0 maps sk to 16 but checks no flags, so entries with shema 0 add nothing
                // to the row.
                if (_shema == 0)
                {
                    sk = 16;
                }
                else
                {
                    // shema and frt are 1-based in the data but the arrays are 0-based: shema 3
                    // with frt 2 reads tmpVMQ[2, 1, 7] for dM. Flags are only ever set to true
                    // here, so one matching pair anywhere in the list is enough to turn a column
                    // on.
                    sk = _shema - 1;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 7] == 1).ToList().Count != 0) dest2.dM = true;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 8] == 1).ToList().Count != 0) dest2.Q = true;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 9] == 1).ToList().Count != 0) dest2.Qc = true;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 3] == 1).ToList().Count != 0) dest2.dV = true;
                    // dt depends on the shema alone, not on frt: it reads slot 6 of tmpTP for that
                    // shema.
                    if (TF.tmpTP[sk, 6] == 1) //22
                    {
                        dest2.dt = true; //23
                    }
                }
            }
            return dest2;

        }
        /// <summary>
        /// Same steps as getnewline1, but dM, Q, Qc and dV come from tmpVMQ_2; dt still comes from
        /// tmpTP.
        /// </summary>
        private VisibilityRecord getnewline2(int i, List<Archive> ArhiveList)
        {
            Archive dest = ArhiveList.OrderByDescending(it => it.Arch[i].count).First();
            List<int> _listshemall = ArhiveList.Select(it => it.Arch[i].shema).Distinct().ToList();
            int _collshemobshghstart = _listshemall.Count();
            VisibilityRecord dest2 = new VisibilityRecord(dest.Arch[i].shema, dest.Arch[i].frt);
            Common.Shem_TREE.TreeFactory TF = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF;
            foreach (var _shema in _listshemall)
            {
                List<int> _listfrt = ArhiveList.Where(it => it.Arch[i].shema == _shema).Select(it => it.Arch[i].frt).Distinct().ToList();
                int sk = 0;
                if (_shema == 0)
                {
                    sk = 16;
                }
                else
                {
                    sk = _shema - 1;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 7] == 1).ToList().Count != 0) dest2.dM = true;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 8] == 1).ToList().Count != 0) dest2.Q = true;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 9] == 1).ToList().Count != 0) dest2.Qc = true;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 3] == 1).ToList().Count != 0) dest2.dV = true;
                    if (TF.tmpTP[sk, 6] == 1) //22
                    {
                        dest2.dt = true; //23
                    }
                }
            }
            return dest2;

        }
        private VisibilityRecord getnewline(int i, List<Archive> ArhiveList)
        {
            // TreeCode is read from the application singleton on each call: 16, 4096 and -2 use
            // tmpVMQ_2, while 256, -1, 0 and any other value use tmpVMQ.
            switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
            {
                case 16: return getnewline2(i, ArhiveList);
                case 256: return getnewline1(i, ArhiveList);
                case 4096: return getnewline2(i, ArhiveList);
                case -2: return getnewline2(i, ArhiveList);
                case -1: return getnewline1(i, ArhiveList);
                case 0: return getnewline1(i, ArhiveList);
            }
            return getnewline1(i, ArhiveList);
        }
        /// <summary>
        /// Static twin of getnewline1 for a flat list of records from one table; it reads shema,
        /// frt and count straight from each RecordEx.
        /// </summary>
        public static VisibilityRecord sgetnewline1(int i, List<RecordEx> ArhiveList)
        {
            RecordEx dest = ArhiveList.OrderByDescending(it => it.count).First();
            List<int> _listshemall = ArhiveList.Select(it => it.shema).Distinct().ToList();
            int _collshemobshghstart = _listshemall.Count();
            VisibilityRecord dest2 = new VisibilityRecord(dest.shema, dest.frt);
            Common.Shem_TREE.TreeFactory TF = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF;
            foreach (var _shema in _listshemall)
            {
                List<int> _listfrt = ArhiveList.Where(it => it.shema == _shema).Select(it => it.frt).Distinct().ToList();
                int sk = 0;
                if (_shema == 0)
                {
                    sk = 16;
                }
                else
                {
                    sk = _shema - 1;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 7] == 1).ToList().Count != 0) dest2.dM = true;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 8] == 1).ToList().Count != 0) dest2.Q = true;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 9] == 1).ToList().Count != 0) dest2.Qc = true;
                    if (_listfrt.Where(it => TF.tmpVMQ[sk, it - 1, 3] == 1).ToList().Count != 0) dest2.dV = true;
                    if (TF.tmpTP[sk, 6] == 1)
                    {
                        dest2.dt = true;
                    }
                }
            }
            return dest2;

        }
        /// <summary>
        /// Static twin of getnewline2, working on records instead of archives.
        /// </summary>
        public static VisibilityRecord sgetnewline2(int i, List<RecordEx> ArhiveList)
        {
            RecordEx dest = ArhiveList.OrderByDescending(it => it.count).First();
            List<int> _listshemall = ArhiveList.Select(it => it.shema).Distinct().ToList();
            int _collshemobshghstart = _listshemall.Count();
            VisibilityRecord dest2 = new VisibilityRecord(dest.shema, dest.frt);
            Common.Shem_TREE.TreeFactory TF = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TF;
            foreach (var _shema in _listshemall)
            {
                List<int> _listfrt = ArhiveList.Where(it => it.shema == _shema).Select(it => it.frt).Distinct().ToList();
                int sk = 0;
                if (_shema == 0)
                {
                    sk = 16;
                }
                else
                {
                    sk = _shema - 1;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 7] == 1).ToList().Count != 0) dest2.dM = true;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 8] == 1).ToList().Count != 0) dest2.Q = true;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 9] == 1).ToList().Count != 0) dest2.Qc = true;
                    if (_listfrt.Where(it => TF.tmpVMQ_2[sk, it - 1, 3] == 1).ToList().Count != 0) dest2.dV = true;
                    if (TF.tmpTP[sk, 6] == 1)
                    {
                        dest2.dt = true;
                    }
                }
            }
            return dest2;
        }
        /// <summary>
        /// Same TreeCode dispatch as the instance getnewline, so code outside the class can build a
        /// visibility row from records it already holds.
        /// </summary>
        public static VisibilityRecord getnewline(int i, List<RecordEx> ArhiveList)
        {
            switch (Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.TreeCode)
            {
                case 16: return sgetnewline2(i, ArhiveList);
                case 256: return sgetnewline1(i, ArhiveList);
                case 4096: return sgetnewline2(i, ArhiveList);
                case -2: return sgetnewline2(i, ArhiveList);
                case -1: return sgetnewline1(i, ArhiveList);
                case 0: return sgetnewline1(i, ArhiveList);
            }
            return sgetnewline1(i, ArhiveList);
        }
        /// <summary>
        /// Each table is built in its own try block; a failure for one table gives a null row, so
        /// VColumns[n] matches TV[n].
        /// </summary>
        private List<VisibilityRecord> GetMostBoldArchive(List<Archive> ArhiveList)
        {
            List<VisibilityRecord> dest2 = new List<VisibilityRecord>();
            try
            {
                // An empty ArhiveList makes First throw for every table, so the result is three
                // null rows rather than an empty list.
                dest2.Add(getnewline(0, ArhiveList));
            }
            catch { dest2.Add(null); }
            try
            {
                dest2.Add(getnewline(1, ArhiveList));
            }
            catch { dest2.Add(null); }
            try
            {
                dest2.Add(getnewline(2, ArhiveList));
            }
            catch { dest2.Add(null); }
            return dest2;
        }
        /// <summary>
        /// Refills the existing collections in place, so views bound to TV1 to TV3 see the change
        /// through the collections' own change events. Returns false if filling throws, for example
        /// on an archive with fewer than three Arch entries, leaving the tables partly filled.
        /// </summary>
        public bool SetVal(List<Archive> ArhiveList)
        {
            try
            {
                for (int i = 0; i < 3; i++)
                    TV[i].Clear();
                VColumns.Clear();
                foreach (var it in ArhiveList)
                {
                    for (int i = 0; i < 3; i++)
                        TV[i].Add(new RecordEx(it.Arch[i]));
                }
                selectedrecoreds.Clear();
                for (int i = 0; i < 3; i++)
                    selectedrecoreds.Add(TV[i].FirstOrDefault());
                // Table 0 is shown after this reload, whatever table was selected before.
                SelectedRecored = selectedrecoreds.First();
                SelectedTV = TV.First();
                try
                {
                    // The old VColumns collection is emptied before a new one replaces it, so
                    // anything still holding the old collection sees it empty.
                    VColumns.Clear();
                    VColumns = BConverter.ToObservableCollection(GetMostBoldArchive(ArhiveList));
                    Selectedvr = VColumns.FirstOrDefault();
                }
                catch { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks every record of all three tables and calls OnisMKSUpdate after each assignment.
        /// Records made by a later SetVal are new objects, so this call does not reach them.
        /// </summary>
        public void SetIsMKS(bool ismks)
        {
            foreach (var rv in TV)
            {
                foreach (var r in rv)
                {
                    r.isMKS = ismks;
                    r.OnisMKSUpdate();
                }
            }
        }
        /// <summary>
        /// Доп параметры перезагружаемой записи
        /// </summary>
        /// <param name="tv">таблица данных</param>
        /// <param name="__cntdt">кол-во отклонений</param>
        /// <param name="__dmin">отклонения +-</param>
        public void SetParams(int tv, int __cntdt, float __dmin, int __cntQ)
        {
            // A tv outside 0 to 2 throws and is not caught here; __cntQ is passed on to each
            // record together with the other two values.
            foreach (var r in TV[tv])
            {
                r.setParams(__cntdt, __dmin, __cntQ);
            }
        }
        /// <summary>
        /// Same as SetVal above, but records are created with the archive type and the table shown
        /// is select_tv, which must be 0 to 2 or the outer catch returns false. SelectedRecored
        /// takes the first row of table select_tv.
        /// </summary>
        public bool SetVal(List<Archive> ArhiveList, int select_tv, ArchType AT)
        {
            try
            {
                for (int i = 0; i < 3; i++)
                    TV[i].Clear();
                VColumns.Clear();
                foreach (var it in ArhiveList)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        TV[i].Add(new RecordEx(it.Arch[i], AT));
                    }
                }
                // An invalid select_tv throws here after the tables were already refilled, so the
                // caller gets false with new data in TV1 to TV3 but the previous selection and
                // visibility rows.
                SelectedTV = TV[select_tv];
                selectedrecoreds.Clear();
                for (int i = 0; i < 3; i++)
                    selectedrecoreds.Add(TV[i].FirstOrDefault());
                SelectedRecored = selectedrecoreds[select_tv];
                try
                {
                    VColumns.Clear();
                    VColumns = BConverter.ToObservableCollection(GetMostBoldArchive(ArhiveList));
                    // A table whose row failed gives a null Selectedvr; the method still returns
                    // true.
                    Selectedvr = VColumns[select_tv];
                }
                catch
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Holds one of the TV collections by reference, so rows added to that table also show
        /// through SelectedTV.
        /// </summary>
        ObservableCollection<RecordEx> _SelectedTV;
        /// <summary>
        /// One picked record per table, refilled with three entries on every load; SetSelected
        /// copies entry n into SelectedRecored.
        /// </summary>
        List<RecordEx> selectedrecoreds = new List<RecordEx>();
        /// <summary>
        /// The steps run in order and the catch swallows any failure, so an index out of range
        /// partway through leaves the earlier assignments done. After the default constructor
        /// VColumns is empty: SetSelected(0) sets SelectedTV and SelectedRecored, then throws at
        /// VColumns[0] and skips the three notifications.
        /// </summary>
        public void SetSelected(int selected)
        {
            try
            {
                SelectedTV = TV[selected];
                SelectedRecored = selectedrecoreds[selected];
                Selectedvr = VColumns[selected];
                // All three picks are announced because SetVal refills selectedrecoreds without
                // raising these properties.
                OnPropertyChanged(() => selectedTV1);
                OnPropertyChanged(() => selectedTV2);
                OnPropertyChanged(() => selectedTV3);
            }
            catch
            {

            }
        }
        VisibilityRecord _Selectedvr;
        /// <summary>
        /// Reads and writes the table 0 pick in selectedrecoreds; writing does not change
        /// SelectedRecored until SetSelected(0) copies it there.
        /// </summary>
        public RecordEx selectedTV1
        {
            get
            {
                return selectedrecoreds[0];
            }
            set
            {
                selectedrecoreds[0] = value;
                OnPropertyChanged(() => selectedTV1);
            }
        }
        /// <summary>
        /// Same as selectedTV1, for table 1.
        /// </summary>
        public RecordEx selectedTV2
        {
            get
            {
                return selectedrecoreds[1];
            }

            set
            {
                selectedrecoreds[1] = value;
                OnPropertyChanged(() => selectedTV2);
            }
        }
        /// <summary>
        /// Same as selectedTV1, for table 2.
        /// </summary>
        public RecordEx selectedTV3
        {
            get
            {
                return selectedrecoreds[2];
            }
            set
            {
                selectedrecoreds[2] = value;
                OnPropertyChanged(() => selectedTV3);
            }
        }
        RecordEx _SelectedRecored;

        /// <summary>
        /// Separate from selectedTV1 to selectedTV3: setting it does not write back into
        /// selectedrecoreds.
        /// </summary>
        public RecordEx SelectedRecored
        {
            get
            {
                return _SelectedRecored;
            }
            set
            {
                try
                {
                    _SelectedRecored = value;

                }
                catch { }
                OnPropertyChanged(() => SelectedRecored);
            }
        }
        /// <summary>
        /// The setter swaps the collection held in TV but raises no change notification and does
        /// not touch SelectedTV, which keeps pointing at the old collection if this table was
        /// shown.
        /// </summary>
        public ObservableCollection<RecordEx> TV1
        {
            get
            {
                return TV[0];
            }

            set
            {
                TV[0] = value;
            }
        }

        public ObservableCollection<RecordEx> TV2
        {
            get
            {
                return TV[1];
            }

            set
            {
                TV[1] = value;
            }
        }

        public ObservableCollection<RecordEx> TV3
        {
            get
            {
                return TV[2];
            }

            set
            {
                TV[2] = value;
            }
        }

        public ObservableCollection<RecordEx> SelectedTV
        {
            get
            {
                return _SelectedTV;
            }
            set
            {
                _SelectedTV = value;
                OnPropertyChanged(() => SelectedTV);
            }
        }
        ObservableCollection<VisibilityRecord> _VColumns;
        /// <summary>
        /// After a load it holds one row per table, with index n matching TV[n]; a row may be null
        /// when it could not be built.
        /// </summary>
        public ObservableCollection<VisibilityRecord> VColumns
        {
            get
            {
                return _VColumns;
            }
            set
            {
                _VColumns = value;
                OnPropertyChanged(() => VColumns);
            }
        }
        /// <summary>
        /// May be null when the row for the current table could not be built.
        /// </summary>
        public VisibilityRecord Selectedvr
        {
            get
            {
                return _Selectedvr;
            }
            set
            {
                _Selectedvr = value;
                OnPropertyChanged(() => Selectedvr);
            }
        }

        /// <summary>
        /// Unlike getnewline, this takes shema and frt from each Arch entry of a single archive and
        /// looks up no flags, giving one row per entry rather than always three.
        /// </summary>
        public List<VisibilityRecord> ShemSettings(Archive arhive)
        {
            List<VisibilityRecord> dest = new List<VisibilityRecord>();
            foreach (var it in arhive.Arch)
            {
                dest.Add(new VisibilityRecord(it.shema, it.frt));
            }
            return dest;
        }
    }

}
