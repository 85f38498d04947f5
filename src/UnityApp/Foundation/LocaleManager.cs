/*
 * Loads the configured language's JSON from Resources in Initialize, then raises OnChange;
 * Translate looks strings up in that parsed node. Initialize must run before any Translate, since
 * strings is null until then.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace UnityApp.Foundation
{
    public enum Language
    {
        English
    }

    public enum LocaleKey
    {
        yes,
        no,
        exit,
        quit_game,
        more_games,
        one,
        two,
        three,
        best,
        score,
        access_permission,
        needs_read_write,
        accept,
        share_anyway,
        shared_title,
        download_this_amazing_game,
        just_managed_a_score,
        newupdate,
        mode
    }

    [System.Serializable]
    public class LocaleConfig
    {
        public Language language;
    }

    /// <summary>
    /// Strings of the current language, read from Resources/Locale/LANGUAGE.json.
    /// </summary>
    public static class LocaleManager
    {
        private const string LOCALE_DIRECTORY = "Locale/";

        private static JSONNode strings;

        public static event Action<Language> OnChange = delegate { };

        public static Language currentLocale { get; private set; }

        public static void Initialize()
        {
            currentLocale = AppConfig.GetLocaleConfig().language;
            // A missing asset gives null here, and reading its text on the next line then throws.
            TextAsset asset = (TextAsset)Resources.Load(LOCALE_DIRECTORY + currentLocale);
            strings = JSON.Parse(asset.text);
            OnChange(currentLocale);
        }

        /// <summary>
        /// The key is the enum member's name, so LocaleKey.best looks up "best".
        /// </summary>
        public static string Translate(LocaleKey key, params string[] args)
        {
            return Translate(key.ToString(), args);
        }

        /// <summary>
        /// {0} in the string takes the first argument; a missing key gives the key itself.
        /// </summary>
        public static string Translate(string key, params string[] args)
        {
            string text = strings[key];
            if (text == null)
            {
                return key;
            }
            // Without arguments the text comes back as is, braces and all; with them,
            // string.Format fills the slots, so "Best {0}" with "12" gives "Best 12".
            return args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
