/*
 * Counts a lifetime down on each Process call and, once it reaches zero or below, calls the
 * overridable timedOut hook and then flags the owner for removal.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    internal class TimedRemovalModule : ProcessModule
    {
        float timeout;

        public TimedRemovalModule(ModuleObject obj, float time) : base(obj)
        {
            timeout = time;
        }

        /// <summary>
        /// Runs before the removal flag is set, so subclasses can act on the owner first.
        /// </summary>
        protected virtual void timedOut()
        {
        }

        public override void Process(float time)
        {
            base.Process(time);
            timeout -= time;

            if (timeout <= 0)
            {
                timedOut();
                owner.Remove = true;
            }
        }
    }
}
