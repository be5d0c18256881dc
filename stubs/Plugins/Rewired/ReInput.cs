// Stand-in for Rewired's ReInput: gives the system player that reads the keyboard and mouse through the action map.
namespace Rewired
{
    public static class ReInput
    {
        private static readonly PlayerHelper playerHelper = new PlayerHelper();

        public static PlayerHelper players
        {
            get { return playerHelper; }
        }

        public sealed class PlayerHelper
        {
            private readonly Player systemPlayer = new Player();

            public Player SystemPlayer
            {
                get { return systemPlayer; }
            }
        }
    }
}
