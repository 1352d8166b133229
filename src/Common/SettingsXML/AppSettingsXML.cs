/*
 * Keeps the application settings in a single config.xml inside a fixed folder under the user's
 * Personal folder, and writes the built-in BConf resource there whenever the folder or the file is
 * absent. Both constructors first make sure the file exists. They then bind an XmlLoad and an
 * XmlSave to that same file and point both at the one settings object held in Base, so loaded
 * values are what Save writes back. LoadAll and Loadall read the file and call reload to restore
 * the default file when it is missing, shorter than MINlenght bytes, or fails to load.
 */
using System;
using System.IO;
using Unversal.SectionSettings.XmlWork;
using Unversal.SectionSettings;
using Termostat.Common.Interfaces;


namespace Common.SettingsXML
{
    public class AppSettingsXML : ISettings
    {
        /// <summary>
        /// Creates a fresh UniversalSettings as Base and reads the file into it right away.
        /// </summary>
        public AppSettingsXML()
        {
            string _path2 = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /// Общая ветка для всех устройств. нужна для упрощения идеологии настроек
            string _commonPostFix = @"\ПрамерТС-100_Мастер_2";

            string pathall = _path2 + _commonPostFix;
            // A new folder cannot hold a config, so the default is written at once; the next check
            // covers an existing folder whose file is gone.
            if (!Directory.Exists(pathall))
            {
                Directory.CreateDirectory(pathall);
                File.WriteAllText(pathall + "\\config.xml", DalriLin.Properties.Resources.BConf);
            }
            _path = pathall;
            if (!System.IO.File.Exists(_path + @"\config.xml"))
            {
                File.WriteAllText(pathall + "\\config.xml", DalriLin.Properties.Resources.BConf);
            }
            Base = new UniversalSettings();
            loadobj = new XmlLoad(_path + @"\config.xml");
            // The saver takes the loader's file name, so reading and writing target the same file.
            saveobj = new XmlSave(loadobj.FileName);
            loadobj.Result = (UniversalSettings)Base;
            saveobj.Result = (UniversalSettings)Base;
            // This is a plain read only; the reset to defaults on failure happens in LoadAll and
            // Loadall.
            loadobj.LoadAll();
        }

        /// <summary>
        /// Makes sure the folder and default file exist, updates _path and returns the full file
        /// path, without touching the loader, the saver or Base.
        /// </summary>
        public string CreateNewCONF()
        {
            string _path2 = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /// Общая ветка для всех устройств. нужна для упрощения идеологии настроек
            string _commonPostFix = @"\ПрамерТС-100_Мастер_2";

            string pathall = _path2 + _commonPostFix;
            if (!Directory.Exists(pathall))
            {
                Directory.CreateDirectory(pathall);
                File.WriteAllText(pathall + "\\config.xml", DalriLin.Properties.Resources.BConf);
            }
            _path = pathall;
            if (!System.IO.File.Exists(_path + @"\config.xml"))
            {
                File.WriteAllText(pathall + "\\config.xml", DalriLin.Properties.Resources.BConf);
            }
            return pathall + "\\config.xml";
        }

