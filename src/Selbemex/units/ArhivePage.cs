/*
 * Backs one archive view by keeping every loaded Archive in StandartArh and splitting the items
 * into two DBArhRecords banks by the db field of each item's TV1: db 0 goes to bank 0 and db 1 to
 * bank 1. One bank at a time is exposed as SelectBD for the table. Begin and End hold the shown
 * time range, rounded to the archive type's period. Constructors and the SetVal overloads fill the
 * banks, and the last two overloads then copy per-ТВ settings from the application's tree builder
 * into both banks.
 */
using SelbeMex.units;
using System;
using System.Collections.Generic;
using System.Linq;
using Termostat.ContentClasess;
using Termostat.Common.Interfaces;
using DalriLin.Common;
using Termostat.TreeBuilder;
using Unversal.Interfaces;
using Termostat.units;
using System.Linq.Expressions;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.units
{
    /// <summary>
    /// класс описывающий все страницы
    /// </summary>
    public class ArhivePage : BaseModel
    {
        /// <summary>
        /// Decides how Begin and End are rounded. The constructors that take a type set it before
        /// assigning those properties.
        /// </summary>
        private ArchType _AType;
        public ArchType AType
        {
            get { return _AType; }
            set { _AType = value; OnPropertyChanged(() => AType); }
        }

        //стандартная структура
        public List<Archive> StandartArh;
        //буфер
        private List<DBArhRecords> BD;
        /// <summary>
        /// список полел для отображения в таблице, структура оставлена замер
        /// </summary>
        public DBArhRecords BD1
        {
            get { return BD[0]; }
            set { BD[0] = value; OnPropertyChanged(() => BD1); }
        }
        public DBArhRecords BD2
        {
            get { return BD[1]; }
            set { BD[1] = value; OnPropertyChanged(() => BD2); }
        }
        //новое
        private DBArhRecords _SelectBD;
        /// <summary>
        /// The bank the table shows. It starts as bank 0 and is switched by SetSelected.
        /// </summary>
        public DBArhRecords SelectBD
        {
            get { return _SelectBD; }
            set { _SelectBD = value;  OnPropertyChanged(() => SelectBD); }
        }

        //если надо управлять с мкс, но нужно оставить красоту интерфеса внешной
        /// <summary>
        /// по умолчанию мкс = 0, для выбранного архива задает нужное значение
        /// </summary>
        /// <param name="ismks"></param>
        public void SetIsMKS(bool ismks)
        {
            // Both banks get the flag, not only the selected one. Notifying SelectBD makes a view
            // bound to the selected bank re-read it.
            BD.ForEach(it => it.SetIsMKS(ismks));
            OnPropertyChanged(() => SelectBD);
        }

        /// <summary>
        /// Устанавливает парметры
        /// </summary>
        /// <param name="__BD"></param>
        /// <param name="tv"></param>
        /// <param name="__cntdt"></param>
        /// <param name="__dmin"></param>
        /// <param name="__cntQ"></param>
        public void SetParams(int __BD, int tv, int __cntdt, float __dmin, int __cntQ)
        {
            // __BD picks bank 0 or 1 and tv picks the ТВ inside it. Both BD1 and BD2 are notified
            // because either index may be passed.
            BD[__BD].SetParams(tv, __cntdt, __dmin, __cntQ);
            OnPropertyChanged(() => BD1);
            OnPropertyChanged(() => BD2);
        }

        /// <summary>
        /// _AType stays at its enum default here, so Begin and End are rounded by whatever case
        /// that value falls into.
        /// </summary>
        public ArhivePage()
        {
            StandartArh = new List<Archive>();
            BD = new List<DBArhRecords>();
            BD.Add(new DBArhRecords());
            BD.Add(new DBArhRecords());

            SelectBD = BD.First();
            NeedRecreateBuf = true;

            // _Begin must exist before the Begin setter runs, because the setter writes into
            // _Begin through SetValue_n rather than replacing it. The second object only carries
            // the value to round.
            _Begin = new DateTContent(DateTime.Now, "Начало", 0);
            Begin = new DateTContent(DateTime.Now, "Начало", 0);
            // The lamp flag is turned off on the held object, since that is the one the page
            // keeps.
            _Begin.NeedShowLamp = false;
            _End = new DateTContent(DateTime.Now, "окончание", 1);
            End = new DateTContent(DateTime.Now, "окончание", 1);
            _End.NeedShowLamp = false;
        }

        public ArhivePage(ArchType AT)
        {
            _AType = AT;
            StandartArh = new List<Archive>();
            BD = new List<DBArhRecords>();
            BD.Add(new DBArhRecords());
            BD.Add(new DBArhRecords());

            NeedRecreateBuf = true;
            SelectBD =  BD.First();

            _Begin = new DateTContent(DateTime.Now, "Начало", 0);
            Begin = new DateTContent(DateTime.Now, "Начало", 0);
            _Begin.NeedShowLamp = false;
            _End = new DateTContent(DateTime.Now, "окончание", 1);
            End = new DateTContent(DateTime.Now, "окончание", 1);
            _End.NeedShowLamp = false;
        }
        //установить выбранный
        public void SetSelected(int value)
        {
            // 0 selects the db 0 bank and 1 the db 1 bank. Any other value throws
            // ArgumentOutOfRangeException.
            SelectBD = BD[value];
        }

        private bool _NeedRecreateBuf;
        /// <summary>
        /// для установки связи для перепостроения таблицы
        /// </summary>
        public bool NeedRecreateBuf
        {
            // Set to true after the banks are filled so a bound view knows to rebuild its table.
            get { return _NeedRecreateBuf; }
            set { _NeedRecreateBuf = value; OnPropertyChanged(() => NeedRecreateBuf); }
        }

        /// <summary>
        /// конструктор просмотра архива, отображается полностью, пользователь сам ставит даты
        /// </summary>
        /// <param name="AT"></param>
        /// <param name="ArhiveList"></param>
        public ArhivePage(ArchType AT, List<Archive> ArhiveList)
        {
            _AType = AT;
            BD = new List<DBArhRecords>();
            StandartArh = new List<Archive>();
            foreach (Archive it in ArhiveList) StandartArh.Add(it);
            // Items are split by TV1.db. An item with any other db value stays in StandartArh but
            // enters neither bank, and an item with a null TV1 throws here.
            var TV1List = ArhiveList.Where(it => it.TV1.db == 0).ToList();
            var TV2List = ArhiveList.Where(it => it.TV1.db == 1).ToList();
            BD.Add(new DBArhRecords(TV1List));
            BD.Add(new DBArhRecords(TV2List));

            NeedRecreateBuf = true;
            SelectBD = BD.First();

            _Begin = new DateTContent(DateTime.Now, "Начало", 0);
            Begin = new DateTContent(DateTime.Now, "Начало", 0);
            _Begin.NeedShowLamp = false;
            _End = new DateTContent(DateTime.Now, "окончание", 1);
            End = new DateTContent(DateTime.Now, "окончание", 1);
            _End.NeedShowLamp = false;
        }

        public ArhivePage(ArchType AT, List<Archive> ArhiveList, DateTime __Begin, DateTime __End)
        {
            _AType = AT;
            BD = new List<DBArhRecords>();

            StandartArh = new List<Archive>();
            foreach (Archive it in ArhiveList) StandartArh.Add(it);

            // The filter uses the raw bounds inclusively, while Begin and End below store them
            // rounded. For example, an hour archive with __Begin 14:37 keeps items from 14:37 but
            // shows 14:00.
            var TVList = ArhiveList.Where(it => it.TV1.DT >= __Begin && it.TV1.DT <= __End).ToList();
            var TV1List = TVList.Where(it => it.TV1.db == 0).ToList();
            var TV2List = TVList.Where(it => it.TV1.db == 1).ToList();
            BD.Add(new DBArhRecords(TV1List));
            BD.Add(new DBArhRecords(TV2List));

            NeedRecreateBuf = true;
            SelectBD = BD.First();

            _Begin = new DateTContent(__Begin, "Начало", 0);
            Begin = new DateTContent(__Begin, "Начало", 0);
            _Begin.NeedShowLamp = false;
            _End = new DateTContent(__End, "окончание", 1);
            End = new DateTContent(__End, "окончание", 1);
            _End.NeedShowLamp = false;
        }
        /// <summary>
        /// Установка переменной
        /// </summary>
        /// <param name="ArhiveList"></param>
        public bool SetVal(List<Archive> ArhiveList)
        {
            try
            {
                // This overload appends to StandartArh without clearing it, unlike the other two.
                // Any exception makes it return false, and changes already made stay in place.
                foreach (Archive it in ArhiveList) StandartArh.Add(it);
                var TV1List = ArhiveList.Where(it => it.TV1.db == 0).ToList();
                var TV2List = ArhiveList.Where(it => it.TV1.db == 1).ToList();
                BD1.SetVal(TV1List);
                BD2.SetVal(TV2List);
                NeedRecreateBuf = true;
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool SetVal(List<Archive> ArhiveList, int select_tv)
        {
            try
            {
                // Cleared first, so StandartArh ends up holding just this list.
                StandartArh.Clear();
                foreach (Archive it in ArhiveList) StandartArh.Add(it);
                var TV1List = ArhiveList.Where(it => it.TV1.db == 0).ToList();
                var TV2List = ArhiveList.Where(it => it.TV1.db == 1).ToList();
                BD1.SetVal(TV1List, select_tv, AType);
                BD2.SetVal(TV2List, select_tv, AType);
                // For each of the three ТВ, bank 0 takes cnt_dt, dt_min and cnt_Q from the tree
                // builder's DB1 and bank 1 takes them from DB2. If TBuilder is not a Tree_Builder,
                // the as-cast yields null, the access throws and the method returns false. Each
                // SetParams call raises two notifications, so the loop raises twelve.
                for (int __tv = 0; __tv < 3; __tv++)
                {
                    SetParams(0, __tv, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB1.TVs[__tv].cnt_dt.Value, (float)(AppContext.Instance.TBuilder as Tree_Builder).DB1.TVs[__tv].dt_min.Value, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB1.TVs[__tv].cnt_Q.Value);
                    SetParams(1, __tv, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB2.TVs[__tv].cnt_dt.Value, (float)(AppContext.Instance.TBuilder as Tree_Builder).DB2.TVs[__tv].dt_min.Value, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB2.TVs[__tv].cnt_Q.Value);

                }
                NeedRecreateBuf = true;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// установка данных для наблюдения, но для определенной временной области
        /// </summary>
        /// <param name="ArhiveList"></param>
        /// <param name="__Begin"></param>
        /// <param name="__End"></param>
        public bool SetVal(List<Archive> ArhiveList, DateTime __Begin, DateTime __End, int select_tv)
        {
            try
            {
                StandartArh.Clear();
                // Only records inside the inclusive range are kept, both in StandartArh and in the
                // two banks. The begin goes through the Begin setter, so it is rounded down to the
                // hour or day as the driver's read start is (the range box writes it unrounded).
                Begin = new DateTContent(__Begin, "Начало", 0);
                // The lower bound is the rounded Begin and the upper bound is the raw __End. End
                // itself is not changed here.
                var TVList = ArhiveList.Where(it => it.TV1.DT >= Begin.Value && it.TV1.DT <= __End).ToList();
                foreach (Archive it in TVList) StandartArh.Add(it);


                // Only the in-range items are split, so both banks see the same window as
                // StandartArh.
                var TV1List = TVList.Where(it => it.TV1.db == 0).ToList();
                var TV2List = TVList.Where(it => it.TV1.db == 1).ToList();
                BD1.SetVal(TV1List, select_tv, AType);
                BD2.SetVal(TV2List, select_tv, AType);
                for (int __tv = 0; __tv < 3; __tv++)
                {
                    SetParams(0, __tv, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB1.TVs[__tv].cnt_dt.Value, (float)(AppContext.Instance.TBuilder as Tree_Builder).DB1.TVs[__tv].dt_min.Value, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB1.TVs[__tv].cnt_Q.Value);
                    SetParams(1, __tv, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB2.TVs[__tv].cnt_dt.Value, (float)(AppContext.Instance.TBuilder as Tree_Builder).DB2.TVs[__tv].dt_min.Value, (int)(AppContext.Instance.TBuilder as Tree_Builder).DB2.TVs[__tv].cnt_Q.Value);

                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Upload()
        {
            // Re-raises both notifications so bound views re-read the range after its objects were
            // changed in place by SetValue_n.
            OnPropertyChanged(() => Begin);
            OnPropertyChanged(() => End);
        }

        private DateTContent _Begin;
        public DateTContent Begin
        {
            get { return _Begin; }
            // Only value.Value is read, and the passed object is not kept. For an hour archive,
            // 14:37:12 becomes 14:00:00. For a day or month archive, it becomes 00:00:00 of the
            // same day. Other types keep the value unchanged.
            set { switch (_AType)
                {
                    case ArchType.HourArhiv:
                        _Begin.SetValue_n(new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, value.Value.Hour, 0, 0)); break;

                    case ArchType.DayArhiv: case ArchType.MonthArhiv:
                        _Begin.SetValue_n(new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, 00, 0, 0)); break;
                    default:
                        _Begin.SetValue_n(value.Value); break;
                }
                OnPropertyChanged(() => Begin); }
        }
        private DateTContent _End;
        public DateTContent End
        {
            get { return _End; }
            set {
                // Mirrors Begin but rounds up to the end of the period. For an hour archive,
                // 14:37:12 becomes 14:59:59. For a day or month archive, it becomes 23:59:59 of
                // the same day. This way an inclusive range covers the whole last hour or day.
                switch (_AType)
                {
                    case ArchType.HourArhiv:
                        _End.SetValue_n(new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, value.Value.Hour, 59, 59)); break;
                    case ArchType.DayArhiv: 
                    case ArchType.MonthArhiv:
                        _End.SetValue_n(new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, 23, 59, 59)); break;
                    default:
                        _End.SetValue_n(value.Value); break;
                }
                OnPropertyChanged(() => End); }
        }

    }
}
