/*
 * Holds one help text per EType in a singleton and shows it on request. The constructor builds
 * most of the texts. Equipment entries get the tech tree's display name as their title line, and
 * InitForNewCluster rewrites the three entries that name the current cluster's special item.
 * DisplayHelp plays a UI sound, then either opens a details scene built from a GenericDockItem or
 * shows the stored text in a MessageBoxScene. EquipmentDetailsScene builds its rows of labels and
 * values once in its constructor and draws them on every Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using MyFramework;

namespace SpaceShooter
{
    /// <summary>
    /// Help can only be created through the static instance, so all callers share one table of
    /// texts.
    /// </summary>
    public class Help
    {
        /// <summary>
        /// Only three message-box types are left null here: ESpecialItemGossip, ERiftPortalHelp and
        /// EBuySpecialItemHelp, which wait for InitForNewCluster. Detail types such as
        /// EGoodsDetails or EWeaponDetails have no text because DisplayHelp sends them to their own
        /// scenes. Every entry follows the layout of a title line, a newline and then the body
        /// text.
        /// </summary>
        private Help()
        {            
            helpStrings[(int)EType.EObjectiveDescription] = "Objectives\n" +
                                                            "You may obtain one or more objective at each planet. Once complete you will be rewarded with cash and experience. " + 
                                                            "Be wary though, dangerous objectives will attract the attention of passing pirates or rogue military ships..";

            helpStrings[(int)EType.EEquipmentDescription] = "Equipment\n" +
                                                            "You may purchase equipment for your ship. Some equipment requires existing technology or rank. Military vessels will also not look kindly on illegally equipped ships.";

            helpStrings[(int)EType.EGoodsDescription] =     "Goods\n" +
                                                            "You may purchase Goods at different planets. These goods may be sold at other planets for profit or loss depending on the market. " +
                                                            "Making a nice profit will boost your credibility, and allow you to take on beneficial tasks. Be warned that some goods may be illegal, which will attract the attention of passing military ships.." +
                                                            "\n\nCalneVo Hint:\nSome planets are desperate for particular goods, and will pay extra for them. Try acting casual in the Canteen, there's normally someone willing to release the information, for a price!";

            helpStrings[(int)EType.EGossipDescription] =    "Gossip\n" +
                                                            "Put your ear to the ground and find out what the locals know. You might find a bargain or useful piece of information.. for the right price!\n\nEveryone knows the more unstable a planet is, the better the information!";

            helpStrings[(int)EType.ELaunchDescription] =    "Launch\n" +
                                                            "Eject from this Dock and seek fame and adventure!";


            helpStrings[(int)EType.ETransportObjective] =   "Transport Objective\n" +
                                                            "Take passengers to their desired destination, they will pay handsomly for it. " +
                                                            "Some trips are longer than others, and some travellers may attract unwanted attention from pirates or military ships. You will need to convert a cargo hold slot to carry passengers before taking them onboard. A good Trader Cred will be required before transporting passengers.";

            helpStrings[(int)EType.EBountyObjectiveHelp] =  "Bounty Objective\n" +
                                                            "Taking this task will give you the rights to hunt down and take out a local criminal at this planet. " +
                                                            "Once accepted, they will show up as a red blip on your radars. ";

            // DisplayHelp sends this type to BountyDetailsScene, so the short text is never shown
            // in a message box. The same applies to the other Details entries given a title only.
            helpStrings[(int)EType.EBountyObjectiveDetails] = "Bounty Objective";

            helpStrings[(int)EType.EInfiltrateObjectiveHelp] =  "Hired Gun Objective\nNavigate to this planet's enemy headquarters and assassinate a designated target. " +
                                                                "Once you warp to the destination planet they will show as a red blip on your radars.\n\nBe careful not to attract too much attention, or the consequences may be fatal!";

            helpStrings[(int)EType.EInfiltrateObjectiveDetails] = "Hired Gun Objective";

            helpStrings[(int)EType.ECargoObjectiveHelp] =    "Cargo Objective\n" +
                                                                "Act as courier to take this package to a nearby planet." +
                                                                " Be wary though, the contents of these boxes can be highly sought after, so if you take on a risky mission " + 
                                                                "steer clear of pirates and rogue ships. Cargo is precious, and can only be trusted to couriers with good Trader Cred.";

            helpStrings[(int)EType.ECargoObjectiveDetails] = "Cargo Objective";


            helpStrings[(int)EType.ETransportObjectiveHelp] =    "Transport Objective\n"
                                                            + "Provide a transportation service for passengers. Be warned that some occupants may attract the unwanted attention of local vagabonds.\nPassengers will expect to be delivered within a certain time, and disgruntled passengers will damage your cred!";

            helpStrings[(int)EType.EEscortObjectiveHelp] = "Escort Objective\n" +
                                                            "Protect this associate until they are able to warp to safety. Depending on this affiliate's background, some protection is harder than others.. Your companion will show up as a yellow blip on the radars.";

            helpStrings[(int)EType.ETransportObjectiveDetails] = "Transport Objective";

            helpStrings[(int)EType.EPirateSystemSaviourObjectiveHelp] = "System Savior\n" +
                                                                        "This planet needs help. Disguise your ship as a pirate vessel and take out their leader!\n" +
                                                                        "Get in, do what's needed, and get out fast!" +
                                                                        "\n\nCalneVo Hint:\nThe pirates will be fooled into thinking you're one of their brethren, until the shooting starts!";

            helpStrings[(int)EType.EAlienSystemSaviourObjectiveHelp] = "System Savior\n" +
                                                                    "This planet needs help. Disguise your ship as an Alien craft and take out their Mothership!\n" +
                                                                    "Get in, do what's needed, and get out fast!"+
                                                                    "\n\nCalneVo Hint:\nThe Aliens will not attack your disguised ship, unless they have a reason!";


            helpStrings[(int)EType.EBuyGoodsHelp] =               "Buying Goods\n"
                                                            + "You may purchase goods and sell them at other planets. These goods will be worth more or "
                                                            + "less depending on the type of goods and planet. Each container of"
                                                            + " goods will fill one cargo hold.";

            helpStrings[(int)EType.ESystemInfoGossip] = "Planet Information\n" +
                                                        "Buying this data will give you access to the planet information before travelling there. This can be a big advantage if you're planning to sell Goods there!";

            helpStrings[(int)EType.EInsiderDealingGossip] = "Insider Dealing\n" +
                                                            "Find out if any planets are desperate for any goods in particular; they will pay extra if they do!";

            helpStrings[(int)EType.EDragonLocationGossip] = "Dragon Location\n" +
                                                            "Discover the whereabout of the local Dragon Clan warlord! These sneaky gangters roam between " +
                                                            "planets up to no good, looking like any other innocent adventurer.\nTo track them down, you may " +
                                                            "have to resort to a process of elimination!" +
                                                            "\n\nCalneVo Hint:\nA combination of Dragon Location and Dragon Signature is a sure way of finding these guys!";

            helpStrings[(int)EType.EDragonSignatureGossip] = "Dragon Signature\n" +
                                                            "Obtaining the warp signature of the this Dragon Clan warlord will allow you to " +
                                                            "distinguish it from other trader ships on your radars!";

            helpStrings[(int)EType.EHazardGossipHelp] =     "Play Hazard\nTake on a local at the famous game of skill and intrigue!" +
                                                            "\n\nFinish the game with a good score and the rewards could be very befeficial." +
                                                            "\n\nCalneVo Hint:\nUse the Left Joystick to keep the charged ion sphere as close to the centre of the score zones for as long as possible!";


            helpStrings[(int)EType.EGeneralWeaponHelp] =     "Purchasing Weapons\n" +
                                    "You may equip you ship with various weapons to improve your chances of surviving an encounter with nosey military ships " +
                                    "or aggressive pirates." +
                                    "\n\nAs standard your ship is only fitted with one basic laser weapon slot and one missile slot, allowing one weapon per slot. " +
                                    "To buy a better weapon, make sure you have a slot available for it; either by selling your existing weapon or obtaining extra slot equipment." +
                                    "\n\nBe warned that some weapons are illegal, which is frowned upon by the governing military establishment!";


            helpStrings[(int)EType.ERepairShipHelp] =     "Repair Ship\nHire the local mechanics to fix your ship's hull. " +
                                                        "They can only do so much; if your ship is very damaged it will need multiple repair sessions!";

            // These entries take their title from the tech tree, so renaming a tech in TechTree
            // also changes its help heading.
            fillOutEquipmentHelp(EType.EExtraHold, TechTree.ETech.EExtraHold,              "Increase the size of your hold, enabling you to carry more cargo and goods.");
            fillOutEquipmentHelp(EType.EConvertHold, TechTree.ETech.EConvertHold,              "Convert a cargo hold to enable passengers to be transported in comfort.");

            // An empty description leaves only the tech name followed by a newline.
            fillOutEquipmentHelp(EType.EBasicEnergySource, TechTree.ETech.EBasicEnergySource,           "");
            fillOutEquipmentHelp(EType.EImprovedEnergySource, TechTree.ETech.EImprovedEnergySource,       "Increase the power of your ship's engine, allowing you to fly at a faster speed, and support high energy equipment.");
            fillOutEquipmentHelp(EType.EAdvancedEnergySource, TechTree.ETech.EAdvancedEnergySource,       "Install cutting edge improvements to your ship's engine, allowing you to fly at greater speeds, and provide energy for radical equipment.");
            // Entries written directly rather than through fillOutEquipmentHelp carry a
            // hand-written title instead of the tech tree name.
            helpStrings[(int)EType.EMineDetectorHelp] = "Mine Detector\n" +
                                                        "Tracks nearby mines, issuing warnings when detected.";
            helpStrings[(int)EType.EAntiMineLaser] = "Anti mine Laser\n" +
                                                            "Automatically Locks onto and destroys nearby mines.";
            helpStrings[(int)EType.ETargetingComputer] = "Targeting Computer\n" +
                                                        "Tracks positions of nearby ships.";
            helpStrings[(int)EType.EAimingComputer] = "Aiming Computer\n" +
                                            "Adjusts weapon directions to ensure a direct hit on targeted ships.";

            // The weapon entries here have empty bodies and show only their tech name.
            fillOutEquipmentHelp(EType.EMissileLauncher, TechTree.ETech.EMissileLauncher,           "");
            fillOutEquipmentHelp(EType.ENeedleLaser,     TechTree.ETech.ENeedleLaser,               "");
            fillOutEquipmentHelp(EType.EMaceLaser,     TechTree.ETech.EMaceLaser,               "");
            fillOutEquipmentHelp(EType.EScimitarLaser,     TechTree.ETech.EScimitarLaser,               "");
            fillOutEquipmentHelp(EType.EBladeLaser,     TechTree.ETech.EBladeLaser,               "");

            helpStrings[(int)EType.ELaserWeaponSlot] = "Laser Weapon Slot\n" +
                                                        "Build an additional weapon housing to allow another laser weapon to be installed on your ship.";

            helpStrings[(int)EType.EMissileWeaponSlot] = "Missile Weapon Slot\n" +
                                                        "Build an additional weapon housing to allow another missile weapon to be installed on your ship.";

            helpStrings[(int)EType.ELaserSplitter] = "Laser Splitter\n" +
                                                    "Splice your laser weapons' beams to increase range and damage.";

            fillOutEquipmentHelp(EType.EUpgradeShield,   TechTree.ETech.EUpgradeShield,        "Increase the strength and decrease the recharge time of your energy shield");

            // Stored in a local and passed like the other descriptions. The result is the same as
            // passing the literal inline.
            String thrustDescription = "Upgrading your thrust boosters will increase the efficiency of them, and get you there faster";
            fillOutEquipmentHelp(EType.EUpgradeThrust, TechTree.ETech.EUpgradeThrust, thrustDescription);

            helpStrings[(int)EType.EUpgradePortalDrive] = "Portal Drive Upgrade\n" +
                                                        "Improve the accuracy of your portal creation. A single upgrade will orient the portal in a pleasing manner; a fully upgraded portal drive will require least navigatation.";

            helpStrings[(int)EType.EUpgradeRadar] = "Upgraded Radar\n" +
                                                            "Improve the capabilities of your radar, and allow other equpmenet to be installed on your ship.";

            helpStrings[(int)EType.EUpgradeFuelTank] = "Extra Fuel Tank\nIncrease the range of your thrust boosters.";
            helpStrings[(int)EType.EReplenishFuel] = "Replenish Fuel\nGather Deep Space Particulates and radiation to slowly replenish your thruster fuel.";

            

            // Clears the flag for every help type. A new bool array already holds false, so these
            // flags start cleared either way.
            for (int i = 0; i < (int)EType.EMaxHelpStrings; ++i)
            {
                displayedHelp[i] = false;
            }
        }

        /// <summary>
        /// Combines the tech tree name, a newline and the body into the slot for the given type.
        /// For example, name "Hold" and body "More space" become "Hold\nMore space".
        /// PersistentData.instance.TechTree must exist when this runs.
        /// </summary>
        private void fillOutEquipmentHelp(EType type, TechTree.ETech tech, String main)
        {            
            String tmpString = PersistentData.instance.TechTree.getName(tech);
            tmpString += "\n";
            tmpString += main;
            helpStrings[(int)type] = tmpString;
        }

        /// <summary>
        /// Must run before any of the three special-item types is shown. Until then their slots are
        /// null, and DisplayHelp would pass null to MessageBoxScene. The plural is made by
        /// appending "s": an item name "Crystal" gives "Crystals".
        /// </summary>
        public void InitForNewCluster()
        {
            String itemName = Universe.instance.getCurrentSpecialItem();
            helpStrings[(int)EType.ESpecialItemGossip] = "Special Item Gossip\n" +
                                                        "Find out where the " + itemName + "s are.";
            // The count of 6 in this text matches the fixed 6 that EquipmentDetailsScene shows as
            // the cost of zero-cost equipment.
            helpStrings[(int)EType.ERiftPortalHelp] = "Rift Portal\n" +
                                                        "Purchasing this special Portal will allow your ship to travel to the next planet, and towards your final destination. " +
                                                        "Rift Portals are so valuable they cannot be bought with normal currency, you will need to collect 6 " +
                                                        itemName + "s to obtain this equipment.";

            helpStrings[(int)EType.EBuySpecialItemHelp] = itemName +
                                                            "\nTo progress to the next galaxy you must collect all the " +
                                                            itemName + "s in this current galaxy. Once all these " +
                                                            itemName + "s have been obtained, they can be traded for special Rift Portal equipment, found only at the highest Tech planets.";
        }

        /// <summary>
        /// Passes a null item. This is only valid for types that end in the message-box branch,
        /// because every details branch calls methods on item.
        /// </summary>
        public void DisplayHelp(EType type)
        {
            DisplayHelp(type, null);
        }

        /// <summary>
        /// Closes through MessageBoxScene's static method rather than any state held in Help.
        /// </summary>
        public void CloseHelp()
        {
            MessageBoxScene.CloseMessageBox();
        }

        /// <summary>
        /// The sound plays before the branch is chosen, so every request, whether a details scene
        /// or a message box, sounds the same. The chain checks detail types first and falls through
        /// to the stored text for any other type.
        /// </summary>
        public void DisplayHelp(EType type, GenericDockItem item)
        {
            Audio.instance.Play("ui12");
            int index = (int)type;
            {
                if(type == EType.EBountyObjectiveDetails)
                {
                    // Bounty details need both the item's id and its bounty template. The other
                    // scenes take only a template or the item itself.
                    Scene.AddScene(new BountyDetailsScene("Bounty details\n", item.GetID(), item.GetBountyTemplate()), Device.instance.GraphicsDevice); 
                }
                else if (type == EType.EInfiltrateObjectiveDetails)
                {
                    Scene.AddScene(new InfiltrationDetailsScene("Hired Gun details\n", item.GetInfiltrationTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.ESystemSaviourObjectiveDetails)
                {
                    // System Saviour details reuse the infiltration scene and template, with a
                    // different title only.
                    Scene.AddScene(new InfiltrationDetailsScene("System Saviour details\n", item.GetInfiltrationTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.ECollectShipObjectiveDetails)
                {
                    Scene.AddScene(new CollectShipDetailsScene("Restore Ship\n", item.GetCollectShipTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.ECargoObjectiveDetails)
                {
                    Scene.AddScene(new CargoDetailsScene("Cargo details\n", item.GetCargoTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.ETransportObjectiveDetails)
                {
                    // Transport details reuse CargoDetailsScene and the cargo template. Only the
                    // heading tells them apart from cargo details.
                    Scene.AddScene(new CargoDetailsScene("Transport details\n", item.GetCargoTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.EGoodsDetails)
                {
                    // Also passes whether the item can be bought, so the goods scene receives more
                    // than the template.
                    Scene.AddScene(new GoodsDetailsScene("Goods details\n", item.GetGoodsTemplate(), item.purchasable()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.EEscortObjectiveDetails)
                {
                    Scene.AddScene(new EscortDetailsScene("Escort details\n", item.GetEscortTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.EWeaponDetails)
                {
                    // Weapon and equipment scenes take their heading from the item's label instead
                    // of a fixed string.
                    Scene.AddScene(new WeaponDetailsScene(item.label + "\n", item.GetWeaponTemplate()), Device.instance.GraphicsDevice);
                }
                else if (type == EType.EEquipmentDetails)
                {
                    // Passes the whole item, because EquipmentDetailsScene reads its tech, cost
                    // details and more in its own constructor.
                    Scene.AddScene(new EquipmentDetailsScene(item.label + "\n", item), Device.instance.GraphicsDevice);
                }
                else
                {
                    // A type that reaches here without an assigned string shows a message box
                    // built from null.
                    Scene.AddScene(new MessageBoxScene(helpStrings[index]), Device.instance.GraphicsDevice);
                }
            }
        }

        /// <summary>
        /// Values double as indices into helpStrings and displayedHelp. EMaxHelpStrings must stay
        /// last because it sizes both arrays. New values must go before it, and since the
        /// constructor assigns entries by name, inserting values does not misplace texts.
        /// </summary>
        public enum EType
        {
            EObjectiveDescription,
            EEquipmentDescription,
            EGoodsDescription,
            EGossipDescription,
            ELaunchDescription,

            ETransportObjective,
            

            EBountyObjectiveHelp,
            EBountyObjectiveDetails,
            EInfiltrateObjectiveHelp,
            EInfiltrateObjectiveDetails,
            ECargoObjectiveHelp,
            ECargoObjectiveDetails,

            ETransportObjectiveHelp,
            ETransportObjectiveDetails,
            EPirateSystemSaviourObjectiveHelp,
            EAlienSystemSaviourObjectiveHelp,

            ESystemSaviourObjectiveDetails,
            ECollectShipObjectiveDetails,
            EEscortObjectiveHelp,
            EEscortObjectiveDetails,

            EBuyGoodsHelp,
            EGoodsDetails,
            
            EBuySpecialItemHelp,
            ESpecialItemGossip,
            
            ESystemInfoGossip,
            EInsiderDealingGossip,
            EDragonLocationGossip,
            EDragonSignatureGossip,
            EHazardGossipHelp,
            
            EGeneralWeaponHelp,
            ERepairShipHelp,
            ERiftPortalHelp, 
                                    
            /// <summary>
            /// The two details types below have no stored text and are always routed to scenes by
            /// DisplayHelp.
            /// </summary>
            EWeaponDetails,
            EEquipmentDetails,

            /// <summary>
            /// From here to EReplenishFuel, the values are per-equipment help entries filled by the
            /// constructor.
            /// </summary>
            EExtraHold,
            EConvertHold,
            EBasicEnergySource,
            EImprovedEnergySource,
            EAdvancedEnergySource,
            EMineDetectorHelp,
            ETargetingComputer,
            EAimingComputer,
            EMissileLauncher,
            ENeedleLaser,
            EMaceLaser,
            EScimitarLaser,
            EBladeLaser,
            EAntiMineLaser,
            ELaserWeaponSlot,
            EMissileWeaponSlot,
            EUpgradeShield,
            ELaserSplitter,
            EUpgradeThrust,
            EUpgradeFuelTank,
            EUpgradePortalDrive,
            EUpgradeRadar,
            EReplenishFuel,
            /// <summary>
            /// Acts as the count of real entries, not as a help type.
            /// </summary>
            EMaxHelpStrings
        };

        /// <summary>
        /// Has one slot per EType before EMaxHelpStrings, indexed by casting the enum to int.
        /// </summary>
        private String[]    helpStrings = new String[(int)EType.EMaxHelpStrings];
        private bool[]      displayedHelp = new bool[(int)EType.EMaxHelpStrings];

        /// <summary>
        /// Built during type initialisation, so the constructor's calls to
        /// PersistentData.instance.TechTree happen the first time Help is touched. The tech tree
        /// must be ready by then.
        /// </summary>
        static public Help instance = new Help();
    };

    /// <summary>
    /// Shows a fixed set of labelled facts about one piece of equipment, one row per label.
    /// </summary>
    class EquipmentDetailsScene : GenericDetailsScene
    {
        /// <summary>
        /// tags and values are parallel lists. Entry i of values belongs to label i, so every Add
        /// to one must be matched by an Add to the other.
        /// </summary>
        private List<String> tags = new List<String>(6);
        private List<String> values = new List<String>(6);

        /// <summary>
        /// Fills five rows in order: Cash, Tech level, Classification, Rarity and Legality. The
        /// content is fixed once the constructor finishes.
        /// </summary>
        public EquipmentDetailsScene(String txt, GenericDockItem item) : base(txt)
        {
            TechTree.ETech tech = item.GetTech();
            tags.Add("Cash: ");
            // For priced equipment, the cash value is taken from the first detail's name by
            // splitting on ':' and keeping the second piece. For example, "Cost: 500" gives "
            // 500". This needs the item's first detail to contain a colon.
            if (PersistentData.instance.TechTree.getBaseCost(tech) != 0)
            {
                List<GenericDockItem.Detail> details = new List<GenericDockItem.Detail>();
                item.GetDetails(details);
                values.Add(details[0].name.Split(':')[1]);
            }
            else//special case
            {
                String itemName = Universe.instance.getCurrentSpecialItem();
                values.Add(6.ToString() + " " + itemName + "s");
            }

            tags.Add("Tech level: ");
            int requiredTech = PersistentData.instance.TechTree.getRequiredTechLevel(tech);
            // A negative required level falls back to the tech level of the current system, so the
            // row shows that system's value instead of the raw number.
            if (requiredTech < 0)
            {
                requiredTech = Universe.instance.getCurrentSystemInCurrentCluster().tech;
            }
            values.Add(requiredTech.ToString());
            tags.Add("Classification: ");
            values.Add(PersistentData.instance.TechTree.getClassification(tech));
            tags.Add("Rarity: ");
            values.Add(Types.instance.getRarity(PersistentData.instance.TechTree.getTechRarity(tech)));
            tags.Add("Legality: ");
            // Every item shows "Legal" whatever its tech.
            values.Add("Legal");
        }

        /// <summary>
        /// Creates exactly one text panel per label, so the rows set up in the constructor decide
        /// how many panels exist.
        /// </summary>
        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            createTextPanels(tags.Count);
        }

        /// <summary>
        /// Draws each label and its matching value at the same row index, label first. base.Render
        /// runs after the rows are drawn.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            int count = 0;
            foreach (String s in tags)
            {
                drawText(device, count, s, true, true);
                drawText(device, count, values[count], false, true);
                count++;
            }
            base.Render(device);
        }
    };
}
