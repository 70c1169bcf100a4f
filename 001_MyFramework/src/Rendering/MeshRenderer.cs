/*
 * Draws a model one mesh at a time, either in the model's own order or through an index list, and
 * drawMesh does the work for each mesh. For each mesh it builds the world matrix and may cull by
 * distance and frustum. It then sets depth writes and fills either BasicEffect properties or the
 * named parameters of a custom effect before drawing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MyFramework
{
    public class MeshRenderer
    {
        private static void drawMesh(GraphicsDevice device, ModelMesh mesh, CameraData cameraData, int index, MeshesModule.ModelContainer model, Matrix ownerWorld, bool removeTranslation, bool enableZBufferWrite)
        {
            Matrix view = cameraData.View;
            // With the view translation zeroed only the rotation remains, so the mesh is drawn as
            // if the camera sat at the origin.
            if (removeTranslation)
                view.Translation = Vector3.Zero;

            // The inverted view is the camera's world matrix; its translation is the camera
            // position used in the distance test.
            Matrix invCamMtx = Matrix.Invert(view);
            Matrix parent = ownerWorld;
            // A non-identity model.world replaces the owner's world entirely instead of combining
            // with it.
            if (model.world != Matrix.Identity)
                parent = model.world;
            // Transforms apply left to right: the mesh's final transform, then the mesh local, the
            // model local and last the parent.
            Matrix world = model.finalWorldMtxs[index] * model.meshLocals[index] * model.local * parent;

            bool useLongProjection = false;

            if (model.clip)
            {
                float clipDistance = 100f;
                float clipValue = clipDistance * clipDistance;
                Vector3 distVec = world.Translation;
                distVec -= invCamMtx.Translation;
                float distance = distVec.LengthSquared();
                // Squared distances skip the square root: a mesh 120 units away gives 14400 >=
                // 10000 and counts as far.
                if (distance >= clipValue)
                {
                    useLongProjection = true;
                    // Far meshes return here unless directionClipOnly is set; in that case they
                    // still go on to the frustum test.
                    if (!model.directionClipOnly)
                        return;
                }
                                
                model.boundingSphere.Radius = mesh.BoundingSphere.Radius;
                model.boundingSphere.Center = world.Translation;
                // The radius grows by the scale vector's length, so a scale of (2,2,2) gives about
                // 3.46 times the mesh radius.
                if (model.scale != Vector3.One)
                    model.boundingSphere.Radius *= model.scale.Length();

                // Frustum choice: the zero-translation frustum when translation is removed, the
                // long frustum for far meshes of long-projection models, otherwise the standard
                // one. No intersection skips the draw.
                if (removeTranslation ? !cameraData.ZeroTranslationViewFrustum.Intersects(model.boundingSphere)
                    : useLongProjection && model.longProjection ? !cameraData.LongViewFrustum.Intersects(model.boundingSphere)
                    : !cameraData.StandardViewFrustum.Intersects(model.boundingSphere))
                    return;
            }

            bool zWrite = enableZBufferWrite && model.enableZBufferWrites[index];
            if (device.DepthStencilState.DepthBufferWriteEnable != zWrite)
            {
                device.DepthStencilState = zWrite ? DepthStencilState.Default : DepthStencilState.None;
            }

            if (model.useBasicEffect)
            {
                int i = 0;
                foreach (Effect e in mesh.Effects)
                {
                    BasicEffect effect = (BasicEffect)e;
                    effect.World = world;
                    effect.View = view;
                    if (useLongProjection && model.longProjection)
                        effect.Projection = cameraData.LongProjection;
                    else
                        effect.Projection = cameraData.Projection;
                    effect.DiffuseColor = model.boneColors[index];
                    if (model.forceTexture)
                        effect.Texture = Textures.instance.getTexture(model.textures[i++]);
                }
            }
            else
            {
                // The primary color is scaled by 0.8 with alpha 1, so white gives (0.8, 0.8, 0.8,
                // 1).
                Vector4 lightColor = new Vector4(Light.instance.PrimaryColor * 0.8f, 1f);

                int i = 0;
                foreach (Effect e in mesh.Effects)
                {
                    if (model.forceTexture)
                    {
                        if (model.textures[i] != null)
                            e.Parameters["Texture"].SetValue(Textures.instance.getTexture(model.textures[i]));
                        if(model.normalMaps[i] != null)
                            e.Parameters["NormalMap"].SetValue(Textures.instance.getTexture(model.normalMaps[i]));
                    }
                    e.Parameters["LightColor"].SetValue(lightColor);                    
                    e.Parameters["World"].SetValue(world);
                    e.Parameters["View"].SetValue(view);
                    // Custom effects always get the standard projection, even when
                    // useLongProjection was set above.
                    e.Parameters["Projection"].SetValue(cameraData.Projection);
                    i++;
                }
            }

            mesh.Draw();
        }

        public static void drawModel(GraphicsDevice device, MeshesModule.ModelContainer model, CameraData cameraData, Matrix ownerWorld, bool removeTranslation, bool enableZBufferWrite, List<int> drawOrder)
        {
            if (drawOrder != null)
            {
                for (int i = 0; i < model.model.Meshes.Count; i++)
                {
                    // drawOrder is read for slots 0 to Meshes.Count-1. Each slot maps to a mesh
                    // index, which also selects that mesh's per-index arrays.
                    int meshIndex = drawOrder[i];
                    ModelMesh mesh = model.model.Meshes[meshIndex];
                    drawMesh(device, mesh, cameraData, meshIndex, model, ownerWorld, removeTranslation, enableZBufferWrite);
                }
            }
            else
            {
                int i = 0;
                foreach (ModelMesh mesh in model.model.Meshes)
                {
                    drawMesh(device, mesh, cameraData, i, model, ownerWorld, removeTranslation, enableZBufferWrite);
                    i++;
                }
            }
            
        }
    }
}
