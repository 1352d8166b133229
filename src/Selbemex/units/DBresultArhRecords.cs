/*
 * Holds archive records for three pipelines as three observable lists, and builds a
 * VisibilityRecord per pipeline that flags which value columns (dM, Q, Qc, dV, dt) its records
 * need. Each ResultArhive supplies one ResultRecord per pipeline through Arch[0..2]. The list
 * constructor and the SetVal overloads wrap these as ResultRecordEx, add them to TV, and rebuild
 * VColumns through GetMostBoldArchive. getnewline picks one of two lookup variants from the
 * application's TreeCode, and both variants read the shared TreeFactory tables. SelectedTV and
 * Selectedvr hold the current pipeline's list and column record, and SetSelected switches both by
 * pipeline number.
 */
using SelbeMex.Common.Shem_TREE;
using DalriLin.Common;
using Unversal.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Termostat.units;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.units
{
    public class DBresultArhRecords : BaseModel
    {
        /// <summary>
        /// Both constructors fill this with three lists, one per pipeline index 0–2; the fixed
        /// loops and TV1–TV3 depend on that count.
        /// </summary>
        List<ObservableCollection<ResultRecordEx>> TV;

        private ObservableCollection<ResultRecordEx> _SelectedTV;
        private ObservableCollection<VisibilityRecord> _VColumns;
        private VisibilityRecord _Selectedvr;


        public DBresultArhRecords()
        {
            TV = new List<ObservableCollection<ResultRecordEx>>();
            for(int i=0;i<3;i++)TV.Add(new ObservableCollection<ResultRecordEx>());
            // A new instance starts on the first pipeline; VColumns is still empty, so Selectedvr
            // becomes null.
            SelectedTV = TV.First();

            VColumns = new ObservableCollection<VisibilityRecord>();
            Selectedvr = VColumns.FirstOrDefault();
        }
        /// <summary>
        /// Empties the three pipeline lists in place, so the instances behind TV1–TV3 survive, but
        /// sets the selection to null and swaps in a new empty VColumns.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < 3; i++)
            {
                TV[i].Clear();
            }
            SelectedTV = null;
            VColumns = new ObservableCollection<VisibilityRecord>();
            Selectedvr = VColumns.FirstOrDefault();
        }
        /// <summary>
        /// Sets the flag on every record of all three pipelines and calls OnisMKSUpdate on each
        /// one.
        /// </summary>
        public void SetIsMKS(bool ismks)
        {
            for (int i = 0; i < 3; i++)
            {
                foreach (var item in TV[i])
                {
                    item.isMKS = ismks;
                    item.OnisMKSUpdate();
                }
            }
        }

        public DBresultArhRecords(List<ResultArhive> ArhiveList)
        {
            VColumns = new ObservableCollection<VisibilityRecord>();

            TV = new List<ObservableCollection<ResultRecordEx>>();
            for (int i = 0; i < 3; i++) TV.Add(new ObservableCollection<ResultRecordEx>());

            VColumns = new ObservableCollection<VisibilityRecord>();
            foreach (ResultArhive RA in ArhiveList)
            {
                // Each archive adds one record to each of the three lists, so all three end with
                // ArhiveList.Count items in the same order; an Arch with fewer than three entries
                // throws out of the constructor.
                for (int i = 0; i < 3; i++) TV[i].Add(new ResultRecordEx(RA.Arch[i]));
            }
            SelectedTV = TV.First();
            // If building the column records throws, VColumns stays empty and Selectedvr stays
            // null.
            try
            {              
                VColumns = GetMostBoldArchive(ArhiveList).ToObservableCollection();
                Selectedvr = VColumns.FirstOrDefault();
            }
            catch { }
        }

        /// <summary>
        /// Appends one archive without clearing and without rebuilding VColumns, and moves the
        /// selection back to the first pipeline. It returns false if Arch has fewer than three
        /// entries, but the pipelines before the failing index keep the record already added.
        /// </summary>
        public bool SetVal(ResultArhive Arhive)
        {
            try
            {
                for (int i = 0; i < 3; i++) TV[i].Add(new ResultRecordEx(Arhive.Arch[i]));
                 SelectedTV = TV.First();
                 try
                 {

                 }
                 catch
                 {

                 }
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Rebuilds only the column records and leaves TV unchanged. Clear runs on the old
        /// collection before it is replaced, so anything still bound to the old instance sees it
        /// emptied.
        /// </summary>
        public void SetVColumns(List<ResultArhive> ArhiveList)
        {
            try
            {            
                VColumns.Clear();
                VColumns = GetMostBoldArchive(ArhiveList).ToObservableCollection();
                Selectedvr = VColumns.FirstOrDefault();
            }
            catch { }
        }
        /// <summary>
        /// Replaces the contents of all three lists and returns false only if filling them throws.
        /// A failure in the column rebuild is swallowed and still returns true. With an empty list,
        /// First throws for each pipeline, so VColumns holds three nulls.
        /// </summary>
        public bool SetVal(List<ResultArhive> ArhiveList)
        {
            try
            {
                for (int i = 0; i < 3; i++) TV[i].Clear();

                VColumns.Clear();

                              
                foreach (ResultArhive RA in ArhiveList)
                {
                    for (int i = 0; i < 3; i++) TV[i].Add(new ResultRecordEx(RA.Arch[i]));
                }
                SelectedTV = TV.First();
                try
                {
                    VColumns.Clear();
                    VColumns = GetMostBoldArchive(ArhiveList).ToObservableCollection();
                    Selectedvr= VColumns.FirstOrDefault();
                }
                catch { }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Same as the overload above, except that select_tv chooses the pipeline. An out-of-range
        /// select_tv throws at SelectedTV after the lists are already refilled, and the method
        /// returns false.
        /// </summary>
        public bool SetVal(List<ResultArhive> ArhiveList, int select_tv)
        {
            try
            {
                for (int i = 0; i < 3; i++) TV[i].Clear();
                VColumns.Clear();

                foreach (ResultArhive RA in ArhiveList)
                {
                    for (int i = 0; i < 3; i++) TV[i].Add(new ResultRecordEx(RA.Arch[i]));
                }
                SelectedTV = TV[select_tv];
                try
                {
                    VColumns.Clear();
                    VColumns = GetMostBoldArchive(ArhiveList).ToObservableCollection();
                    // VColumns is indexed by pipeline number; a pipeline whose lookup failed
                    // holds null.
                    Selectedvr = VColumns[select_tv];
                }
                catch { }
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// An out-of-range index leaves both selections unchanged. If VColumns is shorter than TV,
        /// SelectedTV has already switched when the second lookup fails.
        /// </summary>
        public void SetSelected(int selected)
        {
            try
            {
                // A pipeline whose lookup failed gives a null Selectedvr.
                SelectedTV = TV[selected];
                Selectedvr = VColumns[selected];
            }
            catch { }
        }

        /// <summary>
        /// These expose the pipeline lists directly. A setter replaces the list inside TV, but
        /// SelectedTV keeps the old list until it is assigned again.
        /// </summary>
        public ObservableCollection<ResultRecordEx> TV1 { get { return TV[0]; } set { TV[0]=value; } }
        public ObservableCollection<ResultRecordEx> TV2 { get { return TV[1]; } set { TV[1]=value; } }
        public ObservableCollection<ResultRecordEx> TV3 { get { return TV[2]; } set { TV[2]=value; } }

        /// <summary>
        /// Each setter raises a change notification, even when the new value is the same as the old
        /// one.
        /// </summary>
        public ObservableCollection<ResultRecordEx> SelectedTV { get {  return _SelectedTV; } set { _SelectedTV = value; OnPropertyChanged(() => SelectedTV); } }
        public ObservableCollection<VisibilityRecord> VColumns { get {  return _VColumns; } set { _VColumns = value; OnPropertyChanged(() => VColumns); } }
        public VisibilityRecord Selectedvr { get { return _Selectedvr; } set { _Selectedvr = value; OnPropertyChanged(() => Selectedvr); } }

        #region month day
        public VisibilityRecord getnewline1(int i, List<ResultArhive> ArhiveList)
        {
            // The record with the largest count in pipeline i supplies the shema and frt of the
            // result. OrderByDescending is stable, so the earliest of tied records wins; an empty
            // list throws here.
            ResultArhive _ResultArhive = ArhiveList.OrderByDescending(it => it.Arch[i].count).First();
            List<int> shemas = ArhiveList.Select(it => it.Arch[i].shema).Distinct().ToList();
            int shemaCount = shemas.Count;
            VisibilityRecord TempVisibilityRecord = new VisibilityRecord(_ResultArhive.Arch[i].shema, _ResultArhive.Arch[i].frt);
            
            var TF = (Singleton<AppContext>.Instance.TF as TreeFactory);
            foreach (var item0 in shemas)
            {
                List<int> frts = ArhiveList.Where(it => it.Arch[i].shema == item0).Select(it => it.Arch[i].frt).Distinct().ToList();
                int item1 = 0;
                // Shema 0 is given row 16, but in this variant no lookups are made for it.
                if (item0 == 0) item1 = 16;
                else
                {
                    item1 = item0 - 1;
                    // Example: shema 3 with frts {1,4} checks tmpVMQ[2,0,7] and tmpVMQ[2,3,7], and
                    // a 1 in either sets dM. Flags are only ever set to true, so any matching
                    // shema turns a flag on.
                    if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 7] == 1).ToList().Count != 0) TempVisibilityRecord.dM = true;
                    if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 8] == 1).ToList().Count != 0) TempVisibilityRecord.Q = true;
                    if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 9] == 1).ToList().Count != 0) TempVisibilityRecord.Qc = true;
                    if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 3] == 1).ToList().Count != 0) TempVisibilityRecord.dV = true;
                    // dt depends only on the shema row, not on frt.
                    if (TF.tmpTP[item1, 6] == 1) TempVisibilityRecord.dt = true;
                }
            }
            return TempVisibilityRecord; 
        }
        #endregion

        #region hour

        /// <summary>
        /// Mirrors getnewline1 but reads tmpVMQ_2 instead, and wraps each frt-based lookup in its
        /// own catch.
        /// </summary>
        public VisibilityRecord getnewline2(int i, List<ResultArhive> ArhiveList)
        {
            ResultArhive _ResultArhive = ArhiveList.OrderByDescending(it => it.Arch[i].count).First();
            List<int> shemas = ArhiveList.Select(it => it.Arch[i].shema).Distinct().ToList();
            int shemaCount = shemas.Count;
            int frtx = _ResultArhive.Arch[i].frt;
            // Only the constructor of the result sees frt 0 replaced by 1; the lookups below still
            // use the raw frt values.
            if (_ResultArhive.Arch[i].frt == 0) frtx = 1;
            VisibilityRecord TempVisibilityRecord = new VisibilityRecord(_ResultArhive.Arch[i].shema, frtx);

            var TF = (Singleton<AppContext>.Instance.TF as TreeFactory);
            foreach (var item0 in shemas)
            {
                List<int> frts = ArhiveList.Where(it => it.Arch[i].shema == item0).Select(it => it.Arch[i].frt).Distinct().ToList();
                int item1 = 0;
                if (item0 == 0) item1 = 16;
                else
                {
                    item1 = item0 - 1;
                    try
                    {
                        // The table is indexed by frt - 1, as in the other copies; each lookup
                        // has its own catch so an out-of-range frt skips only that column.
                        if (frts.Where(it => TF.tmpVMQ_2[item1, it - 1, 7] == 1).ToList().Count != 0) TempVisibilityRecord.dM = true;
                    }
                    catch { }
                    try
                    {
                        if (frts.Where(it => TF.tmpVMQ_2[item1, it - 1, 8] == 1).ToList().Count != 0) TempVisibilityRecord.Q = true;
                    }
                    catch { }
                    try
                    {
                        if (frts.Where(it => TF.tmpVMQ_2[item1, it - 1, 9] == 1).ToList().Count != 0) TempVisibilityRecord.Qc = true;
                    }
                    catch { }
                    try
                    {
                        if (frts.Where(it => TF.tmpVMQ_2[item1, it - 1, 3] == 1).ToList().Count != 0) TempVisibilityRecord.dV = true;
                    }
                    catch { }
                    // This lookup is outside any catch, so a failure here escapes to the caller.
                    if (TF.tmpTP[item1, 6] == 1) TempVisibilityRecord.dt = true;
                }
            }
            return TempVisibilityRecord; 
        }
        #endregion

        /// <summary>
        /// TreeCode -2, 0x10 and 0x1000 use the tmpVMQ_2 variant; 0x100 and every other value use
        /// the tmpVMQ variant.
        /// </summary>
        public VisibilityRecord getnewline(int i, List<ResultArhive> ArhiveList)
        {

            switch ((Singleton<AppContext>.Instance.TreeCode))
            {
                case -2:
                case 0x10:
                    return getnewline2(i, ArhiveList);
                case 0x100:
                    return getnewline1(i, ArhiveList); 
                  
                case 0x1000:
                    return getnewline2(i, ArhiveList);
                default:
                    return getnewline1(i, ArhiveList);
            }

        }

        /// <summary>
        /// Static form that works on a flat list of ResultRecordEx, one pipeline's records. Unlike
        /// getnewline1, it calls setTPVMflag and also runs the lookups for shema 0.
        /// </summary>
        public static VisibilityRecord sgetnewline1(int i, List<ResultRecordEx> ArhiveList)
        {
            ResultRecordEx _ResultArhive = ArhiveList.OrderByDescending(it => it.count).First();
            List<int> shemas = ArhiveList.Select(it => it.shema).Distinct().ToList();
            int shemaCount = shemas.Count;
            VisibilityRecord TempVisibilityRecord = new VisibilityRecord(_ResultArhive.shema, _ResultArhive.frt);
            // setTPVMflag receives the top record's count only when the records span more than one
            // shema.
            if (shemaCount > 1) TempVisibilityRecord.setTPVMflag(_ResultArhive.count);
            var TF = (Singleton<AppContext>.Instance.TF as TreeFactory);
            foreach (var item0 in shemas)
            {
                List<int> frts = ArhiveList.Where(it => it.shema == item0).Select(it => it.frt).Distinct().ToList();
                int item1 = 0;
                // Shema 0 maps to row 16, and every other shema shifts down by one; for example,
                // shema 1 maps to row 0.
                if (item0 == 0) item1 = 16;
                else item1 = item0 - 1;
                if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 7] == 1).ToList().Count != 0) TempVisibilityRecord.dM = true;
                if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 8] == 1).ToList().Count != 0) TempVisibilityRecord.Q = true;
                if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 9] == 1).ToList().Count != 0) TempVisibilityRecord.Qc = true;
                if (frts.Where(it => TF.tmpVMQ[item1, it - 1, 3] == 1).ToList().Count != 0) TempVisibilityRecord.dV = true;
                if (TF.tmpTP[item1, 6] == 1) TempVisibilityRecord.dt = true;
            }
            return TempVisibilityRecord;
        }

        /// <summary>
        /// Same as sgetnewline1 but reads tmpVMQ_2. No lookup has its own catch, so any failure
        /// escapes to the caller.
        /// </summary>
        public static VisibilityRecord sgetnewline2(int i, List<ResultRecordEx> ArhiveList)
        {
            ResultRecordEx _ResultArhive = ArhiveList.OrderByDescending(it => it.count).First();
            List<int> shemas = ArhiveList.Select(it => it.shema).Distinct().ToList();
            int shemaCount = shemas.Count;
            VisibilityRecord TempVisibilityRecord = new VisibilityRecord(_ResultArhive.shema, _ResultArhive.frt);
            if (shemaCount > 1) TempVisibilityRecord.setTPVMflag(_ResultArhive.count);
            var TF = (Singleton<AppContext>.Instance.TF as TreeFactory); 
            foreach(var item0 in shemas)
            {
                       List<int> frts = ArhiveList.Where(it => it.shema == item0).Select(it => it.frt).Distinct().ToList();
                       int item1 = 0;
                       if(item0==0) item1 = 16;
                       else item1 = item0-1;
                       
                       if (frts.Where(it => TF.tmpVMQ_2[item1, it-1, 7] == 1).ToList().Count!=0) TempVisibilityRecord.dM = true;
                       if (frts.Where(it => TF.tmpVMQ_2[item1, it-1, 8] == 1).ToList().Count != 0) TempVisibilityRecord.Q = true; 
                       if (frts.Where(it => TF.tmpVMQ_2[item1, it-1, 9] == 1).ToList().Count != 0) TempVisibilityRecord.Qc = true;
                       if (frts.Where(it => TF.tmpVMQ_2[item1, it-1, 3] == 1).ToList().Count != 0) TempVisibilityRecord.dV = true; 
                       if (TF.tmpTP[item1,6]==1) TempVisibilityRecord.dt=true;
            }
            return TempVisibilityRecord;
        }



        /// <summary>
        /// Routes TreeCode values exactly as the instance getnewline does.
        /// </summary>
        public static VisibilityRecord getnewline(int i, List<ResultRecordEx> ArhiveList)
        {

            switch ((Singleton<AppContext>.Instance.TreeCode))
            {
                case -2:
                case 0x10:
                    return sgetnewline2(i, ArhiveList);
                case 0x100:
                    return sgetnewline1(i, ArhiveList);
                case 0x1000:
                    return sgetnewline2(i, ArhiveList);
                default:
                    return sgetnewline1(i, ArhiveList);
            }
        }

        /// <summary>
        /// Returns one entry per pipeline in order 0, 1, 2; a pipeline whose lookup throws gets a
        /// null entry, so positions always match pipeline numbers.
        /// </summary>
        List<VisibilityRecord> GetMostBoldArchive(List<ResultArhive> ArhiveList)
        {
            List<VisibilityRecord> TempVRList = new List<VisibilityRecord>();
            try
            {
                TempVRList.Add(getnewline(0, ArhiveList));
            }
            catch { TempVRList.Add(null); }
            try
            {
                TempVRList.Add(getnewline(1, ArhiveList));
            }
            catch { TempVRList.Add(null); }
            try
            {
                TempVRList.Add(getnewline(2, ArhiveList));
            }
            catch { TempVRList.Add(null); }
            return TempVRList;
        }
        
   }
}
