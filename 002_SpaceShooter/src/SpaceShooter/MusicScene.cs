/*
 * Scenes that play a looping music track with volume fades, plus a fade scene whose alpha follows
 * its timer. MusicScene starts the track silent and raises it to full over 2 time units. Once
 * isComplete is true, it lowers the volume over 3 units and removes itself. Deinit stops and
 * disposes the track, then calls the complete hook; subclasses supply the track name and
 * completion test.
 */
using System;
using MyFramework;

namespace SpaceShooter
{
    class FullScreenFadeFromBlackScene : FullScreenFadeScene
    {
        /// <summary>
        /// Alpha is the remaining timeout over 0.5, so 0.25 left gives 0.5.
        /// </summary>
        protected override float getAlpha()
        {
            return timeout / 0.5f;
        }
    }



    class MusicScene : Scene
    {
        private Microsoft.Xna.Framework.Audio.SoundEffectInstance track = null;
        private float fadeOut = 0;
        private float fadeIn = 2;

        public override void Init(Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
        {
            base.Init(device);
            start();
        }

        protected virtual String getTrack()
        {
            return String.Empty;
        }

        protected virtual bool isComplete()
        {
            return true;
        }

        private void start()
        {
            // Playback starts at volume zero for the fade-in; while audio is off, track stays null
            // and Process retries.
            if (Audio.instance.Active)   
            {
                Audio.SoundInfo info = new Audio.SoundInfo();
                info.loop = true;
                info.volume = 0;
                track = Audio.instance.Play(getTrack(), info);
                fadeIn = 2;
            }
        }

        public override void Process(float time)
        {
            // Turning audio off drops the track, and it restarts with a fresh fade-in when audio
            // returns.
            if (Audio.instance.Active == false)
            {
                stop();
                return;
            }

            if (track == null)
            {
                start();
                return;
            }

            if (fadeOut > 0)
            {
                fadeOut -= time;
                if (fadeOut < 0)
                {
                    Scene.RemoveScene(this);
                    return;
                }
                else
                {
                    track.Volume = fadeOut / 3.0f;
                    return;
                }
            }

            if (fadeIn > 0)
            {
                fadeIn -= time;
                if (fadeIn < 0)
                    fadeIn = 0;
                // Example: 1.5 units into the fade-in, fadeIn is 0.5 and the volume is 0.75.
                track.Volume = 1 - (fadeIn / 2.0f);
            }

            if (isComplete())
                fadeOut = 3;

            base.Process(time);
        }

        protected virtual void complete()
        { }

        private void stop()
        {
            if (track != null)
            {
                track.Stop();
                track.Dispose();
                track = null;
            }
        }

        public override void Deinit()
        {
            base.Deinit();
            stop();
            complete();
        }
    }

    class DockedMusic : MusicScene
    {
        protected override String getTrack()
        {
            return "docked01";
        }

        protected override bool isComplete()
        {
            return (DockedScene.instance == null);
        }
    }
}
