/*
 * Renders 256 dust point sprites around the camera and wraps them so the field seems endless. Init
 * scatters them near the owner's position. Each Render moves any sprite more than 5 units behind
 * the camera 10 units forward along the camera axis, as XNA cameras face -Z, then draws them all
 * with the point-sprite effect. Reset reloads the effect but keeps the existing positions.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class StarfieldModule : RenderModule
    {
        private Effect pointSpritesEffect;
        private VertexPositionColor[] spriteArray;
        private VertexDeclaration vertexPosColDecl;

        public StarfieldModule(ModuleObject obj)
            : base(obj)
        {
        }

        private void createAssets(GraphicsDevice device)
        {
            pointSpritesEffect = LocalServiceProvider.instance.ContentManager.Load<Effect>("content/shaders/pointsprites");
            pointSpritesEffect.Parameters["SpriteTexture"].SetValue(Textures.instance.getTexture("dust01"));

            // Allocated only once, so a Reset leaves the sprites where they are.
            if (spriteArray == null)
                spriteArray = new VertexPositionColor[256];
            vertexPosColDecl = VertexPositionColor.VertexDeclaration;
        }

        public override void Reset(GraphicsDevice device)
        {
            createAssets(device);
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            createAssets(device);

            for (int i = 0; i < spriteArray.Length; ++i)
            {
                spriteArray[i].Position = owner.World.Translation;
                spriteArray[i].Position += Rand.instance.Vector3(-5, 5);
                spriteArray[i].Color = Color.White;
            }
        }

        public override void Deinit()
        {
            base.Deinit();

            pointSpritesEffect = null;
            vertexPosColDecl = null;

        }

        public override void Render(GraphicsDevice device)
        {
            base.Render(device);

            Matrix camera = scene.CameraData.World;
            Matrix inverse = Matrix.Invert(camera);

            for (int i = 0; i < spriteArray.Length; ++i)
            {
                Vector3 pos = Vector3.Transform(spriteArray[i].Position, inverse);

                // Example: a sprite at local Z 5.5 is moved to -4.5, in front of the camera.
                if (pos.Z > 5)
                {
                    pos.Z -= 10;
                    spriteArray[i].Position = Vector3.Transform(pos, camera);
                }
            }

            device.BlendState = BlendState.NonPremultiplied;
            // Depth is tested but not written, so the translucent sprites do not hide each other;
            // the default state is restored after drawing.
            device.DepthStencilState = DepthStencilState.DepthRead;

            // World is identity because sprite positions are already in world space.
            Matrix wvp = Matrix.Identity * scene.CameraData.View * scene.CameraData.Projection;
            pointSpritesEffect.Parameters["WVPMatrix"].SetValue(wvp);
            pointSpritesEffect.Parameters["CameraPosition"].SetValue(camera.Translation);

            foreach (EffectPass pass in pointSpritesEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.PointList, spriteArray, 0, spriteArray.Length);
            }

            device.DepthStencilState = DepthStencilState.Default;
        }
    }
}
