/*
 * Builds and sells the gossip offered in the current star system. The singleton instance holds the
 * list of items. initForLocalSystem clears the list and, in a fixed order, may add a special item
 * location, planet info for another system, an insider-dealing tip, dragon location and signature
 * tips, and hazard games, each gated by chance, stability or what the player already knows. Buying
 * an AvailableItem stores a purchased copy in the player's gossip, pays cost and combat cred when
 * money transactions are allowed, and removes the item from the list; the subclass then applies
 * its own effect. CreateRandomGossip picks a random item that can be won.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    public class LocalGossip
    {
        #region misc
        [Serializable]
        [XmlRootAttribute( Namespace = "urn:LocalGossip" )]
        [XmlTypeAttribute( Namespace = "urn:LocalGossip" )]
        public class Item : GenericDockItem
        {
			/// <summary>
			/// specialItemSystem is the system tied to a special item, -1 if none. purchasedText is
			/// shown after buying and hazardText holds the hazard version of the tip. Conversions
			/// return null and every item can be won unless a subclass overrides them.
			/// </summary>
			public int specialItemSystem = -1;
			public string purchasedText = string.Empty;
			public string hazardText = string.Empty;
			public virtual PurchasedItem convertToPurchasedItem()
			{
				return null;
			}
			public virtual AvailableItem convertToAvailableItem()
			{
				return null;
			}
			public virtual bool CanBeWon()
			{
				return true;
			}
		}

		[Serializable]
        [XmlRootAttribute( Namespace = "urn:LocalGossip" )]
        [XmlTypeAttribute( Namespace = "urn:LocalGossip" )]
		[XmlInclude(typeof(PurchasedDragonSignature))]
		public class PurchasedItem : Item
		{
			public override bool sellable()
			{
				return false;
			}
		}

        public class AvailableItem : Item
        {
            public int cost;
            public int combatCred;

            public int CombatCred
            {
                set 
                {
                    // The property is write-only. The stored requirement is the given value plus
                    // the player's combat cred addition, truncated to int, e.g. 6 with an addition
                    // of 2 stores 8.
                    float calc = value;
                    calc += PersistentData.instance.CombatCredAddition;
                    combatCred = (int)calc;
                }
            }
            public int Cost
            {
                set
                {
                    // The property is write-only and depends on the current system, so it must be
                    // set while that system is current. The base price is scaled by stability,
                    // from 1.5 for very stable down to 0.8 for very unstable, then by the average
                    // of 1 and the progression percentage, and truncated. E.g. base 10 in a stable
                    // system at progression 0.6 gives 10 × 1.25 × 0.8 = 10.
                    float calc = value;
                    switch (Universe.instance.getCurrentSystemInCurrentCluster().stability)
                    {
                        case Types.EStability.EVeryStable:
                            calc *= 1.5f;
                            break;
                        case Types.EStability.EStable:
                            calc *= 1.25f;
                            break;
                        case Types.EStability.EUnstable:
                            calc *= 1.0f;
                            break;
                        case Types.EStability.EVeryUnstable:
                            calc *= 0.8f;
                            break;
                    }
                    calc *= (1.0f + PersistentData.instance.GetProgressionPercentage()) * 0.5f;
                    cost = (int)calc;
                }
            }
            public override bool purchasable()
            {
                return true;
            }
            public override bool canPurchase()
            {
                // Money must cover the cost and combat credibility must meet the requirement, e.g.
                // 9 money against a cost of 10 fails.
                if (PersistentData.instance.Money < cost)
                {
                    return false;
                }
                if (PersistentData.instance.CombatCredibility < combatCred)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override void purchase()
            {
                // The purchased copy is added before paying. Subclasses whose createPurchasedItem
                // returns null skip this step but still pay and leave the list.
                PurchasedItem purchase = convertToPurchasedItem();
                if (purchase != null)
                {
                    PersistentData.instance.Gossip.Add(purchase);
                }
                // When AllowMoneyTransation is false, the item is handed over without calling Pay.
                if (LocalGossip.AllowMoneyTransation)
                {
                    PersistentData.instance.Pay(cost, 0, combatCred);
                }
                // The item is removed from the singleton's list, so once bought it is no longer
                // offered in this system.
                instance.Items.Remove(this);
                base.purchase();
            }
            protected virtual PurchasedItem createPurchasedItem()
            {
                return new PurchasedItem();
            }
			public override PurchasedItem convertToPurchasedItem()
			{
				// Creates the subclass's purchased type and copies the shared texts and special
				// item system onto it. A null from the factory is returned unchanged.
				PurchasedItem item = createPurchasedItem();
                if (item != null)
                {
                    item.copy(this);
                    item.specialItemSystem = specialItemSystem;
                }
				return item;
			}
            public override void GetDetails(List<GenericDockItem.Detail> details)
            {
                // A cash line is listed only for a positive cost, ticked if the player's money
                // covers it. The combat cred line follows with the usual zero check.
                if (cost > 0)
                {
                    GenericDockItem.Detail detail2 = new GenericDockItem.Detail();
                    detail2.name = "Cash: " + cost.ToString();
                    detail2.SetIcon(PersistentData.instance.Money >= cost);
                    details.Add(detail2);
                }
                addCombatCredDetail(details, combatCred);
            }

            public override string FailureText
            {
                get
                {
                    // Failure reasons are checked in order: disguise first, then cash, then combat
                    // credibility, falling back to the base empty text.
                    if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                    {
                        return "The locals will not .";
                    }
                    else if (PersistentData.instance.Money < cost)
                    {
                        return "Not enough Cash to purchase this information.\n\nCalneVo Hint:\nIf you need to get some cash fast, try checking the local Objectives listings to see if there's a task you can take on!";
                    }
                    else if (PersistentData.instance.CombatCredibility < combatCred)
                    {
                        return "Not enough Combat Credibility to purchase this information.\n\nCalneVo Hint:\nTake on risky Objectives or adversaries to improve your combat rating!";
                    }
                    return base.FailureText;
                }
            }
        }
        private class AvailableSystemInfo : AvailableItem
        {
            public int systemInfo = -1;
            /// <summary>
            /// System info leaves no purchased copy. Its effect is marking the target system's info
            /// as known after the shared purchase.
            /// </summary>
            protected override PurchasedItem createPurchasedItem()
            {
                return null;
            }
            public override void purchase()
            {
                base.purchase();
                PersistentData.instance.SystemInfo[systemInfo] = true;
            }
        }
        private class AvailableInsiderDealing : AvailableItem
        {
            public int systemInfo = -1;
            public override void purchase()
            {
                // Marking the state as purchased also takes the system out of future
                // insider-dealing candidates, since candidates need the waiting state.
                base.purchase();
                PersistentData.instance.DesiredGoods[systemInfo] = PersistentData.EDesiredGoodsState.EPurchased;
            }
        }
		private class AvailableDragonLocation : AvailableItem
		{
			public int location = -1;

			public override bool purchasable()
			{
				// Not offered once the dragon of the current cluster has been killed.
				if (PersistentData.instance.DragonsKilled[Universe.instance.getCurrentCluster().Index])
				{
					return false;
				}
				return base.purchasable();
			}
			public override void purchase()
			{
				base.purchase();
				// Recording the location also stops addDragonLocationGossip from offering this tip
				// again, since it needs DragonLocation to be negative.
				PersistentData.instance.DragonLocation = location;
			}
		}
		private class AvailableDragonSignature : AvailableItem
		{
			protected override PurchasedItem createPurchasedItem()
			{
				// The stored PurchasedDragonSignature is what hasDragonSignature looks for to stop
				// offering the signature again.
				return new PurchasedDragonSignature();
			}
		}

		public class PurchasedDragonSignature : PurchasedItem
		{
			public static bool register = false;
		}
		private class AvailableHazardGame : AvailableItem
		{
			public GambleTemplate template = null;

			public override void purchase()
			{
				// After the shared purchase, a GambleScene opens with this template. No purchased
				// copy is kept, and this item is never picked as a winnable prize.
				base.purchase();

				Scene.AddScene(new GambleScene(template), Device.instance.GraphicsDevice);
			}
			public override PurchasedItem convertToPurchasedItem()
			{
				return null;
			}
			public override bool CanBeWon()
			{
				return false;
			}
		}
		#endregion misc
		public List<Item> Items
		{
			get { return items; }
		}

		/// <summary>
		/// Singleton shared with every AvailableItem purchase, which removes the bought item from
		/// this list.
		/// </summary>
		public static LocalGossip instance = new LocalGossip();
		private List<Item> items = new List<Item>(12);

        private void addSpecialItemGossip()
        {
            if (PersistentData.instance.SpecialItems.Available.Count > 0)
            {
                List<int> ints = new List<int>(PersistentData.instance.SpecialItems.Available.Count);
                foreach (int index in PersistentData.instance.SpecialItems.Available)
                {
                    ints.Add(index);
                }
                int[] randomised = new int[ints.Count];
                int n = 0;
                while (ints.Count > 0)
                {
                    // Shuffle: draw a random remaining position between 0 and Count - 1, move that
                    // index into the array and remove it, until the list is empty.
                    int p = Rand.instance.Int(0.0f, ints.Count - 1);
                    randomised[n++] = ints[p];
                    ints.RemoveAt(p);
                }
                int pickIndex = -1;
                // The first shuffled index that is not purchased and for which
                // HasSpecialItemGossip is false is chosen. If none qualifies, nothing is added.
                foreach (int index in randomised)
                {
                    if (!PersistentData.instance.SpecialItems.Purchased.Contains(index) && !PersistentData.instance.HasSpecialItemGossip(index))
                    {
                        pickIndex = index;
                        break;
                    }
                }
                if (pickIndex < 0)
                {
                    return;
                }
                // The special item index is used directly as an index into the current systems
                // list.
                Universe.Galaxy galaxy = Universe.instance.CurrentSystems[pickIndex];
                string name = Universe.instance.getCurrentSpecialItem();
                string singular = Universe.instance.getCurrentSpecialItemSingular();
                AvailableItem newItem = new AvailableItem();
                newItem.HelpMessage = Help.EType.ESpecialItemGossip;
                newItem.label = name + " Location";
                newItem.description = "I know where " + singular + " is!";
                newItem.purchasedText = name + " Information\n";
                newItem.hazardText = name + " Location\nYou'll find " + singular + " at " + galaxy.name + "!";
                // The purchased text is worded differently when the item is in the system the
                // player is already in.
                if (galaxy.index == Universe.instance.getCurrentSystemInCurrentCluster().index)
                {
                    newItem.purchasedText += "There's " + singular + " right here, at " + galaxy.name + ", sucker!";
                }
                else
                {
                    newItem.purchasedText += "You'll find " + singular + " at " + galaxy.name;
                }
                // Price grows by 4 for each special item already bought: with 2 bought the base is
                // 18 before the Cost setter's scaling.
                newItem.Cost = 10 + 4 * PersistentData.instance.SpecialItems.Purchased.Count;
                newItem.CombatCred = 6;
                newItem.specialItemSystem = galaxy.index;
                items.Add(newItem);
            }
        }
        private void addHazardGames()
        {
            // Unstable and very unstable systems allow up to two games and others one. The count
            // is drawn between 0 and max.
            int max = 1;
            Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
            if (galaxy.stability == Types.EStability.EVeryUnstable || galaxy.stability == Types.EStability.EUnstable)
            {
                max = 2;
            }
            int times = LocalRand.rand.Int(0.0f, max);
            for (int n = 0; n < times; ++n)
            {
                GambleTemplate template = new GambleTemplate();
                template.difficulty = PersistentData.instance.GetProgressionDependantLevel();
                AvailableHazardGame gossip = new AvailableHazardGame();
                gossip.label = "Play Hazard!";
                gossip.HelpMessage = Help.EType.EHazardGossipHelp;
                gossip.description = "I'll take you on!";
                gossip.template = template;
                items.Add(gossip);
            }
        }

		private void addDragonLocationGossip()
		{
			// The cluster index doubles as the dragon index; if this cluster's dragon is dead, no
			// dragon gossip is offered.
			int nextDragonHasBeenKilled = Universe.instance.getCurrentCluster().Index;
			if(PersistentData.instance.DragonsKilled[nextDragonHasBeenKilled])
			{
				return;
			}
			Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
			string dragonName = Types.instance.getDragonName(nextDragonHasBeenKilled);
			// The location tip is offered only while DragonLocation is still negative.
			if(PersistentData.instance.DragonLocation < 0)
			{
				int dragonSystemIndex = Universe.instance.getCurrentCluster().DragonIndex;
				Universe.Galaxy dragonSystem = Universe.instance.CurrentSystems[dragonSystemIndex];
				string purchasedText = "Dragon Location\n";
				if(galaxy.index == dragonSystemIndex)
				{
					purchasedText += "The " + dragonName + " is right under your nose, here at " + dragonSystem.name + "!";
				}
				else
				{
					purchasedText += "The " + dragonName + " is at " + dragonSystem.name + "!";
				}
				AvailableDragonLocation dragonLocationGossip = new AvailableDragonLocation();
				dragonLocationGossip.label = "Dragon Location";
				dragonLocationGossip.HelpMessage = Help.EType.EDragonLocationGossip;
				dragonLocationGossip.description = "I know where the " + dragonName + " is!";
				dragonLocationGossip.purchasedText = purchasedText;
				dragonLocationGossip.hazardText = "Dragon Location\nThe " + dragonName + " is at " + dragonSystem.name + "!";
				// Base cost is 10 plus up to 10 more with progression, e.g. 10 + 5 = 15 at 50%,
				// before the setter's scaling.
				dragonLocationGossip.Cost = 10 + (int)(10 * PersistentData.instance.GetProgressionPercentage());
				dragonLocationGossip.CombatCred = 10;
				dragonLocationGossip.location = dragonSystem.index;
				items.Add(dragonLocationGossip);
			}
			// The signature tip needs a system that is not very stable and a player who does not
			// already own a signature. It is not gated by DragonLocation.
			if(galaxy.stability != Types.EStability.EVeryStable && hasDragonSignature() == false)
			{
				// The signature number only appears in the purchased text and is not stored
				// elsewhere.
				float signature = Rand.instance.Float(1000, 2000);
				string purchasedText = "Dragon Signature\n";
				purchasedText += "The " + dragonName + " warp signature is NCB:" + signature + "-WRP and will show up as a Purple blip on your radars.";
				AvailableDragonSignature dragonSignatureGossip = new AvailableDragonSignature();
				dragonSignatureGossip.label = "Dragon Signature";
				dragonSignatureGossip.HelpMessage = Help.EType.EDragonSignatureGossip;
				dragonSignatureGossip.description = "I know the " + dragonName + "'s warp signature!";
				dragonSignatureGossip.purchasedText = purchasedText;
				dragonSignatureGossip.hazardText = dragonName + " Signature\nThey will show as a purple blip on your radars!";
				dragonSignatureGossip.Cost = 20 + (int)(60 * PersistentData.instance.GetProgressionPercentage());
				dragonSignatureGossip.CombatCred = 15;
				items.Add(dragonSignatureGossip);
			}
		}

		private bool hasDragonSignature()
		{
			foreach(PurchasedItem item in PersistentData.instance.Gossip)
			{
				if(item is PurchasedDragonSignature)
				{
					return true;
				}
			}
			return false;
		}
		private AvailableInsiderDealing createInsiderTradingGossipItem(Universe.Galaxy galaxy)
		{
			// Builds the tip from the target system's desired goods; systemInfo carries the system
			// index so purchase can mark that system's state.
			Universe.Galaxy.DesiredGoods desired = galaxy.desiredGoods;
			Types.Goods goods = galaxy.desiredGoods.GetDesiredGoods();
			AvailableInsiderDealing dealingGossip = new AvailableInsiderDealing();
			dealingGossip.label = "Insider Dealing";
			dealingGossip.HelpMessage = Help.EType.EInsiderDealingGossip;
			dealingGossip.description = "I hear " + galaxy.name + " is desperate for goods!";
			dealingGossip.purchasedText = "Insider Dealing Info\n" + galaxy.name + " will pay top dollar for " + goods.name + ", found at " + Types.instance.getPlanetType(desired.type) + " planets.";
			dealingGossip.hazardText = "Insider Dealing\n" + galaxy.name + " will pay top dollar for " + goods.name;
			dealingGossip.Cost = 8;
			dealingGossip.CombatCred = 3;
			dealingGossip.systemInfo = galaxy.index;
            return dealingGossip;
        }
        private List<Universe.Galaxy> getAvailableInsiderTradingGalaxies()
        {
            List<Universe.Galaxy> availableGalaxies = new List<Universe.Galaxy>(12);
            foreach (Universe.Galaxy galaxy in Universe.instance.getCurrentCluster().Systems)
            {
                // Candidates are systems in the current cluster whose desired goods are still in
                // the waiting state.
                if (galaxy.desiredGoods != null && PersistentData.instance.DesiredGoods[galaxy.index] == PersistentData.EDesiredGoodsState.EWaiting)
                {
                    availableGalaxies.Add(galaxy);
                }
            }
            if (availableGalaxies.Count == 0)
            {
                return null;
            }
            int currentIndex = Universe.instance.getCurrentSystemInCurrentCluster().index;
            // Returns null when there are no candidates or the only candidate is the current
            // system. Any returned list therefore holds a system other than the current one.
            if (availableGalaxies.Count == 1 && availableGalaxies[0].index == currentIndex)
            {
                return null;
            }
            return availableGalaxies;
        }
        private float getAvailabilityPercentage(Universe.Galaxy galaxy)
        {
            // Chance that a tip is offered: 90% in very unstable systems, falling to 60% in very
            // stable ones, and 100% for any other stability.
            switch (galaxy.stability)
            {
                case Types.EStability.EVeryUnstable:
                    return 0.9f;
                case Types.EStability.EUnstable:
                    return 0.8f;
                case Types.EStability.EStable:
                    return 0.7f;
                case Types.EStability.EVeryStable:
                    return 0.6f;
            }
            return 1.0f;
        }
		private void addInsiderTradingGossip()
		{
			Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
            // A draw at or above the availability percentage skips the tip, e.g. a draw of 0.75 in
            // a stable system (0.7) adds nothing.
            float chance = LocalRand.rand.Float();
            if (chance >= getAvailabilityPercentage(galaxy))
            {
                return;
            }
            List<Universe.Galaxy> availableGalaxies = getAvailableInsiderTradingGalaxies();
            if (availableGalaxies == null)
            {
                return;
            }
            int currentIndex = galaxy.index;
            int index = currentIndex;
            // Redraws until the pick is not the current system; the candidate check above ensures
            // such a pick exists.
            while (index == currentIndex)
            {
                index = LocalRand.rand.Int(0.0f, availableGalaxies.Count - 1);
                index = availableGalaxies[index].index;
            }
            // The chosen galaxy index is then used to look up the cluster's Systems list.
            galaxy = Universe.instance.getCurrentCluster().Systems[index];
            AvailableInsiderDealing dealingGossip = createInsiderTradingGossipItem(galaxy);
            items.Add(dealingGossip);
        }

        private void addSystemInfoGossip()
        {
            Universe.Galaxy currentGalaxy = Universe.instance.getCurrentSystemInCurrentCluster();
            float chance = LocalRand.rand.Float();
            if (chance >= getAvailabilityPercentage(currentGalaxy))
            {
                return;
            }
            // Up to 24 random draws look for another system whose info is not yet known. At most
            // one tip is added, and none if every draw misses.
            int times = 24;
            while (times > 0)
            {
                --times;
                int index = LocalRand.rand.Int(0.0f, Universe.instance.CurrentSystems.Count - 1);
                if (index != currentGalaxy.index && PersistentData.instance.SystemInfo[index] == false)
                {
                    Universe.Galaxy galaxy = Universe.instance.CurrentSystems[index];
                    AvailableSystemInfo systemInfoGossip = new AvailableSystemInfo();
                    systemInfoGossip.label = "Planet Info";
                    systemInfoGossip.HelpMessage = Help.EType.ESystemInfoGossip;
                    systemInfoGossip.description = "I have planet information for " + galaxy.name + "!";
                    systemInfoGossip.purchasedText = "Planet Information\n" + "Planet info for " + galaxy.name + " uploaded!";
                    systemInfoGossip.hazardText = systemInfoGossip.purchasedText;
                    systemInfoGossip.Cost = 5;
                    systemInfoGossip.CombatCred = 3;
                    systemInfoGossip.systemInfo = galaxy.index;
                    items.Add(systemInfoGossip);
                    break;
                }
            }
        }

        public Item CreateRandomGossip()
        {
            // Checks first that at least one item can be won, so the random retry loop below has
            // something to find. Returns null otherwise.
            bool gossipAvailable = false;
            foreach (Item item in Items)
            {
                if (item.CanBeWon())
                {
                    gossipAvailable = true;
                    break;
                }
            }
            if (gossipAvailable)
            {
                while (true)
                {
                    int index = Rand.instance.Int(0.0f, Items.Count - 1);
                    Item item = Items[index];
                    if (item.CanBeWon())
                    {
                        return item;
                    }
                }
            }
            return null;
        }
		public void initForLocalSystem()
		{
            // Clearing first means each call replaces this system's gossip rather than extending
            // it; the order of the add calls sets the listing order.
            items.Clear();
            addSpecialItemGossip();
            addSystemInfoGossip();
			addInsiderTradingGossip();
            addDragonLocationGossip();
            addHazardGames();
		}

		/// <summary>
		/// When false, AvailableItem purchases skip the call to Pay.
		/// </summary>
		public static bool AllowMoneyTransation = true;
    }
}
