// Stand-in for plug-in namespaces the game imports but uses nothing from (DOTween, SimpleJSON, Dialogue Editor, Odin serialization).
namespace DG.Tweening
{
}

namespace SimpleJSON
{
}

namespace DialogueEditor
{
}

namespace Sirenix.Serialization
{
}
