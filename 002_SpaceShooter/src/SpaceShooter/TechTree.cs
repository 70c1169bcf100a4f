/*
 * Builds a fixed upgrade tree of Tech nodes rooted at the basic energy cell, and answers every
 * per-tech question by searching that tree depth-first for the matching ETech. The constructor
 * runs in three steps: it creates the nodes, fills in their numbers with SetInfo, then links
 * parents to children with AddChild, which also records each child's required tech. Once baseTech
 * is set, every query goes through getTech from the root. Purchase checks combine node data with
 * PersistentData.instance, which supplies owned equipment and global cred additions.
 */
namespace SpaceShooter
{
    public class TechTree
    {
        /// <summary>
        /// Every value except ENone gets exactly one node in the tree built below, so ENone is the
        /// only value a lookup can fail to find.
        /// </summary>
        public enum ETech
        {
            ENone,
            EExtraHold,
            
			EConvertHold,
			EBasicEnergySource,
			EImprovedEnergySource,
			EAdvancedEnergySource,
			
            EMineDetector,
            ETargetingComputer,
            EAimingComputer,
            EMissileLauncher,

			ENeedleLaser,
			EStilettoLaser,
			ESnareLaser,
			EScimitarLaser,
			ESabreLaser,
			EMaceLaser,
			EHammerLaser,
			EBladeLaser,
			
			EAntiMineLaser,			
			EUpgradeShield,
			EUpgradeThrust,
			EUpgradeFuelTank,
			EUpgradePortalDrive,
			EReplenishFuel,
			
			ELaserWeaponSlot,
			EMissileWeaponSlot,
			EAdvancedRadar,
			ELaserSplitter,
			
            ERiftPortal,
            ERepair
        }

        /// <summary>
        /// getClassification turns these values into display words. No node is built with ENone, so
        /// the "Other" branch is never reached by the shown setup.
        /// </summary>
        public enum EClassification
        {
            ENone,
            EWeapon,
            EPower,
            EHold,
            ESystems
        }
        
        /// <summary>
        /// Root of the tree and the starting point of every search. It stays null until the
        /// constructor's last region assigns it.
        /// </summary>
        Tech baseTech = null;

