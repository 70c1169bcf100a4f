/*
 * Shows the details of an infiltration objective by reusing the bounty details screen with the
 * template's bounty data, with no index passed to the base class, and adding a destination line to
 * panel 5 before the base class draws its own content.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class InfiltrationDetailsScene : BountyDetailsScene
    {
        private InfiltrationTemplate infiltrationTemplate;

        public InfiltrationDetailsScene(string str, InfiltrationTemplate template)
            : base(str, -1, template.bountyTemplate)
        {
            infiltrationTemplate = template;
            useBasicEffect = template.useBasicEffect;
        }

        protected override int getNumPanels()
        {
            return 6;
        }

        public override void Render(GraphicsDevice device)
        {
            drawText(device, 5, "Destination: ", true, false);
            drawText(device, 5, infiltrationTemplate.destination, false, false);
            base.Render(device);
        }
    }
}
