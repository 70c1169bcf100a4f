/*
 * Holds the firing and display properties of a weapon and a set of shared presets. The static Init
 * must run before any preset is read, since each starts null. It builds each preset from the field
 * defaults, changing only what differs. GetDetails turns a template into stat rows by appending a
 * label, a rating word and, for all but legality, a bar fraction to three parallel lists.
 */
using System;
using System.Collections.Generic;

namespace SpaceShooter
{
    [Serializable]
    public class WeaponTemplate
    {
        // Resource strings
        public string firingSound = String.Empty;
        public string texture = String.Empty;

        // Performance values
        public int damage = 10;
        /// <summary>
        /// Shots available before a recharge; 0 means unlimited, shown as "Infinite".
        /// </summary>
        public int maxShots = 0;
        /// <summary>
        /// Delay between shots; smaller is faster.
        /// </summary>
        public float shotTimeout = 0.25f;
        /// <summary>
        /// Wait before shots refill; 0 is shown as "Zero".
        /// </summary>
        public float rechargeTimeout = 0;

        /// <summary>
        /// Reported through Types.instance.getLegality in GetDetails.
        /// </summary>
        public bool legal = true;

        // Performance-based terms
        public int rating = 0;

        /// <summary>
        /// Each preset is one shared instance, so changing a field on it affects every reference to
        /// it; as static fields they are not part of a serialized template.
        /// </summary>
        public static WeaponTemplate NeedleLaserTemplate;
        public static WeaponTemplate MilitaryLaserTemplate;
        public static WeaponTemplate PirateLaserTemplate;
        public static WeaponTemplate StilettoLaserTemplate;

        public static WeaponTemplate SnareLaserTemplate;
        public static WeaponTemplate ScimitarLaserTemplate;
        public static WeaponTemplate SabreLaserTemplate;

        public static WeaponTemplate BladeLaserTemplate;

        public static WeaponTemplate AlienLaserTemplate;

        public static WeaponTemplate MaceLaserTemplate;
        public static WeaponTemplate HammerLaserTemplate;

        public static WeaponTemplate AntiMissileLaserTemplate;
        public static WeaponTemplate AntiMineLaserTemplate;

        public static WeaponTemplate HomingMissileLauncherTemplate;
        public static WeaponTemplate HomingAlienMissileLauncherTemplate;
        public static WeaponTemplate AlienMissileLauncherTemplate;
        public static WeaponTemplate MilitaryCapitalShipMissileLauncherTemplate;

        public static WeaponTemplate ShipLauncherTemplate;
        public static WeaponTemplate MineLayerTemplate;
        public static WeaponTemplate AntiCapitalTemplate;

