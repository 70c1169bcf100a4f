/*
 * Details screen for a collect-ship job that adds one text panel to the generic details scene and
 * writes the template's destination into it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class CollectShipDetailsScene : GenericDetailsScene
    {
        private CollectShipTemplate template;

        public CollectShipDetailsScene(string txt, CollectShipTemplate collectShipTemplate) : base(txt)
        {
            template = collectShipTemplate;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            createTextPanels(1);
        }

        public override void Render(GraphicsDevice device)
        {
            // Both strings go to panel 0, which exists only after Init's createTextPanels(1), so
            // Init must run before Render.
            drawText(device, 0, "Destination: ", true, true);
            drawText(device, 0, template.destination, false, true);

            base.Render(device);
        }
    }
}
