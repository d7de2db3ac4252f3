/*
 * Reads a key=value text resource once, in the constructor, into a string dictionary; TryGetValue
 * parses the stored text as an int on every call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Configuration
{
    /// <summary>
    /// Settings read from a text resource with one "key=value" a line; a missing resource holds none.
    /// </summary>
    public class SettingsConfiguration : IConfiguration
    {
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();

        public SettingsConfiguration(string resourceName)
        {
            TextAsset asset = Resources.Load<TextAsset>(resourceName);
            if (asset == null) return;
            foreach (string line in asset.text.Split('\n'))
            {
                string[] pair = line.Split('=');
                // A line with no '=' or with more than one is skipped. Trim strips whitespace
                // including '\r', so " Volume = 7\r" stores "Volume" → "7". A repeated key keeps
                // its last value.
                if (pair.Length == 2) _settings[pair[0].Trim()] = pair[1].Trim();
            }
        }

        public bool TryGetValue(string key, out int value)
        {
            value = 0;
            // Returns false for a missing key or non-integer text such as "12x"; value is then 0.
            return _settings.TryGetValue(key, out string text) && int.TryParse(text, out value);
        }
    }
}
