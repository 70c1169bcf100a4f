/*
 * Tracks the player's experience and level, and turns the running experience total into level-ups.
 * The constructor builds a table of total-experience thresholds. AddExperience adds points, climbs
 * as many levels as the new total allows, and can post a HUD message. Only SavableExperience holds
 * the state that changes.
 */
using System;
using System.Collections.Generic;

namespace SpaceShooter
{
    // the saveable portion of the experience data
    [Serializable]
    public class SavableExperience
    {
        public int currentExperience;
        public int currentLevel = 1;
    }

    // experience controller
    [Serializable]
    public class Experience
    {
        private List<int> levels;
        private int maxLevels = 20;

        public SavableExperience saveData = new SavableExperience();

        /// <summary>
        /// Each threshold is 1.6 times the one before, truncated to an int: 100, 160, 256, 409 and
        /// so on, for 20 entries. Each one is compared against the running total, not against
        /// experience gained within the level.
        /// </summary>
        public Experience()
        {
            levels = new List<int>(maxLevels);

            float level = 100.0f;
            for (int i = 0; i < maxLevels; i++)
            {
                levels.Add((int)level);
                level *= 1.6f;
            }
        }

        public int CurrentLevel
        {
            get { return saveData.currentLevel; }
        }

        // add the experience to the current level, show text if desired
        public void AddExperience(int exp, bool showText)
        {
            if (exp > 0)
            {
                saveData.currentExperience += exp;

                if (showText)
                {
                    HUDTextScene.instance.addInfoText(exp.ToString() + " experience awarded!", 4.0f, PersistentData.instance.UIColor);
                }

                bool gainedLevel = false;
                bool again;

                // The loop repeats so that one large award can pass several thresholds. For
                // example, 300 points at level 1 passes 100, 160 and 256 and ends at level 4.
                // Level 20 stops the loop.
                do
                {
                    again = false;
                    int lvl = levels[saveData.currentLevel - 1];
                    if (saveData.currentLevel < maxLevels && saveData.currentExperience >= lvl)
                    {
                        saveData.currentLevel++;
                        gainedLevel = true;
                        again = true;
                    }
                }
                while (again) ;

                if (showText)
                {
                    if (gainedLevel)
                    {
                        HUDTextScene.instance.addInfoText("Leveled up to level " + saveData.currentLevel + "!", 4.0f, PersistentData.instance.UIColor);
                    }
                    else
                    {
                        // Progress is measured from the previous threshold to the next one. For
                        // example, at level 2 with 130 points: (130 - 100) / (160 - 100) = 50%.
                        int previous = saveData.currentLevel > 1 ? levels[saveData.currentLevel - 2] : 0;
                        float ratio = saveData.currentExperience - previous;
                        ratio /= levels[saveData.currentLevel-1] - previous;
                        ratio *= 100.0f;

                        int perc = (int)ratio;

                        String s = perc.ToString() + "% through level " + saveData.currentLevel + ".";

                        HUDTextScene.instance.addInfoText(s, 4.0f, PersistentData.instance.UIColor);
                    }
                }
            }
        }
    }
}
