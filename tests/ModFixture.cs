using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AutoDoorOpener;
using Il2CppScheduleOne.Doors;
using Il2CppScheduleOne.Interaction;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using MelonLoader.Utils;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the loader's part on a scene built from the stand-ins, with the console captured and the
/// version check pointed at a server on this machine, which answers Served (null: 404).
/// </summary>
public abstract class ModFixture : IDisposable
{
    protected static readonly string ConfigPath = Path.Combine(MelonEnvironment.UserDataDirectory, "AutoDoorMod", "config.json");
    protected static volatile string Served;

    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();
    protected Player Player;
    protected MelonMod Mod;

    static ModFixture()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                string body = Served;
                context.Response.StatusCode = body == null ? 404 : 200;
                using (var writer = new StreamWriter(context.Response.OutputStream))
                    writer.Write(body ?? "");
            }
        });
        Environment.SetEnvironmentVariable("WEB_REQUEST_BASE_URL", url);
    }

    protected ModFixture()
    {
        Console.SetOut(output);
        foreach (var obj in UnityEngine.Object.FindObjectsOfType<UnityEngine.Object>())
            UnityEngine.Object.Destroy(obj);
        Time.time = 0;
        Served = "1.0.6";
        Player = new GameObject("Player").AddComponent<Player>();
    }

    public void Dispose() => Console.SetOut(console);

    protected string Log => output.ToString();

    /// <summary>Writes the config file (none when null), then creates and starts the mod as the loader does.</summary>
    protected void StartMod(string configJson = null)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        if (configJson == null) File.Delete(ConfigPath);
        else File.WriteAllText(ConfigPath, configJson);
        var info = typeof(ConfigManager).Assembly.GetCustomAttribute<MelonInfoAttribute>();
        Mod = (MelonMod)Activator.CreateInstance(info.SystemType);
        Mod.OnInitializeMelon();
    }

    protected static void ResetVersionCheck() =>
        typeof(VersionChecker).GetField("alreadyChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

    protected void WaitForLog(string text)
    {
        for (int i = 0; i < 200 && !Log.Contains(text); i++) Thread.Sleep(50);
        Assert.Contains(text, Log);
    }

    /// <summary>A door at (x, 0, 0) facing +z with its sensor; an InteractableObject is wired to open and close it from Exterior.</summary>
    protected static DoorController Door(string name, float x = 0, bool interactable = false)
    {
        var door = new GameObject(name).AddComponent<DoorController>();
        door.transform.position = new Vector3(x, 0, 0);
        door.gameObject.AddComponent<DoorSensor>().Door = door;
        if (interactable)
        {
            var interaction = door.gameObject.AddComponent<InteractableObject>();
            interaction.onInteractStart += () => door.SetIsOpen(true, EDoorSide.Exterior);
            interaction.onInteractEnd += () => door.SetIsOpen(false, EDoorSide.Exterior);
        }
        return door;
    }

    protected void LoadScene() => Mod.OnSceneWasLoaded(1, "Main");

    /// <summary>Puts the player at (x, 0, z), advances the clock past the scan interval and runs a frame.</summary>
    protected void Step(float x, float z = 1)
    {
        Player.transform.position = new Vector3(x, 0, z);
        Time.time += 0.25f;
        Mod.OnUpdate();
    }
}
