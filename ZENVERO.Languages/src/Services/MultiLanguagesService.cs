/*
 * Looks up localised strings from a fixed set of compiled resource tables, either for a named
 * language or for the current one chosen through SetLanguage. Every lookup goes through one
 * private GetString that returns an empty string for a blank key and raises ResourceKeyNotFound
 * when the chosen table has nothing. It then retries the English table and finally returns the key
 * itself. SetLanguage(Language) maps enum values to locale codes and passes them to
 * SetLanguage(string), which picks the table and keeps CurrentLocale. The active language value is
 * stored separately and does not affect lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using ZENVERO.Languages.Exceptions;
using ZENVERO.Languages.Models.Enums;
using ZENVERO.Languages.Resx;
using ZENVERO.Languages.Services.Interfaces;

namespace ZENVERO.Languages.Services
{
    public class MultiLanguagesService : IMultiLanguagesService
    {
        /// <summary>
        /// Stays null until SetLanguage is called, so GetString(string) falls back to the default
        /// English table.
        /// </summary>
        private ResourceManager _resourceManager;
        private ResourceManager _defaultResourceManager;
        /// <summary>
        /// Keyed by enum member names such as "German", not by locale codes such as "de-DE".
        /// GetKeyword(string) therefore expects names, and anything else, including languages
        /// absent here such as Russian, resolves to English.
        /// </summary>
        private readonly Dictionary<string, ResourceManager> _resourceManagers = new Dictionary<string, ResourceManager>
        {
            { Language.ChineseSimplified.ToString(), localisation_zh_Hans.ResourceManager },
            { Language.English.ToString(), localisation_en.ResourceManager },
            { Language.French.ToString(), localisation_fr.ResourceManager },
            { Language.German.ToString(), localisation_de_DE.ResourceManager },
            { Language.Japanese.ToString(), localisation_ja_JP.ResourceManager },
            { Language.Italian.ToString(), localisation_it.ResourceManager },
            { Language.Korean.ToString(), localisation_ko_KR.ResourceManager },
            { Language.Spanish.ToString(), localisation_es.ResourceManager }
        };
        /// <summary>
        /// Read and written only through GetActiveLanguage and SetActiveLanguage; neither
        /// SetLanguage overload changes it.
        /// </summary>
        private Language _activeLanguage = Language.English;

        public MultiLanguagesService()
        {
            _defaultResourceManager = localisation_en.ResourceManager;
            CurrentLocale = "en-US";
        }

        public string GetKeyword(string language, string key)
        {
            // The dictionary lookup is case-sensitive, so "german" resolves to the English table
            // rather than the German one.
            var resourceManager = _resourceManagers.ContainsKey(language) ? _resourceManagers[language] : _resourceManagers[Language.English.ToString()];
            return GetString(resourceManager, key);
        }

        public string GetKeyword(Language language, string key)
        {
            var resourceManager = _resourceManagers.ContainsKey(language.ToString()) ? _resourceManagers[language.ToString()] : _resourceManagers[Language.English.ToString()];
            return GetString(resourceManager, key);
        }

        public string GetString(string key)
        {
            return GetString(_resourceManager ?? _defaultResourceManager, key);
        }


        /// <summary>
        /// Falls back in three steps: the given table, then the default English table, then the key
        /// itself. A blank key returns "" without raising the event.
        /// </summary>
        private string GetString(ResourceManager resourceManager, string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return "";
            }

            // A missing entry comes back as null; null and whitespace-only values are both treated
            // as missing.
            var result = resourceManager.GetString(key);
            if (string.IsNullOrWhiteSpace(result))
            {
                var base_name = resourceManager.BaseName;
                var stack_trace = Environment.StackTrace;
                var exc = new ResourceKeyNotFoundException(base_name, key, stack_trace);
                // The event carries the exception object and is never thrown. Its sender is null,
                // and handlers run before the English retry.
                ResourceKeyNotFound?.Invoke(null, exc);
                result = _defaultResourceManager.GetString(key);
                if (string.IsNullOrWhiteSpace(result))
                {
                    // For example, if key "Save" exists in neither table, the caller gets "Save"
                    // back.
                    result = key;
                }
            }

            return result;
        }

        public event EventHandler<ResourceKeyNotFoundException> ResourceKeyNotFound;

        public void SetLanguage(string language)
        {
            // Set before the switch so that recognised codes keep their value; the default branch
            // overwrites it, so any unrecognised code ends as "en-US".
            CurrentLocale = language;

            switch (language)
            {
                case "en-US":
                    _resourceManager = localisation_en.ResourceManager;
                    break;
                case "de-DE":
                    _resourceManager = localisation_de_DE.ResourceManager;
                    break;
                case "es-ES":
                    _resourceManager = localisation_es.ResourceManager;
                    break;
                case "fr-FR":
                    _resourceManager = localisation_fr.ResourceManager;
                    break;
                case "it-IT":
                    _resourceManager = localisation_it.ResourceManager;
                    break;
                case "ja-JP":
                    _resourceManager = localisation_ja_JP.ResourceManager;
                    break;
                case "zh-CN":
                    _resourceManager = localisation_zh_Hans.ResourceManager;
                    break;
                case "ko-KR":
                    _resourceManager = localisation_ko_KR.ResourceManager;
                    break;
                default:
                    CurrentLocale = "en-US";
                    _resourceManager = localisation_en.ResourceManager;
                    break;
            }
        }

        public void SetLanguage(Language language)
        {
            switch (language)
            {
                case Language.English:
                    CurrentLocale = "en-US";
                    break;
                case Language.French:
                    CurrentLocale = "fr-FR";
                    break;
                case Language.German:
                    CurrentLocale = "de-DE";
                    break;
                case Language.ChineseSimplified:
                    CurrentLocale = "zh-CN";
                    break;
                case Language.Korean:
                    CurrentLocale = "ko-KR";
                    break;
                case Language.Italian:
                    CurrentLocale = "it-IT";
                    break;
                case Language.Russian:
                    CurrentLocale = "ru-RU";
                    break;
                case Language.Czech:
                    CurrentLocale = "cs-CZ";
                    break;
                case Language.Polish:
                    CurrentLocale = "pl-PL";
                    break;
                case Language.Hungarian:
                    CurrentLocale = "hu-HU";
                    break;
                case Language.Spanish:
                    CurrentLocale = "es-ES";
                    break;
                case Language.Portuguese:
                    CurrentLocale = "pt-BR";
                    break;
                case Language.ChineseTraditional:
                    CurrentLocale = "zh-TW";
                    break;
                case Language.Japanese:
                    CurrentLocale = "ja-JP";
                    break;
                default:
                    CurrentLocale = "en-US";
                    break;
            }

            // Table selection lives only in the string overload. Codes it does not list, such as
            // "ru-RU" or "pt-BR", are reset to "en-US" there, so CurrentLocale never keeps them.
            SetLanguage(CurrentLocale);
        }

        public Language GetActiveLanguage()
        {
            return _activeLanguage;
        }

        public void SetActiveLanguage(Language language)
        {
            _activeLanguage = language;
        }

        public string CurrentLocale { get; set; }

        public string GetApiLanguage()
        {
            // Returns the part before the first hyphen, e.g. "zh-CN" gives "zh"; a value with no
            // hyphen is returned whole.
            return CurrentLocale.Split('-').FirstOrDefault();
        }
    }
}
