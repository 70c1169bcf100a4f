/*
 * Detects the player's ship docking at the owner. Each frame it checks that the main ship faces
 * nearly opposite the owner's forward and that its position lies inside a sphere set at an offset
 * in the owner's frame. When both hold, it records the ship id, counts a visit for the current
 * system, and pushes the docked stats and docked scenes.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using static SpaceShooter.Particles;

namespace SpaceShooter
{
	class DockModule : ProcessModule
	{
        /// <summary>
        /// Holds the most recently constructed dock until that dock's Deinit clears it.
        /// </summary>
        static public DockModule instance = null;
        BoundingSphere sphere;

        private int controlledObj = -1;

        public DockModule(ModuleObject obj, Vector3 offset, float radius)
            : base(obj)
        {
            sphere.Radius = radius;
            // The centre is fixed from the owner's world at construction; GetDockPosition pairs it
            // with the owner's current rotation.
            sphere.Center = Vector3.Transform(offset, obj.World);
            instance = this;
        }

        public override void Deinit()
        {
            base.Deinit();

            instance = null;
        }

        public Matrix GetDockPosition()
        {
            Matrix m = owner.World;
            m.Translation = sphere.Center;
            return m;
        }

		public override void Process(float time)
		{
			base.Process (time);

            // is the ship facing this way?
            Matrix shipMat = MainShip.instance.World;
            // The ship must point within about 26 degrees of exactly opposite the owner's forward,
            // since cos 154° is about -0.9.
            if (Vector3.Dot(shipMat.Forward, owner.World.Forward) > -0.9f)
                return;

            Vector3 pos = MainShip.instance.World.Translation;
            ContainmentType type = sphere.Contains(pos);
            if (type == ContainmentType.Contains)// we have docked!
            {
                controlledObj = MainShip.instance.Id;

                Universe.Galaxy gal = Universe.instance.getCurrentSystemInCurrentCluster();
                // This count is what NormalObjectiveScene checks to choose its welcome-back
                // greeting.
                PersistentData.instance.SystemsVisited[gal.index]++;

                MyFramework.Scene.AddScene(new DockedStats(), Device.instance.GraphicsDevice);
                MyFramework.Scene.AddScene(new DockedScene(), Device.instance.GraphicsDevice);
            }
        }
    }
}
