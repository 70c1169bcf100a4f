/*
 * Builds random planet-style names from consonant–vowel–consonant syllables and picks the English
 * article that goes before a name. The shared instance's constructor fills the letter tables and
 * the syllable list once. GetName then joins one or two random syllables, sometimes with a soft
 * letter between them, and capitalises the result.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
    class Names
    {
       static public Names instance = new Names();

        /// <summary>
        /// Filled in the constructor with the 21 non-vowel letters, from 'b' to 'z' in order.
        /// </summary>
        private string[] vowels = new string[5];
        private string[] consonants = new string[21];
        private List<string> subWords = new List<string>();
        /// <summary>
        /// Soft letters are the five vowels plus 's', so this list always holds six entries.
        /// </summary>
        private List<string> softs = new List<string>();

        public Names()
        {
            vowels[0] = "a";
            vowels[1] = "e";
            vowels[2] = "i";
            vowels[3] = "o";
            vowels[4] = "u";
            int count = 0;
            // Walks 'a' to 'z' (26 letters); the 21 that are not vowels fill consonants exactly,
            // so count ends at 21.
            for (int i = 0; i <= 'z' - 'a'; i++)
            {
                char b = 'a';
                b = (char)(b + (char)i);
                char[] ar = { b };
                if (!isVowel(b))
                {
                    consonants[count++] = new string(ar);
                }
                if (isSoft(b))
                {
                    softs.Add(new string(ar));
                }
            }

            for (int c = 0; c < 21; c++)
            {
                for (int f = 0; f < 5; f++)
                {
                    for (int g = 0; g < 21; g++)
                    {
                        // Syllables may not start with 'x' or 'q', leaving 19*5*21 = 1995 entries
                        // in subWords; 'x' and 'q' can still end a syllable, e.g. "bax".
                        if (!badStartingLetter(consonants[c][0]))
                        {
                            string word = consonants[c] + vowels[f] + consonants[g];
                            subWords.Add(word);
                        }
                      }
                }
            }
        }

        // a planet name: one or two syllables, sometimes ending on a soft letter
        public string GetName(Random rand)
        {
            string name = subWords[rand.Next(subWords.Count)];
            if (rand.Next(2) == 0)
            {
                name += softs[rand.Next(softs.Count)];
            }
            if (rand.Next(2) == 0)
            {
                name += subWords[rand.Next(subWords.Count)];
            }
            // Only the first letter is capitalised: "bad" + "e" + "tom" becomes "Badetom".
            return Char.ToUpper(name[0]) + name.Substring(1);
        }

        private bool badStartingLetter(char c)
        {
            return c=='x' || c=='q';
        }

        public string GetSingular(string name)
        {
            // The check lowercases the first letter, so a capitalised name from GetName works:
            // "Obat" gives "An", "Badetom" gives "A".
            if (isVowel(Char.ToLower(name[0])))
            {
                return "An";
            }

            return "A";
        }

        private bool isVowel(char c)
        {
            return (c == 'a' || c == 'e' || c == 'i' || c == 'o' || c == 'u');
        }

        private bool isSoft(char c)
        {
            return isVowel(c) || c == 's';
        }
    }
}
