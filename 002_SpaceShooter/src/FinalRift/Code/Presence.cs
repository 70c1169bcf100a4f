/*
 * Sets the rich-presence mode for every signed-in gamer, through XNA GamerServices; with nobody
 * signed in, each method does nothing.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace SpaceShooter
{
    class Presence
    {
        public static void StartingGame()
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.StartingGame;
            }
        }

        public static void FinishedGame()
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.GameOver;
            }
        }

        public static void Level(int level)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.Level;
                // Level and score set the mode first and then its value, and that value is shown
                // with the mode.
                gamer.Presence.PresenceValue = level;
            }
        }

        public static void Score(int score)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.Score;
                gamer.Presence.PresenceValue = score;
            }
        }
    }
}
