// Stand-in for I2 Localization's LanguageSourceData, LanguageData and TermData: a term table with one translation per language.
using System.Collections.Generic;

namespace I2.Loc
{
    [System.Serializable]
    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        /// <summary>
        /// Exact name match only in this stub; I2's version can also find a language whose name
        /// differs by its region part.
        /// </summary>
        internal int GetLanguageIndex(string language)
        {
            for (int i = 0; i < mLanguages.Count; i++)
            {
                if (mLanguages[i].Name == language)
                {
                    return i;
                }
            }
            return -1;
        }

        internal TermData GetTermData(string term)
        {
            for (int i = 0; i < mTerms.Count; i++)
            {
                if (mTerms[i].Term == term)
                {
                    return mTerms[i];
                }
            }
            return null;
        }
    }

    [System.Serializable]
    public class LanguageData
    {
        public string Name;
    }

    [System.Serializable]
    public class TermData
    {
        public string Term;
        public string[] Languages = new string[0];
    }
}
