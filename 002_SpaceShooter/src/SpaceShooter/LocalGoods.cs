using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
	public class LocalGoods
	{
		public static LocalGoods instance = new LocalGoods();

		public List<Item> Items
		{
			get { return items; }
		}

		/// <summary>
		/// Combat credibility needed for an illegal good: a share of the base cost that grows with
		/// instability, plus a flat CombatCredAddition, truncated. Example: cost 200 in an unstable
		/// system gives 40 plus the addition. A stability outside these four cases keeps the full
		/// cost.
		/// </summary>
		private int getCombatCredForPurchase(Types.EStability stability, int cost)
		{
			// base on system stability
			float value = cost;
			switch (stability)
			{
				case Types.EStability.EVeryStable:
					value *= 0.1f;
					break;

				case Types.EStability.EStable:
					value *= 0.15f;
					break;

				case Types.EStability.EUnstable:
					value *= 0.2f;
					break;

				case Types.EStability.EVeryUnstable:
					value *= 0.25f;
					break;
			}

			// add base
			value += PersistentData.instance.CombatCredAddition;

			return (int)value;
		}

		/// <summary>
		/// Example: base 100, inhabited and same type gives 80. Illegal in a Stable system raises
		/// it to 100. Progression 0.4 adds 10% (0.4 * 0.25), giving 110. The result is truncated to
		/// int.
		/// </summary>
		private int getCostForPurchase(Types.EPlanetType type, Types.EStability stability, bool legal, int cost)
		{
			float value = cost;

			// base on type
			Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
			// Same-type goods are cheaper and others dearer. The spread is wider in uninhabited
			// systems (0.5/1.5) than inhabited ones (0.8/1.2).
			if (current.type == Types.EPlanetType.EUninhabited)
			{
				if (type == current.type) value *= 0.5f;
				else value *= 1.5f;
			}
			else
			{
				if (type == current.type) value *= 0.8f;
				else if (type != current.type) value *= 1.2f;
			}

			// base on illegality
			if (!legal)
			{
				// Illegal goods cost more in stable systems and less in very unstable ones.
				switch (stability)
				{
					case Types.EStability.EVeryStable:
						value *= 1.5f;
						break;

					case Types.EStability.EStable:
						value *= 1.25f;
						break;

					case Types.EStability.EUnstable:
						value *= 1.0f;
						break;

					case Types.EStability.EVeryUnstable:
						value *= 0.75f;
						break;
				}
			}

			// apply progression
			value += value * (PersistentData.instance.GetProgressionPercentage() * 0.25f);

			return (int)value;
		}

		/// <summary>
		/// Rebuilds the market, with the special item first when this system has one, followed by
		/// the random goods. Goods are priced with galaxy.type, which is the current system's own
		/// type, so getCostForPurchase always applies the same-type multiplier here.
		/// </summary>
		public void initForLocalSystem()
		{
			items.Clear();

			Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
			Cluster cluster = Universe.instance.getCurrentCluster();

			// first add special item
			if (PersistentData.instance.SpecialItems.SpecialItemExistsIn(galaxy.index))
			{
				string itemName = Universe.instance.getCurrentSpecialItem();
				GoodsTemplate goodsTemplate = new GoodsTemplate();
				// Example: cluster 3 gives 50 + (int)(25 * 0.5) = 62.
				goodsTemplate.cost = 50 + (int)(25f * (PersistentData.instance.CurrentCluster / 6f));
				goodsTemplate.type = galaxy.type;
				goodsTemplate.holdType = Types.EHoldType.ENone;
				goodsTemplate.name = itemName;

				// test if this is dragon goods
				if (galaxy.index == cluster.DragonGoodsIndex)
				{
					// Dragon goods take precedence over the forced-good and system-objective cases
					// below; only the first match sets the objective.
					int dragonIndex = cluster.DragonIndex;
					string dragonName = Types.instance.getDragonName(PersistentData.instance.CurrentCluster);
					goodsTemplate.dragonIndex = dragonIndex;
					goodsTemplate.objectiveText = "Objective: " + dragonName;
				}
				else if (cluster.ForcedGood != null && galaxy.index == cluster.ForcedGood.origin)
				{
					// At the forced good's origin, the text names the destination, where those
					// goods are bought.
					goodsTemplate.objectiveText = "Goods: From " + Universe.instance.CurrentSystems[cluster.ForcedGood.destination].name;
				}
				else
				{
					// if this is a system objective (or in a system that has been joined as a result of a completed objective)
					if (galaxy.originalStatus == Types.EStatus.EPirateAttack || galaxy.originalStatus == Types.EStatus.EAlienAttack)
					{
						// Keyed on originalStatus, so the Defence objective remains after the
						// attack status has changed.
						goodsTemplate.objectiveIndex = galaxy.index;
						goodsTemplate.objectiveText = "Objective: Defence";
					}
					else if (galaxy.status == Types.EStatus.EWar || PersistentData.instance.InfiltrationsCompleted[galaxy.index])
					{
						// check that we can give out Hired Gun infiltrations
						bool ok = true;
						// No Hired Gun objective is set when this system's index is below its
						// statusGalaxy's index and statusGalaxy is in SpecialItems.Original.
						if (galaxy.index < cluster.Systems[galaxy.statusGalaxy].index)
						{
							// can't allow start
							if (PersistentData.instance.SpecialItems.Original.Contains(galaxy.statusGalaxy)) ok = false;
						}

						if (ok)
						{
							goodsTemplate.objectiveIndex = galaxy.statusGalaxy;
							goodsTemplate.objectiveText = "Objective: Hired Gun";
						}
					}
					else if(PersistentData.instance.CurrentCluster >= 1) // hard objs only get added from cluster 2 - save starters from losing ships and getting stuck
					{
						// test if coming from Occupied
						Universe.Galaxy occupied = Universe.instance.getOccupiedSystem(galaxy.index);
						// Applies only from cluster index 1 up. objectiveIndex is the occupying
						// system if one is found, otherwise this system.
						if (PersistentData.instance.SystemSaviorCompleted[galaxy.index] || occupied != null)
						{
							// get index of occupier, if it's not known, it'll be this system
							if (occupied != null) goodsTemplate.objectiveIndex = occupied.index;
							else goodsTemplate.objectiveIndex = galaxy.index;

							goodsTemplate.objectiveText = "Objective: System Saviour";
						}
					}
				}

				AvailableSpecialItem item = new AvailableSpecialItem(galaxy.index);
				item.HelpMessage = Help.EType.EBuySpecialItemHelp;
				item.DetailsMessage = Help.EType.EMaxHelpStrings;
				item.label = itemName;
				item.description = "Use this " + itemName + " for trading.";
				item.template = goodsTemplate;
				items.Add(item);
			}

			// add forced good - if we are at the destination system
			int forcedIndex = -1;
			if (cluster.ForcedGood != null && galaxy.index == cluster.ForcedGood.destination)
			{
				// At the destination, the forced good replaces the first random pick if it is not
				// already listed.
				forcedIndex = cluster.ForcedGood.goodsIndex;
			}

			// add our list
			Types.EPlanetType type = galaxy.type;
			// Example: 4 goods at progression 0.6 lose (int)1.2 = 1, leaving 3.
			int numGoods = LocalRand.rand.Int(3, 5);
			float percent = PersistentData.instance.GetProgressionPercentage();
			if (percent > 0.5f)
			{
				numGoods -= (int)(percent * 2);
			}
			List<int> goods = Types.instance.getRandomGoods(type, numGoods);

			// add forced index
			if (forcedIndex >= 0 && !goods.Contains(forcedIndex)) goods[0] = forcedIndex;

			// add all items
			for (int i = 0; i < goods.Count; ++i)
			{
				int typeIndex = goods[i];
				// typeIndex indexes this planet type's goods table.
				Types.Goods goodsType = Types.instance.getGoods(type)[typeIndex];
				AvailableItem item = new AvailableItem();
				item.HelpMessage = Help.EType.EBuyGoodsHelp;
				item.label = Types.instance.getPlanetType(type);
				item.description = goodsType.name;

				GoodsTemplate goodsTemplate = new GoodsTemplate();
				goodsTemplate.name = goodsType.name;
				goodsTemplate.legal = goodsType.legal;
				goodsTemplate.cost = getCostForPurchase(type, galaxy.stability,
					goodsType.legal, goodsType.baseCost);
				goodsTemplate.type = type;

				item.template = goodsTemplate;

				// set combat credibility if this is an illegal purchase
				if (!goodsTemplate.legal)
				{
					// Based on the base cost, not the adjusted price.
					goodsTemplate.combatCred = getCombatCredForPurchase(galaxy.stability, goodsType.baseCost);
				}

				// add
				items.Add(item);
			}
		}

		private List<Item> items = new List<Item>(12);

		[System.Serializable]
		[System.Xml.Serialization.XmlRootAttribute(Namespace = "urn:LocalGoods")]
		[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:LocalGoods")]
		public class Item : GenericDockItem
		{
			/// <summary>
			/// Base items cannot convert and return null; subclasses override.
			/// </summary>
			public virtual PurchasedItem convertToPurchasedItem()
			{
				return null;
			}

			public virtual AvailableItem convertToAvailableItem()
			{
				return null;
			}
		}

		// represents an item we have purchased, and can now be sold
		[System.Serializable]
		[System.Xml.Serialization.XmlRootAttribute(Namespace = "urn:LocalGoods")]
		[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:LocalGoods")]
		public class PurchasedItem : Item
		{
			// template used when creating - and restored
			public GoodsTemplate template;

			public PurchasedItem()
			{
				DetailsMessage = Help.EType.EGoodsDetails;
			}

			public override GoodsTemplate GetGoodsTemplate() { return template; }

			public bool Legal
			{
				get { return template.legal; }
			}

			public override bool sellable()
			{
				return true;
			}

			/// <summary>
			/// Refuses when disguised, or when illegal goods meet a military government.
			/// FailureText tests the same conditions in the same order so the message matches.
			/// </summary>
			public override bool canSell()
			{
				// check if we are a disguised ship (no hold space!)
				if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone) return false;

				// can't sell illegal goods in Military governments!
				if (!template.legal)
				{
					Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
					if (current.government == Types.EGovernment.EMilitary) return false;
				}

				return base.canSell();
			}

			// cannot use default sell failure as players hold space can be zero now, so need a custom message
			public override string FailureText
			{
				get 
				{
					// check if we are a disguised ship (no hold space!)
					if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
						return "This disguised ship does not have a hold! Complete the System Saviour objective then collect your ship.";

					// Military governments won't deal in illegal goods
					if (!template.legal)
					{
						Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
						if (current.government == Types.EGovernment.EMilitary)
							return "As upstanding citizens of a Military Government we cannot possible deal with illegal goods, please take your business elsewhere!";
					}

					return base.FailureText;
				}
			}

			private bool isDesired()
			{
				// test if we are selling a desired good at our desired system
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				if (current.desiredGoods != null && PersistentData.instance.DesiredGoods[current.index] == PersistentData.EDesiredGoodsState.EPurchased)
				{
					if (current.desiredGoods.GetDesiredGoods().name == template.name)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Goods are removed and hold space released before the HUD rebuild at the end, so the
			/// tag disappears.
			/// </summary>
			public override void sell()
			{
				// Price and desired state must be read before DesiredGoods is set to ECompleted
				// below. isDesired only accepts EPurchased, so reading them afterwards would lose
				// the triple price and the thank-you message.
				int price = getPrice();
				bool desired = isDesired();

				// test if we are selling a desired good at our desired system
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();

				// check if this is the forced good we're selling at the destination
				Cluster cluster = Universe.instance.getCurrentCluster();
				// Selling the forced good back at its origin completes the task that unlocks this
				// system's special item.
				if (cluster.ForcedGood != null && current.index == cluster.ForcedGood.origin
					&& template.name == cluster.ForcedGood.goods.name)
				{
					PersistentData.instance.DoneForcedGoods = true;
				}

				if (desired)
				{
					// update desired goods state
					PersistentData.instance.DesiredGoods[current.index] = PersistentData.EDesiredGoodsState.ECompleted;

					// add 1 trader token
					PersistentData.instance.TraderTokens += 1;
				}

				// message
				int profit = (int)Math.Ceiling((price - template.cost) * 0.5f);
				// Profit is half the margin, rounded up. Price 150 at cost 100 gives 25, and price
				// 101 gives 1. A loss of 10 gives -5, which lowers trader credibility.
				MessageBoxScene soldScene = new GoodsSoldScene("Goods Sold\n", template, price, profit);
				if (desired)
				{
					string str = "The people of " + current.name + " thank you for the much-needed " + template.name + "! As a reward, please accept this Trader Token along with the promised deal!";
					// The sold box is passed into the thank-you box rather than being added as a
					// separate scene.
					MessageBoxScene thankYou = new MessageBoxScene("Desired Goods Sold!\n" + str, soldScene);
					Scene.AddScene(thankYou, Device.instance.GraphicsDevice);
				}
				else Scene.AddScene(soldScene, Device.instance.GraphicsDevice);

				// add to money
				PersistentData.instance.Money += price;

				// remove from items
				PersistentData.instance.Goods.Remove(this);

				// update trader credibility
				PersistentData.instance.TraderCredibility += profit;

				// update hold space
				PersistentData.instance.Hold.Release(template.holdType);

				// base
				base.sell();

				// update HUD
				HUDTextScene.instance.updateObjectivePanels();
			}

			protected virtual AvailableItem createAvailableItem()
			{
				return new AvailableItem();
			}

			public override AvailableItem convertToAvailableItem()
			{
				AvailableItem item = createAvailableItem();
				item.copy(this);
				item.template = template;
				// The resale listing is marked up 10%: cost 100 becomes 110.
				item.template.cost = (int)(template.cost * 1.1f);
				return item;
			}

			/// <summary>
			/// Cost times the buy factor for the bought-at versus docked-at type, truncated, then
			/// tripled for desired goods.
			/// </summary>
			private int getPrice()
			{
				Universe.Galaxy current = Universe.instance.getCurrentSystemInCurrentCluster();
				// cost to o dock cost - planetTypeMap[dock station type, purchase station type]
				int price = (int)(template.cost * Types.instance.getBuyPrice(template.type, current.type));

				// extra for desired goods!
				if (isDesired()) price *= 3;

				return price;
			}

			public override void GetDetails(List<Detail> details)
			{
				// good details
				Detail detail = null;
				detail = new Detail();
				detail.name = "Bought at: " + Types.instance.getPlanetType(template.type);
				details.Add(detail);

				detail = new Detail();
				detail.name = "Bought for: " + template.cost.ToString();
				details.Add(detail);

				// current system details
				detail = new Detail();
				// A blank entry with no icon separates the purchase details from the
				// current-system ones.
				detail.name = ""; detail.icon = Detail.EIcon.ENone;
				details.Add(detail);

				detail = new Detail();
				detail.name = "Docked at: " + Types.instance.getPlanetType(Universe.instance.getCurrentSystemInCurrentCluster().type);
				details.Add(detail);

				int buyPrice = getPrice();
				detail = new Detail();
				detail.name = "Will buy for: " + buyPrice.ToString();
				details.Add(detail);
			}

			// update sell panel with system/goods info
			public override string AdditionalText
			{
				get
				{
					return "Goods:\n " + Types.instance.getPlanetType(template.type);
				}
			}
		}

		// goods that are available for sale
		public class AvailableItem : Item
		{
			public GoodsTemplate template;
			public bool useTraderToken = true; // reset in base, use this flag to see if we should use tokens or not in check

			public AvailableItem()
			{
				DetailsMessage = Help.EType.EGoodsDetails;
			}

			// used to set specific colours for special goods
			public virtual bool specialColour
			{
				get { return false; }
			}

			public override GoodsTemplate GetGoodsTemplate() { return template; }

			public override bool purchasable()
			{
				return true;
			}

			public override bool canPurchase()
			{
				// check if we are a disguised ship (no hold space!)
				if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone) return false;

				// Being short of cash still passes when a trader token exists and may be used.
				if (PersistentData.instance.Money < template.cost)
				{
					// check if we have a trader token
					if (PersistentData.instance.TraderTokens == 0 || !useTraderToken) return false;
				}

				// if not enough combat credibility
				if (PersistentData.instance.CombatCredibility < template.combatCred) return false;

				// check if there is enough hold space
				if (!PersistentData.instance.Hold.CanContain(template.holdType)) return false;

				// base
				return base.canPurchase();
			}

			/// <summary>
			/// Converts, pays, takes hold space, drops the item from the market, then rebuilds the
			/// HUD so the new tag appears.
			/// </summary>
			public override void purchase()
			{
				// This is null for special items, so they never enter Goods.
				PurchasedItem item = convertToPurchasedItem();
				if (item != null)
				{
					// add to player's item list
					PersistentData.instance.Goods.Add(item);
				}

				// subtract money (or trader token if appropriate) and combat cred
				int cost = template.cost;
				// When a token is held and allowed, it replaces the whole cash cost even if cash
				// would cover it.
				if (PersistentData.instance.TraderTokens > 0 && useTraderToken)
				{
					cost = 0;
					PersistentData.instance.TraderTokens -= 1;
				}
				PersistentData.instance.Pay(cost, 0, template.combatCred);

				// subtract hold space
				PersistentData.instance.Hold.Store(template.holdType);

				// remove from available list
				LocalGoods.instance.Items.Remove(this);

				// make base call
				base.purchase();

				// update HUD
				HUDTextScene.instance.updateObjectivePanels();
			}

			protected virtual PurchasedItem createPurchasedItem()
			{
				return new PurchasedItem();
			}

			public override PurchasedItem convertToPurchasedItem()
			{
				PurchasedItem item = createPurchasedItem();
				if (item != null)
				{
					item.copy(this);
					item.template = template;
				}
				return item;
			}

			public override void GetDetails(List<Detail> details)
			{
				Detail detail = new Detail();
				detail.name = "Cash: " + template.cost.ToString();

				// check if we can use a trader token
				if (PersistentData.instance.TraderTokens > 0)
				{
					detail.name += " / 1 Trader Token";
					// The icon is set whenever any token is held, regardless of useTraderToken.
					detail.SetIcon(true);
				}
				else detail.SetIcon(PersistentData.instance.Money >= template.cost);

				details.Add(detail);

				// combat credibility cost
				addCombatCredDetail(details, template.combatCred);

				// detail hold space handling
				addHoldSpaceDetail(details, template.holdType);
			}

			/// <summary>
			/// Conditions are checked in the same order as canPurchase, so the message names the
			/// first failing one.
			/// </summary>
			public override string FailureText
			{
				get
				{
					// check if we are a disguised ship (no hold space!)
					if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
						return "This disguised ship does not have a hold! Complete the System Saviour objective then collect your ship.";

					// more money needed
					if (PersistentData.instance.Money < template.cost && (PersistentData.instance.TraderTokens == 0 || !useTraderToken))
						return "Not cash Cash to purchase these goods.\n\nCalneVo Hint:\nIf you need to get some cash fast, try your luck and visit the Canteen to see if there's a local to take on in the game of Hazard!\nOr check the local Objectives listings, there's almost always a customer in need of help!";

					// more combat credibility needed
					if (PersistentData.instance.CombatCredibility < template.combatCred)
						return "Not enough Combat Credibility to purchase these goods.\n\nCalneVo Hint:\nDefeating adversaries in space shoot-outs will improve your combat rating!";

					// which one?
					if (!PersistentData.instance.Hold.CanContain(template.holdType))
						return "Cargo hold too small to purchase these goods.\n\nCalneVo Hint:\nEither free up some space by selling existing Goods, take Cargo to its correct destination, cancel Cargo objectives, or increasing the size of your hold by purchasing them from the Equipment section.";

					// base
					return base.FailureText;
				}
			}
		}

		// class for custom creation item
		private class AvailableSpecialItem : AvailableItem
		{
			/// <summary>
			/// Used on purchase to move this system from SpecialItems.Available to Purchased.
			/// </summary>
			int originalSystem = -1;
			public AvailableSpecialItem(int system)
			{
				originalSystem = system;
			}

			public override bool specialColour
			{
				get { return true; }
			}

			protected override PurchasedItem createPurchasedItem()
			{
				// special items can't be sold!
				return null;
			}

			public override bool canPurchase()
			{
				// check if we need to complete an infiltration first
				Cluster cluster = Universe.instance.getCurrentCluster();
				Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
				// For an objective-bound item in a war system, the Hired Gun infiltration must be
				// complete. Otherwise the objective system's status is checked instead, unless
				// this system is itself under attack. An attacked system fails because its status
				// is not peace.
				if (template.objectiveIndex >= 0)
				{
					Types.EStatus status = galaxy.status;
					if (status == Types.EStatus.EWar)
					{
						if (!PersistentData.instance.InfiltrationsCompleted[galaxy.index])
						{
							return false;
						}
					}
					else
					{
						if (status != Types.EStatus.EPirateAttack && status != Types.EStatus.EAlienAttack)
						{
							status = Universe.instance.CurrentSystems[template.objectiveIndex].status;
						}

						// the objective system must be at peace
						if (status != Types.EStatus.EPeace)
						{
							return false;
						}
					}
				}
				else if (template.dragonIndex >= 0) // SPECIAL CASE DRAGON
				{
					// need dragon slain first
					if (!PersistentData.instance.DragonsKilled[PersistentData.instance.CurrentCluster])
					{
						return false;
					}
				}
				else if (cluster.ForcedGood != null && cluster.ForcedGood.origin == galaxy.index)
				{
					// At the forced-good origin, the forced good must have been sold here first.
					if (!PersistentData.instance.DoneForcedGoods) return false;
				}

				return base.canPurchase();
			}

			public override string FailureText
			{
				get
				{
					string name = Universe.instance.getCurrentSpecialItem();
					Cluster cluster = Universe.instance.getCurrentCluster();
					Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
					if (template.objectiveIndex >= 0)
					{
						Types.EStatus status = galaxy.status;
						if (status == Types.EStatus.EWar)
						{
							if (!PersistentData.instance.InfiltrationsCompleted[galaxy.index])
							{
								return "We're happy to sell you this " + name + ", but first you must show you allegience and complete the Hired Gun objective!";
							}
						}
						else
						{
							// pirate/alien attacked systems still be in their attack mode, so we don't need to test the real (needed infiltration) status
							if (status == Types.EStatus.EAlienAttack || status == Types.EStatus.EPirateAttack)
							{
								return "You must help us and defeat the attacking " + SystemObjectiveScene.instance.TargetType + "s before we will allow you to purchase this " + name + "!";
							}

							// test the objective system's status
							status = Universe.instance.CurrentSystems[template.objectiveIndex].status;

							// not ok if not peace
							if (status != Types.EStatus.EPeace)
							{
								// see if we've deposed the occupying force
								Universe.Galaxy occupied = Universe.instance.getOccupiedSystem(galaxy.index);
								// If the system is not at peace and no occupier is found, this
								// falls through to the base message.
								if (occupied != null)
								{
									return "We cannot sell you this " + name + " until all the oppressive forces have been cleared at " + occupied.name + "! You must complete the System Saviour objective first!";
								}
							}
						}
					}
					else if (template.dragonIndex >= 0) // SPECIAL CASE DRAGON
					{
						int index = PersistentData.instance.CurrentCluster;
						if (!PersistentData.instance.DragonsKilled[index])
						{
							string dragonName = Types.instance.getDragonName(index);

							return "You're welcome to this " + name + ", but first you must help us by tracking down and defeating the " + dragonName + ", who's been terrorizing us before we can sell these goods to you!\n\nCalneVo Hint:\nThe dragon location and what they look like can be purchased if you know where to look! Try the local roughs in the Canteen!\n\nSometimes you have to go to the riskier parts of the galaxy for the good info..";
						}
					}
					else if (cluster.ForcedGood != null && cluster.ForcedGood.origin == galaxy.index
						&& !PersistentData.instance.DoneForcedGoods)
					{
						return "Before selling you this " + name + ", there's a small task you must complete; buy " + cluster.ForcedGood.goods.name + " from our friends at " + Universe.instance.CurrentSystems[cluster.ForcedGood.destination].name + " and return here to sell them!\n\nCalneVo Hint:\nMake a note of this underhand request, it's not official by any means!";
					}

					// base
					return base.FailureText;
				}
			}

			public override void GetDetails(List<Detail> details)
			{
				// base
				base.GetDetails(details);

				Cluster cluster = Universe.instance.getCurrentCluster();
				Universe.Galaxy galaxy = Universe.instance.getCurrentSystemInCurrentCluster();
				if (template.objectiveIndex >= 0)
				{
					Types.EStatus status = galaxy.status;

					// check if we need to detail the punishment (disguised ship) or reward (sell)
					Detail d = new Detail();
					d.name = template.objectiveText;

					if (status == Types.EStatus.EWar || PersistentData.instance.InfiltrationsCompleted[galaxy.index])
					{
						d.SetIcon(PersistentData.instance.InfiltrationsCompleted[galaxy.index]);
					}
					else if (status == Types.EStatus.EAlienAttack || status == Types.EStatus.EPirateAttack)
					{
						d.SetIcon(false);
					}
					else
					{
						status = Universe.instance.CurrentSystems[template.objectiveIndex].status;
						d.SetIcon(Types.EStatus.EPeace == status);
					}

					details.Add(d);
				}
				else if (template.dragonIndex >= 0)
				{
					// check if we need to detail the punishment (disguised ship) or reward (sell)
					Detail d = new Detail();
					d.name = template.objectiveText;
					d.SetIcon(PersistentData.instance.DragonsKilled[PersistentData.instance.CurrentCluster]);
					details.Add(d);
				}
				else if (cluster.ForcedGood != null && cluster.ForcedGood.origin == galaxy.index)
				{
					Detail d = new Detail();
					d.name = template.objectiveText;
					d.SetIcon(PersistentData.instance.DoneForcedGoods);
					details.Add(d);
				}
			}

			/// <summary>
			/// base.purchase runs first: it pays, removes the item from the market and rebuilds the
			/// HUD. Only then are the special-item lists updated.
			/// </summary>
			public override void purchase()
			{
				// super
				base.purchase();

				// remove index from special item list
				PersistentData.instance.SpecialItems.Available.Remove(originalSystem);

				// and add to purchased list
				PersistentData.instance.SpecialItems.Purchased.Add(originalSystem);

				// Counted after the removal, so 0 means this purchase was the last one.
				int numLeft = PersistentData.instance.SpecialItems.Available.Count;

				// message
				string itemPurchasedStr = string.Empty;
				string plural = Universe.instance.getCurrentSpecialItem();

				// check if we've collected them all
				if (numLeft == 0)
				{
					itemPurchasedStr = plural + " Collection Complete!\n";
					itemPurchasedStr += "Congratulations! You have collected all the " + plural + "s! You may now trade these for special Rift Portal equipment, found only at the highest tech planets.";
				}
				else
				{
					// get singular
					string singular = Universe.instance.getCurrentSpecialItemSingular();

					itemPurchasedStr = plural + " Purchased!\n";
					itemPurchasedStr += "Congratulations! You have collected " +
						singular + "! Just " + numLeft + " more to seek out before you can trade them for a Rift Portal!\n\nIf you're having trouble finding them, there's almost always a local in the Canteen willing to reveal their location... for a fee!";
				}

				Scene.AddScene(new SpecialItemMessageBoxScene(itemPurchasedStr, originalSystem), Device.instance.GraphicsDevice);
			}
		}
	}
}
