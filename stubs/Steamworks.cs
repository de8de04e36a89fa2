// Stand-in for the Steam client reached through Facepunch.Steamworks, which no registry serves.
// Nothing is sent anywhere: Init records the app id and takes the signed-in name from the operating
// system's user; an achievement is unlocked in memory and printed.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamClient
    {
        public static uint AppId { get; private set; }
        public static string Name { get; private set; }

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (appid == 0) throw new Exception("Steam: no app id");
            AppId = appid;
            Name = Environment.UserName;
            Console.WriteLine("steam: started for app " + appid);
        }

        public static void Shutdown()
        {
            Console.WriteLine("steam: shut down");
        }
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        private static readonly HashSet<string> _unlocked = new HashSet<string>();

        public Achievement(string name) { Identifier = name; }

        public string Identifier { get; }

        public bool Trigger(bool apply = true)
        {
            _unlocked.Add(Identifier);
            Console.WriteLine("steam: achievement " + Identifier + " unlocked");
            return true;
        }
    }
}
