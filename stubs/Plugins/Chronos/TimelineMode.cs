// Stand-in for the Chronos plug-in's TimelineMode, with the game's own additions: where a timeline takes its clock from.
namespace Chronos
{
    public enum TimelineMode { Local, Global }
}
