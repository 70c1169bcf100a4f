/*
 * Details scene that shows a hired-gun reward as two rows, cash and combat cred, with the values
 * passed in at construction.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class HiredGunRewardScene : GenericDetailsScene
    {
        int money;
        int combatCred;

        public HiredGunRewardScene(string txt, int cash, int cred)
            : base(txt)
        {
            money = cash;
            combatCred = cred;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            // Creates one text panel for each of the two rows that Render draws.
            createTextPanels(2, 0.2f);
        }

        public override void Render(GraphicsDevice device)
        {
            int index = 0;
            drawText(device, index, "Cash: ", true, true);
            // Label and value share a row index, and index moves on only after the value is drawn.
            drawText(device, index++, money.ToString(), false, true);

            drawText(device, index, "Combat Cred: ", true, true);
            drawText(device, index++, combatCred.ToString(), false, true);


            base.Render(device);
        }
    }
}
