// Stand-in for the localization library: the current language (kept in PlayerPrefs), term lookup
// from one localization file in the game's Resources (a term per row, a language per column), and
// the Localize component that shows a term in the text beside it and follows a language change.
// Written from the game's callers; the library is not served by this machine's package registry.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string LanguageKey = "I2 Language";
        const string DefaultLanguage = "English";

        static List<string> _languages;
        static Dictionary<string, string[]> _terms;

        internal static event Action LanguageChanged;

        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString(LanguageKey, DefaultLanguage); }
            set
            {
                if (!Languages.Contains(value))
                {
                    Debug.LogWarning("Localization: no language named " + value);
                    return;
                }
                PlayerPrefs.SetString(LanguageKey, value);
                LanguageChanged?.Invoke();
            }
        }

        public static IList<string> Languages
        {
            get
            {
                Load();
                return _languages;
            }
        }

        static void Load()
        {
            if (_terms != null) return;
            _languages = new List<string>();
            _terms = new Dictionary<string, string[]>();
            var file = Resources.Load<TextAsset>("I2Languages");
            if (file == null)
            {
                Debug.LogError("Localization: the file I2Languages is missing from Resources");
                return;
            }
            string[] lines = file.text.Replace("\r", "").Split('\n');
            string[] header = lines[0].Split('\t');
            for (int i = 1; i < header.Length; i++) _languages.Add(header[i]);
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length == 0) continue;
                string[] cells = lines[i].Split('\t');
                var values = new string[_languages.Count];
                for (int c = 0; c < values.Length; c++) values[c] = c + 1 < cells.Length ? cells[c + 1].Replace("\\n", "\n") : "";
                _terms[cells[0]] = values;
            }
        }

        /// <summary>The term in the current language, else in the first language, else null.</summary>
        public static string GetTranslation(string term)
        {
            Load();
            if (term == null || !_terms.TryGetValue(term, out var values)) return null;
            int index = _languages.IndexOf(CurrentLanguage);
            string text = index >= 0 ? values[index] : "";
            return string.IsNullOrEmpty(text) ? values[0] : text;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            string text = LocalizationManager.GetTranslation(Term);
            if (text == null) Debug.LogWarning("Localization: missing term " + Term);
            return text;
        }
    }

    public class Localize : MonoBehaviour
    {
        public string Term;

        public void SetTerm(string primary)
        {
            Term = primary;
            OnLocalize();
        }

        void OnEnable()
        {
            LocalizationManager.LanguageChanged += OnLocalize;
            OnLocalize();
        }

        void OnDisable() { LocalizationManager.LanguageChanged -= OnLocalize; }

        void OnDestroy() { LocalizationManager.LanguageChanged -= OnLocalize; }

        public void OnLocalize()
        {
            if (this == null || string.IsNullOrEmpty(Term)) return;
            var text = GetComponent<TMP_Text>();
            string value = LocalizationManager.GetTranslation(Term);
            if (text != null && value != null) text.text = value;
        }
    }
}
