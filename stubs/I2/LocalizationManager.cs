// Stand-in for I2 Localization's LocalizationManager: looks terms up in the plain terms file that
// ships with the game (Localization/terms.tsv next to the assembly) and switches languages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// The terms file is tab-separated text. Its first line is the header
    /// <c>Key&lt;TAB&gt;English [en]&lt;TAB&gt;French [fr]...</c>: one column per language, named
    /// "Language Name [code]" (a region goes in both, e.g. "English (Canada) [en-CA]"). Every other
    /// line is <c>term&lt;TAB&gt;translation...</c>, one cell per language; in a cell, \n, \t and \\
    /// stand for a new line, a tab and a backslash. Blank lines are skipped.
    /// </summary>
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        /// <summary>Raised after the current language changes.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        /// <summary>Where the terms file is looked for, relative to the application folder.</summary>
        const string TermsFile = "Localization/terms.tsv";

        static bool loaded;
        static readonly List<string> languageNames = new List<string>();
        static readonly List<string> languageCodes = new List<string>();
        static readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>(StringComparer.Ordinal);
        static readonly Dictionary<string, string> termsIgnoringCase = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static int currentIndex = -1;

        #region Languages
        /// <summary>The name of the current language ("English"); setting it to a language the terms file has switches to it.</summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return currentIndex < 0 ? string.Empty : languageNames[currentIndex];
            }
            set
            {
                Load();
                int index = FindLanguage(value);
                if (index < 0 || index == currentIndex) return;
                currentIndex = index;
                OnLocalizeEvent?.Invoke();
            }
        }

        /// <summary>The code of the current language ("en", "en-CA").</summary>
        public static string CurrentLanguageCode
        {
            get
            {
                Load();
                return currentIndex < 0 ? string.Empty : languageCodes[currentIndex];
            }
        }

        /// <summary>The region of the current language's name: "Canada" for "English (Canada)", empty when it has none.</summary>
        public static string CurrentRegion
        {
            get
            {
                string name = CurrentLanguage;
                int open = name.IndexOf('(');
                int close = name.LastIndexOf(')');
                return open < 0 || close < open ? string.Empty : name.Substring(open + 1, close - open - 1).Trim();
            }
        }

        /// <summary>The region of the current language's code: "CA" for "en-CA", empty when it has none.</summary>
        public static string CurrentRegionCode
        {
            get
            {
                string code = CurrentLanguageCode;
                int dash = code.IndexOfAny(new[] { '-', '_' });
                return dash < 0 ? string.Empty : code.Substring(dash + 1);
            }
        }

        /// <summary>The names of the languages in the terms file, in column order.</summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(languageNames);
        }

        /// <summary>The codes of the languages in the terms file; without regions, "en-CA" counts as "en" and each code comes once.</summary>
        public static List<string> GetAllLanguagesCode(bool allowRegions = true, bool SkipDisabled = true)
        {
            Load();
            var codes = new List<string>();
            foreach (string code in languageCodes)
            {
                string value = allowRegions ? code : BaseCode(code);
                if (!codes.Contains(value)) codes.Add(value);
            }
            return codes;
        }

        /// <summary>The name of the language with this code; unless exactMatch, a language of the same base code ("en" for "en-CA") will do. Null if none.</summary>
        public static string GetLanguageFromCode(string Code, bool exactMatch = true)
        {
            Load();
            if (string.IsNullOrEmpty(Code)) return null;
            for (int i = 0; i < languageCodes.Count; i++)
            {
                if (string.Equals(languageCodes[i], Code, StringComparison.OrdinalIgnoreCase)) return languageNames[i];
            }
            if (exactMatch) return null;
            for (int i = 0; i < languageCodes.Count; i++)
            {
                if (string.Equals(BaseCode(languageCodes[i]), BaseCode(Code), StringComparison.OrdinalIgnoreCase)) return languageNames[i];
            }
            return null;
        }

        static string BaseCode(string _code)
        {
            int dash = _code.IndexOfAny(new[] { '-', '_' });
            return dash < 0 ? _code : _code.Substring(0, dash);
        }

        /// <summary>A language by its exact name, then by its name without the region.</summary>
        static int FindLanguage(string _name)
        {
            if (string.IsNullOrEmpty(_name)) return -1;
            for (int i = 0; i < languageNames.Count; i++)
            {
                if (string.Equals(languageNames[i], _name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            string baseName = BaseName(_name);
            for (int i = 0; i < languageNames.Count; i++)
            {
                if (string.Equals(BaseName(languageNames[i]), baseName, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        static string BaseName(string _name)
        {
            int open = _name.IndexOf('(');
            return (open < 0 ? _name : _name.Substring(0, open)).Trim();
        }
        #endregion

        #region Translation
        /// <summary>The term's text in the current language, or null when the terms file lacks the term.</summary>
        public static string GetTranslation(string Term)
        {
            return GetTermTranslation(Term, false, 0, true, false, null, null, 0, null, false);
        }

        /// <summary>
        /// The term's text, or null when the terms file lacks the term. _ignoreCase: a term that
        /// differs only in case matches. _maxLineLength: above 0, lines are wrapped at spaces to that
        /// length. _applyParameters: "{[NAME]}" is replaced by the value that _paramsManager, or an
        /// ILocalizationParamsManager component on _localParametersRoot, gives for NAME.
        /// _overrideLanguage: the language with code _overrideLanguageCode is read instead of the
        /// current one. _allowCategoryMismatch: not 0, a term that is missing under its category
        /// ("Category/Name") is looked up by its name under any category. _isInternalTerm: internal
        /// terms are looked up like the others (the caller formats them differently).
        /// </summary>
        public static string GetTermTranslation(string _term, bool _ignoreCase, int _maxLineLength, bool _applyParameters,
            bool _overrideLanguage, string _overrideLanguageCode, GameObject _localParametersRoot, int _allowCategoryMismatch,
            ILocalizationParamsManager _paramsManager, bool _isInternalTerm)
        {
            Load();
            if (string.IsNullOrEmpty(_term)) return null;

            string[] row = FindTerm(_term, _ignoreCase, _allowCategoryMismatch != 0);
            if (row == null) return null;

            int language = currentIndex;
            if (_overrideLanguage)
            {
                string name = GetLanguageFromCode(_overrideLanguageCode, false);
                if (name != null) language = languageNames.IndexOf(name);
            }

            string text = Cell(row, language);
            if (string.IsNullOrEmpty(text))
            {
                // A missing translation falls back to the first language that has one.
                text = row.FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? string.Empty;
            }

            if (_applyParameters) text = ApplyParameters(text, _paramsManager, _localParametersRoot);
            if (_maxLineLength > 0) text = WrapLines(text, _maxLineLength);
            return text;
        }

        static string Cell(string[] _row, int _language)
        {
            return _language >= 0 && _language < _row.Length ? _row[_language] : null;
        }

        static string[] FindTerm(string _term, bool _ignoreCase, bool _anyCategory)
        {
            if (terms.TryGetValue(_term, out string[] row)) return row;
            if (_ignoreCase && termsIgnoringCase.TryGetValue(_term, out string key)) return terms[key];
            if (_anyCategory)
            {
                string name = _term.Substring(_term.LastIndexOf('/') + 1);
                StringComparison comparison = _ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                foreach (KeyValuePair<string, string[]> entry in terms)
                {
                    if (string.Equals(entry.Key.Substring(entry.Key.LastIndexOf('/') + 1), name, comparison)) return entry.Value;
                }
            }
            return null;
        }

        static string ApplyParameters(string _text, ILocalizationParamsManager _manager, GameObject _root)
        {
            if (_text.IndexOf("{[", StringComparison.Ordinal) < 0) return _text;
            var managers = new List<ILocalizationParamsManager>();
            if (_manager != null) managers.Add(_manager);
            if (_root != null) managers.AddRange(_root.GetComponents<ILocalizationParamsManager>());

            var result = new StringBuilder();
            int index = 0;
            while (index < _text.Length)
            {
                int start = _text.IndexOf("{[", index, StringComparison.Ordinal);
                int end = start < 0 ? -1 : _text.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0)
                {
                    result.Append(_text, index, _text.Length - index);
                    break;
                }
                result.Append(_text, index, start - index);
                string name = _text.Substring(start + 2, end - start - 2);
                string value = null;
                foreach (ILocalizationParamsManager m in managers)
                {
                    value = m.GetParameterValue(name);
                    if (value != null) break;
                }
                result.Append(value ?? _text.Substring(start, end + 2 - start));
                index = end + 2;
            }
            return result.ToString();
        }

        static string WrapLines(string _text, int _maxLineLength)
        {
            var result = new StringBuilder();
            foreach (string line in _text.Split('\n'))
            {
                if (result.Length > 0) result.Append('\n');
                int lineLength = 0;
                foreach (string word in line.Split(' '))
                {
                    if (lineLength > 0 && lineLength + 1 + word.Length > _maxLineLength)
                    {
                        result.Append('\n');
                        lineLength = 0;
                    }
                    else if (lineLength > 0)
                    {
                        result.Append(' ');
                        lineLength++;
                    }
                    result.Append(word);
                    lineLength += word.Length;
                }
            }
            return result.ToString();
        }
        #endregion

        #region Terms file
        /// <summary>Reads the terms file once, then picks the system language if the file has it, else its first language.</summary>
        static void Load()
        {
            if (loaded) return;
            loaded = true;

            string path = Path.Combine(AppContext.BaseDirectory, TermsFile);
            if (!File.Exists(path))
            {
                Debug.LogWarning("Localization: no terms file at " + path);
                return;
            }

            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length == 0) return;

            string[] header = lines[0].Split('\t');
            for (int i = 1; i < header.Length; i++)
            {
                string column = header[i].Trim();
                int open = column.LastIndexOf('[');
                int close = column.LastIndexOf(']');
                bool hasCode = open >= 0 && close > open;
                languageNames.Add(hasCode ? column.Substring(0, open).Trim() : column);
                languageCodes.Add(hasCode ? column.Substring(open + 1, close - open - 1).Trim() : string.Empty);
            }

            for (int l = 1; l < lines.Length; l++)
            {
                if (lines[l].Trim().Length == 0) continue;
                string[] cells = lines[l].Split('\t');
                string key = cells[0].Trim();
                if (key.Length == 0) continue;
                var row = new string[languageNames.Count];
                for (int i = 0; i < row.Length; i++) row[i] = i + 1 < cells.Length ? Unescape(cells[i + 1]) : string.Empty;
                terms[key] = row;
                if (!termsIgnoringCase.ContainsKey(key)) termsIgnoringCase[key] = key;
            }

            currentIndex = FindLanguage(Application.systemLanguage.ToString());
            if (currentIndex < 0 && languageNames.Count > 0) currentIndex = 0;
        }

        static string Unescape(string _cell)
        {
            if (_cell.IndexOf('\\') < 0) return _cell;
            var result = new StringBuilder(_cell.Length);
            for (int i = 0; i < _cell.Length; i++)
            {
                char c = _cell[i];
                if (c == '\\' && i + 1 < _cell.Length)
                {
                    char next = _cell[++i];
                    result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
        #endregion
    }
}