        public TechTree()
        {
            #region TechSetup
            // Nodes start as locals. After the constructor they can only be reached by walking
            // down from baseTech, so a node never passed to AddChild cannot be found.
            Tech ExtraHold = new Tech(ETech.EExtraHold, EClassification.EHold, "Extra hold");
            Tech ConvertHold = new Tech(ETech.EConvertHold, EClassification.EHold, "Convert hold");
			
			Tech BasicEnergySource = new Tech(ETech.EBasicEnergySource, EClassification.EPower, "Basic Energy Cell");
			Tech ImprovedEnergySource = new Tech(ETech.EImprovedEnergySource, EClassification.EPower, "Improved Energy Cell");
			Tech AdvancedEnergySource = new Tech(ETech.EAdvancedEnergySource, EClassification.EPower, "Advanced Energy Cell");
			
			Tech MineDetector = new Tech(ETech.EMineDetector, EClassification.ESystems, "Mine Detector");
            Tech TargetingComputer = new Tech(ETech.ETargetingComputer, EClassification.ESystems, "Targeting Computer");
            Tech AimingComputer = new Tech(ETech.EAimingComputer, EClassification.ESystems, "Aiming Computer");
			
			Tech MissileLauncher = new Tech(ETech.EMissileLauncher, EClassification.EWeapon, "Missile Launcher");
			
			Tech NeedleLaser = new Tech(ETech.ENeedleLaser, EClassification.EWeapon, "Needle Laser");
			Tech StilettoLaser = new Tech(ETech.EStilettoLaser, EClassification.EWeapon, "Stiletto Laser");
			Tech SnareLaser = new Tech(ETech.ESnareLaser, EClassification.EWeapon, "Snare Laser");
			Tech ScimitarLaser = new Tech(ETech.EScimitarLaser, EClassification.EWeapon, "Scimitar Laser");
			Tech SabreLaser = new Tech(ETech.ESabreLaser, EClassification.EWeapon, "Sabre Laser");
			Tech BladeLaser = new Tech(ETech.EBladeLaser, EClassification.EWeapon, "Blade Laser");
			Tech MaceLaser = new Tech(ETech.EMaceLaser, EClassification.EWeapon, "Mace Laser");
			Tech HammerLaser = new Tech(ETech.EHammerLaser, EClassification.EWeapon, "Hammer Laser");
			
			Tech AntiMineLaser = new Tech(ETech.EAntiMineLaser, EClassification.EWeapon, "Anti mine Laser");
			
			Tech LaserWeaponSlot = new Tech(ETech.ELaserWeaponSlot, EClassification.EWeapon, "Laser Slot");
			Tech MissileWeaponSlot = new Tech(ETech.EMissileWeaponSlot, EClassification.EWeapon, "Missile Slot");
			
			Tech AdvancedRadar = new Tech(ETech.EAdvancedRadar, EClassification.ESystems, "Upgraded Radar");
			Tech LaserSplitter = new Tech(ETech.ELaserSplitter, EClassification.ESystems, "Laser Splitter");
			Tech UpgradeShield = new Tech(ETech.EUpgradeShield, EClassification.ESystems, "Shield Upgrade");
			
			Tech UpgradeThrust = new Tech(ETech.EUpgradeThrust, EClassification.EPower, "Thrust Upgrade");
			Tech UpgradePortalDrive = new Tech(ETech.EUpgradePortalDrive, EClassification.EPower, "Portal Upgrade");
			Tech UpgradeFuelTank = new Tech(ETech.EUpgradeFuelTank, EClassification.EPower, "Fuel Tank Upgrade");
			
			Tech ReplenishFuel = new Tech(ETech.EReplenishFuel, EClassification.EPower, "Replenish Fuel");
			
			Tech RiftPortal = new Tech(ETech.ERiftPortal, EClassification.ESystems, "Rift Portal");
			Tech Repair = new Tech(ETech.ERepair, EClassification.ESystems, "Repair Ship");
            #endregion //TECH

			#region SetupTechValues
            //TECH NAME							TECHMOD	TRADER 	COMBAT	COST 	UNLK 	RARE
            ExtraHold.SetInfo(					1,		10,		0,		40, 	0, 		0.9f);
            ConvertHold.SetInfo(				2,		20,		10,		60, 	0, 		0.8f);
			
			BasicEnergySource.SetInfo(			1,		0,		0,		50, 	0, 		1f);
			ImprovedEnergySource.SetInfo(		3,		10,		0,		60, 	0, 		1f);
			AdvancedEnergySource.SetInfo(		6,		20,		0,		70, 	1, 		0.75f);
			
			MineDetector.SetInfo(				2,		0,		5,		30, 	1, 		0.75f);
            TargetingComputer.SetInfo(			5,		10,		50,		70, 	0, 		0.7f);
            AimingComputer.SetInfo(				3,		20,		50,		90, 	0, 		0.7f); 
			
			MissileLauncher.SetInfo(			2,		10,		20,		75, 	1, 		0.7f);
			
			NeedleLaser.SetInfo(				1,		10,		10,		50, 	0, 		1f);
			StilettoLaser.SetInfo(				2,		10,		20,		60, 	0, 		0.9f);
			SnareLaser.SetInfo(					3,		10,		20,		70, 	2, 		0.8f);
			ScimitarLaser.SetInfo(				4,		20,		30,		80, 	0, 		0.7f);
			SabreLaser.SetInfo(					4,		20,		30,		90, 	3, 		0.6f);
			BladeLaser.SetInfo(					8,		20,		40,		100,	4, 		0.3f);
			MaceLaser.SetInfo(					2,		10,		20,		50, 	0, 		0.8f);
			HammerLaser.SetInfo(				5,		20,		30,		60, 	2, 		0.7f);
			
			AntiMineLaser.SetInfo(				4,		10,		10,		50, 	3, 		0.5f);
			
			LaserWeaponSlot.SetInfo(			5,		15,		20,		150, 	3, 		0.25f);
			MissileWeaponSlot.SetInfo(			5,		15,		20,		150, 	2, 		0.6f);
			
			AdvancedRadar.SetInfo(				3,		30,		0,		75, 	0, 		0.4f);
			LaserSplitter.SetInfo(				6,		12,		32,		38, 	2, 		0.7f);
			UpgradeShield.SetInfo(				2,		0,		20,		40, 	0, 		0.75f);
			
			UpgradeThrust.SetInfo(				2,		20,		0,		30, 	0, 		0.9f);
			UpgradePortalDrive.SetInfo(			7,		20,		50,		55, 	0, 		0.2f);
			UpgradeFuelTank.SetInfo(			2,		20,		0,		50, 	0, 		0.75f);
			
			ReplenishFuel.SetInfo(				4,		30,		0,		80, 	0, 		0.6f);
			
			// With zero trader and combat cred, the purchase getters return 0 for this tech
			// without adding the global additions.
			RiftPortal.SetInfo( 				-1,		0,		0,		0,  	0, 		0.4f);
			Repair.SetInfo(						1,		0,		0,		10,  	0, 		1f);

            #endregion //VALUES

			#region TechLinks
            //TECH NAME								REQUIRED
			
			BasicEnergySource.AddChild(				ImprovedEnergySource);
			// Each AddChild makes the caller the child's required tech and appends the child to
			// its list. The order of these calls sets the order in which searches and UnlockText
			// visit nodes.
			BasicEnergySource.AddChild(				NeedleLaser);
			BasicEnergySource.AddChild(				StilettoLaser);
			BasicEnergySource.AddChild(				SnareLaser);
			BasicEnergySource.AddChild(				MaceLaser);
			BasicEnergySource.AddChild(				TargetingComputer);
			BasicEnergySource.AddChild(				ExtraHold);
			BasicEnergySource.AddChild(				ConvertHold);
			BasicEnergySource.AddChild(				UpgradeThrust);
			BasicEnergySource.AddChild(				UpgradeFuelTank);
			BasicEnergySource.AddChild(				ReplenishFuel);
												
			TargetingComputer.AddChild(				MissileLauncher);
			TargetingComputer.AddChild(				AimingComputer);

			ImprovedEnergySource.AddChild(			AdvancedEnergySource);
			ImprovedEnergySource.AddChild(			AdvancedRadar);
			ImprovedEnergySource.AddChild(			ScimitarLaser);
			ImprovedEnergySource.AddChild(			SabreLaser);
			ImprovedEnergySource.AddChild(			UpgradeShield);
			ImprovedEnergySource.AddChild(			HammerLaser);
			ImprovedEnergySource.AddChild(			LaserWeaponSlot);
			ImprovedEnergySource.AddChild(			MissileWeaponSlot);
			
			AdvancedRadar.AddChild(					MineDetector);
			
			MineDetector.AddChild(					AntiMineLaser);
													
			AdvancedEnergySource.AddChild(			BladeLaser);
			AdvancedEnergySource.AddChild(			UpgradePortalDrive);
			AdvancedEnergySource.AddChild(			LaserSplitter);
			
			// baseTech is the same node as BasicEnergySource. RiftPortal and Repair therefore also
			// report the basic energy cell as their required tech.
			baseTech = BasicEnergySource;
			baseTech.AddChild (						RiftPortal);
			baseTech.AddChild (						Repair);
            #endregion //LINK

        }

