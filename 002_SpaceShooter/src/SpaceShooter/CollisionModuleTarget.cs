/*
 * A module that lists itself in CollisionModule.list while initialized and exposes the geometry
 * module given at construction; Deinit removes it before the base teardown.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class CollisionModuleTarget : Module
    {
        GeometryModule geometryModule;
        public CollisionModuleTarget(ModuleObject obj, GeometryModule geometry)
            : base(obj)
        {
            geometryModule = geometry;
        }

        public GeometryModule GeometryModule
        {
            get { return geometryModule; }
        }

        public override void Init()
        {
            base.Init();
            CollisionModule.list.Add(this);
        }

        public override void Deinit()
        {
            CollisionModule.list.Remove(this);
            base.Deinit();
        }


    }


}
