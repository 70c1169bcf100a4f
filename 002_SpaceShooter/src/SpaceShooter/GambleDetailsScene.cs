/*
 * Shows a gamble's rewards on four text panels: trader and combat credibility, then either a
 * trader token or a cash amount, then an information text of up to two lines. Init lays out the
 * panels, and Render writes the labels and values into them every frame before letting the base
 * scene draw.
 */
namespace SpaceShooter
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MyFramework;
    using System;

    internal class GambleDetailsScene : GenericDetailsScene
    {
        private int cashAmount;
        private int combatAmount;
        private string gossip = string.Empty;
        private bool traderToken;
        private int traderAmount;

        public GambleDetailsScene(string txt, int trader, int combat, int cash, bool token, string info) : base(txt)
        {
            this.traderAmount = trader;
            this.combatAmount = combat;
            this.cashAmount = cash;
            this.gossip = info;
            this.traderToken = token;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            base.createTextPanels(4, 0.075f);
            // The fourth panel is made 1.7 times taller to leave room for a second information
            // line.
            base.textPanels[3].size.Y *= 1.7f;
        }

        public override void Render(GraphicsDevice device)
        {
            base.drawText(device, 0, "Trader Credibility: ");
            base.drawText(device, 0, this.traderAmount.ToString(), false);
            base.drawText(device, 1, "Combat Credibility: ");
            base.drawText(device, 1, this.combatAmount.ToString(), false);
            if (this.traderToken)
            {
                base.drawText(device, 2, "Trader Token: ");
                base.drawText(device, 2, "1", false);
            }
            else
            {
                base.drawText(device, 2, "Cash: ");
                base.drawText(device, 2, this.cashAmount.ToString(), false);
            }
            // Only the first two lines of the information text are shown; any further lines are
            // dropped.
            string[] lines = this.gossip.Split(new char[] { '\n' });
            base.drawText(device, 3, "Information: ", true, false);
            base.drawText(device, 3, lines[0], false, false);
            if (lines.Length > 1)
            {
                string text = lines[1];
                // Panel positions and sizes are fractions of the viewport. The second line is
                // centred by taking the panel's midpoint as a fraction, scaling it to pixels and
                // subtracting half the text width. For example, a panel at X 0.1 with width 0.8 on
                // a 1280-pixel screen centres at 640 pixels.
                Vector2 position = base.textPanels[3].position;
                position.X += base.textPanels[3].size.X / 2f;
                position.Y += 0.0125f;
                position.X *= device.Viewport.Width;
                position.Y *= device.Viewport.Height;
                position.X -= Text.instance.getDimensions(text).X / 2f;
                base.SceneText.AddText("\n" + text, position, Color.White);
            }
            base.Render(device);
        }
    }
}
