// Does the loader's part: loads the mod through its MelonInfo, builds a small scene and walks the
// player past the doors and away again, printing each door's state when it changes.
using System;
using System.Collections.Generic;
using System.Reflection;
using Il2CppScheduleOne.Doors;
using Il2CppScheduleOne.Interaction;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using UnityEngine;

var info = Assembly.Load("AutoDoorOpener").GetCustomAttribute<MelonInfoAttribute>();
Console.WriteLine($"Loading {info.Name} v{info.Version}");
var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
mod.OnInitializeMelon();

var player = new GameObject("Player").AddComponent<Player>();
var doors = new List<DoorController>();

DoorController AddDoor(string name, float x, Transform parent = null)
{
    var door = new GameObject(name).AddComponent<DoorController>();
    door.transform.position = new Vector3(x, 0, 0);
    door.transform.parent = parent;
    door.gameObject.AddComponent<DoorSensor>().Door = door;
    doors.Add(door);
    return door;
}

var shopDoor = AddDoor("Shop Door", 0);
var interactable = shopDoor.gameObject.AddComponent<InteractableObject>();
interactable.onInteractStart += () => shopDoor.SetIsOpen(true, EDoorSide.Exterior);
interactable.onInteractEnd += () => shopDoor.SetIsOpen(false, EDoorSide.Exterior);
AddDoor("Industrial Metal Door", 20);
// The player walks along z = 2, in front of doors facing +z; this one faces -z, so the player comes from behind.
AddDoor("Back Door", 40).transform.forward = new Vector3(0, 0, -1);
var property = new GameObject("Motel").AddComponent<Il2CppScheduleOne.Property.Property>();
AddDoor("Motel Room Door", 60, property.transform);

mod.OnSceneWasLoaded(1, "Main");

var states = new Dictionary<DoorController, string>();
for (float x = -10; x <= 90; x += 0.5f)
{
    Time.time += 0.1f;
    player.transform.position = new Vector3(x, 0, 2);
    mod.OnUpdate();
    foreach (var door in doors)
    {
        string state = !door.IsOpen ? "closed"
            : door.GetComponent<InteractableObject>() != null ? "open" : $"open ({door.LastSide})";
        if (states.TryGetValue(door, out var last) && last == state) continue;
        states[door] = state;
        Console.WriteLine($"t={Time.time,5:F1}s player x={x,5:F1}  {door.name}: {state}");
    }
}
Console.WriteLine("Walk finished.");
