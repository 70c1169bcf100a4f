using System;
using System.Collections.Generic;
using MyFramework;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    // attached to the gatherer, gathers and places them in a list
    class GatherTargetsModule : ProcessModule
    {
        // the results of the gathering processing
        public class Item
        {
            public ModuleObject obj;
            public float angle;
            public Microsoft.Xna.Framework.Color color = PersistentData.instance.UIColor;
            public Vector3 pos = Vector3.Zero;
            public float radius = 0.2f;
        }

        // list of active gather targets
        List<Item> list = new List<Item>(32);

        public GatherTargetsModule(ModuleObject obj)
            : base(obj)
        {
        }

        // return the first item which should be the closest
        public Item getFirstItem()
        {
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        // insert an item into the list so that the closest item is first
        private void insert(Item i)
        {
            int index = 0;

            foreach (Item ii in list)
            {
                // The list stays sorted by descending dot product, so the target most in line with
                // the gatherer's forward comes first. On equal angles the new item goes after the
                // existing ones.
                if (i.angle > ii.angle)
                {
                    break;
                }
                index++;
            }

            list.Insert(index, i);
        }

        // the processing step
        public override void Process(float time)
        {
            base.Process(time);

            // The list is rebuilt from scratch on every Process call.
            list.Clear();

            Vector3 gatherPos = owner.World.Translation;
            Vector3 gatherFront = owner.World.Forward;

            // Squared range (200 units), compared against LengthSquared to avoid a square root.
            float gatherMaxDistanceSquared = 200.0f * 200.0f;

            // get all the current targets
            // place current points into list in angle order, closest is first
            foreach (GatherTargetsTargetModule module in GatherTargetsTargetModule.List)
            {
                // The gatherer's world matrix is passed so that multi-point targets can pick the
                // point best facing the gatherer.
                Vector3 targetOffset = module.TargetPosition(owner.World);
                Vector3 offsetFromGatherer = targetOffset;
                offsetFromGatherer -= gatherPos;

                float distanceSquared = offsetFromGatherer.LengthSquared();

                if (distanceSquared <= gatherMaxDistanceSquared)
                {// distance is okay

                    offsetFromGatherer.Normalize();
                    float angle = Vector3.Dot(gatherFront, offsetFromGatherer);

                    // A dot product above 0.99 means within about 8 degrees of straight ahead.
                    if (angle > 0.99f)
                    {// inside gather angle radius
                        Item i = new Item();
                        i.obj = module.Owner;
                        i.angle = angle;
                        i.pos = targetOffset;

                        insert(i);
                    }
                }
            }
        }
    }

    // attached to the target to return its position
    class GatherTargetsTargetModule : Module
    {
        // the master list of all gather targets in scene
        static List<GatherTargetsTargetModule> list = new List<GatherTargetsTargetModule>(32);
        public static List<GatherTargetsTargetModule> List
        {
            get { return list; }
        }

        public GatherTargetsTargetModule(ModuleObject obj) : base(obj)
        {
        }

        public override void Init()
        {
            base.Init();
            // Instances join the static list on Init and only leave it on Deinit, so every
            // initialized target must be deinitialized.
            list.Add(this);
        }

        public override void Deinit()
        {
            base.Deinit();
            list.Remove(this);
        }

        // return the world position that the gatherer should point at
        public virtual Vector3 TargetPosition(Matrix source)
        {
            return owner.World.Translation;
        }
    }

    // target which picks multiple targets along a line
    class GatherTargetsMultiTargetModule : GatherTargetsTargetModule
    {
        GeometryModule geometryModule;
        Vector3[] points = new Vector3[10];

        public GatherTargetsMultiTargetModule(ModuleObject obj, GeometryModule geom) : base(obj)
        {
            geometryModule = geom;
        }

        public override void Init()
        {
            base.Init();

            Vector3 start = geometryModule.StartPoint();
            Vector3 end = geometryModule.EndPoint();

            // The sample points are fixed once at Init: 8 random points along the segment plus
            // both ends. They stay in local space and are transformed by the owner's world matrix
            // on each query.
            for (int i = 0; i < 8; i++)
            {
                points[i] = Vector3.Lerp(start, end, Rand.instance.Float());
            }
            points[8] = start;
            points[9] = end;
        }

        public override Vector3 TargetPosition(Matrix source)
        {
            Vector3 ret = owner.World.Translation;
            // Starting at 0 means only points in front of the source can win. If none is in front,
            // the owner's translation is returned.
            float angle = 0.0f;

            foreach (Vector3 p in points)
            {
                Vector3 tp = Vector3.Transform(p, owner.World);

                Vector3 off = tp;
                off -= source.Translation;
                off.Normalize();

                float f = Vector3.Dot(off, source.Forward);
                if (f > angle)
                {
                    angle = f;
                    ret = tp;
                }
            }

            return ret;
        }
    }
}
