/*
 * Runs an ambush encounter. Init builds the space box, starfield and player ship around the origin
 * and raises a warp-error alert. Process then spawns a number of small alien ships, scaled by
 * progression, one at a time on a ring of radius 180 facing the centre. The first spawn creates
 * and adds the objective scene, and every attacker is registered with it as a target.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using MyFramework;

namespace SpaceShooter
{
    class AmbushScene : SpaceScene
    {
        private AmbushInvasionObjectiveScene           ambushInvasionObjectiveScene;

        /// <summary>
        /// Seconds until the next spawn; the first attacker appears after 8 s. After the last
        /// attacker spawns it is left negative, so Process stops spawning.
        /// </summary>
        private float                           spawnDelay      = 8.0f;
        /// <summary>
        /// Total attackers for this ambush, fixed in Init. numAttackers counts down from it, and
        /// the two being equal marks the first spawn.
        /// </summary>
        private int                             attackersCount;
        private int                             numAttackers;

        /// <summary>
        /// Ids of the spawned attackers, in spawn order.
        /// </summary>
        private List<int>                       targets         = new List<int>(12);


        public AmbushScene() : base(EInitType.EPortal)
        {
        }

        override public void Init(GraphicsDevice device)
        {
            SpaceScene.spaceScene = this;
            // Records which system was selected when the ambush began.
            PersistentData.instance.OriginalAmbushIndex = PersistentData.instance.SelectSystem;
            // Grows from 4 with progression, and the cast truncates: progression 0.5 gives 4 + 2 =
            // 6, and 0.6 gives 4 + (int)2.4 = 6 as well.
            attackersCount = 4 + (int)(PersistentData.instance.GetProgressionPercentage()*4.0f);
            numAttackers = attackersCount;

            initGraphics();

            // The factory calls below run while this scene is the active scene, which is cleared
            // again afterwards; Process brackets its spawn the same way.
            Scene.activeScene = this;
            SpaceShipInputModule.Warp(1.0f, 2.0f);

            ObjectFactory.instance.CreateCurrentSpaceBox();
            
            Matrix initMatrix;
            initMatrix = Matrix.CreateTranslation(0.0f, 0.0f, 0.0f);
            

            ObjectFactory.instance.CreateStarfield(initMatrix);
            ObjectFactory.instance.CreateMainShip(initMatrix);

            Scene.activeScene = null;
            HUDTextScene.instance.addAlertText("Warp Error! Incorrect destination!", 5.0f, HUDTextScene.EAlertType.EAlarm);
            Audio.instance.Play("ui38");
        }

        override public void Process(float time)
        {
            if (spawnDelay > 0.0f)
            {
                spawnDelay -= time;
                if (spawnDelay < 0.0f)
                {
                    // create an alien enemy at a random angle, 180 units from the origin, facing the centre
                    Matrix rotMat = Matrix.CreateRotationY(Rand.instance.Float(0.0f, (float)Math.PI*2.0f));
                    // Rotating (0,0,180) about Y keeps the spawn point at height 0 on a circle in
                    // the XZ plane.
                    Vector3 pos = Vector3.Transform(new Vector3(0.0f, 0.0f, 180.0f), rotMat);
                    
                    Matrix mainMat = Matrix.CreateLookAt(pos, Vector3.Zero, Vector3.Up);
                    // CreateLookAt gives a view matrix. Its inverse is the world transform of an
                    // object at pos oriented toward the origin.
                    mainMat = Matrix.Invert(mainMat);
                    mainMat.Translation = pos;
                    
                    Scene.activeScene = this;
                    ModuleObject newMO = ObjectFactory.instance.CreateAlienSmallShip(mainMat, MainShip.instance.Id, true, 0.0f);
                    Scene.activeScene = null;

                    targets.Add(newMO.Id);
                    
                    // True only on the first spawn, before numAttackers is decremented, so the
                    // objective scene exists before the first addTarget call.
                    if (numAttackers == attackersCount)
                    {
                        ambushInvasionObjectiveScene = new AmbushInvasionObjectiveScene(SpaceScene.EInitType.EAmbush, null);
                        Scene.AddScene(ambushInvasionObjectiveScene, Device.instance.GraphicsDevice);
                    }
                    ambushInvasionObjectiveScene.addTarget(newMO);
                    numAttackers --;
                    // Later attackers follow at random intervals of 4–8 s.
                    if (numAttackers > 0)
                        spawnDelay = Rand.instance.Float(4.0f, 8.0f);
                }
            }
            base.Process(time);
        }
    }
}