        public static void Init()
        {
            // Needle, Military and Pirate lasers share every performance value and differ only in
            // sound and texture.
            NeedleLaserTemplate = new WeaponTemplate();
            NeedleLaserTemplate.shotTimeout = .4f;
            NeedleLaserTemplate.firingSound = "ui43";
            NeedleLaserTemplate.texture = "laserred";
            NeedleLaserTemplate.rating = 10;

            MilitaryLaserTemplate = new WeaponTemplate();
            MilitaryLaserTemplate.shotTimeout = .4f;
            MilitaryLaserTemplate.firingSound = "ui44";
            MilitaryLaserTemplate.texture = "laserblue";
            MilitaryLaserTemplate.rating = 10;

            PirateLaserTemplate = new WeaponTemplate();
            PirateLaserTemplate.shotTimeout = .4f;
            PirateLaserTemplate.firingSound = "ui42";
            PirateLaserTemplate.texture = "laserorange";
            PirateLaserTemplate.rating = 10;

            StilettoLaserTemplate = new WeaponTemplate();
            StilettoLaserTemplate.shotTimeout = .3f;
            StilettoLaserTemplate.firingSound = "ui40";
            StilettoLaserTemplate.texture = "laserorange";
            StilettoLaserTemplate.rating = 12;

            // Snare, Scimitar and Sabre form a burst line, gaining shots per charge and rating at
            // each step.
            SnareLaserTemplate = new WeaponTemplate();
            SnareLaserTemplate.maxShots = 4;
            SnareLaserTemplate.shotTimeout = 0.2f;
            SnareLaserTemplate.rechargeTimeout = 0.5f;
            SnareLaserTemplate.firingSound = "ui25";
            SnareLaserTemplate.texture = "laserblue";
            SnareLaserTemplate.rating = 14;

            ScimitarLaserTemplate = new WeaponTemplate();
            ScimitarLaserTemplate.maxShots = 6;
            ScimitarLaserTemplate.shotTimeout = 0.2f;
            ScimitarLaserTemplate.rechargeTimeout = 0.5f;
            ScimitarLaserTemplate.firingSound = "ui23";
            ScimitarLaserTemplate.texture = "lasergreen";
            ScimitarLaserTemplate.rating = 16;

            SabreLaserTemplate = new WeaponTemplate();
            SabreLaserTemplate.maxShots = 8;
            SabreLaserTemplate.shotTimeout = 0.175f;
            SabreLaserTemplate.rechargeTimeout = 0.4f;
            SabreLaserTemplate.firingSound = "ui45";
            SabreLaserTemplate.texture = "lasergreen";
            SabreLaserTemplate.rating = 18;

            BladeLaserTemplate = new WeaponTemplate();
            BladeLaserTemplate.shotTimeout = 0.125f;
            BladeLaserTemplate.firingSound = "ui24";
            BladeLaserTemplate.texture = "lasergold";
            BladeLaserTemplate.legal = false;
            BladeLaserTemplate.rating = 20;

            // No firing sound or rating is set, so these stay empty and 0.
            AlienLaserTemplate = new WeaponTemplate();
            AlienLaserTemplate.shotTimeout = 1.2f;
            AlienLaserTemplate.texture = "lasergreen";

            MaceLaserTemplate = new WeaponTemplate();
            MaceLaserTemplate.shotTimeout = 1.5f;
            MaceLaserTemplate.damage = 30;
            MaceLaserTemplate.firingSound = "ui22";
            MaceLaserTemplate.texture = "laserpurple";
            MaceLaserTemplate.rating = 14;

            HammerLaserTemplate = new WeaponTemplate();
            HammerLaserTemplate.shotTimeout = 1.75f;
            HammerLaserTemplate.damage = 45;
            HammerLaserTemplate.firingSound = "ui33";
            HammerLaserTemplate.texture = "laserpink";
            HammerLaserTemplate.legal = false;
            HammerLaserTemplate.rating = 16;

            // Uses the default performance values: damage 10, a 0.25 shot delay and unlimited
            // shots.
            AntiMissileLaserTemplate = new WeaponTemplate();
            AntiMissileLaserTemplate.firingSound = "ui24";
            AntiMissileLaserTemplate.texture = "lasergreen";

            AntiMineLaserTemplate = new WeaponTemplate();
            AntiMineLaserTemplate.shotTimeout = 0.8f;
            AntiMineLaserTemplate.firingSound = "ui27";
            AntiMineLaserTemplate.texture = "lasergreen";

            // The missile launchers set no texture, so it stays empty.
            HomingMissileLauncherTemplate = new WeaponTemplate();
            HomingMissileLauncherTemplate.maxShots = 5;
            HomingMissileLauncherTemplate.shotTimeout = 0.4f;
            HomingMissileLauncherTemplate.rechargeTimeout = 1.1f;
            HomingMissileLauncherTemplate.firingSound = "ui19";
            HomingMissileLauncherTemplate.rating = 16;

            HomingAlienMissileLauncherTemplate = new WeaponTemplate();
            HomingAlienMissileLauncherTemplate.maxShots = 5;
            HomingAlienMissileLauncherTemplate.shotTimeout = 0.2f;
            HomingAlienMissileLauncherTemplate.rechargeTimeout = 1.5f;
            HomingAlienMissileLauncherTemplate.firingSound = "ui34";

            AlienMissileLauncherTemplate = new WeaponTemplate();
            AlienMissileLauncherTemplate.maxShots = 5;
            AlienMissileLauncherTemplate.shotTimeout = 0.25f;
            AlienMissileLauncherTemplate.rechargeTimeout = 1.5f;

            MilitaryCapitalShipMissileLauncherTemplate = new WeaponTemplate();
            MilitaryCapitalShipMissileLauncherTemplate.maxShots = 10;
            MilitaryCapitalShipMissileLauncherTemplate.shotTimeout = 0.2f;
            MilitaryCapitalShipMissileLauncherTemplate.rechargeTimeout = 1.75f;

            // A single shot with no shot delay, then a recharge of 4.
            ShipLauncherTemplate = new WeaponTemplate();
            ShipLauncherTemplate.maxShots = 1;
            ShipLauncherTemplate.shotTimeout = 0;
            ShipLauncherTemplate.rechargeTimeout = 4;

            // Only the shot delay differs from the defaults.
            MineLayerTemplate = new WeaponTemplate();
            MineLayerTemplate.shotTimeout = 1;

            AntiCapitalTemplate = new WeaponTemplate();
            AntiCapitalTemplate.maxShots = 1;
            AntiCapitalTemplate.shotTimeout = 3;
            AntiCapitalTemplate.damage = 1;
            AntiCapitalTemplate.firingSound = "ui46";
        }

