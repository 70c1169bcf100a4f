/*
 * Draws the in-flight cockpit HUD as Gui panels placed in normalised screen coordinates. It shows
 * speed, thrust and fuel bars with animated limit markers, a crosshair, pulsing markers on the
 * first ship and mine targets, and shield and per-section health overlays. Init builds the fixed
 * cockpit panels through createPanels and then the bars, which go into activePanels so they can be
 * hidden together. Process refreshes the panels each frame from SpaceShipInputModule, MainShip and
 * PersistentData. Render places the target markers and draws the gui only when shouldRender allows
 * it. The static instance is set in Init and cleared in Deinit.
 */
using System;
using MyFramework;
using static MyFramework.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using System.Collections.Generic;

namespace SpaceShooter
{
    class SpaceShipHUDScene : Scene
    {
        static public SpaceShipHUDScene instance;
        private Gui gui = new Gui();
        /// <summary>
        /// Starts true so the first Process colours the health panels; after that they are
        /// recoloured only when Dirty is set again.
        /// </summary>
        private bool dirty = true;
        private Panel speedPanel;
        private Panel speedSeperator;
        /// <summary>
        /// Seconds left in the one-second intro animation that slides the bar limit markers into
        /// place; Launch restarts it.
        /// </summary>
        private float seperatorTimeout = 1.0f;
        private Rectangle speedRect;
        private Panel thrustPanel;
        private Panel thrustSeperator;
        private Rectangle thrustRect;
        private Panel fuelPanel;
        private Panel fuelSeperator;
        private Panel fuelBorder;
        private Panel shipTargetPanel;
        private Panel mineTargetPanel;
        private Panel xhairPanel;
        private Rectangle fuelRect;

        /// <summary>
        /// Holds the crosshair and every bar panel made in Init: these are shown or hidden together
        /// by reverse-looking, and re-added to the gui by Reset.
        /// </summary>
        List<Panel> activePanels = new List<Panel>(12);
        /// <summary>
        /// Phase of the mine marker pulse; Process advances it by 4 per second, and it is zeroed
        /// whenever the marker reappears.
        /// </summary>
        private float mineTargetAngle = 0.0f;
        private float fuelLastAmount = 0.0f;
        /// <summary>
        /// When fuel runs out the border flashes red for 1 second (fuelFlashTime), then waits 6
        /// seconds (fuelFlashTimeout), then repeats while fuel stays empty.
        /// </summary>
        private float fuelFlashTimeout = 0.0f;
        private float fuelFlashTime = 0.0f;
        /// <summary>
        /// Seconds until the shield alarm may play again while the shield is empty.
        /// </summary>
        private float alarmTimeout = 0.0f;
        /// <summary>
        /// Set to 1 by Hit, then counted down in updateUI to fade the body panel from red back to
        /// the UI colour.
        /// </summary>
        private float flash = 0.0f;
        /// <summary>
        /// One texture per health section; the index of each entry is also the index into
        /// PersistentData.Healths used when colouring.
        /// </summary>
        private string[] healthTextures = { "ui/l","ui/r","ui/b","ui/fl","ui/fr","ui/cl","ui/cr","ui/c" };
        Panel[] healthPanels = new Panel[8];
        private Panel bodyPanel;
        private Panel shieldPanel;

        public SpaceShipHUDScene(CameraData data)
        {
            cameraData = data;
        }

        public void Launch()
        {
            setXHair();
            seperatorTimeout = 1.0f;
        }

        public bool Dirty
        {
            set { dirty = value; }
        }

        /// <summary>
        /// Any assigned value, true or false, starts a full one-second red flash; the value itself
        /// is ignored.
        /// </summary>
        public bool Hit
        {
            set { flash = 1.0f; }
        }

