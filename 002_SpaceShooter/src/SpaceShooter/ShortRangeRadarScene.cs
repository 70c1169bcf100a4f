/*
 * Draws the short-range radar: a 3D radar base model seen through its own fixed camera, with one
 * blip for each radar module whose owner is within 200 units of the game camera. The static module
 * list is the shared input. Each frame, Render rebuilds the GUI panels from that list, tracks
 * which owner ids have newly come into range, plays a ping for new contacts and may flag a
 * one-time docking hint. Process then shows that hint once the scene's first second has passed.
 */
namespace SpaceShooter
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using MyFramework;
    using static MyFramework.MeshesModule;
    using System;
    using System.Collections.Generic;

    internal class ShortRangeRadarScene : Scene
    {
        /// <summary>
        /// Owner ids currently inside MaxRange; a module whose id is not in this list when it comes
        /// within range counts as a new contact.
        /// </summary>
        private List<int> currentlyTracked = new List<int>(16);
        public const float MaxRange = 200f;
        /// <summary>
        /// Static and exposed through List, so it is shared by every instance of the scene and
        /// emptied by Deinit.
        /// </summary>
        private static List<RadarModule> list = new List<RadarModule>(16);
        private Gui gui = new Gui();
        /// <summary>
        /// Counts down from one second after creation; the dock hint waits until it drops below
        /// zero.
        /// </summary>
        private float initTimeout = 1f;
        private Vector3 look = new Vector3(0f, 0.912f, 0f);
        private MyFramework.MeshesModule.ModelContainer plane;
        private Vector3 pos = new Vector3(0f, 1.5f, 3f);
        private float pingTimeout;
        private bool showDockHint;

        public ShortRangeRadarScene(CameraData data)
        {
            this.cameraData = data;
        }

        public override void Deinit()
        {
            base.Deinit();
            list.Clear();
            this.gui.Deinit();
            this.gui = null;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            // Scene.activeScene points at this scene only while the Gui and the radar model are
            // set up, and is cleared again at the end.
            Scene.activeScene = this;
            this.gui.Init(device);
            Textures.instance.addTexture("white");
            this.plane = new MyFramework.MeshesModule.ModelContainer();
            this.plane.createModel("radarbase");
            this.plane.boneColors[0] = PersistentData.instance.UIColor.ToVector3();
            this.plane.lits[0] = false;
            this.plane.initEffects();
            Scene.activeScene = null;
        }

        public override void Process(float time)
        {
            base.Process(time);
            if (this.pingTimeout > 0f)
            {
                this.pingTimeout -= time;
            }
            if (this.initTimeout > 0f)
            {
                this.initTimeout -= time;
            }
            if (this.showDockHint)
            {
                // Render may set the hint flag at any time, but the hints are queued only once
                // initTimeout is below zero, and only once, because the flag is cleared here.
                if (this.initTimeout < 0f)
                {
                    this.showDockHint = false;
                    TimedHint next = new TimedHint("Hint\nObjects show up as blips on both long range (left) and short range radars (center).\n\nTo point towards a specific ship, maneuver your vessel until their radar blip is directly 'up' from the center of the radar, showing as a single dot without any lines.\n\nIf their radar dot is below the radar center, they are behind you!\n\nShips showing on the long range radar will also show as a triangle on your HUD", 1f);
                    next.Next = new TimedHint("Hint\nThe Dock's entrance is always facing towards the local planet.\n\nLargeLaser Hint:\nThe easiest way to enter the Dock is to line it up with the planet, fly past it, do a 180, then fly straight into the auto-docking mechanism!", 2f);
                    Scene.AddScene(next, Device.instance.GraphicsDevice);
                }
            }
        }

        public override void Render(GraphicsDevice graphics)
        {
            // Nothing is drawn while the GUI is hidden or a map scene is open, and contacts are
            // not tracked during that time either.
            if (SpaceShipInputModule.drawGui)
            {
                if (MapScene.activeMapScene == null)
                {
                    base.Render(graphics);
                    // The game camera's view is saved before CameraData is switched to the radar
                    // camera; blip positions are taken relative to this saved view.
                    Matrix view = base.CameraData.View;
                    Matrix target = base.CameraData.View;
                    target.Translation *= 0.01f;
                    float aspectRatio = Device.instance.AspectRatio;
                    base.CameraData.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), aspectRatio, 0.1f, 100f);
                    base.CameraData.View = Matrix.CreateLookAt(this.pos, this.look, Vector3.Up);
                    MeshRenderer.drawModel(graphics, this.plane, base.CameraData, Matrix.Identity, false, true, null);
                    this.gui.RemoveAllPanels();
                    Color uiColor = PersistentData.instance.UIColor;
                    Gui.Panel panel = null;
                    bool newContact = false;
                    foreach (RadarModule module in list)
                    {
                        // Moves the owner's world position into the game camera's view space, so
                        // its length is the distance from the camera and its direction is relative
                        // to where the camera faces.
                        Vector3 relativePos = Vector3.Transform(module.Owner.World.Translation, view);
                        float distance = relativePos.Length();
                        if (distance > MaxRange)
                        {
                            if (this.currentlyTracked.Contains(module.Owner.Id))
                            {
                                this.currentlyTracked.Remove(module.Owner.Id);
                            }
                        }
                        else
                        {
                            if (!this.currentlyTracked.Contains(module.Owner.Id))
                            {
                                this.currentlyTracked.Add(module.Owner.Id);
                                newContact = true;
                                // The dock hint is raised once, for the first white contact that
                                // comes into range after the first-warp hint is done but before
                                // the dock hint has been recorded.
                                if (!PersistentData.instance.DoneHint(PersistentData.EHint.EDock) && (PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp) && (module.Color == Color.White)))
                                {
                                    this.showDockHint = true;
                                    PersistentData.instance.SetHint(PersistentData.EHint.EDock);
                                }
                            }
                            // Logarithmic scaling spreads out close contacts. A contact at 200
                            // units becomes 100, log10(101) is about 2.0, halving gives about 1.0,
                            // and the later factor of 0.5 makes a radius of about 0.5. A contact
                            // at 20 units gives log10(11) / 2 × 0.5, about 0.26, which is more
                            // than half that radius for a tenth of the distance.
                            distance /= MaxRange;
                            distance *= 100f;
                            distance = (float)Math.Log10(distance + 1f);
                            distance /= 2f;
                            relativePos.Normalize();
                            relativePos *= distance * 0.5f;
                            float y = relativePos.Y;
                            Viewport viewport = graphics.Viewport;
                            Vector3 blipPos = viewport.Project(relativePos, base.CameraData.Projection, base.CameraData.View, Matrix.Identity);
                            // The base point is the blip dropped onto the radar plane with Y
                            // zeroed, and the stick joins the two on screen to show height above
                            // or below that plane.
                            Vector3 basePos = relativePos;
                            basePos.Y -= y;
                            basePos = graphics.Viewport.Project(basePos, base.CameraData.Projection, base.CameraData.View, Matrix.Identity);
                            float stickOffset = basePos.Y - blipPos.Y;
                            float stickLength = Math.Abs(stickOffset);
                            // Sticks shorter than two pixels are skipped, leaving a single dot for
                            // contacts level with the camera.
                            if (stickLength >= 2f)
                            {
                                Vector3 stickCentre = blipPos;
                                stickCentre.Y = blipPos.Y + (stickOffset * 0.5f);
                                panel = new Gui.Panel();
                                panel.size = new Vector2(6f, stickLength);
                                panel.position.X = stickCentre.X - (panel.size.X * 0.5f);
                                panel.position.Y = stickCentre.Y - (panel.size.Y * 0.5f);
                                panel.texture = "radarstick";
                                panel.color = uiColor;
                                panel.absolute = true;
                                this.gui.AddPanel(panel);
                            }
                            panel = new Gui.Panel();
                            panel.size = Vector2.One * 10f;
                            panel.position.X = blipPos.X - (panel.size.X * 0.5f);
                            panel.position.Y = blipPos.Y - (panel.size.Y * 0.5f);
                            panel.texture = module.Texture;
                            panel.color = module.Color;
                            panel.absolute = true;
                            this.gui.AddPanel(panel);
                            // Contacts attacking the player get a smaller red marker drawn over
                            // their blip.
                            if (module.isAttackingMe())
                            {
                                panel = new Gui.Panel();
                                panel.size = Vector2.One * 4f;
                                panel.position.X = blipPos.X - (panel.size.X * 0.5f);
                                panel.position.Y = blipPos.Y - (panel.size.Y * 0.5f);
                                panel.texture = module.Texture;
                                panel.color = Color.Red;
                                panel.absolute = true;
                                this.gui.AddPanel(panel);
                            }
                        }
                    }
                    // Pings at most once per 0.2 seconds, however many contacts appear.
                    if (newContact && (this.pingTimeout <= 0f))
                    {
                        Audio.instance.Play("ui36");
                        this.pingTimeout = 0.2f;
                    }
                    this.gui.Render(graphics);
                }
            }
        }

        public static List<RadarModule> List
        {
            get
            {
                return list;
            }
        }
    }
}
