/*
 * Shows the details of an escort job, using the cargo ship template's mesh and details scale for
 * the displayed model. Three text rows for risk, cash reward and trader tokens are queued before
 * the base scene renders.
 */
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class EscortDetailsScene : DisplayShipScene
    {
        private EscortTemplate escortTemplate;

        public EscortDetailsScene(string txt, EscortTemplate template)
            : base(txt)
        {
            escortTemplate = template;
            centreBackground = true;
        }

        protected override string GetMesh()
        {
            return ShipTemplate.GetCargoTemplate().mesh;
        }

        protected override float GetScale()
        {
            return ShipTemplate.GetCargoTemplate().detailsScale;
        }

        protected override Vector3 GetOffset()
        {
            return new Vector3(0, -0.1f, -2);
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            // One panel for each of the three rows drawn in Render.
            createTextPanels(3);
        }

        public override void Render(GraphicsDevice device)
        {            
            int index = 0;
            // Each row draws a label (true) and then a value (false) on the same panel index; the
            // post-increment on the value call moves to the next row, so risk, cash and tokens
            // land on panels 0, 1 and 2.
            drawText(device, index, "Risk: ", true, true);            
            drawText(device, index++, Types.instance.getRiskString(escortTemplate.risk), false, true);
            drawText(device, index, "Cash: ", true, true);            
            drawText(device, index++, escortTemplate.reward.ToString(), false, true);
            drawText(device, index, "Trader Tokens: ", true, true);
            // The token count is a fixed "1" rather than a value from the template.
            drawText(device, index++, "1", false, true);
            
            base.Render(device);
        }
    }
}
