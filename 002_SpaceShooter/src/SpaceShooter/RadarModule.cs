/*
 * Puts an object on the short-range radar. Each module inserts itself into ShortRangeRadarScene's
 * shared list on Init, ordered by priority, and removes itself on Deinit. It exposes the blip
 * colour, tint and texture the radar reads, and an optional state machine lets the radar tell
 * whether the object is targeting the player's ship.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class RadarModule : ProcessModule
    {
        private Color color;
        protected Color tintColor = Color.White;
        int priority = 0;
        string texture = "stdblip";
        StateMachineModule stateMachine;

        public RadarModule(ModuleObject obj, Color col) : base(obj)
        {
            color = col;
        }
        
        public StateMachineModule StateMachine
        {
            set
            {
                stateMachine = value;
            }
        }

        public virtual Color Color
        {
            get
            {
                return color;
            }
        }

        /// <summary>
        /// Read only by Init, so it must be set before Init to affect the radar order.
        /// </summary>
        public int Priority
        {
            set
            {
                priority = value;
            }
        }

        public virtual Color TintColor
        {
            get
            {
                return tintColor;
            }
            set
            {
                tintColor = value;
            }
        }

        public string Texture
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
            }
        }

        public bool isAttackingMe()
        {
            // Without a state machine, the object never counts as attacking.
            if ((stateMachine != null) && (stateMachine.Data.target == MainShip.instance.Id))
            {
                return true;
            }
            return false;
        }

        public override void Init()
        {
            base.Init();
            int p = 0;
            foreach (RadarModule m in ShortRangeRadarScene.List)
            {
                // The module goes before the first entry with a higher priority, which keeps the
                // list ascending with equal priorities in arrival order. For example, priorities
                // 0, 0, 2 plus a new 1 give 0, 0, 1, 2.
                if (priority < m.priority)
                {
                    ShortRangeRadarScene.List.Insert(p, this);
                    return;
                }
                p++;
            }            
            ShortRangeRadarScene.List.Add(this);
        }

        public override void Deinit()
        {
            base.Deinit();
            ShortRangeRadarScene.List.Remove(this);
        }
    }

    class DragonRadarModule : RadarModule
    {
        public DragonRadarModule(ModuleObject obj, Color col)
            : base(obj, col)
        {
        }

        /// <summary>
        /// A purchased dragon signature among the player's gossip items turns this blip and its
        /// tint purple. The list is scanned on every read of either property.
        /// </summary>
        private bool hasSignature()
        {
            foreach (LocalGossip.PurchasedItem item in PersistentData.instance.Gossip)
            {
                LocalGossip.PurchasedDragonSignature.register = true;
                if (item is LocalGossip.PurchasedDragonSignature)
                    return true;
            }
            return false;
        }

        public override Color TintColor
        {
            get
            {
                if (hasSignature())
                    return Color.Purple;

                return tintColor;
            }
        }

        public override Color Color
        {
            get
            {
                if (hasSignature())
                    return Color.Purple;

                return base.Color;
            }
        }
    }


}
