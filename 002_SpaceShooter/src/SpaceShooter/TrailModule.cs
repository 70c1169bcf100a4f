/*
 * Attaches a ribbon trail to a point at a local offset on the owner. Init creates the trail,
 * Process passes the point's world position every frame, and Deinit kills it. Texture and Info are
 * read only in Init, so set them before it runs.
 */
using System;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class TrailModule : ProcessModule
	{
		private RibbonTrails.RibbonTrail.Info info = new RibbonTrails.RibbonTrail.Info();

		private Vector3 offset = Vector3.Zero;
		private string texture = String.Empty;

		private int trail = -1;

		public TrailModule(ModuleObject obj) : base(obj)
		{
		}

		public RibbonTrails.RibbonTrail.Info Info
		{
			get { return info; }
		}

		public Vector3 Offset
		{
			set { offset = value; }
		}

		public string Texture
		{
			set { texture = value; }
		}

		public override void Init()
		{
			base.Init();

			Vector3 pos = Vector3.Transform(offset, owner.World);

			trail = Trails.instance.AddTrail(pos, texture, info);		
		}

		public override void Deinit()
		{
			base.Deinit();

			Trails.instance.KillTrail(trail);
			trail = -1;
		}

		public override void Process(float time)
		{
			base.Process(time);

			Vector3 pos = Vector3.Transform(offset, owner.World);
            Trails.instance.UpdateTrail(trail, pos);
		}
	}
}
