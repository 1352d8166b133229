/*
 * Builds the list of measurement schemes for a scheme-selection window and tracks the chosen
 * scheme and its FRT. Three constructors filter the entries of the shared TreeFactory's basearray,
 * and CreateShems turns each kept entry into a Shemch, attaching new FRTch objects built from the
 * entries that the application context's FRTmatrix holds for that scheme number. The fourth
 * constructor instead takes matching entries from a collection it is given. SelectedItem fills in
 * a default FRT, and SetShemParam finds a scheme by number and makes it the selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalriLin.Common;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.units;
using Unversal.Interfaces;
using AppContext = Termostat.units.AppContext;

namespace SelbeMex.Model
{
    /// <summary>
    /// Модель окна выбора схемы измерения ТВ: список схем (из TreeFactory и матрицы ФРТ сеанса),
    /// выбранная схема и ее ФРТ.
    /// </summary>
    public class ShemChangedWinModel : BaseModel
    {
        private ObservableCollection<Shemch> _Shems;
        private Shemch _SelectedItem;

        /// <summary>
        /// Все схемы (ТВ1)
        /// </summary>
        public ShemChangedWinModel()
        {
            // Number 0 is filtered out, so the "Нет" entry that CreateShems builds for it never
            // appears in this list.
            Shems = CreateShems(it => it.num != 0);
        }

        /// <summary>
        /// Схемы с заданным числом каналов
        /// </summary>
        public ShemChangedWinModel(int count)
        {
            Shems = CreateShems(it => it.num != 0 && it.count == count);
        }

        /// <summary>
        /// Схемы из переданного списка с номерами keys (копии)
        /// </summary>
        public ShemChangedWinModel(ObservableCollection<Shemch> __Shems, List<int> keys)
        {
            var res = new ObservableCollection<Shemch>();
            foreach (var sh in __Shems)
                if (keys.Contains(sh.ShemNum))
                    res.Add(new Shemch(sh));
            Shems = res;
        }

        /// <summary>
        /// Схемы с номерами keys (допустимые по дереву схем)
        /// </summary>
        public ShemChangedWinModel(List<int> keys)
        {
            // Unlike the other filters, this one lets 0 through when keys contains it, which adds
            // the "Нет" entry.
            Shems = CreateShems(it => keys.Contains(it.num));
        }

        private ObservableCollection<Shemch> CreateShems(System.Func<TreeFactory.paramtr, bool> filter)
        {
            var res = new ObservableCollection<Shemch>();
            TreeFactory TF = Singleton<AppContext>.Instance.TF;
            // Because of the "as" cast, a FRTmatrix of any other type gives null, and then every
            // scheme gets an empty FRT list.
            var matrix = Singleton<AppContext>.Instance.FRTmatrix as Dictionary<int, ObservableCollection<FRTch>>;
            foreach (var p in TF.basearray.Where(filter).OrderBy(it => it.num))
            {
                var frts = new ObservableCollection<FRTch>();
                if (matrix != null && matrix.ContainsKey(p.num))
                    foreach (var f in matrix[p.num]) frts.Add(new FRTch(f));
                if (p.num == 0)
                {
                    res.Add(new Shemch(0, 0, "Нет", "", "", "", "", "", "", "", "", 0, frts));
                    continue;
                }
                // Rows are zero-based: scheme 3 reads row 2. The tmpTP columns are passed in the
                // order 0, 1, 2, 6, 3, 4, 5.
                int r = p.num - 1;
                res.Add(new Shemch(TF.Code, p.num, "Схема " + p.num.ToString(),
                    Mark(TF.tmpVMQ[r, 0, 3]),
                    Mark(TF.tmpTP[r, 0]), Mark(TF.tmpTP[r, 1]), Mark(TF.tmpTP[r, 2]), Mark(TF.tmpTP[r, 6]),
                    Mark(TF.tmpTP[r, 3]), Mark(TF.tmpTP[r, 4]), Mark(TF.tmpTP[r, 5]),
                    p.count, frts));
            }
            return res;
        }

        private static string Mark(int v)
        {
            // Only 1 gives "+"; 0, 2 or any other value gives "-".
            return v == 1 ? "+" : "-";
        }

        public ObservableCollection<Shemch> Shems
        {
            get { return _Shems; }
            set { _Shems = value; OnPropertyChanged(() => Shems); }
        }

        /// <summary>
        /// Выбранная схема; если у нее не выбрана ФРТ, выбирается первая
        /// </summary>
        public Shemch SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                // An FRT that is already chosen is kept. If frts is empty, Selectedfrt stays null.
                if (_SelectedItem != null && _SelectedItem.Selectedfrt == null)
                    _SelectedItem.Selectedfrt = _SelectedItem.frts.FirstOrDefault();
                OnPropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// Отмечает текущую схему ТВ и ее ФРТ
        /// </summary>
        public void SetShemParam(int shem, int frt)
        {
            Shemch cur = Shems.FirstOrDefault(it => it.ShemNum == shem);
            // An unknown scheme number leaves the current selection unchanged.
            if (cur == null)
                return;
            // When SetFrt returns false, Selectedfrt is not set here. The SelectedItem setter then
            // keeps the FRT the scheme already has, or picks its first one.
            if (cur.SetFrt(frt))
                cur.Selectedfrt = cur.frts.FirstOrDefault(it => it.frt == frt);
            SelectedItem = cur;
        }
    }
}
