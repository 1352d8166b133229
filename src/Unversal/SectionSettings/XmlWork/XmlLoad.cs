using System.Collections.Concurrent;
using System.Xml.Linq;

namespace Unversal.SectionSettings.XmlWork
{
    /// <summary>
    /// Читает config.xml: корень, под ним разделы, в разделе элементы-ключи со значением в тексте.
    /// </summary>
    public class XmlLoad
    {
        public XmlLoad(string fileName)
        {
            FileName = fileName;
            Result = new UniversalSettings();
        }

        public string FileName { get; set; }

        public UniversalSettings Result { get; set; }

        /// <summary>
        /// Заменяет содержимое Result разделами файла; false, если файл не читается.
        /// </summary>
        public bool LoadAll()
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(FileName);
            }
            catch
            {
                return false;
            }
            Result.Base.Clear();
            foreach (XElement section in doc.Root.Elements())
            {
                var keys = new ConcurrentDictionary<string, string>();
                foreach (XElement key in section.Elements())
                    keys[key.Name.LocalName] = key.Value;
                Result.Base[section.Name.LocalName] = keys;
            }
            return true;
        }
    }
}
