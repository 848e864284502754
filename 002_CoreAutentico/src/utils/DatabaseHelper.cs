/*
 * Reads or clears a list of uids that is stored as one ';'-separated string in Xamarin.Essentials
 * Preferences.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace CoreAutentico.utils
{
    //uid delle letture rimaste in cache, separati da ';'
    public static class DatabaseHelper
    {
        private const string CacheKey = "CacheData";

        public static List<string> GetCacheData()
        {
            // A missing key reads as "", which gives an empty list. Empty pieces are dropped, so
            // "a;;b;" gives [a, b].
            return Preferences.Get(CacheKey, "").Split(';').Where(uid => uid != "").ToList();
        }

        public static void ResetCacheData()
        {
            Preferences.Remove(CacheKey);
        }
    }
}
