/*
 * The game class. The constructor sets up the device, gamer services, the service provider and a
 * first loading scene. Each Update reads input, runs every scene and then removes flagged objects.
 * Time is frozen to zero while the controller is disconnected, the guide is showing or the in-game
 * menu is open. Draw clears to black and renders the scenes. Exiting tears down scenes,
 * full-screen effects and audio.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpaceShooter
{
	public class Game1 : Microsoft.Xna.Framework.Game
	{
		public static Game1 instance;

		private MyFramework.Scene disconnectedScene;

		/// <summary>
		/// Static, so a second Game1 in the same process does not add another
		/// GamerServicesComponent.
		/// </summary>
		private static bool gamerServicesInit = false;

        public bool loaded = false;

        public bool quitting = false;

		public Game1()
		{
			instance = this;

			Content.RootDirectory = "Content";

            Device.Create(this);

			if (Game1.gamerServicesInit == false)
			{
				Components.Add(new GamerServicesComponent(this));
				Game1.gamerServicesInit = true;
			}

			MyFramework.LocalServiceProvider.instance = new MyFramework.LocalServiceProvider(Device.instance.Graphics);

            // create initial scene.
            MyFramework.Scene.AddScene( new LoadingScene(this), GraphicsDevice);
		}

        private void quit()
        {
            quitting = true;

            MyFramework.Scene.RemoveAllScenes();

            FullScreenEffects.instance.Deinit();
            Audio.instance.Deinit();

            Game1.instance = null;
        }

		protected override void OnExiting(Object sender, ExitingEventArgs args)
		{
			base.OnExiting(sender, args);

            quit();
		}

		protected override void Update(GameTime gameTime)
		{
			bool connected = MyFramework.Input.instance.Process();

			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// handleController is evaluated first, so the disconnect message is managed even while
			// the guide or menu is open.
			if (handleController(connected) == false || Guide.IsVisible == true || InGameMenu.InGameMenuActive == true)
			{
				elapsedTime = 0.0f;
			}

			MyFramework.Scene.ProcessScenes(elapsedTime);

			// Runs after all scenes have processed, so objects flagged during the frame are
			// dropped in one place.
			MyFramework.ModuleObject.RemoveObjects();

			base.Update(gameTime);
		}

		private bool handleController(bool connected)
		{
			if (connected == false)
			{
				// Shows the message only after loading has finished and only once per disconnect.
				// It is removed when the pad reconnects.
				if (disconnectedScene == null && loaded == true )
				{
					disconnectedScene = new MessageBoxScene("Controller Disconnected\nGamePad has become disconnected, please replace to continue.", 0.0f);
					MyFramework.Scene.AddScene(disconnectedScene, Device.instance.GraphicsDevice);
				}
				return false;
			}

			if (disconnectedScene != null)
			{
				MyFramework.Scene.RemoveScene(disconnectedScene);
				disconnectedScene = null;
			}
			return true;
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);

			MyFramework.Scene.RenderScenes(GraphicsDevice);

			base.Draw(gameTime);
		}
	}
}
