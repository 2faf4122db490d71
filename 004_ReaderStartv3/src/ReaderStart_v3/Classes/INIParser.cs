using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// Reads an INI text as the reader hands it over (hardware data, licence, restrictions): <c>[Section]</c> lines,
    /// <c>Key=Value</c> lines, comment lines starting with ';' or '#'. Sections and keys ignore case; the first entry of a key counts.
    /// </summary>
    public class INIParser : IDisposable
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>INI text as UTF-8 (or ASCII) bytes; a NUL ends it.</summary>
        public INIParser(byte[] data) : this(Encoding.UTF8.GetString(data ?? Array.Empty<byte>()).Split('\0')[0])
        {
        }

        public INIParser(string text)
        {
            var section = string.Empty;
            foreach (var rawLine in (text ?? string.Empty).Split('\n'))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;

                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                var index = line.IndexOf('=');
                if (index <= 0)
                    continue;

                if (!_sections.TryGetValue(section, out var keys))
                    _sections[section] = keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                keys.TryAdd(line.Substring(0, index).Trim(), line.Substring(index + 1).Trim());
            }
        }

        /// <summary>The value of the key, or null when the section or the key is absent.</summary>
        public string ReadString(string section, string key)
        {
            return _sections.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>The value of the key as an integer, or null when the section or the key is absent or the value is no integer.</summary>
        public int? ReadInteger(string section, string key)
        {
            return int.TryParse(ReadString(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?)null;
        }

        public void Dispose()
        {
            _sections.Clear();
        }
    }
}
