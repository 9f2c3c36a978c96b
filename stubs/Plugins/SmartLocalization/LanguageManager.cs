// Stands in for SmartLocalization's LanguageManager: a small working replacement that reads the languages from Resources "Localization/Languages" (lines "CODE=English name") and a language's texts from "Localization/Language.CODE" (lines "key=text"; '#' starts a comment).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;

        public SmartCultureInfo(string languageCode, string englishName)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
        }
    }

    public class LanguageManager
    {
        const string LanguagesFile = "Localization/Languages";
        const string LanguageFile = "Localization/Language.";

        static LanguageManager instance;

        readonly List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new LanguageManager();
                return instance;
            }
        }

        // The code of the language whose texts are loaded.
        public string LoadedLanguage { get; private set; }

        LanguageManager()
        {
            foreach (KeyValuePair<string, string> line in ReadPairs(LanguagesFile))
                languages.Add(new SmartCultureInfo(line.Key, line.Value));
            if (languages.Count > 0)
                ChangeLanguage(languages[0].languageCode);
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return new List<SmartCultureInfo>(languages);
        }

        // Loads the texts of a supported language; an unknown code keeps the loaded language.
        public void ChangeLanguage(string languageCode)
        {
            SmartCultureInfo language = languages.Find(l => string.Equals(l.languageCode, languageCode, StringComparison.OrdinalIgnoreCase));
            if (language == null)
            {
                Debug.LogWarning("SmartLocalization: language " + languageCode + " is not supported");
                return;
            }
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> line in ReadPairs(LanguageFile + language.languageCode))
                loaded[line.Key] = line.Value;
            texts = loaded;
            LoadedLanguage = language.languageCode;
        }

        // The key's text in the loaded language; a key without a text answers itself.
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : key;
        }

        static IEnumerable<KeyValuePair<string, string>> ReadPairs(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogError("SmartLocalization: missing resource " + path);
                yield break;
            }
            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int separator = line.IndexOf('=');
                if (line.StartsWith("#") || separator <= 0)
                    continue;
                yield return new KeyValuePair<string, string>(line.Substring(0, separator).Trim(), line.Substring(separator + 1));
            }
        }
    }
}
