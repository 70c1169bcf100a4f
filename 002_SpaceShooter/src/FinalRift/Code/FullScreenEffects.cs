/*
 * Singleton that owns the bloom and lens-flare post effects. `Init` must run first, because `init`
 * and both render calls use the components it creates. `BeginRender` goes before the scene is
 * drawn, and `Render` goes after it.
 */
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class FullScreenEffects
    {
        public static FullScreenEffects instance = new FullScreenEffects();
        BloomComponent bloom;
        LensFlareComponent lensFlare;

        public FullScreenEffects() { }

        public void Init()
        {
            bloom = new BloomComponent();
            bloom.LoadContent();
            lensFlare = new LensFlareComponent();
            lensFlare.LoadContent();
        }

        public void Deinit()
        {
            bloom.UnloadContent();
            bloom = null;
            lensFlare.UnloadContent();
            lensFlare = null;
        }

        public void init(float randomBloom)
        {
            bloom.initSettings(randomBloom);
        }

        public void BeginRender()
        {
            bloom.BeginDraw();
        }

        public void Render()
        {
            // The blend and depth states are saved here and restored below, because the effects'
            // SpriteBatch passes change them.
            BlendState blendState = Device.instance.GraphicsDevice.BlendState;
            DepthStencilState depthState = Device.instance.GraphicsDevice.DepthStencilState;
            lensFlare.View = SpaceScene.spaceScene.CameraData.View;
            lensFlare.Projection = SpaceScene.spaceScene.CameraData.Projection;
            // The flare is drawn while the bloom target set by `BeginRender` is still bound, so it
            // becomes part of the bloom input.
            lensFlare.Draw();
            bloom.Draw();
            Device.instance.GraphicsDevice.BlendState = blendState;
            Device.instance.GraphicsDevice.DepthStencilState = depthState;
        }
    }
}
