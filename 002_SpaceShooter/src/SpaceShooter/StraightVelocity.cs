/*
 * Moves its owner each frame by velocity times the frame time. Velocity is write-only and starts
 * at zero, so the owner stays put until it is set.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceShooter {
    class StraightVelocity : ProcessModule {
        Vector3 velocity = Vector3.Zero;

        public StraightVelocity(ModuleObject obj)
            : base(obj) {
        }

        public Vector3 Velocity {
            set
            {
                velocity = value;
            }
        }

        public override void Process(float time) {
            base.Process(time);

            Matrix mat = owner.World;
            // Only the translation changes; rotation and scale in the matrix are kept.
            mat.Translation += velocity * (float)time;
            owner.World = mat;
        }
    }
}
