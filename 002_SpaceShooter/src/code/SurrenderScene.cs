/*
 * Offers the player a surrender while it is shown, with a pulsing prompt and a Y button icon.
 * Pressing Y asks every registered combat object whether it accepts. If any accepts, a 4-second
 * countdown runs before combat credibility and money are deducted and a message box opens. If none
 * accepts, the prompt hides at once. The hidden flag and countdown decide what Process, Render and
 * Close do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class SurrenderScene : TextScene
    {
        /// <summary>
        /// The prompt text; its width is used in Init to shift pos left.
        /// </summary>
        private string txt = "Press Y to attempt surrender!";
        /// <summary>
        /// Starts as a viewport fraction and Init turns it into pixels in place, so Init must run
        /// only once per instance.
        /// </summary>
        private Vector2 pos = new Vector2(0.5f, 0.25f);
        private Gui gui = new Gui();
        private MainShipHullModule hullModule;
        private float angle;
        private float countdown;
        private int lostCombatCred;
        private int lostMoney;
        private bool hidden;

        public SurrenderScene(MainShipHullModule hull)
        {
            hullModule = hull;
        }
        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            // Example: on a 1280x720 viewport pos becomes (640, 180) before the left shift of 0.56
            // times the text width.
            pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
            pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
            pos.X -= Text.instance.getDimensions(txt).X * 0.56f;

            // Background panel spanning 0.35 to 0.65 across and 0.23 to 0.305 down, behind the
            // text line at 0.25.
            Gui.Panel panel = new Gui.Panel();
            panel.size.X = 0.3f;
            panel.size.Y = 0.075f;
            panel.position.X = 0.35f;
            panel.position.Y = 0.23f;
            panel.texture = "textbackground";
            gui.AddPanel(panel);

            panel = new Gui.Panel();
            panel.size = Device.instance.GetSquareSize(0.04f);
            panel.position.X = 0.6f;
            panel.position.Y = 0.25f;
            panel.texture = "gamepad/button_y";
            gui.AddPanel(panel);

            gui.Init(device);
        }
        public override void Deinit()
        {
            base.Deinit();
            gui.Deinit();
        }
        /// <summary>
        /// Accepting objects drop their target (-1) and add 50 to each loss. Every object's reply
        /// is shown as an alert, normal if it accepted and alarm otherwise.
        /// </summary>
        private void surrender()
        {
            bool ok = false;
            string ra = string.Empty;

            foreach (var item in MainShip.instance.RegisteredCombatObjects.List)
            {
                HUDTextScene.EAlertType type = HUDTextScene.EAlertType.EAlarm;
                if (item.pickTargetModule.WillAllowSurrender(ref ra))
                {
                    item.stateMachine.Data.target = -1;
                    lostCombatCred += 50;
                    lostMoney += 50;
                    ok = true;
                    type = HUDTextScene.EAlertType.ENormal;
                }
                HUDTextScene.instance.addAlertText(ra, 4.0f, type);
            }
            if (ok)
            {
                // Losses are capped at the current balances so they cannot go below zero, e.g.
                // three acceptances make 150 but only 100 is taken if Money is 100.
                lostCombatCred = Math.Min(PersistentData.instance.CombatCredibility, lostCombatCred);
                lostMoney = Math.Min(PersistentData.instance.Money, lostMoney);

                gui.RemoveAllPanels();
                countdown = 4;
            }
            else
            {
                gui.RemoveAllPanels();
                hidden = true;
            }
        }
        /// <summary>
        /// Closing is refused while the countdown is still running, so the deduction cannot be
        /// skipped.
        /// </summary>
        public void Close()
        {
            if (countdown > 0)
                return;
            Scene.RemoveScene(this);
        }

        public override void Process(float time)
        {
            base.Process(time);
            // Once hidden, no prompt, countdown or input is handled; base.Process still runs
            // first.
            if (hidden)
                return;

            if (countdown > 0)
            {
                countdown -= time;
                if (countdown <= 0)
                {
                    string msg =
                        "Surrendered!\n" +
                        "  Combat cred lost: " + lostCombatCred + "\n" +
                        "  Cash lost:" + lostMoney;
                    PersistentData.instance.CombatCredibility -= lostCombatCred;
                    PersistentData.instance.Money -= lostMoney;

                    Scene.AddScene(new MessageBoxScene(msg), Device.instance.GraphicsDevice);
                    hidden = true;
                }
            }
            else
            {
                // Brightness is |sin(3t)|, repeating about every 1.05 seconds.
                angle += time * 3;
                Vector3 col = Vector3.One * Math.Abs((float)Math.Sin(angle));
                SceneText.AddText(txt, pos, new Color(col));

                if (Input.instance.IsClicked(Input.EButton.Y))
                    surrender();
            }
        }
        public override void Render(GraphicsDevice device)
        {
            // The gui is drawn before base.Render, and not at all once hidden.
            if (!hidden)
            {
                gui.Render(device);
            }
            base.Render(device);
        }
    }
}
