/*
 * Runs the menu scene shown while the ship is docked. The main menu has Objectives, Equipment,
 * Goods, Canteen and Launch entries. Each of the first three opens a two-row submenu: buy or get
 * at index 0, sell or cancel at index 1. Each update method rebuilds its trade list from
 * LocalObjectives, LocalEquipment, LocalGoods, LocalGossip or PersistentData, keeping the old
 * list's position and scroll. Buttons carry small callback objects that send clicks to the
 * Buy/Sell/Cancel/Launch responses and send focus changes to FillOutDescription. Yes/no questions
 * about trader tokens and selling the only weapon are polled in Process, which then replays the
 * click on the focused button.
 */
using System;
using System.Collections.Generic;
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    /// <summary>
    /// Every response method reaches its list through fixed indices into MainMenu (0 objectives, 1
    /// equipment, 2 goods, 3 canteen) and into each submenu (0 buy, 1 sell or cancel), in the order
    /// createMenusAndPanels adds them. Reordering those buttons changes which list every response
    /// rebuilds and returns.
    /// </summary>
    class DockedScene : MenuScene
    {
        //=====================================
        // Callbacks
        //=====================================
        private class DockedSceneCallback : Callback
        {
            protected DockedScene dockedScene;

            public DockedSceneCallback(DockedScene scene)
            {
                dockedScene = scene;
            }
        }

        /// <summary>
        /// Button in the Get Objective list bound to one local objective. A click returns whichever
        /// menu BuyObjective hands back, and focus shows that objective's help and details.
        /// </summary>
        private class BuyObjectiveCallback : DockedSceneCallback
        {
            private LocalObjectives.AvailableItem objective;

            public BuyObjectiveCallback(DockedScene scene, LocalObjectives.AvailableItem obj)
                : base(scene)                
            {
                objective = obj;
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.BuyObjective(objective);
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(objective, item.helpMessage);
            }
        }

        /// <summary>
        /// Button in the Cancel Objective list bound to one purchased objective. A click cancels it
        /// and returns the rebuilt cancel list.
        /// </summary>
        private class CancelObjectiveCallback : DockedSceneCallback
        {
            private LocalObjectives.PurchasedItem objective;

            public CancelObjectiveCallback(DockedScene scene, LocalObjectives.PurchasedItem obj)
                : base(scene)
            {
                objective = obj;
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.CancelObjective(objective);
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(objective, item.helpMessage);
            }
        }

        /// <summary>
        /// Button in the Buy Equipment list; the click goes through BuyEquipment's purchasable and
        /// canPurchase checks.
        /// </summary>
        private class BuyEquipmentCallback : DockedSceneCallback
        {
            private LocalEquipment.AvailableItem equipment;

            public BuyEquipmentCallback(DockedScene scene, LocalEquipment.AvailableItem equip)
                : base(scene)
            {
                equipment = equip;
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.BuyEquipment(equipment);
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(equipment, item.helpMessage);
            }
        }

        /// <summary>
        /// Button in the Sell Equipment list. The click can open the only-weapon confirmation
        /// instead of selling at once.
        /// </summary>
        private class SellEquipmentCallback : DockedSceneCallback
        {
            private LocalEquipment.PurchasedItem equipment;

            public SellEquipmentCallback(DockedScene scene, LocalEquipment.PurchasedItem equip)
                : base(scene)
            {
                equipment = equip;
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.SellEquipment(equipment);
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(equipment, item.helpMessage);
            }
        }

        /// <summary>
        /// Button in the Buy Goods list. The click can open the trader-token question instead of
        /// buying at once.
        /// </summary>
        private class BuyGoodsCallback : DockedSceneCallback
        {
            private LocalGoods.AvailableItem goods;

            public BuyGoodsCallback(DockedScene scene, LocalGoods.AvailableItem gds)
                : base(scene)
            {
                goods = gds;
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.BuyGoods(goods);
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(goods, item.helpMessage);
            }
        }

        /// <summary>
        /// Button in the Sell Goods list bound to one held goods entry.
        /// </summary>
        private class SellGoodsCallback : DockedSceneCallback
        {
            private LocalGoods.PurchasedItem goods;

            public SellGoodsCallback(DockedScene scene, LocalGoods.PurchasedItem gds)
                : base(scene)
            {
                goods = gds;
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.SellGoods(goods);
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(goods, item.helpMessage);
            }
        }

        /// <summary>
        /// Button in the Canteen list bound to one gossip entry.
        /// </summary>
        private class BuyGossipCallback : DockedSceneCallback
        {
            private LocalGossip.AvailableItem gossip;

            public BuyGossipCallback(DockedScene scene, LocalGossip.AvailableItem goss)
                : base(scene)
            {
                gossip = goss;
            }
            public override MenuScene.Menu clicked()
            {
                return dockedScene.BuyGossip(gossip);
            }
            public override void focus(MenuScene.Menu.Item item)
            {
                dockedScene.FillOutDescription(gossip, item.helpMessage);
            }
        }

        /// <summary>
        /// Launch button; its click leaves the dock through Launch.
        /// </summary>
        private class LaunchCallback : DockedSceneCallback
        {
            public LaunchCallback(DockedScene scene)
                : base(scene)                
            {
            }

            public override MenuScene.Menu clicked()
            {
                return dockedScene.Launch();
            }

            public override void focus(MenuScene.Menu.Item item)
            {
                // Passing null makes FillOutDescription use the button's own helpMessage, which is
                // ELaunchDescription for this entry.
                dockedScene.FillOutDescription(null, item.helpMessage);
            }
        }

        /// <summary>
        /// Item whose details the X button shows. FillOutDescription sets it on every focus change;
        /// it is null when the focused button has no dock item.
        /// </summary>
        public GenericDockItem currentItem = null;
        /// <summary>
        /// EMaxHelpStrings acts as "no message" here. Process reacts to the Y and X buttons only
        /// when these fields hold some other value.
        /// </summary>
        public Help.EType currentHelpMessage = Help.EType.EMaxHelpStrings;
        public Help.EType currentDetailsMessage = Help.EType.EMaxHelpStrings;

        /// <summary>
        /// Set in Init and cleared in Deinit, so it is non-null only between those two calls.
        /// </summary>
        public static DockedScene instance = null;
        //=====================================
        // Item positions
        //=====================================
        private float buttonHeightScalar = 1.05f;

        //=====================================
        // Trader stuff
        //=====================================
        private LocalGoods.AvailableItem traderGoods = null;
        /// <summary>
        /// The two waiting flags are mutually exclusive in Process: the trader answer is polled
        /// first, and the weapon answer is polled only when no trader answer is pending.
        /// </summary>
        private bool waitingForTraderAnswer = false;
        private bool waitingForSellingWeaponAnswer = false;
        /// <summary>
        /// Raised only for the length of the replayed click, so the second pass through BuyGoods
        /// skips the question and goes straight to the purchase.
        /// </summary>
        private bool haveTraderAnswer = false;


        /// <summary>
        /// Rebuilds the four buy lists (objectives, equipment, goods, gossip), skipping the one
        /// whose index equals ignore. A value of -1 matches none, so all four are rebuilt. All
        /// callers pass this as scene.
        /// </summary>
        private void updateAllBuyMenus(DockedScene scene, int ignore)
        {
            // The y values are the rows of the first four main entries (0.1, 0.18, 0.26, 0.34).
            // They are used only when the list did not already exist, because deInitItem replaces
            // them with the old list's position.
            if (ignore != 0)
            {
                scene.updateBuyObjectivesMenu(scene.MainMenu.Items[0].menu,
                    scene.MainMenu.Items[0].menu.Items[0], 0.1f);
            }

            if (ignore != 1)
            {
                scene.updateBuyEquipmentMenu(scene.MainMenu.Items[1].menu,
                    scene.MainMenu.Items[1].menu.Items[0], 0.18f);
            }

            if (ignore != 2)
            {
                scene.updateBuyGoodsMenu(scene.MainMenu.Items[2].menu,
                    scene.MainMenu.Items[2].menu.Items[0], 0.26f);
            }

            if (ignore != 3)
            {
                scene.updateGossipMenu(scene.MainMenu, scene.MainMenu.Items[3], 0.34f);
            }
        }


        /// <summary>
        /// Tears down a button's arrow icon and attached list before a rebuild. When a list
        /// existed, its Y position, selected row and scroll offset are copied into the ref
        /// arguments and true is returned; otherwise those arguments keep the caller's defaults and
        /// false is returned.
        /// </summary>
        private bool deInitItem(MenuScene.Menu.Item item, ref int index, ref int firstIndex, ref float ypos)
        {
            // de-init selected icon            
            if (item.icon != null)
            {
                gui.RemovePanel(item.icon);
                // The icon is cleared here because each update method adds the arrow again, and
                // only when a new list is actually built.
                item.icon = null;
            }

            // de-init menu text
            if (item.menu != null)
            {
                ypos = item.menu.Position.Y;
                index = item.menu.CurrentIndex;
                firstIndex = item.menu.firstIndex;
                item.menu.Deinit(gui);
                // Leaving item.menu null matters: when the caller then finds nothing to list, the
                // button is left with no list to open.
                item.menu = null;
                return true;
            }
            return false;
        }

        //=====================================
        // Sub-menu updates
        //=====================================
        private MenuScene.Menu updateBuyObjectivesMenu(MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            // Rebuilds the Get Objective list under item. Every local objective gets a button, and
            // those failing canPurchase are shown unavailable. When LocalObjectives has no items,
            // the list is torn down and null is returned.
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if no buyable objectives, return empty menu
            if (LocalObjectives.instance.Items.Count == 0)
            {
                return null;
            }

            // init objectives buy menu
            MenuScene.Menu buyObjectives = createMenu(parent, ypos);
            item.menu = buyObjectives;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            // buy submenus            
            MenuScene.Menu.Item buyItem = null;
            foreach (LocalObjectives.AvailableItem objective in LocalObjectives.instance.Items)
            {                
                buyItem = addButton(buyObjectives, ypos, objective.Label, new BuyObjectiveCallback(this, objective));
                addIcon(buyObjectives, buyItem, ypos, objective.icon);

                if (!objective.canPurchase())
                {
                    makeButtonNotAvailable(buyItem);
                }

                // if special colour for this objective button
                if (objective.ButtonColor != Color.White)
                {
                    // Moves the button colour 20% of the way toward the objective's colour. For
                    // example, white blended with pure red gives (255, 204, 204).
                    buyItem.panel.color = Color.Lerp(buyItem.panel.color, objective.ButtonColor, 0.2f);
                }

                // Each button is placed at the running ypos, so the list starts level with its
                // parent row and grows downward.
                ypos += buttonHeight * buttonHeightScalar;
            }
            // Restores the previous selection, clamped to the last row. A list that had row 4
            // selected and now has only 3 rows selects row 2. Items is never empty at this point,
            // because the empty case returned null above.
            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            // The list is built inactive, so it takes no input until made active; GossipWasWon
            // does this explicitly with activeMenu.Active.
            buyObjectives.Active = false;
            return buyObjectives;
        }

        /// <summary>
        /// Counts purchased objectives whose allowedToSell holds. A count of zero means the Cancel
        /// Objective list is not built at all.
        /// </summary>
        private int numSellableObjectives()
        {
            int sellable = 0;
            foreach (LocalObjectives.PurchasedItem objective in PersistentData.instance.Objectives)
            {
                if (objective.allowedToSell())
                {
                    sellable++;
                }
            }
            return sellable;
        }

        private MenuScene.Menu updateSellObjectivesMenu(MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            // Rebuilds the Cancel Objective list from PersistentData.Objectives, listing only
            // objectives that are allowedToSell. Unlike the other lists, no button is greyed out
            // and no visible-row cap is set.
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if no purchased objectives, then quit
            int sellable = numSellableObjectives();
            if (sellable == 0)
            {
                return null;
            }
            
            MenuScene.Menu sellObjectives = createMenu(parent, ypos);
            item.menu = sellObjectives;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            // sell submenus            
            MenuScene.Menu.Item sellItem = null;
            foreach (LocalObjectives.PurchasedItem objective in PersistentData.instance.Objectives)
            {
                if (objective.allowedToSell())
                {
                    sellItem = addButton(sellObjectives, ypos, objective.Label, new CancelObjectiveCallback(this, objective));
                    addIcon(sellObjectives, sellItem, ypos, String.Empty);
                    ypos += buttonHeight * buttonHeightScalar;
                }
            }

            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            sellObjectives.Active = false;
            return sellObjectives;
        }

        /// <summary>
        /// Counts local equipment that is still purchasable. This count decides both whether the
        /// Buy Equipment list exists and whether it scrolls.
        /// </summary>
        private int numPurchasableEquipmentToBuy()
        {
            int purchasable = 0;
            foreach (LocalEquipment.AvailableItem equipment in LocalEquipment.instance.Items)
            {
                if (equipment.purchasable())
                {
                    purchasable++;
                }
            }
            return purchasable;
        }

        private MenuScene.Menu updateBuyEquipmentMenu(MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            // Rebuilds the Buy Equipment list. Only purchasable items get a button, and among
            // those, items failing canPurchase are shown unavailable, so a row can be visible but
            // not buyable.
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if no buyable equipments
            int purchasable = numPurchasableEquipmentToBuy();
            if (purchasable == 0)
            {
                return null;
            }
            
            // init equipment buy menu
            MenuScene.Menu buyEquipment = createMenu(parent, ypos);
            // With more than six rows the list scrolls with six visible. At six or fewer,
            // maxVisible keeps whatever value createMenu gave it.
            if (purchasable > 6)
            {
                buyEquipment.maxVisible = 6;
            }
            item.menu = buyEquipment;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            // buy submenus            
            MenuScene.Menu.Item buyItem = null;
            foreach (LocalEquipment.AvailableItem equipment in LocalEquipment.instance.Items)
            {
                // if have not bought it yet
                if (equipment.purchasable())
                {
                    buyItem = addButton(buyEquipment, ypos, equipment.Label, new BuyEquipmentCallback(this, equipment));
                    addIcon(buyEquipment, buyItem, ypos, String.Empty);

                    if (!equipment.canPurchase())
                    {
                        makeButtonNotAvailable(buyItem);
                    }

                    if (equipment.tech == TechTree.ETech.ERiftPortal)
                    {
                        // The rift portal button is flagged with specialColour so it stands apart
                        // from the other equipment.
                        buyItem.specialColour = true;
                    }

                    ypos += buttonHeight * buttonHeightScalar;
                }
            }

            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            buyEquipment.Active = false;
            return buyEquipment;
        }

        /// <summary>
        /// Chooses the first visible row of a scrolling list around the restored selection. With
        /// maxVisible 6 and 10 rows: CurrentIndex 2 (below 3) gives 0; CurrentIndex 8 (above 10 − 3
        /// = 7) gives 4, showing rows 4 to 9; CurrentIndex 5 keeps the saved offset. Lists whose
        /// maxVisible is not above zero are left untouched.
        /// </summary>
        private void setFirstIndex(MenuScene.Menu menu, int firstIndex)
        {
            if (menu.maxVisible > 0)
            {
                if (menu.CurrentIndex < menu.maxVisible / 2)
                {
                    // at beginning
                    menu.firstIndex = 0;
                }
                else if (menu.CurrentIndex > menu.Items.Count - (menu.maxVisible / 2))
                {
                    // at end
                    menu.firstIndex = menu.Items.Count - menu.maxVisible;
                }
                else
                {
                    menu.firstIndex = firstIndex;
                }
            }
        }

        /// <summary>
        /// Counts held equipment whose sellable holds. Zero stops the Sell Equipment list from
        /// being built.
        /// </summary>
        private int numSellableEquipmentToSell()
        {
            int sellable = 0;
            foreach (LocalEquipment.PurchasedItem equipment in PersistentData.instance.Equipment)
            {
                if (equipment.sellable())
                {
                    sellable++;
                }
            }
            return sellable;
        }

        private MenuScene.Menu updateSellEquipmentMenu(MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            // Rebuilds the Sell Equipment list from PersistentData.Equipment. Sellable entries get
            // a button, and those failing canSell are greyed. Null is returned when nothing is
            // owned or nothing is sellable.
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if no purchased equipments
            if (PersistentData.instance.Equipment.Count == 0)
            {
                return null;
            }
            int sellable = numSellableEquipmentToSell();
            if (sellable == 0)
            {
                return null;
            }
            
            // init equipment sell menu
            MenuScene.Menu sellEquipment = createMenu(parent, ypos);
            // More than five sellable entries makes the list scroll with five rows visible.
            if (sellable > 5)
            {
                sellEquipment.maxVisible = 5;
            }
            item.menu = sellEquipment;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            // sell submenus            
            MenuScene.Menu.Item sellItem = null;
            foreach (LocalEquipment.PurchasedItem equipment in PersistentData.instance.Equipment)
            {
                if (equipment.sellable())
                {
                    sellItem = addButton(sellEquipment, ypos, equipment.Label, new SellEquipmentCallback(this, equipment));
                    addIcon(sellEquipment, sellItem, ypos, String.Empty);

                    if (!equipment.canSell())
                    {
                        makeButtonNotAvailable(sellItem);
                    }

                    ypos += buttonHeight * buttonHeightScalar;
                }
            }

            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            sellEquipment.Active = false;
            return sellEquipment;
        }

        private MenuScene.Menu updateGossipMenu(
            MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            // Rebuilds the Canteen list. Its parent is the main menu itself rather than a submenu,
            // so its arrow and list hang directly off the Canteen entry. Only purchasable gossip
            // is listed.
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if empty, return nothing
            bool isValid = false;
            // Stops at the first purchasable entry: one is enough to decide that the list should
            // be built.
            foreach (LocalGossip.AvailableItem gossip in LocalGossip.instance.Items)
            {
                if (gossip.purchasable())
                {
                    isValid = true;
                    break;
                }
            }

            if (!isValid)
            {
                return null;
            }

            MenuScene.Menu gossipMenu = createMenu(parent, ypos);
            // The cap counts the same purchasable set the buttons come from; five such entries
            // give four visible rows.
            if (LocalGossip.instance.Items.FindAll(gossip => gossip.purchasable()).Count > 4)
            {
                gossipMenu.maxVisible = 4;
            }

            item.menu = gossipMenu;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            MenuScene.Menu.Item gossipItem = null;          
            foreach (LocalGossip.AvailableItem gossip in LocalGossip.instance.Items)
            {
                if (gossip.purchasable())
                {
                    gossipItem = addButton(gossipMenu, ypos, gossip.label, new BuyGossipCallback(this, gossip));
                    addIcon(gossipMenu, gossipItem, ypos, "ui/chat");
                    if (!gossip.canPurchase())
                    {
                        makeButtonNotAvailable(gossipItem);
                    }

                    ypos += buttonHeight * buttonHeightScalar;
                }                
            }

            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            gossipMenu.Active = false;
            return gossipMenu;
        }

        /// <summary>
        /// Rebuilds the Buy Goods list. Every local goods entry gets a button labelled with its
        /// template name, with no purchasable filter, and entries failing canPurchase are greyed.
        /// An empty LocalGoods list returns null.
        /// </summary>
        private MenuScene.Menu updateBuyGoodsMenu(MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if empty, return nothing
            if (LocalGoods.instance.Items.Count == 0)
            {
                return null;
            }

            MenuScene.Menu buyGoodsMenu = createMenu(parent, ypos);
            // More than five goods on offer makes the list scroll with five rows visible.
            if (LocalGoods.instance.Items.Count > 5)
            {
                buyGoodsMenu.maxVisible = 5;
            }

            item.menu = buyGoodsMenu;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            MenuScene.Menu.Item goodsItem = null;          
            foreach (LocalGoods.AvailableItem goods in LocalGoods.instance.Items)
            {
                goodsItem = addButton(buyGoodsMenu, ypos, goods.template.name, new BuyGoodsCallback(this, goods));                
                addIcon(buyGoodsMenu, goodsItem, ypos, "ui/crate");
                if (!goods.canPurchase())
                {
                    makeButtonNotAvailable(goodsItem);
                }

                // Goods flagged specialColour pass that flag on to their button.
                if (goods.specialColour)
                {
                    goodsItem.specialColour = true;
                }

                ypos += buttonHeight * buttonHeightScalar;
            }

            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            buyGoodsMenu.Active = false;
            return buyGoodsMenu;
        }

        /// <summary>
        /// Returns true as soon as one held goods entry is sellable. An empty list returns false.
        /// </summary>
        private bool hasValidItems(List<LocalGoods.PurchasedItem> items)
        {
            foreach (LocalGoods.PurchasedItem item in items)
            {
                if (item.sellable())
                {
                    return true;
                }
            }
            return false;
        }

        private MenuScene.Menu updateSellGoodsMenu(MenuScene.Menu parent, MenuScene.Menu.Item item, float y)
        {
            // Rebuilds the Sell Goods list from PersistentData.Goods. Only sellable entries get a
            // button, and those failing canSell are greyed. Null is returned when nothing held is
            // sellable.
            int index = 0;
            int firstIndex = 0;
            float ypos = y;

            deInitItem(item, ref index, ref firstIndex, ref ypos);

            // if empty, return nothing
            if (!hasValidItems(PersistentData.instance.Goods))
            {
                return null;
            }

            MenuScene.Menu sellGoodsMenu = createMenu(parent, ypos);
            // The cap is decided from the total number of held goods entries, not from the
            // sellable count.
            if (PersistentData.instance.Goods.Count > 4)
            {
                sellGoodsMenu.maxVisible = 4;
            }

            item.menu = sellGoodsMenu;

            // init arrow
            addIcon(parent, item, ypos, String.Empty);

            MenuScene.Menu.Item goodsItem = null;          
            foreach (LocalGoods.PurchasedItem goods in PersistentData.instance.Goods)
            {
                if (goods.sellable())
                {
                    goodsItem = addButton(sellGoodsMenu, ypos, goods.template.name, new SellGoodsCallback(this, goods));
                    addIcon(sellGoodsMenu, goodsItem, ypos, "ui/crate");
                    if (!goods.canSell())
                    {
                        makeButtonNotAvailable(goodsItem);
                    }

                    ypos += buttonHeight * buttonHeightScalar;
                }
            }

            item.menu.CurrentIndex = MathHelper.Min(index, item.menu.Items.Count - 1);
            setFirstIndex(item.menu, firstIndex);

            sellGoodsMenu.Active = false;
            return sellGoodsMenu;
        }

        //=====================================
        // Main create function
        //=====================================
        private void createMenusAndPanels()
        {
            //-----------------------------------------------
            // Main menu
            //-----------------------------------------------
            mainMenu = new Menu();
            // Builds the whole menu tree, and is called once from Init. The five main entries are
            // 0.08 apart starting at y 0.1 (0.1, 0.18, 0.26, 0.34, 0.42). Each submenu starts at
            // its parent's y, and its second row sits 0.08 lower. The response methods and
            // updateAllBuyMenus hard-code these offsets.
            mainMenu.Position = new Vector2(0.1f, 0.1f);
            addSelected(mainMenu);

            float ypos = 0.1f;
            int itemIndex = 0;

            //-----------------------------------------------
            // Buy Objectives
            //-----------------------------------------------
            addButton(mainMenu, ypos, "Objectives", null);
            // Main entries have null callbacks, so focusing them goes through NullCallbackFocus
            // and shows this help message.
            mainMenu.Items[itemIndex].helpMessage = Help.EType.EObjectiveDescription;
            // This submenu is created directly and is never rebuilt; only the lists under its two
            // rows are.
            mainMenu.Items[itemIndex].menu = createMenu(mainMenu, ypos);            
            addIcon(mainMenu, mainMenu.Items[itemIndex], ypos, String.Empty);

            // buy objective
            addButton(mainMenu.Items[itemIndex].menu, ypos, "Get Objective", null);
            // The Get Objective button must already exist, because its list attaches to Items[0]
            // of the submenu.
            updateBuyObjectivesMenu(mainMenu.Items[itemIndex].menu,
                mainMenu.Items[itemIndex].menu.Items[0], ypos);

            // cancel objective
            addButton(mainMenu.Items[itemIndex].menu, ypos + 0.08f, "Cancel Objective", null);
            // The Cancel Objective row sits 0.08 below, at Items[1], and its list starts at that
            // lower y.
            updateSellObjectivesMenu(mainMenu.Items[itemIndex].menu,
                mainMenu.Items[itemIndex].menu.Items[1], ypos + 0.08f);

            // itemIndex and ypos advance together, so each main entry's index and row match the
            // fixed values used by the response methods.
            itemIndex++;
            ypos += 0.08f;

            //-----------------------------------------------
            // Buy Equipment
            //-----------------------------------------------
            addButton(mainMenu, ypos, "Equipment", null);
            mainMenu.Items[itemIndex].helpMessage = Help.EType.EEquipmentDescription;
            mainMenu.Items[itemIndex].menu = createMenu(mainMenu, ypos);            
            addIcon(mainMenu, mainMenu.Items[itemIndex], ypos, String.Empty);

            // buy equipment
            addButton(mainMenu.Items[itemIndex].menu, ypos, "Buy Equipment", null);            
            updateBuyEquipmentMenu(mainMenu.Items[itemIndex].menu,
                mainMenu.Items[itemIndex].menu.Items[0], ypos);

            // sell equipment
            addButton(mainMenu.Items[itemIndex].menu, ypos + 0.08f, "Sell Equipment", null);            
            updateSellEquipmentMenu(mainMenu.Items[itemIndex].menu,
                mainMenu.Items[itemIndex].menu.Items[1], ypos + 0.08f);

            itemIndex++;
            ypos += 0.08f;

            //-----------------------------------------------
            // Trade Goods
            //-----------------------------------------------
            addButton(mainMenu, ypos, "Goods", null);
            mainMenu.Items[itemIndex].helpMessage = Help.EType.EGoodsDescription;
            mainMenu.Items[itemIndex].menu = createMenu(mainMenu, ypos);            
            addIcon(mainMenu, mainMenu.Items[itemIndex], ypos, String.Empty);

            // buy goods
            addButton(mainMenu.Items[itemIndex].menu, ypos, "Buy Goods", null);            
            updateBuyGoodsMenu(mainMenu.Items[itemIndex].menu,
                mainMenu.Items[itemIndex].menu.Items[0], ypos);

            // sell goods
            addButton(mainMenu.Items[itemIndex].menu, ypos + 0.08f, "Sell Goods", null);            
            updateSellGoodsMenu(mainMenu.Items[itemIndex].menu,
                mainMenu.Items[itemIndex].menu.Items[1], ypos + 0.08f);

            itemIndex++;
            ypos += 0.08f;

            //-----------------------------------------------
            // Canteen
            //-----------------------------------------------
            addButton(mainMenu, ypos, "Canteen", null);
            mainMenu.Items[itemIndex].helpMessage = Help.EType.EGossipDescription;
            // The Canteen list attaches straight to the main entry. When no gossip is purchasable,
            // it returns null and the entry has no list.
            updateGossipMenu(mainMenu, mainMenu.Items[itemIndex], ypos);
            addIcon(mainMenu, mainMenu.Items[itemIndex], ypos, String.Empty);

            itemIndex++;
            ypos += 0.08f;

            //-----------------------------------------------
            // Launch
            //-----------------------------------------------            
            MenuScene.Menu.Item launchItem = addButton(mainMenu, ypos, "Launch", new LaunchCallback(this));
            // The Launch button is the fifth main entry at y 0.42 and has no submenu.
            mainMenu.Items[itemIndex].helpMessage = Help.EType.ELaunchDescription;
            launchItem.quit = true;
        }

        //=====================================
        // Display trial mode text
        //=====================================
        void displayNoSaveText()
        {
            // Centres the text horizontally at 5% of the viewport height. On a 1280×720 viewport
            // the anchor is (640, 36), and then half the measured text width is subtracted from x.
            String text = "Autosave disabled in trial mode!";
            Vector2 position = new Vector2(0.5f, 0.05f);
            position.X *= Device.instance.GraphicsDevice.Viewport.Width;
            position.Y *= Device.instance.GraphicsDevice.Viewport.Height;

            position.X -= Text.instance.getDimensions(text).X / 2.0f;

            SceneText.AddText(text, position, Color.White, 2.0f);
        }

        //=====================================
        // Scene overrides
        //=====================================
        public override void Init(GraphicsDevice device)
        {
            // Moves the ship to the dock position and turns off ship input while docked; Deinit
            // turns it back on.
            MainShip.instance.World = DockModule.instance.GetDockPosition();
            HintScene.Hint = HintScene.EHint.ENone;

            // Set before the menus are built, so instance is already available while
            // createMenusAndPanels runs.
            instance = this;

            SpaceShipInputModule.allowInput = false;
            
            // check for any failed objectives
            LocalObjectives.instance.CheckForFailedObjectives();
            // These checks run before createMenusAndPanels, so whatever they change in the
            // objective data is already in place when the lists are first built.
            LocalObjectives.instance.CheckForCompletedCargo();            

            // no spaceship gui in dock scene
            SpaceShipInputModule.drawGui = false;

            // if we're in trial mode, display special text letting user know can't autosave
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                // In trial mode no AutoSaveScene is added; the text above the menu is shown
                // instead.
                displayNoSaveText();
            }
            // otherwise, add auto-save scene
            else
            {
                Scene.AddScene(new AutoSaveScene(), Device.instance.GraphicsDevice);
            }

            // docked music
            Scene.AddScene(new DockedMusic(), Device.instance.GraphicsDevice);            

            // The menu tree is built before base.Init is called.
            createMenusAndPanels();

            base.Init(device); 

            // On the first dock, the Final Rift story hint is shown through a StoryScene with the
            // welcome hint chained after it, and EStart is recorded so this happens once. On later
            // docks, the second-dock hint appears once, and only after EFirstWarp has been
            // recorded.
            if (!PersistentData.instance.DoneHint(PersistentData.EHint.EStart))
            {
                TimedHint launch = new TimedHint("Hint\n" +
                    "Welcome to the Local Dock!\n\n" +
                    "When docked, you may purchase Equipment for your ship, trade Goods, obtain Objectives and barter with the locals!\n\n" +
                    "LargeLaser Hint:\n" +
                    "Try buying some Goods, these can be traded at other planets for a handsome profit!", 2);

                TimedHint story = new TimedHint("Final Rift\n" +
                    "Complete your destiny by setting course for the Final Rift!\n\n" +
                    "Blocking your way are six minor Rifts, each with their own set of adventures and tribulations! " +
                    "To accomplish this, you will need to collect all the Special Items in each galaxy.\n\n" +
                    "Your first quest will be to find all the Alien Artifacts!", 2);

                story.Next = launch;

                Scene.AddScene(new StoryScene(0, story), Device.instance.GraphicsDevice);
                PersistentData.instance.SetHint(PersistentData.EHint.EStart);
            }
            else if (PersistentData.instance.DoneHint(PersistentData.EHint.EFirstWarp) &&
                       !PersistentData.instance.DoneHint(PersistentData.EHint.ESecondDock))
            {
                Scene.AddScene(new TimedHint("Hint\n" +
                    "Good Job! You've successfully entered the local Dock. You may purchase Goods, Equipment, get local gossip at the Canteen, " +
                    "or take on one of the local Objectives. You may now sell any items you bought at other Docks, if the price is right!\n\n" +
                    "LargeLaser Hint:\n" +
                    "You should also check the Goods section for any Alien Artifacts which may be on offer; you're going to need these to proceed to the Final Rift!", 2), Device.instance.GraphicsDevice); 
                PersistentData.instance.SetHint(PersistentData.EHint.ESecondDock);
            }
        }

        /// <summary>
        /// Reverses Init: it clears the static instance and restores ship input and the ship HUD.
        /// </summary>
        public override void Deinit()
        {
            base.Deinit();

            instance = null;

            SpaceShipInputModule.allowInput = true;

            // put back in spaceship gui
            SpaceShipInputModule.drawGui = true;
        }

        //=====================================
        // Gui events
        //=====================================
        protected override void NullCallbackFocus(MenuScene.Menu.Item item)
        {
            // Focus on a button without a callback, such as a main entry or a Buy/Sell row, shows
            // that button's own help message and no item details.
            FillOutDescription(null, item.helpMessage);
        }

        /// <summary>
        /// Records what the focused button can explain. With an item, it uses the item's
        /// HelpMessage and DetailsMessage, each only when it is not EMaxHelpStrings. Without an
        /// item, it uses the help passed in and no details. Both fields are reset first, so a value
        /// from the previously focused button never lingers.
        /// </summary>
        public void FillOutDescription(GenericDockItem item, Help.EType help)
        {
            currentItem = item;
            currentHelpMessage = Help.EType.EMaxHelpStrings;
            currentDetailsMessage = Help.EType.EMaxHelpStrings;
            if (item != null)
            {
                if (item.HelpMessage != Help.EType.EMaxHelpStrings)
                {
                    currentHelpMessage = item.HelpMessage;                    
                }
                if (item.DetailsMessage != Help.EType.EMaxHelpStrings)
                {
                    currentDetailsMessage = item.DetailsMessage;
                }
            }
            else
            {
                currentHelpMessage = help;
            }
        }

        /// <summary>
        /// While the in-game menu, the map or the gamble scene is open, nothing below runs,
        /// including base.Process, so the dock menus take no input.
        /// </summary>
        public override void Process(float time)
        {
            if (InGameMenu.InGameMenuActive)
            {
                return;
            }

            if (MapScene.activeMapScene != null)
            {
                return;
            }

            if (GambleScene.Open)
            {
                return;
            }

            //-------------------------------------------
            // Trader tokens answer
            //-------------------------------------------
            if (waitingForTraderAnswer)
            {
                // YesNoResult stays eNone until the player answers, so this check repeats every
                // frame while the question is open.
                if (YesNoMessageBoxScene.YesNoResult != YesNoMessageBoxScene.EYesNoResult.eNone)
                {
                    // The answer is stored in useTraderToken, and the focused goods button is
                    // clicked again. With haveTraderAnswer raised, BuyGoods skips the question and
                    // purchases with or without a token.
                    haveTraderAnswer = true;
                    traderGoods.useTraderToken =
                        YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eYes ? true : false;
                    // emulate a clicking of the button
                    clickCurrentMenuItem();                    
                    // Put back to true once the replayed purchase is done, and all trader state is
                    // cleared so the next goods click starts fresh.
                    traderGoods.useTraderToken = true;
                    waitingForTraderAnswer = false;
                    haveTraderAnswer = false;
                    traderGoods = null;
                }                
            }

            //-------------------------------------------
            // Selling custom last weapon
            //-------------------------------------------
            else if (waitingForSellingWeaponAnswer)
            {
                if (YesNoMessageBoxScene.YesNoResult != YesNoMessageBoxScene.EYesNoResult.eNone)
                {
                    // Only a yes replays the click. SellEquipment recorded ESellingLastWeapon
                    // before asking, so the replay goes straight to the sale. A no just drops the
                    // question and the weapon is kept.
                    if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eYes)
                    {
                        clickCurrentMenuItem();
                    }
                    waitingForSellingWeaponAnswer = false;
                }
            }

            // Runs after any pending answer is handled, so a replayed click has already rebuilt
            // the lists before the base scene processes them.
            base.Process(time);

            // check for any help messages
            if (currentHelpMessage != Help.EType.EMaxHelpStrings &&
                MyFramework.Input.instance.IsClicked(Input.EButton.Y))
            {
                // Y opens the general help only when no message box is already showing.
                if (!MessageBoxScene.MessageBoxSceneActive)
                {
                    Help.instance.DisplayHelp(this.currentHelpMessage);
                }
            }

            if (currentDetailsMessage != Help.EType.EMaxHelpStrings &&
                MyFramework.Input.instance.IsClicked(Input.EButton.X))
            {
                if (!MessageBoxScene.MessageBoxSceneActive)
                {
                    // X opens the details, passing the focused item so the help can refer to it.
                    Help.instance.DisplayHelp(currentDetailsMessage, currentItem);
                }
            }
        }

        /// <summary>
        /// Uses the same three guards as Process, so nothing of the dock is drawn while another
        /// screen is open. The gui panels are drawn before the base scene.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            if (MapScene.activeMapScene != null)
            {
                return;
            }

            if (InGameMenu.InGameMenuActive)
            {
                return;
            }

            if (GambleScene.Open)
            {
                return;
            }

            gui.Render(device);

            base.Render(device);
        }

        //=====================================
        // Callback responses
        //=====================================
        public MenuScene.Menu BuyObjective(LocalObjectives.AvailableItem objective)
        {
            // Click response for a Get Objective button. A successful purchase rebuilds both
            // objective lists and the other buy lists, then returns the new Get Objective list,
            // which is null once no local objectives remain. A failed canPurchase plays the error
            // sound and shows FailureText. An objective that is not purchasable falls through
            // silently; both of these cases return the existing list.
            if (objective.purchasable())
            {
                if (objective.canPurchase())
                {
                    objective.purchase();
                    MenuScene.Menu objectives = updateBuyObjectivesMenu(MainMenu.Items[0].menu,
                        MainMenu.Items[0].menu.Items[0], 0.1f);
                    // The cancel list is rebuilt too, so the objective just taken can appear in it
                    // if allowedToSell holds.
                    updateSellObjectivesMenu(MainMenu.Items[0].menu,
                        MainMenu.Items[0].menu.Items[1], 0.1f + 0.08f);

                   // ignore 0 skips the objectives list, which was just rebuilt above.
                   updateAllBuyMenus(this, 0);
                    return objectives;
                }
                else
                {
                    errorSound();
                    String message = "Invalid Purchase!\n" + objective.FailureText;
                    Scene.AddScene(new MessageBoxScene(message), Device.instance.GraphicsDevice);
                }
            }

            return MainMenu.Items[0].menu.Items[0].menu;
        }

        /// <summary>
        /// Click response for a Cancel Objective button. It runs no checks: it cancels, shows the
        /// cancelled objectives, and refreshes the Get Objective and Buy Goods lists. It returns
        /// the rebuilt cancel list, or null when nothing cancellable remains.
        /// </summary>
        public MenuScene.Menu CancelObjective(LocalObjectives.PurchasedItem objective)
        {
            objective.cancel();
            LocalObjectives.instance.ShowCancelledObjectives();
            updateBuyObjectivesMenu(MainMenu.Items[0].menu, MainMenu.Items[0].menu.Items[0], 0.1f);
            updateBuyGoodsMenu(MainMenu.Items[2].menu, MainMenu.Items[2].menu.Items[0], 0.26f);
            MenuScene.Menu sellObjectives = 
                updateSellObjectivesMenu(MainMenu.Items[0].menu, MainMenu.Items[0].menu.Items[1], 0.1f + 0.08f);
            return sellObjectives;
        }

        /// <summary>
        /// Click response for a Buy Equipment button. It follows the same flow as BuyObjective, on
        /// the Equipment rows: the buy list at 0.18 and the sell list at 0.26.
        /// </summary>
        public MenuScene.Menu BuyEquipment(LocalEquipment.AvailableItem equipment)
        {
            if (equipment.purchasable())
            {
                if (equipment.canPurchase())
                {
                    equipment.purchase();
                    MenuScene.Menu weapons = updateBuyEquipmentMenu(MainMenu.Items[1].menu,
                        MainMenu.Items[1].menu.Items[0], 0.18f);
                    updateSellEquipmentMenu(MainMenu.Items[1].menu,
                        MainMenu.Items[1].menu.Items[1], 0.18f + 0.08f);

                   // ignore 1 skips the equipment buy list, which was just rebuilt above.
                   updateAllBuyMenus(this, 1);
                    return weapons;                
                }
                else
                {
                    errorSound();
                    String message = "Invalid Purchase!\n" + equipment.FailureText;
                    Scene.AddScene(new MessageBoxScene(message), Device.instance.GraphicsDevice);
                }
            }

            return MainMenu.Items[1].menu.Items[0].menu;
        }

        /// <summary>
        /// Click response for a Sell Equipment button. It checks sellable, then canSell, then may
        /// ask for confirmation before calling sell. A sale rebuilds the sell list and all buy
        /// lists. A failed canSell shows SellFailureText.
        /// </summary>
        public MenuScene.Menu SellEquipment(LocalEquipment.PurchasedItem equipment)
        {
            if (equipment.sellable())
            {
                if (equipment.canSell())
                {
                    // Asks for confirmation at most once per save: when the entry is a
                    // PurchasedAddWeapon and NumberOfWeapons is 1. The hint flag is set before
                    // asking, so the question never repeats and the replayed click from Process
                    // sells directly.
                    if (!PersistentData.instance.DoneHint(PersistentData.EHint.ESellingLastWeapon) &&
                        equipment is LocalEquipment.PurchasedAddWeapon &&
                        PersistentData.instance.NumberOfWeapons() == 1)
                    {
                        PersistentData.instance.SetHint(PersistentData.EHint.ESellingLastWeapon);
                        waitingForSellingWeaponAnswer = true;

                        String question = "Confirm Sell\n" +
                            "Are you sure you want to sell your only weapon?\n\n" +
                            "Leaving your ship defenseless is unwise in these dangerous times! If you choose to " +
                            "sell this " + equipment.label + " be sure to replace it with another weapon!";
                        Scene.AddScene(new YesNoMessageBoxScene(question), Device.instance.GraphicsDevice);

                        // The sell list is returned unchanged, so it stays on screen while the
                        // question is open.
                        return MainMenu.Items[1].menu.Items[1].menu;
                    }

                    equipment.sell();
                    MenuScene.Menu weapons =
                        updateSellEquipmentMenu(MainMenu.Items[1].menu, MainMenu.Items[1].menu.Items[1], 0.18f + 0.08f);

                   // -1 matches no index, so all four buy lists are rebuilt after the sale.
                   updateAllBuyMenus(this, -1);
                    return weapons;
                }
                else
                {
                    errorSound();
                    String message = "Invalid Sale!\n" + equipment.SellFailureText;
                    Scene.AddScene(new MessageBoxScene(message), Device.instance.GraphicsDevice);
                }
            }

            return MainMenu.Items[1].menu.Items[1].menu;
        }

        //===============================================================
        // Goods
        //===============================================================
        public MenuScene.Menu BuyGoods(LocalGoods.AvailableItem goods)
        {
            // Click response for a Buy Goods button. With trader tokens held, it asks first and
            // buys only on the replayed click. Otherwise it buys at once and rebuilds the goods
            // lists, Sell Equipment and the other buy lists. A failed canPurchase shows
            // FailureText.
            if (goods.purchasable())
            {
                if (goods.canPurchase())
                {
                    // The first click only asks. Process polls the answer, then raises
                    // haveTraderAnswer and replays the click, which reaches the purchase below.
                    // For example, 2 tokens and a cost above Money gives the must-use-a-token
                    // wording.
                    if (PersistentData.instance.TraderTokens > 0 && !haveTraderAnswer)
                    {
                        String question = "Trader Tokens\n";
                        if (goods.template.cost > PersistentData.instance.Money)
                        {
                            question += "You will have to use a Trader Token to buy these goods, as you do not have enough cash. Do you wish " +
                                "to use a Trader Token to purchase these goods?";
                        }
                        else
                        {
                            question += "Do you wish to use a Trader Token to purchase these goods instead of cash?";
                        }
                        Audio.instance.Play("ui39");
                        Scene.AddScene(new YesNoMessageBoxScene(question), Device.instance.GraphicsDevice);
                        waitingForTraderAnswer = true;
                        traderGoods = goods;
                        return MainMenu.Items[2].menu.Items[0].menu;
                    }
                    
                    goods.purchase();
                    MenuScene.Menu bought =
                        updateBuyGoodsMenu(MainMenu.Items[2].menu, MainMenu.Items[2].menu.Items[0], 0.1f + 0.08f + 0.08f);
                    // The Sell Equipment list is rebuilt as well, so its greyed-out state is
                    // re-evaluated after the purchase.
                    updateSellEquipmentMenu(MainMenu.Items[1].menu, MainMenu.Items[1].menu.Items[1], 0.18f + 0.08f);
                    updateSellGoodsMenu(MainMenu.Items[2].menu, MainMenu.Items[2].menu.Items[1], 0.1f  + 0.08f + 0.08f + 0.08f);

                   // ignore 2 skips the goods buy list, which was just rebuilt above.
                   updateAllBuyMenus(this, 2);
                    return bought;
                }
                else
                {
                    errorSound();
                    String message = "Invalid Purchase!\n" + goods.FailureText;
                    Scene.AddScene(new MessageBoxScene(message), Device.instance.GraphicsDevice);
                }
            }

            return MainMenu.Items[2].menu.Items[0].menu;
        }

        /// <summary>
        /// Click response for a Sell Goods button. A sale rebuilds the goods sell list, the Sell
        /// Equipment list and all four buy lists, then returns the new sell list, or null when
        /// nothing sellable is left.
        /// </summary>
        public MenuScene.Menu SellGoods(LocalGoods.PurchasedItem goods)
        {
            if (goods.sellable())
            {
                if (goods.canSell())
                {
                    goods.sell();
                    MenuScene.Menu sold =
                        updateSellGoodsMenu(MainMenu.Items[2].menu, MainMenu.Items[2].menu.Items[1], 
                        0.1f  + 0.08f + 0.08f + 0.08f);
                    updateSellEquipmentMenu(MainMenu.Items[1].menu, MainMenu.Items[1].menu.Items[1], 
                        0.18f + 0.08f);
                   
                   // -1 matches no index, so the goods buy list is rebuilt here too, at the Goods
                   // row position it already had.
                   updateAllBuyMenus(this, -1);
                    return sold;
                }
                else
                {
                    errorSound();
                    String message = "Invalid Sale!\n" + goods.FailureText;
                    Scene.AddScene(new MessageBoxScene(message), Device.instance.GraphicsDevice);
                }
            }

            return MainMenu.Items[2].menu.Items[1].menu;
        }

        //=============================================
        // Gossip
        //=============================================
        public void GossipWasWon()
        {
            // update sub menus
            updateAllBuyMenus(this, 3);

            // update gossip menu by itself
            activeMenu = updateGossipMenu(MainMenu, MainMenu.Items[3], 0.1f + 0.08f + 0.08f + 0.08f);
            // Public hook for when gossip is won. It rebuilds the other buy lists, rebuilds the
            // Canteen list and makes it the active menu. It falls back to the main menu when the
            // list comes back null because no purchasable gossip is left.
            if (activeMenu == null)
            {
                activeMenu = MainMenu;
            }
            activeMenu.Active = true;
        }

        /// <summary>
        /// Click response for a Canteen button. Unlike the other buy responses, it checks only
        /// canPurchase, not purchasable. On success, the Canteen list and the other buy lists are
        /// rebuilt, and purchasedText is shown in a message box when non-empty. It returns the
        /// rebuilt list, or null.
        /// </summary>
        public MenuScene.Menu BuyGossip(LocalGossip.AvailableItem gossip)
        {
            MenuScene.Menu goss;
            if (gossip.canPurchase())
            {                
                gossip.purchase();

                goss = updateGossipMenu(MainMenu, MainMenu.Items[3], 0.1f + 0.08f + 0.08f + 0.08f);
                updateAllBuyMenus(this, 3);

                if (gossip.purchasedText.Length > 0)
                {
                    Scene.AddScene(new MessageBoxScene(gossip.purchasedText), Device.instance.GraphicsDevice);
                }

                return goss;
            }
            else
            {
                errorSound();
                String message = "Invalid Purchase!\n" + gossip.FailureText;
                Scene.AddScene(new MessageBoxScene(message), Device.instance.GraphicsDevice);
            }
            // On failure the existing Canteen list is returned, so it stays open after the error
            // message.
            return MainMenu.Items[3].menu;
        }

        //=================================================
        // Other
        //=================================================
        private void errorSound()
        {
            Audio.instance.Play("ui01");
        }

        /// <summary>
        /// Leaves the dock. The main ship is replaced by a new one at the same world matrix,
        /// persistent data, the HUD and system objectives are launched, and ambient music starts.
        /// Scene.activeScene points at the space scene during these steps and is cleared
        /// afterwards, before the DockedStats scene and this scene are removed.
        /// </summary>
        public MenuScene.Menu Launch()
        {
            Scene.activeScene = SpaceScene.spaceScene;

            // remove main ship
            Matrix world = MainShip.instance.World;
            // The old ship is flagged for removal, and its GatherTargetsModule and
            // MainShip.instance are cleared before CreateMainShip runs with the saved world
            // matrix.
            MainShip.instance.Remove = true;
            MainShip.instance.GatherTargetsModule = null;
            MainShip.instance = null;
            ObjectFactory.instance.CreateMainShip(world);

            // launch persistent data
            PersistentData.instance.Launch();

            // launch spaceship hud
            SpaceShipHUDScene.instance.Launch();

            // start ambient music
            Scene.AddScene(new AmbientMusicScene(), Device.instance.GraphicsDevice);

            SystemObjectiveScene.instance.launch();
            Audio.instance.Play("launch");
            Scene.activeScene = null;

            // Both dock scenes are removed, so Deinit then restores ship input and the HUD.
            Scene.RemoveScene(DockedStats.instance);
            Scene.RemoveScene(this);

            // A launch hint is shown on the first launch, and a second one on the next launch.
            // Each hint flag is recorded, so every hint appears only once.
            if (!PersistentData.instance.DoneHint(PersistentData.EHint.EFirstLaunch))
            {
                String message = "Hint\n" + "Choose a neighbouring planet to explore by entering the map screen (Start button).";
                Scene.AddScene(new TimedHint(message, 1), Device.instance.GraphicsDevice);
                PersistentData.instance.SetHint(PersistentData.EHint.EFirstLaunch);
            }
            else if (!PersistentData.instance.DoneHint(PersistentData.EHint.ESecondLaunch))
            {
                String message = "Hint\n" + "Continue your adventure and seek out the Alien Artifacts!\n\n" +
                    "Travel to every planet in this galaxy searching for these items; you can only proceed further into Rift Space once you've " +
                    "collected the entire set!";
                Scene.AddScene(new TimedHint(message, 1), Device.instance.GraphicsDevice);
                PersistentData.instance.SetHint(PersistentData.EHint.ESecondLaunch);
            }

            // Null is handed back as the menu for this click; the dock scene has already removed
            // itself.
            return null;
        }
	}
}
