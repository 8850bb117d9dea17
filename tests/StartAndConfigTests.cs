/*
 * Tests start-up: loading the config; rewriting absent, unversioned, malformed or invalid config
 * files to defaults; keeping and using valid values; and the version check against the fixture's
 * local server. Defaults is a new ModConfig serialized indented, and a rewritten config file must
 * match it exactly.
 */
using System.Collections.Generic;
using System.IO;
using AutoDoorOpener;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class StartAndConfigTests : ModFixture
{
    private static string Defaults => JsonConvert.SerializeObject(new ModConfig(), Formatting.Indented);

    [Fact]
    public void Start_LoadsConfigAndStartsVersionCheck()
    {
        ResetVersionCheck();
        StartMod("{ \"ConfigVersion\": 1, \"DebugLogs\": true }");

        Assert.Contains("Module initialized.", Log);
        WaitForLog("Mod is up to date (v1.0.6)");
    }

    [Fact]
    public void Config_AbsentMalformedOrWithoutVersion_IsWrittenWithDefaults()
    {
        StartMod();
        Assert.Equal(Defaults, File.ReadAllText(ConfigPath));

        // Without ConfigVersion, the file is replaced by defaults and its OpenAllDoors value is
        // not used.
        StartMod("{ \"OpenAllDoors\": true, \"OpenDistance\": 3 }");
        Assert.Equal(Defaults, File.ReadAllText(ConfigPath));
        Assert.False(ConfigManager.Config.OpenAllDoors);

        // The comma missing after true makes this file malformed.
        StartMod("{ \"ConfigVersion\": 1, \"OpenAllDoors\": true \"OpenDistance\": 3 }");
        Assert.Equal(Defaults, File.ReadAllText(ConfigPath));
        Assert.Equal(5f, ConfigManager.Config.OpenDistance);
    }

    [Fact]
    public void Config_BadDistancesAndMissingKeys_GetDefaults()
    {
        // Zero and negative distances fall back to 5 and 10, while the valid OpenAllDoors is kept.
        StartMod("{ \"ConfigVersion\": 1, \"OpenAllDoors\": true, \"OpenDistance\": 0, \"CloseDistance\": -2 }");
        var saved = JsonConvert.DeserializeObject<ModConfig>(File.ReadAllText(ConfigPath));
        Assert.True(saved.OpenAllDoors);
        Assert.Equal(5f, saved.OpenDistance);
        Assert.Equal(10f, saved.CloseDistance);

        foreach (var key in new[] { "DebugLogs", "EnableAutoOpen", "EnableAutoClose", "ExcludedDoorNames" })
        {
            var config = JObject.Parse(Defaults);
            config.Remove(key);
            // Every other value is a default, so the repaired file equals Defaults exactly.
            StartMod(config.ToString());
            Assert.Equal(Defaults, File.ReadAllText(ConfigPath));
        }
    }

    [Fact]
    public void Config_ValidValues_AreKeptAndUsed()
    {
        string json = "{ \"ConfigVersion\": 1, \"EnableAutoOpen\": true, \"EnableAutoClose\": true, \"OpenAllDoors\": true, "
            + "\"OpenDistance\": 2.5, \"CloseDistance\": 4, \"DebugLogs\": false, \"ExcludedDoorNames\": [\"Garage\"] }";
        StartMod(json);
        Assert.Equal(json, File.ReadAllText(ConfigPath));
        Assert.Equal(new List<string> { "Garage" }, ConfigManager.Config.ExcludedDoorNames);

        var door = Door("Industrial Metal Door");
        LoadScene();
        // With OpenDistance 2.5 and CloseDistance 4, the door stays shut at distance 3, opens at 2
        // and shuts again at 4.
        Step(3, 0);
        Assert.False(door.IsOpen);
        Step(2, 0);
        Assert.True(door.IsOpen);
        Step(4, 0);
        Assert.False(door.IsOpen);
    }

    [Theory]
    [InlineData("1.0.6\n", "Mod is up to date (v1.0.6)")]
    [InlineData("1.1.0", "New version available: \u001b[38;5;15m1.1.0 \u001b[38;5;208m(you have 1.0.6)")]
    [InlineData(null, "Could not fetch version: HTTP/1.1 404 Not Found")]
    public void VersionCheck_ReportsWhatTheServerAnswers(string served, string expected)
    {
        // Null makes the server answer 404; the trailing newline in the first case must not break
        // the up-to-date match.
        Served = served;
        ResetVersionCheck();
        StartMod();

        WaitForLog(expected);
    }
}
