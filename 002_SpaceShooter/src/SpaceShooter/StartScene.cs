/*
 * Shows the title screen: a full-screen background, a title panel and a corner icon built into one
 * Gui at Init. Process waits one second, then fades the icon in over two seconds. It also queues a
 * pulsing "Press Start to begin" line each frame. The first gamepad found pressing Start becomes
 * the active player, and this scene replaces itself with FrontEndScene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyFramework;

namespace SpaceShooter {
	class StartScene: TextScene {
        Gui gui = new Gui();
        Gui.Panel title = new Gui.Panel();
        Gui.Panel icon = new Gui.Panel();

        float angle = 0f;
        float timein = 2f;
        float initialTimeout = 1f;

		public override void Init(GraphicsDevice device) {
            base.Init(device);

            gui.Init(device);

            Gui.Panel p = new Gui.Panel();
            p.size = Vector2.One;
            p.texture = "title/Title01";

            gui.AddPanel(p);

            title.size = new Vector2(0.5f, 0.3f);
            title.position = new Vector2(0.25f, 0.2f);
            title.texture = "title/title02";

            gui.AddPanel(title);

            icon.size = Device.instance.GetSquareSize(0.125f);
            icon.position = new Vector2(0.8f, 0.8f);
            icon.texture = "title/icon02";
            icon.color = Color.Black;
            // The icon starts fully transparent; the fade in Process replaces it with white at
            // rising alpha.
            icon.color.A = 0;

            gui.AddPanel(icon);
        }

        public override void Deinit() {
            base.Deinit();

            gui.Deinit();
        }
	
		public override void Render(GraphicsDevice device) {
            gui.Render(device);

			base.Render(device);
		}

		public override void Process(float time) {
			base.Process(time);

			if(initialTimeout > 0f) {
				initialTimeout -= time;
			} else if(timein > 0f) {
                timein -= time;
                if (timein < 0f) {
                    timein = 0f;
                }

                // Alpha rises linearly as timein falls from 2 to 0: at timein 1 it is (1 - 0.5) *
                // 255, giving 127.
                Color col = new Color(Color.White, (byte)((1f - timein / 2f) * 255.0f));
                icon.color = col;
            }
            angle += time * 2.0f;

            float scale = 1.5f;
            // |sin| repeats every π radians of angle, and angle grows 2 per second, so the text
            // pulses about every 1.57 s.
            float alpha = (float)System.Math.Abs(System.Math.Sin(angle) * 255);

            string text = "Press Start to begin";
            Vector2 dim = Text.instance.getDimensions(text) * scale;
            Vector2 size = new Vector2(0.5f, 0.75f);
            size.X *= Device.instance.Width;
            size.Y *= Device.instance.Height;
            // Subtracting half the scaled text size centres the text on the point at 50% width and
            // 75% height.
            size.X -= dim.X * 0.5f;
			size.Y -= dim.Y * 0.5f;

			TextList.Entry e = SceneText.AddText(text, size, new Color(Color.White, (byte)alpha));
			e.scale = scale;

			// Pads are polled from One to Four, and the break makes the lowest-numbered pad
			// pressing Start win.
			for(PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i ++) {
				if(GamePad.GetState(i).Buttons.Start == ButtonState.Pressed) {
                    Input.instance.PlayerIndex = i;

					//remove scene
					Scene.RemoveScene(this);
                    Scene.AddScene(new FrontEndScene(Game1.instance), Device.instance.GraphicsDevice);
					break;
				}
			}
		}
	}
}
