/*
 * Builds the particle effects for missile, ship and mine hits and deaths through one shared
 * instance, and keeps no state between calls. Each method fills in new ParticleSystem objects with
 * timing, size, colour and texture settings. It then hands them to
 * Particles.instance.AddParticleSystem, to a ParticleTrackerModule bound to the struck object, or
 * to both. SmallShipHit and CapitalShipDeath also ask ObjectFactory for debris or a dying ship
 * while SpaceScene.spaceScene is Scene.activeScene, and set the active scene back to null
 * afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static SpaceShooter.Particles;

namespace SpaceShooter
{
    class Explosions
    {
        /// <summary>
        /// Shared instance; the hull modules in ships.cs call their effects through it.
        /// </summary>
        static public Explosions instance = new Explosions();

        /// <summary>
        /// Two emitters at pos: a short spray of small sparks, then a larger puff that rotates and
        /// fades from white to black.
        /// </summary>
        public void MissileDestroyed(Vector3 pos)
        {
            ParticleSystem ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 0.25f;
            ps.amount = 2;
            ps.frequency = 0.05f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.01f;
            ps.velocity = 0.4f;
            ps.size = new Vector2(0.025f, 0.05f);
            ps.texture = "explosion01";
            Particles.instance.AddParticleSystem(ps);

            // Reassigning ps starts a fresh system; the first one is already registered, so the
            // settings below do not touch it.
            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 0.2f;
            ps.frequency = 0.02f;
            ps.particleLifetime = 1.2f;
            ps.offset = 0.02f;
            ps.size = new Vector2(0.2f, 0.4f);
            ps.rotateSpeed = 0.1f;
            ps.texture = "explosion01";
            ps.startColor = Color.White;
            ps.endColor = Color.Black;
            Particles.instance.AddParticleSystem(ps);
        }

        /// <summary>
        /// percentage is the share of health already lost, 0 to 1, as computed by
        /// SmallShipHullModule.doDamageFX; it only lengthens the spark emitter's lifetime.
        /// </summary>
        public void SmallShipHit(Vector3 pos, Vector3 dir, ModuleObject obj, MeshWobbleModule meshWobbleModule, float percentage)
        {
            // The debris cloud and tracker modules below are created while the space scene is
            // active; at the end the active scene is set to null, not restored to an earlier
            // value.
            Scene.activeScene = SpaceScene.spaceScene;

            // Debris and a mesh wobble happen only when the random value exceeds 0.75; the wobble
            // is skipped for hulls built without a MeshWobbleModule, as capital ships and escorts
            // are.
            if (Rand.instance.Float() > 0.75f)
            {
                ObjectFactory.instance.CreateDebrisCloud(pos, dir * 10);
                if (meshWobbleModule != null)
                    meshWobbleModule.Wobble();
            }

            // v is the hit point in obj's local space, which the trackers take as their offset;
            // translated maps it back through obj.World to world space for the start position.
            Matrix m = Matrix.Invert(obj.World);
            Vector3 v = Vector3.Transform(pos, m);
            Vector3 translated = Vector3.Transform(v, obj.World);

            ParticleSystem ps = new ParticleSystem();
            ps.position = translated;
            // Example: with 75% of health lost, lifetime is 0.5 + 1.0 * 0.75 = 1.25.
            ps.lifetime = 0.5f + 1.0f * percentage;
            ps.frequency = 0.05f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.01f;
            ps.velocity = 0.4f;
            ps.size = new Vector2(0.01f, 0.025f);
            ps.texture = "explosion01";
            // Neither system in this method goes to Particles.instance directly; each is handed
            // only to a ParticleTrackerModule tied to obj.
            ParticleTrackerModule ptm = new ParticleTrackerModule(obj, v, ps);

            ps = new ParticleSystem();
            ps.position = translated;
            ps.lifetime = 1.0f;
            ps.frequency = 0.01f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.02f;
            ps.startColor = Color.DarkGray;
            ps.endColor = Color.Black;
            ps.size = new Vector2(0.1f, 0.1f);
            ps.texture = "smoke02";
            ptm = new ParticleTrackerModule(obj, v, ps);

            Scene.activeScene = null;
        }

        /// <summary>
        /// Same two-layer pattern as MissileDestroyed at a larger scale: fast sparks with amount 20
        /// and velocity 8, then two big rotating puffs fading white to black.
        /// </summary>
        public void CapitalShipDamage(Vector3 pos)
        {
            ParticleSystem ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 0.41f;
            ps.frequency = 0.2f;
            ps.particleLifetime = 1.0f;
            ps.offset = 0.5f;
            ps.size = new Vector2(0.25f, 0.5f);
            ps.texture = "explosion01";
            ps.velocity = 8;
            ps.amount = 20;
            Particles.instance.AddParticleSystem(ps);

            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 0.4f;
            ps.frequency = 0.1f;
            ps.particleLifetime = 1.0f;
            ps.offset = 0.25f;
            ps.size = new Vector2(1.0f, 2.0f);
            ps.rotateSpeed = 0.1f;
            ps.texture = "explosion01";
            ps.startColor = Color.White;
            ps.endColor = Color.Black;
            ps.amount = 2;
            ps.velocity = 0.1f;
            Particles.instance.AddParticleSystem(ps);
        }

        /// <summary>
        /// Spreads ten blasts along the hull's forward axis, each placed at a different angle
        /// around it, then adds a later wave of central blasts before creating the dying ship.
        /// </summary>
        public void CapitalShipDeath(ModuleObject obj)
        {
            float DISTANCE = 35.0f;
            Matrix mat = obj.World;
            Vector3 forward = mat.Forward;
            // With DISTANCE 35, start sits 17.5 units behind the centre along forward, and dis
            // moves it 3.5 units per step, so the ten points run from -17.5 to +14.
            Vector3 start = obj.World.Translation - (forward * (DISTANCE * 0.5f));
            Vector3 dis = forward * (DISTANCE / 10.0f);

            float delayStep = 0.5f;
            float delay = 0.0f;

            for (int i=0; i < 10; ++i)
            {
                // Only the rotation of obj.World is kept; it is then turned by i radians about the
                // ship's forward axis. The 4-unit up offset (1.6 * 2.5) therefore lands at a
                // different angle around the hull on each step.
                Matrix m = obj.World;
                m.Translation = Vector3.Zero;
                Matrix m1 = Matrix.CreateFromAxisAngle(m.Forward, i);
                m = m * m1;
                Vector3 up = Vector3.Transform(Vector3.Up * 1.6f * 2.5f, m);

                ParticleSystem ps = new ParticleSystem();
                ps.position = start + up;
                ps.lifetime = 0.2f;
                ps.frequency = 0.1f;
                ps.particleLifetime = 1.0f;
                ps.offset = 2.0f;
                ps.size = new Vector2(0.25f, 0.5f);
                ps.texture = "explosion01";
                ps.velocity = 8;
                ps.amount = 6;
                // Step i starts after i * 0.5 seconds plus up to 0.5 random: step 0 fires within
                // 0.5 seconds, step 9 between 4.5 and 5.0.
                ps.initialDelay = delay + Rand.instance.Float(0.0f, 0.5f);
                Particles.instance.AddParticleSystem(ps);

                ps = new ParticleSystem();
                ps.position = start + up;
                ps.lifetime = 0.21f;
                ps.frequency = 0.1f;
                ps.particleLifetime = 3.0f;
                ps.offset = 3.5f;
                ps.size = new Vector2(6, 8);
                ps.rotateSpeed = 0.1f;
                ps.texture = "explosion01";
                ps.startColor = Color.White;
                ps.endColor = Color.Black;
                ps.amount = 3;
                ps.velocity = 1.0f;
                ps.initialDelay = delay + Rand.instance.Float(0.0f, 0.5f);
                Particles.instance.AddParticleSystem(ps);

                // This blast sits on the centre line, at start without the up offset.
                ps = new ParticleSystem();
                ps.position = start;
                ps.lifetime = 0.21f;
                ps.frequency = 0.1f;
                ps.particleLifetime = 2.0f;
                ps.offset = 3.5f;
                ps.size = new Vector2(6, 8);
                ps.rotateSpeed = 0.1f;
                ps.texture = "explosion02";
                ps.startColor = Color.White;
                ps.endColor = Color.Black;
                ps.amount = 4;
                ps.velocity = 3.0f;
                // Delays run from 5.0 at i = 0 down to 4.1 at i = 9, so the point furthest along
                // forward goes off first.
                ps.initialDelay = 5.0f - 0.1f * i;
                Particles.instance.AddParticleSystem(ps);

                delay += delayStep;
                start += dis;
            }

            // The dying ship is created with the space scene active, and the active scene is
            // cleared to null afterwards.
            Scene.activeScene = SpaceScene.spaceScene;
            ObjectFactory.instance.CreateDyingMilitaryCapitalShip(obj);
            Scene.activeScene = null;
        }

        /// <summary>
        /// Spawns a ship debris cloud at the ship's position, then four emitters. Each emitter is
        /// both registered with Particles and passed to a tracker on obj with a zero offset.
        /// </summary>
        public void SmallShipDeath(ModuleObject obj, Vector3 dir)
        {
            Vector3 pos = obj.World.Translation;

            // Only the position is kept for the debris cloud; the ship's rotation is dropped.
            Matrix m2 = Matrix.CreateTranslation(pos);
            ObjectFactory.instance.CreateShipDebrisCloud(m2, dir, false);

            ParticleSystem ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 3.0f;
            ps.frequency = 0.1f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.2f;
            ps.size = new Vector2(0.4f, 0.6f);
            ps.rotateSpeed = 0.1f;
            ps.texture = "explosion01";
            ps.startColor = Color.White;
            ps.endColor = Color.Black;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);

            // A longer-lived rotating puff using the second explosion texture.
            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 1.5f;
            ps.frequency = 0.2f;
            ps.particleLifetime = 3.0f;
            ps.offset = 0.2f;
            ps.size = new Vector2(0.6f, 0.7f);
            ps.rotateSpeed = 0.5f;
            ps.texture = "explosion02";
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);

            // The two spark layers that follow differ in speed and count: 20 fast small sparks,
            // then 10 slower, larger ones.
            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 1;
            ps.frequency = 0.2f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.1f;
            ps.size = new Vector2(0.025f, 0.05f);
            ps.texture = "explosion01";
            ps.velocity = 4f;
            ps.amount = 20;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);

            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 2;
            ps.frequency = 0.2f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.1f;
            ps.size = new Vector2(0.05f, 0.1f);
            ps.texture = "explosion01";
            ps.velocity = 1;
            ps.amount = 10;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);
        }

        /// <summary>
        /// Same four-layer structure as SmallShipDeath at mothership scale, tinted green, with no
        /// debris cloud.
        /// </summary>
        public void AlienMotherShipDeath(ModuleObject obj)
        {
            Vector3 pos = obj.World.Translation;
            Matrix mat = Matrix.CreateTranslation(pos);

            ParticleSystem ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 3.0f;
            ps.frequency = 0.1f;
            ps.particleLifetime = 2.0f;
            ps.offset = 3.0f;
            ps.size = new Vector2(2.0f, 4.0f);
            ps.rotateSpeed = 0.1f;
            ps.texture = "explosion01";
            ps.startColor = Color.Green;
            ps.endColor = Color.Black;
            ps.amount = 3;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);

            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 1.5f;
            ps.frequency = 0.2f;
            ps.particleLifetime = 3.0f;
            ps.offset = 3.0f;
            ps.size = new Vector2(2.0f, 3.5f);
            ps.rotateSpeed = 0.5f;
            ps.texture = "explosion02";
            ps.startColor = Color.LightGreen;
            ps.amount = 3;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);

            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 1;
            ps.frequency = 0.2f;
            ps.particleLifetime = 2.0f;
            ps.offset = 1;
            ps.size = new Vector2(0.25f, 0.5f);
            ps.texture = "explosion01";
            ps.velocity = 5f;
            ps.amount = 20;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);

            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 2;
            ps.frequency = 0.2f;
            ps.particleLifetime = 2.0f;
            ps.offset = 1f;
            ps.size = new Vector2(0.25f, 0.75f);
            ps.texture = "explosion01";
            ps.velocity = 2;
            ps.amount = 10;
            Particles.instance.AddParticleSystem(ps);
            new ParticleTrackerModule(obj, Vector3.Zero, ps);
        }

        /// <summary>
        /// A small spray of 20 fast sparks plus a short pair of rotating puffs, all left in place
        /// at the mine's position.
        /// </summary>
        public void MineDeath(ModuleObject obj)
        {
            Vector3 pos = obj.World.Translation;

            ParticleSystem ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 0.41f;
            ps.frequency = 0.2f;
            ps.particleLifetime = 2.0f;
            ps.offset = 0.05f;
            ps.size = new Vector2(0.025f, 0.05f);
            ps.texture = "explosion01";
            ps.velocity = 4;
            ps.amount = 20;
            Particles.instance.AddParticleSystem(ps);

            ps = new ParticleSystem();
            ps.position = pos;
            ps.lifetime = 0.4f;
            ps.frequency = 0.1f;
            ps.particleLifetime = 1.0f;
            ps.offset = 0.025f;
            ps.size = new Vector2(0.2f, 0.3f);
            ps.rotateSpeed = 0.1f;
            ps.texture = "explosion01";
            ps.startColor = Color.White;
            ps.endColor = Color.Black;
            ps.amount = 2;
            ps.velocity = 0.1f;
            Particles.instance.AddParticleSystem(ps);
        }
    }
}
