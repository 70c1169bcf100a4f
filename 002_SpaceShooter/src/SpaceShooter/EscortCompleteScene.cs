/*
 * Summary screen for a finished escort that shows the three reward amounts passed to the
 * constructor as labelled rows. Init asks the base for three text panels, and Render fills them
 * before the base draws.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class EscortCompleteScene : GenericDetailsScene
    {
        private int money;

        private int combatCred;

        private int traderTokens;

        public EscortCompleteScene(string txt, int cash, int ccred, int tokens)
            : base(txt)
        {
            this.money = cash;
            this.combatCred = ccred;
            this.traderTokens = tokens;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            this.createTextPanels(3, 0.1f);
        }

        public override void Render(GraphicsDevice device)
        {
            // Each row index is used twice: once for the label (first flag true) and once for the
            // value (first flag false). i advances only after the value is drawn.
            int i = 0;

            this.drawText(device, i, "Cash: ", true, true);
            this.drawText(device, i++, money.ToString(), false, true);

            this.drawText(device, i, "Combat Cred: ", true, true);
            this.drawText(device, i++, combatCred.ToString(), false, true);

            this.drawText(device, i, "Trader Tokens: ", true, true);
            this.drawText(device, i++, traderTokens.ToString(), false, true);

            base.Render(device);
        }
    }
}
