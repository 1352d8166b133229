/*
 * Exercises the editable value contents behind connection and settings fields. A device value is
 * set with SetValue_n and text is edited through StrValue, which raises error and change flags and
 * events. The tests also cover Undo/Redo, Upload, and each type's own range or length checks. The
 * second test switches CurrentCulture to ru-RU and restores it in finally, so the change does not
 * stay in effect for other tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Termostat.ContentClasess;
using UEventPools;
using Xunit;

namespace DalriLin.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Как поле "Адрес" окна связи и поля разделов настроек: значение из прибора, правка текстом,
        /// ошибка вне диапазона, изменение с сообщением о прежнем значении, отмена/повтор, выгрузка.
        /// </summary>
        [Fact]
        public void EditedValueMarksErrorAndChangeUndoRedoAndUpload()
        {
            // Min is 1 and Max is 247. The last argument, 3, is what the error handler later reads
            // back as indexarray_2.
            var addr = new UIntContent(1, "Адрес", 1, 247, 3);
            var errors = new List<bool>();
            var changes = new List<bool>();
            int slot = -1;
            // Records the flag carried by the event, and which slot raised it, read from the
            // sender.
            addr.eHAS_Error += (s, e) => { errors.Add(ElementEventArgs.GetBoolValueFromEventArg(e)); slot = ((IEXTContent)s).indexarray_2; };
            addr.eHAS_Changed += (s, e) => changes.Add(ElementEventArgs.GetBoolValueFromEventArg(e));

            addr.SetValue_n(5);                     // значение прибора
            Assert.False(addr.HasChanged);
            Assert.Equal(5u, addr.PrevValue);

            // The out-of-range text sets HasError but leaves Value at the last good value, 5.
            addr.StrValue = "300";                  // вне 1..247
            Assert.True(addr.HasError);
            Assert.True(errors[errors.Count - 1]);
            Assert.Equal(3, slot);
            Assert.Equal(5u, addr.Value);

            addr.StrValue = "17";
            Assert.False(addr.HasError);
            Assert.True(addr.HasChanged);
            Assert.True(changes[changes.Count - 1]);
            Assert.Equal(17u, addr.Value);
            // msgonCH names both the previous value 5 and the new value 17.
            Assert.Contains("= 5", addr.msgonCH);
            Assert.Contains("17", addr.msgonCH);

            // Undo returns to 5 and clears both HasChanged and msgonCH; Redo reapplies 17 and sets
            // HasChanged again.
            addr.Undo();
            Assert.Equal(5u, addr.Value);
            Assert.False(addr.HasChanged);
            Assert.Equal("", addr.msgonCH);
            addr.Redo();
            Assert.Equal(17u, addr.Value);
            Assert.True(addr.HasChanged);

            // Upload makes 17 the new PrevValue, clears HasChanged, and fires eHAS_Changed with
            // false.
            addr.Upload();
            Assert.False(addr.HasChanged);
            Assert.False(changes[changes.Count - 1]);
            Assert.Equal(17u, addr.PrevValue);

            var ves = new FloatContent(1, "Вес имп.", 0.000001f, 999.999999f, "{0:0.0#####}", "", 2);
            ves.StrValue = "2.5";                   // точка принимается как запятая
            Assert.Equal(2.5f, ves.Value);
            Assert.True(ves.HasChanged);
            // 0 is below the minimum of 0.000001, so HasError is set and IDataErrorInfo returns a
            // non-empty message for StrValue.
            ves.StrValue = "0";
            Assert.True(ves.HasError);
            Assert.NotEqual("", ((System.ComponentModel.IDataErrorInfo)ves)["StrValue"]);

            // Pmax ИК во второй единице: введенное остается, МПа - с 4 знаками
            var ik = new DalriLin.Unit.IkParams();
            // Subscribe links the two fields. Entering 3 in Pmax_2 keeps 3 there and sets Pmax to
            // 0.2942.
            ik.Subscribe();
            ik.Pmax_2.StrValue = "3";
            Assert.Equal(3f, ik.Pmax_2.Value);
            Assert.Equal(0.2942f, ik.Pmax.Value);
        }

        /// <summary>
        /// Собственные проверки DateTContent (диапазон Min..Max, конструктор с прежним значением
        /// без пределов не бракует даты) и BARS_DescContent (длина до 127 символов).
        /// </summary>
        [Fact]
        public void DateAndDescriptionOwnChecks()
        {
            CultureInfo keep = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var day = new DateTime(2024, 5, 12, 10, 0, 0);
                // The limits are one day either side of 10:00 on 12 May. +5 h lies inside them; +2
                // days lies outside, and the error text starts with Мин.
                var d = new DateTContent(day, "Начало", day.AddDays(-1), day.AddDays(1), 0);
                d.Value = day.AddHours(5);
                Assert.False(d.HasError);
                Assert.True(d.HasChanged);
                d.Value = day.AddDays(2);
                Assert.True(d.HasError);
                Assert.StartsWith("Мин", d["StrValue"]);

                bool[] he = new bool[1], hc = new bool[1];
                // This constructor takes a previous value and ref flag arrays but no limits, so a
                // date a year ahead stays valid with an empty error text.
                var p = new DateTContent(day, day.AddDays(-3), "Окончание", ref he, ref hc, 1);
                p.Value = day.AddYears(1);
                Assert.False(p.HasError);
                Assert.Equal("", p["StrValue"]);

                var desc = new BARS_DescContent("Котельная", "Описание", 0);
                // 128 characters is one over the limit and sets HasError. The shorter text then
                // clears it and becomes Value.
                desc.StrValue = new string('x', 128);
                Assert.True(desc.HasError);
                Assert.NotEqual("", desc["StrValue"]);
                desc.StrValue = "Котельная 2";
                Assert.False(desc.HasError);
                Assert.True(desc.HasChanged);
                Assert.Equal("Котельная 2", desc.Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = keep;
            }
        }
    }
}
