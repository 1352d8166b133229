using System;
using System.Collections.Generic;
using System.Linq;

namespace SelbeMex.Common.Shem_TREE
{
    /// <summary>
    /// Таблицы схем измерения тепловвода (ТВ):
    /// basearray - номер схемы -> число каналов (ИК), схема 0 - ТВ не используется;
    /// tmpTP[схема-1, i] - используемые T1,T2,T3,P1,P2,P3,dt;
    /// tmpVMQ[схема-1, frt-1, i] - отображаемые V1,V2,V3,dV,M1,M2,M3,dM,Q,Qc (старые режимы схем),
    /// tmpVMQ_2 - то же для новых режимов; строка 16 читается и для схемы 0;
    /// Tree - допустимые сочетания схем ТВ1 -> ТВ2 -> ТВ3 (всего каналов не больше MaxIK).
    /// </summary>
    public class TreeFactory : IDisposable
    {
        public class paramtr
        {
            public paramtr(int _num, int _count)
            {
                num = _num;
                count = _count;
            }
            /// <summary>номер схемы</summary>
            public int num { get; set; }
            /// <summary>число каналов</summary>
            public int count { get; set; }
        }

        /// <summary>Всего ИК в базе данных</summary>
        public const int MaxIK = 5;
        /// <summary>Число схем</summary>
        public const int ShemCount = 17;
        /// <summary>Число формул расчета тепла на схему</summary>
        public const int FrtCount = 2;

        // Число каналов схем 1..17: 1-6 закрытые (1 ИК), 7-12 открытые (2 ИК),
        // 13-14 открытые с подпиткой (3 ИК), 15-17 водоснабжение без расчета тепла (1 ИК).
        private static readonly int[] ikcounts = { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 3, 3, 1, 1, 1 };
        private static readonly int firstwater = 15;

        public int Code { get; set; }

        public List<paramtr> basearray;

        public int[,] tmpTP;

        public int[,,] tmpVMQ;

        public int[,,] tmpVMQ_2;

        public ShemsTree Tree;

        public TreeFactory(int code)
        {
            Code = code;
            basearray = new List<paramtr>();
            basearray.Add(new paramtr(0, 0));
            for (int n = 1; n <= ShemCount; n++)
                basearray.Add(new paramtr(n, ikcounts[n - 1]));

            tmpTP = new int[ShemCount, 7];
            tmpVMQ = new int[ShemCount, FrtCount, 10];
            tmpVMQ_2 = new int[ShemCount, FrtCount, 10];
            for (int r = 0; r < ShemCount; r++)
            {
                int c = ikcounts[r];
                bool heat = r + 1 < firstwater;
                //T1..T3: каналы, в закрытой схеме - подача и обратка
                int tcount = heat ? Math.Max(c, 2) : c;
                for (int i = 0; i < tcount; i++)
                {
                    tmpTP[r, i] = 1;
                    tmpTP[r, 3 + i] = 1;
                }
                tmpTP[r, 6] = heat ? 1 : 0;

                int frts = heat ? FrtCount : 1;
                for (int f = 0; f < frts; f++)
                {
                    for (int i = 0; i < c; i++)
                    {
                        tmpVMQ[r, f, i] = 1;
                        tmpVMQ[r, f, 4 + i] = 1;
                    }
                    tmpVMQ[r, f, 3] = c > 1 ? 1 : 0;
                    tmpVMQ[r, f, 7] = c > 1 ? 1 : 0;
                    tmpVMQ[r, f, 8] = heat ? 1 : 0;
                    tmpVMQ[r, f, 9] = heat ? 1 : 0;
                }
            }
            Array.Copy(tmpVMQ, tmpVMQ_2, tmpVMQ.Length);
        }

        /// <summary>
        /// Число каналов схемы, -1 если схемы нет
        /// </summary>
        private int ikcount(int num)
        {
            var p = basearray.FirstOrDefault(it => it.num == num);
            return p == null ? -1 : p.count;
        }

        /// <summary>
        /// Строит дерево сочетаний: 1 уровень - схемы ТВ1, 2 - схемы ТВ2 (0 - нет),
        /// 3 - схемы ТВ3; сумма каналов не больше MaxIK
        /// </summary>
        public void CreateTree()
        {
            Tree = new ShemsTree();
            List<int> first = basearray.Where(it => it.num != 0).Select(it => it.num).ToList();
            Tree.AddfNode(first);
            foreach (var n1 in Tree.root.Children.Values)
            {
                n1.ikcount = ikcount(n1.Value);
                int rest1 = MaxIK - n1.ikcount;
                List<int> second = basearray.Where(it => it.count <= rest1).Select(it => it.num).ToList();
                Node p1 = Tree.AddNode(second, new List<int>() { n1.Value }, 1, Tree.root);
                foreach (var n2 in p1.Children.Values)
                {
                    n2.ikcount = ikcount(n2.Value);
                    int rest2 = rest1 - n2.ikcount;
                    // без схемы на ТВ2 на ТВ3 схемы нет
                    List<int> third = n2.Value == 0 ? new List<int>() { 0 }
                        : basearray.Where(it => it.count <= rest2).Select(it => it.num).ToList();
                    Node p2 = Tree.AddNode(third, new List<int>() { n1.Value, n2.Value }, 2, Tree.root);
                    foreach (var n3 in p2.Children.Values)
                    {
                        n3.ikcount = ikcount(n3.Value);
                        n3.hasfive = n1.ikcount + n2.ikcount + n3.ikcount == MaxIK;
                    }
                }
            }
        }

        public void Dispose()
        {
            if (Tree != null && Tree.root != null)
                Tree.root.Dispose();
            Tree = null;
            if (basearray != null)
                basearray.Clear();
        }
    }
}
