// Stand-in settings: the one place where the stand-ins read the machine's settings
// (environment variables with defaults). Tests and the player may change them at run time.
using System;
using System.IO;

namespace StandIns
{
    public static class Settings
    {
        /// <summary>Application.persistentDataPath: saves, PlayerPrefs and the cloud store (GAME_DATA_DIR).</summary>
        public static string DataFolder = Env("GAME_DATA_DIR", Path.Combine(Directory.GetCurrentDirectory(), ".save"));

        /// <summary>Identifier of the game-services user that signs in (GAME_USER_ID).</summary>
        public static string UserId = Env("GAME_USER_ID", "player-1");

        /// <summary>Network connectivity reported to the game (GAME_NETWORK: on/off).</summary>
        public static bool NetworkOn = Env("GAME_NETWORK", "on") != "off";

        static string Env(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
    }
}