        /// <summary>
        /// Styles the crosshair and ship-target marker for the current disguise. It writes to
        /// panels made by createPanels, so it must run after them. The crosshair is centred at 0.5
        /// minus half its size, e.g. a width of 0.1 gives x = 0.45.
        /// </summary>
        void setXHair()
        {
            if (PersistentData.instance.Disguise == PersistentData.EDisguise.EAlien)
            {
                xhairPanel.size = Device.instance.GetSquareSize(0.3f);
                xhairPanel.position = new Vector2(  
                    0.5f - xhairPanel.size.X * 0.5f,
                    0.5f - xhairPanel.size.Y * 0.5f);
                xhairPanel.texture = "hud/xhair_a";
                xhairPanel.color = new Color(Color.Yellow, 150);

                shipTargetPanel.size = Device.instance.GetSquareSize(0.075f);
                shipTargetPanel.texture = "target_a";
                shipTargetPanel.color = new Color(Color.Yellow, 100);
            }
            else if (PersistentData.instance.Disguise == PersistentData.EDisguise.EPirate)
            {
                xhairPanel.size = Device.instance.GetSquareSize(0.3f);
                xhairPanel.position = new Vector2(
                    0.5f - xhairPanel.size.X * 0.5f,
                    0.5f - xhairPanel.size.Y * 0.5f);
                xhairPanel.texture = "hud/xhair_p";
                xhairPanel.color = new Color(Color.Orange, 150);

                // Here the marker's height is fixed at 0.1 and only its width is scaled by
                // WidthMultiplier, unlike the square alien marker.
                shipTargetPanel.size.X = 0.05f * Device.instance.WidthMultiplier;
                shipTargetPanel.size.Y = 0.1f;
                shipTargetPanel.texture = "target";
                shipTargetPanel.color = new Color(Color.Orange, 150);
            }
            else
            {
                xhairPanel.size = Device.instance.GetSquareSize(0.15f);
                xhairPanel.position = new Vector2(
                    0.5f - xhairPanel.size.X * 0.5f,
                    0.5f - xhairPanel.size.Y * 0.5f);
                xhairPanel.texture = "hud/xhair";
                xhairPanel.color = new Color(PersistentData.instance.UIColor, 100);

                shipTargetPanel.size.X = 0.05f * Device.instance.WidthMultiplier;
                shipTargetPanel.size.Y = 0.1f;
                shipTargetPanel.texture = "target";
                shipTargetPanel.color = new Color(PersistentData.instance.UIColor, 150);


            }
        }

        /// <summary>
        /// Clears the gui and rebuilds the panels that Reset must recreate: the two cockpit halves,
        /// crosshair, target markers, body, shield and the eight health panels. Of these, only the
        /// crosshair joins activePanels.
        /// </summary>
        void createPanels(GraphicsDevice device)
        {
            Panel pane;

            gui.RemoveAllPanels();

            int w = Device.instance.Width;
            // Lifts both cockpit halves by 0.04, so their tops sit at 0.74 and, with a height of
            // 0.22, they end at 0.96.
            float uiOffset = -0.02f*2;
            

            pane = new Panel();
            pane.size = new Vector2(0.315f * Device.instance.WidthMultiplier, 0.22f);
            // The left half's right edge is at 0.5 and the right half starts there, so the two
            // halves meet at screen centre.
            pane.position = new Vector2(0.5f - pane.size.X, 0.78f + uiOffset);
            pane.texture = "uileftpanel";
            pane.color = PersistentData.instance.LightUiColor;
            gui.AddPanel(pane);

            pane = new Panel();
            pane.size = new Vector2(0.315f * Device.instance.WidthMultiplier, 0.22f);
            pane.position = new Vector2(0.5f, 0.78f + uiOffset);
            pane.texture = "uirightpanel";
            pane.color = PersistentData.instance.LightUiColor;
            gui.AddPanel(pane);


            xhairPanel = new Panel();
            gui.AddPanel(xhairPanel);
            activePanels.Add(xhairPanel);

            shipTargetPanel = new Panel();
            // Both target markers start hidden; renderShipTargets and renderMineTargets turn them
            // on only while a target exists.
            shipTargetPanel.active = false;
            gui.AddPanel(shipTargetPanel);

            mineTargetPanel = new Panel();
            mineTargetPanel.size = Device.instance.GetSquareSize(0.08f);
            mineTargetPanel.texture = "target02";
            mineTargetPanel.color = new Color(Color.Red, 100);
            mineTargetPanel.active = false;
            gui.AddPanel(mineTargetPanel);

            float healthWidth = 0.96f;
            bodyPanel = new Panel();
            bodyPanel.size = Device.instance.GetSquareSize(0.1254f);
            bodyPanel.size.X *= healthWidth;
            // Shield shares the body's rectangle and is added after it.
            bodyPanel.position = new Vector2(0.5f + 0.1537f * Device.instance.WidthMultiplier, 0.811f);
            bodyPanel.texture = "ui/body";
            bodyPanel.color = new Color(PersistentData.instance.UIColor, 110);
            gui.AddPanel(bodyPanel);

            shieldPanel = new Panel();
            shieldPanel.size = Device.instance.GetSquareSize(0.1254f);
            shieldPanel.size.X *= healthWidth;
            shieldPanel.position = new Vector2(0.5f + 0.1537f * Device.instance.WidthMultiplier, 0.811f);
            shieldPanel.texture = "ui/shield";
            shieldPanel.color = new Color(PersistentData.instance.UIColor, 100);
            gui.AddPanel(shieldPanel);

            int count = 0;
            foreach ( string n in healthTextures)
            {

                pane = new Panel();
                pane.size = Device.instance.GetSquareSize(0.12f);
                pane.size.X *= healthWidth;
                // The health panels are 0.12 squares (body and shield are 0.1254) and start 0.0025
                // further right. They fill healthPanels in healthTextures order.
                pane.position = new Vector2(0.5025f + 0.1537f * Device.instance.WidthMultiplier, 0.811f);
                pane.texture = n;
                pane.color = new Color(PersistentData.instance.UIColor, 100);
                healthPanels[count++] = pane;
                gui.AddPanel(pane);
            }

        }

