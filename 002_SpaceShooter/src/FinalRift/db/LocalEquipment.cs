/*
 * Runs the ship equipment shop. A singleton builds the list of items a docked player can buy in
 * the current system, and nested item classes decide whether each can be bought or sold, what it
 * costs and what it does to the ship. Shop entries are AvailableItem subclasses, while owned
 * equipment is PurchasedItem subclasses held in PersistentData.instance.Equipment. Buying converts
 * an entry into its purchased twin and removes it from the shop list; selling converts it back and
 * returns it there. Prices scale with how far the system's tech level exceeds an item's required
 * level, and owned items change the ship through Activate or PostActivate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    /// <summary>
    /// Holds the stock for the system the player is docked at. The nested item classes reach it
    /// through the static instance to add or remove entries when items are bought or sold.
    /// </summary>
    public class LocalEquipment
    {
        /// <summary>
        /// Builds the starting Needle Laser through the same available-to-purchased conversion a
        /// shop purchase uses, so the result carries a label, description and tech like a bought
        /// item. The Cost setter is never called here, so cost stays 0 and the returned item's
        /// price is 0. Selling it still pays out through getBuyPrice, which works from the tech
        /// tree's base cost rather than from price.
        /// </summary>
        static public PurchasedItem CreateInitialWeapon(TechTree techTree)
        {
            AvailableAddLaser available = new AvailableAddLaser(WeaponTemplate.NeedleLaserTemplate);
            available.description = "Add a Needle Laser to your ship.";
            available.tech = TechTree.ETech.ENeedleLaser;
            available.label = techTree.getName(available.tech);
            PurchasedItem item = available.convertToPurchasedItem();
            return item;
        }
        /// <summary>
        /// Single shared shop. AvailableItem.purchase and PurchasedItem.sell edit its Items list
        /// directly through this static field.
        /// </summary>
        public static LocalEquipment instance = new LocalEquipment();

        /// <summary>
        /// Common base for shop entries and owned equipment. It carries the tech id that every
        /// price, prerequisite and unlock lookup is keyed on, and the unique flag that decides
        /// whether a second copy may be bought.
        /// </summary>
        [Serializable,
        XmlRoot(Namespace = "urn:LocalEquipment"),
        XmlType(Namespace = "urn:LocalEquipment")]
        public class Item : GenericDockItem
        {
            public TechTree.ETech tech;
            /// <summary>
            /// When true, alreadyHaveThisItem blocks buying another entry with the same tech.
            /// Stackable kinds set it false in their constructors: lasers, missile launchers, extra
            /// holds, and shield, thrust, fuel tank and portal upgrades.
            /// </summary>
            public bool unique = true;

            /// <summary>
            /// Public parameterless constructor, which XmlSerializer needs to recreate items when
            /// reading saved equipment.
            /// </summary>
            public Item()
            {
            }
            /// <summary>
            /// Counts equipped items whose Is(type) is true into max. If this object is among them,
            /// its zero-based position goes into index; otherwise index keeps the value the caller
            /// passed in (callers pass -1). Example: with two lasers equipped and this being the
            /// second, index becomes 1 and max becomes 2. Callers must start max at 0 because it is
            /// only incremented.
            /// </summary>
            protected void getIndexAndMax(EDockItemType type, ref int index, ref int max)
            {
                foreach (PurchasedItem p in PersistentData.instance.Equipment)
                {
                    if (p.Is(type))
                    {
                        if (p == this)
                        {
                            // Position is taken before the increment, so the first match gets
                            // index 0.
                            index = max;
                        }
                        max++;
                    }
                }
            }
            /// <summary>
            /// The base versions of both conversions return null. A null result means there is no
            /// counterpart, and purchase and sell both check for it.
            /// </summary>
            public virtual PurchasedItem convertToPurchasedItem()
            {
                return null;
            }
            public virtual AvailableItem convertToAvailableItem()
            {
                return null;
            }
            /// <summary>
            /// Locks any item whose unlock level is above the current cluster number before the
            /// base checks run. For example, unlock level 3 while in cluster 2 fails.
            /// </summary>
            public override bool canPurchase()
            {
                int level = PersistentData.instance.TechTree.getUnlockLevel(tech);
                if (PersistentData.instance.CurrentCluster < level)
                {
                    return false;
                }
                return base.canPurchase();
            }
            /// <summary>
            /// Mirrors the lock check in canPurchase, so the text shown matches the reason the
            /// purchase was refused.
            /// </summary>
            public override string FailureText
            {
                get
                {
                    int level = PersistentData.instance.TechTree.getUnlockLevel(tech);
                    if (PersistentData.instance.CurrentCluster < level)
                    {
                        return "This equipment is locked! You must proceed further into rift space before you can purchase it!";
                    }
                    return base.FailureText;
                }
            }
            public override TechTree.ETech GetTech()
            {
                return tech;
            }
        };

        /// <summary>
        /// XmlInclude lists every derived type that may appear where a PurchasedItem is declared,
        /// so XmlSerializer can write and read the concrete subclass. Any new serialisable
        /// purchased type has to be added here, or serialising an instance of it throws.
        /// </summary>
        [Serializable,
        XmlRoot(Namespace = "urn:LocalEquipment"),
        XmlType(Namespace = "urn:LocalEquipment"),
        XmlInclude(typeof(PurchasedUpgradeRadar)),
        XmlInclude(typeof(PurchasedUpgradeLasers)),
        XmlInclude(typeof(PurchasedAddWeapon)),
        XmlInclude(typeof(PurchasedAddLaser)),
        XmlInclude(typeof(PurchasedAddMissileLauncher)),
        XmlInclude(typeof(PurchasedWeaponSlot)),
        XmlInclude(typeof(PurchasedAddHold)),
        XmlInclude(typeof(BaseTechTree)),
        XmlInclude(typeof(PurchasedMineDetector)),
        XmlInclude(typeof(PurchasedTargetingComputer)),
        XmlInclude(typeof(PurchasedAntiMineLaser)),
        XmlInclude(typeof(PurchasedAimingComputer)),
        XmlInclude(typeof(PurchasedReplenishFuel)),
        XmlInclude(typeof(PurchasedUpgradeShield)),
        XmlInclude(typeof(PurchasedUpgradeThrust)),
        XmlInclude(typeof(PurchasedUpgradeEnergyCell)),
        XmlInclude(typeof(PurchasedUpgradeFuelTank)),
        XmlInclude(typeof(PurchasedUpgradePortal))]
        public class PurchasedItem : Item
        {
            /// <summary>
            /// Amount paid for this item, copied from the shop entry's scaled cost at purchase. It
            /// is shown in details, and 110% of it becomes the base for the shop price if the item
            /// is sold back. It is not what selling pays.
            /// </summary>
            public int price;
            /// <summary>
            /// Every purchased item in this file reports itself as legal.
            /// </summary>
            public bool Legal
            {
                get { return true; }
            }
            /// <summary>
            /// Owned items can be sold unless a subclass says otherwise; BaseTechTree returns
            /// false.
            /// </summary>
            public override bool sellable()
            {
                return true;
            }
            /// <summary>
            /// Hook for applying the item to the ship, empty in the base. Items with no direct
            /// effect need no override: the laser splitter's presence, for example, is read by
            /// PurchasedAddLaser.Activate instead.
            /// </summary>
            virtual public void Activate(ModuleObject obj)
            {
            }
            /// <summary>
            /// Scans the other equipped items for one whose purchase prerequisite is this item's
            /// tech. It returns that item's name, or string.Empty when nothing depends on this one.
            /// Example: if equipped item B lists this item's tech as its prerequisite, B's name
            /// comes back and selling is refused.
            /// </summary>
            private string requiredTech()
            {
                foreach (PurchasedItem i in PersistentData.instance.Equipment)
                {
                    if (i != this)
                    {
                        TechTree.ETech check = PersistentData.instance.TechTree.getRequiredTechToPurchase(i.tech);
                        if (check == tech)
                        {
                            return PersistentData.instance.TechTree.getName(i.tech);
                        }
                    }
                }
                return string.Empty;
            }
            /// <summary>
            /// Refuses while the ship is disguised, then while another equipped item depends on
            /// this one. SellFailureText reports in the same order, then the base checks run.
            /// </summary>
            public override bool canSell()
            {
                if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                {
                    return false;
                }
                if (requiredTech() != string.Empty)
                {
                    return false;
                }
                return base.canSell();
            }
            /// <summary>
            /// Returns string.Empty when neither refusal applies. Subclasses put their own checks
            /// first and fall back to this.
            /// </summary>
            public virtual string SellFailureText
            {
                get
                {
                    if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                    {
                        return "You cannot sell any equipment in this disguised ship! Complete the System Saviour objective then restore your ship.";
                    }
                    string required = requiredTech();
                    if (required != string.Empty)
                    {
                        // The first name is this item's own tech name; the second is the dependent
                        // item found by requiredTech.
                        return "You cannot sell the " + PersistentData.instance.TechTree.getName(tech) + " because it is used by the " + required + " on your ship.";

                    }
                    return string.Empty;
                }
            }
            /// <summary>
            /// Credits getBuyPrice, the current market value rather than the price paid. It then
            /// drops the item from the ship and puts an equivalent entry back on the shop list so
            /// it can be bought again. The base sell runs last.
            /// </summary>
            public override void sell()
            {
                PersistentData.instance.Money += getBuyPrice();
                PersistentData.instance.Equipment.Remove(this);
                AvailableItem available = convertToAvailableItem();
                if (available != null)
                {
                    instance.Items.Add(available);
                }
                base.sell();
            }
            /// <summary>
            /// Factory hook: each purchased subclass returns its matching shop class here so
            /// selling puts the right kind of entry back. The base returns a plain AvailableItem.
            /// </summary>
            protected virtual AvailableItem createAvailableItem()
            {
                return new AvailableItem();
            }
            /// <summary>
            /// Copies this item into a fresh shop entry. Cost receives 110% of the price paid,
            /// truncated, and the setter then applies getSellPrice scaling on top. For example,
            /// price 500 gives 550 before that scaling.
            /// </summary>
            public override AvailableItem convertToAvailableItem()
            {
                AvailableItem available = createAvailableItem();
                available.copy(this);
                available.Cost = (int)(price * 1.1f);
                available.tech = tech;
                return available;
            }
            /// <summary>
            /// Resale value is 80% of the tech tree's base cost, halved once for each tech level
            /// the current system has above the item's required level. Example: base cost 1000,
            /// system tech 5 and required level 3 give 0.8 × 0.5 × 0.5 = 0.2, so 200. At or below
            /// the required level it stays 800. The cast truncates toward zero.
            /// </summary>
            private int getBuyPrice()
            {
                Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
                float f = 0.8f;
                int baseCost = PersistentData.instance.TechTree.getBaseCost(tech);
                int techDifference = galaxy.tech - PersistentData.instance.TechTree.getRequiredTechLevel(tech);
                for (; techDifference > 0; techDifference--)
                {
                    f *= 0.5f;
                }
                return (int)(baseCost * f);
            }
            /// <summary>
            /// Adds two lines, the paid price and the current resale value. It appends to the
            /// caller's list without clearing it and does not call the base.
            /// </summary>
            public override void GetDetails(List<Detail> details)
            {
                Detail sale = new Detail();
                sale.name = "Bought for: " + price.ToString();
                details.Add(sale);
                sale = new Detail();
                sale.name = "Will buy for: " + getBuyPrice().ToString();
                details.Add(sale);
            }
            /// <summary>
            /// Creates the HUD radar scene only when none exists yet. This lets the radar upgrade,
            /// mine detector and targeting computer each call it without adding a second scene.
            /// </summary>
            protected void addRadarScene(ModuleObject obj)
            {
                if (HUDRadarScene.instance == null)
                {
                    Scene.AddScene(new HUDRadarScene(), Device.instance.GraphicsDevice);
                }
            }
            /// <summary>
            /// Second activation hook, empty in the base. In this file only
            /// PurchasedUpgradeEnergyCell overrides it.
            /// </summary>
            public virtual void PostActivate(ModuleObject obj)
            {
            }
        };

        /// <summary>
        /// A shop entry. Its cost is stored already scaled for the current system, and purchase
        /// turns it into a PurchasedItem through createPurchasedItem, which subclasses override.
        /// </summary>
        public class AvailableItem : Item
        {
            /// <summary>
            /// Written only through the Cost setter, so it holds a scaled price rather than the
            /// base cost passed in. It stays 0 on entries whose Cost is never set, such as the rift
            /// portal.
            /// </summary>
            private int cost;

            public AvailableItem()
            {
                // Default details panel for equipment; weapon entries replace it with the weapon
                // panel.
                DetailsMessage = Help.EType.EEquipmentDetails;
            }

            /// <summary>
            /// Entries are purchasable by default; repair overrides this to depend on hull damage.
            /// </summary>
            public override bool purchasable()
            {
                return true;
            }
            /// <summary>
            /// Write-only. The assigned value is a base cost and what is stored is getSellPrice of
            /// it, so the stored number usually differs from the one assigned.
            /// </summary>
            public int Cost
            {
                set
                {
                    cost = getSellPrice(value);
                }
            }
            /// <summary>
            /// Shop price is 90% of the base cost, times 0.75 for each tech level the system has
            /// above the item's required level, times the equipment cost multiplier for the system
            /// type. Example: base 1000, two levels above and multiplier 1.0 give 0.9 × 0.75 × 0.75
            /// = 0.50625, so 506. An item whose tech is ENone gets a flat 90%, with neither the
            /// discount nor the multiplier.
            /// </summary>
            private int getSellPrice(int baseCost)
            {
                Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
                float f = 0.9f;
                if (tech != TechTree.ETech.ENone)
                {
                    int techDifference = galaxy.tech - PersistentData.instance.TechTree.getRequiredTechLevel(tech);
                    for (; techDifference > 0; techDifference--)
                    {
                        f *= 0.75f;
                    }
                    f *= Types.instance.getEqupmentCostMult(galaxy.type);
                }
                return (int)(baseCost * f);
            }
            /// <summary>
            /// True only when an equipped item has the same tech and that equipped item is flagged
            /// unique. Non-unique equipped items never block, which is how lasers and stackable
            /// upgrades can be bought again.
            /// </summary>
            public bool alreadyHaveThisItem()
            {
                foreach (PurchasedItem i in PersistentData.instance.Equipment)
                {
                    if (i.tech == tech)
                    {
                        if (i.unique)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Checks run in the same order FailureText reports them: disguise, duplicate unique
            /// item, cash, prerequisite tech, trader cred, combat cred. After those come the unlock
            /// level and base checks through Item.canPurchase.
            /// </summary>
            public override bool canPurchase()
            {
                if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                {
                    return false;
                }
                if (alreadyHaveThisItem())
                {
                    return false;
                }
                if (PersistentData.instance.Money < cost)
                {
                    return false;
                }
                TechTree.ETech required = PersistentData.instance.TechTree.getRequiredTechToPurchase(tech);
                if (!PersistentData.instance.TechTree.HasTech(required))
                {
                    return false;
                }
                // The same trader and combat cred requirements tested here are passed to Pay in
                // purchase.
                int requiredCred = PersistentData.instance.TechTree.getRequiredTraderCredToPurchase(tech);
                if (requiredCred > PersistentData.instance.TraderCredibility)
                {
                    return false;
                }
                int requiredCredCombat = PersistentData.instance.TechTree.getRequiredCombatCredToPurchase(tech);
                if (requiredCredCombat > PersistentData.instance.CombatCredibility)
                {
                    return false;
                }
                return base.canPurchase();
            }
            /// <summary>
            /// The owned item is created and equipped first, then Pay is charged the stored cost
            /// together with both cred requirements, then the entry leaves the shop list. Entries
            /// whose createPurchasedItem returns null (repair, hold conversion, rift portal) still
            /// pay and leave the list but add no equipment. Their subclasses apply the effect after
            /// calling this.
            /// </summary>
            public override void purchase()
            {
                PurchasedItem p = convertToPurchasedItem();
                if (p != null)
                {
                    PersistentData.instance.Equipment.Add(p);
                }
                int requiredCred = PersistentData.instance.TechTree.getRequiredTraderCredToPurchase(tech);
                int requiredCredCombat = PersistentData.instance.TechTree.getRequiredCombatCredToPurchase(tech);
                PersistentData.instance.Pay(cost, requiredCred, requiredCredCombat);
                // Removing the entry takes it out of this system's stock once bought. List.Remove
                // simply returns false if the entry is no longer there.
                instance.Items.Remove(this);
                base.purchase();
            }
            /// <summary>
            /// Factory hook for the owned counterpart, which subclasses override. Returning null
            /// makes a purchase that equips nothing.
            /// </summary>
            protected virtual PurchasedItem createPurchasedItem()
            {
                return new PurchasedItem();
            }
            /// <summary>
            /// The new item's price is this entry's already-scaled cost, so a later resale entry is
            /// priced from what was actually paid.
            /// </summary>
            public override PurchasedItem convertToPurchasedItem()
            {
                PurchasedItem p = createPurchasedItem();
                if (p != null)
                {
                    p.copy(this);
                    p.price = cost;
                    p.tech = tech;
                }
                return p;
            }
            /// <summary>
            /// Builds the requirement lines shown beside a shop entry, each with an icon set from
            /// whether the player meets it right now. The cash line is left out for free entries
            /// (cost 0). The prerequisite line is left out when the requirement is ENone or
            /// EBasicEnergySource. Cred lines come from addTraderCredDetail and
            /// addCombatCredDetail, and the Locked line appears only while the current cluster is
            /// below the unlock level.
            /// </summary>
            public override void GetDetails(List<Detail> details)
            {
                TechTree.ETech required = PersistentData.instance.TechTree.getRequiredTechToPurchase(tech);
                int requiredCred = PersistentData.instance.TechTree.getRequiredTraderCredToPurchase(tech);
                int requiredCredCombat = PersistentData.instance.TechTree.getRequiredCombatCredToPurchase(tech);
                int requiredStat = PersistentData.instance.TechTree.getUnlockLevel(tech);
                // One Detail variable is reused; each line gets a new object before it is added,
                // so earlier lines in the list are not overwritten.
                Detail sale = null;
                if (cost > 0)
                {
                    sale = new Detail();
                    sale.name = "Cash: " + cost.ToString();
                    sale.SetIcon(PersistentData.instance.Money >= cost);
                    details.Add(sale);
                }
                switch (required)
                {
                    case TechTree.ETech.ENone:
                        break;
                    case TechTree.ETech.EBasicEnergySource:
                        break;
                    default:
                        sale = new Detail();
                        sale.name = "Need: " + PersistentData.instance.TechTree.getName(required);
                        sale.SetIcon(PersistentData.instance.TechTree.HasTech(required));
                        details.Add(sale);
                        break;
                }
                addTraderCredDetail(details, requiredCred);
                addCombatCredDetail(details, requiredCredCombat);
                if (PersistentData.instance.CurrentCluster < requiredStat)
                {
                    sale = new Detail();
                    sale.name = "Locked: Yes";
                    sale.SetIcon(false);
                    details.Add(sale);
                }
            }
            /// <summary>
            /// Each message pairs with one check in canPurchase, tested in the same order, so the
            /// player sees the first reason the purchase fails.
            /// </summary>
            public override string FailureText
            {
                get
                {
                    if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                    {
                        return "You cannot purchase any equipment in this disguised ship! Complete the System Saviour objective then restore your ship.";
                    }
                    if (alreadyHaveThisItem())
                    {
                        return "Your ship already has this equipment.";
                    }
                    if (PersistentData.instance.Money < cost)
                    {
                        return "Not enough Cash to purchase this equipment.\n\nCalneVo Hint:\nIf you need to get some cash fast, try visiting the Canteen and seeing if there's a local to take on in the game of Hazard!\nOr check the local Objectives listings.";
                    }
                    TechTree.ETech required = PersistentData.instance.TechTree.getRequiredTechToPurchase(tech);
                    if (!PersistentData.instance.TechTree.HasTech(required))
                    {
                        string techName = PersistentData.instance.TechTree.getName(required);
                        return Names.instance.GetSingular(techName) + " " + techName + " is required to purchase and install this equipment.";
                    }
                    int requiredCred = PersistentData.instance.TechTree.getRequiredTraderCredToPurchase(tech);
                    if (requiredCred > PersistentData.instance.TraderCredibility)
                    {
                        return "Not enough Trader Cred to purchase this equipment.\n\nCalneVo Hint:\nPurchase and sell Goods to improve your trader rating!";
                    }
                    int requiredCredCombat = PersistentData.instance.TechTree.getRequiredCombatCredToPurchase(tech);
                    if (requiredCredCombat > PersistentData.instance.CombatCredibility)
                    {
                        return "Not enough Combat Cred to purchase this equipment.\n\nCalneVo Hint:\nTake on risky Objectives to improve your combat rating!";
                    }
                    return base.FailureText;
                }
            }
        };
        /// <summary>
        /// Current stock for the docked system, rebuilt by initForLocalSystem. The 12 is only the
        /// initial capacity, not a limit.
        /// </summary>
        private List<Item> items = new List<Item>(12);
        public List<Item> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Offers the rift portal only in systems flagged with a portal, and there it always
        /// appears. It skips the tech-level roll in addPotentialItem and never gets a Cost, so its
        /// cost stays 0.
        /// </summary>
        private void addRiftPortal()
        {
            Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
            if (galaxy.portal)
            {
                AvailableItem portal = new AvailableRiftPortal();
                portal.HelpMessage = Help.EType.ERiftPortalHelp;
                portal.tech = TechTree.ETech.ERiftPortal;
                portal.label = PersistentData.instance.TechTree.getName(portal.tech);
                portal.description = "Create a warp portal to the next galaxy!";
                items.Add(portal);
            }
        }
        /// <summary>
        /// Rolls whether a candidate appears in this system's stock. Items above the system's tech
        /// level never appear. Otherwise the tech tree's rarity chance is multiplied by 0.85 for
        /// each level the system exceeds the requirement. Example: rarity 0.5 two levels above
        /// gives 0.5 × 0.85 × 0.85 ≈ 0.361, and the item appears when the random float is below
        /// that. Only items that pass get a Cost.
        /// </summary>
        private void addPotentialItem(AvailableItem potentialItem)
        {
            Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
            int requiredLevel = PersistentData.instance.TechTree.getRequiredTechLevel(potentialItem.tech);
            if (galaxy.tech >= requiredLevel)
            {
                int techDifference = galaxy.tech - requiredLevel;
                float chance = PersistentData.instance.TechTree.getTechRarity(potentialItem.tech);
                for (; techDifference > 0; techDifference--)
                {
                    chance *= 0.85f;
                }
                if (LocalRand.rand.Float() < chance)
                {
                    potentialItem.Cost = PersistentData.instance.TechTree.getBaseCost(potentialItem.tech);
                    items.Add(potentialItem);
                }
            }
        }
        /// <summary>
        /// Trims the stock toward six entries. Each pass removes the first entry that is still
        /// locked for the current cluster or that the player already owns as a unique item. When no
        /// such entry remains it returns, so the list can stay above six; entries the player could
        /// buy are not removed here.
        /// </summary>
        private void stripItems()
        {
            while (items.Count > 6)
            {
                bool removed = false;
                // The scan breaks right after Remove because changing a List during foreach makes
                // its enumerator throw on the next step. The outer while then restarts the scan
                // from the front.
                foreach (AvailableItem item in items)
                {
                    int level = PersistentData.instance.TechTree.getUnlockLevel(item.tech);
                    if (PersistentData.instance.CurrentCluster < level || item.alreadyHaveThisItem())
                    {
                        items.Remove(item);
                        removed = true;
                        break;
                    }
                }
                if (!removed)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Rebuilds the stock from scratch. Repair is always offered and the rift portal is added
        /// when the system has one. Then every candidate is rolled by addPotentialItem in list
        /// order, and stripItems trims the result. Because of the random roll, a second call for
        /// the same system can give a different selection.
        /// </summary>
        public void initForLocalSystem()
        {
            // Clears the previous system's stock so none of it carries over.
            items.Clear();
            Universe.instance.getCurrentSystemInCurrentCluster();
            List<Item> potentialItems = new List<Item>(12);

            // Repair goes straight into items, not into the candidates, so it is never subject to
            // the random roll. Its description comes from its constructor, based on the ship's
            // damage.
            AvailableItem repair = new AvailableRepairShip();
            repair.HelpMessage = Help.EType.ERepairShipHelp;
            repair.tech = TechTree.ETech.ERepair;
            repair.label = PersistentData.instance.TechTree.getName(repair.tech);
            items.Add(repair);

            // Each candidate gets its tech before its label, because the label is looked up from
            // the tech tree by that tech. The tech also drives price, rarity, prerequisites and
            // unlock level.
            AvailableItem item = new AvailableAddHold();
            item.HelpMessage = Help.EType.EExtraHold;
            item.description = "Allows ship to carry more goods";
            item.tech = TechTree.ETech.EExtraHold;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableConvertHold();
            item.HelpMessage = Help.EType.EConvertHold;
            item.description = "Convert cargo hold to carry passengers";
            item.tech = TechTree.ETech.EConvertHold;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            // One class serves both energy source tiers; only the tech differs. That changes
            // price, prerequisites and the trial-mode check in AvailableUpgradeEnergyCell.
            item = new AvailableUpgradeEnergyCell();
            item.HelpMessage = Help.EType.EImprovedEnergySource;
            item.description = "Increase your ship's power.";
            item.tech = TechTree.ETech.EImprovedEnergySource;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradeEnergyCell();
            item.HelpMessage = Help.EType.EAdvancedEnergySource;
            item.description = "Increase your ship's power.";
            item.tech = TechTree.ETech.EAdvancedEnergySource;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            // All lasers share AvailableAddLaser and differ only in template and tech.
            // PurchasedAddLaser.Activate later picks the template from the tech, so each template
            // and tech pair must stay matched.
            item = new AvailableAddLaser(WeaponTemplate.NeedleLaserTemplate);
            item.description = "Add a Needle Laser to your ship.";
            item.tech = TechTree.ETech.ENeedleLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.StilettoLaserTemplate);
            item.description = "Add a Stiletto Laser to your ship.";
            item.tech = TechTree.ETech.EStilettoLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.SnareLaserTemplate);
            item.description = "Add a Snare Laser to your ship.";
            item.tech = TechTree.ETech.ESnareLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.ScimitarLaserTemplate);
            item.description = "Add a Scimitar Laser to your ship.";
            item.tech = TechTree.ETech.EScimitarLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.SabreLaserTemplate);
            item.description = "Add a Sabre Laser to your ship.";
            item.tech = TechTree.ETech.ESabreLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.BladeLaserTemplate);
            item.description = "Add a Blade Laser to your ship.";
            item.tech = TechTree.ETech.EBladeLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.MaceLaserTemplate);
            item.description = "Add a Mace Laser to your ship.";
            item.tech = TechTree.ETech.EMaceLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddLaser(WeaponTemplate.HammerLaserTemplate);
            item.description = "Add a Hammer Laser to your ship.";
            item.tech = TechTree.ETech.EHammerLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAddMissileLauncher();
            item.description = "Add a Missile Launcher to your ship.";
            item.tech = TechTree.ETech.EMissileLauncher;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableMineDetector();
            item.HelpMessage = Help.EType.EMineDetectorHelp;
            item.description = "Install mine detecting systems.";
            item.tech = TechTree.ETech.EMineDetector;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAntiMineLaser();
            item.HelpMessage = Help.EType.EAntiMineLaser;
            item.description = "Install anti mine laser.";
            item.tech = TechTree.ETech.EAntiMineLaser;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableTargetingComputer();
            item.HelpMessage = Help.EType.ETargetingComputer;
            item.description = "Install radar locking systems.";
            item.tech = TechTree.ETech.ETargetingComputer;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableAimingComputer();
            item.HelpMessage = Help.EType.EAimingComputer;
            item.description = "Install weapon aiming system.";
            item.tech = TechTree.ETech.EAimingComputer;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            // The dock item type passed in picks which WeaponSlots counter a purchase raises:
            // EWeaponOne for lasers, EWeaponTwo for missiles.
            item = new AvailableWeaponSlot(GenericDockItem.EDockItemType.EWeaponOne);
            item.HelpMessage = Help.EType.ELaserWeaponSlot;
            item.description = "Add a laser weapon slot.";
            item.tech = TechTree.ETech.ELaserWeaponSlot;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableWeaponSlot(GenericDockItem.EDockItemType.EWeaponTwo);
            item.HelpMessage = Help.EType.EMissileWeaponSlot;
            item.description = "Add a missile weapon slot.";
            item.tech = TechTree.ETech.EMissileWeaponSlot;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradeRadar();
            item.HelpMessage = Help.EType.EUpgradeRadar;
            item.description = "Improve your ship's radar systems.";
            item.tech = TechTree.ETech.EAdvancedRadar;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradeLasers();
            item.HelpMessage = Help.EType.ELaserSplitter;
            item.description = "Double your laser weapons capacities.";
            item.tech = TechTree.ETech.ELaserSplitter;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradeShield();
            item.HelpMessage = Help.EType.EUpgradeShield;
            item.description = "Upgrade the energy shield on your ship.";
            item.tech = TechTree.ETech.EUpgradeShield;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradeThrust();
            item.HelpMessage = Help.EType.EUpgradeThrust;
            item.description = "Upgrade the thrust booster on your ship.";
            item.tech = TechTree.ETech.EUpgradeThrust;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradeFuelTank();
            item.HelpMessage = Help.EType.EUpgradeFuelTank;
            item.description = "Increase the fuel tank size on your ship.";
            item.tech = TechTree.ETech.EUpgradeFuelTank;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableUpgradePortal();
            item.HelpMessage = Help.EType.EUpgradePortalDrive;
            item.description = "Upgrade your portal drive.";
            item.tech = TechTree.ETech.EUpgradePortalDrive;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            item = new AvailableReplenishFuel();
            item.HelpMessage = Help.EType.EReplenishFuel;
            item.description = "Add fuel replenishment equipment to your ship.";
            item.tech = TechTree.ETech.EReplenishFuel;
            item.label = PersistentData.instance.TechTree.getName(item.tech);
            potentialItems.Add(item);

            // Candidates are rolled in the order they were added, and stripItems removes the first
            // match it finds, so this order decides which entries are dropped first.
            addRiftPortal();
            foreach (AvailableItem potential in potentialItems)
            {
                addPotentialItem(potential);
            }
            stripItems();
        }

        /// <summary>
        /// Owned item that cannot be sold. It is in the XmlInclude set so it can be stored among
        /// the equipment.
        /// </summary>
        [Serializable]
        public class BaseTechTree : PurchasedItem
        {
            public override bool sellable()
            {
                return false;
            }
        }
        /// <summary>
        /// Shop entry for a weapon mounted in a slot of the given dock type. Besides the normal
        /// checks, it refuses when that slot type is full.
        /// </summary>
        public class AvailableAddWeapon : AvailableItem
        {
            /// <summary>
            /// Slot type, also used as the index into PersistentData.instance.WeaponSlots.
            /// </summary>
            GenericDockItem.EDockItemType type;
            
            public WeaponTemplate weaponTemplate;
            public AvailableAddWeapon(WeaponTemplate template, EDockItemType t)
            {
                type = t;
                weaponTemplate = template;
                DetailsMessage = Help.EType.EWeaponDetails;
                HelpMessage = Help.EType.EGeneralWeaponHelp;
            }
            /// <summary>
            /// Counts equipped weapons of this slot type with getIndexAndMax; index stays -1
            /// because a shop entry is not itself in Equipment. The slot type is full when two
            /// weapons are already mounted, whatever the slot count, or when its slot count is no
            /// more than the number mounted. Example: one slot and one laser gives 1 &lt;= 1, so
            /// full. Three slots and two lasers is still full because of the cap of two.
            /// </summary>
            private bool weaponSlotsFull()
            {
                int index = -1;
                int max = 0;
                getIndexAndMax(type, ref index, ref max);
                if (max >= 2)
                {
                    return true;
                }
                if (PersistentData.instance.WeaponSlots[(int)type] <= max)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// The slot check runs before the generic purchase checks.
            /// </summary>
            public override bool canPurchase()
            {
                if (weaponSlotsFull())
                {
                    return false;
                }
                return base.canPurchase();
            }
            /// <summary>
            /// Appends a Free Slot line after the generic requirement lines.
            /// </summary>
            public override void GetDetails(List<Detail> details)
            {
                base.GetDetails(details);
                Detail slots = new Detail();
                slots.name = "Free Slot: ";
                if (weaponSlotsFull())
                {
                    slots.name += "No";
                    slots.SetIcon(false);
                }
                else
                {
                    slots.name += "Yes";
                    slots.SetIcon(true);
                }
                details.Add(slots);
            }

            /// <summary>
            /// The slot message is added only when the base text is empty. The word Laser or
            /// Missile is chosen from the slot type.
            /// </summary>
            public override string FailureText
            {
                get
                {
                    string failure = base.FailureText;
                    if (failure == string.Empty)
                    {
                        if (weaponSlotsFull())
                        {
                            string choice = "Laser";
                            if (type == GenericDockItem.EDockItemType.EWeaponTwo)
                            {
                                choice = "Missile";
                            }
                            failure = "No available slots for this " + choice + ". To purchase this equipment, either sell an existing " + choice + " or purchase an extra weapon slot.";
                        }
                    }
                    return failure;
                }
            }
            // used by autodock:
            public override WeaponTemplate GetWeaponTemplate()
            {
                return weaponTemplate;
            }
        }
        /// <summary>
        /// Owned weapon. Its slot type and template are exposed as public properties because
        /// XmlSerializer stores only public members.
        /// </summary>
        [Serializable]
        public class PurchasedAddWeapon : PurchasedItem
        {
            EDockItemType type;
            private WeaponTemplate weaponTemplate;
            public PurchasedAddWeapon()
            {
            }
            // used for xml serialisation
            public WeaponTemplate WeaponTemplate
            {
                get { return weaponTemplate; }
                set { weaponTemplate = value; }
            }
            public EDockItemType Type
            {
                get { return type; }
                set { type = value; }
            }
            public PurchasedAddWeapon(WeaponTemplate template, EDockItemType t)
            {
                type = t;
                weaponTemplate = template;
            }

            /// <summary>
            /// Refuses once two weapons of this slot type are equipped.
            /// </summary>
            public override bool canPurchase()
            {
                int index = -1, max = 0;
                getIndexAndMax(type, ref index, ref max);
                if (max >= 2)
                {
                    return false;
                }
                return base.canPurchase();
            }
            /// <summary>
            /// Returns false only for a weapon that is not the first of two or more of its type.
            /// Example: with two lasers, the one at index 0 gets true and the one at index 1 gets
            /// false. A lone weapon gets true.
            /// </summary>
            protected bool addSound()
            {
                int index = -1;
                int max = 0;
                getIndexAndMax(type, ref index, ref max);
                if (max > 1 && index > 0)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Mount position depends on this weapon's rank and the total count of its type, both
            /// from getIndexAndMax. If this item is not in Equipment, index -1 is passed on.
            /// </summary>
            protected Vector3 getOffset()
            {
                int index = -1;
                int max = 0;
                getIndexAndMax(type, ref index, ref max);
                return PersistentData.instance.GetWeaponOffset(index, max, type);
            }
            /// <summary>
            /// Firing angle is looked up from the same rank and count as the offset.
            /// </summary>
            protected Vector2 getAngle()
            {
                int index = -1;
                int max = 0;
                getIndexAndMax(type, ref index, ref max);
                return PersistentData.instance.GetWeaponAngle(index, max, type);
            }
            // used by autodock:
            public override WeaponTemplate GetWeaponTemplate()
            {
                return weaponTemplate;
            }
        }
        /// <summary>
        /// Stackable upgrade capped at MaxShieldUpgrades owned copies. unique is false, so the
        /// general duplicate check does not stop the second copy.
        /// </summary>
        private class AvailableUpgradeShield : AvailableItem
        {
            const int MaxShieldUpgrades = 2;
            public AvailableUpgradeShield()
            {
                unique = false;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradeShield();
            }
            /// <summary>
            /// The cap check runs before the generic checks, and FailureText repeats it so the
            /// message matches.
            /// </summary>
            public override bool canPurchase()
            {
                int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EShieldUpgrade);
                if (upgrades >= MaxShieldUpgrades)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EShieldUpgrade);
                    if (upgrades >= MaxShieldUpgrades)
                    {
                        return "Shield already fully upgraded";
                    }
                    return base.FailureText;
                }
            }
        }
        [Serializable]
        public class PurchasedUpgradeShield : PurchasedItem
        {
            public PurchasedUpgradeShield()
            {
                unique = false;
            }
            /// <summary>
            /// Applies one shield upgrade step to the main ship's shield module.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                MainShip.instance.ShieldModule.Upgrade(1.25f, 0.75f);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradeShield();
            }
            /// <summary>
            /// Marks this item as a shield upgrade for queries by dock item type.
            /// </summary>
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EShieldUpgrade;
            }
        }
        /// <summary>
        /// Laser shop entry for the EWeaponOne slot type. It is not unique, so several lasers can
        /// be owned up to the slot limits.
        /// </summary>
        private class AvailableAddLaser : AvailableAddWeapon
        {

            public AvailableAddLaser(WeaponTemplate template)
                :
                base(template, GenericDockItem.EDockItemType.EWeaponOne)
            {
                unique = false;
            }
            /// <summary>
            /// Passes the template on, so the owned laser records which laser was bought.
            /// </summary>
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedAddLaser(weaponTemplate);
            }
        }
        [Serializable]
        public class PurchasedAddLaser : PurchasedAddWeapon
        {
            /// <summary>
            /// Used when reading saved equipment; the slot type and template then come from the
            /// stored public members.
            /// </summary>
            public PurchasedAddLaser()
            {
            }
            public PurchasedAddLaser(WeaponTemplate template)
                :
                base(template, GenericDockItem.EDockItemType.EWeaponOne)
            {
                unique = false;
            }
            /// <summary>
            /// Chooses an auto-aiming input module when any equipped item reports itself as an
            /// aiming computer, otherwise the plain one. The check happens only here, at
            /// activation.
            /// </summary>
            private UserInputWeaponModule getUserInputWeaponModule(ModuleObject obj)
            {
                foreach (PurchasedItem p in PersistentData.instance.Equipment)
                {
                    if (p.Is(EDockItemType.EAimingComputer))
                    {
                        return new AutoAimUserInputWeaponModule(obj);
                    }
                }
                return new UserInputWeaponModule(obj);
            }
            /// <summary>
            /// Builds the weapon for this mount. The input module gets the mount offset, and the
            /// splitter flag is set when a PurchasedUpgradeLasers is equipped. The laser template
            /// is chosen from tech, not from the stored WeaponTemplate. A tech outside this chain
            /// leaves weapon null, and that null is what gets assigned.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                UserInputWeaponModule userInput = getUserInputWeaponModule(obj);
                userInput.Offset = getOffset();
                Weapon weapon = null;
                bool splitterEquipped = false;
                foreach (PurchasedItem p in PersistentData.instance.Equipment)
                {
                    if (p is PurchasedUpgradeLasers)
                    {
                        splitterEquipped = true;
                        break;
                    }
                }
                if (tech == TechTree.ETech.ENeedleLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.NeedleLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.EStilettoLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.StilettoLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.ESnareLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.SnareLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.EScimitarLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.ScimitarLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.ESabreLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.SabreLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.EMaceLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.MaceLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.EHammerLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.HammerLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                else if (tech == TechTree.ETech.EBladeLaser)
                {
                    weapon = new Laser(SpaceShooter.WeaponTemplate.BladeLaserTemplate, obj, Color.White, 0.075f, true, splitterEquipped);
                }
                userInput.Weapon = weapon;
            }
            /// <summary>
            /// Passes the stored template, so the resold entry offers the same laser.
            /// </summary>
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableAddLaser(this.WeaponTemplate);
            }
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EWeaponOne;
            }

        };
        /// <summary>
        /// Missile launcher entry for the EWeaponTwo slot type, subject to the same two-per-type
        /// and slot-count limits as lasers.
        /// </summary>
        private class AvailableAddMissileLauncher : AvailableAddWeapon
        {
            public AvailableAddMissileLauncher()
                : base(SpaceShooter.WeaponTemplate.HomingAlienMissileLauncherTemplate, GenericDockItem.EDockItemType.EWeaponTwo)
            {
                unique = false;
                DetailsMessage = Help.EType.EWeaponDetails;
            }

            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedAddMissileLauncher();
            }
        };
        [Serializable]
        public class PurchasedAddMissileLauncher : PurchasedAddWeapon
        {
            /// <summary>
            /// Both constructors, including the parameterless one used when reading saved data, set
            /// the template and slot type here.
            /// </summary>
            public PurchasedAddMissileLauncher()
                : base(SpaceShooter.WeaponTemplate.HomingAlienMissileLauncherTemplate, GenericDockItem.EDockItemType.EWeaponTwo)
            {
                unique = false;
            }
            /// <summary>
            /// Makes sure the ship has a target-gathering module, then builds a homing launcher fed
            /// by it and aimed with this mount's angle. The input module gets the mount offset, and
            /// the empty base Activate is called last.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                MainShip.instance.addGatherTargetsModule(obj);
                Vector2 angle = getAngle();
                Weapon weapon = new HomingMissileLauncher(obj, SpaceShooter.WeaponTemplate.HomingMissileLauncherTemplate, MainShip.instance.GatherTargetsModule, angle);
                UserInputWeaponModule userInput = new UserInputWeaponModule(obj);
                userInput.Weapon = weapon;
    
                userInput.Offset = getOffset();
                base.Activate(obj);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableAddMissileLauncher();
            }
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EWeaponTwo;
            }
        }

        /// <summary>
        /// Purchasable only when no special items remain in the Available list. canPurchase does
        /// not call the base, so none of the disguise, cash, cred or lock checks apply to it.
        /// </summary>
        private class AvailableRiftPortal : AvailableItem
        {
            public override bool canPurchase()
            {
                if (PersistentData.instance.SpecialItems.Available.Count > 0)
                {
                    return false;
                }
                return true;
            }
            public override string FailureText
            {
                get
                {
                    // Names the current special item and how many are still to be found; the
                    // plural is formed by appending s.
                    int locatedNum = PersistentData.instance.SpecialItems.Available.Count;
                    if (locatedNum > 0)
                    {
                        string item = Universe.instance.getCurrentSpecialItem();
                        return("Not enough " + item + "s to purchase this item, there are still " + locatedNum + " to find.");
                    }
                    return string.Empty;
                }
            }
            /// <summary>
            /// base.purchase pays the cost, which is 0 because it is never set, and removes the
            /// entry. It adds no equipment because createPurchasedItem returns null. Then the
            /// system index is recorded as the portal location and the purchased special items are
            /// cleared. The portal is created with the space scene made active for that call and
            /// reset to null after.
            /// </summary>
            public override void purchase()
            {
                base.purchase();
                PersistentData.instance.ClusterPortalLocation = Universe.instance.getCurrentSystemInCurrentCluster().index;
                // if user places several portals in galaxy:
                PersistentData.instance.SpecialItems.Purchased.Clear();
                Scene.activeScene = SpaceScene.spaceScene;
                ObjectFactory.instance.CreatePortal(true);
                Scene.activeScene = null;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return null;
            }
        };

        /// <summary>
        /// Buys one more slot of the given weapon type. purchase raises the slot counter straight
        /// away and also equips a PurchasedWeaponSlot that remembers the type.
        /// </summary>
        private class AvailableWeaponSlot : AvailableItem
        {
            GenericDockItem.EDockItemType weaponSlot;

            public AvailableWeaponSlot(GenericDockItem.EDockItemType slot)
            {
                weaponSlot = slot;
            }

            public override void purchase()
            {
                // The counter is raised after base.purchase has charged the player and equipped
                // the slot item.
                base.purchase();
                PersistentData.instance.WeaponSlots[(int)weaponSlot]++;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                PurchasedWeaponSlot p = new PurchasedWeaponSlot();
                p.weaponSlot = weaponSlot;
                return p;
            }

        };
        /// <summary>
        /// weaponSlot is a public field, so it is kept when equipment is serialised. Activate
        /// raises the same counter the shop purchase raises.
        /// </summary>
        [Serializable]
        public class PurchasedWeaponSlot : PurchasedItem
        {
            public GenericDockItem.EDockItemType weaponSlot;

            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                PersistentData.instance.WeaponSlots[(int)weaponSlot]++;
            }
            /// <summary>
            /// Resale entry uses the same slot type, so it offers the same kind of slot.
            /// </summary>
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableWeaponSlot(weaponSlot);
            }
        }
        private class AvailableUpgradeRadar : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradeRadar();
            }
        }
        [Serializable]
        public class PurchasedUpgradeRadar : PurchasedItem
        {
            /// <summary>
            /// Raises the ship's radar level by one and makes sure the radar HUD scene exists.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                MainShip ship = MainShip.instance;
                ship.RadarLevel++;
                addRadarScene(obj);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradeRadar();
            }
        }
        private class AvailableUpgradeLasers : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradeLasers();
            }
        }
        /// <summary>
        /// Has no Activate override. Owning it changes lasers, because PurchasedAddLaser.Activate
        /// looks for this type when it builds each laser.
        /// </summary>
        [Serializable]
        public class PurchasedUpgradeLasers : PurchasedItem
        {
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradeLasers();
            }
        }
        private class AvailableMineDetector : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedMineDetector();
            }
        }
        [Serializable]
        public class PurchasedMineDetector : PurchasedItem
        {
            /// <summary>
            /// Creates the mine target-gathering module only if the ship has none, so a second
            /// activation keeps the existing one. It then ensures the radar scene exists.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                if (MainShip.instance.GatherMineTargetsModule == null)
                {
                    MainShip.instance.GatherMineTargetsModule = new GatherMineTargetsModule(obj);
                }
                addRadarScene(obj);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableMineDetector();
            }
        }

        private class AvailableAntiMineLaser : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedAntiMineLaser();
            }
        }
        [Serializable]
        public class PurchasedAntiMineLaser : PurchasedItem
        {
            /// <summary>
            /// Builds an automatic anti-mine turret on the main ship. An auto-fire module holds an
            /// anti-missile laser with a fixed offset, range pair, firing angle and zero random
            /// miss, and it is handed to an AntiMineAutoTurretModule.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);

                AutoFireWeaponModule autoFireWeaponModule = new AutoFireWeaponModule(MainShip.instance);
                autoFireWeaponModule.Weapon = new AntiMissileLaser(WeaponTemplate.AntiMineLaserTemplate, MainShip.instance, Color.Pink);
                autoFireWeaponModule.Offset = new Vector3(0.0f, -0.1f, 0.0f);
                autoFireWeaponModule.Ranges = new Vector2(0.3f, 40.0f);
                autoFireWeaponModule.FiringAngle = 0.92f;
                autoFireWeaponModule.RandomMiss = 0.0f;
                new AntiMineAutoTurretModule(MainShip.instance, autoFireWeaponModule);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableAntiMineLaser();
            }
        }

        /// <summary>
        /// Blocked while the game runs in trial mode (Guide.IsTrialMode); FailureText gives the
        /// matching message.
        /// </summary>
        private class AvailableTargetingComputer : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedTargetingComputer();
            }
            public override bool canPurchase()
            {
                if (Guide.IsTrialMode)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    if (Guide.IsTrialMode)
                    {
                        return "Unable to purchase this equipment in Trial mode!";
                    }
                    return base.FailureText;
                }
            }
        }
        [Serializable]
        public class PurchasedTargetingComputer : PurchasedItem
        {
            /// <summary>
            /// Only ensures the radar HUD scene exists.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                addRadarScene(obj);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableTargetingComputer();
            }
        }
        private class AvailableAimingComputer : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                PurchasedAimingComputer p = new PurchasedAimingComputer();
                return p;
            }
        }
        /// <summary>
        /// Is(EAimingComputer) is the test PurchasedAddLaser uses to pick the auto-aim input
        /// module. Activate ensures the ship has a target-gathering module.
        /// </summary>
        [Serializable]
        public class PurchasedAimingComputer : PurchasedItem
        {
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);

                MainShip.instance.addGatherTargetsModule(obj);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableAimingComputer();
            }
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EAimingComputer;
            }
        }
        private class AvailableReplenishFuel : AvailableItem
        {
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedReplenishFuel();
            }
        }
        [Serializable]
        public class PurchasedReplenishFuel : PurchasedItem
        {
            /// <summary>
            /// Attaches a fuel replenishment module to the main ship.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                new ReplenishFuelModule(MainShip.instance);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableReplenishFuel();
            }
        }
        /// <summary>
        /// Stackable thrust upgrade capped at ThrustModule.MaxThrustUpgrades owned copies.
        /// </summary>
        private class AvailableUpgradeThrust : AvailableItem
        {
            public AvailableUpgradeThrust()
            {
                unique = false;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradeThrust();
            }
            public override bool canPurchase()
            {
                int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EThrustUpgrade);
                if (upgrades >= ThrustModule.MaxThrustUpgrades)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EThrustUpgrade);
                    if (upgrades >= ThrustModule.MaxThrustUpgrades)
                    {
                        return "Thrust boosters already fully upgraded";
                    }
                    return base.FailureText;
                }
            }
        }
        [Serializable]
        public class PurchasedUpgradeThrust : PurchasedItem
        {
            public PurchasedUpgradeThrust()
            {
                unique = false;
            }
            /// <summary>
            /// Applies one thrust upgrade step to the main ship's thrust module.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                MainShip.instance.ThrustModule.UpgradeThrust();
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradeThrust();
            }
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EThrustUpgrade;
            }
        }
        /// <summary>
        /// The constructor leaves unique true, so owning one blocks another of the same tech. The
        /// two tiers use different tech values, so each tier can be owned once. Trial mode blocks
        /// only the improved tier.
        /// </summary>
        private class AvailableUpgradeEnergyCell : AvailableItem
        {
            public AvailableUpgradeEnergyCell()
            {

            }
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradeEnergyCell();
            }
            public override bool canPurchase()
            {
                if (tech == TechTree.ETech.EImprovedEnergySource && Guide.IsTrialMode)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    if (tech == TechTree.ETech.EImprovedEnergySource && Guide.IsTrialMode)
                    {
                        return "Unable to purchase this equipment in Trial mode!";
                    }
                    return base.FailureText;
                }
            }
        }
        [Serializable]
        public class PurchasedUpgradeEnergyCell : PurchasedItem
        {
            /// <summary>
            /// Runs in the PostActivate hook rather than Activate. It calls the empty base
            /// Activate, then upgrades the ship input module.
            /// </summary>
            public override void PostActivate(ModuleObject obj)
            {
                base.Activate(obj);
                SpaceShipInputModule.instance.Upgrade();
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradeEnergyCell();
            }
        }
        /// <summary>
        /// Stackable fuel tank upgrade capped at ThrustModule.MaxFuelTankUpgrades owned copies.
        /// </summary>
        private class AvailableUpgradeFuelTank : AvailableItem
        {
            public AvailableUpgradeFuelTank()
            {
                unique = false;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradeFuelTank();
            }
            public override bool canPurchase()
            {
                int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EFuelTankUpgrade);
                if (upgrades >= ThrustModule.MaxFuelTankUpgrades)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EFuelTankUpgrade);
                    if (upgrades >= ThrustModule.MaxFuelTankUpgrades)
                    {
                        return "Fuel tank already fully upgraded";
                    }
                    return base.FailureText;
                }
            }
        }
        [Serializable]
        public class PurchasedUpgradeFuelTank : PurchasedItem
        {
            public PurchasedUpgradeFuelTank()
            {
                unique = false;
            }
            /// <summary>
            /// Each activation extends burn time through the thrust module.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
                MainShip.instance.ThrustModule.UpgradeBurnTime();
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradeFuelTank();
            }
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EFuelTankUpgrade;
            }
        }
        /// <summary>
        /// Stackable portal drive upgrade capped at Portal.MaxUpgrades owned copies.
        /// </summary>
        private class AvailableUpgradePortal : AvailableItem
        {
            public AvailableUpgradePortal()
            {
                unique = false;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedUpgradePortal();
            }
            public override bool canPurchase()
            {
                int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EPortalDriveUpgrade);
                if (upgrades >= Portal.MaxUpgrades)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    int upgrades = PersistentData.instance.GetNumberOf(EDockItemType.EPortalDriveUpgrade);
                    if (upgrades >= Portal.MaxUpgrades)
                    {
                        return "Portal drive already fully upgraded";
                    }
                    return base.FailureText;
                }
            }
        }
        [Serializable]
        public class PurchasedUpgradePortal : PurchasedItem
        {
            public PurchasedUpgradePortal()
            {
                unique = false;
            }
            /// <summary>
            /// Applies no effect of its own. Is marks the item as a portal drive upgrade so owned
            /// copies can be counted by dock item type.
            /// </summary>
            public override void Activate(ModuleObject obj)
            {
                base.Activate(obj);
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableUpgradePortal();
            }
            public override bool Is(EDockItemType type)
            {
                return type == EDockItemType.EPortalDriveUpgrade;
            }
        }
        /// <summary>
        /// Turns one free cargo slot into a passenger slot. Nothing is equipped because
        /// createPurchasedItem returns null, so no equipped item ever has this tech and the
        /// duplicate check never blocks it. The limit comes from the passenger-slot test instead.
        /// </summary>
        private class AvailableConvertHold : AvailableItem
        {
            public override void purchase()
            {
                base.purchase();
                // after purchase, adjust hold display
                int index = PersistentData.instance.Hold.getDecreaseSizeIndex();
                if (index >= 0)
                {
                    PersistentData.instance.Hold.DecreaseSize();
                    PersistentData.instance.Hold.IncreaseSize(Types.EHoldType.EPassengers);
                    // update hold display:
                    HUDTextScene.instance.updateObjectivePanels();
                }
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return null;
            }
            /// <summary>
            /// Needs a free slot to convert and refuses once the hold reports 2 passenger slots.
            /// </summary>
            public override bool canPurchase()
            {
                if (PersistentData.instance.Hold.getDecreaseSizeIndex() < 0)
                {
                    return false;
                }
                if (PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.EPassengers) == 2)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    if (PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.EPassengers) == 2)
                    {
                        return "Your ship already has the maximum number of converted slots.";
                    }
                    if (PersistentData.instance.Hold.getDecreaseSizeIndex() < 0)
                    {
                        return "No free hold spaces to convert, free one up first.";
                    }
                    return base.FailureText;
                }
            }
        };
        /// <summary>
        /// Adds one cargo slot, up to Hold.MaxCargoSlots, and equips a PurchasedAddHold so the slot
        /// can be sold later.
        /// </summary>
        private class AvailableAddHold : AvailableItem
        {
            public AvailableAddHold()
            {
                unique = false;
            }
            public override bool canPurchase()
            {
                if (PersistentData.instance.Hold.hold.Count == Hold.MaxCargoSlots)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    if (PersistentData.instance.Hold.hold.Count == Hold.MaxCargoSlots)
                    {
                        return "Your ship already has the maximum number of cargo slots.";
                    }
                    return base.FailureText;
                }
            }

            public override void purchase()
            {
                // Paying and equipping happen first, then the hold grows by one cargo slot and the
                // HUD panels are refreshed.
                base.purchase();
                PersistentData.instance.Hold.IncreaseSize(Types.EHoldType.ECargo);
                // update hold display:
                HUDTextScene.instance.updateObjectivePanels();
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return new PurchasedAddHold();
            }
        };
        /// <summary>
        /// Owned extra cargo slot. Selling it needs a free hold slot, because the hold shrinks by
        /// one when it is sold.
        /// </summary>
        [Serializable]
        public class PurchasedAddHold : PurchasedItem
        {
            public PurchasedAddHold()
            {
                unique = false;
            }

            public override bool canSell()
            {
                if (PersistentData.instance.Hold.getDecreaseSizeIndex() < 0)
                {
                    return false;
                }
                return base.canSell();
            }
            /// <summary>
            /// base.sell refunds the item, removes it and returns it to the shop first; then the
            /// hold shrinks and the HUD refreshes.
            /// </summary>
            public override void sell()
            {
                base.sell();
                PersistentData.instance.Hold.DecreaseSize();
                // update hold display:
                HUDTextScene.instance.updateObjectivePanels();
            }
            protected override AvailableItem createAvailableItem()
            {
                return new AvailableAddHold();
            }
            public override string SellFailureText
            {
                get
                {
                    if (PersistentData.instance.Hold.getDecreaseSizeIndex() < 0)
                    {
                        return ("No free hold spaces to sell, free one up first.");
                    }
                    return base.SellFailureText;
                }
            }
            public override string FailureText
            {
                get
                {
                    if (PersistentData.instance.Hold.getDecreaseSizeIndex() < 0)
                    {
                        return ("No free hold spaces to sell, free one up first.");
                    }
                    return base.FailureText;
                }
            }
        };

        /// <summary>
        /// Price is 10 plus 40 times the progression value, times the system's equipment cost
        /// multiplier, and the Cost setter then scales it again. Example: progression 0.5 and
        /// multiplier 1 give 30 before the setter. The description says full repair when fewer than
        /// 100 points are missing, matching the 100-point repair in purchase.
        /// </summary>
        private class AvailableRepairShip : AvailableItem
        {
            public AvailableRepairShip()
            {
                float f = 10.0f + 40.0f * PersistentData.instance.GetProgressionPercentage();
                Cost = (int)(f * Types.instance.getEqupmentCostMult(Universe.instance.getCurrentSystemInCurrentCluster().type));
                int leftToRepair = PersistentData.MaxHealth - PersistentData.instance.Health;
                if (leftToRepair < 100)
                {
                    description = "Fully repair any damage to your ship's hull";
                }
                else
                {
                    description = "Partially repair your ship's damaged hull";
                }
            }
            /// <summary>
            /// Refused at full health, whatever the player's cash.
            /// </summary>
            public override bool canPurchase()
            {
                if (PersistentData.instance.Health == PersistentData.MaxHealth)
                {
                    return false;
                }
                return base.canPurchase();
            }
            public override string FailureText
            {
                get
                {
                    if (PersistentData.instance.Health == PersistentData.MaxHealth)
                    {
                        return "Your ship's hull is already in pristine condition.";
                    }
                    return base.FailureText;
                }
            }

            /// <summary>
            /// Unlike the base, which always returns true, this is false at full health.
            /// </summary>
            public override bool purchasable()
            {
                return (PersistentData.instance.Health < PersistentData.MaxHealth);
            }
            /// <summary>
            /// Adds 100 health, capped at MaxHealth. Example: if MaxHealth were 1000, health 950
            /// would become 1050 and then be capped to 1000. The charge is the same however much
            /// damage is repaired.
            /// </summary>
            public override void purchase()
            {
                base.purchase();
                int health = PersistentData.instance.Health + 100;
                health = Math.Min(health, PersistentData.MaxHealth);
                PersistentData.instance.Health = health;
            }
            protected override PurchasedItem createPurchasedItem()
            {
                return null;
            }
        };
	};
}
