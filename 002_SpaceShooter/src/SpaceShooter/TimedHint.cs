/*
 * Waits for a given time, then replaces itself with a pausing message box showing its text,
 * handing on the follow-up scene set through Next.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class TimedHint : Scene
    {
        string text;
        float timeout;
        Scene next;

        public TimedHint(string txt, float time) : base()
        {
            text = txt;
            timeout = time;
        }

        public Scene Next
        {
            set
            {
                next = value;
            }
        }

        public override void Process(float time)
        {
            base.Process(time);
            
            timeout -= time;

            // Fires in the first update where the countdown reaches zero or below. For example, 2
            // seconds at 0.5 per update fires on the fourth update.
            if (timeout <= 0.0f)
            {
                RemoveScene(this);
                AddScene(new PausingMessageBoxScene(text, next), Device.instance.GraphicsDevice);
            }
        }
    }
}
