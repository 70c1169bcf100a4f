/*
 * Moves the owner's world matrix like a first-person fly camera each frame. W/S move along the
 * rotated Z axis and A/D along the rotated X axis at 10 units per second. Mouse movement
 * accumulates pitch and yaw. The world is then rebuilt from those angles and the moved position,
 * replacing the owner's previous rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace MyFramework
{
    public class PlayerInputModule : ProcessModule
    {
        Vector2 lastMousePos = Vector2.Zero;
        Vector2 angles = Vector2.Zero;
        protected Vector2 mouseDelta = Vector2.Zero;

        public PlayerInputModule(ModuleObject entity) : base(entity) { }

        protected void CalculateMouseDelta()
        {
            Vector2 newMousePos = new Vector2(Mouse.GetState().X, Mouse.GetState().Y);
            // A zero last position counts as no earlier sample, so the first frame gives a zero
            // delta; so does any frame after the cursor was exactly at (0,0).
            if (lastMousePos == Vector2.Zero)
                lastMousePos = newMousePos;
            // Delta is last minus new: moving the mouse right by 5 pixels gives X = -5, which
            // lowers yaw by 0.05 radians.
            mouseDelta = lastMousePos;
            mouseDelta.X -= newMousePos.X;
            mouseDelta.Y -= newMousePos.Y;

            lastMousePos.X = newMousePos.X;
            lastMousePos.Y = newMousePos.Y;
        }

        public override void Process(float time)
        {
            base.Process(time);
            CalculateMouseDelta();
            Vector3 pos = owner.World.Translation;
            Vector3 newPos = Vector3.Zero;

            Matrix rot = owner.World;
            rot.Translation = Vector3.Zero;
            Vector3 forward = Vector3.Transform(new Vector3(0f, 0f, 1f), rot);
            Vector3 right = Vector3.Transform(new Vector3(1f, 0f, 0f), rot);
            float speed = 10f * time;
            if (Keyboard.GetState().IsKeyDown(Keys.W))
                newPos -= (forward * speed);
            if (Keyboard.GetState().IsKeyDown(Keys.S))
                newPos += (forward * speed);
            if (Keyboard.GetState().IsKeyDown(Keys.D))
                newPos += (right * speed);
            if (Keyboard.GetState().IsKeyDown(Keys.A))
                newPos -= (right * speed);

            // Update look angle
            angles.Y += mouseDelta.X * 0.01f;
            angles.X += mouseDelta.Y * 0.01f;

            Matrix newMtx = Matrix.Identity;
            if (angles.X != 0f)
                newMtx *= Matrix.CreateRotationX(angles.X);
            if (angles.Y != 0f)
                newMtx *= Matrix.CreateRotationY(angles.Y);

            newPos += pos;
            newMtx *= Matrix.CreateTranslation(newPos);
            owner.World = newMtx;
        }
    }
}
