using System.Collections.Generic;

namespace AutoDoorOpener
{
    /// <summary>
    /// Settings that ConfigManager stores as JSON, with the field initializers as defaults for a
    /// new or reset file; a file lacking ConfigVersion is fully reset.
    /// </summary>
    public class ModConfig

    {
        public int ConfigVersion = 1;

        public bool EnableAutoOpen = true;

        public bool EnableAutoClose = true;

        public bool OpenAllDoors = false;

        public float OpenDistance = 5f;

        public float CloseDistance = 10f;

        public bool DebugLogs = false;

        public List<string> ExcludedDoorNames = new List<string>
    {
        "Industrial Metal Door Peephole",
        "Industrial Metal Door"
    };
    }
}