        /// <summary>
        /// Uses the caller's settings object and does not read the file, so LoadAll must be called
        /// before file values are in Base. A non-null BSettigs that is not a UniversalSettings
        /// makes the casts throw.
        /// </summary>
        public AppSettingsXML(IUniversalSettings BSettigs)
        {
            string _path2 = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            /// Общая ветка для всех устройств. нужна для упрощения идеологии настроек
            string _commonPostFix = @"\ПрамерТС-100_Мастер_2";

            string pathall = _path2 + _commonPostFix;
            if (!Directory.Exists(pathall))
            {
                Directory.CreateDirectory(pathall);
                File.WriteAllText(pathall + "\\config.xml", DalriLin.Properties.Resources.BConf);
            }
            _path = pathall;
            if (!System.IO.File.Exists(_path + @"\config.xml"))
            {
                File.WriteAllText(_path + @"\config.xml", DalriLin.Properties.Resources.BConf);
            }
            Base = BSettigs;
            loadobj = new XmlLoad(_path + @"\config.xml");
            saveobj = new XmlSave(loadobj.FileName);
            loadobj.Result = (UniversalSettings)Base;
            saveobj.Result = (UniversalSettings)Base;
        }
        public XmlLoad LoadObj
        {
            get
            {
                return loadobj;
            }
            set
            {
                loadobj = value;
            }
        }
        public XmlSave SaveObj
        {
            get
            {
                return saveobj;
            }
            set
            {
                saveobj = value;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public IUniversalSettings Base
        {
            get
            {
                return _Base;
            }
            set
            {
                _Base = value;
            }
        }

        /// <summary>
        /// Returns the loaded settings, or null if any step threw; in that case the file is still
        /// reset to defaults.
        /// </summary>
        public IUniversalSettings Loadall()
        {
            bool res = false;

            try
            {
                FileInfo f = new FileInfo(loadobj.FileName);
                if (!File.Exists(loadobj.FileName))
                    reload(res);
                // A file under 389 bytes, such as an empty one, is deleted and rewritten from
                // BConf before loading.
                if (f.Length < MINlenght)
                    reload(res);
                res = loadobj.LoadAll();
                // Does nothing when the load succeeded; on false the default file is restored and
                // reloaded, yet res stays false.
                reload(res);
                Base = loadobj.Result;
            }
            catch
            {
                reload(res);
                return null;
            }
            return Base;
        }


        /// <summary>
        /// Returns true only when the file as found loaded. After a failed load, Base takes the
        /// restored defaults but false is still returned.
        /// </summary>
        public bool LoadAll()
        {
            bool res = false;

            try
            {
                FileInfo f = new FileInfo(loadobj.FileName);
                if (!File.Exists(loadobj.FileName))
                    reload(res);
                if (f.Length < MINlenght)
                    reload(res);
                res = loadobj.LoadAll();
                reload(res);
                Base = loadobj.Result;
            }
            catch
            {
                res = false;
                reload(res);
            }
            return res;
        }

        /// <summary>
        /// The saver keeps this object as its target until the next Save call, and Base is left
        /// unchanged.
        /// </summary>
        public bool Save(IUniversalSettings _BaseDictionary)
        {
            saveobj.Result = (UniversalSettings)_BaseDictionary;

            return saveobj.Save();
        }
        public bool Save()
        {
            saveobj.Result = (UniversalSettings)Base;

            return saveobj.Save();
        }

        /// <summary>
        /// Does nothing when res is true. If deleting throws, for example while the file is in use,
        /// it returns without writing. File.Delete on a missing file does not throw, so a missing
        /// file is simply recreated. Later errors are swallowed.
        /// </summary>
        public void reload(bool res)
        {
            if (res)
                return;
            try
            {
                try
                {
                    File.Delete(loadobj.FileName);
                }
                catch
                {
                    return;
                }
                File.WriteAllText(loadobj.FileName, DalriLin.Properties.Resources.BConf);
                loadobj.LoadAll();
            }
            catch { }
        }

        // Разделы хранятся в одном файле: раздел читается и пишется вместе со всем файлом.
        public IUniversalSettings Loadsection(string Key) => LoadSection(Key) ? Base : null;
        /// <summary>
        /// Succeeds only if the whole file loads and IsNullSection then reports false for Key.
        /// </summary>
        public bool LoadSection(string Key) => LoadAll() && !Base.IsNullSection(Key);
        public IUniversalSettings Loadsection(string Key, object param) => Loadsection(Key);
        public bool LoadSection(string Key, object param) => LoadSection(Key);
        /// <summary>
        /// Key and param are ignored; the whole settings object is written.
        /// </summary>
        public bool SaveSection(IUniversalSettings _BaseDictionary, string Key, object param) => Save(_BaseDictionary);
        public bool SaveSection(string Key, object param) => Save();

        protected XmlLoad loadobj;
        protected XmlSave saveobj;

        protected string _path;
        private IUniversalSettings _Base;

        private const string PONAME = @"\ПрамерТС-100_Мастер_2";
        private const int MINlenght = 389;
    }
}
