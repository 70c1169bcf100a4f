/*
 * Shows a read-only detail card for one kind of goods: name, type, legality and price, each drawn
 * as a label and value pair on its own text row before the base details scene renders. Init must
 * run before Render so that the four text panels exist.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyFramework;

namespace SpaceShooter
{
    internal class GoodsDetailsScene : GenericDetailsScene
    {
        private GoodsTemplate goodsTemplate;
        private bool bought;

        public GoodsDetailsScene(string txt, GoodsTemplate template, bool purchasable)
            : base(txt)
        {
            goodsTemplate = template;
            // Goods that cannot be purchased count as already owned, so the price row is labelled
            // as what was paid rather than as cash.
            bought = !purchasable;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            createTextPanels(4);
        }
        public override void Render(GraphicsDevice device)
        {
            // Each label and its value share one row index, and the post-increment on the value
            // call moves to the next row, so the rows run 0 to 3.
            int index = 0;
            drawText(device, index, "Name: ", true, true);
            drawText(device, index++, goodsTemplate.name, false, true);
            drawText(device, index, "Type: ", true, true);
            drawText(device, index++, Types.instance.getPlanetType(goodsTemplate.type), false, true);
            drawText(device, index, "Legality: ", true, true);
            drawText(device, index++, Types.instance.getLegality(goodsTemplate.legal), false, true);
            if (bought)
            {
                drawText(device, index, "Bought For: ", true, true);
            }
            else
            {
                drawText(device, index, "Cash: ", true, true);
            }
            drawText(device, index++, goodsTemplate.cost.ToString(), false, true);
            
            base.Render(device);
        }

        
    }
}
