/*
 * Singleton text renderer. `Init` must run before anything else, because it creates the
 * SpriteBatch, loads the three fonts and builds the outline offsets. Measuring and drawing both
 * use the same 0.75 global scale, so sizes from `getDimensions` match what `DrawText` puts on
 * screen. `DrawText` draws a whole `TextList` in one batch, with an optional outline for each
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    public class Text
    {
        /// <summary>
        /// `eMax` gives the array size, so each font enum value below it has its own slot.
        /// </summary>
        private SpriteFont[] spriteFonts = new SpriteFont[(int)EFontType.eMax];
        private SpriteBatch spriteBatch;
        private Vector2[] borderOffsets;
        private const float globalScale = 0.75f;

        public enum EFontType
        {
            eDefault,
            eMilitary,
            eAlien,
            eMax
        };

        public static Text instance = new Text();

        public void Init(GraphicsDevice device)
        {
            // Four diagonal one-pixel offsets, in screen pixels; they are not scaled with the
            // text.
            Vector2[] a = 
            {
                new Vector2(-1,-1),
                new Vector2(1,-1),
                new Vector2(1,1),
                new Vector2(-1,1),
            };
            borderOffsets = a;

            spriteBatch = new SpriteBatch(device);
            spriteFonts[(int)EFontType.eDefault] = LocalServiceProvider.instance.ContentManager.Load<SpriteFont>("Content/fonts/default");
            spriteFonts[(int)EFontType.eMilitary] = LocalServiceProvider.instance.ContentManager.Load<SpriteFont>("Content/fonts/military");
            spriteFonts[(int)EFontType.eAlien] = LocalServiceProvider.instance.ContentManager.Load<SpriteFont>("Content/fonts/alien");
        }

        public bool validateString(string name)
        {
            foreach (char c in name)
            {
                // Only the default font is checked, even for text later drawn in another font; an
                // empty string passes.
                if (!spriteFonts[(int)EFontType.eDefault].Characters.Contains(c))
                {
                    return false;
                }
            }
            return true;
        }

        public Vector2 getDimensions(string str, EFontType fontType)
        {
            Vector2 size = spriteFonts[(int)fontType].MeasureString(str);
            // A measured size of 100x20 becomes 75x15.
            size *= globalScale;
            return size;
        }

        public Vector2 getDimensions(string str)
        {
            return getDimensions(str, EFontType.eDefault);
        }

        public void DrawText(TextList textList)
        {
            // An empty list skips `Begin` and `End` altogether.
            if (textList.List.Count > 0)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                foreach (TextList.Entry entry in textList.List)
                {
                    float scale = globalScale * entry.scale;
                    int fontIndex = (int)entry.fontType;
                    // White stands for "no border", so a white outline cannot be drawn; otherwise
                    // the text is drawn four extra times at the diagonal offsets.
                    if (entry.borderColor != Color.White)
                    {
                        for (int jj = 0; jj < 4; ++jj)
                        {
                            spriteBatch.DrawString(spriteFonts[fontIndex], entry.str,
                                entry.pos + borderOffsets[jj],
                                entry.borderColor, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                        }
                    }
                    // In Deferred mode, drawing the main text last puts it on top of its outline.
                    spriteBatch.DrawString(spriteFonts[fontIndex], entry.str, entry.pos, entry.color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                }
                spriteBatch.End();
            }
        }
    }
}
