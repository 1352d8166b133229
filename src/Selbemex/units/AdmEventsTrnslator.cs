/*
 * Turns raw event-log records into display text. Translate reads a record's Ch and Code and fills
 * in the channel caption, the event text, and the old and new values in long and short forms. The
 * lookup tables that map codes to names are built once in the constructor, and the HeatInput and
 * IK tables are generated from templates whose "#" is replaced by an input number. Old and new
 * values arrive as byte arrays; BitConverter decodes their first four bytes, and small helpers map
 * the resulting integers to fixed labels. For channel 7 and for some IK codes, both the table
 * chosen and the value format also depend on the TreeCode of the shared AppContext singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Termostat.units;
using DalriLin.Common;
using Unversal.Interfaces;

namespace SelbeMex.units
{
    /// <summary>
    /// Holds only lookup tables, which are filled in the constructor and only read afterwards, so
    /// one instance can translate any number of records in turn.
    /// </summary>
    public class AdmEventsTrnslator
    {
        /// <summary>
        /// Keys are event codes for channel 6. A code missing here, such as 4 or 13, makes
        /// Translate show the bare number instead of a text.
        /// </summary>
        private Dictionary<ushort, string> General;
        /// <summary>
        /// Channel 7 names used when TreeCode is anything other than -1, 0 or 256. Its keys are the
        /// same as SystemParam_0's (0–19 and 30–33); only the texts for 17–19 differ.
        /// </summary>
        private Dictionary<ushort, string> SystemParam;

        /// <summary>
        /// Keys 0–29 are laid out in blocks of ten per input: key = parameter offset (0–9) + 10 ×
        /// (input − 1). For example, 13 is parameter 3 of input 2.
        /// </summary>
        private Dictionary<ushort, string> HeatInput;

        /// <summary>
        /// Keys 0–79 are laid out in blocks of five: key = parameter offset (a multiple of 5) +
        /// (input − 1). For example, 12 is the third entry of the block that starts at 10.
        /// </summary>
        private Dictionary<ushort, string> IK;

        /// <summary>
        /// Channel 7 names used when TreeCode is -1, 0 or 256. SetSystemParam fills it; it has no
        /// setter of its own.
        /// </summary>
        private Dictionary<ushort, string> SystemParam_0;

        /// <summary>
        /// Builds every table. Translate indexes the fields directly, so a table that was never
        /// built would fail with NullReferenceException rather than fall back to numbers.
        /// </summary>
        public AdmEventsTrnslator()
        {
            this.SetGeneral();
            this.SetSystemParam();
            this.SetHeatInput();
            this.setIK();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so each code may appear only
        /// once. Calling this again swaps in a new dictionary instead of adding to the old one.
        /// </summary>
        private void SetGeneral()
        {
            General = new Dictionary<ushort, string>();
            General.Add(3, "Инициализация");
            General.Add(5, "Установлены параметры по умолчанию");
            General.Add(6, "Параметры из 1 блока восстановлены");
            General.Add(7, "Параметры из 2 блока восстановлены(резервная копия)");
            General.Add(8, "Установка времени");
            General.Add(9, "Архивы удалены");
            General.Add(10, "Накопительные счетчики очищены");
            General.Add(11, "Режим «Рабочий»");
            General.Add(12, "Режим «Настройка»");
            General.Add(14, "Коррекция заводских параметров");
            General.Add(20, "Переход на летнее время");
            General.Add(21, "Переход на зимнее время");
            General.Add(22, "Режим «Поверка»");
            General.Add(23, "Первое включение(очистка журнала событий)");
            General.Add(28, "Пароль изменён");
            General.Add(29, "Переполнена дата");
        }

        /// <summary>
        /// Fills both channel 7 tables. Keys 20–29 are absent from both, so such codes make
        /// Translate's lookup throw, and the record is shown through its numeric fallback.
        /// </summary>
        private void SetSystemParam()
        {
            this.SystemParam = new Dictionary<ushort, string>();
            SystemParam.Add(0, "Адрес в сети");
            SystemParam.Add(1, "Скорость обмена");
            SystemParam.Add(2, "Единицы измерения");
            SystemParam.Add(3, "Отчетный час");
            SystemParam.Add(4, "Отчетный день");
            SystemParam.Add(5, "Код организации");
            SystemParam.Add(6, "N договора");
            SystemParam.Add(7, "Автоматический перевод часов");
            SystemParam.Add(8, "Настройка дискретного выхода ТВ1 на действие НС");
            SystemParam.Add(9, "Настройка дискретного выхода ТВ2 на действие НС");
            SystemParam.Add(10, "Настройка дискретного выхода ТВ3 на действие НС");
            SystemParam.Add(11, "Текущая база данных");
            SystemParam.Add(12, "Вид отчета");
            SystemParam.Add(13, "Переход БД");
            SystemParam.Add(14, "Время перехода на БД1");
            SystemParam.Add(15, "Время перехода на БД2");
            SystemParam.Add(16, "Тип ТС");
            SystemParam.Add(17, "Время подтверждения срабатывания D,U");
            SystemParam.Add(18, "Логика работы D1 СФО");
            SystemParam.Add(19, "Логика работы D2 СФО");

            // Translate gives these codes their own formats: signed seconds with no old value for
            // 30, and the БД1/БД2 labels for 31–33.
            SystemParam.Add(30, "Коррекция времени");
            SystemParam.Add(31, "Ручная Смена БД");
            SystemParam.Add(32, "Смена БД c ПК");
            SystemParam.Add(33, "Авто Смена БД");

            this.SystemParam_0 = new Dictionary<ushort, string>();
            SystemParam_0.Add(0, "Адрес в сети");
            SystemParam_0.Add(1, "Скорость обмена");
            SystemParam_0.Add(2, "Единицы измерения");
            SystemParam_0.Add(3, "Отчетный час");
            SystemParam_0.Add(4, "Отчетный день");
            SystemParam_0.Add(5, "Код организации");
            SystemParam_0.Add(6, "N договора");
            SystemParam_0.Add(7, "Автоматический перевод часов");
            SystemParam_0.Add(8, "Настройка дискретного выхода ТВ1 на действие НС");
            SystemParam_0.Add(9, "Настройка дискретного выхода ТВ2 на действие НС");
            SystemParam_0.Add(10, "Настройка дискретного выхода ТВ3 на действие НС");
            SystemParam_0.Add(11, "Текущая база данных");
            SystemParam_0.Add(12, "Вид отчета");
            SystemParam_0.Add(13, "Переход БД");
            SystemParam_0.Add(14, "Время перехода на БД1");
            SystemParam_0.Add(15, "Время перехода на БД2");
            SystemParam_0.Add(16, "Тип ТС");
            // Keys 17–19 carry different names here than in SystemParam. Translate decides from
            // TreeCode which table supplies the name, and separately which format the value gets.
            SystemParam_0.Add(17, "Функция ДВ");
            SystemParam_0.Add(18, "Время подтверждения состояния ДВ");
            SystemParam_0.Add(19, "Уровень нормального состояния ДВ");

            SystemParam_0.Add(30, "Коррекция времени");
            SystemParam_0.Add(31, "Ручная Смена БД");
            SystemParam_0.Add(32, "Смена БД c ПК");
            SystemParam_0.Add(33, "Авто Смена БД");
        }

        private void SetHeatInput()
        {
            // The dictionary must exist before the SetHIi calls below, because SetHIi adds
            // straight to this field.
            HeatInput = new Dictionary<ushort, string>();
            // Each call adds three keys. For example, offset 1 gives keys 1, 11 and 21 with "ТВ1
            // ФРТ", "ТВ2 ФРТ" and "ТВ3 ФРТ".
            SetHIi(0, "ТВ# Схема измерения");
            SetHIi(1, "ТВ# ФРТ");
            SetHIi(2, "ТВ# Контроль температур");
            SetHIi(3, "ТВ# Контроль разности температур");
            SetHIi(4, "ТВ# Контроль тепла");
            SetHIi(5, "ТВ# Контроль разности масс");
            SetHIi(6, "ТВ# dMmax");
            SetHIi(7, "ТВ# Договорное значение tхв");
            SetHIi(8, "ТВ# Договорное значение Рхв");
            SetHIi(9, "ТВ# Минимальная разность температур (dtmin)");

        }

        /// <summary>
        /// For a = 0, 1, 2 adds key offset + 10·a. Replace swaps every "#" for a + 1, and a
        /// template without "#" is added unchanged three times. Offsets must stay below 10, or the
        /// keys overlap the next input's block and Add throws.
        /// </summary>
        private void SetHIi(ushort offset, string text)
        {
            for (int a = 0; a < 3; a++)
                if (text.Contains("#"))
                {
                    string str = text.Replace("#", (a + 1).ToString());
                    // The ushort cast wraps modulo 65536; with the offsets used here the keys stay
                    // between 0 and 29.
                    this.HeatInput.Add((ushort)(offset + a * 10), str);
                }
                else
                    this.HeatInput.Add((ushort)(offset + a*10), text);

        }

        private void setIK()
        {
            // The dictionary must exist before the SetIKi calls, which add to this field.
            IK = new Dictionary<ushort, string>();
            // The offsets step by 5, so the five-key blocks 0–4, 5–9, …, 75–79 never overlap.
            // Trailing spaces in some templates are kept and appear in the displayed text.
            SetIKi(0, "ИК# Тип ПР ");
            SetIKi(5, "ИК# Класс ПР ");
            SetIKi(10, "ИК# Вес импульса ");
            SetIKi(15, "ИК# Gоmin ");
            SetIKi(20, "ИК# Gоmax ");
            SetIKi(25, "ИК# Контроль объема");
            SetIKi(30, "ИК# Верхняя граница измерения объема");
            SetIKi(35, "ИК# Нижняя граница измерения объема");
            SetIKi(40, "ИК# Договорное значение объема");
            SetIKi(45, "ИК# Время обнуления на экране ЖКИ расхода при его отсутствии");
            SetIKi(50, "ИК# Договорное значение температуры");
            SetIKi(55, "ИК# Договорное давление Pдог");
            SetIKi(60, "ИК# Наличие датчика давления");
            SetIKi(65, "ИК# Верхний предел давления");
            SetIKi(70, "ИК# Контроль Сигнала Функционального Отказа(СФО)");
            SetIKi(75, "ИК# Контроль питания ПР(Контроль U)");
       }

        /// <summary>
        /// For a = 0…4 adds key offset + a, with "#" replaced by a + 1. For example, SetIKi(45, …)
        /// yields key 45 "ИК1 …" through key 49 "ИК5 …". Offsets spaced closer than 5 would collide
        /// and throw on Add.
        /// </summary>
        private void SetIKi(ushort offset, string text)
        {
            for (int a = 0; a < 5; a++)
                if (text.Contains("#"))
                {
                    string str = text.Replace("#", (a + 1).ToString());
                    this.IK.Add((ushort)(offset + a), str);
                }
                else
                    this.IK.Add((ushort)(offset + a), text);

        }

        /// <summary>
        /// Writes the display fields of the record in place. Because the record is passed by ref,
        /// the caller's variable gets the changes even if AdmEventsRecord is a value type. Dispatch
        /// is on Ch: 6 general events, 7 system parameters, 8 and 10 the HeatInput table, 9 and 11
        /// the IK table, anything else raw numbers. Val only receives copies of strings also
        /// written to the record.
        /// </summary>
        public void Translate(ref AdmEventsRecord value)         {             string Val;             switch (value.Ch)
            {
                case 6:
                    value.ChStr = "Общие";
                    value.ChStrShort = "Общие";
                    // A code missing from General raises KeyNotFoundException. The catch then
                    // shows the number and leaves OldValue, NewValue and their short forms as they
                    // were on entry.
                    try
                    {
                        value.Text = General[value.Code];
                        // Only after a successful lookup are both value pairs cleared to empty
                        // strings.
                        value.OldValue = value.OldValueShort = Val = "";
                        value.NewValue = value.NewValueShort = Val = "";
                    }
                    catch
                    {
                        value.Text = value.Code.ToString();
                    }
                    break;
                case 7:
                    value.ChStr = "Изменение системных параметров";
                    value.ChStrShort = "Изм. сис. парам.";
                    try
                    {
                        // TreeCode -1, 0 or 256 selects SystemParam_0; every other value selects
                        // SystemParam (the listed cases and default do the same). The lookup runs
                        // before any decoding, so an unknown code goes straight to the catch.
                        switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                        {
                            case -1:
                            case 0:
                            case 256:
                                value.Text = this.SystemParam_0[value.Code];
                                break;
                            case -2:
                            case 0x0010:
                            case 0x1000:
                                value.Text = this.SystemParam[value.Code];
                                break;
                            default:
                                value.Text = this.SystemParam[value.Code];
                                break;
                        }

                        // Each branch chooses how to format the value for one parameter code.
                        // Every decoder reads four bytes from oldValue and newValue, so shorter or
                        // null arrays throw into the catch below.
                        switch (value.Code)
                        {
                            case 0:
                            case 1:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                                // Plain unsigned integers in the machine's byte order. For
                                // example, bytes {5,0,0,0} give "5" on a little-endian machine.
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                                value.NewValue = value.NewValueShort= Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                                break;
                            case 2://єдиниці измерения
                                // Only 0 and 0xFFFFFFFF get a label; converttoismks prints any
                                // other value as a number.
                                value.OldValue = value.OldValueShort = Val = converttoismks(value.oldValue);
                                value.NewValue = value.NewValueShort = Val = converttoismks(value.newValue);
                                break;
                            case 7:
                                value.OldValue = value.OldValueShort = Val = converttoonoff(value.oldValue);
                                value.NewValue = value.NewValueShort = Val = converttoonoff(value.newValue);
                                break;
                            case 8:
                            case 9:
                            case 10:
                                uint ttt = BitConverter.ToUInt32(value.oldValue, 0);
                                // Both old and new words go through BConverter.GetbitList with 10
                                // as the second argument; the text it returns is used for both
                                // long and short fields.
                                value.OldValue = value.OldValueShort = Val = BConverter.GetbitList(ttt, 10);
                                uint fff = BitConverter.ToUInt32(value.newValue, 0);
                                value.NewValue = value.NewValueShort =  Val = BConverter.GetbitList(fff, 10);

                                break;
                            case 11://Текущая база данных
                                value.OldValue = value.OldValueShort = Val = convertifbinary(value.oldValue, "БД1", "БД2");
                                value.NewValue = value.NewValueShort = Val = convertifbinary(value.newValue, "БД1", "БД2");
                                break;
                            case 12://Вид отчета
                                value.OldValue = value.OldValueShort = Val = convertifbinary(value.oldValue, "С НС", "Без НС");
                                value.NewValue = value.NewValueShort = Val = convertifbinary(value.newValue, "С НС", "Без НС");
                                break;
                            case 13:
                                // Code 13 has distinct long and short labels, so the four fields
                                // are set separately instead of through one chained assignment.
                                value.OldValue = converttobd_typechenge(value.oldValue);
                                value.NewValue = converttobd_typechenge(value.newValue);

                                value.OldValueShort = converttobdShort_typechenge(value.oldValue);
                                value.NewValueShort = converttobdShort_typechenge(value.newValue);
                                break;
                            case 14:
                            case 15:
                                // converttobd_time reads single bytes rather than a uint, so
                                // arrays of three bytes are enough here.
                                value.OldValue = value.OldValueShort = Val = converttobd_time(value.oldValue);
                                value.NewValue = value.NewValueShort = Val = converttobd_time(value.newValue);
                                break;
                            case 16:
                                value.OldValue = value.OldValueShort = Val = convertifbinary(value.oldValue, "Pt100", "100П");
                                value.NewValue = value.NewValueShort = Val = convertifbinary(value.newValue, "Pt100", "100П");
                                break;
                            case 17:
                                // TreeCode -2, 0x0010 or 0x1000 shows unsigned seconds. Any other
                                // TreeCode, including -1, 0 and 256, maps 0, 1 and 2 to three
                                // labels through convertthree.
                                switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                                {
                                    case -2:
                                    case 0x0010:
                                    case 0x1000:
                                        value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString()+"сек";
                                        value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString()+"сек";
                                        break;
                                    default:
                                        value.OldValue = value.OldValueShort = Val = convertthree( value.oldValue, "Нет", "Контр. U", "Контр. СФО");
                                        value.NewValue = value.NewValueShort = Val = convertthree(value.newValue, "Нет", "Контр. U", "Контр. СФО");
                                        break;
                                }
                                break;
                            case 18:
                                // Code 18 splits the opposite way from 17: those three TreeCodes
                                // get contact-type labels in long and short forms, and all others
                                // get seconds.
                                switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                                { 
                                    case -2:
                                    case 0x0010:
                                    case 0x1000:
                                        value.OldValue = convertifbinary(value.oldValue, "Нормально замкнут", "Нормально разомкнут");
                                        value.NewValue = convertifbinary(value.newValue, "Нормально замкнут", "Нормально разомкнут");
                                        value.OldValueShort = convertifbinary(value.oldValue, "Норм. замкнут", "Норм. разомкнут");
                                        value.NewValueShort = convertifbinary(value.newValue, "Норм. замкнут", "Норм. разомкнут");
                                        break;
                                    default:
                                        value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString()+"сек";
                                        value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString()+"сек";
                                        break;
                                }
                                break;
                            case 19:
                                value.OldValue = convertifbinary(value.oldValue, "Нормально замкнут", "Нормально разомкнут");
                                value.NewValue = convertifbinary(value.newValue, "Нормально замкнут", "Нормально разомкнут");
                                value.OldValueShort = convertifbinary(value.oldValue, "Норм. замкнут", "Норм. разомкнут");
                                value.NewValueShort = convertifbinary(value.newValue, "Норм. замкнут", "Норм. разомкнут");
                                break;
                            case 30:
                                // No old value is shown. The new value is read as a signed Int32,
                                // so a negative amount keeps its sign: bytes {0xFB,0xFF,0xFF,0xFF}
                                // give "-5сек".
                                value.OldValue = value.OldValueShort = Val = "";
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToInt32(value.newValue, 0).ToString()+"сек";
                                break;
                            case 31:
                            case 32:
                            case 33:
                                value.OldValue = value.OldValueShort = Val = convertifbinary(value.oldValue, "БД1", "БД2");
                                value.NewValue = value.NewValueShort = Val = convertifbinary(value.newValue, "БД1", "БД2");
                                break;
                            default:
                                // Used for a code that is present in the chosen table but has no
                                // branch above: both values as unsigned integers.
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                                break;
                        }

                    }
                    catch
                    {
                        // Fallback for any exception from the lookup or the decoding: numeric
                        // code, plus both values as unsigned integers. If an array cannot supply
                        // four bytes, this fallback throws again and the exception leaves
                        // Translate.
                        value.Text = value.Code.ToString();
                        value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                        value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                    }
                    break;
                case 8:
                case 10:
                    // Channels 8 and 10 share all decoding and differ only in the captions set
                    // here.
                    if (value.Ch == 10)
                    {
                        value.ChStr = "Изменение параметров ТВ БД2";
                        value.ChStrShort = "Изм. парам. ТВ БД2";
                    }
                    else
                    {
                        value.ChStr = "Изменение параметров ТВ БД1";
                        value.ChStrShort = "Изм. парам. ТВ БД1";
                    }
                    try
                    {
                        // The lookup covers codes 0–29. A larger code throws and is shown by the
                        // catch as raw numbers.
                        value.Text = this.HeatInput[value.Code];
                        // Each branch lists one parameter for all three inputs (n, n + 10, n +
                        // 20), matching the key layout that SetHIi builds.
                        switch (value.Code)
                        {
                            case 0:
                            case 10:
                            case 20:
                                uint oldchange = BitConverter.ToUInt32(value.oldValue, 0);
                                uint newchange = BitConverter.ToUInt32(value.newValue, 0);
                                // Zero becomes "Нет" and anything else its number; for example, 0
                                // gives "Нет" and 2 gives "2".
                                value.OldValue = value.OldValueShort = Val = oldchange == 0 ? "Нет" : oldchange.ToString() ;
                                value.NewValue = value.NewValueShort = Val = newchange == 0 ? "Нет" : newchange.ToString() ;

                                break;
                            case 1:
                            case 11:
                            case 21:
                                // Codes 1, 11 and 21 show plain unsigned numbers; OldValue comes
                                // from oldValue and NewValue from newValue.
                                uint newSIchange = BitConverter.ToUInt32(value.oldValue, 0);
                                uint oldSIchange = BitConverter.ToUInt32(value.newValue, 0);
                                value.OldValue = value.OldValueShort = Val = newSIchange.ToString();
                                value.NewValue = value.NewValueShort = Val = oldSIchange.ToString();
                                break;
                            case 2:
                            case 12:
                            case 22:
                                // Labels apply to values 0, 1 and 2; any other value is printed as
                                // its number.
                                value.OldValue = convertthree(value.oldValue, "Счёт отменен", "Счёт остановлен", "C подстановкой");
                                value.NewValue = convertthree(value.newValue, "Счёт отменен", "Счёт остановлен", "C подстановкой");
                                value.OldValueShort = convertthree(value.oldValue, "Счёт отм.", "Счёт ост.", "C подст.");
                                value.NewValueShort = convertthree(value.newValue, "Счёт отм.", "Счёт ост.", "C подст.");
                                break;
                            case 3:
                            case 13:
                            case 23:
                                // Values 0–3 are labelled here, in a different order from codes 2,
                                // 12 and 22 above.
                                value.OldValue = convertfour(value.oldValue, "Без подстановки", "C подстановкой", "Счёт остановлен", "Счёт отменен");
                                value.NewValue = convertfour(value.newValue, "Без подстановки", "C подстановкой", "Счёт остановлен", "Счёт отменен");
                                value.OldValueShort = convertfour(value.oldValue, "Без подст.", "C подст.", "Счёт ост.", "Счёт отм.");
                                value.NewValueShort = convertfour(value.newValue, "Без подст.", "C подст.", "Счёт ост.", "Счёт отм.");

                                break;
                            case 4:
                            case 14:
                            case 24:
                                value.OldValue = convertfour(value.oldValue, "Нет контроля", "Без подстановки", "С подстановкой", "Счёт отменен");
                                value.NewValue = convertfour(value.newValue, "Нет контроля", "Без подстановки", "С подстановкой", "Счёт отменен");
                                value.OldValueShort = convertfour(value.oldValue, "Нет", "Без подст.", "С подст.", "Счёт отм.");
                                value.NewValueShort = convertfour(value.newValue, "Нет", "Без подст.", "С подст.", "Счёт отм.");
                                break;
                            case 5:
                            case 15:
                            case 25:
                                // convertContrdM and its short form cover values 0–4, so the long
                                // and short fields are assigned separately.
                                value.OldValue = convertContrdM(value.oldValue);
                                value.NewValue = convertContrdM(value.newValue);

                                value.OldValueShort = convertContrdMshort(value.oldValue);
                                value.NewValueShort = convertContrdMshort(value.newValue);
                                break;
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 16:
                            case 17:
                            case 18:
                            case 19:
                            case 26:
                            case 27:
                            case 28:
                            case 29:
                                // The bytes are read as a single-precision float. "F4" always
                                // prints four decimals, for example 1.5f gives "1.5000", and the
                                // decimal separator follows the current culture.
                                float oldfchange = BitConverter.ToSingle(value.oldValue, 0);
                                float newfchange = BitConverter.ToSingle(value.newValue, 0);
                                value.OldValue = value.OldValueShort = Val = oldfchange.ToString("F4");
                                value.NewValue = value.NewValueShort = Val = newfchange.ToString("F4");
                                break;

                        }

                    }
                    catch
                    {
                        value.Text = value.Code.ToString();
                        value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                        value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                    }
                    break;
                case 9:
                case 11:
                    if (value.Ch == 11)
                    {
                        value.ChStr = "Изменение параметров ИК БД2";
                        value.ChStrShort = "Изм. парам. ИК БД2";
                    }
                    else
                    {
                        value.ChStr = "Изменение параметров ИК БД1";
                        value.ChStrShort = "Изм. парам. ИК БД1";
                    }
                    try
                    {
                        // The lookup covers codes 0–79. A larger code throws and goes to the
                        // catch.
                        value.Text = this.IK[value.Code];
                        // Each branch lists five consecutive codes, one per input, matching the
                        // key layout that SetIKi builds.
                        switch (value.Code)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                                // 0 and 1 map to the two labels; any other value appears as its
                                // number.
                                value.OldValue = value.OldValueShort = Val = convertifbinary(value.oldValue, "Электронный", "Механический");
                                value.NewValue = value.NewValueShort = Val = convertifbinary(value.newValue, "Электронный", "Механический");
                                break;
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                                value.OldValue = value.OldValueShort = Val = convertifbinary(value.oldValue, "1 класс", "2 класс");
                                value.NewValue = value.NewValueShort = Val = convertifbinary(value.newValue, "1 класс", "2 класс"); ;
                                break;
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                                // "#0.00####" prints at least two and at most six decimals: 2.5f
                                // gives "2.50" and 0.0125f gives "0.0125".
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToSingle(value.oldValue, 0).ToString("#0.00####");
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToSingle(value.newValue, 0).ToString("#0.00####");
                                break;
                            case 15:
                            case 16:
                            case 17:
                            case 18:
                            case 19:
                            case 20:
                            case 21:
                            case 22:
                            case 23:
                            case 24:
                                // "F3" prints exactly three decimals, for example 12f gives
                                // "12.000".
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToSingle(value.oldValue, 0).ToString("F3");
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToSingle(value.newValue, 0).ToString("F3");
                                break;
                            case 25:
                            case 26:
                            case 27:
                            case 28:
                            case 29:
                                // ConvertConrtV and its short form label values 0–5, so long and
                                // short fields are set separately.
                                value.OldValue = ConvertConrtV(value.oldValue);
                                value.NewValue = ConvertConrtV(value.newValue);

                                value.OldValueShort = ConvertConrtVShort(value.oldValue);
                                value.NewValueShort = ConvertConrtVShort(value.newValue);
                                break;
                            case 30:
                            case 31:
                            case 32:
                            case 33:
                            case 34:
                            case 35:
                            case 36:
                            case 37:
                            case 38:
                            case 39:
                            case 40:
                            case 41:
                            case 42:
                            case 43:
                            case 44:
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToSingle(value.oldValue, 0).ToString("F3");
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToSingle(value.newValue, 0).ToString("F3");
                                break;
                            case 45:
                            case 46:
                            case 47:
                            case 48:
                            case 49:
                                // Unsigned integer with the seconds suffix, for example bytes
                                // {30,0,0,0} give "30сек" on a little-endian machine.
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString()+"сек";
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString()+"сек";
                                break;
                            case 50:
                            case 51:
                            case 52:
                            case 53:
                            case 54:
                                // "F1" rounds to one decimal, for example 4.26f gives "4.3".
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToSingle(value.oldValue, 0).ToString("F1");
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToSingle(value.newValue, 0).ToString("F1");
                                break;
                            case 55:
                            case 56:
                            case 57:
                            case 58:
                            case 59:
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToSingle(value.oldValue, 0).ToString("F4");
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToSingle(value.newValue, 0).ToString("F4");
                                break;
                            case 60:
                            case 61:
                            case 62:
                            case 63:
                            case 64:
                                value.OldValue = value.OldValueShort = Val = converttoonoff(value.oldValue);
                                value.NewValue = value.NewValueShort = Val = converttoonoff(value.newValue);
                                break;
                            case 65:
                            case 66:
                            case 67:
                            case 68:
                            case 69:
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToSingle(value.oldValue, 0).ToString("F4");
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToSingle(value.newValue, 0).ToString("F4");
                                break;
                            case 70:
                            case 71:
                            case 72:
                            case 73:
                            case 74:
                                // TreeCode -2, 0x0010 or 0x1000 maps 0–2 to three labels with
                                // short forms. Any other TreeCode shows only "выкл"/"вкл" for 0/1
                                // through converttoonoff.
                                switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                                {
                                    case -2:
                                    case 0x0010:
                                    case 0x1000:
                                        value.OldValue = convertthree(value.oldValue, "Нет", "Контроль по D1", "Контроль по D2");
                                        value.NewValue = convertthree(value.newValue, "Нет", "Контроль по D1", "Контроль по D2");

                                        value.OldValueShort = convertthree(value.oldValue, "Нет", "Контр.D1", "Контр.D2");
                                        value.NewValueShort = convertthree(value.newValue, "Нет", "Контр.D1", "Контр.D2");
                                        break;
                                    default:
                                        value.OldValue = value.OldValueShort = Val = converttoonoff(value.oldValue);
                                        value.NewValue = value.NewValueShort = Val = converttoonoff(value.newValue);
                                        break;
                                }
                                break;
                            case 75:
                            case 76:
                            case 77:
                            case 78:
                            case 79:
                                // Those three TreeCodes use five labels for 0–4. Other TreeCodes
                                // use three, and there "Общий" sits at 1 and "Индивидуальный" at
                                // 2, the reverse of the five-label order.
                                switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                                {
                                    case -2:
                                    case 0x0010:
                                    case 0x1000:
                                        value.OldValue = convertFive(value.oldValue, "Нет", "Индивидуальный", "Общий", "по U1", "по U2");
                                        value.NewValue = convertFive(value.newValue, "Нет", "Индивидуальный", "Общий", "по U1", "по U2");
                                        value.OldValueShort = convertFive(value.oldValue, "Нет", "Индивид.", "Общий", "по U1", "по U2");
                                        value.NewValueShort = convertFive(value.newValue, "Нет", "Индивид.", "Общий", "по U1", "по U2");
                                        break;
                                    default:
                                        value.OldValue = convertthree(value.oldValue, "Нет", "Общий", "Индивидуальный");
                                        value.NewValue = convertthree(value.newValue, "Нет", "Общий", "Индивидуальный");
                                        value.OldValueShort = convertthree(value.oldValue, "Нет", "Общий", "Индивид.");
                                        value.NewValueShort = convertthree(value.newValue, "Нет", "Общий", "Индивид.");
                                        break;
                                }
                                break;
                            default:
                                // Reached by codes in the IK table that have no branch above; both
                                // values are shown as unsigned integers.
                                value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                                value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                                break;
                        }
                    }
                    catch
                    {
                        // Same numeric fallback as for channel 7. An array shorter than four bytes
                        // makes it throw as well.
                        value.Text = value.Code.ToString();
                        value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                        value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                    }
                    break;
                default:

                    // The caption is the channel number. ChStrShort is not assigned here, so it
                    // keeps whatever value it had on entry.
                    value.ChStr = value.Ch.ToString();
                    value.Text = value.Code.ToString();
                    value.OldValue = value.OldValueShort = Val = BitConverter.ToUInt32(value.oldValue, 0).ToString();
                    value.NewValue = value.NewValueShort = Val = BitConverter.ToUInt32(value.newValue, 0).ToString();
                    break;



            }

        }

        /// <summary>
        /// Returns "СИ" for 0 and "МКС" for 0xFFFFFFFF (all four bytes 0xFF); any other value comes
        /// back as its decimal text.
        /// </summary>
        private string converttoismks(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            if (val == 0) return "СИ";
            else if (val == 0xffffffff) return "МКС";
            return val.ToString();
        }

        /// <summary>
        /// Returns res1 for 0 and res2 for 1. Other values come back as their number, so an
        /// unexpected value such as 7 stays visible as "7".
        /// </summary>
        private string convertifbinary(byte[] value, string res1, string res2)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            if (val == 0) return res1;
            else if (val == 1) return res2;
            return val.ToString();
        }

        /// <summary>
        /// Same pattern as convertifbinary with fixed labels: 0 gives "выкл", 1 gives "вкл",
        /// anything else the number.
        /// </summary>
        private string converttoonoff(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            if (val == 0) return "выкл";
            else if (val == 1) return "вкл";
            return val.ToString();
        }

        /// <summary>
        /// Builds "b1.b0 b2ч" from the first three bytes without zero padding: {15,3,8,…} gives
        /// "3.15 8ч". A fourth byte is ignored, and fewer than three bytes throw
        /// IndexOutOfRangeException.
        /// </summary>
        private string converttobd_time(byte[] value)
        {
            string ret = "";
            ret += value[1].ToString();
            ret += ".";
            ret += value[0].ToString();
            ret += " ";
            ret += value[2].ToString();
            ret += "ч";
            return ret;
        }

        /// <summary>
        /// Long labels for values 0–3; other values come back as their number. It must keep the
        /// same numbering as converttobdShort_typechenge, because code 13 shows both side by side.
        /// </summary>
        private string converttobd_typechenge(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return "Нет БД2";
                case 1:
                    return "1 Только в ручном режиме";
                case 2:
                    return "2 Автоматический по времени";
                case 3:
                    return "3 Ручной+Авто";
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Short counterpart of converttobd_typechenge. Values 0 and 3 give the same text in both
        /// forms.
        /// </summary>
        private string converttobdShort_typechenge(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return "Нет БД2";
                case 1:
                    return "1 Ручной";
                case 2:
                    return "2 Авто";
                case 3:
                    return "3 Ручной+Авто";
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Maps 0, 1 and 2 to the three arguments in order; any other value comes back as its
        /// number.
        /// </summary>
        private string convertthree(byte[] value, string res1, string res2, string res3)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return res1;
                case 1:
                    return res2;
                case 2:
                    return res3;
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Maps 0–3 to the four arguments in order; other values come back as their number.
        /// </summary>
        private string convertfour(byte[] value, string res1, string res2, string res3, string res4)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return res1;
                case 1:
                    return res2;
                case 2:
                    return res3;
                case 3:
                    return res4;
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Maps 0–4 to the five arguments in order; other values come back as their number.
        /// </summary>
        private string convertFive(byte[] value, string res1, string res2, string res3, string res4, string res5)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return res1;
                case 1:
                    return res2;
                case 2:
                    return res3;
                case 3:
                    return res4;
                case 4:
                    return res5;
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Fixed labels for values 0–4 of HeatInput codes 5, 15 and 25. It must keep the same
        /// numbering as convertContrdMshort.
        /// </summary>
        private string convertContrdM(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return "Нет контроля";
                case 1:
                    return "Без подстановки 1";
                case 2:
                    return "Без подстановки 2";
                case 3:
                    return "С подстановкой 1";
                case 4:
                    return "С подстановкой 2";
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Short labels matching convertContrdM value for value; other values come back as their
        /// number.
        /// </summary>
        private string convertContrdMshort(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подст. 1";
                case 2:
                    return "Без подст. 2";
                case 3:
                    return "С подст. 1";
                case 4:
                    return "С подст. 2";
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Fixed labels for values 0–5 of IK codes 25–29. It must keep the same numbering as
        /// ConvertConrtVShort.
        /// </summary>
        private string ConvertConrtV(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подстановки1";
                case 2:
                    return "Без подстановки2";
                case 3:
                    return "С подстановкой";
                case 4:
                    return "С подстановкой и U";
                case 5:
                    return "Счёт отменён";
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Short labels matching ConvertConrtV value for value; other values come back as their
        /// number.
        /// </summary>
        private string ConvertConrtVShort(byte[] value)
        {
            uint val = BitConverter.ToUInt32(value, 0);
            switch (val)
            {
                case 0:
                    return "Нет";
                case 1:
                    return "Без подст.1";
                case 2:
                    return "Без подст.2";
                case 3:
                    return "С подст.";
                case 4:
                    return "С подст. и U";
                case 5:
                    return "Счёт отм.";
                default:
                    return val.ToString();
            }
        }
    }
}
