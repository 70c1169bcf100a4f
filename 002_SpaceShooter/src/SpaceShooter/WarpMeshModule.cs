/*
 * Animates an object warping in or out by scaling its world matrix on each tick. WarpIn or WarpOut
 * starts a countdown that narrows or widens the X and Y scale while stretching Z. At the end,
 * warp-in turns the hull back on, and warp-out shrinks the object and flags it for removal.
 */
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class WarpMeshModule : MyFramework.ProcessModule
    {
        HullModule hullModule;

        private float warpTime;

        private float lifetime;

        private bool warpingIn = true;

        public WarpMeshModule(MyFramework.ModuleObject obj, HullModule hull)
            : base(obj)
        {
            this.hullModule = hull;
        }

        public void WarpIn(float time)
        {
            this.lifetime = time;
            this.warpTime = time;
            this.warpingIn = true;

            // The hull stays inactive for the whole warp-in and is re-enabled when it finishes.
            // WarpOut leaves the hull unchanged.
            if (this.hullModule != null)
            {
                this.hullModule.Active = false;
            }
        }

        public void WarpOut(float time)
        {
            this.lifetime = time;
            this.warpTime = time;
            this.warpingIn = false;
        }

        public override void Process(float time)
        {
            base.Process(time);

            if (this.warpTime > 0.0f)
            {
                this.warpTime -= time;

                Vector3 scale = Vector3.One;

                if (this.warpTime <= 0.0f)
                {
                    this.warpTime = 0.0f;

                    if (this.warpingIn)
                    {
                        if (this.hullModule != null)
                        {
                            this.hullModule.Active = true;
                        }
                    }
                    else
                    {
                        // A near-zero final scale on the last frame before the owner is flagged
                        // for removal.
                        scale *= 0.0001f;
                        this.owner.Remove = true;

                    }
                }
                else
                {
                    // p falls from 1 to 0. On warp-in, p = 0.25 gives scale (0.75, 0.75, 6). On
                    // warp-out, p = 0.25 gives (0.25, 0.25, 16).
                    float p = this.warpTime / this.lifetime;

                    if (this.warpingIn)
                    {
                        scale.X = 1.0f - p;
                        scale.Y = 1.0f - p;
                        scale.Z = 1.0f + 20.0f * p;
                    }
                    else
                    {
                        scale.X = p;
                        scale.Y = p;
                        scale.Z = 1.0f + 20.0f * (1.0f - p);
                    }
                }

                Matrix m = this.owner.World;
                // The scale is applied in local space on top of the current world matrix.
                m = Matrix.CreateScale(scale) * m;

                this.owner.World = m;
            }
        }
    }
}
