// Stand-in for plug-in namespaces the game imports but uses nothing from (DOTween, SimpleJSON, Dialogue Editor, Odin serialization).
namespace DG.Tweening
{
    internal static class Placeholder
    {
    }
}

namespace SimpleJSON
{
    internal static class Placeholder
    {
    }
}

namespace DialogueEditor
{
    internal static class Placeholder
    {
    }
}

namespace Sirenix.Serialization
{
    internal static class Placeholder
    {
    }
}
