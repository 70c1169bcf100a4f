/*
 * Keeps a shield value that absorbs incoming damage and returns whatever it couldn't take. The
 * shield regenerates at 5 points per second once regenerationDelay seconds pass without a hit.
 * Damage restarts the delay, and Process counts it down, then refills up to maxValue. doFX is the
 * hook that subclasses use to react to an absorbed hit.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class ShieldModule : ProcessModule
    {
        float currentValue = 0.0f;
        float maxValue = 500f;
        readonly float regenerationValue = 5.0f;
        float regenerationDelay;
        float delayBeforeRegeneration = 0.0f;

        public ShieldModule(ModuleObject obj, float strength, float regenDelay)
            : base(obj)
        {
            regenerationDelay = regenDelay;
            delayBeforeRegeneration = regenerationDelay;
            maxValue = strength;
            currentValue = strength;
        }

        public void Upgrade(float strengthPercentage, float regenDelayPercentage)
        {
            // Only the maximum grows; the current value is left as it is. So a 500 shield upgraded
            // by 1.2 gets a 600 cap that regeneration fills.
            maxValue *= strengthPercentage;
            regenerationDelay *= regenDelayPercentage;
            delayBeforeRegeneration *= regenDelayPercentage;
        }

        public float MaxValue
        {
            get { return maxValue; }
        }

        public float CurrentValue
        {
            get { return currentValue; }
            set { currentValue = value; }
        }

        protected virtual void doFX()
        {
        }

        // returns the amount of damage left after shields have absorbed what they can
        public int Damage(int amount)
        {
            // Every hit restarts the regeneration delay, even one that is fully absorbed.
            delayBeforeRegeneration = regenerationDelay;
            if (currentValue >= amount)
            {
                currentValue -= amount;
                doFX();
                return 0;
            }
            else
            {
                // The shield's fractional part is dropped before subtracting: a 2.7 shield against
                // 10 damage returns 8. doFX doesn't run when the shield breaks.
                amount -= (int)currentValue;
                currentValue = 0.0f;
                return amount;
            }
        }

        public float Percent()
        {
            return currentValue / maxValue;
        }

        public override void Process(float time)
        {
            if (currentValue < maxValue)
            {
                if (delayBeforeRegeneration > 0)
                {
                    delayBeforeRegeneration -= time;
                    if (delayBeforeRegeneration > 0)
                        return;
                    // don't delay another frame
                    delayBeforeRegeneration = 0;
                }
                // The full frame time counts toward regeneration even on the frame the delay ran
                // out; the overshoot past zero isn't deducted.
                currentValue += regenerationValue * time;
                currentValue = Math.Min(currentValue, maxValue);
            }
        }
    }
}
