/*
 * Module that keeps itself listed in WeaponTargets.instance.List while it is initialised, adding
 * itself in Init and removing itself in Deinit, and exposes the geometry and hull modules it was
 * given at construction.
 */
using System.Collections.Generic;
using MyFramework;
namespace SpaceShooter
{
    class WeaponTargetModule : Module
    {
        public WeaponTargetModule(ModuleObject obj, GeometryModule geom, HullModule hull)
            : base(obj)
        {
            geometryModule = geom;
            hullModule = hull;
        }

        public GeometryModule GeomMod { get { return geometryModule; } }
        public HullModule HullMod { get { return hullModule; } }

        public override void Init()
        {
            base.Init();
            // WeaponTargets.instance must already exist when Init and Deinit run.
            WeaponTargets.instance.List.Add(this);
        }

        public override void Deinit()
        {
            base.Deinit();
            WeaponTargets.instance.List.Remove(this);
        }

        protected GeometryModule geometryModule;
        HullModule hullModule;
    }
}
