/*
 * Draws the primary light's glow and a row of additive flare sprites in screen space. LoadContent
 * must run first, because it creates the SpriteBatch that Draw and UnloadContent use. The caller
 * must set View and Projection before each Draw, since Draw projects
 * Light.instance.PrimaryPosition through them. Each flare's screen position comes from the static
 * table, scaled along the vector from the light's screen point to the viewport centre.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    // the local star's glow, and flare sprites along the line from the star through the screen centre
    public class LensFlareComponent
    {
        /// <summary>
        /// One table entry: an offset along the light-to-centre line, a size as a multiple of a
        /// 64-pixel-wide sprite, and a tint.
        /// </summary>
        class Flare
        {
            public float position;  // 0 = at the star, 1 = at the screen centre, 2 = mirrored
            public float scale;
            public Color color;

            public Flare(float position, float scale, Color color)
            {
                this.position = position;
                this.scale = scale;
                this.color = color;
            }
        }

        const string glowTexture = "blipglow";
        const string flareTexture = "circle";
        const float glowSize = 400.0f;

        /// <summary>
        /// Flares are drawn in table order. A negative position lies beyond the light, away from
        /// the centre; for example, -0.5 is half the light-to-centre distance past the light.
        /// </summary>
        static readonly Flare[] flares =
        {
            new Flare(-0.5f, 0.7f, new Color(50, 25, 50)),
            new Flare(0.3f, 0.4f, new Color(100, 255, 200)),
            new Flare(1.2f, 1.0f, new Color(100, 50, 50)),
            new Flare(1.5f, 1.5f, new Color(50, 100, 50)),
            new Flare(-0.3f, 0.7f, new Color(200, 50, 50)),
            new Flare(0.6f, 0.9f, new Color(50, 100, 50)),
            new Flare(0.7f, 0.4f, new Color(50, 200, 200)),
        };

        SpriteBatch spriteBatch;

        public Matrix View;
        public Matrix Projection;

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(Device.instance.GraphicsDevice);
        }

        public void UnloadContent()
        {
            spriteBatch.Dispose();
        }

        public void Draw()
        {
            Viewport viewport = Device.instance.GraphicsDevice.Viewport;
            Vector4 projected = Vector4.Transform(new Vector4(Light.instance.PrimaryPosition, 1.0f), View * Projection);
            // A point at or behind the camera plane has W <= 0, where the perspective divide below
            // gives no usable screen point, so nothing is drawn.
            if (projected.W <= 0.0f)
            {
                return;
            }

            // Converts normalised device coordinates (-1..1) to pixels, flipping Y because screen
            // Y grows downward; on a 1280x720 viewport, for example, NDC (0, 0) maps to (640,
            // 360).
            Vector2 lightPosition = new Vector2(
                (projected.X / projected.W + 1.0f) * 0.5f * viewport.Width,
                (1.0f - projected.Y / projected.W) * 0.5f * viewport.Height);
            // The light may lie up to glowSize pixels outside the viewport and still be drawn, so
            // its glow can reach in from the edge.
            if (lightPosition.X < -glowSize || lightPosition.X > viewport.Width + glowSize ||
                lightPosition.Y < -glowSize || lightPosition.Y > viewport.Height + glowSize)
            {
                return;
            }

            Color lightColor = new Color(Light.instance.PrimaryColor);
            Vector2 centre = new Vector2(viewport.Width, viewport.Height) * 0.5f;
            Vector2 flareVector = centre - lightPosition;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            Texture2D glow = Textures.instance.getTexture(glowTexture);
            Vector2 glowOrigin = new Vector2(glow.Width, glow.Height) * 0.5f;
            // The scale makes the glow texture 2 * glowSize = 800 pixels wide whatever its source
            // size, centred on the light, at half the light's colour.
            spriteBatch.Draw(glow, lightPosition, null, lightColor * 0.5f, 0.0f, glowOrigin,
                glowSize * 2.0f / glow.Width, SpriteEffects.None, 0.0f);

            Texture2D flare = Textures.instance.getTexture(flareTexture);
            Vector2 flareOrigin = new Vector2(flare.Width, flare.Height) * 0.5f;
            foreach (Flare f in flares)
            {
                // Each flare sits at lightPosition + flareVector * position. For a light at (100,
                // 100) on a 1280x720 viewport, flareVector is (540, 260), so position 1.5 lands at
                // (910, 490).
                spriteBatch.Draw(flare, lightPosition + flareVector * f.position, null, f.color, 0.0f, flareOrigin,
                    f.scale * 64.0f / flare.Width, SpriteEffects.None, 0.0f);
            }

            spriteBatch.End();
        }
    }
}