		/// <summary>
		/// Appends to the caller's list without clearing it, in preorder. For level 3 the list
		/// gains "Anti mine Laser", "Sabre Laser" and then "Laser Slot", because the AdvancedRadar
		/// branch is visited before SabreLaser and LaserWeaponSlot under the improved cell.
		/// </summary>
		public void UnlockText( int level, System.Collections.Generic.List<string> list )
		{
			baseTech.getUnlockText(level, list);
		}
		
        /// <summary>
        /// Finds the node and maps its classification to a fixed label.
        /// </summary>
        public string getClassification(ETech tech)
        {
            Tech t = getTech(tech);
            switch (t.Classification)
            {
                case EClassification.EWeapon: return "Weapon";
                case EClassification.EPower: return "Power";
                case EClassification.EHold: return "Hold";
                case EClassification.ESystems: return "Systems";
                default: return "Other";
            }
        }

        public string getName(ETech tech)
        {
            Tech t = getTech(tech);
            return t.Name;
        }

        /// <summary>
        /// Returns the first SetInfo column, for example 8 for BladeLaser and -1 for RiftPortal.
        /// </summary>
        public int getRequiredTechLevel(ETech tech)
        {
            Tech t = getTech(tech);
            return t.RequiredTechLevel;
        }

        public float getTechRarity(ETech tech)
        {
            Tech t = getTech(tech);
            return t.Rarity;
        }

