/*
 * Plays background music as two looping sound instances that cross-fade between tracks taken from
 * a shuffled order of five loops. Each frame Process picks one of three modes. Once a docked scene
 * exists it fades out over 2 seconds. Otherwise it cross-fades while fadeTimeout runs, or waits on
 * trackChangeTimeout before starting the next cross-fade. The shuffled order and position are
 * static, so a new instance carries on where the last one stopped. stop releases both instances
 * when audio goes inactive and start rebuilds them when audio returns; after Deinit, Process does
 * nothing.
 */
using System.Collections.Generic;
using MyFramework;
using SpaceShooter;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SpaceShooter
{
    class AmbientMusicScene : Scene
    {
        /// <summary>
        /// Static so the play order and position survive across scene instances; a currentTrack of
        /// -1 means no order has been shuffled yet.
        /// </summary>
        static private int[] loopIndexes = null;
        static private int currentTrack = -1;

        /// <summary>
        /// Seconds until the next cross-fade; reset to a random 35–50 whenever a fade finishes.
        /// </summary>
        private float trackChangeTimeout = 10;
        private float fadeTime = 3;
        /// <summary>
        /// fadeTime is the length of the current fade and fadeTimeout counts it down to 0; their
        /// ratio drives the volumes of both loops.
        /// </summary>
        private float fadeTimeout = 3;

        private float loopVolume = 0.6f;

        /// <summary>
        /// Two slots: mainIndex holds the loop being faded in or playing, mixIndex the one fading
        /// out; the indexes swap on each track change.
        /// </summary>
        private SoundEffectInstance[] loops;

        private int mixIndex = 1;
        private int mainIndex = 0;

        /// <summary>
        /// Counts down from 2 seconds once docking is seen; 0 means no fade-out is in progress.
        /// </summary>
        private float fadeOutTime = 0;
        private bool finished = false;

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            start();
        }

        private void start()
        {
            if (Audio.instance.Active)
            {
                loops = new SoundEffectInstance[2];
                // The first instance ever shuffles the order; later ones move on to the next
                // track, so a new scene does not repeat the previous one.
                if (currentTrack < 0)
                {
                    initLoopIndexes();
                }
                else
                {
                    incCurrentTrack();
                }
                startCurrentLoop();
                loops[mixIndex] = null;

                // The new loop starts at volume 0 and fades in over 3 seconds through the
                // cross-fade branch of Process, with no outgoing loop.
                fadeTime = 3;
                fadeTimeout = 3;
            }
        }

        private void initLoopIndexes()
        {
            currentTrack = 0;
            List<int> avail = new List<int>(5);
            // Candidates are 1 to 5; each pick is removed from avail, so no value appears twice in
            // loopIndexes.
            for (int i = 0; i < 5; i++)
            {
                avail.Add(i + 1);
            }
            loopIndexes = new int[5];
            for (int i = 0; i < 5; i++)
            {
                int availIndex = Rand.instance.Int(0, avail.Count - 1);
                loopIndexes[i] = avail[availIndex];
                avail.RemoveAt(availIndex);
            }
        }

        public override void Process(float time)
        {
            if (finished) 
            {
                return;
            }

            if (!Audio.instance.Active)
            {
                stop();
                return; 
            }
            else if (loops == null)
            {
                // Audio came back after stop released the loops, so rebuild them and begin the
                // next track.
                start();
                return;
            }

            base.Process(time);

            if (fadeOutTime > 0)
            {
                fadeOutTime -= time;
                if (fadeOutTime < 0)
                {
                    fadeOutTime = 0;
                    Scene.RemoveScene(this);
                }
                else
                {
                    // Linear fade from full loop volume: with 1 second left, 1 / 2 * 0.6 = 0.3.
                    float volume = fadeOutTime / 2 * loopVolume;
                    if (loops[mixIndex] != null)
                    {
                        loops[mixIndex].Volume = volume;
                    }
                    if (loops[mainIndex] != null)
                    {
                        loops[mainIndex].Volume = volume;
                    }
                }
            }
            else if (SpaceShooter.DockedScene.instance != null)
            {
                // A docked scene ends the ambient music by starting a 2-second fade-out, after
                // which the scene removes itself.
                fadeOutTime = 2;
            }
            else if (fadeTimeout > 0)
            {
                fadeTimeout -= time;
                if (fadeTimeout < 0)
                {
                    fadeTimeout = 0;
                    // Fade done: dispose the outgoing loop and schedule the next change 35–50
                    // seconds away.
                    trackChangeTimeout = Rand.instance.Float(35, 50);
                    if (loops[mixIndex] != null)
                    {
                        loops[mixIndex].Dispose();
                        loops[mixIndex] = null;
                    }
                }
                else
                {
                    if (loops[mixIndex] != null)
                    {
                        // The old loop falls as the new one rises, so their sum stays at
                        // loopVolume: with fadeTime 15 and 5 seconds left, the old loop is 5 / 15
                        // * 0.6 = 0.2 and the new one is 0.4.
                        loops[mixIndex].Volume = (fadeTimeout / fadeTime) * loopVolume;
                    }
                    loops[mainIndex].Volume = (1 - (fadeTimeout / fadeTime)) * loopVolume;
                }
            }
            else
            {
                trackChangeTimeout -= time;
                if (trackChangeTimeout < 0)
                {
                    fadeTime = 15;
                    fadeTimeout = fadeTime;
                    incCurrentTrack();
                    // Swap slots so the playing loop becomes the outgoing one, then start the next
                    // track in the main slot over a 15-second fade.
                    int tempIndex = mainIndex;
                    mainIndex = mixIndex;
                    mixIndex = tempIndex;
                    startCurrentLoop();
                }
            }
        }

        private void incCurrentTrack()
        {
            ++currentTrack;
            // After the fifth track, reshuffle and restart at 0.
            if (currentTrack >= loopIndexes.Length)
            {
                initLoopIndexes();
            }
        }

        private void startCurrentLoop()
        {
            Audio.SoundInfo soundInfo = new Audio.SoundInfo();
            soundInfo.loop = true;
            soundInfo.volume = 0;
            // The asset name is the track number appended to loop0, so 3 gives loop03; it starts
            // silent and Process raises the volume.
            loops[mainIndex] = Audio.instance.Play("loop0" + loopIndexes[currentTrack], soundInfo);
        }

        private void stop()
        {
            if (loops != null)
            {
                foreach (SoundEffectInstance loopEffect in loops)
                {
                    if (loopEffect != null)
                    {
                        loopEffect.Stop();
                        loopEffect.Dispose();
                    }
                }
                // Setting loops to null lets Process call start again once audio is active.
                loops = null;
            }
        }

        public override void Deinit()
        {
            base.Deinit();
            stop();
            // Keeps Process from restarting the music after the scene is torn down.
            finished = true;
        }
    }
}
