/*
 * Keeps the live ribbon trails under integer ids, so other code can add a trail, move its head and
 * kill it by id without holding the trail itself. Init loads the shader and publishes the static
 * instance, and it must run before Render, which uses that shader. Process advances each trail and
 * drops those flagged for removal. Render draws them all in one additive, depth-read pass. Deinit
 * clears the shader reference, disposes the vertex declaration and empties the list.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class Trails
    {
        public static Trails instance;

        List<Item> list = new List<Item>(12);
        /// <summary>
        /// Reused buffer: removing from list inside its own foreach would throw, so removals are
        /// collected during the loop and applied after it.
        /// </summary>
        List<Item> toRemove = new List<Item>(12);

        private Effect effect;
        private VertexDeclaration vertDecl;

        /// <summary>
        /// Last id handed out; ids start at 1, and Deinit does not reset the counter, so an old id
        /// never matches a newer trail from the same instance.
        /// </summary>
        int ID;

        public void Init()
        {
            effect = MyFramework.LocalServiceProvider.instance.ContentManager.Load<Effect>("content/shaders/textured");
            instance = this;
        }

        public void Deinit()
        {
            effect = null;

            if (vertDecl != null)
            {
                vertDecl.Dispose();
                vertDecl = null;
            }

            list.Clear();
            instance = null;
        }

        public int AddTrail(Vector3 pos, string texture, RibbonTrails.RibbonTrail.Info info)
        {
            Item item = new Item();
            item.trail = new RibbonTrails.RibbonTrail(pos, info);
            item.id = ++ID;
            item.texture = texture;
            list.Add(item);
            return item.id;
        }

        private Item getItem(int id)
        {
            foreach (Item item in list)
                if (item.id == id)
                    return item;
            return null;
        }

        /// <summary>
        /// Unknown or already removed ids are ignored, here and in KillTrail.
        /// </summary>
        public void UpdateTrail(int id, Vector3 pos)
        {
            Item item = getItem(id);
            if (item != null)
                item.trail.Position = pos;
        }

        public void KillTrail(int id)
        {
            Item item = getItem(id);
            // Killing only clears Alive; the trail stays in the list until Process finds its
            // Remove flag set.
            if (item != null)
                item.trail.Alive = false;
        }

        public void Process(float time)
        {
            if (list.Count > 0)
            {
                foreach (Item item in list)
                {
                    item.trail.Update(time);
                    if (item.trail.Remove)
                        toRemove.Add(item);
                }

                if (toRemove.Count > 0)
                {
                    foreach (Item item in toRemove)
                        list.Remove(item);
                    toRemove.Clear();
                }
            }
        }

        public void Render(MyFramework.CameraData cameraData)
        {
            // The vertex declaration is created on the first Render call and disposed in Deinit.
            if (vertDecl == null)
                vertDecl = new VertexDeclaration(VertexPositionColorTexture.VertexDeclaration.GetVertexElements());
            
            if (list.Count > 0)
            {
                // Culling is turned off so the flat ribbons show from both sides, and depth is
                // read but not written, so trails are hidden by geometry but not by each other.
                // The raster and depth states are restored afterwards, but the blend state is set
                // to NonPremultiplied rather than back to its earlier value.
                RasterizerState oldCullmode = Device.instance.GraphicsDevice.RasterizerState;
                Device.instance.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                Device.instance.GraphicsDevice.BlendState = MyFramework.RenderModules.AddBlend;

                DepthStencilState zWrite = Device.instance.GraphicsDevice.DepthStencilState;
                Device.instance.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

                effect.CurrentTechnique = effect.Techniques["Textured"];

                effect.Parameters["xWorld"].SetValue(Matrix.Identity);
                effect.Parameters["xView"].SetValue(cameraData.View);
                effect.Parameters["xProjection"].SetValue(cameraData.Projection);

                string tex = string.Empty;

                foreach (Item item in list)
                {
                    // The texture is set only when it differs from the one set for the previous
                    // item.
                    if(item.texture != tex)
                    {
                        effect.Parameters["xTexture"].SetValue(MyFramework.Textures.instance.getTexture(item.texture));
                        tex = item.texture;
                    }

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        item.trail.Draw(Device.instance.GraphicsDevice, cameraData);
                    }
                }

                Device.instance.GraphicsDevice.RasterizerState = oldCullmode;
                Device.instance.GraphicsDevice.DepthStencilState = zWrite;

                Device.instance.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            }
        }

        class Item
        {
            public RibbonTrails.RibbonTrail trail;
            public string texture = string.Empty;
            public int id = -1;
        }
    }
}
