namespace BraraRel.Localization
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The strings of the current language, read from Resources/Localization/&lt;Language&gt; as lines
    /// of key=value. A language with no file falls back to English.
    /// </summary>
    public static class Locale
    {
        public static bool currentLanguageHasBeenSet;
        public static SystemLanguage PlayerLanguage = Application.systemLanguage;

        private static string s_currentLanguage;
        private static Dictionary<string, string> s_currentLanguageStrings;

        public static string CurrentLanguage
        {
            get { return s_currentLanguage; }
            set
            {
                s_currentLanguage = value;
                s_currentLanguageStrings = LoadStrings(value);
            }
        }

        /// <summary>
        /// Loaded on first use in PlayerLanguage, so strings can be read before any Localize starts.
        /// </summary>
        public static Dictionary<string, string> CurrentLanguageStrings
        {
            get
            {
                if (s_currentLanguageStrings == null)
                {
                    CurrentLanguage = PlayerLanguage.ToString();
                }

                return s_currentLanguageStrings;
            }
        }

        private static Dictionary<string, string> LoadStrings(string language)
        {
            TextAsset file = Resources.Load("Localization/" + language) as TextAsset;
            if (file == null)
            {
                file = Resources.Load("Localization/English") as TextAsset;
            }

            var strings = new Dictionary<string, string>();
            foreach (string line in file.text.Split('\n'))
            {
                // The key ends at the first '='; lines without one are skipped.
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    strings[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
                }
            }

            return strings;
        }
    }
}
