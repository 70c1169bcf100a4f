/*
 * Shows a bounty's ship model beside a column of label and value rows. The constructor records how
 * far the target object is from the world origin. Init builds one background panel per row, each
 * narrower and lower than the one before. Render fills the rows in order and then calls the base
 * render. The distance row appears only when docked and a distance is known.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
	class BountyDetailsScene : DisplayShipScene
	{
		protected BountyTemplate bountyTemplate;
        /// <summary>
        /// Stays -1 when no id was given or the object was gone at construction, and Render then
        /// skips the distance row.
        /// </summary>
        private int distance = -1;

		public BountyDetailsScene(string str, int id, BountyTemplate template)
			: base(str)
		{
            bountyTemplate = template;

            if ( id >= 0 )
            {
                ModuleObject obj = ModuleObject.GetObject(id);
                if (obj != null)
                {
                    // The length of the object's translation, truncated to an int.
                    distance = (int)obj.World.Translation.Length();
                }
            }
		}

        /// <summary>
        /// Six panels when docked, to hold the distance row, and five otherwise. Render draws that
        /// sixth row only under the same docked check.
        /// </summary>
        protected virtual int getNumPanels()
        {
            if (DockedScene.instance == null)
            {
                return 5;
            }

            return 6;
        }

        public override void Init(GraphicsDevice device)
		{
			base.Init(device);

            textPanels = new Panel[getNumPanels()];
            float windowWidth = 0.4f * Device.instance.WidthMultiplier;
			float windowHeight = 0.06f;

			float windowX = mainPanel.position.X * 1.1f;
			float windowY = 0.3f;

            int num = getNumPanels();

            for (int i = 0; i < num; i++)
			{
				Panel panel = new Panel();
				panel.active = true;
				panel.position = new Vector2(windowX, windowY);
				panel.size = new Vector2(windowWidth, windowHeight);
				panel.texture = "textbackground";
		
				gui.AddPanel(panel);

                textPanels[i] = panel;
				// Each panel is 0.03 narrower than the previous one and sits one row height, 0.06,
				// lower, starting at y 0.3.
				windowWidth -= 0.03f;
				windowY += windowHeight;
			}
		}

		protected override string GetMesh()
		{
			return bountyTemplate.template.mesh;
		}

		protected override float GetScale()
		{
			return bountyTemplate.template.detailsScale;
		}

		protected override Vector3 GetOffset()
		{
			return new Vector3(0.25f, 0.0f, -2.0f);
		}

		public override void Render(GraphicsDevice device)
		{
            int index = 0;

			// Each row index is drawn twice: the label first, then the value. The index only moves
			// on after the value is drawn.
			drawText(device, index, "Ship Name: ", true, false);
			drawText(device, index++, bountyTemplate.name, false, false);

			drawText(device, index, "Ship Type: ", true, false);
			drawText(device, index++, bountyTemplate.template.name, false, false);

			drawText(device, index, "Status: ", true, false);
			drawText(device, index++, bountyTemplate.status, false, false);

            drawText(device, index, "Rating: ", true, false);
			drawText(device, index++, bountyTemplate.ratingString, false, false);

			drawText(device, index, "Bounty: ", true, false);
			drawText(device, index++, bountyTemplate.bounty.ToString() + " Cash", false, false);

            if (DockedScene.instance != null && distance >= 0)
            {
                drawText(device, index, "Distance: ", true, false);

                drawText(device, index++, distance.ToString(), false, false);
            }

			base.Render(device);
		}
	}
}
