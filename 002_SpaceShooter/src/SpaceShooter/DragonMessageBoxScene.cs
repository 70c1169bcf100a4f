/*
 * Shows a collection message box with six dragon slots. Got reads each slot from PersistentData's
 * DragonsKilled, and Active marks the slot whose index equals the colour passed in. Render writes
 * the combat cred line first, then lets the base class draw the rest.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    // "Dragon Killed!": the six dragons with the one just killed lighting up, and the combat cred gained
    class DragonMessageBoxScene : CollectionMessageBox
    {
        int index;
        int combatCred;

        public DragonMessageBoxScene(string txt, int colour, int cred) : base(txt)
        {
            index = colour;
            combatCred = cred;
        }

        protected override int Count
        {
            get { return 6; }
        }
        protected override bool Got(int c1)
        {
            return PersistentData.instance.DragonsKilled[c1];
        }
        protected override string Texture(int c1, int c2)
        {
            // Slot c1 maps to a one-based texture name: slot 0 loads "dragons/d1" and slot 5 loads
            // "dragons/d6". c2 plays no part in the result.
            return "dragons/d" + (c1 + 1);
        }
        protected override bool Active(int c1)
        {
            return (index == c1);
        }
        protected override bool HasText
        {
            get { return true; }
        }

        public override void Render(GraphicsDevice device)
        {
            drawText(device, 0, "Combat Cred: ");
            drawText(device, 0, "+" + combatCred, false);

            base.Render(device);
        }
    }
}