        /// <summary>
        /// ENone is answered before the lookup because no node carries it.
        /// </summary>
        public int getUnlockLevel(ETech tech)
        {
            if (tech == ETech.ENone)
                return 0;

            Tech t = getTech(tech);
            return t.UnlockLevel;
        }
        public int getBaseCost(ETech tech)
        {
            Tech t = getTech(tech);
            return t.BaseCost;
        }

        /// <summary>
        /// Delegates to the root's recursive search, which returns null only for values with no
        /// node.
        /// </summary>
        private Tech getTech(ETech tech)
        {
            return baseTech.getTech(tech);
        }

        /// <summary>
        /// Scans the saved equipment in order and stops at the first item whose tech matches. An
        /// empty collection gives false.
        /// </summary>
        private bool alreadyPurchasedTech(ETech tech)
        {
            foreach (var item in PersistentData.instance.Equipment)
            {
                if (item.tech == tech)
                    return true;
            }
            return false;
        }

        // returns the required trader cred to purchase a tech
        public int getRequiredTraderCredToPurchase(ETech tech)
        {
            // The global addition is applied only when the base requirement is positive, so a zero
            // stays zero. For example, ExtraHold's 10 plus an addition of 5 gives 15. The (int)
            // cast drops any fractional part of the sum.
            if (tech != ETech.ENone)
            {
                Tech t = getTech(tech);
                if (t.RequiredTraderCred > 0)
                {
                    return (int)(t.RequiredTraderCred + PersistentData.instance.TraderCredAddition);
                }
            }
            return 0;
        }

        // returns the required combat cred to purchase a tech
        public int getRequiredCombatCredToPurchase(ETech tech)
        {
            // Follows the same rule as the trader version. For example, TargetingComputer's 50
            // plus an addition of 10 gives 60, while ExtraHold's 0 returns 0 whatever the
            // addition.
            if (tech != ETech.ENone)
            {
                Tech t = getTech(tech);
                if (t.RequiredCombatCred > 0)
                {
                    return (int)(t.RequiredCombatCred + PersistentData.instance.CombatCredAddition);
                }
            }
            return 0;
        }

        // returns true if the player has purchased the tech
        // ETech.ENone always returns true
        public bool HasTech(ETech tech)
        {
            // Any other tech counts as owned when at least one equipment entry carries it, so
            // repeated entries change nothing.
            if (tech == ETech.ENone)
                return true;
            
            return alreadyPurchasedTech(tech);
        }

