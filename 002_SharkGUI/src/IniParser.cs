using System;
using System.Collections.Generic;
using System.IO;

namespace SharkGUI
{
    /// <summary>
    /// Reads and writes an INI file of [Section] headers and Key=Value lines. Section and key
    /// names are matched case-insensitively; lines starting with ';' or '#' are comments.
    /// </summary>
    class IniParser
    {
        private Dictionary<String, Dictionary<String, String>> _sections =
            new Dictionary<String, Dictionary<String, String>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Loads the file when it exists; a missing file starts empty.
        /// </summary>
        public IniParser(String path)
        {
            if (!File.Exists(path)) return;

            String section = "";
            foreach (String raw in File.ReadAllLines(path))
            {
                String line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    AddSetting(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                }
            }
        }

        /// <summary>
        /// The value of the key, or "" when the section or key is missing.
        /// </summary>
        public String GetSetting(String section, String key)
        {
            Dictionary<String, String> settings;
            String value;
            if (_sections.TryGetValue(section, out settings) && settings.TryGetValue(key, out value))
            {
                return value;
            }
            return "";
        }

        /// <summary>
        /// Sets the key, adding the section and the key when they are missing.
        /// </summary>
        public void AddSetting(String section, String key, String value)
        {
            if (!_sections.ContainsKey(section))
            {
                _sections[section] = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
            }
            _sections[section][key] = value;
        }

        /// <summary>
        /// Writes every section and key back to the file, replacing its contents.
        /// </summary>
        public void SaveSettings(String path)
        {
            String folder = Path.GetDirectoryName(path);
            if (folder.Length > 0) Directory.CreateDirectory(folder);

            using (StreamWriter writer = new StreamWriter(path, false))
            {
                foreach (KeyValuePair<String, Dictionary<String, String>> section in _sections)
                {
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (KeyValuePair<String, String> setting in section.Value)
                    {
                        writer.WriteLine(setting.Key + "=" + setting.Value);
                    }
                    writer.WriteLine();
                }
            }
        }
    }
}
