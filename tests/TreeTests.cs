/*
 * Builds the device tree the way the application does at start-up and checks its shape and
 * behaviour for each connection code. Build sets a TreeCreator in AppContext once and picks
 * MechanismDev for codes 0x0 and 0x10, FileDev otherwise. It relies on the Buider constructor to
 * leave the result in AppContext.TBuilder, so each test works on the tree from its own latest
 * Build. The tests cover child node sets and names, change and error flags rising to ancestors,
 * scheme selection and activation, work-mode propagation, and the event the scheme button raises.
 */
using System.Collections.Generic;
using System.Linq;
using DalriLin.Drivers.MDEV;
using DalriLin.Unit;
using DalriLin.ViewModel.Sections;
using SelbeMex.Common.Shem_TREE;
using Termostat.Drivers.FDEV;
using Termostat.Interfaces;
using Termostat.Tree;
using Termostat.TreeBuilder;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    public class TreeTests
    {
        private static Tree_Builder Build(int code)
        {
            // как App при старте
            if (AppContext.Instance.TC == null)
                AppContext.Instance.TC = new DalriLin.Tree.TreeCreator();
            IDev dev;
            // Only 0x0 and 0x10 use the serial device; 0x100, 0x1000 and -2 all get FileDev.
            if (code == 0x0 || code == 0x10)
                dev = new MechanismDev(AppContext.Instance.iuniversalSettings);
            else
                dev = new FileDev(AppContext.Instance.iuniversalSettings);
            new Buider(code, dev);
            return AppContext.Instance.TBuilder;
        }

        /// <summary>
        /// Depth-first pre-order search that returns the first node with the ID, or null; nodes
        /// with null Childrens are not descended.
        /// </summary>
        private static TreeNode Find(IEnumerable<TreeNode> nodes, long id)
        {
            foreach (var n in nodes)
            {
                if (n.ID == id) return n;
                if (n.Childrens == null) continue;
                var f = Find(n.Childrens, id);
                if (f != null) return f;
            }
            return null;
        }

        [Theory]
        [InlineData(0x0, " v1", new long[] { 0xA0B0, 0xA0B1, 0xA0B2 })]
        [InlineData(0x10, " v2", new long[] { 0xA0B0, 0xA0B1, 0xA0B2 })]
        [InlineData(0x100, " v1", new long[] { 0xA0B0, 0xA0B1 })]
        [InlineData(0x1000, " v2", new long[] { 0xA0B0, 0xA0B1 })]
        [InlineData(-2, " v2", new long[] { 0xA0B0 })]
        public void TreeForEachConnectionKind(int code, string devname, long[] nodes)
        {
            var tb = Build(code);

            Assert.Equal(code, AppContext.Instance.TreeCode);
            Device dev = Assert.Single(tb.DTm.Devices);
            Assert.Equal(0xA0, dev.ID);
            Assert.EndsWith(devname, dev.Name);
            Assert.Equal(nodes, dev.Childrens.Select(it => it.ID).ToArray());

            var all = tb.DTm.Devices.Cast<TreeNode>();
            Assert.Equal("Дискретный Выход", Find(all, 0xA0B0C0D3).Name);
            Assert.Equal("Настройки ИК", Find(all, 0xA0B0C2D2E1).Name);
            Assert.Equal("1", ((Sheet1)Find(all, 0xA0B0C1D0)).Shema);
            if (nodes.Length > 1)
                Assert.Equal("НС", Find(all, 0xA0B1C1).Name);
            if (nodes.Length > 2)
                Assert.Equal("Итоги", Find(all, 0xA0B2C1).Name);

            var pars = (Node2)dev.Childrens[0];
            Assert.NotNull(pars.GetSettingsCommand);
            Assert.NotNull(pars.SetSettingsCommand);
            Assert.NotNull(pars.PrintSettingsCommand);
            Assert.Equal(code == 0x10 || code == 0x1000 || code == -2, tb.settingsDI is SettingsDI_VM_2);
        }

        [Fact]
        public void ChangedValueLightsLampAndInvalidOneErrorLamp()
        {
            var tb = Build(0x100);
            var all = tb.DTm.Devices.Cast<TreeNode>();
            TreeNode e0 = Find(all, 0xA0B0C1D0E0), d0 = Find(all, 0xA0B0C1D0), c1 = Find(all, 0xA0B0C1), pars = Find(all, 0xA0B0);

            // "1" must light the change flag on the leaf and on its ancestors D0 and C1; "0"
            // clears them all, which makes 0 the built-in value.
            tb.DB1.TV1.cnt_t.StrValue = "1";
            Assert.True(e0.HasChanged && d0.HasChanged && c1.HasChanged);
            Assert.False(e0.HasError);

            tb.DB1.TV1.cnt_t.StrValue = "0";
            Assert.False(e0.HasChanged || d0.HasChanged || c1.HasChanged);

            // "9" must raise the error flag up to the Params node while leaving the same leaf
            // under C2 clear; "2" clears the errors again.
            tb.DB1.TV1.cnt_t.StrValue = "9";
            Assert.True(e0.HasError && d0.HasError && c1.HasError && pars.HasError);
            Assert.False(Find(all, 0xA0B0C2D0E0).HasError);

            tb.DB1.TV1.cnt_t.StrValue = "2";
            Assert.False(e0.HasError || c1.HasError || pars.HasError);
        }

        [Fact]
        public void SchemeChangeGivesChannelsAndCaption()
        {
            var tb = Build(0x100);
            TreeFactory TF = AppContext.Instance.TF;

            // схемы для ТВ3 (DBModel.OnSHch_Click): по схемам ТВ1 (1 ИК) и ТВ2 (2 ИК) - не больше 2 ИК
            List<int> keys = TF.Tree.FindByKey((int)tb.DB1.TV1.ShemNum.Value, (int)tb.DB1.TV2.ShemNum.Value).Select(it => it.Value).ToList();
            Assert.Contains(7, keys);
            Assert.DoesNotContain(13, keys);

            // как DBModel.setshem после выбора схемы 7 в окне
            tb.DB1.TV3.ShemNum.Value = 7;
            tb.DB1.setIKnumandActivate(2);
            tb.DTm.SetShemNum(0xA0B0C1D2, tb.DB1.TV3.GetNum());

            // After activation, the count of active IKs must equal the count that TF.basearray
            // gives for scheme 7.
            Assert.Equal(TF.basearray.First(it => it.num == 7).count, tb.DB1.TV3.TV_IKs.Count(it => it.IsActive == true));
            Assert.Equal("7", ((Sheet1)Find(tb.DTm.Devices.Cast<TreeNode>(), 0xA0B0C1D2)).Shema);

            // режим работы - прибору и всем листам под ним, не только первой ветви
            tb.DTm.SETWorkMode(2);
            // The device and three sheets from different branches must all carry mode 2.
            Assert.Equal(2u, tb.DTm.Devices[0].WorkMode);
            foreach (long id in new long[] { 0xA0B0C1D0, 0xA0B0C1D2, 0xA0B0C2D0 })
                Assert.Equal(2u, ((Sheet1)Find(tb.DTm.Devices.Cast<TreeNode>(), id)).WorkMode);
        }

        [Fact]
        public void SchemeButtonReachesItsDBAndTV()
        {
            // "Сменить схему" ТВ3 БД2: OnShemCH с БД 1 и ТВ 2 доходит до DBModel.OnSHch_Click этой БД;
            // дальше - окно выбора схемы (WPF), здесь его нет
            DBTV got = null;
            // The handler records the DBTV passed with OnShemCH; it is subscribed before Build so
            // the event raised by ShemCH is caught.
            UEventPools.MulticastDelegate h = (s, e) => got = (DBTV)((UEventPools.ElementEventArgs)e).Param;
            AppContext.Instance.Eventpool.Subscribe("OnShemCH", h);
            try
            {
                var tb = Build(0x100);
                // The missing window makes OnSHch_Click throw FileNotFoundException, and the stack
                // trace proves the call reached it.
                var ex = Assert.Throws<System.IO.FileNotFoundException>(() => tb.DB2.TV3.ShemCH());
                Assert.Contains("DBModel.OnSHch_Click", ex.StackTrace);
            }
            finally { AppContext.Instance.Eventpool.UnSubscribe("OnShemCH", h); }
            // DB2 TV3 arrives as DB_num 1 and TV_num 2; unsubscribing above keeps the handler out
            // of later tests that share the Eventpool.
            Assert.Equal((1, 2), (got.DB_num, got.TV_num));
        }
    }
}
