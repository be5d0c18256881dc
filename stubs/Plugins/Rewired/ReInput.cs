// Stand-in for Rewired's ReInput: gives the system player that reads the keyboard and mouse through the action map.
namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            public readonly Player SystemPlayer = new Player();
        }
    }
}