        /// <summary>
        /// Rebuilds the HUD after a device reset. The stale crosshair is dropped from activePanels
        /// first, because createPanels clears the gui and adds a fresh crosshair to that list. The
        /// surviving bar panels are then re-added, and setXHair styles the new crosshair last.
        /// </summary>
        public override void Reset(GraphicsDevice device)
        {
            base.Reset(device);
            activePanels.Remove(xhairPanel);    // createPanels adds the new one; the bars built in Init are added again
            createPanels(device);
            foreach (Panel pan in activePanels)
                if (pan != xhairPanel)
                    gui.AddPanel(pan);
            setXHair();
        }

        /// <summary>
        /// instance is set before anything else, gui.Init runs before any panels are added, and
        /// createPanels must come before setXHair, which Launch calls at the end.
        /// </summary>
        public override void Init(GraphicsDevice device)
        {
            instance = this;
            base.Init(device);

            gui.Init(device);
            createPanels(device);
           
            Panel pane;

            pane = new Panel();
            pane.position = new Vector2(0.4f, 0.6f);
            pane.size = new Vector2(0.04f, 0.2f);
            pane.texture = "hud/speedborder";
            pane.color = new Color(PersistentData.instance.UIColor, 100);
            // A rotation of Pi turns the border half a turn, matching its fill panel at the same
            // position and size.
            pane.angle = MathHelper.Pi;
            gui.AddPanel(pane);
            activePanels.Add(pane);

            speedSeperator = new Panel();
            speedSeperator.size = new Vector2(0.024f, 0.01f);
            speedSeperator.texture = "hud/seperator";
            speedSeperator.color = new Color(PersistentData.instance.UIColor, 100);
            gui.AddPanel(speedSeperator);
            activePanels.Add(speedSeperator);

            // Source rectangle of the 128x256 texture region; updateUI shortens its Height so the
            // fill shows only the current fraction.
            speedRect = new Rectangle(0, 0, 128, 256);
            speedPanel = new Panel();
            speedPanel.position = new Vector2(0.4f, 0.6f);
            speedPanel.size = new Vector2(0.04f, 0.2f);
            speedPanel.texture = "hud/speed";
            speedPanel.color = new Color(PersistentData.instance.UIColor, 80);
            speedPanel.source = speedRect;
            speedPanel.angle = MathHelper.Pi;
            gui.AddPanel(speedPanel);
            activePanels.Add(speedPanel);

            pane = new Panel();
            pane.position = new Vector2(0.64f, 0.6f);
            pane.size = new Vector2(0.04f, 0.2f);
            pane.texture = "hud/thrustborder";
            pane.color = new Color(PersistentData.instance.UIColor, 100);
            pane.angle = MathHelper.Pi;
            gui.AddPanel(pane);
            activePanels.Add(pane);
            
            thrustSeperator = new Panel();
            thrustSeperator.size = new Vector2(0.024f, 0.01f);
            thrustSeperator.texture = "hud/seperator";
            thrustSeperator.color = new Color(PersistentData.instance.UIColor, 100);
            gui.AddPanel(thrustSeperator);
            activePanels.Add(thrustSeperator);

            thrustRect = new Rectangle(0, 0, 128, 256);
            thrustPanel = new Panel();
            thrustPanel.position = new Vector2(0.64f, 0.6f);
            thrustPanel.size = new Vector2(0.04f, 0.2f);
            thrustPanel.texture = "hud/thrust";
            thrustPanel.color = new Color(PersistentData.instance.UIColor, 80);
            thrustPanel.source = speedRect;
            thrustPanel.angle = MathHelper.Pi;
            gui.AddPanel(thrustPanel);
            activePanels.Add(thrustPanel);

            // fuel stuff

            fuelBorder = new Panel();
            // The fuel gauge is a half-size bar (0.02 by 0.1) reusing the thrust textures.
            fuelBorder.position = new Vector2(0.65f, 0.6f);
            fuelBorder.size = new Vector2(0.02f, 0.1f);
            fuelBorder.texture = "hud/thrustborder";
            fuelBorder.color = new Color(PersistentData.instance.UIColor, 100);
            fuelBorder.angle = MathHelper.Pi;
            gui.AddPanel(fuelBorder);
            activePanels.Add(fuelBorder);

            fuelSeperator = new Panel();
            fuelSeperator.size = new Vector2(0.0115f, 0.008f);
            fuelSeperator.texture = "hud/seperator";
            fuelSeperator.color = new Color(PersistentData.instance.UIColor, 100);
            gui.AddPanel(fuelSeperator);
            activePanels.Add(fuelSeperator);

            fuelRect = new Rectangle(0, 0, 128, 256);
            fuelPanel = new Panel();
            fuelPanel.position = new Vector2(0.65f, 0.6f);
            fuelPanel.size = new Vector2(0.02f, 0.1f);
            fuelPanel.texture = "hud/thrust";
            fuelPanel.color = new Color(PersistentData.instance.UIColor, 80);
            fuelPanel.source = speedRect;
            fuelPanel.angle = MathHelper.Pi;
            gui.AddPanel(fuelPanel);
            activePanels.Add(fuelPanel);

            Launch();
        }

