/*
 * Opens doors as the player comes near and closes them once the player moves away, checking on a
 * throttle from the per-frame update. Door sensors are cached per scene, and a set of tracked
 * doors makes each door get opened or closed once instead of on every check. ConfigManager must
 * load first: the two distances and the debug flag are copied at start, while the other settings
 * are read on each check.
 */
using MelonLoader;
using UnityEngine;
using Il2CppScheduleOne.Doors;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppInterop.Runtime;
using System.Collections.Generic;
using AutoDoorOpener;

[assembly: MelonInfo(typeof(AutoDoorMod), "AutoDoorOpener", "1.0.6", null, "https://mods.example/autodoor")]

public class AutoDoorMod : MelonMod
{
    private readonly float checkInterval = 0.2f;
    private DoorSensor[] cachedSensors;
    private readonly HashSet<DoorController> openedDoors = new HashSet<DoorController>();
    private float closeDistance = 0;
    private float openDistance = 0;
    private float lastCheckTime = 0;
    private bool enableDebugLogs = false;

    private Transform playerTransform;

    public override void OnInitializeMelon()
    {
        VersionChecker.Init();
        ConfigManager.Load();
        openDistance = ConfigManager.Config.OpenDistance;
        closeDistance = ConfigManager.Config.CloseDistance;
        enableDebugLogs = ConfigManager.Config.DebugLogs;

        if (enableDebugLogs)
            MelonLogger.Msg("Module initialized.");
    }

    public override void OnSceneWasLoaded(int buildIndex, string sceneName)
    {
        try
        {
            cachedSensors = UnityEngine.Object.FindObjectsOfType<DoorSensor>();
            // Tracked doors belong to the old scene, so the set is emptied along with the sensor
            // refresh.
            openedDoors.Clear();

            if (enableDebugLogs)
                MelonLogger.Msg($"{cachedSensors.Length} doors loaded.");
        }
        catch (System.Exception e)
        {
            MelonLogger.Error("Error refreshing doors: " + e.Message);
        }
    }

    public override void OnUpdate()
    {
        if (enableDebugLogs)
            MelonLogger.Msg("Update running...");

        // Unity's null check also reports a destroyed transform as null, so the player is looked
        // up again after a scene change, and no doors are checked until one is found.
        if (playerTransform == null)
        {
            var playerComp = UnityEngine.Object.FindObjectOfType(Il2CppType.Of<Player>())
                             ?.Cast<Player>();
            if (playerComp != null)
            {
                playerTransform = playerComp.transform;
                if (enableDebugLogs)
                    MelonLogger.Msg("Player transform located.");
            }
            else return;
        }

        // With the last check at 10.0, a frame at 10.15 returns early and a frame at 10.25 runs a
        // check.
        if (Time.time - lastCheckTime < checkInterval) return;
        lastCheckTime = Time.time;

        // Retries the sensor search on each check while the scene-load search found none.
        if (cachedSensors == null || cachedSensors.Length == 0)
            cachedSensors = UnityEngine.Object.FindObjectsOfType<DoorSensor>();

        foreach (var sensor in cachedSensors)
        {
            if (sensor == null || sensor.Door == null)
                continue;

            var door = sensor.Door;

            // A door that is open but not yet tracked is adopted, so a door the player opened by
            // hand still closes automatically on walking away.
            if (!openedDoors.Contains(door) && door.IsOpen)
            {
                openedDoors.Add(door);

                if (enableDebugLogs)
                    MelonLogger.Msg($"[Info] Door '{door.name}' was manually opened → added to tracking list.");
            }

            // The continue skips the rest of the loop body, so neither opening, closing nor the
            // cleanup below runs for any door.
            if (openDistance <= 0f)
            {
                if (enableDebugLogs)
                    MelonLogger.Msg("[Info] OpenDistance = 0.0 → door opening disabled.");

                continue;
            }

            float dist = Vector3.Distance(playerTransform.position, door.transform.position);

            if (enableDebugLogs)
                MelonLogger.Msg($"[Debug] Distance: {dist:F1}, OpenDist: {openDistance}, CloseDist: {closeDistance}");


            // With the defaults of 5 and 10, a door opens within 5 m and closes at 10 m or more;
            // in between it keeps its state.
            if (ConfigManager.Config.EnableAutoOpen && dist <= openDistance && !openedDoors.Contains(door))
            {
                if (!CanPlayerAccessDoor(door)) continue;

                var interactable = door.GetComponent<Il2CppScheduleOne.Interaction.InteractableObject>();

                if (interactable != null)
                {
                    if (!door.IsOpen)
                    {
                        MelonLogger.Msg($"✅ Attempting interaction with '{door.name}'");
                        interactable.StartInteract();
                        openedDoors.Add(door);
                    }
                    else
                    {
                        MelonLogger.Msg($"🔁 Door '{door.name}' is already open");
                    }
                }
                else
                {
                    var side = GetCorrectSideToOpen(door, playerTransform.position);
                    door.SetIsOpen(true, side);
                    openedDoors.Add(door);
                }

            }


            // Only tracked doors are closed, and each is removed on closing so a later approach
            // can open it again.
            if (ConfigManager.Config.EnableAutoClose && openedDoors.Contains(door) && dist >= closeDistance && door.IsOpen)
            {
                var interactable = door.GetComponent<Il2CppScheduleOne.Interaction.InteractableObject>();

                if (interactable != null)
                {
                    interactable.EndInteract();
                    openedDoors.Remove(door);

                    if (enableDebugLogs)
                        MelonLogger.Msg($"❎ (via EndInteract) '{door.name}' closed at {dist:F1}m");
                }
                else
                {
                    door.SetIsOpen(false, EDoorSide.Interior);
                    openedDoors.Remove(door);
                }


            }

            // Drops a door that something else has closed, so a later approach opens it again.
            if (openedDoors.Contains(door) && !door.IsOpen)
            {
                openedDoors.Remove(door);

                if (enableDebugLogs)
                    MelonLogger.Msg($"[Info] Door '{door.name}' was externally closed → removed from list.");
            }
        }
    }

    /// <summary>
    /// Exclusions win over everything: each non-blank entry is a case-insensitive substring, so
    /// "Industrial Metal Door" also matches "Industrial Metal Door Peephole". After that,
    /// OpenAllDoors allows any door, a door under a property is allowed only if the property is
    /// owned, and any other door uses its own access check.
    /// </summary>
    private bool CanPlayerAccessDoor(DoorController door)
    {
        var name = door.name.ToLowerInvariant();

        foreach (var exclude in ConfigManager.Config.ExcludedDoorNames)
        {
            if (!string.IsNullOrWhiteSpace(exclude) && name.Contains(exclude.ToLowerInvariant()))
                return false;
        }

        if (ConfigManager.Config.OpenAllDoors)
            return true;

        var property = door.GetComponentInParent<Il2CppScheduleOne.Property.Property>();


        if (property != null)
            return property.IsOwned;


        return door.CanPlayerAccess(default);
    }

    /// <summary>
    /// The dot product of the door's forward axis and the direction to the player picks the side:
    /// straight in front gives 1 and Exterior, straight behind gives -1 and Interior, and level
    /// with the door plane gives 0 and Interior.
    /// </summary>
    private EDoorSide GetCorrectSideToOpen(DoorController door, Vector3 playerPosition)
    {
        Vector3 toPlayer = (playerPosition - door.transform.position).normalized;
        float dot = Vector3.Dot(door.transform.forward, toPlayer);

        return dot > 0 ? EDoorSide.Exterior : EDoorSide.Interior;
    }
}
