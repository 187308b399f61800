/*
 * Answers text lookups by id in the current or a given language, loading the string table the
 * first time a lookup needs it. When a text is missing, it falls back to the first entry of
 * s_languages and then to the id itself. The current language is read from PlayerPrefs on every
 * call. SetNextLanguage stores the next code in the list and raises langugeChanged, so listeners
 * can refresh their texts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utils;

namespace TextUtils
{
    /// <summary>
    /// A localized text as GetString returns it.
    /// </summary>
    public struct LocalizedString
    {
        public string stringValue;
    }

    /// <summary>
    /// Holds the string table (Resources/Localization: a header line "id, language codes..." and then
    /// one line per text id, tab separated, "\n" for a line break) and the current language, which
    /// is kept in PlayerPrefs and cycled by SetNextLanguage.
    /// </summary>
    public class LocalizationManager : Singleton<LocalizationManager, SingletoPolicyCreate>
    {
        private const string c_tableResource = "Localization";
        private const string c_languageKey = "Language";

        /// <summary>
        /// The order here is the cycling order; entry 0 is the default and the fallback language.
        /// </summary>
        private static readonly string[] s_languages = { Constants.LanguageCodes.c_en, Constants.LanguageCodes.c_ru };

        public event Action<string> langugeChanged;

        /// <summary>
        /// Text id to (language code to text); null until Table is first read.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_table;

        public string GetCurrentLangugeId()
        {
            string language = PlayerPrefs.GetString(c_languageKey, s_languages[0]);
            // A missing or unlisted stored code yields the first language.
            return Array.IndexOf(s_languages, language) < 0 ? s_languages[0] : language;
        }

        /// <summary>
        /// If lang is empty, the current language is used. An id with a text returns that text; an
        /// unknown id returns the id itself; a null id returns an empty string.
        /// </summary>
        public LocalizedString GetString(string id, string lang = "")
        {
            if (string.IsNullOrEmpty(lang))
            {
                lang = GetCurrentLangugeId();
            }

            LocalizedString result;
            result.stringValue = id ?? string.Empty;

            Dictionary<string, string> texts;
            string text;
            if (!string.IsNullOrEmpty(id) && Table.TryGetValue(id, out texts))
            {
                // An empty text in the requested language falls back to the first language, whose
                // text is taken even when it is empty.
                if ((texts.TryGetValue(lang, out text) && text.Length > 0) || texts.TryGetValue(s_languages[0], out text))
                {
                    result.stringValue = text;
                }
            }
            return result;
        }

        public void SetNextLanguage()
        {
            int index = Array.IndexOf(s_languages, GetCurrentLangugeId());
            // Wraps around: with two languages, index 1 goes back to 0.
            string language = s_languages[(index + 1) % s_languages.Length];
            PlayerPrefs.SetString(c_languageKey, language);

            if (langugeChanged != null)
            {
                langugeChanged(language);
            }
        }

        private Dictionary<string, Dictionary<string, string>> Table
        {
            get
            {
                if (m_table == null)
                {
                    // The dictionary is created before loading, so a missing asset logs only once;
                    // later lookups then return the ids themselves.
                    m_table = new Dictionary<string, Dictionary<string, string>>();
                    var asset = Resources.Load<TextAsset>(c_tableResource);
                    if (asset == null)
                    {
                        Debug.LogError("LocalizationManager: string table " + c_tableResource + " not found");
                    }
                    else
                    {
                        Parse(asset.text);
                    }
                }
                return m_table;
            }
        }

        private void Parse(string content)
        {
            string[] columns = null;
            foreach (string rawLine in content.Split('\n'))
            {
                // Trimming '\r' lets files with Windows line endings parse the same way.
                string line = rawLine.TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                string[] cells = line.Split('\t');
                if (columns == null)
                {
                    // The first line that is not blank and not a comment is the header; its cells
                    // from index 1 on are language codes.
                    columns = cells;
                    continue;
                }

                var texts = new Dictionary<string, string>();
                // Cells beyond the header's columns are ignored; a shorter row simply has no text
                // for the missing languages.
                for (int i = 1; i < cells.Length && i < columns.Length; i++)
                {
                    texts[columns[i]] = cells[i].Replace("\\n", "\n");
                }
                // Column 0 is the id; a repeated id replaces the earlier row.
                m_table[cells[0]] = texts;
            }
        }
    }
}
