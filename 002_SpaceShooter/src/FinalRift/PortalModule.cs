/*
 * Tracks each object flying through a chain of warp gates and, once it has passed every gate in
 * index order, runs the warp into the next system. GateEntered records gate indices per object id
 * and restarts that object's countdown. Process runs each frame: it checks the order, shows the
 * percentage on the HUD, ramps camera shake and a looping warp sound past the halfway mark, and
 * drops objects whose countdown ran out. When a finished warp's two-second countdown ends, Process
 * builds the ambush or arrival scene, or, for a rift portal into the last cluster, the ending
 * scenes, after which skipProcess halts further work. The shake handle, sound instance and fade
 * timer are shared by all objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using Microsoft.Xna.Framework.Audio;

namespace SpaceShooter
{
    class PortalModule : ProcessModule
    {
        /// <summary>
        /// Objects currently in a gate run, one per id; GateEntered creates entries and Process
        /// removes them once their countdown expires.
        /// </summary>
        List<RegisteredObject> registeredObjects = new List<RegisteredObject>(12);
        /// <summary>
        /// Objects to drop this frame. They are collected during the foreach over registeredObjects
        /// because that list can't change while it is enumerated, then removed and cleared after
        /// the loop.
        /// </summary>
        List<RegisteredObject> toRemove = new List<RegisteredObject>(12);
        /// <summary>
        /// Seconds an object may take between gates before its run is abandoned: 2 s normally, and
        /// 5 s until the first-warp hint is done.
        /// </summary>
        float timeout = 2.0f;
        /// <summary>
        /// Looping warp sound started by updateSound; null when not playing.
        /// </summary>
        SoundEffectInstance sound = null;
        /// <summary>
        /// Seconds left in the sound fade-out; processSound scales volume from 0.5 down to 0 as
        /// this falls from 1 to 0.
        /// </summary>
        float soundFade = 0;
        int portals = 0;
        /// <summary>
        /// Handle from CameraShake.AddGlobalShake; 0 means no shake is active, which
        /// updateCameraShake checks before adding one.
        /// </summary>
        int cameraShake = 0;
        /// <summary>
        /// True for a portal that selects the next cluster; it skips the ambush check and adds the
        /// level-up handling on arrival.
        /// </summary>
        bool riftPortal = false;

        class RegisteredObject
        {
            /// <summary>
            /// Seconds left before this object's run times out or, once warping, before the warp
            /// completes.
            /// </summary>
            public float currentTimeout = 0;
            public bool warping = false;
            /// <summary>
            /// Gate indices in the order they were first entered; warpValid requires them to read
            /// 0, 1, 2 and so on.
            /// </summary>
            public List<int> completedGates = new List<int>(32);
            /// <summary>
            /// Identifier passed to GateEntered; -1 until assigned.
            /// </summary>
            public int id = -1;
        };

        public PortalModule(ModuleObject obj, int size, bool clusterPortal) : base(obj)
        {
            portals = size;
            riftPortal = clusterPortal;

            // first time - increase timeout
            if (!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp))
                timeout *= 2.5f;
        }

        public int Portals
        {
            get { return portals; }
        }

        public override void Deinit()
        {
            base.Deinit();
            // Removing the shake and stopping the sound here keeps neither running after the
            // module is gone.
            CameraShake.instance.RemoveGlobalShake(cameraShake);
            stopSound();
        }

        /// <summary>
        /// Returns true when gates were entered strictly in index order from 0: [0,1,2] passes,
        /// while [0,2,1] fails at the second entry because 2 != 1. An empty list passes. Because
        /// GateEntered never re-adds an index, a wrong order can't be repaired by flying back
        /// through a gate.
        /// </summary>
        bool warpValid(RegisteredObject obj)
        {
            int exp = 0;
            foreach (int c in obj.completedGates)
            {
                if (c != exp)
                    return false;
                exp++;
            }
            return true;
        }

        /// <summary>
        /// Adds shake only in the second half of the run and maps percent 0.5..1 onto persistence
        /// 0..1; for example, 0.8 gives (0.8 - 0.5) / 0.5 = 0.6. The shake is created once, and
        /// after that only its persistence changes.
        /// </summary>
        void updateCameraShake(float percent)
        {
            if (percent > 0.5f)
            {
                if (cameraShake == 0)
                    cameraShake = CameraShake.instance.AddGlobalShake(1.0f, 80, 0.004f);
                percent -= 0.5f;
                percent /= 0.5f;
                CameraShake.instance.SetShakePersistence(cameraShake, percent);
            }
        }

        /// <summary>
        /// Called every frame, even after skipProcess is set, so a fade that has started still
        /// runs. Volume falls linearly from 0.5: 0.4 s into a fade soundFade is 0.6 and the volume
        /// is 0.3.
        /// </summary>
        void processSound(float time)
        {
            if (soundFade > 0)
            {
                soundFade -= time;
                // Clamping to exactly 0 makes the equality test below catch the end of the fade.
                if (soundFade < 0)
                    soundFade = 0;
                if (sound != null)
                {
                    if (soundFade == 0)
                    {
                        stopSound();
                        return;
                    }
                    sound.Volume = (soundFade / 1.0f) * 0.5f;
                }
            }
        }

        /// <summary>
        /// Stops and disposes the instance, then clears the field so updateSound can create a fresh
        /// one later.
        /// </summary>
        void stopSound()
        {
            if (sound != null)
            {
                sound.Stop();
                sound.Dispose();
                sound = null;
            }
        }

        /// <summary>
        /// Starts the looping sound silently the first time progress passes 0.5, then sets volume
        /// to (percent - 0.5) / 0.5 * 0.8; so 0.75 gives 0.4 and full progress gives 0.8. Nothing
        /// changes while a fade-out is running.
        /// </summary>
        void updateSound(float percent)
        {
            if (Audio.instance.Active)
            {
                if (soundFade <= 0 && percent > 0.5f)
                {
                    if (sound == null)
                    {
                        Audio.SoundInfo info = new Audio.SoundInfo();
                        info.loop = true;
                        info.volume = 0.0f;
                        sound = Audio.instance.Play("warp", info);
                    }

                    percent -= 0.5f;
                    percent /= 0.5f;

                    sound.Volume = percent * 0.8f;
                }
            }
        }

        /// <summary>
        /// Set once the ending scenes are queued, so later frames only fade the sound.
        /// </summary>
        bool skipProcess = false;
        public override void Process(float time)
        {
            base.Process(time);

            processSound(time);
            if (skipProcess)
                return;

            if (registeredObjects.Count > 0)
            {
                // process registered objects
                foreach (RegisteredObject obj in registeredObjects)
                {
                    // Text and colour for this object's HUD line; an empty string shows nothing.
                    string txt = string.Empty;
                    // Stays 0 unless the run timed out; a non-zero value selects the AddText
                    // overload that takes it as a float.
                    float remove = 0.0f;
                    Color color = PersistentData.instance.UIColor;

                    if (obj.warping)
                    {
                        txt = "Warp sequence 100% complete";
                        obj.currentTimeout -= time;

                        // wait for warp sound effect to finish
                        if (obj.currentTimeout <= 0)
                        {
                            // The shake is removed outright rather than faded, and the handle is
                            // cleared so a later run starts a new shake.
                            CameraShake.instance.RemoveGlobalShake(cameraShake);
                            cameraShake = 0;

                            // store the player's shield strength
                            float ss = MainShip.instance.ShieldModule.CurrentValue;

                            // turn on ambush if available
                            // check rift
                            if (!riftPortal && Types.instance.isUnlocked(Types.EUnlock.eAmbush) && PersistentData.instance.Disguise == PersistentData.EDisguise.ENone && Universe.instance.getCurrentCluster().isAmbush())
                                PersistentData.instance.Ambush = true;

                            CombatResultsScene.Reset();

                            // Ambush may already be true from elsewhere, because the check above
                            // only ever sets it. That check needs all four conditions: not a rift
                            // portal, ambush unlocked, no disguise and the current cluster flagged
                            // for ambush.
                            if (PersistentData.instance.Ambush)
                            {
                                // play warpin sound effect
                                Audio.instance.Play("warpin");

                                // ambush
                                ObjectFactory.instance.CreateAmbushScene();

                                // background music
                                Scene.AddScene(new AmbientMusicScene(), Device.instance.GraphicsDevice);
                                PersistentData.instance.MusicTrack++;
                            }
                            else
                            {
                                // A rift portal selects the next cluster and resets the system
                                // hover and selection to 0.
                                if (riftPortal)
                                {
                                    PersistentData.instance.HoverSystem = 0;
                                    PersistentData.instance.SelectSystem = 0;
                                    PersistentData.instance.ClusterWarpSelected = PersistentData.instance.CurrentCluster + 1;

                                    // on last portal, go to end game scene
                                    if (PersistentData.instance.ClusterWarpSelected == Universe.MaxClusters)
                                    {
                                        // Reaching MaxClusters means this rift is the last one:
                                        // the HUD is hidden, story scene 19 leads into the final
                                        // scene, and skipProcess stays set. The return also skips
                                        // the shield restore and the removal step below.
                                        SpaceShipInputModule.drawGui = false;
                                        FinalScene fscene = new FinalScene(Story.Endings(0));
                                        StoryScene sscene = new StoryScene(19, fscene);
                                        sscene.next = true;
                                        Scene.AddScene(sscene, Device.instance.GraphicsDevice);
                                        skipProcess = true;
                                        stopSound();
                                        // don't continue processing
                                        return;
                                    }
                                }

                                // play warpin sound effect
                                Audio.instance.Play("warpin");

                                // default scene
                                ObjectFactory.instance.CreateSpaceScene(SpaceScene.EInitType.EPortal);

                                // background music
                                Scene.AddScene(new AmbientMusicScene(), Device.instance.GraphicsDevice);
                                PersistentData.instance.MusicTrack++;

                                // next system
                                SystemObjectiveScene.instance.portalArrival();

                                // The first-warp hint is shown only once. Setting EFirstWarp also
                                // ends the longer 5 s gate timeout for any PortalModule created
                                // afterwards.
                                if (!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp))
                                {
                                    TimedHint hint = new TimedHint("Hint\nWell done! You've navigated the warp portal and arrived at the neighbouring planet! Now fly to the local Dock to continue your adventure!\n\nThe Dock shows up as a white triangle on your radars.\n\nCalneVo Hint:\nYou'll find the Dock by flying straight towards the planet!"
                                        , 2.0f);
                                    
                                    // The thrust hint is chained only when the fuel percentage is
                                    // above zero.
                                    if (PersistentData.instance.FuelPercentage > 0)
                                        hint.Next = new TimedHint("Hint\nTo move at a greater speed, use your ship's Thrust by pressing and holding the Right Shoulder button whilst moving forwards.\nEngaging the Thrust uses fuel, which can be replenished for free at any Dock.\n\nCalneVo Hint:\nKeep an eye on your fuel gauge (the right hand bar in the HUD), as it's handy to have some Thrust power available to get you out of sticky situations!"
                                            , 2.0f);

                                    Scene.AddScene(hint, Device.instance.GraphicsDevice);
                                    PersistentData.instance.SetHint(PersistentData.EHint.EFirstWarp);
                                }
                                else if (!PersistentData.instance.DoneHint(PersistentData.EHint.ESecondWarp))
                                {
                                    // The second warp only records that it happened; no hint is
                                    // shown.
                                    PersistentData.instance.SetHint(PersistentData.EHint.ESecondWarp);
                                }

                                if (riftPortal)
                                {
                                    // For CurrentCluster 2 this gives level 3 and remLevels 4, so
                                    // the text reads "You have 4 more rifts"; when remLevels is 1,
                                    // the plural s is dropped.
                                    int level = PersistentData.instance.CurrentCluster + 1;
                                    int remLevels = 6 - PersistentData.instance.CurrentCluster;
                                    string riftname = Types.instance.getRiftName(PersistentData.instance.CurrentCluster);
                                    string str = "Level " + level + ": " + riftname;
                                    // Concat joins the heading built above with the congratulation
                                    // text, giving a title line followed by the message.
                                    object s = str;
                                    str = string.Concat(s, "\nCongratulations! You made it to level ", level, "; '", riftname, "'! You have ", remLevels, " more rift", (remLevels > 1 ? "s" : ""), " to navigate before reaching your final destination!");

                                    Presence.Level(level);

                                    // items unlocked
                                    List<string> unlockTexts = new List<string>(32);
                                    // Each unlock text is appended followed by "! ", so two
                                    // entries A and B give "A! B! ".
                                    PersistentData.instance.TechTree.UnlockText(PersistentData.instance.CurrentCluster, unlockTexts);
                                    if (unlockTexts.Count > 0)
                                    {
                                        str += "\n\nTech Unlocked:\n";
                                        foreach (string unl in unlockTexts)
                                        {
                                            str += unl;
                                            str += "! ";
                                        }
                                    }

                                    // types unlocked
                                    string unlockedTypes = Types.instance.getUnlocked(PersistentData.instance.CurrentCluster);
                                    // Added only when getUnlocked returns a non-empty string.
                                    if (unlockedTypes != string.Empty)
                                    {
                                        str += "\n\nAlso Unlocked:\n";
                                        str += unlockedTypes;
                                        str += "!! ";
                                    }
                                    
                                    MessageBoxScene mbs = new MessageBoxScene(str);
                                    // The message box is not added directly; it is handed to the
                                    // StoryScene for text index level - 1.
                                    Scene.AddScene(new StoryScene(Story.LevelTextIndex(level - 1), mbs), Device.instance.GraphicsDevice);
                                }
                            }

                            // set shield strength
                            MainShip.instance.ShieldModule.CurrentValue = ss;
                        }
                    }
                    else
                    {
                        // An out-of-order run stays invalid until it times out. Every frame, the
                        // text turns red, the shake and sound are set to fade, and the options
                        // hint may show. The object isn't removed here; the countdown below still
                        // applies.
                        if (!warpValid(obj))
                        {
                            color = Color.Red;
                            txt = "Warp sequence incomplete";
                            CameraShake.instance.FadeGlobalShake(cameraShake, 1.0f);
                            cameraShake = 0;
                            soundFade = 1.0f;
                            optionsHint();
                        }
                        else
                        {
                            // Progress counts one more than the gates done. With 4 portals and 1
                            // gate done it is 2/5 = 40%. With 3 done it is 4/5 = 80%, giving shake
                            // persistence 0.6 and volume 0.48. With all 4 done it is 5/5 = 100%.
                            float c = (float)(obj.completedGates.Count + 1) / (portals + 1);
                            updateCameraShake(c);
                            updateSound(c);
                            c *= 100.0f;
                            txt = "Warp sequence ";
                            txt += (int)c;
                            txt += "% complete";

                            // All gates done: the object switches to warping with a 2 s countdown
                            // that GateEntered no longer resets, and SpaceShipInputModule.Warp is
                            // passed the same 2 s.
                            if (obj.completedGates.Count == portals)
                            {
                                float t = 2;
                                obj.currentTimeout = t;
                                obj.warping = true;

                                // play outwarp sound effect
                                Audio.instance.Play("warpout");

                                SpaceShipInputModule.Warp(0.01f, t);
                            }
                        }

                        // Also runs on the frame the warp starts, taking this frame's time off the
                        // new 2 s countdown.
                        obj.currentTimeout -= time;
                        // A countdown that ran out abandons the run: the object is queued for
                        // removal, a red message is shown with remove set to 1.0, and the shake
                        // and sound fade as they do for a bad order.
                        if (obj.currentTimeout <= 0)
                        {
                            toRemove.Add(obj);
                            Audio.instance.Play("ui01");
                            color = Color.Red;
                            txt = "Warp sequence incomplete";
                            remove = 1.0f;
                            CameraShake.instance.FadeGlobalShake(cameraShake, 1.0f);
                            cameraShake = 0;
                            soundFade = 1.0f;
                            optionsHint();
                        }
                    }

                    // display percentage complete
                    if (txt != string.Empty)
                    {
                        // Centres the text horizontally at 34% of the screen height: X is half the
                        // viewport width minus half the text width.
                        Vector2 dim = Text.instance.getDimensions(txt);
                        Vector2 pos = new Vector2(0.5f, 0.34f);
                        pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
                        pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
                        pos.X -= dim.X / 2;
                        if (remove == 0)
                            HUDTextScene.instance.SceneText.AddText(txt, pos, color, true);
                        else
                            HUDTextScene.instance.SceneText.AddText(txt, pos, color, remove);
                    }
                }

                // remove objects
                if (toRemove.Count > 0)
                {
                    foreach (RegisteredObject oo in toRemove)
                    {
                        registeredObjects.Remove(oo);
                    }

                    toRemove.Clear();
                }
            }
        }

        /// <summary>
        /// Shows the controls hint once, the first time a run fails by order or by timeout.
        /// </summary>
        void optionsHint()
        {
            // additional (misc) hints
            if (!PersistentData.instance.DoneHint(PersistentData.EHint.EOptions))
            {
                TimedHint hint = new TimedHint("Hint\nIf you're having trouble flying your ship, try changing the controls by choosing one of the three setups from the Options menu (Back button, then Options and Control scheme) or inverting the Y (pitch) control from the Options menu.", 1.0f);
                Scene.AddScene(hint, Device.instance.GraphicsDevice);
                PersistentData.instance.SetHint(PersistentData.EHint.EOptions);
            }
        }

        /// <summary>
        /// Called when object id passes gate index. An unknown id gets a new entry. The timeout
        /// restarts on each gate unless the object is already warping, so the warp countdown can't
        /// be extended. An index already recorded is ignored, so re-entering a gate neither repeats
        /// it nor fixes a bad order.
        /// </summary>
        public void GateEntered(int id, int index)
        {
            // find existing object
            RegisteredObject obj = null;
            foreach (RegisteredObject o in registeredObjects)
            {
                if (o.id == id)
                {
                    obj = o;
                    break;
                }
            }

            // if not found, create object
            if (obj == null)
            {
                obj = new RegisteredObject();
                obj.id = id;
                registeredObjects.Add(obj);
            }

            // reset timeout
            if (!obj.warping)
                obj.currentTimeout = timeout;

            // mark gate as completed
            if (!obj.completedGates.Contains(index))
                obj.completedGates.Add(index);
        }
    }
}
