/*
 * Debug helper that places a small sphere mesh, scaled to 0.05, at a given position by building a
 * ModuleObject with a MeshesModule.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using static SpaceShooter.Particles;

namespace SpaceShooter
{
    class Debug
    {
        static public Debug instance = new Debug();

        public void AddSphere(Vector3 pos)
        {
            ModuleObject m = new ModuleObject();
            m.World = Matrix.CreateTranslation(pos);
            MeshesModule meshes = new MeshesModule(m);
            int index = meshes.addMesh("lowressphere");
            meshes.setScale(index, new Vector3(0.05f, 0.05f, 0.05f));
        }
    }
}