        public override void Deinit()
        {
            instance = null;
            base.Deinit();

            gui.Deinit();

        }

        private void updatePane(Panel pane, float height, float yPos, float percent)
        {
            pane.size.Y = System.Math.Max(0.005f, height * percent);
            pane.position.Y = yPos - pane.size.Y;
        }

        /// <summary>
        /// Runs every frame from Process and updates the bar fills, limit markers, fuel flash,
        /// shield colour and alarm, hit flash and panel visibility.
        /// </summary>
        private void updateUI(float time)
        {
            float t = 1.0f;

            bool anim = false;
            // The intro animation advances only while the gui is drawn. t rises from 0 to 1 over
            // one second and is eased by sin(t*pi/2), e.g. halfway gives about 0.707. After the
            // animation, anim stays false, so the markers keep their final positions.
            if (shouldRender() && seperatorTimeout > 0.0f)
            {
                anim = true;
                seperatorTimeout -= time;
                if (seperatorTimeout < 0.0f)
                {
                    seperatorTimeout = 0.0f;
                }
                t = 1.0f - (seperatorTimeout / 1.0f);
                t = (float)System.Math.Sin(t * MathHelper.TwoPi * 0.25f);
            }

            float s = SpaceShipInputModule.instance.SpeedPercent;
            if (anim)
            {
                Vector2[] seps = new Vector2[] { new Vector2(0.374f,0.59f),new Vector2(0.364f,0.4f) };
                // Each marker slides from the bottom point towards the top point in proportion to
                // the current maximum, e.g. a TotalMaxSpeedPercent of 0.5 stops it halfway, at
                // about (0.369, 0.495).
                speedSeperator.position = Vector2.Lerp(seps[0], seps[1],t * SpaceShipInputModule.instance.TotalMaxSpeedPercent);
            }
            // Texture height and panel height are both scaled by the same fraction, so the fill is
            // cropped rather than stretched: s = 0.5 shows 128 texture rows in a panel 0.1 tall.
            speedRect.Height = (int)(256 * s);
            speedPanel.source = speedRect;
            speedPanel.size.Y = 0.2f * s;


            if (anim)
            {
                Vector2[] seps = new Vector2[] { new Vector2(0.603f, 0.59f), new Vector2(0.613f, 0.4f) };
                thrustSeperator.position = Vector2.Lerp(seps[0], seps[1], t * MainShip.instance.ThrustModule.TotalMaxThrustPercent);
            }
            // Thrust is shown as the raw speed fraction times the thrust fraction.
            float thrustAmount = SpaceShipInputModule.instance.RawSpeedPercent * SpaceShipInputModule.instance.ThrustPercent;
            thrustRect.Height = (int)(256 *  thrustAmount);
            thrustPanel.source = thrustRect;
            thrustPanel.size.Y = 0.2f * thrustAmount;

            if (anim)
            {
                Vector2[] seps = new Vector2[] { new Vector2(0.6307f,0.595f), new Vector2(0.6367f, 0.5f) };
                fuelSeperator.position = Vector2.Lerp(seps[0], seps[1], t * PersistentData.instance.TotalMaxFuelPercentage);
            }

            float pdf = PersistentData.instance.FuelPercentage;
            fuelRect.Height = (int)(256 * pdf);
            fuelPanel.source = fuelRect;
            fuelPanel.size.Y = 0.1f * pdf;

            // Any fuel cancels flashing and restores the border colour if a flash was running.
            // Fuel dropping from positive to zero starts a flash only on that transition frame.
            if(pdf > 0.0f)
            {
                if (fuelFlashTime > 0.0f)
                {
                    fuelBorder.color = new Color(PersistentData.instance.UIColor, 100);
                }
                fuelFlashTime = 0.0f;
                fuelFlashTimeout = 0.0f;
            }else if(fuelLastAmount > 0.0f && pdf<=0.0f)
            {
                fuelFlashTime = 1.0f;
            }
            fuelLastAmount = pdf;


            if(fuelFlashTime > 0.0f)
            {
                // fuelFlashTime runs from 1 down to 0, so the border starts fully red and fades to
                // the UI colour.
                Color c = Color.Lerp(PersistentData.instance.UIColor, Color.Red, fuelFlashTime / 1.0f);
                c.A = 100;
                fuelBorder.color = c;
            }

            // shield

            float shieldPercent = MainShip.instance.ShieldModule.Percent();
            // While the shield holds charge, its panel runs from red at 0 to the UI colour at 1
            // and the alarm is rearmed. When the shield is empty, the panel is hidden, the alarm
            // plays at once and then repeats about every 2 seconds.
            if (shieldPercent>0.0f)
            {
                alarmTimeout = 0.0f;
                shieldPanel.color = Color.Lerp(Color.Red, PersistentData.instance.UIColor, shieldPercent);
                shieldPanel.color.A = 120;
                shieldPanel.active = true;
            }
            else
            {
               shieldPanel.active = false;
                if(alarmTimeout>0.0f)
                {
                    alarmTimeout -= time;

                }else
                {
                    alarmTimeout = 2.0f; 
                    Audio.instance.Play("alarm");
                }
            }

            if (flash > 0.0f)
            {
                flash -= time;
                if (flash < 0.0f)
                {
                    flash = 0.0f;
                }
                bodyPanel.color = Color.Lerp(PersistentData.instance.UIColor, Color.Red, flash / 1.0f);
                bodyPanel.color.A = 110;
            }

            // Reverse-looking hides every panel in activePanels; otherwise they are shown, except
            // the crosshair while the docking HUD is active.
            bool activeGui = !Controls.instance.ReverseLooking();
            foreach (Panel pan in activePanels)
            {
                pan.active = activeGui;
            }
            if(activeGui && DockingHUD.Active)
            {
                xhairPanel.active = false;
            }

            // Drives the repeating flash: when a 1-second flash ends, the border is dimmed to
            // alpha 80 and a 6-second wait starts. When that wait runs out, the next flash begins.
            if (fuelFlashTimeout > 0.0f)
            {
                fuelFlashTimeout -= time;
                if(fuelFlashTimeout<0.0f)
                {
                    fuelFlashTime = 1.0f;
                }
            }else if (fuelFlashTime > 0.0f)
            {
                fuelFlashTime -= time;
                if(fuelFlashTime < 0.0f)
                {
                    fuelBorder.color = new Color(PersistentData.instance.UIColor, 80);
                    fuelFlashTimeout = 6.0f;
                }

            }

        }
        public override void Process(float time)
        {
            // Nothing updates while a docked scene exists, including base.Process.
            if (DockedScene.instance != null) return;

            base.Process(time);

            mineTargetAngle += 4.0f * time;

            updateUI(time);
            if (dirty)
            {
                dirty = false;
                // 37.5 counts as full health for one section: 37.5 gives the plain UI colour and
                // 18.75 gives halfway between red and the UI colour.
                float max = 37.5f;
                int count = 0;
                foreach( Panel pan in healthPanels)
                {

                    float percent = PersistentData.instance.Healths[count] / max;
                    pan.color = new Color(Color.Lerp(Color.Red, PersistentData.instance.UIColor, percent),130);
                    healthPanels[count++] = pan;
                }
            }
        }

