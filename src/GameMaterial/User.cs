/*
 * User account record plus static helpers that validate names and remember the logged-in user. A
 * static constructor fills the blocked-fragment list once. IsTextFriendly checks candidate text
 * against a character pattern and that list, and SaveLastKnownLogin writes the current
 * LoggedInUser's name and password to game settings.
 */
using Doodle_Defense.GameMaterial.Screens;
using GameMaterial.Screens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Doodle_Defense.GameMaterial
{
    public class User
    {
        public int ID;
        public string DeviceID;
        public string UserName;
        public string Password;
        public string Email;
        public DateTime CreationDate;
        public DateTime LastLoggedIn;

        public const int MIN_USER_LENGTH = 4;
        public const int MAX_USER_LENGTH = 16;

        /// <summary>
        /// Lower-case fragments that are matched anywhere in the lowered text, not as whole words.
        /// The duplicate entries only cause repeated checks.
        /// </summary>
        static List<string> Profanity;

        static User()
        {
            Profanity = new List<string>();
            Profanity.Add("fuck");//evil evil
            Profanity.Add("shit");
            Profanity.Add("damn");
            Profanity.Add("bitch");
            Profanity.Add("crap");
            Profanity.Add("dick");
            Profanity.Add("pussy");
            Profanity.Add("asshole");
            Profanity.Add("faggot");
            Profanity.Add("bastard");
            Profanity.Add("slut");
            Profanity.Add("douche");
            Profanity.Add("bastard");
            Profanity.Add("crap");
            Profanity.Add("jiz");
            Profanity.Add("cock");
            Profanity.Add("clit");
            Profanity.Add("labia");
            Profanity.Add("cunt");
            Profanity.Add("homosexual");
            Profanity.Add("sexual");
            Profanity.Add("idiot");
            Profanity.Add("stupid");
            Profanity.Add("jackass");
            
            Profanity.Add("porn");
            Profanity.Add("retard");
            Profanity.Add("stripper");
            Profanity.Add("wanker");

            //domain check
            Profanity.Add("www");
            Profanity.Add("http");
            // The spaces on both sides mean only a standalone "dot" word is caught.
            Profanity.Add(" dot ");//evil evil
        
            LoggedInUser = null;
        }

        public static User LoggedInUser;

        public static bool IsTextFriendly(string text, out string outMessage)
        {
            outMessage = string.Empty;
            bool friendly = false;

            // Accepts only ASCII letters, digits, underscore and space, with at least one
            // character. Any other character fails here, before the fragment check. Null text
            // makes Regex.IsMatch throw.
            if (Regex.IsMatch(text, "^[a-zA-Z0-9_ ]+$"))
            {
                string checkText = text.ToLower();
                bool hasNoProfanity = true;
                foreach (string word in Profanity)
                {
                    // This is a substring match, so "Scrapper" is rejected because its lowered
                    // form contains "crap". The message names the first listed fragment that is
                    // found.
                    if (checkText.Contains(word))
                    {
                        outMessage = "Word contains a fragment that is not allowed: " + word;
                        hasNoProfanity = false;
                        break;
                    }
                }

                if (hasNoProfanity)
                {
                    friendly = true;
                }
            }
            else
            {
                outMessage = "Name must contain A-Z and 0-9 only. Sorry!";
            }

            return friendly;
        }

        public static bool SaveLastKnownLogin()
        {
            bool success = false;

            // Returns false and writes nothing when no user is logged in.
            if(User.LoggedInUser != null)
            {
                Graphics.Settings.GameSettings.SetLastKnownUser(User.LoggedInUser.UserName, User.LoggedInUser.Password, true);
                success = true;
            }

            return success;
        }
    }
}
