// Stand-in for the Chronos plug-in's global clock, with the game's own additions: a time scale (negative rewinds) and a pause flag.
namespace Chronos
{
    public class Clock
    {
        public float localTimeScale { get; set; } = 1f;
        public bool paused { get; set; }
    }
}
