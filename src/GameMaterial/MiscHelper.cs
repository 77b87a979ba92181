/*
 * Static Android helpers: a fixed platform code, a cached device identifier read from the system's
 * secure settings, a transform that turns text into a 32-character string, a connectivity check
 * and a descending sort of high-score entries. The helpers that reach Android services go through
 * Activity.Instance. They catch their own exceptions and fall back to a default result instead of
 * throwing. The cached device ID is the only shared state.
 */
using System.Collections.Generic;
using Android.Net;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Provider;
using System.Diagnostics;
using System.Security.Cryptography;
using GameMaterial.Screens;
using Android.App;
using System;
using GameMaterial.HighScores;
using System.Linq;

namespace Doodle_Defense.GameMaterial
{
    public class MiscHelper
    {
        public enum PLATFORM_ID : int
        {
            UNKNOWN = 0,
            WINDOWS = 1,
            ANDROID = 2,
            OTHER = 3
        };
        
        /// <summary>
        /// Holds the first non-empty Android ID that was read. It stays null until a read succeeds,
        /// so later calls try again.
        /// </summary>
        static string _DeviceID;

        public static int GetPlatformID()
        {
            // Always reports ANDROID (2) as an int, so callers compare against the enum's numeric
            // values.
            return (int)PLATFORM_ID.ANDROID;
        }

        public static string GetEncodedDeviceID()
        {
            if (string.IsNullOrEmpty(_DeviceID))
            {
                string androidID = string.Empty;

                try
                {
                    // If this fails, for example when there is no current activity, androidID
                    // stays empty and the method returns whatever is cached, which is null on
                    // first use.
                    androidID = Settings.Secure.GetString(Activity.Instance.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
                }
                catch (Exception ex) {}

                if (!string.IsNullOrEmpty(androidID))
                {
                    string deviceID = androidID;
                    if (!string.IsNullOrEmpty(deviceID))
                    {
                        _DeviceID = deviceID;

                        if (deviceID.Length > 32)
                        {
                            deviceID = deviceID.Substring(0, 32);
                        }
                    }
                }
            }

            return _DeviceID;
        }

        public static string CalculateMD5Hash(string input)
        {
            string md5Hash = input;

            try
            {
                #region
                /*
                 * Uhhh... we're not using hashes anymore.
                */
                #endregion
                char[] cArr = input.ToCharArray();
                md5Hash = string.Empty;

                for (int i = 0; i < cArr.Length; i++)
                {
                    // Adding 1 to a char gives an int, so each character appends the decimal
                    // digits of its code plus one. For example, "ab" becomes "98" + "99" = "9899".
                    md5Hash += cArr[i] + 1;
                }

                // Doubles the string until it has at least 32 characters ("9899" goes 4, 8, 16,
                // 32), then cuts it to exactly 32. The Length > 0 guard skips the loop on empty
                // input; Substring then throws and the catch returns the input unchanged.
                while (md5Hash.Length > 0 && md5Hash.Length < 32)
                {
                    md5Hash += md5Hash;
                }

                md5Hash = md5Hash.Substring(0, 32);
            }
            catch(Exception ex)
            {
                md5Hash = input;
            }

            return md5Hash;
        }

        public static bool IsNetworkAvailable()
        {
            bool isAvailable = false;

            try
            {
                ConnectivityManager connectivity = (ConnectivityManager)Activity.Instance.GetSystemService(Context.ConnectivityService);
                NetworkInfo[] info = connectivity.GetAllNetworkInfo();
                
                foreach (NetworkInfo network in info)
                {               
                    isAvailable = ( network != null && network.IsConnected );

                    if ( isAvailable )
                        break;
                }
            }
            catch (Exception ex)
            {
                isAvailable = false;
            }

            return isAvailable;
        }

        public static List<ScoreData> SortList(List<ScoreData> listToSort)
        {
            if (listToSort != null && listToSort.Count > 0)
            {
                ScoreData score1;
                ScoreData[] arrScores = listToSort.ToArray();

                for (int i = 0; i < arrScores.Length; i++)
                {
                    for (int j = 0; j < arrScores.Length - 1; j++)
                    {
                        // Bubble sort, highest score first. The strict < keeps equal scores in
                        // their original order; for example, 3,7,5 becomes 7,5,3. Null or empty
                        // lists are returned as they are.
                        if (arrScores[j].score < arrScores[j + 1].score)
                        {
                            score1 = arrScores[j + 1];
                            arrScores[j + 1] = arrScores[j];
                            arrScores[j] = score1;
                        }
                    }
                }

                listToSort = arrScores.ToList<ScoreData>();
            }

            return listToSort;
        }
    }
}
