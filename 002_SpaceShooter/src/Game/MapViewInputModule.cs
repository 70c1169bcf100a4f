/*
 * Turns stick input into map navigation. The right stick turns a view angle. A left-stick push
 * past half deflection is rotated by that angle, and the hovered system then becomes whatever
 * Universe.getSystemFrom returns for that direction. A quarter-second cooldown after each move
 * stops one push from skipping over several systems. Both the hovered system and the angle are
 * loaded from PersistentData on construction, but only the angle is written back in Deinit.
 */
using System;
using Microsoft.Xna.Framework;

namespace SpaceShooter {
	class MapViewInputModule : MyFramework.ProcessModule {

		int hoverIndex;
		float relaxTimeout = 0.0f;
		private bool activeInput = true;

		public Vector3 ray = Vector3.Zero;

		public MapViewInputModule (MyFramework.ModuleObject obj) : base (obj)
		{
			hoverIndex = PersistentData.instance.HoverSystem;
			viewAngle = PersistentData.instance.MapView;
		}

		public override void Deinit ()
		{
			base.Deinit ();
			PersistentData.instance.MapView = viewAngle;
		}

		public int CurrentHoverIndex {
			get {
				return hoverIndex;
			}
		}

		public bool ActiveInput {
			set {
				activeInput = value;
			}
		}

		private float viewAngle = 0.0f;
		public float ViewAngle {
			get {
				return viewAngle;
			}
		}

		public override void Process (float time)
		{
			base.Process (time);

			if(InGameMenu.InGameMenuActive)
			   return;

			if(MessageBoxScene.MessageBoxSceneActive)
				return;

			if(relaxTimeout > 0.0f)
			{
				relaxTimeout -= time;
				if(relaxTimeout < 0.0f)
				{
					relaxTimeout = 0.0f;
				}
			}

			float x = MyFramework.Input.instance.GetValue(MyFramework.Input.EValue.LeftStickX);
			float z = MyFramework.Input.instance.GetValue(MyFramework.Input.EValue.LeftStickY);
			// At full right-stick deflection the view turns by 2 radians per second.
			viewAngle += MyFramework.Input.instance.GetValue(MyFramework.Input.EValue.RightStickX) * 2.0f * time;

			ray = new Vector3(x, 0.0f, -z);
			// The stick's Z axis is negated so that pushing up points into the map. The 0.5 length
			// threshold acts as a dead zone before the direction is normalised.
			if(ray.Length() > 0.5f && activeInput && relaxTimeout == 0.0f)
			{
				ray.Normalize();
				Matrix rotation = Matrix.CreateRotationY(viewAngle);
				ray = Vector3.Transform(ray, rotation);
				int index = Universe.instance.getSystemFrom(hoverIndex, ray);
				if(index >= 0)
				{
					hoverIndex = index;
					relaxTimeout = 0.25f;
				}
			}
		}

	}
}
