/*
 * Turns the right trigger into ship thrust that builds up while fuel lasts and falls back
 * otherwise, and drives a camera shake and a looping engine sound from it. A second class keeps a
 * small list of combat objects. Each Process call updates thrust from input and the fuel in the
 * shared PersistentData, clamps it, then lets processShake scale or tear down the shake and sound.
 * Deinit removes the shake and stops the sound so neither outlives the module. The upgrade methods
 * only raise maxThrust or burnTime.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MyFramework;


namespace SpaceShooter
{
    internal class ThrustModule : ProcessModule
    {
        private float thrust = 1;
        private SoundEffectInstance thrustSound;
        private float maxThrust;
        private float burnTime = BasicBurnTime;
        private float totalMaxThrust;
        private int cameraShake;

        public const float BasicThrustAmount = 1.5f;
        public const float ThrustUpgradeAmount = 0.25f;
        public const float BasicBurnTime = 30;
        public const float BurnTimeUpgrade = 8;
        public const int MaxThrustUpgrades = 2;
        public const int MaxFuelTankUpgrades = 2;

        public ThrustModule(ModuleObject obj, float amount) : base(obj)
        {
            this.maxThrust = amount;
            // Ceiling reached with both thrust upgrades: 1.5 + 2 × 0.25 = 2.0, used to express the
            // current capacity as a fraction.
            this.totalMaxThrust = BasicThrustAmount + MaxThrustUpgrades * ThrustUpgradeAmount;
        }

        public override void Deinit()
        {
            base.Deinit();
            CameraShake.instance.RemoveGlobalShake(cameraShake);
            stopSound();
        }

        public void UpgradeThrust()
        {
            maxThrust += ThrustUpgradeAmount;
        }

        public void UpgradeBurnTime()
        {
            burnTime += BurnTimeUpgrade;
        }

        public float Thrust
        {
            get { return thrust; }
        }

        public float BurnTime
        {
            get { return burnTime; }
        }


        public float TotalMaxThrustPercent
        {
            // Fraction of the fully upgraded capacity; e.g. with maxThrust 1.5 this gives 1.5 /
            // 2.0 = 0.75.
            get { return maxThrust / totalMaxThrust; }
        }


        public float RawThrustPercent
        {
            get
            {
                // thrust rests at 1 and peaks at 1 + maxThrust, so this maps it to 0..1; e.g.
                // maxThrust 1.5 and thrust 1.75 give 0.75 / 1.5 = 0.5.
                return (thrust - 1.0f) / maxThrust;
            }
        }

        public float ThrustPercent
        {
            get
            {
                // Scales the 0..1 throttle by upgrade level, so an engine that is not fully
                // upgraded reports below 1 even at full burn (0.75 with maxThrust 1.5).
                return TotalMaxThrustPercent * RawThrustPercent;
            }
        }

        private void processShake()
        {
            // Shake strength and engine volume both follow speed times throttle; if either is zero
            // the else branch tears both down.
            float shake = SpaceShipInputModule.instance.RawSpeedPercent * RawThrustPercent;

            if (shake > 0)
            {
                // An id of 0 means no shake is held; CameraShake hands out ids starting at 1, so 0
                // never matches a real shake.
                if (cameraShake == 0)
                {
                    // Created once and then kept alive by SetShakePersistence, so its one-second
                    // timeout never removes it while thrust continues.
                    cameraShake = CameraShake.instance.AddGlobalShake(1.0f, 80.0f, 0.0025f);
                }

                CameraShake.instance.SetShakePersistence(cameraShake, shake);

                if (Audio.instance.Active)
                {
                    // The loop starts silent and is reused across frames; its volume is set from
                    // shake straight after.
                    if (thrustSound == null)
                    {
                        Audio.SoundInfo info = new Audio.SoundInfo();
                        info.volume = 0;
                        info.loop = true;
                        thrustSound = Audio.instance.Play("thrust", info);
                    }
                    thrustSound.Volume = shake;
                }
            }
            else
            {
                // Removing the shake and zeroing the id lets the next thrust create a fresh one.
                if (cameraShake != 0)
                {
                    CameraShake.instance.RemoveGlobalShake(cameraShake);
                    cameraShake = 0;
                }

                stopSound();
            }
        }

        private void stopSound()
        {
            if (thrustSound != null)
            {
                thrustSound.Stop();
                thrustSound.Dispose();
                thrustSound = null;
            }
        }


        //apply thrust
        public override void Process(float time)
        {
            base.Process(time);

            Input input = Input.instance;

            if ((PersistentData.instance.Fuel > 0) && input.IsPressed(Input.EButton.RightTrigger))
            {
                // Thrust climbs by maxThrust per second, so from rest it reaches the 1 + maxThrust
                // cap in one second; releasing the trigger lowers it at the same rate.
                thrust += time * maxThrust;

                //burn some fuel
                PersistentData.instance.Fuel -= time * 0.75f;
                // Fuel drains at 0.75 units per second of held trigger and is floored at zero, so
                // the Fuel > 0 check above stops thrust once it is empty.
                PersistentData.instance.Fuel = MathHelper.Max(PersistentData.instance.Fuel, 0);
            }
            else
            {
                thrust -= time * maxThrust;
            }

            // The clamp keeps thrust within 1..1 + maxThrust, so RawThrustPercent stays within
            // 0..1 and thrust never drops below rest.
            thrust = MathHelper.Clamp(thrust, 1, 1 + maxThrust);
            processShake();
        }
    }

    //Class that keeps track of all the objects that have a state machine
    internal class RegisteredCombatObjects
    {
        /// <summary>
        /// Pairs an object's state machine with its target picker; Remove matches entries by the
        /// state machine owner's id.
        /// </summary>
        public class Item
        {
            public StateMachineModule stateMachine;
            public PickTargetModule pickTargetModule;
        }

        public List<Item> List
        {
            get { return list; }
        }

        /// <summary>
        /// Removes only the first entry whose owner id matches and returns at once, so the list is
        /// not changed while the foreach continues; an unknown id leaves the list untouched.
        /// </summary>
        public void Remove(int id)
        {
            foreach (Item item in list)
            {
                if (item.stateMachine.Owner.Id == id)
                {
                    list.Remove(item);
                    return;
                }
            }
        }

        private List<Item> list = new List<Item>(12);
    }
}
