/*
 * Draws a player statistics screen over a text scene. Init builds a Gui holding two translucent
 * backing boxes and eight text-background panels laid out in normalized screen coordinates as two
 * columns of four. Each Render draws that Gui, then reads current values from PersistentData and
 * Universe and queues eight label/value pairs into SceneText before drawing the text. Init must
 * run before Render, since the panel array the text is anchored to is only created there.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class MapStatsScene:TextScene
    {
        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            gui.Init(device);

            statPanels();
        }

        /// <summary>
        /// Created with the scene; it needs a device, which it receives in Init.
        /// </summary>
        Gui gui = new Gui();

        /// <summary>
        /// Row pitch is height * 1.1 = 0.0605, so each box is 0.055 * 1.1 * 4 + 0.02 = 0.262 tall
        /// and spans 0.09 to 0.352. It covers four rows, the last ending at 0.1 + 3 * 0.0605 +
        /// 0.055 = 0.3365.
        /// </summary>
        private void statPanels()
        {
            float left = 0.05f;
            float up = 0.1f;

            float width = 0.175f;
            float height = 0.055f;

            Panel panel = new Panel();
            panel.size.X = width + 0.02f;
            panel.size.Y = height * 1.1f * 4 + 0.02f;
            panel.position.X = left - 0.01f;
            panel.position.Y = up - 0.01f;
            panel.texture = "mbox";
            // Alpha 180 of 255 makes the backing boxes translucent in the UI color.
            panel.color = new Color(PersistentData.instance.UIColor, 180);
            gui.AddPanel(panel);

            panel = new Panel();
            panel.size.X = width + 0.02f;
            panel.size.Y = height * 1.1f * 4 + 0.02f;
            // Mirrors the left box: 1 - 0.05 - 0.01 - 0.175 = 0.765, which is 0.01 left of the
            // right column at 0.775.
            panel.position.X = 1.0f - left - 0.01f - width;
            panel.position.Y = up - 0.01f;
            panel.texture = "mbox";
            panel.color = new Color(PersistentData.instance.UIColor, 180);
            gui.AddPanel(panel);

            statsPanels = new Panel[8];
            for (int i = 0; i < 8; i++)
            {
                Panel pan = new Panel();
                pan.active = true;
                pan.position = new Vector2(left, up);
                pan.size = new Vector2(width, height);
                pan.texture = "textbackground";
                pan.color = PersistentData.instance.UIColor;
                statsPanels[i] = pan;
                gui.AddPanel(pan);

                up += height * 1.1f;

                // After the fourth panel, the remaining four move to the right column (x = 1 -
                // 0.05 - 0.175 = 0.775) and restart at the top.
                if (i == 3)
                {
                    left = 1.0f - left - width;
                    up = 0.1f;
                }
            }
        }

        private void renderStats()
        {
            // Each value starts 70% of the way across its panel, and its label is right-aligned to
            // end at that point; text sits 24% down from the panel top.
            float indent = statsPanels[0].size.X * 0.7f;
            float ydent = statsPanels[0].size.Y * 0.24f;

            int panel = 0;

            // Each block offsets the panel's normalized position before converting it to screen
            // coordinates, so the measured label width can be subtracted in pixels.
            Vector2 pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            string str = "Cash: ";
            pos = Device.instance.ConvertToScreenCoords(pos);

            float wide = Text.instance.getDimensions(str).X;

            // Shifting left by the label's measured width makes the label end exactly where the
            // value begins.
            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            SceneText.AddText(PersistentData.instance.Money.ToString(), pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            // The label is built from the universe's current special item name with an "s"
            // appended.
            str = Universe.instance.getCurrentSpecialItem() + "s: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            int purchased = PersistentData.instance.SpecialItems.Purchased.Count;
            // Shown as purchased/total, where total adds the items still available to those
            // already bought.
            int available = purchased + PersistentData.instance.SpecialItems.Available.Count;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Gold);

            SceneText.AddText(purchased.ToString() +  "/" + available, pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            str = "Cargo: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            // Slots are counted per hold type, so cargo and passengers each show their own
            // used/available pair.
            SceneText.AddText(PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo).ToString() + "/" +
                PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.ECargo), pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            str = "Passengers: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            SceneText.AddText(PersistentData.instance.Hold.UsedSlots(Types.EHoldType.EPassengers).ToString() + "/" +
                PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.EPassengers), pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            str = "Trader Cred: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            SceneText.AddText(PersistentData.instance.TraderCredibility.ToString(), pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            str = "Combat Cred: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            SceneText.AddText(PersistentData.instance.CombatCredibility.ToString(), pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            str = "Dragons Killed: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            // The denominator is fixed at 6 rather than read from data.
            SceneText.AddText(PersistentData.instance.GetNumDragonsKilled().ToString()
                + "/" + 6, pos, Color.White);

            panel++;
            pos = statsPanels[panel].position;
            pos.X += indent;
            pos.Y += ydent;

            str = "Trader Tokens: ";
            pos = Device.instance.ConvertToScreenCoords(pos);
            wide = Text.instance.getDimensions(str).X;

            SceneText.AddText(str, pos - new Vector2(wide, 0), Color.Black);

            SceneText.AddText(PersistentData.instance.TraderTokens.ToString(), pos, Color.White);

            panel++;
        }

        /// <summary>
        /// Null until Init runs statPanels; renderStats indexes slots 0 to 7.
        /// </summary>
        Panel[] statsPanels;

        /// <summary>
        /// The Gui is drawn first so the text queued by renderStats lands on top of the panels.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            gui.Render(device);

            renderStats();

            Text.instance.DrawText(SceneText);
        }
    }
}
