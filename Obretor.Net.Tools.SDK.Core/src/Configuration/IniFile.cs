using System;
using System.IO;
using System.Text;

namespace Obretor.Net.Tools.SDK.Core.Configuration {

    /// <summary>
    /// Reads a Windows INI file ([section], key=value, ';' comment lines). Section and key names
    /// match in any letter case; a missing file, section or key gives the default value.
    /// </summary>
    public class IniFile {

        /// <summary>
        /// Settings applied when reading the file
        /// </summary>
        public class IniFileInitializationSettings {

            /// <summary>
            /// When true, a ';' after a value is part of the value instead of the start of a comment
            /// </summary>
            public bool IgnoreInlineComments { get; set; }
        }

        private readonly string _FilePath;
        private readonly IniFileInitializationSettings _Settings;

        public IniFile(string path) : this(path, new IniFileInitializationSettings()) {
        }

        public IniFile(string path, IniFileInitializationSettings settings) {
            _FilePath = path;
            _Settings = settings ?? new IniFileInitializationSettings();
        }

        /// <summary>
        /// Get the value of a key, read from the file at each call
        /// </summary>
        public string GetValue(string section, string key, string defaultValue) {
            if (!File.Exists(_FilePath)) return defaultValue;

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(_FilePath, Encoding.GetEncoding(1252))) {
                string line = rawLine.Trim();
                if (line.StartsWith(";") || line.Length == 0) continue;

                if (line.StartsWith("[") && line.EndsWith("]")) {
                    inSection = line.Substring(1, line.Length - 2).Trim().IsEqual(section, true);
                    continue;
                }

                int equalIdx = line.IndexOf('=');
                if (!inSection || equalIdx < 0 || !line.Substring(0, equalIdx).Trim().IsEqual(key, true)) continue;

                string value = line.Substring(equalIdx + 1);
                int commentIdx = value.IndexOf(';');
                if (!_Settings.IgnoreInlineComments && commentIdx >= 0) value = value.Substring(0, commentIdx);
                return value.Trim();
            }
            return defaultValue;
        }
    }
}
