// Stand-in for the MelonLoader mod loader: only what the mod calls, plus what a host needs to load it.
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        public Type SystemType { get; }
        public string Name { get; }
        public string Version { get; }

        public MelonInfoAttribute(Type type, string name, string version, string author, string downloadLink = null)
        {
            SystemType = type;
            Name = name;
            Version = version;
        }
    }

    public abstract class MelonMod
    {
        public virtual void OnInitializeMelon() { }
        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
        public virtual void OnUpdate() { }
    }

    public static class MelonLogger
    {
        public static void Msg(string text) => Console.WriteLine("[Msg] " + text);
        public static void Warning(string text) => Console.WriteLine("[Warning] " + text);
        public static void Error(string text) => Console.WriteLine("[Error] " + text);
    }

    public static class MelonCoroutines
    {
        /// <summary>
        /// Runs the routine on a thread of its own, so the caller returns at once. Each yielded
        /// AsyncOperation is waited out before the routine goes on. The thread is a foreground one,
        /// so the process does not end before the routine does.
        /// </summary>
        public static void Start(IEnumerator routine)
        {
            new Thread(() =>
            {
                while (routine.MoveNext())
                    (routine.Current as AsyncOperation)?.Task.Wait();
            }).Start();
        }
    }
}

namespace MelonLoader.Utils
{
    public static class MelonEnvironment
    {
        /// <summary>UserData under the working directory, which stands for the game's folder.</summary>
        public static string UserDataDirectory => Path.Combine(Directory.GetCurrentDirectory(), "UserData");
    }
}
