/*
 * Draws radar blips and distance labels over the 3D view for the modules in
 * ShortRangeRadarScene.List. Process skips modules that are close, behind the view direction or
 * off screen, and projects the rest to pixels. It places pooled GUI panels there, reused by index,
 * and deactivates the leftovers. A label goes under each blip unless another label lies within 30
 * pixels, centered with half-widths measured once in Init. Render draws the text and panels unless
 * the GUI is hidden or a map scene is open.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class HUDRadar : TextScene
    {

        Gui gui;
        private List<Gui.Panel> hudPanels = new List<Gui.Panel>(12);
        private List<Vector3> rendered = new List<Vector3>(12);
        /// <summary>
        /// Half-widths of 1- to 5-digit strings in the military font, indexed by digit count minus
        /// one; the slim tables measure strings starting with one or two '1' characters.
        /// </summary>
        private float[] stringWidths;
        private float[] slimStringWidths;
        private float[] doubleSlimStringWidths;

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            gui = new Gui();
            gui.Init(device);

            int i = 0;

            string[] numbers = { "0", "00", "000", "0000", "00000" };
            string[] numberSlims = { "0", "00", "100", "1000", "10000" };
            string[] numberDoubleSlims = { "0", "00", "110", "1100", "11000" };
            stringWidths = new float[5];
            slimStringWidths = new float[5];
            doubleSlimStringWidths = new float[5];

            foreach (string s in numbers)
            {
                stringWidths[i] = Text.instance.getDimensions(s, Text.EFontType.eMilitary).X * 0.5f;
                slimStringWidths[i] = Text.instance.getDimensions(numberSlims[i], Text.EFontType.eMilitary).X * 0.5f;
                doubleSlimStringWidths[i] = Text.instance.getDimensions(numberDoubleSlims[i], Text.EFontType.eMilitary).X * 0.5f;
                ++i;
            }
        }

        public override void Deinit()
        {
            base.Deinit();
            gui.Deinit();
            gui = null;
        }

        private bool TooCloseToExisting(Vector3 pos)
        {
            // Squared 30-pixel radius; a crowded blip still gets its panel, only its label is
            // dropped.
            float threshold = 30*30;

            foreach (Vector3 v in rendered)
            {
                float distance = Vector3.DistanceSquared(v, pos);
                if (distance < threshold)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Counts '1' among the first two characters only: "115" gives 2, "51" gives 1, "7" gives
        /// 0.
        /// </summary>
        private int slims(string txt)
        {
            int i = 0;
            int count = 0;
            foreach (char c in txt)
            {
                if (c == '1')
                    ++count;

                if(++i > 1 )
                    break;
            }
            return count;
        }

        /// <summary>
        /// For 150, "150" has one slim, so this returns the half-width of "100"; four-digit numbers
        /// with slims use the three-digit entries.
        /// </summary>
        private float StringWidth(int num, string txt)
        {
            int slimsCt = slims(txt);

            if (num < 10)
                return stringWidths[0];
            else if (num < 100)
            {
                if (slimsCt == 1)
                    return slimStringWidths[1];
                else
                    return stringWidths[1];
            }
            else if (num < 1000)
            {
                if (slimsCt == 1)
                    return slimStringWidths[2];
                else if (slimsCt == 2)
                    return doubleSlimStringWidths[2];
                else
                    return stringWidths[2];
            }
            else if (num < 10000)
            {
                if (slimsCt == 1)
                    return slimStringWidths[2];
                else if (slimsCt == 2)
                    return doubleSlimStringWidths[2];
                else
                    return stringWidths[3];
            }
            else
                return stringWidths[4];
        }

        public override void Process(float time)
        {
            if (gui == null)
                return;
            base.Process(time);

            Matrix view = SpaceScene.spaceScene.CameraData.View;
            float maxDist = 45;
            float dist2 = maxDist * maxDist;
            Color color = new Color(PersistentData.instance.UIColor, 180);

            rendered.Clear();
            int panelIndex = 0;
            foreach (RadarModule module in ShortRangeRadarScene.List)
            {
                Matrix world = module.Owner.World;
                Vector3 pos = Vector3.Transform(world.Translation, view);

                // The point is in view space, so this is the squared distance to the camera;
                // anything within 45 units gets no blip.
                float d2 = pos.LengthSquared();
                if (d2 < dist2)
                    continue;
                bool backwards = SpaceShipInputModule.LookingBackwards;
                // View space looks along negative Z, so looking forward keeps only negative Z and
                // looking backwards keeps only positive Z.
                if ((backwards && pos.Z <= 0) || (!backwards && pos.Z >= 0))
                    continue;
                
                Viewport vp = Device.instance.GraphicsDevice.Viewport;

                pos = vp.Project(module.Owner.World.Translation, SpaceScene.spaceScene.CameraData.Projection, SpaceScene.spaceScene.CameraData.View, Matrix.Identity);

                if(pos.X < 0 || pos.X >= Device.instance.Width)
                    continue;
                if (pos.Y < 0 || pos.Y >= Device.instance.Height)
                    continue;

                // Panels are created on demand and kept, so the pool grows to the most blips seen
                // in one frame.
                if (panelIndex >= hudPanels.Count)
                {
                    Gui.Panel panel2 = new Gui.Panel();
                    panel2.texture = "hud/longblip";
                    panel2.size = Device.instance.GetSquareSize(0.03f);
                    hudPanels.Add(panel2);
                    gui.AddPanel(panel2);
                }

                if (backwards)
                    pos.Y = Device.instance.Height - pos.Y;


                if (!TooCloseToExisting(pos))
                {
                    rendered.Add(pos);

                    float dist = (float)Math.Sqrt(d2);
                    // Capped so the label never exceeds three digits.
                    if (dist > 999)
                        dist = 999;
                    string txt = ((int)dist).ToString();
                    float w2 = StringWidth((int)dist, txt);

                    TextList.Entry e = SceneText.AddText(txt, new Vector2(pos.X - w2, pos.Y + 6), color);
                    e.fontType = Text.EFontType.eMilitary;
                }

                // Panel size is a screen fraction, so it is scaled to pixels to center the panel,
                // then the position is divided back into 0–1 screen coordinates.
                pos.X -= hudPanels[panelIndex].size.X * 0.5f * Device.instance.Width;
                pos.Y -= hudPanels[panelIndex].size.Y * 0.5f * Device.instance.Height;

                hudPanels[panelIndex].position = new Vector2(pos.X / Device.instance.Width, pos.Y / Device.instance.Height);
                hudPanels[panelIndex].active = true;
                hudPanels[panelIndex].color = module.Color;
                ++panelIndex;
            }

            // Panels 0 to panelIndex-1 were just activated in order, so last frame's active run
            // ends at the first inactive panel.
            for (int i = panelIndex; i < hudPanels.Count; ++i)
            {
                if (hudPanels[i].active == false)
                    break;
                hudPanels[i].active = false;
            }
        }

        public override void Render(GraphicsDevice device)
        {
            if (SpaceShipInputModule.drawGui == false)
                return;

            if(MapScene.activeMapScene != null)
                return;

            base.Render(device);
            gui.Render(device);
        }
    }
}
