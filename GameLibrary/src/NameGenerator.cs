/*
 * Produces random fantasy names. GenerateFantasyName fills 3 to 6 slots with alternating consonant
 * and vowel sounds from weighted tables, adds a gender-specific finish and capitalizes the first
 * letter. GenerateProvinceName and GenerateKingdomName join a random first part to a random end
 * part. All three draw from one Random shared by the class, so successive calls continue one
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameLibrary
{
    public static class NameGenerator
    {
        private static readonly Random _r = new Random();
        /// <summary>
        /// Repeated entries weight the draw: "s" appears 8 times among the 60 entries, so it is
        /// picked with chance 8/60, while "j" has 1/60.
        /// </summary>
        static string[] common_consonant_sounds = { "b", "b", "b", "c", "c", "d", "d", "d", "d", "f", "f", "g", "g", "g", "h", "h", "j", "k", "k", "k", "l", "l", "l", "m",
       "m", "m", "n", "n", "n", "n", "p", "r", "r", "r", "r", "r", "r", "s", "s", "s", "s", "s", "s", "s", "s", "t", "t", "t", "t", "t", "t",
        "v", "z", "w", "ch", "th", "sh", "ch", "th", "sh" };
        /// <summary>
        /// Replaces a common consonant with chance 1/4 (Next(1, 5) yields 1 to 4), but never in the
        /// last loop slot and never for the extra consonant added to male names.
        /// </summary>
        static string[] uncommon_consonant_sounds = { "rh", "zh", "gr", "gl", "kr", "kl", "kh", "vr", "zr", "pr", "dr", "fr", "sr", "sl", "dl", "fl", "pl", "vl", "cr", "cl",
        "tr", "tl", "zl", "ll", "rr", "gh", "ck" };
        static string[] vowel_sounds = { "a", "a", "e", "e", "i", "i", "o", "u", "y" };
        static string[] name_endings_girl = { "ea", "ae", "enne", "ia", "elle", "ette", "anne", "ay", "ua", "ina", "inna", "ila", "ela", "ella", "ian", "ie" };
        /// <summary>
        /// Example for a female name of length 4: slot 0 draws "l"; slot 1 must be a vowel, say
        /// "i"; slot 2 draws "s"; slot 3 is in the last two slots with the counter at 0, so an
        /// ending such as "ella" is appended and the loop stops, giving "Lisella".
        /// </summary>
        public static string GenerateFantasyName(bool bIsFemale)
        {
            int nChosenSound;
            // Reset to 0 when a consonant is appended and incremented on each vowel, so it holds
            // the vowels since the last consonant; 0 means the name so far ends on a consonant.
            int nConsonantsInARow = 0;
            // True right after any consonant, common or uncommon. While it is true, a later slot
            // can only take a vowel or a female ending, so two consonant sounds never follow each
            // other inside the loop.
            bool bLastConsonantWasCommon = false;
            int nMaxNameLength;
            StringBuilder sbReturn = new StringBuilder();
            // Only vowels update this, so the repeat check looks back across consonants: after
            // "ta", the next vowel cannot be "a", so "Tata" is never produced.
            string sLastSound = "";

            //Max length of name
            nMaxNameLength = _r.Next(3, 7);

            //Make first name
            for (int i = 0; i < nMaxNameLength; i++)
            {
                //Do name endings
                if (i >= nMaxNameLength - 2 && nConsonantsInARow == 0 && bIsFemale)
                {
                    // Fires only for female names in the last two slots right after a consonant.
                    // Setting i to the length stops the loop after exactly one ending.
                    bLastConsonantWasCommon = false;
                    sbReturn.Append(name_endings_girl[_r.Next(0, name_endings_girl.Length)]);
                    i = nMaxNameLength;
                }
                // Consonant
                else if ((!bIsFemale && i == 0 && _r.Next(1, 5) != 4) || (!bLastConsonantWasCommon && (_r.Next(1, 3) == 1 || nConsonantsInARow == 2)))
                {
                    // A consonant comes either when a male name opens with one (chance 3/4) or
                    // after a vowel, with chance 1/2, forced after two vowels. Slot 0 of a male
                    // name is therefore a consonant with chance 3/4 + 1/4 × 1/2 = 7/8.
                    nConsonantsInARow = 0;
                    bLastConsonantWasCommon = true;
                    //Wiggle word
                    if (_r.Next(1, 5) == 1 && i < nMaxNameLength - 1)
                    {
                        sbReturn.Append(uncommon_consonant_sounds[_r.Next(0, uncommon_consonant_sounds.Length)]);
                    }
                    else
                    {
                        sbReturn.Append(common_consonant_sounds[_r.Next(0, common_consonant_sounds.Length)]);
                    }
                }
                // Vowel
                else
                {
                    bLastConsonantWasCommon = false;
                    nConsonantsInARow++;
                    //Don't want to start name with awkward vowel
                    if (i == 0)
                    {
                        // The first letter is never "y"; a, e and i then each come up with chance
                        // 2/8.
                        do
                        {
                            nChosenSound = _r.Next(0, vowel_sounds.Length);
                        } while (vowel_sounds[nChosenSound] == "y");
                    }
                    else
                    {
                        // A repeat of the previous vowel is redrawn unless that vowel was "e" or
                        // "o", so "ee" and "oo" can appear but "aa" cannot.
                        do
                        {
                            nChosenSound = _r.Next(0, vowel_sounds.Length);
                        } while (!(sLastSound == "e" || sLastSound == "o") && sLastSound == vowel_sounds[nChosenSound]);
                    }
                    sLastSound = vowel_sounds[nChosenSound];
                    sbReturn.Append(sLastSound);
                }
            }

            //End name endings on girl gender
            if (bIsFemale)
            {
                //End with vowel
                if (bLastConsonantWasCommon)
                {
                    // Only true when the loop's last sound was a consonant, so female names always
                    // finish on a vowel or an ending.
                    sbReturn.Append(name_endings_girl[_r.Next(0, name_endings_girl.Length)]);
                }
            }

            //End with consonent for boys, not for girls
            if (!bIsFemale && nConsonantsInARow != 0)
            {
                // A nonzero counter means the last sound was a vowel, so male names always finish
                // on a consonant, e.g. "Dae" becomes "Daen".
                sbReturn.Append(common_consonant_sounds[_r.Next(0, common_consonant_sounds.Length)]);
            }

            //Names are capital letters
            sbReturn[0] = char.ToUpper(sbReturn[0]);

            //Return complete name
            return sbReturn.ToString();
        }

        /// <summary>
        /// Rebuilds both lists on every call and joins one uniformly chosen first part (39 options)
        /// with one end part (30 options): 1170 possible names, e.g. "Storm" + "haven".
        /// </summary>
        public static string GenerateProvinceName()
        {
            List<string> l_gFirstParts = new List<string>();
            List<string> l_gEndParts = new List<string>();

            l_gFirstParts.Add("Corn");
            l_gFirstParts.Add("Burgle");
            l_gFirstParts.Add("Copper");
            l_gFirstParts.Add("Song");
            l_gFirstParts.Add("Castle");
            l_gFirstParts.Add("Merd"); //Iron merd, silver merd, etc
            l_gFirstParts.Add("Aldar");
            l_gFirstParts.Add("Forn");
            l_gFirstParts.Add("Garn");
            l_gFirstParts.Add("Jeb");
            l_gFirstParts.Add("Iron");
            l_gFirstParts.Add("Stone");
            l_gFirstParts.Add("Forest");
            l_gFirstParts.Add("Hills");
            l_gFirstParts.Add("Storm");
            l_gFirstParts.Add("High");
            l_gFirstParts.Add("Low");
            l_gFirstParts.Add("Pher");
            l_gFirstParts.Add("Cloak");
            l_gFirstParts.Add("Gray");
            l_gFirstParts.Add("Shadow");
            l_gFirstParts.Add("Fork");
            l_gFirstParts.Add("Cross");
            l_gFirstParts.Add("Farm");
            l_gFirstParts.Add("Delsh");
            l_gFirstParts.Add("Barrow");
            l_gFirstParts.Add("Red");
            l_gFirstParts.Add("Brick");
            l_gFirstParts.Add("Fog");
            l_gFirstParts.Add("Riven");
            l_gFirstParts.Add("Lake");
            l_gFirstParts.Add("Wild");
            l_gFirstParts.Add("Fair");
            l_gFirstParts.Add("Mourn");
            l_gFirstParts.Add("Huf");
            l_gFirstParts.Add("Hastur");
            l_gFirstParts.Add("Farth");
            l_gFirstParts.Add("Fox");
            l_gFirstParts.Add("Mont");

            l_gEndParts.Add("far");
            l_gEndParts.Add("dale");
            l_gEndParts.Add("del");
            l_gEndParts.Add("ton");
            l_gEndParts.Add("ington");
            l_gEndParts.Add("ing");
            l_gEndParts.Add("in");
            l_gEndParts.Add("ea");
            l_gEndParts.Add("aea");    //"Name/aea"
            l_gEndParts.Add("al");
            l_gEndParts.Add("wall");
            l_gEndParts.Add("fyst");   //"Name/fyst"
            l_gEndParts.Add("pyst");   //"Name/pyst"
            l_gEndParts.Add("father");
            l_gEndParts.Add("haven");
            l_gEndParts.Add("mist");
            l_gEndParts.Add("fall");
            l_gEndParts.Add("wood");
            l_gEndParts.Add("born");
            l_gEndParts.Add("rock");
            l_gEndParts.Add("spire");
            l_gEndParts.Add("run");
            l_gEndParts.Add("ford");
            l_gEndParts.Add("vale");
            l_gEndParts.Add("dawn");
            l_gEndParts.Add("hold");
            l_gEndParts.Add("hopper");
            l_gEndParts.Add("star");
            l_gEndParts.Add("mount");
            l_gEndParts.Add("home");

            string s_NameToReturn = l_gFirstParts[_r.Next(0, l_gFirstParts.Count)];
            s_NameToReturn = s_NameToReturn + l_gEndParts[_r.Next(0, l_gEndParts.Count)];

            return s_NameToReturn;
        }
        /// <summary>
        /// Same scheme with 18 first parts and 20 end parts, 360 combinations, joined with no
        /// separator, e.g. "North" + "land".
        /// </summary>
        public static string GenerateKingdomName()
        {
            List<string> l_gFirstParts = new List<string>();
            List<string> l_gEndParts = new List<string>();

            l_gFirstParts.Add("Al");
            l_gFirstParts.Add("Ard");
            l_gFirstParts.Add("Bel");
            l_gFirstParts.Add("Bax");
            l_gFirstParts.Add("Durm");
            l_gFirstParts.Add("Gad");
            l_gFirstParts.Add("Hal");
            l_gFirstParts.Add("Meld");
            l_gFirstParts.Add("Harring");
            l_gFirstParts.Add("And");
            l_gFirstParts.Add("Spar");
            l_gFirstParts.Add("North");
            l_gFirstParts.Add("Dran");
            l_gFirstParts.Add("Ob");
            l_gFirstParts.Add("Crast");
            l_gFirstParts.Add("Morg");
            l_gFirstParts.Add("Zam");
            l_gFirstParts.Add("Wyst");
            l_gEndParts.Add("shea");
            l_gEndParts.Add("ridor");
            l_gEndParts.Add("dorn");
            l_gEndParts.Add("non");
            l_gEndParts.Add("or");
            l_gEndParts.Add("lor");
            l_gEndParts.Add("eld");
            l_gEndParts.Add("ild");
            l_gEndParts.Add("phor");
            l_gEndParts.Add("phel");
            l_gEndParts.Add("phia");
            l_gEndParts.Add("gria");
            l_gEndParts.Add("mir");
            l_gEndParts.Add("ia");
            l_gEndParts.Add("ria");
            l_gEndParts.Add("land");
            l_gEndParts.Add("sheld");
            l_gEndParts.Add("dor");
            l_gEndParts.Add("dom");
            l_gEndParts.Add("om");

            string s_NameToReturn = l_gFirstParts[_r.Next(0, l_gFirstParts.Count)];
            s_NameToReturn = s_NameToReturn + l_gEndParts[_r.Next(0, l_gEndParts.Count)];

            return s_NameToReturn;
        }
    }
}
