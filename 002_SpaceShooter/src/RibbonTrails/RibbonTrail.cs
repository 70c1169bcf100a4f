/*
 * Draws a ribbon behind a moving point as a triangle strip, using a fixed pool of segments.
 * Update, called with the elapsed time, lets the head segment follow the current position. Each
 * time the frequency interval runs out, it moves the tail segment to the front, so the ribbon
 * samples the path at fixed intervals. Draw rebuilds the vertices, turns each segment toward the
 * main ship and fades its color along the length. Once Alive is false the position freezes,
 * recycling collapses the segments onto it, and Remove turns true when the tail arrives.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace RibbonTrails
{
    public class RibbonTrail
    {
        /// <summary>
        /// Settings for one trail: segment count, half-width of the ribbon, and the interval
        /// between recycles in Update's time units; unset colors are transparent black.
        /// </summary>
        public class Info
        {
            public int length = 75;
            public float radius = 0.2f;
            public float frequency = 0.1f;
            public Microsoft.Xna.Framework.Color startColor;
            public Microsoft.Xna.Framework.Color endColor;
        }

        private class RibbonSegment
        {
            public Vector3 Position;
            public Vector3 RadiusDirection;
            public float Radius;

            /// <summary>
            /// Stays zero until Process runs, so TopPoint and BottomPoint equal Position before
            /// then.
            /// </summary>
            private Vector3 up = Vector3.Zero;
            
            public RibbonSegment(Vector3 position, Vector3 velocity, float radius)
            {
                Position = position;
                Radius = radius;
                RadiusDirection = velocity;
                RadiusDirection.Normalize();
            }

            /// <summary>
            /// Up is the cross product of the travel direction and the unit direction from this
            /// point toward the main ship, so the ribbon's flat side faces that ship.
            /// </summary>
            public void Process()
            {
                Vector3 cameraDirection = SpaceShooter.MainShip.instance.World.Translation;
                cameraDirection -= Position;
                cameraDirection.Normalize();
                up = Vector3.Cross(RadiusDirection, cameraDirection);
                up.Normalize();
            }

            public Vector3 TopPoint
            {
                get
                {
                    Vector3 point = Position + (up * Radius);
                    return point;
                }
            }

            public Vector3 BottomPoint
            {
                get
                {
                    Vector3 point = Position - (up * Radius);
                    return point;
                }
            }
        }
        
        /// <summary>
        /// Two leading vertices at the trail position, then two edge vertices per segment; a strip
        /// of length*2 triangles reads length*2+2 of them.
        /// </summary>
        private VertexPositionColorTexture[] vertices;
        private LinkedList<RibbonSegment> segments;
        
        Vector3 position;

        private Info info = new Info();
        private bool alive = true;

        private float timeout;
        /// <summary>
        /// Flips on every recycle, so a segment keeps the same U texture coordinate when it moves
        /// down one slot.
        /// </summary>
        private bool vertDir = true;
        private bool remove;


        public Vector3 Position
        {
            set { if (alive) position = value; }
        }

        public bool Alive
        {
            set { alive = value; }
        }

        public bool Remove
        {
            get { return remove; }
        }

        public RibbonTrail(Vector3 pos, Info inf)
        {
            position = pos;
            segments = new LinkedList<RibbonSegment>();
            info = inf;
            CreateVertices();
        }

        /// <summary>
        /// Every segment starts at the spawn position pointing along +Y; passing null to
        /// CalcVertices skips the distance cull.
        /// </summary>
        private void CreateVertices()
        {
            vertices = new VertexPositionColorTexture[(info.length * 2) + 3];
            vertices[0].Position = position;
            vertices[0].Color = Color.Red;
            vertices[1].Position = position;
            vertices[1].Color = Color.Yellow;
            vertices[2].Position = position;
            vertices[2].Color = Color.Green;

            vertices[0].TextureCoordinate.X = 0;
            vertices[0].TextureCoordinate.Y = 0;

            vertices[1].TextureCoordinate.X = 1;
            vertices[1].TextureCoordinate.Y = 1;

            vertices[2].TextureCoordinate.X = 0;
            vertices[2].TextureCoordinate.Y = 1;

            for (int i = 0; i < info.length; i++)
            {
                RibbonSegment segment = new RibbonSegment(position, new Vector3(0, 1, 0), info.radius);
                segments.AddLast(segment);
            }

            CalcVertices(null);
        }

        public void Update(float time)
        {
            if (segments.Count == 0)
                return;

            timeout -= time;

            // Between recycles only the head moves, and tiny moves are ignored so a zero vector is
            // never normalized.
            if (timeout > 0)
            {
                float distance = Vector3.DistanceSquared(position, segments.First.Value.Position);
                if (distance > float.Epsilon)
                {
                    segments.First.Value.RadiusDirection = position - segments.First.Value.Position;
                    segments.First.Value.Position = position;
                    segments.First.Value.RadiusDirection.Normalize();
                }
                return;
            }

            timeout = info.frequency;
            RibbonSegment last = segments.Last.Value;
            segments.RemoveLast();

            vertDir = !vertDir;

            Vector3 direction = position - segments.First.Value.Position;
            float distanceTraveled = direction.Length();

            // A fresh head goes to the current position only if that is more than 0.1 from the old
            // head; otherwise it copies the old head. This is the case once the trail stops, so
            // segments pile onto one point one interval at a time. With length 75 and frequency
            // 0.1, that takes at most 7.5 time units.
            if (distanceTraveled > .1f)
            {
                last.Position = position;
                last.Radius = info.radius;
                last.RadiusDirection = direction;
                last.RadiusDirection.Normalize();
            }
            else
            {
                last.Position = segments.First.Value.Position;
                last.Radius = segments.First.Value.Radius;
                last.RadiusDirection = segments.First.Value.RadiusDirection;
            }
            segments.AddFirst(last);
        }

        public void Draw(GraphicsDevice device, CameraData cameraData)
        {
            if (CalcVertices(cameraData))
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, info.length * 2);
        }

        private bool CalcVertices(CameraData cameraData)
        {
            if (cameraData != null)
            {
                // Don't bother rendering if it is too far in the background.
                float distance = Vector3.DistanceSquared(cameraData.World.Translation, this.position);
                if (distance > 10000) //100 squared
                    return false;
            }

            // Both leading vertices sit at the trail position, so the strip opens with a
            // degenerate triangle and the ribbon starts from a point.
            vertices[0].Position = position;
            vertices[0].Color = Color.Black;
            vertices[0].TextureCoordinate.X = 0;
            vertices[0].TextureCoordinate.Y = 0;

            vertices[1].Position = position;
            vertices[1].Color = Color.Black;
            vertices[1].TextureCoordinate.X = 0;
            vertices[1].TextureCoordinate.Y = 1;

            bool dir = vertDir;
            int vertIndex = 2;
            int ct = 0;
            foreach (RibbonSegment segment in segments)
            {
                segment.Process();

                // t runs from 0 at the head to 1 at the tail. With length 75, the segment with ct
                // 37 gets 0.5: its color is halfway from startColor to endColor, then halfway
                // again toward black.
                float t = (1 / (float)(info.length - 1)) * ct;
                segment.Radius = info.radius;

                Color color = Color.Lerp(info.startColor, info.endColor, t);
                color = Color.Lerp(color, Color.Black, t);

                vertices[vertIndex].Position = segment.TopPoint;
                vertices[vertIndex].Color = color;
                vertices[vertIndex + 1].Position = segment.BottomPoint;
                vertices[vertIndex + 1].Color = color;

                // Segments alternate U 0 and U 1, so the texture repeats once per pair of
                // segments; V is 0 on the top edge and 1 on the bottom.
                if (dir)
                {
                    dir = false;
                    vertices[vertIndex].TextureCoordinate.X = 0;
                    vertices[vertIndex].TextureCoordinate.Y = 0;
                    vertices[vertIndex + 1].TextureCoordinate.X = 0;
                    vertices[vertIndex + 1].TextureCoordinate.Y = 1;
                }
                else
                {
                    dir = true;
                    vertices[vertIndex].TextureCoordinate.X = 1;
                    vertices[vertIndex].TextureCoordinate.Y = 0;
                    vertices[vertIndex + 1].TextureCoordinate.X = 1;
                    vertices[vertIndex + 1].TextureCoordinate.Y = 1;
                }

                vertIndex += 2;
                ct++;
            }

            // The tail reaching the frozen position exactly means every segment has been recycled
            // onto it.
            if (alive == false && segments.Last.Value.Position == this.position)
                remove = true;
            return true;
        }

    }
}
