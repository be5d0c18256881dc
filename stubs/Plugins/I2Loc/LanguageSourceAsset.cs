// Stand-in for I2 Localization's LanguageSourceAsset: the ScriptableObject that holds a language source.
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSourceAsset : ScriptableObject
    {
        public LanguageSourceData mSource = new LanguageSourceData();

        public LanguageSourceData SourceData
        {
            get { return mSource; }
        }
    }
}
