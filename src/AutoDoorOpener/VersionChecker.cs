/*
 * Fetches the latest version text at most once from a web endpoint, then logs either an update
 * notice or an up-to-date banner; a failed request only logs a warning.
 */
using System;
using System.Collections;
using MelonLoader;
using UnityEngine.Networking;

namespace AutoDoorOpener
{
    public static class VersionChecker

    {
        private const string CURRENT_VERSION = "1.0.6";

        private const string VERSION_URL = "https://mods.example/autodoor/AutoDoorModVersion.txt";

        private const string DOWNLOAD_URL = "https://mods.example/autodoor";

        private static bool alreadyChecked;

        public static void Init()

        {
            // The static flag keeps repeated Init calls from starting more than one check.
            if (alreadyChecked) return;

            alreadyChecked = true;

            MelonCoroutines.Start(CheckVersionOnline());

        }



        private static IEnumerator CheckVersionOnline()



        {



            // The using declaration disposes the request when the coroutine finishes, including on
            // the early yield break.
            using var req = UnityWebRequest.Get(VERSION_URL);


            yield return req.SendWebRequest();

            if (req.result != UnityWebRequest.Result.Success)



            {



                MelonLogger.Warning("[AutoDoorOpener] Could not fetch version: " + req.error);


                yield break;


            }

            string onlineVersion = req.downloadHandler.text.Trim();

            // Any difference after trimming counts, so an older online version also shows the
            // update notice: online "1.0.5" against "1.0.6" does.
            if (onlineVersion != CURRENT_VERSION)
            {
                // ANSI escape sequences color the banner lines, and the last message resets the
                // terminal color.
                MelonLogger.Msg("\u001b[38;5;196m" + new string('═', 60));
                MelonLogger.Msg("\u001b[38;5;196m║ \u001b[38;5;15m[AutoDoorOpener] \u001b[38;5;208m🚨 New version available: \u001b[38;5;15m" + onlineVersion + " \u001b[38;5;208m(you have " + CURRENT_VERSION + ")");
                MelonLogger.Msg("\u001b[38;5;196m║ \u001b[38;5;207m🔗 Download here: \u001b[38;5;81m" + DOWNLOAD_URL);
                MelonLogger.Msg("\u001b[38;5;196m" + new string('═', 60));
                MelonLogger.Msg("\u001b[0m");
            }
            else
            {
                MelonLogger.Msg("\u001b[38;5;82m" + new string('═', 60));
                MelonLogger.Msg("\u001b[38;5;82m║ [AutoDoorOpener] ✅ Mod is up to date (v" + CURRENT_VERSION + ")");
                MelonLogger.Msg("\u001b[38;5;82m" + new string('═', 60));
                MelonLogger.Msg("\u001b[0m");
            }

        }

    }
}
