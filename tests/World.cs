using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GameNetcodeStuff;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorteNor.Tests;

/// <summary>The one world the tests share: the plugin loaded by the chainloader once per process
/// with the settings below, and a round started by the host. A test that needs other settings runs
/// the start in a child process (Main).</summary>
public static class World
{
    static readonly StringBuilder log = new();
    static bool started;

    public static string Folder { get; private set; }

    public static PlayerControllerB Player => Host.player;

    /// <summary>Everything written to the console since the plugin loaded.</summary>
    public static string Log { get { lock (log) return log.ToString(); } }

    public const string Settings = """
        [Growth Chance]
        Rare Crops = 100
        Burstberry = 100
        Stable Burstberry = 100
        Anglowberry = 100

        [Item Value]
        Burstberry Value Maximum = 60

        [Spawn Chance]
        Mandrake By Key = Titan:3,Titan:x

        [Custom Cooking Recipes]
        Custom Grill Recipes = Aluminium Sheet|Giant Tomato : 2 : 0|3 : 23;2|16;1 : 7
        Custom Oven Recipes = Bread : x : 1 : 16;1 : 5

        [Custom Ingredients]
        Use as Fertilizer = Bone-4-20-0,Ribcage-8-40-0,Poop bucket-75-30-75,Shovel-x-1-1
        """;

    public static void Start()
    {
        if (started) return;
        started = true;
        Console.SetOut(new Tee(Console.Out));
        Folder = Begin(Settings, dawnLib: false);
    }

    /// <summary>Writes the settings into a new folder, loads the plugin from it and starts a round.</summary>
    public static string Begin(string settings, bool dawnLib, string folder = null)
    {
        folder ??= Directory.CreateTempSubdirectory("nortenor").FullName;
        Directory.CreateDirectory(Path.Combine(folder, "config"));
        if (settings != null) File.WriteAllText(Path.Combine(folder, "config", "ObleDor.FarmAndCook.cfg"), settings);
        Host.Load(folder, dawnLib);
        Host.StartRound();
        return folder;
    }

    public static T Asset<T>(string name) where T : Object => Plugin.bundle.LoadAsset<T>("Assets/LorrolorCooked/" + name);

    public static Item[] Seeds() => Asset<AllItemsList>("Asset/Seed.asset").itemsList.ToArray();

    public static Item Fertilizer() => Asset<Item>("Asset/Item/Fertilizer0.asset");

    public static Item Vanilla(string name) => StartOfRound.Instance.allItemsList.itemsList.First(i => i.itemName == name);

    public static T[] Under<T>(Component parent) => parent.GetComponentsInChildren<T>(true);

    public static void Hours(int count)
    {
        for (int hour = 0; hour < count; hour++) TimeOfDay.Instance.OnHourChanged();
    }

    /// <summary>Passes hours, at most the given count, until the condition holds.</summary>
    public static void HoursUntil(Func<bool> done, int most = 300)
    {
        for (int hour = 0; hour < most && !done(); hour++) TimeOfDay.Instance.OnHourChanged();
    }

    public static void Day() => TimeOfDay.Instance.OnDayChanged();

    /// <summary>An enemy as the game builds one: on the enemy layer, with a collider that leads to
    /// its AI; owned by this peer or by another.</summary>
    public static T Enemy<T>(Vector3 at, bool owned = true) where T : EnemyAI
    {
        var body = new GameObject("Enemy") { layer = 19 };
        body.transform.position = at;
        body.AddComponent<Unity.Netcode.NetworkObject>().OwnerClientId = owned ? 0ul : 1ul;
        T ai = body.AddComponent<T>();
        body.AddComponent<Collider>();
        body.AddComponent<EnemyAICollisionDetect>().mainScript = ai;
        return ai;
    }

    /// <summary>Waits, in real time and bounded, for the wine rack's delayed work.</summary>
    public static void WaitFor(Func<bool> done)
    {
        for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(50))
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "timed out");
        }
    }

    /// <summary>Finds a seed of the engine's Random whose first int roll in [0, max) passes.</summary>
    public static int SeedWhere(int max, Func<int, bool> roll)
    {
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (roll(UnityEngine.Random.Range(0, max))) return seed;
        }
    }

    /// <summary>Runs an internal static method of the tests in a child process; it fails the test on a
    /// failed assertion there.</summary>
    public static string RunChild(string method, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string a in new[] { typeof(World).Assembly.Location, method }.Concat(args)) start.ArgumentList.Add(a);
        using var child = Process.Start(start);
        var error = child.StandardError.ReadToEndAsync();
        string output = child.StandardOutput.ReadToEnd();
        Assert.True(child.WaitForExit(120_000), "child start timed out");
        Assert.True(child.ExitCode == 0, output + error.Result);
        return output;
    }

    public static int Main(string[] args)
    {
        var method = typeof(World).Assembly.GetTypes().SelectMany(t => t.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)).Single(m => m.Name == args[0]);
        try
        {
            method.Invoke(null, new object[] { args[1..] });
            return 0;
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
            return 1;
        }
    }

    sealed class Tee(TextWriter inner) : TextWriter
    {
        public override Encoding Encoding => inner.Encoding;

        public override void Write(char value)
        {
            lock (log) log.Append(value);
            inner.Write(value);
        }
    }
}
