/*
 * A GeometryModule with a fixed radius whose per-frame Process does nothing, and it does not call
 * the base Process either.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class StaticGeometryModule : GeometryModule
    {
        public StaticGeometryModule(ModuleObject obj, float radius) : base(obj, radius)
        {
        }

        public override void Process(float time)
        {
            // do nothing.
        }
    } // class StaticGeometryModule
}
