/*
 * Plays a danger track through the MusicScene base by supplying the track name and the condition
 * that ends it, and keeps at most one instance registered in a static field.
 */
using MyFramework;
using Microsoft.Xna.Framework.Audio;
using System;

namespace SpaceShooter
{
    class DangerMusicScene : MusicScene
    {
        public DangerMusicScene()
        {
        }

        static private DangerMusicScene instance = null;
        static public void AddDangerMusicScene()
        {
            // The track number advances only when the danger system changes, so returning to the
            // same system replays the same track; a negative DangerPlanet means no earlier danger
            // system, so the first one keeps the stored track.
            RemoveDangerMusicScene();
            if (PersistentData.instance.DangerPlanet != PersistentData.instance.CurrentSystem)
            {
                if (PersistentData.instance.DangerPlanet >= 0)
                {
                    PersistentData.instance.DangerTrack++;
                }
                PersistentData.instance.DangerPlanet = PersistentData.instance.CurrentSystem;
            }
            
            instance = new DangerMusicScene();
            Scene.AddScene(instance, SpaceShooter.Device.instance.GraphicsDevice);
        }

        static public void RemoveDangerMusicScene()
        {
            if (instance != null)
            {
                instance.End = true;
                instance = null;
            }
        }

        public bool End 
        {
            set { end = value; }
        }
        
        protected override String getTrack()
        {
            // A DangerTrack of 2 gives danger02.
            return "danger0" + PersistentData.instance.DangerTrack;
        }

        protected override bool isComplete()
        {
            // Ends when flagged through End, or once a docked scene exists.
            return end || (SpaceShooter.DockedScene.instance != null);
        }

        private bool end = false;
    }
}
