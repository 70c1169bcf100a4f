/*
 * Loads sound effects by name and plays them from a pool of reusable SoundEffectInstances kept per
 * name. A new instance is created only when none in the pool is stopped. The Active flag gates all
 * playback: while it is false, Play does nothing and the SoundInfo overload returns null. A sound
 * must be registered with Add before it can be played.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
namespace SpaceShooter
{
    class Audio
    {
        static public Audio instance = new Audio();

        /// <summary>
        /// Playback settings for one Play call. pitch defaults to 0 and volume to 1.
        /// </summary>
        public class SoundInfo
        {
            public float pitch;
            public bool loop;
            public float volume = 1.0f;
        };
        
        public void Init()
        {
        }

        /// <summary>
        /// Disposes every loaded SoundEffect and empties the name table, but the per-name instance
        /// lists in playingSounds are kept.
        /// </summary>
        public void Deinit()
        {
            foreach (Sound sound in sounds.Values)
            {
                sound.soundEffect.Dispose();
            }
            sounds.Clear();
        }
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }
        /// <summary>
        /// Loads the effect from content/sounds/ using the given name. Dictionary.Add throws on a
        /// name that was already added.
        /// </summary>
        public void Add(String name)
        {            
            Sound sound = new Sound();
            sound.soundEffect = MyFramework.LocalServiceProvider.instance.ContentManager.Load<SoundEffect>("content/sounds/" + name);
            sounds.Add(name, sound);
        }

        /// <summary>
        /// Returns the first stopped instance for the name, or appends a new one. Removing an item
        /// inside foreach would break the enumerator, so the scan stops at the first disposed
        /// instance, removes it and starts over. For example, [disposed, playing] becomes [playing]
        /// and then [playing, new], and the new instance is returned.
        /// </summary>
        private SoundEffectInstance getSoundEffectInstance(String name)
        {
            if(!playingSounds.ContainsKey(name))
            {
                playingSounds[name] = new List<SoundEffectInstance>(32);
            }
            bool haveInstance = false;
            while (false == haveInstance)
            {
                bool found = false;
                foreach(SoundEffectInstance instance in playingSounds[name])
                {
                    if(instance.IsDisposed)
                    {
                        playingSounds[name].Remove(instance);
                        found = true;
                        break;
                    }
                    if (instance.State == SoundState.Stopped)
                    {                        
                        return instance;
                    }
                }
                if (false == found)
                {
                    haveInstance = true;
                }
            }
            // sounds[name] throws KeyNotFoundException if the name was never passed to Add.
            playingSounds[name].Add(sounds[name].soundEffect.CreateInstance());
            return playingSounds[name][playingSounds[name].Count - 1];
        }

        public void Play(String name)
        {
            if (active)
            {
                SoundEffectInstance instance = getSoundEffectInstance(name);
                // A reused instance may have been looping from an earlier call, so looping is
                // switched off here. Pitch and volume are not reset and keep their last values.
                instance.IsLooped = false;
                instance.Play();
            }
        }

        /// <summary>
        /// The instance is returned so a caller can later stop or adjust a looping sound.
        /// </summary>
        public SoundEffectInstance Play(String name, SoundInfo info)
        {
            if (active)
            {
                SoundEffectInstance instance = getSoundEffectInstance(name);

                instance.IsLooped = info.loop;
                instance.Pitch = info.pitch;
                instance.Volume = info.volume;
                instance.Play();
                return instance;
            }
            return null;
        }
        private class Sound
        {
            public SoundEffect soundEffect;
        }

        private Dictionary<String, Sound> sounds = new Dictionary<String, Sound>(12);
        private Dictionary<String, List<SoundEffectInstance>> playingSounds = new Dictionary<String, List<SoundEffectInstance>>(32);

        /// <summary>
        /// Starts true, so sounds play until Active is set to false.
        /// </summary>
        private bool active = true;
    }
}
