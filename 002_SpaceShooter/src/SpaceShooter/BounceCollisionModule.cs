/*
 * Detects and resolves collisions between moving game objects by pushing them apart, giving them a
 * decaying bounce velocity and damaging both hulls. Every module that has run Init sits in one
 * static registry, and Init/Deinit mark it dirty. UpdateActiveLists then rebuilds each module's
 * own candidate list from the type-pair rules in shouldAddMod, so the lists go stale until it is
 * called. Each Process tests the module against its candidates and handles only the first hit. The
 * two subclasses switch detectCollisions on or off before running the base logic.
 */
using System;
using System.Collections.Generic;

using MyFramework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter{
    class BounceCollisionModule : ProcessModule {
        public enum ECollisionType {
            eAsteroid,
            eMainShip,
            eSmallShip,
            eBigShip,
            eMine
        }

        GeometryModule geometryModule;
        HullModule hullModule;
        ECollisionType collisionType;

        /// <summary>
        /// Registry of every module between its Init and Deinit calls, shared by all instances.
        /// </summary>
        static List<BounceCollisionModule> list = new List<BounceCollisionModule>(12);
        /// <summary>
        /// Dirty flag set by Init/Deinit so the costly rebuild in UpdateActiveLists runs only after
        /// the registry has changed.
        /// </summary>
        static bool update = false;

        /// <summary>
        /// The flag is cleared even when nothing was rebuilt, so repeated calls cost nothing until
        /// the next Init or Deinit.
        /// </summary>
        public static void UpdateActiveLists() {
            if (update) {
                foreach (BounceCollisionModule mod in list) {
                    mod.UpdateActiveList();
                }
            }
            update = false;
        }

        /// <summary>
        /// Modules this one tests against in Process. Collision is checked only from the side that
        /// lists the other, e.g. the main ship checks asteroids but an asteroid's list stays empty,
        /// yet both still take damage.
        /// </summary>
        List<BounceCollisionModule> activeList = new List<BounceCollisionModule>(64);
        /// <summary>
        /// Bounce velocity applied as a translation each Process call, then decayed.
        /// </summary>
        Vector3 velocity = Vector3.Zero;
        Vector3 lastPosition = Vector3.Zero;
        Vector3 direction = Vector3.Zero;

        /// <summary>
        /// Damage dealt to the other party's hull on contact, not to this one's; the Damage setter
        /// overrides it.
        /// </summary>
        int damage = 40;
        /// <summary>
        /// Subclasses rewrite this every frame before calling base.Process.
        /// </summary>
        protected bool detectCollisions = true;

        public BounceCollisionModule(ModuleObject obj, ECollisionType type, GeometryModule geom, HullModule hull)
            : base(obj) {
            geometryModule = geom;
            hullModule = hull;
            collisionType = type;
        }

        public override void Init() {
            base.Init();

            list.Add(this);

            update = true;
        }

        public override void Deinit() {
            base.Deinit();

            list.Remove(this);
            update = true;
        }

        /// <summary>
        /// Pair rules: a main ship tests asteroids, small ships, big ships and mines; a small ship
        /// tests only asteroids; every other type tests nothing.
        /// </summary>
        bool shouldAddMod(BounceCollisionModule mod) {
            if (collisionType == ECollisionType.eMainShip) {
                switch (mod.collisionType) {
                case ECollisionType.eAsteroid:
                case ECollisionType.eSmallShip:
                case ECollisionType.eBigShip:
                case ECollisionType.eMine:
                    return true;
                default:
                    break;
                }
            } else if (collisionType == ECollisionType.eSmallShip) {
                switch (mod.collisionType) {
                case ECollisionType.eAsteroid:
                    return true;
                default:
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds from the full registry and skips itself by reference.
        /// </summary>
        public void UpdateActiveList() {
            activeList.Clear();

            foreach (BounceCollisionModule mod in list) {
                if (!ReferenceEquals(mod, this)) {
                    if (shouldAddMod(mod)) {
                        activeList.Add(mod);
                    }
                }
            }
        }

        public override void Process(float time) {
            if (geometryModule.Static) {
                return;
            }

            if (!detectCollisions) {
                return;
            }

            direction = this.owner.World.Translation;
            direction -= lastPosition;
            direction.Normalize();

            Vector3 trans = this.owner.World.Translation;
            Vector3 pos = trans;

            // The break below means at most one collision is resolved per call, the first
            // intersecting module in list order.
            foreach (BounceCollisionModule mod in activeList) {
                if (geometryModule.Intersects(pos, mod.geometryModule)) {
                    Vector3 targetPos = mod.owner.World.Translation;

                    Vector3 normal = targetPos;
                    normal -= pos;

                    Vector3 dir = normal;
                    dir.Normalize();

                    Vector3 newPos = Vector3.Zero;
                    Vector3 hitPos = Vector3.Zero;
                    // A zero-radius target is treated as a point. With own radius 0.5 and dir
                    // (1,0,0), newPos is pos-(0.6,0,0), velocity is replaced by (-0.3,0,0) and
                    // hitPos is pos+(0.6,0,0).
                    if (mod.geometryModule.Radius == 0f) {
                        newPos = (pos - dir * (geometryModule.Radius * 1.2f));
                        velocity = (dir * -0.3f);
						hitPos = (pos + dir * (geometryModule.Radius * 1.2f));
                    } else {
                        // Places this object just outside the target, measured from the target's
                        // centre. Target radius 1 and own radius 0.5 give a distance of 1.55.
                        float distance = mod.geometryModule.Radius + (geometryModule.Radius * 1.1f);
                        newPos = (targetPos - dir * distance);
                        // normal is still the unnormalised centre-to-centre vector here, so hitPos
                        // is the midpoint between the two centres. It must be computed before the
                        // Normalize below.
                        hitPos = pos + normal * 0.5f;
                        // Turned into a 0.1-length impulse: the target gets it unless static, and
                        // this object gets the opposite.
                        normal.Normalize();
                        normal *= 0.1f;

                        if (!mod.geometryModule.Static) {
                            mod.velocity += normal;
                        }
                        normal *= -1f;
                        velocity += normal;
                    }

                    Vector3 rot = Rand.instance.Vector3(-0.1f, 0.1f);
                    // The random jitter is premultiplied, so it rotates in local space. The
                    // translation is then overwritten with newPos, so the jitter does not move the
                    // position.
                    this.owner.World = Matrix.CreateFromYawPitchRoll(rot.X, rot.Y, rot.Z) * this.owner.World;

                    Matrix mat = this.owner.World;
                    mat.Translation = newPos;
                    this.owner.World = mat;
                    
                    if (hullModule != null) {
                        // Each side takes the other's damage value, and the direction is flipped
                        // for the target so each points at the other.
                        hullModule.DoDamage(mod.damage, HullModule.EDamageType.ECollision, hitPos, dir, mod.owner.Id);
                    }
                    if (mod.hullModule != null) {
                        mod.hullModule.DoDamage(this.damage, HullModule.EDamageType.ECollision, hitPos, dir * -1f, this.owner.Id);
                    }

                    break;
                }
            }

            // Decay is 5% per call regardless of time. Starting at 0.3, the speed falls below the
            // snap threshold (length about 0.0316) after about 44 calls and is then zeroed.
            if (velocity != Vector3.Zero) {
                this.owner.World *= Matrix.CreateTranslation(velocity);
                velocity *= 0.95f;
                if (velocity.LengthSquared() < 0.001f) {
                    velocity *= 0f;
                }
            }

            // Stores the position read before the collision response and velocity were applied.
            lastPosition = trans;
        }

        public int Damage {
            set { damage = value; }
        }
    }

    /// <summary>
    /// Detection is off for the first second of summed Process time, then on only while
    /// DockedScene.instance is null.
    /// </summary>
    class MainShipBounceCollisionModule : BounceCollisionModule {
        float timeout = 1f;

        public MainShipBounceCollisionModule(ModuleObject obj, ECollisionType type, GeometryModule geom, HullModule hull)
            : base(obj, type, geom, hull) {
        }

        public override void Process(float time) {
            if (timeout > 0f) {
                timeout -= time;
                detectCollisions = false;
            } else {
                detectCollisions = DockedScene.instance == null;
            }

            base.Process(time);
        }
    }

    /// <summary>
    /// Detection runs only while this object is within dist of the main ship. Squared distances are
    /// compared to avoid a square root, and MainShip.instance must be set.
    /// </summary>
    class DistanceRelativeBounceCollisionModule : BounceCollisionModule {
        float activeDistanceSqr;

        public DistanceRelativeBounceCollisionModule(ModuleObject obj, ECollisionType type, GeometryModule geom, HullModule hull, float dist)
            : base(obj, type, geom, hull) {
            activeDistanceSqr = dist * dist;
        }
        public override void Process(float time) {
            float distSqr;
            Matrix mat = this.owner.World;
            distSqr = Vector3.DistanceSquared(mat.Translation, MainShip.instance.World.Translation);

            detectCollisions = distSqr < activeDistanceSqr;

            base.Process(time);
        }
    }
}
