/*
 * Keeps an archive of result records in two forms: a flat list, StandartArh, and two
 * DBresultArhRecords stores that receive the records split by TV1.db value 0 and 1. SelectBD
 * points at whichever store is active. The constructors and the SetVal overloads rebuild both
 * forms from a source list, in some cases filtered by a date range and headed by one extra record
 * placed ahead of the real ones. Begin and End hold the range and, while AType is ResultArhiv, are
 * widened to whole days. Every setter raises a change notification through BaseModel so bound
 * views can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriLin.Common;
using Termostat.Common.Interfaces;

namespace SelbeMex.units
{
    
    /// <summary>
    /// BD1 and BD2 read BD's two slots directly, so BD must already hold two entries before either
    /// is used; every constructor adds both before anything else touches them.
    /// </summary>
    public class ResultArhivePage:BaseModel
    {
        private ArchType _AType;
        public ArchType AType 
        { 
            get { return _AType; }
            set { _AType = value; OnPropertyChanged(() => AType);}
        }

        /// <summary>
        /// Setting BD1 or BD2 replaces the slot in BD but leaves SelectBD on the previous object if
        /// that one was selected.
        /// </summary>
        public DBresultArhRecords BD1 
        { 
            get { return BD[0];}
            set { BD[0] = value; OnPropertyChanged(() => BD1);} }

        public DBresultArhRecords BD2 
        { 
            get { return BD[1];}
            set { BD[1] = value; OnPropertyChanged(() => BD2);} }
        
        /// <summary>
        /// Index 0 holds records whose TV1.db is 0 and index 1 those whose TV1.db is 1; records
        /// with any other db value reach only StandartArh.
        /// </summary>
        private List<DBresultArhRecords> BD;

        private DBresultArhRecords _SelectBD;
        public DBresultArhRecords SelectBD 
        { 
            get { return _SelectBD; } 
            set { _SelectBD = value; OnPropertyChanged(() => SelectBD); }
        }
        
        public List <ResultArhive> _StandartArh;

        public List<ResultArhive> StandartArh { 
            get { return _StandartArh; }
            set { _StandartArh = value;  OnPropertyChanged(() => StandartArh);}
        }

        /// <summary>
        /// Forwards the flag to both stores, then notifies on SelectBD so views showing the active
        /// store redraw.
        /// </summary>
        public void SetIsMKS(bool ismks)
        {
            BD.ForEach(it => it.SetIsMKS(ismks));
            OnPropertyChanged(() => SelectBD);
        }
         
        private DateTime _Begin;
        
        public DateTime Begin { 
            get { return _Begin;}
            // Reads _AType at the moment of assignment, so AType must be set before Begin; with
            // ResultArhiv a value at 14:37 is stored as 00:00:00 of the same day.
            set { 
                switch(_AType)
                    {
                        case ArchType.ResultArhiv:  _Begin = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);  break;
                        default: _Begin = value;  break;
                    }
                    OnPropertyChanged(() => Begin); 
                }            
        }

        private DateTime _End;
        
        public DateTime End { 
            
            get { return _End;} 
            // With ResultArhiv a value at 08:10 becomes 23:59:59 of the same day, so Begin through
            // End covers whole days.
            set { 
                switch(_AType)
                    {
                        case ArchType.ResultArhiv:  _End = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);  break;
                        default: _End = value;  break;
                    }
                    OnPropertyChanged(() => End); 
                }
        }

        /// <summary>
        /// _AType is written through the field before Begin and End are assigned, so their setters
        /// already truncate to whole days.
        /// </summary>
        public ResultArhivePage()
        {
            _AType = Termostat.Common.Interfaces.ArchType.ResultArhiv;
            StandartArh = new List<ResultArhive>();
            BD = new List<DBresultArhRecords>();
            BD.Add(new DBresultArhRecords());
            BD.Add(new DBresultArhRecords());
            SelectBD = BD.First();
            Begin = DateTime.Now;
            End = DateTime.Now;
        }

        /// <summary>
        /// Resets the type, empties both stores, reselects the first one and resets the range to
        /// today; StandartArh keeps its contents.
        /// </summary>
        public void Claer()
        {
            _AType = Termostat.Common.Interfaces.ArchType.ResultArhiv;
            BD[0].Clear();
            BD[1].Clear();
            SelectBD = BD.First();
            Begin = DateTime.Now;
            End = DateTime.Now;
        }
        /// <summary>
        /// value must be 0 or 1; any other index makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetSelected(int value)
        {
            SelectBD = BD[value];
        }

        

        

        /// <summary>
        /// StandartArh gets a new list holding the same item references as ArhiveList, so clearing
        /// it later does not touch the caller's list.
        /// </summary>
        public ResultArhivePage(List <ResultArhive > ArhiveList )
        {
            
            StandartArh = new List<ResultArhive>();
            foreach (var item in ArhiveList)
                StandartArh.Add(item);
            _AType = Termostat.Common.Interfaces.ArchType.ResultArhiv;
            
            BD = new List<DBresultArhRecords>();
            List<ResultArhive> arh1 = ArhiveList.Where(it => it.TV1.db == 0).ToList();
            List<ResultArhive> arh2 = ArhiveList.Where(it => it.TV1.db == 1).ToList();
            BD.Add(new DBresultArhRecords(arh1));      
            BD.Add(new DBresultArhRecords(arh2));    
            SelectBD=BD.First();
            Begin = DateTime.Now;
            End = DateTime.Now;
        }

        /// <summary>
        /// Filtering uses the raw __Begin and __End inclusively, while the Begin and End properties
        /// assigned afterwards are widened to whole days, so a record later on __End's day than
        /// __End itself is excluded yet lies inside End.
        /// </summary>
        public ResultArhivePage(List<ResultArhive> ArhiveList, DateTime __Begin, DateTime __End)
        {
            _AType = Termostat.Common.Interfaces.ArchType.ResultArhiv;            
            StandartArh = new List<ResultArhive>();
            foreach (var item in ArhiveList)
                StandartArh.Add(item);
            BD = new List<DBresultArhRecords>();
            List<ResultArhive> selectResult = ArhiveList.Where(it => it.TV1.DT >= __Begin && it.TV1.DT <= __End).ToList();
            List<ResultArhive> arh1 = selectResult.Where(it => it.TV1.db == 0).ToList();
            List<ResultArhive> arh2 = selectResult.Where(it => it.TV1.db == 1).ToList();
            BD.Add(new DBresultArhRecords(arh1));
            BD.Add(new DBresultArhRecords(arh2));
            SelectBD = BD.First();
            Begin = __Begin;
            End = __End;
        }
         

        /// <summary>
        /// Refills StandartArh and both stores from the whole list with no date filter. Any
        /// exception is swallowed and reported as false, by which point StandartArh may already
        /// have been cleared or partly refilled.
        /// </summary>
        public bool SetVal(List<ResultArhive> ArhiveList)
        {            
            try
            {
                StandartArh.Clear();
                foreach(var item in ArhiveList)
                    StandartArh.Add(item);

                List<ResultArhive> arh1 = ArhiveList.Where(it => it.TV1.db == 0).ToList();
                List<ResultArhive> arh2 = ArhiveList.Where(it => it.TV1.db == 1).ToList();
                BD1.SetVal(arh1);
                BD2.SetVal(arh2);
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        public bool SetVal(List<ResultArhive> ArhiveList, int select_tv)
        {
            try
            {
                StandartArh.Clear();

                // When the list is empty, no synthetic record is added and StandartArh ends up
                // empty like the input.
                ResultArhive first = ArhiveList.FirstOrDefault();
                
                if (first != null)
                {
                    // The synthetic record is dated exactly one day before the first record's
                    // TV1.DT, with fractional seconds dropped: a first record at 08:15:30.250
                    // gives 08:15:30 on the previous day.
                    DateTime _dt = first.TV1.DT;
                    DateTime dt = new DateTime( _dt.Year,  _dt.Month,  _dt.Day,  _dt.Hour,  _dt.Minute,  _dt.Second);
                    dt = dt.AddDays(-1);
                    ResultArhive zero = new ResultArhive();
                    // For each of the three Arch entries, copies shema, frt and db from the first
                    // record and zeroes all three M and V values.
                    for (int i=0; i < 3; i++)
                    {
                        zero.Arch[i].DT = dt;
                        zero.Arch[i].shema = first.Arch[i].shema;
                        zero.Arch[i].frt = first.Arch[i].frt;
                        zero.Arch[i].db = first.Arch[i].db;
                        for(int q=0;q<3;q++)
                        { 
                            zero.Arch[i].M[q] = 0.0; zero.Arch[i].V[q] = 0.0;  
                        }
                    }
                    // Only StandartArh receives the synthetic record; the stores below get
                    // ArhiveList unchanged.
                    StandartArh.Add(zero);
                }
                foreach (var item in ArhiveList)
                    StandartArh.Add(item);

                List<ResultArhive> arh1 = ArhiveList.Where(it => it.TV1.db == 0).ToList();
                List<ResultArhive> arh2 = ArhiveList.Where(it => it.TV1.db == 1).ToList();
                BD1.SetVal(arh1, select_tv);
                BD2.SetVal(arh2, select_tv);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads a single record into BD1 only and makes BD1 the active store, while BD2 keeps its
        /// previous contents. StandartArh ends up holding just the zero-valued record built from
        /// Arhive, and that list is what BD1.SetVColumns receives.
        /// </summary>
        public bool SetVal(ResultArhive Arhive, int select_tv, bool isMKS)
        {
            try
            {
                StandartArh.Clear();

                ResultArhive first = Arhive;

                if (first != null)
                {
                    DateTime _dt = first.TV1.DT;
                    DateTime dt = new DateTime(_dt.Year, _dt.Month, _dt.Day, _dt.Hour, _dt.Minute, _dt.Second);
                    dt = dt.AddDays(-1);
                    ResultArhive zero = new ResultArhive();
                    for (int i = 0; i < 3; i++)
                    {
                        zero.Arch[i].DT = dt;
                        zero.Arch[i].shema = first.Arch[i].shema;
                        zero.Arch[i].frt = first.Arch[i].frt;
                        zero.Arch[i].db = first.Arch[i].db;
                        for (int q = 0; q < 3; q++)
                        {
                            zero.Arch[i].M[q] = 0.0; zero.Arch[i].V[q] = 0.0;
                        }
                    }
                    StandartArh.Add(zero);
                }

                BD1.SetVal(Arhive);
                BD1.SetVColumns(StandartArh);
                BD1.SetIsMKS(isMKS);
                SelectBD = BD1;
                return true;
            }
            catch
            {
                return false;
            }
        }

        
        /// <summary>
        /// Selects records whose TV1.DT lies between __Begin and the last second of __End's day,
        /// both ends inclusive. __Begin itself is not truncated, and Begin and End are not updated
        /// here.
        /// </summary>
        public bool SetVal(List<ResultArhive> ArhiveList, DateTime __Begin, DateTime __End,int select_tv)
        {
                        
            try
            {
                StandartArh.Clear();

                DateTime __End1 = new DateTime(__End.Year, __End.Month, __End.Day, 23, 59, 59);

                List<ResultArhive> selectResult = ArhiveList.Where(it => it.TV1.DT >= __Begin && it.TV1.DT <= __End1).ToList();
                if (selectResult != null)
                {
                    ResultArhive first = selectResult.FirstOrDefault();
                    if (first != null)
                    {
                        // If the first selected record is not record number 0, the record numbered
                        // one lower is taken from the unfiltered list and placed ahead instead of
                        // a synthetic one: a range starting at record 12 is headed by record 11,
                        // even though 11 falls outside the range.
                        if (first.RecordNum != 0)
                        {
                            ResultArhive asrArhive = ArhiveList.FirstOrDefault(it => it.RecordNum == first.RecordNum - 1);
                            StandartArh.Add(asrArhive);
                        }
                        else
                        {
                            // Record number 0 has no predecessor, so the same zero-valued record
                            // as in the other overloads is built from it.
                            DateTime _dt = first.TV1.DT;
                            DateTime dt = new DateTime(_dt.Year, _dt.Month, _dt.Day, _dt.Hour, _dt.Minute, _dt.Second);
                            dt = dt.AddDays(-1);
                            ResultArhive zero = new ResultArhive();
                            for (int i = 0; i < 3; i++)
                            {
                                zero.Arch[i].DT = dt;
                                zero.Arch[i].shema = first.Arch[i].shema;
                                zero.Arch[i].frt = first.Arch[i].frt;
                                zero.Arch[i].db = first.Arch[i].db;
                                for (int q = 0; q < 3; q++)
                                {
                                    zero.Arch[i].M[q] = 0.0; zero.Arch[i].V[q] = 0.0;
                                }
                            }
                            StandartArh.Add(zero);
                        }
                        
                    }

                    foreach (var item in selectResult)
                        StandartArh.Add(item);

                    // The stores receive only the filtered records, without the leading record
                    // added to StandartArh.
                    List<ResultArhive> arh1 = selectResult.Where(it => it.TV1.db == 0).ToList();
                    List<ResultArhive> arh2 = selectResult.Where(it => it.TV1.db == 1).ToList();
                    BD1.SetVal(arh1, select_tv);
                    BD2.SetVal(arh2, select_tv);
                    return true;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
