/*
 * Handles a dragon's death: it announces the kill in a message box and records it, with the
 * credibility and a trader token, in the persistent data.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.GamerServices;

namespace SpaceShooter
{
    class DragonDeathModule : DeathModule
    {        
        public DragonDeathModule(ModuleObject obj) : base(obj)
        {
        }

        public override void Dead(int source)
        {
            base.Dead(source);

            // The current cluster's index picks both the dragon's name and its reward: index 3
            // gives 20 + 3 * 4 = 32 combat credibility.
            int colourForName = Universe.instance.getCurrentCluster().Index;
            int combatCred = 20 + colourForName*4;
            string name = Types.instance.getDragonName(colourForName);

            string msg = "Dragon Killed!\n";
            // The wording credits the player only when the killer id is the main ship's.
            if (source == MainShip.instance.Id)
            {                
                msg += "Congratulations! You executed the " + name + "! This galaxy will no longer cower under the oppressive Dragon Warlords!";
            }
            else
            {
                msg += "The " + name + " has been executed! This galaxy will no longer cower under the oppressive Dragon Warlords!";
            }
            Scene.AddScene(new DragonMessageBoxScene(msg, colourForName, combatCred), Device.instance.GraphicsDevice);

            PersistentData.instance.DragonsKilled[colourForName] = true;

            // -1 clears the dragon's location now that it is dead.
            PersistentData.instance.DragonLocation = -1;

            PersistentData.instance.CombatCredibility += combatCred;
            PersistentData.instance.TraderTokens += 1;
            PersistentData.instance.StatsChanged = true;
        }
    }
}
