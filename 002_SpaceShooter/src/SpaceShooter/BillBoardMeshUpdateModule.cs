/*
 * On each Process call, turns one mesh of a model to face the camera by writing a rotation-only
 * local matrix for it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;


namespace SpaceShooter
{
    class BillBoardMeshUpdateModule : MeshUpdateModule
    {
        public BillBoardMeshUpdateModule(ModuleObject obj, MeshesModule mod, int modelIndex, int meshIndex) :
            base(obj, mod, modelIndex, meshIndex)
        {
        }

        public override void Process(float time)
        {
            Vector3 pos = owner.World.Translation;
            Vector3 camPos = Matrix.Invert(scene.CameraData.View).Translation;
            Vector3 dir = camPos - pos;
            dir.Normalize();
            Vector3 tangent = Vector3.Cross(dir, Vector3.Up);
            Vector3 up = Vector3.Cross(dir, tangent);
            up.Normalize();
            // The look-at result is a view matrix. Zeroing its translation leaves a pure rotation,
            // and its inverse turns the mesh's axes toward the camera. The mesh's position is left
            // to the owner's world matrix.
            Matrix billboardMatrix = Matrix.CreateLookAt(pos, camPos, up);
            billboardMatrix.Translation = Vector3.Zero;
            billboardMatrix = Matrix.Invert(billboardMatrix);

            module.setMeshLocalMatrix(model, mesh, billboardMatrix);   
        }
    }
}
