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
        private List<int> currentlyTracked = new List<int>(16);
        public const float MaxRange = 200f;
        private static List<RadarModule> list = new List<RadarModule>(16);
        private Gui gui = new Gui();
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
            if (SpaceShipInputModule.drawGui)
            {
                if (MapScene.activeMapScene == null)
                {
                    base.Render(graphics);
                    Matrix view = base.CameraData.View;
                    Matrix target = base.CameraData.View;
                    target.Translation *= 0.01f;
                    float aspectRatio = Device.instance.AspectRatio;
                    base.CameraData.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), aspectRatio, 0.1f, 100f);
                    base.CameraData.View = Matrix.CreateLookAt(this.pos, this.look, Vector3.Up);
                    MeshRenderer.drawModel(graphics, this.plane, base.CameraData, Matrix.Identity, false, true, null);
                    this.gui.RemoveAllPanels();
                    int height = Device.instance.Height;
                    int width = Device.instance.Width;
                    Color uIColor = PersistentData.instance.UIColor;
                    Gui.Panel panel = null;
                    bool flag = false;
                    foreach (RadarModule module in list)
                    {
                        Vector3 vector5 = Vector3.Transform(module.Owner.World.Translation, view);
                        float num5 = vector5.Length();
                        if (num5 > 200f)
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
                                flag = true;
                                if (!PersistentData.instance.DoneHint(PersistentData.EHint.EDock) && (PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp) && (module.Color == Color.White)))
                                {
                                    this.showDockHint = true;
                                    PersistentData.instance.SetHint(PersistentData.EHint.EDock);
                                }
                            }
                            num5 /= 200f;
                            num5 *= 100f;
                            num5 = (float)Math.Log10((double)(num5 + 1f));
                            num5 /= 2f;
                            vector5.Normalize();
                            vector5 *= num5 * 0.5f;
                            float y = vector5.Y;
                            Viewport viewport = graphics.Viewport;
                            Vector3 vector = viewport.Project(vector5, base.CameraData.Projection, base.CameraData.View, Matrix.Identity);
                            Vector3 position = vector5;
                            position.Y -= y;
                            position = graphics.Viewport.Project(position, base.CameraData.Projection, base.CameraData.View, Matrix.Identity);
                            float f = position.Y - vector.Y;
                            float num8 = Math.Abs(f);
                            if (num8 >= 2f)
                            {
                                Vector3 vector7 = vector;
                                vector7.Y = vector.Y + (f * 0.5f);
                                panel = new Gui.Panel();
                                panel.size = new Vector2(6f, num8);
                                panel.position.X = vector7.X - (panel.size.X * 0.5f);
                                panel.position.Y = vector7.Y - (panel.size.Y * 0.5f);
                                panel.texture = "radarstick";
                                panel.color = uIColor;
                                panel.absolute = true;
                                this.gui.AddPanel(panel);
                            }
                            panel = new Gui.Panel();
                            panel.size = Vector2.One * 10f;
                            panel.position.X = vector.X - (panel.size.X * 0.5f);
                            panel.position.Y = vector.Y - (panel.size.Y * 0.5f);
                            panel.texture = module.Texture;
                            panel.color = module.Color;
                            panel.absolute = true;
                            this.gui.AddPanel(panel);
                            if (module.isAttackingMe())
                            {
                                panel = new Gui.Panel();
                                panel.size = Vector2.One * 4f;
                                panel.position.X = vector.X - (panel.size.X * 0.5f);
                                panel.position.Y = vector.Y - (panel.size.Y * 0.5f);
                                panel.texture = module.Texture;
                                panel.color = Color.Red;
                                panel.absolute = true;
                                this.gui.AddPanel(panel);
                            }
                        }
                    }
                    if (flag && (this.pingTimeout <= 0f))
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
