// Stand-in for Odin Inspector's FoldoutGroup attribute: editor-only grouping, no runtime effect.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName)
        {
        }

        public FoldoutGroupAttribute(string groupName, bool expanded)
        {
        }
    }
}
