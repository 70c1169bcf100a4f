/*
 * Shows a cargo or passenger job as label/value rows: risk, reward in cash and destination. When
 * the template has a type, two more rows follow: that type under a passengers label, and a fixed
 * two-warp delivery time.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class CargoDetailsScene : GenericDetailsScene
    {
        CargoTemplate cargoTemplate;

        public CargoDetailsScene(string txt, CargoTemplate template) : base(txt)
        {
            cargoTemplate = template;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            // The panel count must match the rows Render draws. That is three base rows, or five
            // when the type is non-empty, in which case rows 0 to 4 are all used.
            int size = 3;
            if (cargoTemplate.type != string.Empty)
                size += 2;

            createTextPanels(size);
        }

        public override void Render(GraphicsDevice device)
        {
            drawText(device, 0, "Risk: ", true, true);
            drawText(device, 0, cargoTemplate.risk, false, true);
            drawText(device, 1, "Reward: ", true, true);
            drawText(device, 1, cargoTemplate.reward + " Cash", false, true); 
            drawText(device, 2, "Destination: ", true, true);
            drawText(device, 2, cargoTemplate.destination, false, true); 


            if (cargoTemplate.type != string.Empty)
            {
                drawText(device, 3, "Passengers: ", true, true);
                drawText(device, 3, cargoTemplate.type, false, true);
                drawText(device, 4, "Delivery Time: ", true, true);
                drawText(device, 4, "2 Warps", false, true); 
            }

            base.Render(device);
        }
    }
}
