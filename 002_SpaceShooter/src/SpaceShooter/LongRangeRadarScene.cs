/*
 * Draws a HUD radar panel with a blip for each object in ShortRangeRadarScene.List that is more
 * than 200 units from the camera. Each frame, Process moves the objects into camera space and
 * places them on the panel by their X and Z offset, scaled to a 750-unit range. It adds an up or
 * down marker when an object is well above or below the camera's forward axis. Blips use panel
 * pairs that are created on demand and reused, and unused pairs are hidden. Render draws nothing
 * while the GUI is hidden or a map is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class LongRangeRadarScene : Scene
    {
        Gui gui = new Gui();

        /// <summary>
        /// Pairs of panels: the even index is the up/down marker, and the odd index is the blip,
        /// textured and coloured like its radar object.
        /// </summary>
        List<Gui.Panel> shipPanels = new List<Gui.Panel>(24);

        const float MaxRange = 750;
        Gui.Panel mainPanel = null;

        public override void Reset(GraphicsDevice device)
        {
            base.Reset(device);
            createPanels(device);
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            gui.Init(device);

            createPanels(device);
        }

        void createPanels(GraphicsDevice device)
        {
            gui.RemoveAllPanels();
            // Clearing the list on Reset makes Process recreate the pairs as needed.
            shipPanels.Clear();

            float left = 0.2450f;
            left *= Device.instance.WidthMultiplier;

            mainPanel = new Gui.Panel();
            mainPanel.size = new Vector2(0.0915f * Device.instance.WidthMultiplier, 0.1255f);
            mainPanel.position = new Vector2(0.5f - left, 0.812f);
            mainPanel.texture = "hud/longradarback";
            mainPanel.color = new Color(PersistentData.instance.UIColor, 200);
            gui.AddPanel(mainPanel);
        }
        
        public override void Process(float time)
        {
            base.Process(time);

            Matrix inverted = SpaceScene.spaceScene.CameraData.View;

            // 200 squared; objects closer than this are left out.
            float rangeSq = 40000;

            Vector2 center = mainPanel.position + (mainPanel.size * 0.5f);
            Vector2 guiScale = Device.instance.GetSquareSize(0.01f);
            int n = 0;
            foreach (RadarModule rm in ShortRangeRadarScene.List)
            {
                // The view matrix puts the object in camera space, where -Z is straight ahead, so
                // objects ahead land toward the top of the panel.
                Vector3 local = Vector3.Transform(rm.Owner.World.Translation, inverted);

                float dist = local.LengthSquared();
                if (dist < rangeSq)
                    continue;

                Vector2 pos = new Vector2(local.X, local.Z);
                // Angle of the object above (positive) or below (negative) the forward axis, in
                // radians; only X is used.
                Vector2 yaw = new Vector2((float)Math.Atan2(local.Y, -local.Z), 0);

                // Distance is scaled to a fraction of the panel radius and clamped, so anything
                // 750 units or more away sits on the edge. For example, local (300, 0, -400) has
                // length 500, so p = 0.667 and the direction is (0.6, -0.8). The blip then lands
                // 0.4 of the half-width right of centre and 0.53 of the half-height above it.
                float p = pos.Length();
                if (p >= MaxRange)
                {
                    p = 1;
                }
                else
                {
                    p /= MaxRange;
                }

                pos.Normalize();

                // Grows the pool by one pair when more objects are shown than the pool holds.
                if (n >= shipPanels.Count)
                {
                    Gui.Panel sPanel = new Gui.Panel();
                    sPanel.texture = "longblip";
                    shipPanels.Add(sPanel);
                    gui.AddPanel(sPanel);

                    // blip panel
                    sPanel = new Gui.Panel();
                    sPanel.size = guiScale;
                    shipPanels.Add(sPanel);
                    gui.AddPanel(sPanel);
                }

                Vector2 pp = Vector2.Zero;

                pp.X = center.X + pos.X * p * (mainPanel.size.X * 0.5f);

                // The blip is lifted by half its height so it is centred on the computed point.
                pp.Y = center.Y + pos.Y * p * (mainPanel.size.Y * 0.5f) - (guiScale.Y * 0.5f);

                // up/down indicator
                if (yaw.X > 0.2f || yaw.X < -0.2f)
                {
                    float sx = 1.0f;
                    shipPanels[n].size = new Vector2(0.006f * sx, 0.002f);
                    shipPanels[n].position = pp;
                    shipPanels[n].position.X -= shipPanels[n].size.X * 0.5f;
                    shipPanels[n].active = true;

                    // offset the indicator from the blip depending on direction
                    if (yaw.X < -0.2f)
                        shipPanels[n].position.Y += guiScale.Y * 1.1f;
                    else
                        shipPanels[n].position.Y -= guiScale.Y * 0.5f;
                }
                else
                {
                    shipPanels[n].active = false;
                }

                shipPanels[n + 1].position = pp;
                shipPanels[n + 1].position.X -= shipPanels[n + 1].size.X * 0.5f;
                shipPanels[n + 1].texture = rm.Texture;
                shipPanels[n + 1].color = rm.Color;
                shipPanels[n + 1].active = true;

                n += 2;
            }

            // hide unnecessary panels
            for (int m = n; m < shipPanels.Count ; m += 2)
            {
                if (!shipPanels[m + 1].active)
                    break;

                shipPanels[m].active = false;
                shipPanels[m + 1].active = false;
            }
        }

        public override void Render(GraphicsDevice device)
        {
            // Process still runs while nothing is drawn, so the blips are up to date when the
            // radar reappears.
            if (!SpaceShipInputModule.drawGui)
                return;

            if (MapScene.activeMapScene != null)
                return;

            base.Render(device);

            gui.Render(device);
        }
    }
}
