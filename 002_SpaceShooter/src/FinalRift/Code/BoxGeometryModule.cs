/*
 * Gives an object an axis-aligned box as its collision shape. The box is built in the owner's
 * local space, centred on the origin, and `Process` keeps a copy moved by the owner's world
 * translation only. Both `Intersects` overloads bring the query into local space with the inverted
 * world matrix, so the owner's rotation is handled there rather than by the stored boxes.
 * `ShipBoxGeometryModule` adds one step: on contact, it hands the ship's hull to the other
 * collision module.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using MyFramework;

namespace SpaceShooter
{
    class BoxGeometryModule : GeometryModule
    {
        private BoundingBox box;
        private BoundingBox translatedBox;

        public BoxGeometryModule(ModuleObject obj, float length, float width, float height) : base(obj, 0f)
        {
            // Each dimension is halved around the origin, so length runs along Z, width along X
            // and height along Y; a 10-long box spans Z from -5 to 5.
            box.Min = new Vector3(-width, -height, -length) * 0.5f;
            box.Max = new Vector3(width, height, length) * 0.5f;
        }

        public override void Init()
        {
            base.Init();
            // Running `Process` once here fills `translatedBox` before the first frame, so
            // `StartPoint` and `EndPoint` already give real extents.
            Process(0f);
        }

        public override void Process(float time)
        {
            base.Process(time);
            translatedBox.Min = box.Min + owner.World.Translation;
            translatedBox.Max = box.Max + owner.World.Translation;
        }

        public override bool Intersects(Vector3 pos, GeometryModule other)
        {
            // The sphere's centre is moved into the box's local frame, while its radius is taken
            // from `other` as it is.
            Matrix invert = Matrix.Invert(owner.World);
            pos = Vector3.Transform(pos, invert);
            BoundingSphere test = new BoundingSphere(pos, other.Radius);

            if (box.Intersects(test))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool Intersects(
            Vector3 pos1,
            Vector3 pos2,
            ref Vector3 hitPos)
        {
            Matrix invert = Matrix.Invert(owner.World);
            pos1 = Vector3.Transform(pos1, invert);
            pos2 = Vector3.Transform(pos2, invert);
            Vector3 dir = pos2 - pos1;
            // The ray distance is compared with the segment length, so hits beyond `pos2` count as
            // misses. For example, with `pos1` at (0,0,-10), `pos2` at (0,0,10) and a half-length
            // of 2, `res` is 8, which is within 20, so the local hit is (0,0,-2).
            float length = dir.Length();
            dir.Normalize();
            Ray test = new Ray(pos1, dir);
            float? res = box.Intersects(test);
            if ((res != null)
                && (res <= length)
                && (res != null))
            {
                Vector3 localHitPos = pos1 + dir * (float)res;
                // The local hit point is turned back into world space for the caller.
                hitPos = Vector3.Transform(localHitPos, owner.World);
                return true;
            }
            return false;
        }

        public override Vector3 StartPoint()
        {
            // Only translation separates the two boxes, so this Z extent equals the local box
            // length; length 10 gives (0,0,5).
            float distance = (translatedBox.Max.Z - translatedBox.Min.Z);
            distance *= 0.5f;
            Vector3 ret = new Vector3(0f, 0f, distance);
            return ret;
        }

        public override Vector3 EndPoint()
        {
            float distance = (translatedBox.Max.Z - translatedBox.Min.Z);
            distance *= 0.5f;
            Vector3 ret = new Vector3(0f, 0f, -distance);
            return ret;
        }
    }

    class ShipBoxGeometryModule : BoxGeometryModule
    {
        HullModule hull;

        public ShipBoxGeometryModule(ModuleObject obj, HullModule module, float length, float width, float height) : base(obj, length, width, height)
        {
            hull = module;
        }

        public override void Contact(CollisionModule other, int parent)
        {
            base.Contact(other, parent);
            // If the parent id passed in equals this ship's own id, the other module gets no
            // collision call.
            if (owner.Id == parent)
            {
                return;
            }
            other.Collision(hull);
        }
    }
}
