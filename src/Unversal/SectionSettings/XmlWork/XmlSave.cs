/*
 * Serialises Result to FileName as a Settings root holding one element per section and one
 * text-valued child per key, with sections and keys sorted by name.
 */
using System.Linq;
using System.Xml.Linq;

namespace Unversal.SectionSettings.XmlWork
{
    /// <summary>
    /// Пишет Result в config.xml в том же виде, в каком его читает XmlLoad.
    /// </summary>
    public class XmlSave
    {
        public XmlSave(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }

        public UniversalSettings Result { get; set; }

        public bool Save()
        {
            try
            {
                // A null Result, or a section or key name that is not a valid XML name, throws
                // here, and Save returns false.
                var root = new XElement("Settings",
                    Result.Base.OrderBy(s => s.Key).Select(s => new XElement(s.Key,
                        s.Value.OrderBy(k => k.Key).Select(k => new XElement(k.Key, k.Value)))));
                new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(FileName);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