        private Rectangle getRect(Vector2 pos,Vector2 size, int width, int height)
        {
            int x = (int)(pos.X * width);
            int y = (int)(pos.Y * height);
            int w = (int)(size.X * width);
            int h = (int)(size.Y * height);
            return new Rectangle(x,y,w,h);
        }

        /// <summary>
        /// Puts a marker on the first gathered ship target; reverse-looking or having no target
        /// hides it.
        /// </summary>
        private void renderShipTargets(GraphicsDevice device)
        {
            if (Controls.instance.ReverseLooking())
            {
                shipTargetPanel.active = false;
                return;
            }

            if (MainShip.instance.GatherTargetsModule!=null)
            {
                GatherTargetsModule.Item target = MainShip.instance.GatherTargetsModule.getFirstItem();
                if (target != null)
                {
                    shipTargetPanel.active = true;
                }
                else
                {
                    shipTargetPanel.active = false;
                }

                if (shipTargetPanel.active)
                {
                    // The world matrix is identity because target.pos is already a world position.
                    // The pixel result is divided by the viewport size to get normalised
                    // coordinates, then shifted by half the marker size to centre it, e.g. pixel
                    // 640 of 1280 gives 0.5.
                    Vector3 screenPosition = device.Viewport.Project(target.pos,cameraData.Projection,cameraData.View, Matrix.Identity);
                  
                    shipTargetPanel.position.X = screenPosition.X / device.Viewport.Width;
                    shipTargetPanel.position.Y = screenPosition.Y /device.Viewport.Height;
                    shipTargetPanel.position.X -= shipTargetPanel.size.X * 0.5f;
                    shipTargetPanel.position.Y -= shipTargetPanel.size.Y * 0.5f;
                }

            }
        }

