/*
 * Builds one working session for a tree code. The constructor publishes the code in the shared
 * context, creates the tree model and the settings-section models, picks the DI section type by
 * code and writes each TV scheme number of both databases into the tree. It subscribes to the two
 * lamp events of the shared pool and attaches read, write and print commands to the parameters
 * node. Reading chains driver jobs until SettingsLoad and then copies the driver buffers into the
 * sections. Writing, file saving and printing first convert the sections back into buffers.
 * Dispose removes the lamp subscriptions and those of both databases.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using CommandSample;
using DalriLin.Common;
using DalriLin.Tree;
using DalriLin.Unit;
using DalriLin.ViewModel.Sections;
using SelbeMex.Common.Shem_TREE;
using SelbeMex.Drivers;
using SelbeMex.units;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;
using UEventPools;
using AppContext = Termostat.units.AppContext;

namespace Termostat.TreeBuilder
{
    /// <summary>
    /// Сеанс работы с прибором для одного кода дерева: дерево (DTm), модели разделов настроек,
    /// лампы дерева и команды чтения, записи и печати настроек узла "Параметры".
    /// </summary>
    public class Tree_Builder : BaseModel, IDisposable
    {
        /// <summary>
        /// Узел "Параметры"
        /// </summary>
        public const long ParamsNodeID = 0xA0B0;

        // листы ТВ1-ТВ3 БД1 и БД2 (подпись схемы)
        private static readonly long[] DB1TVs = { 0xA0B0C1D0, 0xA0B0C1D1, 0xA0B0C1D2 };
        /// <summary>
        /// The two arrays run parallel by index to TVs of DB1 and DB2. The loops below run i from 0
        /// to 2, so each array and each TVs list needs at least three entries.
        /// </summary>
        private static readonly long[] DB2TVs = { 0xA0B0C2D0, 0xA0B0C2D1, 0xA0B0C2D2 };

        public int TreeCode { get; set; }

        public IDev Dev { get; set; }

        public DevTreeModel DTm { get; set; }

        public Settings_Base ASettings { get; set; }

        public SettingsAdminVM_v1 settingsAdmin_V1 { get; set; }

        public Settingsdb settingsdb { get; set; }

        public SettingsDI_VM settingsDI { get; set; }

        public Settings_do settings_Do { get; set; }

        public DBModel DB1 { get; set; }

        public DBModel DB2 { get; set; }

        public Tree_Builder(int code, IDev dev)
        {
            TreeCode = code;
            Dev = dev;
            // модели разделов читают код дерева при создании
            AppContext.Instance.TreeCode = code;

            DTm = new DevTreeModel(code);

            ASettings = new Settings_Base();
            settingsAdmin_V1 = new SettingsAdminVM_v1();
            settingsdb = new Settingsdb();
            // Trees 11_2, 12_2 and 13 get the SettingsDI_VM_2 variant. Every other code, including
            // an unknown one, falls to the base SettingsDI_VM. The same three codes choose the
            // second default image in LoadSettings.
            switch (code)
            {
                case SchemeCodes.Code_TREE_11_2:
                case SchemeCodes.Code_TREE_12_2:
                case SchemeCodes.Code_TREE_13:
                    settingsDI = new SettingsDI_VM_2();
                    break;
                default:
                    settingsDI = new SettingsDI_VM();
                    break;
            }
            settings_Do = new Settings_do();
            DB1 = new DBModel(0);
            DB2 = new DBModel(1);

            // Writes the scheme numbers the fresh DB models hold, so tree labels are filled before
            // any read. SetValues repeats this after every load.
            for (int i = 0; i < 3; i++)
            {
                DTm.SetShemNum(DB1TVs[i], DB1.TVs[i].GetNum());
                DTm.SetShemNum(DB2TVs[i], DB2.TVs[i].GetNum());
            }

            // Handlers are keyed by the enum name string. Dispose must remove these same
            // delegates, or the pool keeps referencing this builder and keeps updating its tree.
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), OntreeLampChanged);
            AppContext.Instance.Eventpool.Subscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), OntreeLampError);

            // All three commands go only to the node with code ParamsNodeID (0xA0B0).
            DTm.SetCommand_GetSettings(ParamsNodeID, new DelegateCommand(GetSettings));
            DTm.SetCommand_SetSettings(ParamsNodeID, new DelegateCommand(SetSettings));
            DTm.SetCommand_Print(ParamsNodeID, new DelegateCommand(PrintSettings));
        }

        #region Лампы дерева

        /// <summary>
        /// Param - ActivateParam: код узла и горит/погасла
        /// </summary>
        private void OntreeLampChanged(object sender, EventArgs e)
        {
            // Param must be an ActivateParam. Any other argument, a plain EventArgs or a null
            // Param, is ignored. idPoint is the node code; Value true lights the change lamp and
            // false clears it.
            ActivateParam p = (e as ElementEventArgs)?.Param as ActivateParam;
            if (p == null)
                return;
            if (p.Value)
                DTm.SETHasCHBuble(p.idPoint);
            else
                DTm.ClearHasCHBuble(p.idPoint);
        }

        /// <summary>
        /// Works like OntreeLampChanged but drives the error lamp.
        /// </summary>
        private void OntreeLampError(object sender, EventArgs e)
        {
            ActivateParam p = (e as ElementEventArgs)?.Param as ActivateParam;
            if (p == null)
                return;
            if (p.Value)
                DTm.SETHasERBuble(p.idPoint);
            else
                DTm.ClearHasERBuble(p.idPoint);
        }

        #endregion

        #region Команды

        /// <summary>
        /// Чтение настроек: копия памяти, системные настройки, БД1, БД2; по окончании значения
        /// буферов драйвера переносятся в разделы.
        /// </summary>
        private void GetSettings(object o)
        {
            DriverBase driver = (DriverBase)AppContext.Instance.Driver;
            // Removing before adding keeps at most one copy of the handler, so repeated clicks
            // don't run each step of the chain twice.
            driver.WorkProc.RunWorkerCompleted -= SettingsRead_Completed;
            driver.WorkProc.RunWorkerCompleted += SettingsRead_Completed;
            AppContext.Instance.Driver.GetSettings();
        }

        /// <summary>
        /// Each finished job starts the next one: Copy_To, then system settings, then DB1, then
        /// DB2, then stop. The SettingsLoad result detaches the handler and applies the values. A
        /// result of any other WorkProc_Type matches no case, so the handler stays attached and
        /// nothing starts.
        /// </summary>
        private void SettingsRead_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            DriverBase driver = (DriverBase)AppContext.Instance.Driver;
            // без соединения Copy_To ничего не делает и не ставит Result - чтение заканчивается
            if (e.Cancelled || e.Error != null || e.Result == null)
            {
                // The handler is detached on a failed or empty step as well as at the end, so the
                // next GetSettings starts with a single subscription.
                driver.WorkProc.RunWorkerCompleted -= SettingsRead_Completed;
                return;
            }
            // Result is cast directly to WorkProc_Type; a non-null result of another type throws
            // InvalidCastException here.
            switch ((WorkProc_Type)e.Result)
            {
                case WorkProc_Type.Copy_To: driver.GetSystemSettings(); break;
                case WorkProc_Type.SysSettigs: driver.GetDB1SettinsCH(); break;
                case WorkProc_Type.DB1Settins: driver.GetDB2SettinsCH(); break;
                case WorkProc_Type.DB2Settins: driver.StopSettinsRead(); break;
                case WorkProc_Type.SettingsLoad:
                    driver.WorkProc.RunWorkerCompleted -= SettingsRead_Completed;
                    SetValues(driver);
                    break;
            }
        }

        /// <summary>
        /// Значения из буферов драйвера в разделы настроек и подписи схем ТВ в дереве.
        /// </summary>
        public void SetValues(DriverBase driver)
        {
            // The five section models all receive DevSystembuf, while DB1 and DB2 take their own
            // database buffers.
            ASettings.SetValueBase(driver.DevSystembuf);
            settingsAdmin_V1.SetValueBase(driver.DevSystembuf);
            settingsdb.SetValueBase(driver.DevSystembuf);
            settingsDI.SetValueBase(driver.DevSystembuf);
            settings_Do.SetValueBase(driver.DevSystembuf);
            DB1.SetValueBase(driver.DB1Buffer);
            DB2.SetValueBase(driver.DB2Buffer);
            // Scheme labels are refreshed after the DB models take the new values, so the tree
            // shows the loaded schemes.
            for (int i = 0; i < 3; i++)
            {
                DTm.SetShemNum(DB1TVs[i], DB1.TVs[i].GetNum());
                DTm.SetShemNum(DB2TVs[i], DB2.TVs[i].GetNum());
            }
        }

        /// <summary>
        /// Запись настроек; записанные без ошибки значения становятся значениями прибора (лампы
        /// изменений гаснут), при отказе (датчик давления на 5 канале) лампы остаются.
        /// </summary>
        private void SetSettings(object o)
        {
            // ToDriver runs first, so the buffers to be written hold the current section edits.
            DriverBase driver = ToDriver((DriverBase)AppContext.Instance.Driver);
            // The callback is tied to SaveToDev. It copies the buffers back into the sections only
            // when the protocol reports no error, so a rejected write leaves the change lamps lit.
            driver.AfterJob(() => { if (!driver.InOutProtocol.HasError) SetValues(driver); }, WorkProc_Type.SaveToDev);
            // SetSetting starts only after AfterJob has registered the callback, so the callback
            // is in place before the job can finish.
            driver.SetSetting();
        }

        /// <summary>
        /// Параметры связи (адрес, скорость) из раздела "Общие" - в прибор.
        /// </summary>
        public void SetConnectParams()
        {
            // Goes through ToDriver, so every section edit is pushed into the buffers, not only
            // the connection values.
            ToDriver((DriverBase)AppContext.Instance.Driver).SetConnectParamToDev();
        }

        /// <summary>
        /// Правки разделов - в буферы драйвера, из которых пишутся настройки (прибор, файл).
        /// </summary>
        private DriverBase ToDriver(DriverBase driver)
        {
            // Each ConvertBack returns a buffer that replaces the driver's. The same driver
            // instance is returned so callers can use it directly.
            driver.DevSystembuf = driver.DevSystembuf.ConvertBack(ASettings, settingsAdmin_V1, settingsdb, settingsDI, settings_Do);
            driver.DB1Buffer = driver.DB1Buffer.ConvertBack(DB1);
            driver.DB2Buffer = driver.DB2Buffer.ConvertBack(DB2);
            return driver;
        }

        /// <summary>
        /// Файл настроек: запись значений разделов (CreateParamsFile).
        /// </summary>
        public void SaveSettingsFile(string path)
        {
            DriverBase driver = ToDriver((DriverBase)AppContext.Instance.Driver);
            // WorkFileName is set before CreateFile, which writes to that path.
            driver.WorkFileName = path;
            driver.CreateFile();
        }

        /// <summary>
        /// Файл настроек (ReadSystemSettings_tmp) или настройки по умолчанию (path == null; образ
        /// Default_2 для деревьев версии 2, как SettingsDI_VM_2 выше) - по окончании в разделы.
        /// </summary>
        public void LoadSettings(string path)
        {
            DriverBase driver = (DriverBase)AppContext.Instance.Driver;
            // One callback covers all three load jobs, so whichever branch runs below, its
            // completion copies the buffers into the sections.
            driver.AfterJob(() => SetValues(driver), WorkProc_Type.SysSettigs_tmp, WorkProc_Type.LoadDefaultSettings, WorkProc_Type.LoadDefaultSettings_2);
            if (path != null)
                driver.ReadSystemSettings_tmp(path);
            else if (TreeCode == SchemeCodes.Code_TREE_13 || TreeCode == SchemeCodes.Code_TREE_11_2 || TreeCode == SchemeCodes.Code_TREE_12_2)
                driver.LoadDefaultSettings_2();
            else
                driver.LoadDefaultSettings();
        }

        /// <summary>
        /// Отчет о настроечных параметрах (DocCreator1) по значениям разделов; файл в папке
        /// заводского номера, затем открывается
        /// </summary>
        private void PrintSettings(object o)
        {
            DriverBase driver = (DriverBase)AppContext.Instance.Driver;
            // The report is built from the section values converted into the document's own
            // buffers, not from the driver buffers. Only the device ID buffer comes from the
            // driver.
            DocCreator1 doc = new DocCreator1();
            doc.DevSystemSettingsBuffer = ConvertToSettings.ConvertBack_2(doc.DevSystemSettingsBuffer,
                ASettings, settingsAdmin_V1, settingsdb, settingsDI, settings_Do);
            doc.DB1Buffer = ConvertToSettings.ConvertBack(doc.DB1Buffer, DB1);
            doc.DB2Buffer = ConvertToSettings.ConvertBack(doc.DB2Buffer, DB2);
            doc.DevIdBuffer = driver.DevIDBuffer;

            string SN = doc.DevSystemSettingsBuffer.SerNum;
            string folder = driver.WorkProtocol.CretePath("sum_sn" + SN);
            string name = "settings_SN_" + SN + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss");
            string path;
            // Example: serial 123 gives settings_SN_123_<time>_0.html. If that file exists, cnt
            // moves on to _1 and so on until a free name is found.
            int cnt = 0;
            do
            {
                path = Path.Combine(folder, name + "_" + cnt.ToString() + ".html");
                cnt++;
            } while (File.Exists(path));

            // The html text is written in code page 1251.
            File.WriteAllText(path, doc.DocCreator_1(), Encoding.GetEncoding(1251));
            // The file opens with the shell's default handler for .html. A failure to open is
            // swallowed, and the written file stays.
            try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); }
            catch { }
        }

        #endregion

        /// <summary>
        /// Errors while unsubscribing are swallowed so that DB1 and DB2 still unsubscribe. They are
        /// checked for null because they are settable properties.
        /// </summary>
        public void Dispose()
        {
            try
            {
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), OntreeLampChanged);
                AppContext.Instance.Eventpool.UnSubscribe(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), OntreeLampError);
            }
            catch { }
            if (DB1 != null) DB1.UnSubscribe();
            if (DB2 != null) DB2.UnSubscribe();
        }
    }
}
