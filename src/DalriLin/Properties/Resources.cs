/*
 * Reads embedded manifest resources of the executing assembly by bare name: the config template as
 * text and two default images as byte arrays, each access opening a fresh stream.
 */
using System.IO;
using System.Reflection;

namespace DalriLin.Properties
{
    /// <summary>
    /// Ресурсы программы: шаблон config.xml и образы настроек по умолчанию (DalriLin/Resources).
    /// </summary>
    internal static class Resources
    {
        internal static string BConf
        {
            get { return new StreamReader(Open("BConf.xml")).ReadToEnd(); }
        }

        internal static byte[] Default
        {
            get { return Read("Default.bin"); }
        }

        internal static byte[] Default_2
        {
            get { return Read("Default_2.bin"); }
        }

        internal static Stream Open(string name)
        {
            // An unknown name returns null, so the callers above then throw instead of yielding
            // empty data.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        private static byte[] Read(string name)
        {
            using (var ms = new MemoryStream())
            {
                Open(name).CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