        // returns the ETech that is required to purchase the tech
        // ETech.ENone if no required tech
        public ETech getRequiredTechToPurchase(ETech tech)
        {
            // The switch has only a default branch, so every non-ENone value takes the same path.
            if (tech != ETech.ENone)
            {
                switch (tech)
                {
                    default:
                        // The answer is the parent recorded by AddChild. For example,
                        // AntiMineLaser yields EMineDetector, and the root BasicEnergySource has
                        // no parent, so it falls through to ENone.
                        Tech current = getTech(tech);
                        if (current.RequiredTech != null)
                        {
                            return current.RequiredTech.Type;
                        }
                        break;
                }
            }
            return ETech.ENone;
        }

        /// <summary>
        /// A tree node holding one tech's fixed data, its child list and a back-link to the node it
        /// was added under.
        /// </summary>
        private class Tech
        {
			/// <summary>
			/// The initial capacity of 1 is only a starting size; the list grows as AddChild
			/// appends.
			/// </summary>
			System.Collections.Generic.List<Tech> children = new System.Collections.Generic.List<Tech>(1);
            ETech tech = ETech.ENone;
            EClassification classification = EClassification.ENone;
            /// <summary>
            /// Set only by the parent's AddChild and null on the root. If a node were added under
            /// two parents, the last call would win.
            /// </summary>
            Tech requiredTech = null;
			
            int techLevel = 0;
            int traderCred = 0;
            int combatCred = 0;
            int baseCost = 0;
            int unlockLevel = 0;

            string name = string.Empty;

            float rarity = 0.0f;

            public Tech(ETech type, EClassification clas, string label)
            {
                tech = type;
                classification = clas;
                name = label;
            }
			public void SetInfo(int techLvl, int trader, int combat, int cost, int unlock, float rare)
			{
                techLevel = techLvl;
                traderCred = trader;
                combatCred = combat;
                baseCost = cost;
                unlockLevel = unlock;
                rarity = rare;
			}

			/// <summary>
			/// The back-link is written before the append, so the child reports this node as its
			/// requirement from then on.
			/// </summary>
			public void AddChild(Tech tech)
			{
				tech.requiredTech = this;
				children.Add(tech);
			}
			
			/// <summary>
			/// Checks this node before recursing into the children in insertion order, giving a
			/// preorder walk of the subtree.
			/// </summary>
			public void getUnlockText( int level, System.Collections.Generic.List<string> list )
			{
				if (unlockLevel == level)
				{
					list.Add(name);
				}
				
				foreach ( var child in Children )
				{
					child.getUnlockText(level, list);
				}			
			}
			
			/// <summary>
			/// A preorder depth-first search that returns the first match. A null from one child
			/// just moves the search on to the next sibling, and null reaches the caller only after
			/// the whole subtree has been searched.
			/// </summary>
			public Tech getTech(ETech tech)
			{
				if (Type == tech)
				{
					return this;
				}
				
				foreach (var child in Children)
				{
					Tech t = child.getTech(tech);
					if (t != null)
					{
						return t;
					}
				}			
				
				return null;
			}

            #region Properties
            public ETech Type
            {
                get { return tech; }
            }

            public EClassification Classification
            {
                get { return classification; }
            }

            public Tech RequiredTech
            {
                get { return requiredTech; }
            }
			
            public int BaseCost
            {
                get { return baseCost; }
            }

            public int RequiredTechLevel
            {
                get { return techLevel; }
            }

            public int UnlockLevel
            {
                get { return unlockLevel; }
            }

            public float Rarity
            {
                get { return rarity; }
            }

            public int RequiredTraderCred
            {
                get { return traderCred; }
            }

            public int RequiredCombatCred
            {
                get { return combatCred; }
            }

            /// <summary>
            /// Returns the node's own list instance rather than a copy.
            /// </summary>
            public System.Collections.Generic.List<Tech> Children
            {
                get { return children; }
            }

            public string Name
            {
                get { return name; }
            }
            #endregion
        }
    }
}
