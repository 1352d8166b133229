/*
 * Holds the program-wide state reached through Singleton<AppContext>. The constructor creates the
 * event pool and the settings and loads two help tables from the embedded help.xml. The tree
 * creator is built on the first read of TC. TF, TBuilder, Driver, TreeCode and WorkMode are plain
 * slots filled from outside. GlobalProperties is a key/value store that several threads can use at
 * once.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Linq;
using Common.SettingsXML;
using DalriLin.Tree;
using SelbeMex.Common.Shem_TREE;
using Termostat.Common.Interfaces;
using Termostat.Interfaces;
using Termostat.TreeBuilder;
using UEventPools;
using Unversal.Interfaces;

namespace Termostat.units
{
    /// <summary>
    /// Общий контекст программы: настройки, пул событий, справка, дерево, сеанс и драйвер.
    /// AppContext.Instance и Singleton&lt;AppContext&gt;.Instance - один объект.
    /// </summary>
    public class AppContext : IAppContext
    {
        public static AppContext Instance
        {
            get { return Singleton<AppContext>.Instance; }
        }

        public AppContext()
        {
            Eventpool = new UEventPool();
            _Settings = new AppSettingsXML();
            // iuniversalSettings reads and writes _Settings.Base directly, so this line only
            // writes Base back onto itself.
            iuniversalSettings = _Settings.Base;
            IKhtm = LoadHelp("IK");
            tpramhtm = LoadHelp("tpram");
        }

        private readonly AppSettingsXML _Settings;

        public ISettings GetISettings()
        {
            return _Settings;
        }

        public IUniversalSettings iuniversalSettings
        {
            get { return _Settings.Base; }
            set { _Settings.Base = value; }
        }

        public IErrorReport _ErrorReporter { get; set; }

        public IsysMsg _sysMsg { get; set; }

        public UEventPool Eventpool { get; set; }

        /// <summary>
        /// Значения по ключу, общие для всей программы (например "iConnection").
        /// </summary>
        public GlobalProperties GlobalProperty { get; } = new GlobalProperties();

        public Dictionary<int, htmlStore> IKhtm { get; set; }

        public Dictionary<int, htmlStore> tpramhtm { get; set; }

        private TreeCreator _TC;

        /// <summary>
        /// Создаётся при первом обращении: TreeCreator сам читает справку из контекста.
        /// </summary>
        public TreeCreator TC
        {
            get { return _TC ?? (_TC = new TreeCreator()); }
            set { _TC = value; }
        }

        public TreeFactory TF { get; set; }

        public Tree_Builder TBuilder { get; set; }

        public object FRTmatrix { get; set; }

        public IDriver Driver { get; set; }

        public int TreeCode { get; set; }

        public uint WorkMode { get; set; }

        /// <summary>
        /// Сообщение пользователю через установленный программой IsysMsg; для Question - ответ.
        /// Без него вопрос получает "нет", остальное - true.
        /// </summary>
        public bool ErrorReportMSG(string text, string header, MsgType type)
        {
            if (_sysMsg != null)
                return _sysMsg.ReportMsg(text, header, type);
            return type != MsgType.Question;
        }

        /// <summary>
        /// Reads every child element of the root that has the given name. A missing index attribute
        /// makes the int cast throw, and a duplicate index keeps the last element. A missing name
        /// or brief becomes null. description takes the element's full text, including the text of
        /// nested elements.
        /// </summary>
        private static Dictionary<int, htmlStore> LoadHelp(string table)
        {
            var result = new Dictionary<int, htmlStore>();
            XDocument doc = XDocument.Load(DalriLin.Properties.Resources.Open("help.xml"));
            foreach (XElement e in doc.Root.Elements(table))
                result[(int)e.Attribute("index")] = new htmlStore
                {
                    name = (string)e.Attribute("name"),
                    brief = (string)e.Attribute("brief"),
                    description = e.Value
                };
            return result;
        }
    }

    /// <summary>
    /// Статья справки: название, описание (html) и краткая подсказка.
    /// </summary>
    public class htmlStore
    {
        public string name { get; set; }

        public string description { get; set; }

        public string brief { get; set; }
    }

    public class GlobalProperties
    {
        /// <summary>
        /// GetValuebykey returns null both for a missing key and for a key stored with null, so
        /// callers can't tell the two apart.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public object GetValuebykey(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public void Setbykey(string key, object value)
        {
            // Overwrites any earlier value for the key.
            _values[key] = value;
        }
    }
}
