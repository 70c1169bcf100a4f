/*
 * Details screen that shows, alongside the base scene's text, two labelled rows for the cash and
 * combat credibility values given to the constructor.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SpaceShooter
{
    class SystemObjectiveCompleteScene : GenericDetailsScene
    {
        int cash;
        int experience;

        public SystemObjectiveCompleteScene(string txt, int money, int exp)
            : base(txt)
        {
            cash = money;
            experience = exp;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            // Two text rows, one for each value that Render draws.
            createTextPanels(2, 0.1f);
        }

        public override void Render(GraphicsDevice device)
        {
            drawText(device, 0, "Cash: ", true, true);
            drawText(device, 0, cash.ToString(), false, true);
            drawText(device, 1, "Combat Credibility: ", true, true);
            drawText(device, 1, experience.ToString(), false, true);

            base.Render(device);
        }
    }
}
