/*
 * Chooses a music intensity level from the combat situation around the player's ship.
 * DynamicMusicObject modules add themselves to a shared static list when initialised and leave it
 * when deinitialised. Process ranks intensity by how many combat objects are registered with the
 * main ship. When there are none, it falls back to whether any listed object lies within 200 units
 * of the camera.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using MyFramework;

namespace SpaceShooter
{
    class DynamicMusic
    {
        public class DynamicMusicObject : Module
        {
            public DynamicMusicObject(ModuleObject obj) : base(obj) {}
            public override void Init()
            {
                base.Init();
                DynamicMusic.List.Add(this);
            }
            public override void Deinit()
            {
                base.Deinit();
                List.Remove(this);
            }
        }
        /// <summary>
        /// Shared by all DynamicMusic instances. It holds every DynamicMusicObject between that
        /// object's Init and Deinit.
        /// </summary>
        public static List<DynamicMusicObject> List = new List<DynamicMusicObject>(16);
        
        private MusicScene musicScene;
        private float timeout;

        public DynamicMusic(MusicScene scene)
        {
            musicScene = scene;
        }

        private bool shipsWithinShortRangeRadar()
        {
            if (List.Count > 0)
            {
                // Compared against squared distances so no square root is needed: 200 squared is
                // 40000. The check is true as soon as any one listed object is inside that range.
                float maxDist = 200*200;
                foreach (DynamicMusicObject item in List)
                {
                    Matrix camWorld = SpaceScene.spaceScene.CameraData.World;
                    float dist = Vector3.DistanceSquared(camWorld.Translation, item.Owner.World.Translation);
                    if (dist < maxDist)
                        return true;
                }
            }
            return false;
        }

        public void Process(float time)
        {
            // don't reset too often
            if (timeout > 0.0f)
            {
                // While positive, the timeout swallows calls. The call that takes it below zero
                // rearms it to 8 and goes on to evaluate; for example, 0.5 left with time 1.0
                // gives -0.5, so it becomes 8 and this call proceeds.
                timeout -= time;
                if (timeout < 0.0f)
                    timeout = 8.0f;
                else
                    return;
            }

            int intensity = 0;
            if (MainShip.instance.RegisteredCombatObjects.List.Count > 0)
            {
                intensity = MainShip.instance.RegisteredCombatObjects.List.Count;
                // One or two combatants give 2, three or four give 3, and five or more give 4.
                // With no combatants, a nearby listed object gives 1, otherwise 0.
                switch (intensity)
                {
                    case 1:
                    case 2:
                        // hostile nearby.
                        intensity = 2;
                        break;
                    case 3:
                    case 4:
                        // heavy combat.
                        intensity = 3;
                        break;
                    default:
                        // overwhelming combat.
                        intensity = 4;
                        break;
                }
            }
            else if (this.shipsWithinShortRangeRadar())
            {
                // ships close by.
                intensity = 1;
            }
            else
            {
                // general business.
                intensity = 0;
            }
        }
    }
}
