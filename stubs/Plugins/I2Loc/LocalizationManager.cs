// Stand-in for I2 Localization's LocalizationManager: looks terms up in the added sources for the current language.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly List<LanguageSourceData> Sources = new List<LanguageSourceData>();
        private static string mCurrentLanguage;

        public static void AddSource(LanguageSourceData source)
        {
            if (source != null && !Sources.Contains(source))
            {
                Sources.Add(source);
            }
        }

        /// <summary>Defaults to the first language of the sources; names the sources don't list are ignored.</summary>
        public static string CurrentLanguage
        {
            get
            {
                // I2 picks a startup language from the saved choice or the device; this stub takes
                // the first language of the added sources, or "English" when there are none.
                if (string.IsNullOrEmpty(mCurrentLanguage))
                {
                    List<string> all = GetAllLanguages();
                    return all.Count > 0 ? all[0] : "English";
                }
                return mCurrentLanguage;
            }
            set
            {
                List<string> all = GetAllLanguages();
                if (all.Count == 0 || all.Contains(value))
                {
                    mCurrentLanguage = value;
                }
            }
        }

        public static List<string> GetAllLanguages()
        {
            var languages = new List<string>();
            foreach (LanguageSourceData source in Sources)
            {
                foreach (LanguageData language in source.mLanguages)
                {
                    if (!languages.Contains(language.Name))
                    {
                        languages.Add(language.Name);
                    }
                }
            }
            return languages;
        }

        /// <summary>The English name of the system's UI language, e.g. "French".</summary>
        public static string GetCurrentDeviceLanguage(bool force = false)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture && culture.Parent != culture)
            {
                culture = culture.Parent;
            }
            string name = culture.EnglishName;
            int paren = name.IndexOf(" (");
            return paren > 0 ? name.Substring(0, paren) : name;
        }

        /// <summary>The term's text in the current language, or "" when no source has it.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            // Only Term is used here: unlike in I2, overrideLanguage selects no other language,
            // and no right-to-left fix or parameter substitution is applied.
            if (string.IsNullOrEmpty(Term))
            {
                return "";
            }
            string language = CurrentLanguage;
            foreach (LanguageSourceData source in Sources)
            {
                TermData data = source.GetTermData(Term);
                int index = source.GetLanguageIndex(language);
                if (data != null && index >= 0 && index < data.Languages.Length && !string.IsNullOrEmpty(data.Languages[index]))
                {
                    return data.Languages[index];
                }
            }
            return "";
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return GetTranslation(Term);
        }
    }
}
