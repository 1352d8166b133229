using System;
using System.Collections.Generic;
using System.Text;
using DalriLin.Common;
using DalriLin.Unit;
using DalriLin.ViewModel.Sections;
using UEventPools;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    public class SettingsTests
    {
        private static void Put(byte[] buf, int offset, uint value)
        {
            BitConverter.GetBytes(value).CopyTo(buf, offset);
        }

        /// <summary>
        /// Системный блок образа настроек (как его читает драйвер: ConvertToSysSettings) попадает в
        /// разделы настроек через SetValueBase; блок БД помнит свой номер (ConvertTolDBsettings) и
        /// попадает в раздел БД, который знает единицы из системного блока.
        /// </summary>
        [Fact]
        public void SettingsImageLandsInSettingsScreens()
        {
            AppContext.Instance.TreeCode = 0;   // прибор v1
            AppContext.Instance.TF = new SelbeMex.Common.Shem_TREE.TreeFactory(0);
            AppContext.Instance.TF.CreateTree();
            var dbm = new DBModel(1);   // раздел БД2 сеанса: единицы узнает из раздела "Общие"
            byte[] sys = new byte[124];
            Put(sys, 0, 4321);                                   // пароль
            Encoding.UTF8.GetBytes("12345678").CopyTo(sys, 32);  // заводской номер
            Put(sys, 44, 17);      // адрес
            Put(sys, 48, 19200);   // скорость
            Put(sys, 52, 1);       // МКС
            Put(sys, 60, 25);      // отчетный день
            Put(sys, 64, 777);     // код организации
            Put(sys, 68, 888);     // договор
            Put(sys, 72, 1);       // перевод времени
            Put(sys, 88, 1);       // текущая БД
            Put(sys, 92, 1);       // вид отчета
            Put(sys, 96, 2);       // переход БД
            Put(sys, 108, 1);      // тип ТС
            Put(sys, 112, 2);      // функция ДВ
            Put(sys, 116, 30);     // время подтверждения
            Put(sys, 120, 1);      // уровень
            DevSystemSettings set = ConvertToSettings.ConvertToSysSettings(sys);

            var bas = new Settings_Base().SetValueBase(set);
            var adm = new SettingsAdminVM_v1().SetValueBase(set);
            var db = new Settingsdb().SetValueBase(set);
            var di = new SettingsDI_VM().SetValueBase(set);

            Assert.Equal(17, bas.Address.Value);
            Assert.Equal(19200, bas.BaudRate.Value);
            Assert.True(bas.IsMks.Value);
            Assert.Equal(1u, bas.UnitOfMeasure);
            Assert.Equal(1u, bas.Type_Rep.Value);
            Assert.Equal("12345678", adm.SerNum.Value);
            Assert.Equal(777u, adm.OrganizationID.Value);
            Assert.Equal(888u, adm.DogovorID.Value);
            Assert.Equal(25, adm.ReportingDays.Value);
            Assert.True(adm.NeedClockBrek.Value);
            Assert.Equal(1u, adm.Type_TC.Value);
            Assert.True(db.CurrentDB.Value);
            Assert.Equal(2u, db.Type_DB.Value);
            Assert.Equal(4321u, db.Passwd);
            Assert.Equal(2u, di.Type_IN.Value);
            Assert.Equal(30u, di.Tpod_IN.Value);
            Assert.Equal(1u, di.Level_IN.Value);
            Assert.False(bas.HasChanged || adm.HasChanged || db.HasChanged || di.HasChanged);

            // настройки возвращаются в тот же системный блок
            DevSystemSettings back = ConvertToSettings.ConvertBack(null, bas, adm, db, di, new Settings_do());
            Assert.Equal(17, back.Address);
            Assert.Equal(1u, back.UnitOfMeasure);
            Assert.Equal("12345678", back.SerNum);

            byte[] dbimg = new byte[484];
            Put(dbimg, 40, 9);     // СИ ТВ2
            Put(dbimg, 124, 1);    // тип ПР ИК2
            BitConverter.GetBytes(1.6f).CopyTo(dbimg, 380);   // Pmax ИК1 (МПа)
            lDBSettings l = ConvertToSettings.ConvertTolDBsettings(dbimg, 1);
            Assert.Equal(1, l.num);
            Assert.Equal(9u, l.lTVs[1].SI);
            Assert.Equal(1u, l.lIKs[1].type_pp);

            // БД - в раздел: канал ТВ2 сообщает экрану о новом значении; Pmax 1.6 МПа в отчете - в кгс/см²
            var props = new List<string>();
            dbm.TV2.TV_IKs[0].PropertyChanged += (s, e) => props.Add(e.PropertyName);
            dbm.SetValueBase(l);
            dbm.UnSubscribe();
            Assert.Contains("Type_pp", props);
            Assert.Equal(16.315f, ConvertToSettings.ConvertBack((lDBSettings_print)null, dbm).lTVs[1].TVIKs[0].Pmax);
        }

        /// <summary>
        /// Правка поля раздела отмечает изменение и зажигает лампу его узла; неверный ввод - ошибку
        /// и лампу ошибки; возврат к значению прибора гасит лампу.
        /// </summary>
        [Fact]
        public void EditMarksChangeAndErrorAndLightsTreeLamps()
        {
            var changed = new List<ActivateParam>();
            var errors = new List<ActivateParam>();
            var onChanged = new UEventPools.MulticastDelegate((s, e) => changed.Add((ActivateParam)((ElementEventArgs)e).Param));
            var onError = new UEventPools.MulticastDelegate((s, e) => errors.Add((ActivateParam)((ElementEventArgs)e).Param));
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), onChanged);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), onError);
            try
            {
                var bas = new Settings_Base();
                bas.Address.SetValue_n(5);
                changed.Clear();
                errors.Clear();

                bas.Address.StrValue = "17";
                Assert.True(bas.HasChanged);
                Assert.Equal(0xA0B0C0D0L, changed[changed.Count - 1].idPoint);
                Assert.True(changed[changed.Count - 1].Value);

                bas.Address.StrValue = "300";
                Assert.True(bas.HasError);
                Assert.Equal(0xA0B0C0D0L, errors[errors.Count - 1].idPoint);
                Assert.True(errors[errors.Count - 1].Value);

                bas.Address.StrValue = "5";
                Assert.False(bas.HasError);
                Assert.False(bas.HasChanged);
                Assert.False(changed[changed.Count - 1].Value);
            }
            finally
            {
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), onChanged);
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), onError);
            }
        }
    }
}
