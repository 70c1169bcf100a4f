/*
 * Shows a docking reticle and label while the player's ship is close to the active dock, facing it
 * and lined up with it. Init builds a centred panel and works out centred pixel positions for the
 * three labels. On each tick, Process checks distance, heading and where the ship's forward ray
 * meets the dock plane. It then tints the panel, queues the labels and sets the static Active
 * flag. Render draws only when GUI drawing is on and no map scene is open.
 */
using System;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class DockingHUD : TextScene
    {
        /// <summary>
        /// Static, so it reflects the latest Process call. Every path that does not show the
        /// reticle sets it back to false.
        /// </summary>
        public static bool Active = false;

        /// <summary>
        /// Distance limit in world units. Process compares squared lengths, so this value is
        /// squared instead of taking a square root.
        /// </summary>
        private float minDistance = 5.0f;
        
        private Gui gui;
        private Gui.Panel mainPanel;

        /// <summary>
        /// Index 0 is the header shown whenever the reticle is visible. Index 1 is shown when fully
        /// aligned, and index 2 otherwise.
        /// </summary>
        private string[] texts = new string[] { "Docking", "Aligned", "Adjust" };

        private Vector2[] textPositions = new Vector2[] { Vector2.Zero, Vector2.Zero, Vector2.Zero };

        private Color positive;
        private Color negative;

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            positive = new Color(PersistentData.instance.UIColor, 140);
            // The negative tint lies 90% of the way from the UI colour to red and uses the same
            // 140 alpha.
            negative = new Color(Color.Lerp(PersistentData.instance.UIColor, Color.Red, 0.9f), 140);

            this.gui = new Gui();
            this.gui.Init(device);

            this.mainPanel = new Gui.Panel();
            this.mainPanel.size = Device.instance.GetSquareSize(0.18f);
            this.mainPanel.position = new Vector2(0.5f - this.mainPanel.size.X * 0.5f, 0.5f - this.mainPanel.size.Y * 0.5f);
            this.mainPanel.texture = "hud/docking";
            this.mainPanel.color = new Color(PersistentData.instance.UIColor, 100);

            this.gui.AddPanel(this.mainPanel);

            // Each label is centred by subtracting half its military-font width from the screen
            // centre. Label 0 sits 5 pixels below the panel's top edge. Labels 1 and 2 share the
            // bottom-edge spot because only one of them is drawn at a time.
            float x = Text.instance.getDimensions(texts[0], Text.EFontType.eMilitary).X * 0.5f;
            Vector2 v = new Vector2(0.5f, this.mainPanel.position.Y);
            v = Device.instance.ConvertToScreenCoords(v);
            v.X -= x;
            v.Y += 5;
            this.textPositions[0] = v;

            x = Text.instance.getDimensions(texts[1], Text.EFontType.eMilitary).X * 0.5f;
            v = new Vector2(0.5f, this.mainPanel.position.Y + this.mainPanel.size.Y);
            v = Device.instance.ConvertToScreenCoords(v);
            v.X -= x;
            this.textPositions[1] = v;

            x = Text.instance.getDimensions(texts[2], Text.EFontType.eMilitary).X * 0.5f;
            v = new Vector2(0.5f, this.mainPanel.position.Y + this.mainPanel.size.Y);
            v = Device.instance.ConvertToScreenCoords(v);
            v.X -= x;
            this.textPositions[2] = v;
        }

        public override void Deinit()
        {
            base.Deinit();

            this.gui.Deinit();
            this.gui = null;
        }

        public override void Process(float time)
        {
            base.Process(time);

            if (DockModule.instance == null)
            {
                Active = false;
                this.mainPanel.active = false;
                return;
            }

            ModuleObject obj = DockModule.instance.Owner;
            Matrix dockPos = DockModule.instance.GetDockPosition();

            Vector3 trans = dockPos.Translation;
            trans -= MainShip.instance.World.Translation;

            float dist = trans.LengthSquared();

            // After normalising, the dot product with the ship's forward vector is the cosine of
            // the angle to the dock. The 0.9 threshold means within about 26 degrees.
            trans.Normalize();

            float dot = Vector3.Dot(trans, MainShip.instance.World.Forward);

            if (dot > 0.9f)
            {
                float min = this.minDistance * this.minDistance;

                if (dist < min)
                {
                    // Starts red and switches to positive only if the tighter alignment test below
                    // passes.
                    this.mainPanel.color = negative;

                    Ray ray = new Ray();
                    ray.Position = MainShip.instance.World.Translation;
                    ray.Direction = MainShip.instance.World.Forward;

                    // A plane through the dock point spanned by its Up and Right axes, so the
                    // ship's forward ray hits it where the ship would meet the dock face.
                    Plane p = new Plane(dockPos.Translation,
                                        dockPos.Translation + dockPos.Up,
                                        dockPos.Translation + dockPos.Right);

                    float? intersects = ray.Intersects(p);

                    if (intersects.HasValue)
                    {
                        Vector3 v = MainShip.instance.World.Forward;
                        // Hit point = ship position + forward * hit distance, then made relative
                        // to the dock point.
                        v *= (float)intersects;
                        v += MainShip.instance.World.Translation;
                        v -= dockPos.Translation;

                        // The reticle shows when the world X and Y components of the offset are
                        // both within 1 unit. For example, (0.5, -0.8) passes and (1.2, 0) does
                        // not.
                        float x = Math.Abs(v.X);
                        float y = Math.Abs(v.Y);

                        if (x <= 1.0f &&
                            y <= 1.0f)
                        {
                            this.mainPanel.active = true;

                            TextList.Entry e = this.SceneText.AddText(this.texts[0], this.textPositions[0], positive);
                            e.fontType = Text.EFontType.eMilitary;

                            int index = 2;

                            // Within 0.2 on both axes, the ship must also face roughly opposite
                            // the dock owner's forward (dot below -0.8). Only then does it count
                            // as aligned and switch the tint to positive.
                            if (x <= 0.2f && y <= 0.2f)
                            {
                                dot = Vector3.Dot(obj.World.Forward, MainShip.instance.World.Forward);

                                if (dot < -0.8f)
                                {
                                    index = 1;
                                    this.mainPanel.color = positive;
                                }
                            }

                            // Uses the panel colour, so "Adjust" appears red and "Aligned" appears
                            // in the positive tint.
                            e = this.SceneText.AddText(this.texts[index], this.textPositions[index], this.mainPanel.color);
                            e.fontType = Text.EFontType.eMilitary;

                            Active = true;
                            return;
                        }
                    }
                }
            }

            // Reached whenever a distance, heading or offset test fails.
            Active = false;
            this.mainPanel.active = false;
        }

        /// <summary>
        /// When GUI drawing is off or a map is open, both the queued text and the panel are
        /// suppressed.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            if (!SpaceShipInputModule.drawGui)
            {
                return;
            }

            if (MapScene.activeMapScene != null)
            {
                return;
            }

            base.Render(device);

            this.gui.Render(device);
        }
    }
}
