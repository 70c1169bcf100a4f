/*
 * Draws a beam mesh on the firing object that fades from its colour to black over fadeTime, and
 * hits the nearest weapon target along its line when fired. Fire resets the timer and scale and
 * calls doTargets, which subclasses can replace. Process then counts the timer down, hides the
 * beam and calls timerComplete when it runs out, and orients and sizes the beam while it is
 * visible. StopFiring hides it at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    internal class Laser : Weapon
    {
        MeshesModule innerBeam;

        protected float fadeTime = 0.1f;
        private float timer = 0;
        protected float scale = 1.0f;
        protected float beamLength = 80;
        private float laserWidth;
        private Color innerColor = Color.White;
        private bool wobble;
        private bool split;

        public Laser(WeaponTemplate template, ModuleObject obj, Color innerCol, float width, bool wob, bool splt) : base(template)
        {
            split = splt;
            wobble = wob;
            laserWidth = width;

            // Split beams are 1.5 times wider, deal 1.25 times the damage and use a texture name
            // ending in twin.
            if (split)
            {
                laserWidth *= 1.5f;
            }
            
            this.innerColor = innerCol;

            string name = "laser01";

            innerBeam = new MeshesModule(obj);

            innerBeam.addMesh(name);
            innerBeam.setScale(0, new Vector3(laserWidth, laserWidth, beamLength));
            innerBeam.setLit(0, false);
            innerBeam.setDiffuseColor(0, innerColor.ToVector3());
            innerBeam.Active = false;
            innerBeam.setOneBlend(0, true);
            innerBeam.setClip(0, false);
            innerBeam.setForceTexture(0, true);

            // No texture is set when the template's texture name is empty.
            if (template.texture != string.Empty)
            {
                if (split)
                {
                    innerBeam.setTexture(0, 0, template.texture + "twin");
                }
                else
                {
                    innerBeam.setTexture(0, 0, template.texture);
                }
            }
        }

        protected virtual void timerComplete()
        {
        }

        public override void StopFiring()
        {
            base.StopFiring();

            innerBeam.Active = false;
            timer = 0;
        }

        public override void Process(ModuleObject obj, Vector3 offset, Vector3 targetPos, float time)
        {
            base.Process(obj, offset, targetPos, time);

            // timer is only positive between Fire and the end of the fade, so timerComplete runs
            // once per shot, on the frame the timer reaches zero.
            if (timer > 0)
            {
                timer -= time;
                innerBeam.Active = timer > 0;
                if (!innerBeam.Active)
                {
                    timerComplete();
                }
                
            }

            if (innerBeam.Active)
            {
                // Brightness falls linearly with the remaining time; e.g. fadeTime 0.1 and timer
                // 0.05 give half the inner colour.
                Color col = Color.Lerp(Color.Black, innerColor, timer / fadeTime);
                innerBeam.setDiffuseColor(0, col.ToVector3());
                // Drawn at half the stored width; the length is beamLength cut down by the scale
                // set in doTargets.
                innerBeam.setScale(0, new Vector3(laserWidth * 0.5f, laserWidth * 0.5f, beamLength * scale));

                Vector3 p1 = Vector3.Transform(offset, obj.World);
                Vector3 p2 = Vector3.Zero;
                // The look-at up vector is the direction from the beam start toward the main ship.
                p2 = MainShip.instance.World.Translation;

                p2 -= p1;
                p2.Normalize();


                Matrix m = Matrix.CreateLookAt(p1, targetPos, p2);
                // CreateLookAt gives a view matrix; inverting it gives a world matrix that places
                // the beam at p1 facing targetPos.
                m = Matrix.Invert(m);
                innerBeam.setWorldMatrix(0, m);
            }
        }

        protected virtual void doTargets(ModuleObject obj, Vector3 p1, Vector3 p2, int targetID)
        {
            WeaponTargetModule target = null;
            float dist = float.MaxValue;
            Vector3 touchP = Vector3.Zero;
            Vector3 normal = Vector3.Zero;

            foreach (WeaponTargetModule mod in WeaponTargets.instance.List)
            {
                // Skips the shooter itself and inactive hulls; touchP receives the intersection
                // point.
                if ((mod.Owner != obj) && mod.HullMod.Active && mod.GeomMod.Intersects(p1, p2, ref touchP))
                {
                    Vector3 diff = mod.Owner.World.Translation;
                    diff -= p1;
                    // Squared distances order the same as distances, so the square root is only
                    // taken when a nearer target is found.
                    float lenSq = diff.LengthSquared();
                    if (lenSq < dist)
                    {
                        //shorten the beam so it ends at the closest target
                        scale = (float)Math.Sqrt(lenSq) / beamLength;

                        dist = lenSq;
                        target = mod;
                        normal = diff;
                        normal.Normalize();
                    }
                }
            }

            if (target != null)
            {
                // Only the nearest target is damaged; e.g. damage 10 on a split beam becomes
                // (int)12.5 = 12.
                int damage = Template.damage;
                if (split)
                {
                    damage = (int)(damage * 1.25f);
                }
                target.HullMod.DoDamage(damage, HullModule.EDamageType.EWeapon, touchP, normal, obj.Id);
            }
        }

        public override void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            timer = fadeTime;

            // Hit testing starts at the object's own origin, and p2 lies beamLength along the
            // direction to targetPos.
            Vector3 local = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 p1 = Vector3.Transform(local, obj.World);

            Vector3 diff = targetPos;
            diff -= p1;
            diff.Normalize();
            diff *= beamLength;
            Vector3 p2 = p1 + diff;

            // Scale is reset to full length before doTargets may shorten it, so a miss keeps the
            // full beam.
            scale = 1.0f;
            doTargets(obj, p1, p2, targetId);

            base.Fire(obj, offset, targetPos, targetId);
        }
    }
}
