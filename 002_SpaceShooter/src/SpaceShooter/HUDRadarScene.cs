/*
 * Heads-up radar overlay drawn around the screen centre. Each Process rebuilds the panel list with
 * a translucent circle. When the main ship's radar level is at least advanced, it also adds a
 * triangle for each short-range radar contact that is within range but off the ship's heading,
 * placed on the circle's rim and rotated toward the contact. Nothing is built while looking
 * backwards, and Render draws nothing when the GUI is hidden or a map scene is active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class HUDRadarScene : Scene
    {
        #region members
        private Gui gui = new Gui();
        private MyFramework.Gui.Panel circle;
        public static HUDRadarScene instance = null;
        #endregion members
        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            gui.Init(device);
            circle = new MyFramework.Gui.Panel();
            circle.size = Device.instance.GetSquareSize(0.25f);
            // The panel is sized by GetSquareSize(0.25) and centred by subtracting half its size
            // from 0.5 on each axis.
            circle.position = new Vector2(0.5f - circle.size.X * 0.5f, 0.5f - circle.size.Y * 0.5f);
            circle.texture = "circle";
            circle.color = new Color(PersistentData.instance.UIColor, 100);
            instance = this;
        }
        public override void Deinit()
        {
            base.Deinit();
            instance = null;
        }

        private float angle = 0.0f;

        private void addAdvancedPanels()
        {
            Vector3 myPos = MainShip.instance.World.Translation;
            Vector3 myDir = MainShip.instance.World.Forward;
            Matrix invMatrix = Matrix.Invert(MainShip.instance.World);
            // Contacts farther than 100 units are skipped. Squared lengths are compared, so the
            // limit is 10000.
            float distance = 100.0f;
            float distanceSq = distance * distance;
            foreach (RadarModule module in ShortRangeRadarScene.List)
            {
                Vector3 enemyPos = module.Owner.World.Translation;
                enemyPos -= myPos;
                float len = enemyPos.LengthSquared();
                if(len > distanceSq)
                {
                    continue;
                }
                enemyPos.Normalize();
                float dot = Vector3.Dot(myDir, enemyPos);
                // A dot product above 0.99 puts the contact within about 8 degrees of straight
                // ahead, so no arrow is drawn for it.
                if (dot > 0.99f)
                { // same direction, can see in game.
                    continue;
                }
                MyFramework.Gui.Panel p = new MyFramework.Gui.Panel();
                p.size = new Vector2(0.05f, 0.05f);
                p.texture = "hud/tri";
                p.color = new Color(PersistentData.instance.UIColor, 80);
                // For placement, the contact is moved into the ship's local space and flattened
                // onto its local XY plane, so the arrow angle reflects left/right and up/down
                // relative to the ship.
                enemyPos = Vector3.Transform(module.Owner.World.Translation, invMatrix);
                enemyPos.Z = 0.0f;
                enemyPos.Normalize();
                float ang = (float)Math.Atan2(enemyPos.X, enemyPos.Y);
                if (ang == 0.0f)
                { // don't wanna handle that...
                    ang = 0.01f;
                }
                // The unit direction is scaled to the circle's radius plus part of the arrow's
                // half size, which places the arrow just outside the rim. Local Y is subtracted
                // below to flip it onto the panel's Y axis.
                enemyPos.X = enemyPos.X * (circle.size.X * 0.5f + p.size.X * 0.5f * 0.75f);
                enemyPos.Y = enemyPos.Y * (circle.size.Y * 0.5f + p.size.Y * 0.5f);
                Vector2 pos = circle.position + circle.size * 0.5f;
                pos.X += enemyPos.X;
                pos.Y -= enemyPos.Y;
                p.position = pos;
                p.angle = ang;
                p.widthMult = Device.instance.WidthMultiplier;
                p.offsetAngle = true;
                gui.AddPanel(p);
                // A contact with a non-white tint gets a second, coloured triangle at the same
                // position and angle.
                if (module.TintColor != Color.White)
                {
                    p = new MyFramework.Gui.Panel();
                    p.size = new Vector2(0.05f, 0.05f);
                    p.texture = "hud/tritint";
                    p.color = new Color(module.TintColor, 80);
                    p.position = pos;
                    p.angle = ang;
                    p.widthMult = Device.instance.WidthMultiplier;
                    p.offsetAngle = true;
                    gui.AddPanel(p);
                }
            }
        }
        
        public override void Process(float time)
        {
            angle += time;
            // Panels are rebuilt from scratch on every Process, so the circle and arrows follow
            // current positions.
            gui.RemoveAllPanels();
            if (!SpaceShipInputModule.LookingBackwards)
            {
                gui.AddPanel(circle);
                if ((int)MainShip.instance.RadarLevel >= (int)Types.ERadarLevel.EAdvanced)
                {
                    addAdvancedPanels();
                }
            }
            base.Process(time);
        }
        public override void Render(GraphicsDevice device)
        {
            if (SpaceShipInputModule.drawGui == false)
            {
                return;
            }
            if (MapScene.activeMapScene != null)
            {
                return;
            }
            base.Render(device);
            gui.Render(device);
        }
    }
}
