// The short start: what BepInEx and the game do to load the plugin and play a round on the
// stand-ins in stubs/, and no more. Run with --dawnlib to load DawnLib beside it.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using Dawn;
using ES3Internal;
using GameNetcodeStuff;
using LethalLevelLoader;
using Unity.Netcode;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
    public static PlayerControllerB player;
    public static Terminal terminal;

    /// <summary>BepInEx's part: settings under folder/config, saves under folder/saves, and the
    /// plugins loaded by the chainloader.</summary>
    public static void Load(string folder, bool dawnLib)
    {
        Paths.ConfigPath = Path.Combine(folder, "config");
        ES3File.folder = Path.Combine(folder, "saves");
        // In the order the plugins folder gives them: the chainloader loads each one's dependencies first.
        Type[] plugins = { typeof(NorteNor.Plugin), typeof(RalleZoCraft.Plugin) };
        Chainloader.Load(dawnLib ? plugins.Prepend(typeof(DawnPlugin)).ToArray() : plugins);
    }

    /// <summary>The game's part as a hosted session opens: the network in host mode, the managers,
    /// the store terminal, the HUD, the round and the local player.</summary>
    public static void StartRound()
    {
        new GameObject("NetworkManager").AddComponent<NetworkManager>().StartHost();
        new GameObject("GameNetworkManager").AddComponent<GameNetworkManager>().isHostingGame = true;
        new GameObject("TimeOfDay").AddComponent<TimeOfDay>();
        new GameObject("RoundManager").AddComponent<RoundManager>();
        terminal = new GameObject("Terminal").AddComponent<Terminal>();
        new GameObject("HUDManager").AddComponent<HUDManager>();
        new GameObject("StartOfRound").AddComponent<StartOfRound>();
        var body = new GameObject("Player") { layer = 3 };
        body.AddComponent<NetworkObject>();
        body.AddComponent<Collider>();
        player = body.AddComponent<PlayerControllerB>();
        player.playerBodyAnimator = body.AddComponent<Animator>();
    }

    /// <summary>Buys one of the plugin's furniture pieces (its index in Furniture.asset).</summary>
    public static GameObject Buy(int furniture)
        => StartOfRound.Instance.SpawnUnlockable(StartOfRound.Instance.unlockablesList.unlockables.IndexOf(NorteNor.Plugin.instance.unlockList[furniture]));

    /// <summary>Spawns an item and puts it in the player's hand.</summary>
    public static GrabbableObject Hold(Item item, int value = 0)
    {
        GameObject spawned = Object.Instantiate(item.spawnPrefab, player.transform);
        spawned.GetComponent<NetworkObject>().Spawn();
        var grabbable = spawned.GetComponent<GrabbableObject>();
        grabbable.SetScrapValue(value);
        player.GrabObject(grabbable);
        return grabbable;
    }

    public static void Main(string[] args)
    {
        string folder = Path.Combine(Environment.CurrentDirectory, "BepInEx");
        Load(folder, args.Contains("--dawnlib"));
        if (Chainloader.PluginInfos.ContainsKey("com.github.teamxiaolan.dawnlib"))
            Console.WriteLine($"Defined through DawnLib: {DawnLib.items.Count} items, {DawnLib.unlockables.Count} furniture pieces, {DawnLib.networkPrefabs.Count} network prefabs");
        foreach (ExtendedMod mod in PatchedContent.ExtendedMods)
            Console.WriteLine($"Registered through LethalLevelLoader: {mod.ExtendedItems.Count} items ({mod.ExtendedItems.Count(i => i.IsBuyableItem)} for sale), {mod.ExtendedUnlockableItems.Count} furniture pieces");

        StartRound();
        Console.WriteLine(terminal.terminalNodes.allKeywords[7].specialKeywordResult.displayText);

        // The ship's furniture is placed before the save is read back, as the game does.
        GameObject planter = Buy(2);
        StartOfRound.Instance.LoadAttachedVehicle();
        string Shown() => string.Join(", ", planter.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
        if (planter.transform.childCount > 0) Console.WriteLine($"Planter restored from the save, showing {Shown()}");
        else
        {
            Console.WriteLine("Planting carrot seeds with fertilizer");
            Hold(NorteNor.Plugin.bundle.LoadAsset<AllItemsList>("Assets/LorrolorCooked/Asset/Seed.asset").itemsList[0]);
            planter.SendMessage("PlantSeed", player);
            Hold(NorteNor.Plugin.bundle.LoadAsset<Item>("Assets/LorrolorCooked/Asset/Item/Fertilizer0.asset"));
            planter.SendMessage("PlantSeed", player);
        }

        SelectableLevel level = StartOfRound.Instance.levels[1];
        RoundManager.Instance.LoadNewLevel(1, level);
        Transform props = RoundManager.Instance.mapPropsContainer.transform;
        Console.WriteLine($"Landed on {level.PlanetName}: {props.childCount} bushes");
        for (int hour = 0; hour < 12; hour++) TimeOfDay.Instance.OnHourChanged();
        Console.WriteLine($"After 12 hours: {props.GetComponentsInChildren<GrabbableObject>().Length} forage items grown");
        TimeOfDay.Instance.OnDayChanged();
        for (int hour = 0; hour < 12; hour++) TimeOfDay.Instance.OnHourChanged();
        Console.WriteLine($"After a day and 12 hours the planter shows {Shown()} ({planter.GetComponent<InteractTrigger>().hoverTip.Replace('\n', ' ')})");
        GameNetworkManager.Instance.SaveGame();
        Console.WriteLine($"Settings: {Paths.ConfigPath}; save: {Path.Combine(ES3File.folder, GameNetworkManager.Instance.currentSaveFileName)}");
    }
}