        private void renderMineTargets(GraphicsDevice device)
        {
            if (Controls.instance.ReverseLooking())
            {
                mineTargetPanel.active = false;
                return;
            }

            if (MainShip.instance.GatherMineTargetsModule!=null)
            {
                GatherMineTargetsModule.Item target = MainShip.instance.GatherMineTargetsModule.getFirstItem();
                bool active = false;
                if (target != null)
                {
                    active = true;
                    // On the first frame a mine target appears, the pulse restarts from zero and
                    // the "ui20" sound plays once; it does not replay while the target stays.
                    if(!mineTargetPanel.active)
                    {
                        mineTargetAngle = 0.0f;
                        Audio.instance.Play("ui20");
                    }
                    Vector3 screenPosition = device.Viewport.Project(target.pos, cameraData.Projection, cameraData.View, Matrix.Identity);


                    mineTargetPanel.position.X = screenPosition.X / device.Viewport.Width;
                    mineTargetPanel.position.Y = screenPosition.Y / device.Viewport.Height;
                    mineTargetPanel.position.X -= mineTargetPanel.size.X * 0.5f;
                    mineTargetPanel.position.Y -= mineTargetPanel.size.Y * 0.5f;

                    // Alpha pulses between 50 and 150; with the phase rising 4 per second and
                    // |sin| repeating every pi, one pulse lasts about 0.785 seconds.
                    float v = System.Math.Abs((float)System.Math.Sin(mineTargetAngle));
                    byte a = (byte)(50+(byte)(100.0f*v));
                    mineTargetPanel.color = new Color(Color.Red, a);

                }
                mineTargetPanel.active = active;

            }
        }

        /// <summary>
        /// The gui is drawn only with no map scene open and the input module's drawGui flag set;
        /// the separator intro animation waits on the same test.
        /// </summary>
        private bool shouldRender()
        {
            return (MapScene.activeMapScene == null && SpaceShipInputModule.drawGui);
        }

        public override void Render(GraphicsDevice device)
        {
            Viewport vp = device.Viewport;
            int width = vp.Width;

            int height = device.Viewport.Height;
            float per = SpaceShipInputModule.instance.Speed / SpaceShipInputModule.instance.MaxSpeed;
            base.Render(device);

            Vector2 p1 = new Vector2(0.1f, 0.1f);

            // The target markers are repositioned every frame even while the gui is not drawn, so
            // they are current when drawing resumes.
            renderMineTargets(device);
            renderShipTargets(device);

            if ( shouldRender())
            gui.Render(device);
        }
    }
}
