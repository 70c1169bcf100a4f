/*
 * Shows a weapon's stats as up to six text rows, with an animated slider under each of the first
 * five whose dot slides out to that stat's percentage. Init fills tags, values and percentages
 * from WeaponTemplate.GetDetails and lays the sliders out from the text panels. Process moves the
 * dots, and Render draws each tag beside its value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class WeaponDetailsScene : GenericDetailsScene
    {
        WeaponTemplate template;

        List<string> tags = new List<string>(6);
        List<string> values = new List<string>(6);
        List<float> percentages = new List<float>(6);
        /// <summary>
        /// The delay before the dots move, then the length of their slide, both in the same units
        /// as the time passed to Process.
        /// </summary>
        float initialTime = 0.1f;
        float dotTimer = 0.25f;
        Gui.Panel[] sliderSticks = new Gui.Panel[5];
        Gui.Panel[] sliderDots = new Gui.Panel[5];

        public WeaponDetailsScene(string txt, WeaponTemplate weaponTemplate)
            : base(txt)
        {
            template = weaponTemplate;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            // Process reads percentages[0] to [4], so GetDetails must supply at least five; Render
            // needs a value for every tag.
            template.GetDetails(tags, values, percentages);

            createTextPanels(6);

            textCentrePosition = 0.35f;

            for (int i = 0; i < 5; ++i)
            {
                // Each stick is 45% of its text panel's width and 20% of its height, starting at
                // the panel's horizontal middle and 45% of the way down.
                sliderSticks[i] = new Gui.Panel();
                sliderSticks[i].size = textPanels[i].size;
                sliderSticks[i].size.X *= 0.45f;
                sliderSticks[i].size.Y *= 0.2f;
                sliderSticks[i].position = textPanels[i].position;
                sliderSticks[i].position.X += textPanels[i].size.X * 0.5f;
                sliderSticks[i].position.Y += textPanels[i].size.Y * 0.45f;
                sliderSticks[i].texture = "textbackground";
                gui.AddPanel(sliderSticks[i]);

                sliderDots[i] = new Gui.Panel();
                sliderDots[i].size = Device.instance.GetSquareSize(0.02f);
                sliderDots[i].position = sliderSticks[i].position;
                // Each dot starts at its stick's left end, raised by a quarter of its own height.
                sliderDots[i].position.Y -= sliderDots[i].size.Y * 0.25f;
                sliderDots[i].texture = "hazarddot";
                gui.AddPanel(sliderDots[i]);
            }
        }

        public override void Process(float time)
        {
            float percent = 1;
            // percent stays 0 during the delay, eases from 0 to 1 over 0.25 along a sine curve,
            // then stays 1; halfway through the slide, 1 − 0.5 = 0.5 gives sin(π/4) ≈ 0.707.
            if (initialTime > 0)
            {
                initialTime -= time;
                percent = 0;
            }
            else if (dotTimer > 0)
            {
                dotTimer -= time;
                if (dotTimer < 0)
                    dotTimer = 0;
                percent = 1 - (dotTimer / 0.25f);
                percent = (float)Math.Sin(percent * MathHelper.PiOver2);
            }
            

            for (int i = 0; i < sliderDots.Length; ++i)
            {
                sliderDots[i].position.X = sliderSticks[i].position.X;
                // The offset is stick width × eased percent × 0.95 × stat percentage; for a stick
                // 0.1 wide at 0.707 and a stat of 0.8, the dot sits about 0.054 right of the
                // stick's left end.
                sliderDots[i].position.X += sliderSticks[i].size.X * percent * 0.95f * percentages[i];                
            }

            base.Process(time);
        }

        public override void Render(GraphicsDevice device)
        {
            int index = 0;
            // A tag and its value share one panel index, drawn as label then value.
            foreach (String s in tags)
            {
                drawText(device, index, s, true, true);
                drawText(device, index, values[index], false, true);
                index++;
            }
            
            base.Render(device);
        }
    }
}
