// Stand-in for the game's own classes that the mod calls; a host wires them up to set a scene.
using System;
using UnityEngine;

namespace Il2CppScheduleOne.Doors
{
    public enum EDoorSide
    {
        Interior,
        Exterior
    }

    public class DoorController : MonoBehaviour
    {
        /// <summary>The door's setting that CanPlayerAccess answers from.</summary>
        public bool Locked;

        public bool IsOpen { get; private set; }

        /// <summary>The side that the last SetIsOpen call gave.</summary>
        public EDoorSide LastSide { get; private set; }

        public void SetIsOpen(bool open, EDoorSide side)
        {
            IsOpen = open;
            LastSide = side;
        }

        public bool CanPlayerAccess(EDoorSide side) => !Locked;
    }

    public class DoorSensor : MonoBehaviour
    {
        public DoorController Door;
    }
}

namespace Il2CppScheduleOne.PlayerScripts
{
    public class Player : MonoBehaviour
    {
    }
}

namespace Il2CppScheduleOne.Interaction
{
    public class InteractableObject : MonoBehaviour
    {
        public event Action onInteractStart;
        public event Action onInteractEnd;

        public void StartInteract() => onInteractStart?.Invoke();
        public void EndInteract() => onInteractEnd?.Invoke();
    }
}

namespace Il2CppScheduleOne.Property
{
    public class Property : MonoBehaviour
    {
        public bool IsOwned;
    }
}