        /// <summary>
        /// Appends six tags and six values but only five percentages, since legality has no bar;
        /// the lists must be non-null.
        /// </summary>
        public void GetDetails(List<string> tags, List<string> values, List<float> percentages)
        {
            tags.Add("Damage: ");
            // Example: the default 10 gives "Low" and 0.2, Mace's 30 gives "High" and 0.6, and
            // Hammer's 45 gives 0.9; damage above 50 gives a fraction above 1.
            if (damage >= 30)
                values.Add("High");
            else if (damage >= 20)
                values.Add("Medium");
            else
                values.Add("Low");
            percentages.Add(damage/50f);

            tags.Add("Firing Rate: ");
            // Example: Needle's 0.4 gives "Medium" and 0.8, Blade's 0.125 gives "Fast" and 0.9375,
            // and Hammer's 1.75 gives "Slow" and 0.125.
            if(shotTimeout>=1)
                values.Add("Slow");
            else if (shotTimeout >=.3f)
                values.Add("Medium");
            else
                values.Add("Fast");
            percentages.Add(1 - shotTimeout/2f);

            tags.Add("Recharge Speed: ");
            // Example: Snare's 0.5 gives "Slow" and 0.75, and Sabre's 0.4 gives "Medium" and 0.8;
            // ShipLauncher's 4 gives -1, as the fraction is not clamped.
            if (rechargeTimeout == 0)
                values.Add("Zero");
            else if (rechargeTimeout >= 0.5f)
                values.Add("Slow");
            else if (rechargeTimeout >= 0.2f)
                values.Add("Medium");
            else
                values.Add("Fast");
            percentages.Add( 1 - rechargeTimeout / 2f);

            tags.Add("Shots per charge: ");
            // Unlimited shots fill the bar; otherwise ten shots do, so Snare's 4 gives 0.4.
            if (maxShots == 0)
            {
                values.Add("Infinite");
                percentages.Add(1);
            }
            else
            {
                values.Add(maxShots.ToString());
                percentages.Add(maxShots/10f);
            }

            tags.Add("Rating: ");
            values.Add(rating.ToString());
            // A rating of 20, Blade's, fills the bar; the common 10 gives 0.5.
            percentages.Add(rating/20f);

            tags.Add("Legality: ");
            values.Add(Types.instance.getLegality(legal));
        }
    }
}
