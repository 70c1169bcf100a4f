/*
 * Shows one gameplay hint at a time in a message box whose Yes button reads Next and No button
 * reads Exit. getText rebuilds the full list of hints from PersistentData, Universe and the open
 * scenes on every call. It then returns the entry at a static index and advances that index, so
 * each Next press shows the following hint. The static instance is set in Init and cleared in
 * Deinit, and the static hint field, set through Hint, persists between boxes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class HintScene : YesNoMessageBoxScene
    {
        public enum EHint
        {
            ENone,
            EWarped,
        }
        public static HintScene instance;
        /// <summary>
        /// index and hint are static, so the position in the hint cycle carries over from one
        /// HintScene to the next.
        /// </summary>
        static int index = 0;
        static EHint hint;

        static List<string> hints;

        public HintScene(string txt)
            : base(txt)
        {

        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            instance = this;
        }

        public override void Deinit()
        {
            base.Deinit();
            instance = null;
        }

        public static EHint Hint { set { hint = value; } }

        protected override string yesText
        {
            get { return "Next"; }
        }

        protected override string noText
        {
            get { return "Exit"; }
        }

        /// <summary>
        /// Keeps the base Yes result and sound, then swaps in the next hint and rebuilds the text
        /// segments; it returns false where the base returns true.
        /// </summary>
        protected override bool okButtonPressed()
        {
            base.okButtonPressed();
            allText = getText();            
            createTextSegments();
            return false;
        }

        public static string getText()
        {
            // The list is rebuilt on every call because the game state behind each hint can change
            // between presses.
            hints = new List<string>();

            // During an ambush only the warp-damper hint is listed, so every Next press shows that
            // same hint.
            if (PersistentData.instance.Ambush)
                hints.Add("Destoy all the warp dampers, they show as red dots on your radar.");
            else
            {
                // A negative ClusterPortalLocation skips the portal hint; otherwise the value is
                // compared with CurrentSystem and also used as an index into CurrentSystems.
                if (PersistentData.instance.ClusterPortalLocation >= 0)
                {
                    if (PersistentData.instance.CurrentSystem == PersistentData.instance.ClusterPortalLocation)
                        hints.Add("Navigate through the Rift Portal to continue your journey. This shows as an orange blip on your radar.");
                    else
                        hints.Add("Return to "+Universe.instance.CurrentSystems[PersistentData.instance.ClusterPortalLocation].name+", then navigate the Rift Portal to continue your journey.");
                }
                
                // The warped hints come next. First comes the objective scene's own hint, if that
                // scene is open and provides one. Then comes the dock-finding hint, whose thrust
                // sentence is dropped when fuel is zero or below.
                if (hint == EHint.EWarped)
                {
                    string obj = null;
                    if (SystemObjectiveScene.instance != null)
                        obj = SystemObjectiveScene.instance.Hint;
                    if (obj != null)
                        hints.Add(obj);

                    hints.Add("Locate the Dock at this planet. It is represented as a white triangle on your radar, head directly towards the planet until found. " + (PersistentData.instance.FuelPercentage > 0 ? "Use your ship's thrust (Right Shoulder Button) to get there faster!\n\n" : "\n\n")
                        + "The Dock entrance is always facing towards the planet.\n\nCalneVo hint:\nAn easy docking method is to line up the Dock with the nearby Planet, fly past it, then do a 180. You should be lined up with the Dock's port."); 
                }

                // An open DockedScene means the player is docked, so dock hints replace the
                // in-space ones.
                if (DockedScene.instance != null)
                {
                    hints.Add("Trade Goods or obtain Objectives to get cash. Buy Equipment to improve your ship, or visit the Canteen to get useful information from the locals.");
                    hints.Add("Once you're ready to leave this Dock, select the 'Launch' option from the Dock menu.");
                }
                else
                {
                    Universe.Galaxy currentSystem = Universe.instance.getCurrentSystemInCurrentCluster();

                    if (currentSystem.status == Types.EStatus.EAlienAttack || currentSystem.status == Types.EStatus.EPirateAttack)
                        hints.Add("Destroy the attacking forces, they show as red blips on your radar.");

                    if (PersistentData.instance.FuelPercentage < 0.01)
                        hints.Add("Hook up with the local Dock to replenish your fuel, this appears as a white triangle on your radar.");

                    if (PersistentData.instance.SelectSystem != PersistentData.instance.CurrentSystem)
                        hints.Add("Find the generated warp Portal, it will appear as a green blip on your radars. Once located, maneuver along it's length to initiate the warp.");

                    if (PersistentData.instance.Objectives.Count == 0)
                        hints.Add("Continue exploring by travelling to nearby planets. Enter the Map View (press Start button), and choose a planet by moving the light blue cursor to a neighbouring planet and generate a warp Portal by pressing the A button.");
                    else
                    {
                        string objectiveHint = "Complete your obtained objectives! To access their details, select the objective panels on the right hand side of the screen using the D-Pad, and press the X button.";
                        // Only the first objective that is one of the four combat types or an
                        // escort adds a radar line, and the loop stops there; objectives of other
                        // types are passed over.
                        foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
                        {
                            if (item is LocalObjectives.PurchasedBounty || item is LocalObjectives.PurchasedAlienSystemSaviour || item is LocalObjectives.PurchasedInfiltrate || item is LocalObjectives.PurchasedPirateSystemSaviour)
                            {
                                objectiveHint += "\nYour target shows up as a red blip on your radars.";
                                break;
                            }
                            if (item is LocalObjectives.PurchasedEscort)
                            {
                                objectiveHint += "\nYour escort shows up as a yellow blip on your radars.";
                                break;
                            }
                        }
                        hints.Add(objectiveHint);
                    }
                }

                // The special-item hint is added on both branches, so outside an ambush the list
                // always has at least one entry; with the single ambush entry, the modulo below
                // never divides by zero.
                string specialItemName = Universe.instance.getCurrentSpecialItem();
                if (PersistentData.instance.SpecialItems.Available.Count > 0)
                    hints.Add("Find and Collect the " + specialItemName + "s and get to the Final Rift!");
                else
                    hints.Add("Locate the planet within this galaxy with the highest Tech level, travel to it, then trade your " + specialItemName + "s for the Rift Portal equipment, found in the Equipment section of the docking menu.");
            }

            // The modulo keeps index in range even when the list is shorter than on the last call;
            // for example, index 5 with 3 hints shows hints[2] and leaves index at 3, which wraps
            // to 0 on the next call.
            index = index % hints.Count;
            string ret = hints[index];
            index++;

            return ret;
        }
    }
}
