/*
 * Keeps the state of a three-channel page: each channel holds a growing list of curRecord
 * readings, a remembered selected reading and one VisibilityRecord column descriptor. SetSelected
 * points the SelectedTV, SelectedRecored and Selectedvr properties at one channel. The SetNew
 * overloads append one reading per channel, rebuild the column descriptors from every stored
 * reading, and then re-run SetSelected so the bound properties follow the new data. Column
 * descriptors come from GetMostBoldArchive, which asks getnewline for each channel, and getnewline
 * picks getnewline1 or getnewline2 from the application's TreeCode. Indexes 0 to 2 are assumed
 * throughout, so TV, selectedrecoreds and VColumns stay in step by position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using DalriLin.Common;
using SelbeMex.Common;
using System.Windows.Controls;
using SelbeMex.Common.Shem_TREE;
using Unversal.Interfaces;
using Termostat.units;
using Termostat.TreeBuilder;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.units
{
    public class CurPage:BaseModel
    {
        

        /// <summary>
        /// Index of the channel shown. SetSelected stores any value it is given, so an out-of-range
        /// index is kept and every later SetSelected call throws and swallows the error again.
        /// </summary>
        private int selected;

        /// <summary>
        /// Remembered reading per channel, by position. SetNew sets each slot to the reading it
        /// just appended, and selectedTV1, selectedTV2 and selectedTV3 read and write slots 0, 1
        /// and 2.
        /// </summary>
        private List<curRecord> selectedrecoreds;

        private curRecord _SelectedRecored;

        private ObservableCollection<curRecord> _SelectedTV;

        private ObservableCollection<VisibilityRecord> _VColumns;

        private VisibilityRecord _Selectedvr;

        public CurPage()
        {
            TV = new ObservableCollection<curRecord>[3];
            selectedrecoreds = new List<curRecord>();
            for (int i=0;i<3;i++)
            {
                TV[i] = new ObservableCollection<curRecord>();                
                // The collection is still empty, so each slot starts as the default value. The
                // list still needs three entries because later code writes to it by index rather
                // than adding.
                selectedrecoreds.Add(TV[i].FirstOrDefault());
            }
            SelectedRecored = selectedrecoreds.First();
            SelectedTV = TV.First();
            VColumns = new ObservableCollection<VisibilityRecord>();
            // VColumns is empty here, so Selectedvr starts null.
            Selectedvr = VColumns.FirstOrDefault();
            selected = 0;
        }

        public ObservableCollection<curRecord>[] TV { get; set; }


        /// <summary>
        /// The three assignments run in turn. If VColumns has fewer entries than the index, as
        /// after Clear or a failed rebuild, SelectedTV and SelectedRecored are already switched
        /// when VColumns[selected] throws, and Selectedvr keeps its previous value.
        /// </summary>
        public void SetSelected(int _selected)
        {
            try
            {
                selected = _selected;
                SelectedTV = TV[selected];
                SelectedRecored = selectedrecoreds[selected];
                Selectedvr = VColumns[selected];
            }
            catch
            {

            }
}

        /// <summary>
        /// Writes go to the remembered slot only, and SelectedRecored does not change until
        /// SetSelected runs again.
        /// </summary>
        public  curRecord selectedTV1 { get { return selectedrecoreds[0]; } set { selectedrecoreds[0] = value; OnPropertyChanged(() => selectedTV1); } }
        public  curRecord selectedTV2 { get { return selectedrecoreds[1]; } set { selectedrecoreds[1] = value; OnPropertyChanged(() => selectedTV2); } }
        public  curRecord selectedTV3 { get { return selectedrecoreds[2]; } set { selectedrecoreds[2] = value; OnPropertyChanged(() => selectedTV3); } }
        public  curRecord SelectedRecored { get
            {
                return _SelectedRecored;
                
            }
            set
            {
                try
                {
                    _SelectedRecored = value;
                }
                catch
                {

                }
                OnPropertyChanged(() => SelectedRecored);
            }
            
        }
        public  ObservableCollection<curRecord> TV1 { get => TV[0]; set => TV[0]=value; }
        public  ObservableCollection<curRecord> TV2 { get => TV[1]; set => TV[1]=value; }
        public  ObservableCollection<curRecord> TV3 { get => TV[2]; set => TV[2]=value; }

        internal void Clear()
        {
            for (int i = 0; i < 3; i++)
            {
                TV[i].Clear();
                // The channel is now empty, so its slot is reset to the default value.
                selectedrecoreds[i] = TV[i].FirstOrDefault();
            }
            SelectedRecored = selectedrecoreds.First();
            SelectedTV = TV.First();
            // Selectedvr is taken before VColumns is cleared. The SetSelected call below cannot
            // replace it, because indexing the empty VColumns throws inside its try.
            Selectedvr = VColumns.FirstOrDefault();
            VColumns.Clear();
            SetSelected(selected);
        }

        public ObservableCollection<curRecord> SelectedTV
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

        public ObservableCollection<VisibilityRecord> VColumns { get => _VColumns; set { _VColumns = value; OnPropertyChanged(() => VColumns); } }

        public VisibilityRecord Selectedvr { get => _Selectedvr; set { _Selectedvr = value; OnPropertyChanged(() => Selectedvr); } }

        public List<VisibilityRecord> ShemSettings(curRecord element)
        {
            List<VisibilityRecord> vrs = new List<VisibilityRecord>();
            // Returns a one-entry list built from the element's scheme and frt, with none of the
            // table lookups that getnewline does.
            vrs.Add(new VisibilityRecord(element.shema, element.frt));
            return vrs;
        }
        private VisibilityRecord getnewline1(int i,TreeFactory TF)
        {
            // The channel's reading with the highest count sets the base scheme and frt; First
            // throws on an empty channel, and GetMostBoldArchive swallows that so the channel gets
            // a null column record.
            curRecord rec0 = TV[i].OrderByDescending(it => it.count).First();
            // These are the distinct schemes present in the channel. When there is more than one,
            // setTPVMflag is called with the count of the top reading.
            List<int> list = TV[i].Select(it => it.shema).Distinct().ToList();
            int Mrco = list.Count();
            VisibilityRecord vrs = new VisibilityRecord(rec0.shema, rec0.frt);
            if (Mrco > 1)
                vrs.setTPVMflag(rec0.count);

            foreach (int sh in list)
            {
                
                List<int> dlist = TV[i].Where(dt => dt.shema == sh).Select(it => it.frt).Distinct().ToList();
                int position=0;
                // Scheme 0 maps to table row 16 and scheme n to row n-1; for example, scheme 5
                // reads row 4.
                if(sh==0)
                {
                    position = 16;
                }
                else
                {
                    position = sh-1;
                }
                // frt is used 1-based, so frt 3 reads index 2, and an frt outside the table's
                // bounds throws, which leaves the channel's record null. Flags are only ever set
                // to true, so across schemes they act as an OR: one matching frt in any scheme is
                // enough.
                if (dlist.Where(it => TF.tmpVMQ[position,it-1,7] == 1).ToList().Count != 0)
                    vrs.dM = true;

                if (dlist.Where(it => TF.tmpVMQ[position, it - 1, 8] == 1).ToList().Count != 0)
                    vrs.Q = true;
                if (dlist.Where(it => TF.tmpVMQ[position, it - 1, 9] == 1).ToList().Count != 0)
                    vrs.Qc = true;
                if (dlist.Where(it => TF.tmpVMQ[position, it - 1, 3] == 1).ToList().Count != 0)
                    vrs.dV = true;
               
                // dt depends on the scheme row alone, not on frt.
                if(TF.tmpTP[position,6]==1) 
                    vrs.dt = true;

            }
            return vrs;
        }
        /// <summary>
        /// Runs the same steps as getnewline1, but the flag lookups read tmpVMQ_2, while dt still
        /// reads tmpTP.
        /// </summary>
        private VisibilityRecord getnewline2(int i, TreeFactory TF)
        {
            curRecord rec0 = TV[i].OrderByDescending(it => it.count).First();
            List<int> list = TV[i].Select(it => it.shema).Distinct().ToList();
            int Mrco = list.Count();
            VisibilityRecord vrs = new VisibilityRecord(rec0.shema, rec0.frt);
            if (Mrco > 1)
                vrs.setTPVMflag(rec0.count);

            foreach (int sh in list)
            {

                List<int> dlist = TV[i].Where(dt => dt.shema == sh).Select(it => it.frt).Distinct().ToList();
                int position=0;
                if(sh==0)
                {
                    position = 16;
                }
                else
                {
                    position = sh-1;
                }
                if (dlist.Where(it => TF.tmpVMQ_2[position, it - 1, 7] == 1).ToList().Count != 0)
                    vrs.dM = true;

                if (dlist.Where(it => TF.tmpVMQ_2[position, it - 1, 8] == 1).ToList().Count != 0)
                    vrs.Q = true;
                if (dlist.Where(it => TF.tmpVMQ_2[position, it - 1, 9] == 1).ToList().Count != 0)
                    vrs.Qc = true;
                if (dlist.Where(it => TF.tmpVMQ_2[position, it - 1, 3] == 1).ToList().Count != 0)
                    vrs.dV = true;

                if (TF.tmpTP[position, 6] == 1) vrs.dt = true;

            }
            return vrs;
        }

        private VisibilityRecord getnewline(int i, TreeFactory TF)
        {
            // TreeCode -1, 0 and 256 use tmpVMQ, while -2, 16 and 4096 use tmpVMQ_2, and any other
            // code falls back to tmpVMQ. For example, TreeCode 16 goes to getnewline2.
            switch (Singleton<AppContext>.Instance.TreeCode)
            {
                case -1:
                case 0:
                case 256:
                    return this.getnewline1(i, TF);
                case -2:
                case 16:
                case 4096:
                    return this.getnewline2(i, TF);
                default:
                    return this.getnewline1(i, TF);
            }
        }
        /// <summary>
        /// Each channel is tried on its own. A failing channel keeps its position with a null
        /// record, so positions match the channel index.
        /// </summary>
        private List<VisibilityRecord> GetMostBoldArchive(curRecord[] tV, TreeFactory TF)
        {
            List<VisibilityRecord> ver = new List<VisibilityRecord>();
            try
            {
                ver.Add(getnewline(0,TF));
            }
            catch
            {
                ver.Add(null);
            }
            try
            {
                ver.Add(getnewline(1,TF));
            }
            catch
            {
                ver.Add(null);
            }
            try
            {
                ver.Add(getnewline(2,TF));
            }
            catch
            {
                ver.Add(null);
            }
            return ver;
        }

        internal void SetNew(curRecord[] tV)
        {

            
                // Each incoming record is copied with the curRecord constructor and appended, and
                // the copy becomes the channel's remembered selection. tV needs at least three
                // entries, or this loop throws out of SetNew.
                for (int i = 0; i < 3; i++)
                {
                    TV[i].Add(new curRecord(tV[i]));
                    selectedrecoreds[i] = TV[i].Last();
                }
            try
            {
                // If the rebuild throws, VColumns stays cleared, and the SetSelected call below
                // then leaves Selectedvr unchanged.
                VColumns.Clear();
                // Assigning a new collection, rather than refilling the old one, goes through the
                // setter and so raises the VColumns change notification.
                VColumns = GetMostBoldArchive(tV, Singleton<AppContext>.Instance.TF).ToObservableCollection();
            }
            catch
            {

            }

            // Reapplies the current channel so that SelectedTV, SelectedRecored and Selectedvr
            // point at the fresh data.
            SetSelected(selected);
        }

        /// <summary>
        /// Follows the same flow as SetNew(curRecord[]), but builds each record with the ismks flag
        /// and applies the channel's own mask setting before appending it.
        /// </summary>
        internal void SetNew(curRecord[] tV,bool ismks)
        {
            for (int i = 0; i < 3; i++)
            {
                curRecord r = new curRecord(tV[i],ismks);
                switch (i)
                {
                    case 0:
                        // Channels 0, 1 and 2 take mask_ns_out1, mask_ns_out2 and mask_ns_out3.
                        // The cast of TBuilder to Tree_Builder sits outside any try, so a failure
                        // here ends SetNew with the earlier channels already extended.
                        r.setValueUNSd_1(((Tree_Builder)(object)Singleton<AppContext>.Instance.TBuilder).settings_Do.mask_ns_out1.Value);
                        break;
                    case 1:
                        r.setValueUNSd_1(((Tree_Builder)(object)Singleton<AppContext>.Instance.TBuilder).settings_Do.mask_ns_out2.Value);
                        break;
                    case 2:
                        r.setValueUNSd_1(((Tree_Builder)(object)Singleton<AppContext>.Instance.TBuilder).settings_Do.mask_ns_out3.Value);
                        break;
                }

                TV[i].Add(r);
                selectedrecoreds[i] = TV[i].Last();
            }
            try
            {
                VColumns.Clear();
                VColumns = GetMostBoldArchive(tV, Singleton<AppContext>.Instance.TF).ToObservableCollection();
            }
            catch
            {

            }
            SetSelected(selected);
        }
    }
}
