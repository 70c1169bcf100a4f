/*
 * Drives the player ship each frame: it eases a warp aspect-ratio change, toggles the map scene on
 * Start, turns control input into roll, pitch, yaw and speed, then rotates and moves the owner's
 * world matrix and keeps a looping jet sound in step with speed. Static fields let other code
 * start a warp and read the look direction and angles without a reference to the module. Process
 * runs the warp before input because input checks currentWarpTime, and it rebuilds the projection
 * after both. fovModifier is computed last, so it takes effect on the next frame.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SpaceShooter
{
    class SpaceShipInputModule : PlayerInputModule
    {
        /// <summary>
        /// Set by the constructor, so it points to the most recently constructed module.
        /// </summary>
        public static SpaceShipInputModule instance = null;
        public static float aspectRatioModifier = 1f;
        public static float fovModifier = 1f;

        public static float AspectRatioModifier
        {
            set { aspectRatioModifier = value; }
        }

        /// <summary>
        /// Warp state: aspectRatioCurrent holds the starting modifier, warpTime the total duration
        /// and currentWarpTime the time remaining.
        /// </summary>
        static float aspectRatioDestination = 0f;
        static float aspectRatioCurrent = 0f;
        static float warpTime = 0f;
        static float currentWarpTime = 0f;
        static float currentRollAngle = 0f;
        public static float currentPitchAngle = 0f;
        public const float UpgradeAmount = 0.5f;

        public const float BaseSpeed = 5f;

        public static bool allowInput = true;
        public static bool drawGui = true;
        static bool lookingBackwards = true;

        private Vector2 viewAngles = Vector2.Zero;

        private float speed;
        public float Speed { get { return speed; } }

        ThrustModule thrustModule;
        private float maxSpeed = BaseSpeed;

        public SpaceShipInputModule(ModuleObject entity, ThrustModule mod)
            : base(entity)
        {
            thrustModule = mod;
            speed = maxSpeed;
            instance = this;
        }

        public float TotalMaxSpeedPercent
        {
            // Divides by 6, the speed reached after two upgrades (5 + 2 × 0.5), so at base speed
            // this gives about 0.83.
            get { return maxSpeed / 6f; }
        }

        public float RawSpeedPercent
        {
            get { return speed / maxSpeed; }
        }

        public float SpeedPercent
        {
            get { return TotalMaxSpeedPercent * RawSpeedPercent; }
        }

        public float ThrustPercent
        {
            get
            {
                if (thrustModule != null)
                {
                    return thrustModule.ThrustPercent;
                }
                return 0f;
            }
        }


        public float MaxSpeed
        {
            get { return maxSpeed; }
        }

        MapScene mapScene;

        public MapScene MapScene
        {
            set { mapScene = value; }
        }

        /// <summary>
        /// ProcessWarp acts only while currentWarpTime is positive, so a time of zero or less
        /// leaves the modifier unchanged.
        /// </summary>
        public static void Warp(float dest, float time)
        {
            warpTime = time;
            currentWarpTime = time;
            aspectRatioDestination = dest;
            aspectRatioCurrent = aspectRatioModifier;
        }

        public void Upgrade()
        {
            maxSpeed += UpgradeAmount;
        }

        void ProcessWarp(float time)
        {
            if (currentWarpTime > 0f)
            {
                currentWarpTime -= time;
                if (currentWarpTime <= 0f)
                {
                    currentWarpTime = 0f;
                    aspectRatioModifier = aspectRatioDestination;
                }
                else
                {

                    float diff = aspectRatioDestination - aspectRatioCurrent;
                    // Linear interpolation between start and destination; for example, start 1,
                    // destination 2, warpTime 2 and 0.5 remaining give 1 + 0.75 × 1 = 1.75.
                    aspectRatioModifier = aspectRatioCurrent + (1f - (currentWarpTime / warpTime)) * diff;
                }
            }
        }

        void ProcessMapScene()
        {
            const Input.EButton button = Input.EButton.Start;
            // Start opens or closes the map only after the first-launch hint is done and while no
            // message box, menu or gamble scene is open.
            if (Input.instance.IsClicked(button) 
                && PersistentData.instance.DoneHint(PersistentData.EHint.EFirstLaunch) 
                && !MessageBoxScene.MessageBoxSceneActive 
                && !InGameMenu.InGameMenuActive 
                && !GambleScene.Open)
            {
                if (mapScene == null)
                {
                    mapScene = new MapScene();
                    Scene.AddScene(mapScene, Device.instance.GraphicsDevice);
                }
                else
                {
                    Scene.RemoveScene(mapScene);
                    mapScene = null;
                }
            }
        }

        public override void Init()
        {
            base.Init();

            setPerspective();
        }

        public override void Deinit()
        {
            base.Deinit();
            stopSound();
        }

        public static bool LookingBackwards
        {
            get { return lookingBackwards; }
        }

        void debugInput()
        {
        }

        bool shouldProcessInput()
        {
            if (mapScene != null)
            {
                return false;
            }

            if (InGameMenu.InGameMenuActive)
            {
                return false;
            }

            return active;
        }

        void ProcessInput(float time)
        {
            debugInput();

            // Both values are reset each frame, so looking backwards lasts only while the control
            // reports it, and the rotation deltas never build up across frames.
            lookingBackwards = false;

            viewAngles = Vector2.Zero;
            Matrix initWorld = owner.World;
            initWorld.Translation = Vector3.Zero;
            float yaw = 0f;


            if (!allowInput)
            {
                // With input disabled, the ship stays still for this frame; Process then raises
                // speed to its 0.1 floor.
                speed = 0f;
            }
            else
            {
                if (shouldProcessInput())
                {
                    float speedMod = BaseSpeed * time;
                    float angleMod = 1.5f * time;


                    float yawMod = 1.5f * time;


                    lookingBackwards = Controls.instance.ReverseLooking();
                 
                    viewAngles.Y += Controls.instance.Roll() * -angleMod;

       

                    viewAngles.X += Controls.instance.Pitch() * -angleMod;


                    // speed change
                    if (currentWarpTime > 0f)
                    {
                        // During a warp the ship accelerates at the full rate, whatever the speed
                        // control says.
                        speed += 1f * speedMod;
                    }
                    else
                    {
                        speed += Controls.instance.Speed() * speedMod;
                    }

                    yaw = Controls.instance.Yaw() * -yawMod;

                    speed = MathHelper.Clamp(speed, 0f, maxSpeed);
                }
            }

            // Turn damping: rotation is scaled by 1 minus speed fraction × raw thrust fraction, so
            // at full speed and full thrust the ship cannot turn, and at half of each it turns at
            // 0.75 of the rate.
            float non = (1f - RawSpeedPercent * thrustModule.RawThrustPercent);
            float mod = non;
            Matrix newWorld = Matrix.Identity;
            // The rotations are multiplied in before owner.World, so they act in the ship's own
            // frame rather than in world axes.
            newWorld *=  Matrix.CreateRotationZ(viewAngles.Y * mod);
            newWorld *= Matrix.CreateRotationX(viewAngles.X * mod);
            newWorld *= Matrix.CreateRotationY(yaw * mod);
            newWorld *= owner.World;
            currentRollAngle += viewAngles.Y * mod;
            currentPitchAngle += viewAngles.X * mod;

             float thrust = 1f;
            if (thrustModule != null)
            {
                thrust = thrustModule.Thrust;
            }
            // Moves along the newly rotated forward vector by speed × thrust × time.
            newWorld *= Matrix.CreateTranslation(newWorld.Forward * speed * thrust * time);


             MainShip.instance.CurrentSpeed = speed * thrust;

            if (Audio.instance.Active)
            {
                if (speed > 0f)
                {
                    // The looping sound is created lazily at zero volume; its volume then follows
                    // a quarter of SpeedPercent each frame.
                    if (jetSound == null)
                    {
                        Audio.SoundInfo info = new Audio.SoundInfo();
                        info.volume = 0f;
                        info.loop = true;

                        jetSound = Audio.instance.Play("jet", info);
                    }
                    jetSound.Volume = SpeedPercent * 0.25f;
                }
                else {
                    stopSound();
                }
            }

            owner.World = newWorld;

        }

        SoundEffectInstance jetSound = null;
		
		/// <summary>
		/// Also called from Deinit, so the looping instance is stopped and disposed together with
		/// the module.
		/// </summary>
		void stopSound() {
			if (jetSound != null) {
				jetSound.Stop();
				jetSound.Dispose();
				jetSound = null;
			}
		}

        public static float CurrentRollAngle
        {
            get
            {
                // The sign flips while looking backwards, so readers see roll as it looks from the
                // reversed view.
                if (lookingBackwards)
                {
                    return -currentRollAngle;
                }

                return currentRollAngle;
            }
        }

        void setPerspective()
        {
            float ar = Device.instance.AspectRatio;

            ar *= aspectRatioModifier;

            // Both projections share the same field of view and aspect ratio and differ only in
            // far plane, 100 against 500. The method runs every frame so that warp and speed
            // changes show up.
            scene.CameraData.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(60f * fovModifier),
                ar, 0.075f, 100.0f);

            scene.CameraData.LongProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(60f * fovModifier),
                ar, 0.075f, 500.0f);
        }

        public override void Process(float time)
        {
            ProcessWarp(time);

            ProcessMapScene();

            ProcessInput(time);

            setPerspective();

            // slow down
            if (speed < 0.1f)
            {
                speed = 0.1f;
            }
            else if (time > 0f)
            {
                speed *= 0.99f;
            }

            // Narrows the view by up to 20% at full speed and thrust; for example, raw speed 1 and
            // thrust 0.5 give 0.9, which is 54 degrees.
            fovModifier = 1f - RawSpeedPercent * thrustModule.ThrustPercent * 0.2f;
        }
    }
}
