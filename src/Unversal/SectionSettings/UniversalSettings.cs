/*
 * Stores program settings as a two-level concurrent map from section and key to a string, and
 * converts values with the invariant culture on read. The Get*FromSettings methods return the
 * type's default, 0 or false, for a missing or unparsable value, while the Ex variants throw
 * instead. Setbykey creates a missing section; setbykeyinsection refuses one.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using Termostat.Common.Interfaces;

namespace Unversal.SectionSettings
{
    /// <summary>
    /// Настройки программы: раздел -> ключ -> строковое значение.
    /// </summary>
    public class UniversalSettings : IUniversalSettings
    {
        private static readonly CultureInfo _provider = CultureInfo.InvariantCulture;

        public ConcurrentDictionary<string, ConcurrentDictionary<string, string>> Base { get; set; } = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();

        public bool IsNull()
        {
            // A null Base and an empty map both count as empty.
            return Base == null || Base.IsEmpty;
        }

        public bool IsNullSection(string key)
        {
            ConcurrentDictionary<string, string> section;
            // A section that exists but has no keys counts as empty too.
            return !Base.TryGetValue(key, out section) || section.IsEmpty;
        }

        public string Getbykey(string _key0, string _key1)
        {
            ConcurrentDictionary<string, string> section;
            string value;
            if (Base.TryGetValue(_key0, out section) && section.TryGetValue(_key1, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Меняет ключ только в существующем разделе.
        /// </summary>
        public bool setbykeyinsection(string _section, string _key, string value)
        {
            ConcurrentDictionary<string, string> section;
            if (!Base.TryGetValue(_section, out section))
                return false;
            section[_key] = value;
            return true;
        }

        /// <summary>
        /// Создаёт раздел, если его нет.
        /// </summary>
        public bool Setbykey(string _section, string _key, string value)
        {
            // GetOrAdd makes the section when it is absent, so this always returns true.
            Base.GetOrAdd(_section, k => new ConcurrentDictionary<string, string>())[_key] = value;
            return true;
        }

        public bool DelElement(string _section, string _key)
        {
            ConcurrentDictionary<string, string> section;
            // Returns false when either the section or the key is missing.
            return Base.TryGetValue(_section, out section) && section.TryRemove(_key, out _);
        }

        public bool ClearSection(string key)
        {
            ConcurrentDictionary<string, string> section;
            if (!Base.TryGetValue(key, out section))
                return false;
            section.Clear();
            return true;
        }

        public bool ClearAll()
        {
            Base.Clear();
            return true;
        }

        public long GetLongExFromSettings(string p1, string p2)
        {
            // Example: "42" gives 42. A missing key passes null to long.Parse, which throws
            // ArgumentNullException, and "4.2" throws FormatException.
            return long.Parse(Getbykey(p1, p2), _provider);
        }

        public float GetFloatFromSettings(string _section, string _Name)
        {
            float result;
            // Example: "1.5" gives 1.5 on any system locale. "1,5" fails under NumberStyles.Float
            // and returns 0, as does a missing key.
            float.TryParse(Getbykey(_section, _Name), NumberStyles.Float, _provider, out result);
            return result;
        }

        public float GetFloatExFromSettings(string _section, string _Name)
        {
            return float.Parse(Getbykey(_section, _Name), _provider);
        }

        public double GetDoubleFromSettings(string _section, string _Name)
        {
            double result;
            double.TryParse(Getbykey(_section, _Name), NumberStyles.Float, _provider, out result);
            return result;
        }

        public double GetDoubleExFromSettings(string _section, string _Name)
        {
            return double.Parse(Getbykey(_section, _Name), _provider);
        }

        public int GetIntFromSettings(string _section, string _Name)
        {
            int result;
            int.TryParse(Getbykey(_section, _Name), NumberStyles.Integer, _provider, out result);
            return result;
        }

        public int GetIntExFromSettings(string _section, string _Name)
        {
            return int.Parse(Getbykey(_section, _Name), _provider);
        }

        public bool GetBoolFromSettings(string _section, string _Name)
        {
            bool result;
            // bool.TryParse accepts "true" or "false" in any letter case. "1", an empty string or
            // null leave the result false.
            bool.TryParse(Getbykey(_section, _Name), out result);
            return result;
        }

        public bool GetBoolExFromSettings(string _section, string _Name)
        {
            return bool.Parse(Getbykey(_section, _Name));
        }
    }
}
