/*
 * Each frame, checks whether the main ship's position lies inside this gate's sphere and, if so,
 * reports the gate index to the owning object cast to Portal.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SpaceShooter {
	class GateModule : MyFramework.ProcessModule {

		BoundingSphere boundingSphere;
		int index;
		public GateModule(MyFramework.ModuleObject obj, int c1, Vector3 pos, float radius) : base (obj)
		{
			boundingSphere = new BoundingSphere(pos, radius);
			index = c1;
		}

		public override void Process(float time)
		{
			base.Process(time);
			Vector3 cp = MainShip.instance.World.Translation;
			ContainmentType type = boundingSphere.Contains(cp);
			// This fires on every frame the ship stays inside, not just on the frame it enters.
			if(type == ContainmentType.Contains)
			{
				((Portal)(object)owner).GateEntered(owner.Id, index);
			}
		}
	}
}
