using System;
using System.Collections.Generic;

namespace SpaceShooter
{
    // the player's hold
    [Serializable]
    public class Hold
    {
        public const int MaxCargoSlots = 4;
        public const int MaxPassengerSlots = 2;

        // the hold slot
        [Serializable]
        public class HoldSlot
        {
            public Types.EHoldType	type;				// the hold type
            public bool				used;				// whether this entry has been used for goods / passengers

            public HoldSlot()
            {
            }

            public HoldSlot(Types.EHoldType t)
            {
                type = t;
            }
        };

        /// <summary>
        /// Slot order matters: every search takes the first matching slot.
        /// </summary>
        public List<HoldSlot> hold = new List<HoldSlot>(12);	// the list of hold entries

        public Hold()
        {
        }

        public Hold(int startingSize)
        {
            for (int i = 0; i < startingSize; i++)
            {
                hold.Add(new HoldSlot(Types.EHoldType.ECargo));
            }
        }

        // increase the size of the hold by 1 for the give type
        public void IncreaseSize(Types.EHoldType t)
        {
            hold.Add(new HoldSlot(t));
        }

        /// <summary>
        /// Prefers an unused cargo slot, then any unused slot. Returns -1 when every slot is used.
        /// </summary>
        public int getDecreaseSizeIndex()
        {
            int index = 0;
            // find the first cargo type with entry not used
            foreach (HoldSlot h in hold)
            {
                if (h.type == Types.EHoldType.ECargo && h.used == false)
                {
                    return index;
                }
                index++;
            }

            index = 0;
            // find the first entry not used
            foreach (HoldSlot h in hold)
            {
                if (h.used == false)
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        // decrease the size of the hold by 1
        public void DecreaseSize()
        {
            int decreaseSizeIndex = getDecreaseSizeIndex();

            // Precondition: at least one slot must be unused. With -1, RemoveAt throws
            // ArgumentOutOfRangeException.
            hold.RemoveAt(decreaseSizeIndex);
        }

        // get the count of all used slots for the given type
        public int UsedSlots(Types.EHoldType holdType)
        {
            int count = 0;
            foreach (HoldSlot h in hold)
            {
                if (h.type == holdType && h.used == true)
                {
                    count++;
                }
            }
            return count;
        }

        // get the count of all slots for the given type
        public int AvailableSlots(Types.EHoldType holdType)
        {
            // Counts every slot of the type, used or not.
            int count = 0;
            foreach (HoldSlot h in hold)
            {
                if (h.type == holdType)
                {
                    count++;
                }
            }
            return count;
        }

        // test whether the hold can contain items of the specified type
        public bool CanContain(Types.EHoldType holdType)
        {
            // ENone needs no slot, so it always fits; modify ignores it too.
            if (holdType == Types.EHoldType.ENone)
            {
                return true;
            }
            foreach (HoldSlot h in hold)
            {
                if (h.type == holdType && h.used == false)
                {
                    return true;
                }
            }
            return false;
        }

        // modify the use of an entry
        private void modify(Types.EHoldType holdType, bool add)
        {
            if (holdType == Types.EHoldType.ENone)
            {
                return;
            }
            foreach (HoldSlot h in hold)
            {
                // Only the first slot of the type whose state differs is flipped. Store with no
                // free slot, or Release with none used, changes nothing.
                if (h.type == holdType && h.used != add)
                {
                    h.used = add;
                    break;
                }
            }
        }

        // store the item in the hold
        public void Store(Types.EHoldType holdType)
        {
            modify(holdType, true);
        }

        // release the item in the hold
        public void Release(Types.EHoldType holdType)
        {
            modify(holdType, false);
        }
    }
}
