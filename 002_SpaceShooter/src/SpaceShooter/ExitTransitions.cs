/*
 * Full-screen fade scenes that move the game between states. The base scene covers the screen with
 * a black panel whose alpha comes from getAlpha. Once five frames have rendered, it counts down a
 * half-second timeout and calls fadeComplete when the timeout runs out. The fade-to-black
 * subclasses override fadeComplete to swap in the next set of scenes: back to the front end, into
 * a new game, or into loading a named save.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class FullScreenFadeScene : Scene
    {
        private Gui gui = new Gui();
        private Gui.Panel panel = null;
        protected float timeout = 0.5f;
        /// <summary>
        /// Counts Render calls. Process does nothing until at least five frames have been drawn, so
        /// the fade timer only starts after the panel has been shown.
        /// </summary>
        private int renders = 0;

        protected virtual float getAlpha()
        {
            return 0.0f;
        }
        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            gui.Init(device);
            panel = new Gui.Panel();
            panel.size = Vector2.One;
            panel.texture = "white";
            panel.color = new Color(Color.Black, getAlpha());
            gui.AddPanel(panel);
        }
        public override void Deinit()
        {
            base.Deinit();
            gui.Deinit();
        }
        public virtual void fadeComplete()
        {
            RemoveScene(this);
        }
        public override void Process(float time)
        {
            if (renders < 5)
            {
                return;
            }
            base.Process(time);
            timeout -= time;
            if (timeout < 0.0f)
            {
                // The timeout is clamped to zero so the fade-to-black alpha ends at exactly 1
                // rather than above it.
                timeout = 0.0f;
                fadeComplete();
            }
            panel.color = new Color(Color.Black, getAlpha());
        }
        public override void Render(GraphicsDevice device)
        {
            base.Render(device);
            gui.Render(device);
            ++renders;
        }
    }
    class FullScreenFadeToBlackScene : FullScreenFadeScene
    {
        protected override float getAlpha()
        {
            // Alpha rises linearly as the half-second timeout drains: 0.5 gives 0, 0.25 gives 0.5,
            // and 0 gives fully opaque.
            return 1.0f - (timeout / 0.5f);
        }
    }

	class ExitGameTransition : FullScreenFadeToBlackScene
	{
		public override void fadeComplete()
		{
			RemoveAllScenes();
			AddScene(new FrontEndScene(Game1.instance), Device.instance.GraphicsDevice);
			AddScene(new FullScreenFadeFromBlackScene(), Device.instance.GraphicsDevice);
		}
	}
	class ExitFrontEndToNewGameTransition : FullScreenFadeToBlackScene
	{
        public override void fadeComplete()
		{
            // The universe is reset and the space scene created before the docked scenes and the
            // fade-in are added.
            Universe.instance.initForNewGame();
            ObjectFactory.instance.CreateSpaceScene(SpaceScene.EInitType.ENewGame);
            AddScene(new DockedStats(), Device.instance.GraphicsDevice);
            AddScene(new DockedScene(), Device.instance.GraphicsDevice);
            AddScene(new FullScreenFadeFromBlackScene(), Device.instance.GraphicsDevice);
        }
	}
    class ExitFrontEndToLoadGameTransition : FullScreenFadeToBlackScene
    {
        private string name = string.Empty;
        public ExitFrontEndToLoadGameTransition(string playerName)
        {
            name = playerName;
        }
        public override void fadeComplete()
        {
            RemoveAllScenes();
            AddScene(new LoadAutoSaveScene(name), Device.instance.GraphicsDevice);
        }
    }
}
