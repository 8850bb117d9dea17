/*
 * Loads the mod's JSON settings into a shared ModConfig and writes the file back whenever it was
 * missing, unreadable, unversioned or lacked a setting. Load must run before Config is read, since
 * Config is null until then.
 */
using System;
using System.IO;
using MelonLoader;
using MelonLoader.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AutoDoorOpener
{
    public static class ConfigManager

    {
        private static readonly string ConfigFolder = Path.Combine(MelonEnvironment.UserDataDirectory, "AutoDoorMod");
        private static readonly string ConfigPath = Path.Combine(ConfigFolder, "config.json");

        public static ModConfig Config { get; private set; }

        public static void Load()
        {
            if (!Directory.Exists(ConfigFolder))
                Directory.CreateDirectory(ConfigFolder);

            // needsFullReset discards everything read from the file, and needsSave rewrites the
            // file at the end.
            bool needsSave = false;

            bool needsFullReset = false;

            if (File.Exists(ConfigPath))
            {
                string json = File.ReadAllText(ConfigPath);

                // A file that is not valid JSON, or holds a value of the wrong type, is reset to
                // defaults like a file with no ConfigVersion key.
                try
                {
                    var jObject = JObject.Parse(json);


                    // A file without this key is replaced by defaults as a whole.
                    if (!jObject.ContainsKey("ConfigVersion"))
                        needsFullReset = true;

                    // Replace makes the file's ExcludedDoorNames take the place of the default
                    // list; without it the two defaults would stay and the file's entries would be
                    // appended.
                    Config = JsonConvert.DeserializeObject<ModConfig>(json, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                }
                catch (JsonException)
                {
                    needsFullReset = true;
                }

                // Config is still null here when parsing threw on the first load.
                if (Config == null)
                {
                    Config = new ModConfig();

                    needsFullReset = true;
                }

            }
            else
            {
                Config = new ModConfig();
                needsSave = true;
            }


            if (needsFullReset)
            {
                Config = new ModConfig();
                needsSave = true;
            }

            // Non-positive distances get defaults, so a CloseDistance of 0 becomes 10.
            if (Config.OpenDistance <= 0f) { Config.OpenDistance = 5f; needsSave = true; }

            if (Config.CloseDistance <= 0f) { Config.CloseDistance = 10f; needsSave = true; }

            // These checks read the file as it is on disk before the save below, so on a new file
            // or after a reset each listed setting is set to its default again.
            if (!FieldExistsInFile("DebugLogs")) { Config.DebugLogs = false; needsSave = true; }

            if (!FieldExistsInFile("EnableAutoOpen")) { Config.EnableAutoOpen = true; needsSave = true; }
            if (!FieldExistsInFile("EnableAutoClose")) { Config.EnableAutoClose = true; needsSave = true; }

            if (!FieldExistsInFile("ExcludedDoorNames"))
            {
                Config.ExcludedDoorNames = new System.Collections.Generic.List<string>
                {
                    "Industrial Metal Door Peephole",
                    "Industrial Metal Door"
                };
                needsSave = true;
            }

            if (needsSave)
            {
                Save();
                MelonLogger.Msg("[AutoDoorOpener] Old config detected and updated to new default values.");
            }
        }

        /// <summary>
        /// A plain text search for the quoted name, so it counts the name anywhere in the file, not
        /// only as a key.
        /// </summary>
        private static bool FieldExistsInFile(string fieldName)
        {
            if (!File.Exists(ConfigPath)) return false;

            string json = File.ReadAllText(ConfigPath);
            return json.Contains($"\"{fieldName}\"");
        }

        /// <summary>
        /// Overwrites the whole file; the folder must exist, which Load ensures.
        /// </summary>
        public static void Save()

        {
            string json = JsonConvert.SerializeObject(Config, Formatting.Indented);

            File.WriteAllText(ConfigPath, json);

        }

    }
}
