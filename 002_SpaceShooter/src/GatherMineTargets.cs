/*
 * Finds aim targets for a ship. Target modules add themselves to a shared static list on Init and
 * remove themselves on Deinit. Each frame, the gatherer on the owning ship scans that list and
 * keeps targets within 100 units that lie in a narrow cone around its forward direction. It stores
 * them so the one nearest straight ahead comes first, readable through getFirstItem.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class GatherMineTargetsTargetModule : Module
    {
        /// <summary>
        /// Static, so one list is shared by every target module; 32 is only the starting capacity.
        /// </summary>
        static private List<GatherMineTargetsTargetModule> list = new List<GatherMineTargetsTargetModule>(32);

        static public List<GatherMineTargetsTargetModule> List
        {
            get { return list; }
        }

        public GatherMineTargetsTargetModule(ModuleObject obj) : base(obj)
        {
        }

        public override void Init()
        {
            base.Init();
            list.Add(this);
        }

        public override void Deinit()
        {
            base.Deinit();
            list.Remove(this);
        }

        /// <summary>
        /// Virtual so a subclass can report an aim point other than the owner's origin; the
        /// argument is the gatherer's world matrix.
        /// </summary>
        virtual public Vector3 TargetPosition(Matrix source) { return owner.World.Translation; }
    }

    class GatherMineTargetsModule : ProcessModule
    {
        public class Item
        {
            public ModuleObject obj;
            /// <summary>
            /// Holds the cosine between the gatherer's forward and the direction to the target, so
            /// higher means more centred.
            /// </summary>
            public float angle;
            public Vector3 pos = Vector3.Zero;
            public float radius = 0.2f;
        }

        /// <summary>
        /// This is a cosine threshold, so targets must be within roughly 23 degrees of forward.
        /// </summary>
        public const float MaxAngle = 0.92f;

        private List<Item> list = new List<Item>(32);

        public GatherMineTargetsModule(ModuleObject obj) : base (obj) { }

        public Item getFirstItem() { if (list.Count > 0) return list[0]; else return null; }

        /// <summary>
        /// Inserts before the first item with a strictly smaller cosine, keeping the list in
        /// descending order with ties after existing equals. For example, inserting 0.97 into
        /// [0.99, 0.95] gives index 1.
        /// </summary>
        private void insert(Item i)
        {
            int j = 0;
            foreach(Item it in list)
            {
                if(i.angle > it.angle)
                    break;
                j++;
            }

            list.Insert(j,i);
        }

        public override void Process(float time)
        {
            base.Process(time);

            // nothing to gather while docked
            if (DockedScene.instance != null)
                return;

            // The list is rebuilt from scratch each frame; while docked, the return above leaves
            // last frame's list in place.
            list.Clear();

            Matrix owner_matrix = owner.World;
            Vector3 owner_pos = owner_matrix.Translation;
            Vector3 owner_fwd = owner.World.Forward;
            // This is a squared distance, matched against LengthSquared to avoid a square root, so
            // the limit is 100 units.
            float MaxDist = 100 * 100;

            // build a list of activeTargets
            foreach (GatherMineTargetsTargetModule it in GatherMineTargetsTargetModule.List)
            {
                // append activeTarget to the visible list

                Vector3 targ_pos = it.TargetPosition(owner.World);
                Vector3 dif = targ_pos;
                dif -= owner_pos;

                float dist = dif.LengthSquared();
                if (dist > MaxDist)
                    continue;

                // Normalising after the range check gives a unit direction, so the dot product
                // below is a pure cosine.
                dif.Normalize();

                float angle = Vector3.Dot(owner_fwd, dif);

                if (angle > MaxAngle)
                {
                    Item i = new Item();
                    i.obj = it.Owner;
                    i.angle = angle;
                    i.pos = targ_pos;
                    insert(i);
                }
            }
        }
    }
}
