/*
 * Story scene for the end of the game: constructing it reports completion through Presence, and
 * deinitializing it queues an exit-game transition.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class FinalScene : StoryScene
    {
        public FinalScene(string str)
            : base(str)
        {
            Presence.FinishedGame();
        }

        public override void Deinit()
        {
            base.Deinit();

            Scene.AddScene(new ExitGameTransition(), Device.instance.GraphicsDevice);
        }
    }
}
