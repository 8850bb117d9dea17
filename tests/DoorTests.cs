/*
 * Checks the mod's door handling from outside: each test starts the mod with a config, places
 * doors with sensors, loads the scene, moves the player with Step, and asserts which doors are
 * open and from which side. Together they cover the access order, the close distance, the scan
 * interval, and the tracking of doors opened or shut by the game.
 */
using Il2CppScheduleOne.Doors;
using Il2CppScheduleOne.PlayerScripts;
using UnityEngine;
using Xunit;

public class DoorTests : ModFixture
{
    /// <summary>
    /// Puts every given door under one new Property, with IsOwned set to owned, by parenting the
    /// doors' transforms to it.
    /// </summary>
    private static void Property(bool owned, params DoorController[] doors)
    {
        var property = new GameObject("Property").AddComponent<Il2CppScheduleOne.Property.Property>();
        property.IsOwned = owned;
        foreach (var door in doors) door.transform.parent = property.transform;
    }

    [Fact]
    public void SceneLoad_FindsSensors_DropsTrackedDoors_AndFindsTheNewPlayer()
    {
        StartMod();
        var kept = Door("Kept Door");
        LoadScene();
        Step(0);
        Assert.True(kept.IsOpen);

        // Between two frames the old player walks off and is destroyed, and the game shuts the tracked door.
        Player.transform.position = new Vector3(100, 0, 1);
        kept.SetIsOpen(false, EDoorSide.Interior);
        Object.Destroy(Player.gameObject);
        Player = new GameObject("Player").AddComponent<Player>();
        var added = Door("New Door", 1);
        LoadScene();
        // Step moves the new player to (0.5, 0, 1), about 1.1 from both doors; the kept door
        // opening again shows that the load dropped it from tracking.
        Step(0.5f);

        Assert.True(added.IsOpen);
        Assert.True(kept.IsOpen);
    }

    [Fact]
    public void AutoOpen_ThroughInteraction_AtMostEveryScanInterval()
    {
        StartMod();
        var door = Door("Front Door", interactable: true);
        LoadScene();

        Player.transform.position = new Vector3(0, 0, -1);
        // The fixture starts the clock at 0, and Step adds 0.25 as a full scan interval; at 0.1 no
        // scan is due, so the door stays shut though the player is 1 away.
        Time.time = 0.1f;
        Mod.OnUpdate();
        Assert.False(door.IsOpen);

        // From behind, SetIsOpen would give Interior; the wired interaction gives Exterior.
        Step(0, -1);
        Assert.True(door.IsOpen);
        Assert.Equal(EDoorSide.Exterior, door.LastSide);
    }

    [Fact]
    public void AutoOpen_WithoutInteraction_OpensFromThePlayersSide()
    {
        StartMod();
        var facing = Door("Facing Door");
        var away = Door("Away Door");
        // Facing -z, this door has the player at z = 1 behind it, so it must open from Interior.
        away.transform.forward = new Vector3(0, 0, -1);
        LoadScene();
        Step(0);

        Assert.True(facing.IsOpen);
        Assert.Equal(EDoorSide.Exterior, facing.LastSide);
        Assert.True(away.IsOpen);
        Assert.Equal(EDoorSide.Interior, away.LastSide);
    }

    [Fact]
    public void AutoOpen_Disabled_OpensNothing()
    {
        StartMod("{ \"ConfigVersion\": 1, \"EnableAutoOpen\": false }");
        var door = Door("Front Door");
        LoadScene();
        Step(0);

        Assert.False(door.IsOpen);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Access_ExclusionsWin_ThenOpenAllDoors_ThenOwnership_ThenTheDoor(bool openAll)
    {
        // METAL DOOR must shut out the peephole door even with openAll, so matching ignores case
        // and accepts part of a name; the blank entry must be skipped, or every name here would
        // match it.
        StartMod("{ \"ConfigVersion\": 1, \"OpenAllDoors\": " + (openAll ? "true" : "false") + ", \"ExcludedDoorNames\": [\" \", \"METAL DOOR\"] }");
        var excluded = Door("Industrial Metal Door Peephole");
        var owned = Door("Owned Door");
        var notOwned = Door("Not Owned Door");
        var locked = Door("Locked Door");
        locked.Locked = true;
        var free = Door("Free Door");
        // A locked door in an owned property opens: ownership alone decides there.
        var ownedLocked = Door("Owned Locked Door");
        ownedLocked.Locked = true;
        Property(true, owned, ownedLocked);
        Property(false, notOwned);
        LoadScene();
        Step(0);

        Assert.False(excluded.IsOpen);
        Assert.True(owned.IsOpen);
        Assert.True(ownedLocked.IsOpen);
        Assert.True(free.IsOpen);
        Assert.Equal(openAll, notOwned.IsOpen);
        Assert.Equal(openAll, locked.IsOpen);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AutoClose_AtCloseDistance_UnlessDisabled(bool enabled)
    {
        StartMod("{ \"ConfigVersion\": 1, \"EnableAutoClose\": " + (enabled ? "true" : "false") + " }");
        var interactable = Door("Shop Door", interactable: true);
        var plain = Door("Back Door");
        LoadScene();
        Step(0);
        // At (9.9, 0, 1) the player is about 9.95 from both doors, inside the default close
        // distance of 10.
        Step(9.9f);
        Assert.True(interactable.IsOpen && plain.IsOpen);

        // At (10, 0, 0) the distance is exactly 10, which is enough to close both doors when auto
        // close is on.
        Step(10, 0);
        Assert.Equal(!enabled, interactable.IsOpen);
        Assert.Equal(!enabled, plain.IsOpen);
        // Closed through EndInteract, whose wiring gives Exterior, and through SetIsOpen(false, Interior).
        Assert.Equal(EDoorSide.Exterior, interactable.LastSide);
        Assert.Equal(enabled ? EDoorSide.Interior : EDoorSide.Exterior, plain.LastSide);
    }

    [Fact]
    public void Tracking_AdoptsHandOpenedDoors_AndDropsDoorsClosedElsewhere()
    {
        StartMod();
        var door = Door("Front Door");
        LoadScene();
        Step(20);
        door.SetIsOpen(true, EDoorSide.Exterior);
        Step(9);
        Assert.True(door.IsOpen);
        // The door stayed open at about 9.06 and shuts at about 12.04, so the mod closes a door it
        // never opened.
        Step(12);
        Assert.False(door.IsOpen);

        Step(0);
        Assert.True(door.IsOpen);
        // The game shuts the door while the player stays beside it; two scans later it is open
        // again.
        door.SetIsOpen(false, EDoorSide.Interior);
        Step(0);
        Step(0);
        Assert.True(door.IsOpen);
    }
}
