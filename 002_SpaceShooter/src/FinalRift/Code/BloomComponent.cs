using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    /// <summary>
    /// Post-process bloom. BeginDraw sends the scene into resolveTarget, and Draw turns it into the
    /// bloomed image on the backbuffer in four passes. LoadContent and one of the settings setters
    /// must run before either.
    /// </summary>
    public class BloomComponent
    {
        SpriteBatch spriteBatch;
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;

        RenderTarget2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        BloomSettings settings;

        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        };
        /// <summary>
        /// A pass whose buffer comes after showBuffer is drawn without its effect, as a plain copy.
        /// Lowering this value shows an intermediate stage on screen; FinalResult applies every
        /// pass.
        /// </summary>
        IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;

        public BloomComponent()
	    {
        }

        /// <summary>
        /// Maps rnd to 1 + (rnd - 1) * 0.2, so rnd 0 gives 0.8, rnd 1 gives 1.0 and rnd 2 gives
        /// 1.2. Only blur amount and the two intensities of preset 0 are scaled; threshold and
        /// saturations keep their preset values.
        /// </summary>
        public void initSettings(float rnd)
        {
            rnd -= 1f;
            rnd *=0.2f;
            rnd += 1f;
            BloomSettings mine = BloomSettings.PresetSettings[0];
            this.settings = new BloomSettings(mine.BloomThreshold, mine.BlurAmount * rnd, mine.BloomIntensity * rnd, mine.BaseIntensity * rnd, mine.BloomSaturation, mine.BaseSaturation);
        }

        /// <summary>
        /// Write-only. Draw and the blur weights read settings, so this or initSettings must be
        /// called before the first Draw.
        /// </summary>
        public BloomSettings Settings
        {
            set { settings = value; }
        }

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(Device.instance.GraphicsDevice);
            bloomExtractEffect = LocalServiceProvider.instance.ContentManager.Load<Effect>("content/shaders/BloomExtract");
            bloomCombineEffect = LocalServiceProvider.instance.ContentManager.Load<Effect>("content/shaders/BloomCombine");
            gaussianBlurEffect = LocalServiceProvider.instance.ContentManager.Load<Effect>("content/shaders/GaussianBlur");

            // Look up the resolution and format of our main backbuffer.
            PresentationParameters pp =Device.instance.GraphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            // Create a render target that the scene is drawn into (BeginDraw).
            resolveTarget = new RenderTarget2D(Device.instance.GraphicsDevice, width, height, false, format,
                                               DepthFormat.Depth24, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);

            // Create two rendertargets for the bloom processing. These are half the
            // size of the backbuffer, in order to minimize fillrate costs. Reducing
            // the resolution in this way doesn't hurt quality, because we are going
            // to be blurring the bloom images in any case.
            width /= 2;
            // Integer division truncates odd sizes, for example 1281 x 721 becomes 640 x 360.
            height /= 2;

            renderTarget1 = new RenderTarget2D(Device.instance.GraphicsDevice, width, height, false, format,
                                               DepthFormat.None, pp.MultiSampleCount,
                                               RenderTargetUsage.DiscardContents);

            renderTarget2 = new RenderTarget2D(Device.instance.GraphicsDevice, width, height, false, format,
                                               DepthFormat.None, pp.MultiSampleCount,
                                               RenderTargetUsage.DiscardContents);
        }

        /// <summary>
        /// Only valid after LoadContent, since the targets are created there.
        /// </summary>
        public void UnloadContent()
        {
            resolveTarget.Dispose();
            renderTarget1.Dispose();
            renderTarget2.Dispose();
        }

        // The scene is drawn into resolveTarget, so that Draw can use it as input data for the bloom processing.
        public void BeginDraw()
        {
            Device.instance.GraphicsDevice.SetRenderTarget(resolveTarget);
            Device.instance.GraphicsDevice.Clear(Color.Black);
        }

        public void Draw()
        {
            // End drawing the scene into its texture.
            Device.instance.GraphicsDevice.SetRenderTarget(null);

            // Pass 1: draw the bloom extract texture.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(settings.BloomThreshold);

            // SpriteBatch scales the full-size scene down into the half-size target as it draws.
            DrawFullscreenQuad(resolveTarget, renderTarget1, bloomExtractEffect, IntermediateBuffer.PreBloom);

            // Pass 2: draw from rendertarget 1 into rendertarget 2,
            // using a shader to apply a horizontal gaussian blur filter.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);

            // Both half-size targets have the same size, so a step of one renderTarget1 texel also
            // fits renderTarget2.
            DrawFullscreenQuad(renderTarget1, renderTarget2,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredHorizontally);

            // Pass 3: draw from rendertarget 2 back into rendertarget 1,
            // using a shader to apply a vertical gaussian blur filter.
            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);

            // Writing back into renderTarget1 overwrites the extracted image. Pass 4 reads the
            // fully blurred result from renderTarget1.
            DrawFullscreenQuad(renderTarget2, renderTarget1,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredBothWays);

            // Pass 4: draw both rendertarget 1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            Device.instance.GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(settings.BaseSaturation);

            // The combine shader reads the full-size scene through sampler 1. SpriteBatch only
            // configures sampler 0, so sampler 1 is set here.
            parameters["BaseTexture"].SetValue(resolveTarget);
            Device.instance.GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;

            // With the backbuffer bound again, the viewport has the full screen size, so the
            // half-size blur is stretched back up.
            Viewport viewport = Device.instance.GraphicsDevice.Viewport;

            DrawFullscreenQuad(renderTarget1,
                               viewport.Width, viewport.Height,
                               bloomCombineEffect,
                               IntermediateBuffer.FinalResult);
        }

        /// <summary>
        /// Leaves the backbuffer bound afterwards, which is what the combine pass in Draw expects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            Device.instance.GraphicsDevice.SetRenderTarget(renderTarget);

            DrawFullscreenQuad(texture,
                               renderTarget.Width, renderTarget.Height,
                               effect, currentBuffer);

            Device.instance.GraphicsDevice.SetRenderTarget(null);
        }

        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            // Opaque blending replaces the target contents instead of adding to them.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null,
                              showBuffer >= currentBuffer ? effect : null);

            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            spriteBatch.End();
        }

        void SetBlurEffectParameters(float dx, float dy)
        {

            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            // These names must match the parameters declared in the GaussianBlur effect.
            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                // sampleCount must be odd. For example, 15 gives 7 pairs that fill indices 1 to
                // 14; an even count would write one slot past the end.
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                // Offsets are 1.5, 3.5, 5.5 ... texels, each scaled by the one-texel step dx or
                // dy.
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // totalWeights is the centre weight plus twice each pair weight, so after this
                // division the weights sum to one.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// BlurAmount is used as the spread of the curve and must be positive; zero yields infinite
        /// or NaN weights. The leading factor is the same for every tap and cancels when the
        /// weights are normalized.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float theta = settings.BlurAmount;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
