using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.units;
using Unversal.Interfaces;

namespace Termostat.TreeBuilder
{
    /// <summary>
    /// Матрица формул расчета тепла: номер схемы -> ее ФРТ (AppContext.FRTmatrix).
    /// Формула есть, если в таблице схемы для нее отмечена хотя бы одна величина.
    /// </summary>
    public static class FRT_Creator
    {
        /// <summary>
        /// Старые режимы схем (tmpVMQ)
        /// </summary>
        public static Dictionary<int, ObservableCollection<FRTch>> Creatematrix()
        {
            TreeFactory TF = Singleton<units.AppContext>.Instance.TF;
            return Creatematrix(TF, TF.tmpVMQ);
        }

        /// <summary>
        /// Новые режимы схем (tmpVMQ_2)
        /// </summary>
        public static Dictionary<int, ObservableCollection<FRTch>> Creatematrix_2()
        {
            TreeFactory TF = Singleton<units.AppContext>.Instance.TF;
            return Creatematrix(TF, TF.tmpVMQ_2);
        }

        private static Dictionary<int, ObservableCollection<FRTch>> Creatematrix(TreeFactory TF, int[,,] VMQ)
        {
            var matrix = new Dictionary<int, ObservableCollection<FRTch>>();
            foreach (var sh in TF.basearray)
            {
                var frts = new ObservableCollection<FRTch>();
                if (sh.num > 0 && sh.num <= VMQ.GetLength(0))
                {
                    for (int f = 0; f < VMQ.GetLength(1); f++)
                    {
                        bool has = false;
                        for (int i = 0; i < VMQ.GetLength(2); i++)
                            if (VMQ[sh.num - 1, f, i] == 1) has = true;
                        if (has)
                            frts.Add(new FRTch(f + 1, "ФРТ " + (f + 1).ToString()));
                    }
                }
                matrix.Add(sh.num, frts);
            }
            return matrix;
        }
    }
}
