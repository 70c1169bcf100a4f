using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    /// <summary>
    /// Owns the GraphicsDeviceManager and the render target size. It picks 960x720 or 1280x720 from
    /// the display's aspect ratio.
    /// </summary>
    public class Device
    {
        public enum EScreenRatio
        {
            E3x4,
            E16x9
        }

        [Serializable]
        public class SaveData
        {
            public Device.EScreenRatio screenRatio = Device.EScreenRatio.E16x9;
        }
        /// <summary>
        /// This is null until Create runs. The device event handlers read it, so Create assigns it
        /// before Init attaches them.
        /// </summary>
        public static Device instance;
        public static void Create(Game game)
        {
            instance = new Device();
            instance.Init(game);
        }

        public Device.SaveData saveData = new Device.SaveData();

        private float aspectRatio;
        private GraphicsDeviceManager graphics;

        //this is either 960x720 or 1280x720
        private int width = 1280;
        private int height = 720;

        //This is used for any adjustments that need to be made when printing text
        private float widthMult = 3f / 4f;

        public Device()
        {
            calcAspectRatio();
        }

        private void calcAspectRatio()
        {
            aspectRatio = (float)width / height;
        }


        /// <summary>
        /// Object for the graphics
        /// </summary>
        public GraphicsDeviceManager Graphics
        {
            get { return graphics; }
            set { graphics = value; }
        }


        /// <summary>
        /// Object for the actual graphics interface
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return graphics.GraphicsDevice; }
        }


        /// <summary>
        /// Aspect ratio of the render target (width / height)
        /// </summary>
        public float AspectRatio
        {
            get { return aspectRatio; }
        }


        /// <summary>
        /// Width in pixels of the render target
        /// </summary>
        public int Width
        {
            get { return width; }
        }


        /// <summary>
        /// Height in pixels of the render target
        /// </summary>
        public int Height
        {
            get { return height; }
        }


        public float WidthMultiplier
        {
            get { return widthMult; }
        }

        public Vector2 GetSquareSize(float len)
        {
            Vector2 size = new Vector2();
            size.Y = len;
            // For example, len 100 at 16:9 gives X = 100 * 0.75 * 0.75 = 56.25. At 4:3 it gives
            // 75.
            size.X = len * (3.0f / 4.0f) * widthMult;
            return size;
        }

        public Vector2 ConvertToScreenCoords(Vector2 perc)
        {
            Vector2 pos = new Vector2();
            // perc is a 0..1 fraction of the render target. For example, (0.5, 0.5) maps to (640,
            // 360) at 1280x720.
            pos.X = perc.X * width;
            pos.Y = perc.Y * height;
            return pos;
        }

        public EScreenRatio ScreenRatio
        {
            get { return saveData.screenRatio; }
        }

        public void SetScreenRatio(EScreenRatio ratio)
        {
            // This changes only the saved setting. It doesn't touch width, height or the back
            // buffer.
            if (saveData.screenRatio != ratio)
            {
                saveData.screenRatio = ratio;
            }
        }

        /// <summary>
        /// Handlers are attached before the device exists, so they fire for the first device as
        /// well as later resets.
        /// </summary>
        public void Init(Game game)
        {
            graphics = new GraphicsDeviceManager(game);

            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;

            graphics.GraphicsProfile = GraphicsProfile.HiDef;
            graphics.DeviceReset += graphics_DeviceReset;
            graphics.DeviceCreated += graphics_DeviceCreated;
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
        }

        // Set some graphics settings
        public void SetUpGraphics()
        {
            // This runs on creation and on every reset, so these states are applied again each
            // time.
            graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphics.PreferMultiSampling = true;
        }

        // Handler for when the device is created
        private void graphics_DeviceCreated(object sender, EventArgs e)
        {
            instance.SetUpGraphics();
        }

        // Handler for when the device is reset
        private void graphics_DeviceReset(object sender, EventArgs e)
        {
            instance.SetUpGraphics();
            // After a reset, effects and scenes are rebuilt against the device.
            FullScreenEffects.instance.Init();
            Scene.ResetScenes(graphics.GraphicsDevice);
        }

        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;
            // no multisampling (four samples on the Xbox 360): Mesa's software renderer crashes in its multisample paths
            pp.MultiSampleCount = 0;
            // PreserveContents keeps a render target's contents when another target is set.
            pp.RenderTargetUsage = RenderTargetUsage.PreserveContents;

            // Switch to a 4:3 resolution on narrow displays
            DisplayMode dm = e.GraphicsDeviceInformation.Adapter.CurrentDisplayMode;

            // 1.4 lies between 4:3 (1.33) and 16:10 (1.6), so 4:3 and 5:4 displays take the
            // 960x720 path.
            if (dm.AspectRatio < 1.4f)
            {
                width = 960;
                height = 720;
                widthMult = 1;
                // Recomputes the aspect ratio to 960 / 720 = 1.333 before the back buffer size is
                // set.
                calcAspectRatio();

                pp.BackBufferWidth = width;
                pp.BackBufferHeight = height;
            }
        }




    }

}
