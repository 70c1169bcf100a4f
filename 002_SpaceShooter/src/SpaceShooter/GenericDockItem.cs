/*
 * Common base for items offered at a dock, such as weapons, upgrades, objectives and gossip.
 * Subclasses override the virtual queries to report their kind, whether they can be bought or
 * sold, and which template backs them. By default an item is neither purchasable nor sellable, has
 * no ID and has no template. The protected add...Detail helpers append requirement lines to a
 * details list, each ticked or crossed by comparing against the player's persistent data, so
 * GetDetails overrides can build a checklist of what the player meets.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    [System.Serializable]
    public class GenericDockItem
    {
        #region details
        /// <summary>
        /// One requirement line shown for an item, made of a text and an icon. SetIcon maps met to
        /// success and unmet to failure, while new details start with the info icon.
        /// </summary>
        public class Detail
        {
            public enum EIcon
            {
                ENone,
                ESuccess,
                EFailure,
                EInfo,
            };
            public string name = string.Empty;
            public EIcon icon = EIcon.EInfo;
            public void SetIcon(bool b)
            {
                if (b)
                {
                    icon = EIcon.ESuccess;
                }
                else
                {
                    icon = EIcon.EFailure;
                }
            }
        };
        #endregion details
        #region types
        public enum EDockItemType
        {
            EWeaponOne,
            EWeaponTwo,
            EWeaponThree,
            EGossip,
            EBounty,
            EEscortObjective,
            EShieldUpgrade,
            EThrustUpgrade,
            EFuelTankUpgrade,
            EPortalDriveUpgrade,
            EAimingComputer,
            ECollectShip,
        };
        #endregion types
        #region members
		public string label;
        public string description;
        public string icon;
        #endregion members
        /// <summary>
        /// Copies label, description and both help message selections from another item; converted
        /// gossip items use this to carry shared text across.
        /// </summary>
        public void copy(GenericDockItem from)
        {
            label = from.label;
            description = from.description;
            helpMessage = from.helpMessage;
            detailsMessage = from.detailsMessage;
        }
        public virtual bool Is(EDockItemType type)
        {
            return false;
        }
        public virtual string Description
        {
            get { return description; }
        }
        public virtual void GetDetails(List<Detail> details)
        {
        }
        protected void addTraderCredDetail(List<Detail> details, int traderCredibilityRequired)
        {
            // A requirement of zero or less adds no line. Otherwise the line is ticked when the
            // player's trader credibility is at least the requirement, e.g. 5 required with 5 held
            // succeeds.
            if (traderCredibilityRequired > 0)
            {
                Detail detail = new Detail();
                detail.name = "Trader Cred: " + traderCredibilityRequired.ToString();
                detail.SetIcon(PersistentData.instance.TraderCredibility >= traderCredibilityRequired);
                details.Add(detail);
            }
        }
        protected void addCombatCredDetail(List<Detail> details, int combatCredibilityRequired)
        {
            // Same rule as the trader line, checked against combat credibility.
            if (combatCredibilityRequired > 0)
            {
                Detail detail = new Detail();
                detail.name = "Combat Cred: " + combatCredibilityRequired.ToString();
                detail.SetIcon(PersistentData.instance.CombatCredibility >= combatCredibilityRequired);
                details.Add(detail);
            }
        }
        protected void addHoldSpaceDetail(List<Detail> details, Types.EHoldType type)
        {
            // ENone means no cargo space is needed, so no line is added. Otherwise the tick comes
            // from whether the player's hold can contain that type.
            if (type != Types.EHoldType.ENone)
            {
                Detail detail = new Detail();
                detail.name = "Cargo space";
                detail.SetIcon(PersistentData.instance.Hold.CanContain(type));
                details.Add(detail);
            }
        }
        public virtual string AdditionalText
        {
            get { return string.Empty; }
        }
        public virtual string FailureText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Both help message fields hold EMaxHelpStrings until they are assigned.
        /// </summary>
        private Help.EType helpMessage = Help.EType.EMaxHelpStrings;
        public string Label
        {
            get
            {
                return label;
            }
        }
        public Help.EType HelpMessage
        {
            get
            {
                return helpMessage;
            }
            set
            {
                helpMessage = value;
            }
        }

        private Help.EType detailsMessage = Help.EType.EMaxHelpStrings;
        public Help.EType DetailsMessage
        {
            get
            {
                return detailsMessage;
            }
            set
            {
                detailsMessage = value;
            }
        }

        /// <summary>
        /// By default an item is not purchasable, has no extra purchase check, and purchase only
        /// plays a sound. Items that can be bought override these and call base for the sound.
        /// </summary>
        public virtual bool purchasable()
        {
            return false;
        }
        public virtual bool canPurchase()
        {
            return true;
        }
        public virtual void purchase()
        {
            Audio.instance.Play("ui12");
        }

        /// <summary>
        /// Selling mirrors purchasing: allowedToSell and canSell default to true, sellable defaults
        /// to false, and sell only plays its sound.
        /// </summary>
        public virtual bool allowedToSell()
        {
            return true;
        }
        public virtual bool sellable()
        {
            return false;
        }
        public virtual bool canSell()
        {
            return true;
        }
        public virtual void sell()
        {
            Audio.instance.Play("ui04");
        }

        public virtual void cancel()
        {
            Audio.instance.Play("ui12");
        }

        /// <summary>
        /// Identity and template accessors return -1, null or ENone unless a subclass overrides the
        /// one matching what it holds.
        /// </summary>
        public virtual int GetID()
        {
            return -1;
        }
        public virtual BountyTemplate GetBountyTemplate()
        {
            return null;
        }
        public virtual InfiltrationTemplate GetInfiltrationTemplate()
        {
            return null;
        }
        public virtual WeaponTemplate GetWeaponTemplate()
        {
            return null;
        }
        public virtual CargoTemplate GetCargoTemplate()
        {
            return null;
        }
        public virtual GoodsTemplate GetGoodsTemplate()
        {
            return null;
        }
        public virtual CollectShipTemplate GetCollectShipTemplate()
        {
            return null;
        }
        public virtual EscortTemplate GetEscortTemplate()
        {
            return null;
        }
        public virtual TechTree.ETech GetTech()
        {
            return TechTree.ETech.ENone;
        }
    }
}
