/*
 * Shows the details of a goods sale as six label-and-value rows. The rows compare where and for
 * how much the goods were bought with where and for how much they were sold, then show the trader
 * credibility change. Any extra text is drawn centred near the bottom of the panel.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class GoodsSoldScene : GenericDetailsScene
    {
        GoodsTemplate   goodsTemplate;
        int             traderCred;
        int             cash;
        string          extraText = string.Empty;

        public GoodsSoldScene(string txt, GoodsTemplate template, int amount, int cred) : base(txt)
        {
            goodsTemplate = template;
            cash = amount;
            traderCred = cred;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            // Six panels, one for each row drawn in Render.
            createTextPanels(6);
        }

        public override void Render(GraphicsDevice device)
        {
            int current = 0;
            // Each label is drawn at current and its value at current++, so both share a row
            // before the index moves on.
            drawText(device, current, "Type: ", true, true);
            drawText(device, current++, goodsTemplate.name, false, true);
            drawText(device, current, "Bought at: ", true, true);
            drawText(device, current++, Types.instance.getPlanetType(goodsTemplate.type), false, true);
            drawText(device, current, "Sold at: ", true, true);
            drawText(device, current++, Types.instance.getPlanetType(Universe.instance.getCurrentSystemInCurrentCluster().type), false, true);
            drawText(device, current, "Bought for: ", true, true);
            drawText(device, current++, ("   " + goodsTemplate.cost.ToString()), false, true);
            drawText(device, current, "Sold for: ", true, true);
            // A sale below cost is shown in the error colour, and so is a negative credibility
            // change on the next row.
            drawText(device, current++, ("   " + cash.ToString()), false, true, (cash < goodsTemplate.cost ? PersistentData.instance.ErrorColor : Color.White));
            drawText(device, current, "Trader Cred: ", true, true);
            drawText(device, current++, ("   " + traderCred.ToString()), false, true, (traderCred < 0 ? PersistentData.instance.ErrorColor : Color.White));
        
            if (extraText != string.Empty)
            {
                // Panel position and size are fractions of the screen. The point halfway across
                // and 76% down the panel is scaled to pixels, then shifted left by half the text
                // width so the text is centred there.
                Vector2 pos = mainPanel.position;
                pos.X += mainPanel.size.X * 0.5f;
                pos.Y += mainPanel.size.Y * 0.76f;
                pos.X *= Device.instance.Width;
                pos.Y *= Device.instance.Height;
                pos.X -= Text.instance.getDimensions(extraText).X * 0.5f;
                SceneText.AddText(extraText, pos, Color.White);
            }
            base.Render(device);
        }
    }
}
