// Stand-in for the game's round managers (global namespace): the vanilla content the plugin reads,
// the store terminal, the HUD, the clock, landing on a level and the save. The methods the plugin
// patches are declared on their own types and kept from inlining.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Dawn;
using LethalLevelLoader;
using Unity.Netcode;
using UnityEngine;

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance { get; private set; }

    public bool isHostingGame;
    public string currentSaveFileName = "LCSaveFile1";
    public int gameVersionNum = 73;

    private void Awake() => Instance = this;

    /// <summary>The game's own save: the version the save file was written by.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveGame() => ES3.Save("FileGameVers", gameVersionNum, currentSaveFileName);
}

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance { get; private set; }

    static readonly List<Item> vanillaItems = new();
    static readonly List<UnlockableItem> vanillaUnlockables = new();
    static SelectableLevel[] vanillaLevels;

    public AllItemsList allItemsList;
    public UnlockablesList unlockablesList;
    public Transform elevatorTransform;
    public SelectableLevel[] levels;

    /// <summary>Sets the instance and fills the game's content: the vanilla items, unlockables and
    /// levels, then what the mods registered through LethalLevelLoader or DawnLib.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
        elevatorTransform = new GameObject("HangarShip").transform;
        levels = vanillaLevels ??= new[] { Level("41 Experimentation", "Wasteland"), Level("56 Vow", "Forest", "Valley"), Level("8 Titan", "Snow") };
        if (vanillaItems.Count == 0) Vanilla();
        allItemsList = ScriptableObject.CreateInstance<AllItemsList>();
        allItemsList.itemsList.AddRange(vanillaItems);
        unlockablesList = ScriptableObject.CreateInstance<UnlockablesList>();
        unlockablesList.unlockables.AddRange(vanillaUnlockables);
        // The game's own Awake knows only vanilla content; LethalLevelLoader and DawnLib add their
        // content through their own patches. Here Awake itself reads their registries, so anything
        // registered after Awake runs is not in these lists.
        foreach (ExtendedMod mod in PatchedContent.ExtendedMods)
        {
            allItemsList.itemsList.AddRange(mod.ExtendedItems.Select(e => e.Item));
            unlockablesList.unlockables.AddRange(mod.ExtendedUnlockableItems.Select(e => e.UnlockableItem));
        }
        allItemsList.itemsList.AddRange(DawnLib.items.Values.Select(i => i.Item));
        unlockablesList.unlockables.AddRange(DawnLib.unlockables.Values.Select(u => u.UnlockableItem));
    }

    static void Vanilla()
    {
        foreach (string name in new[] { "Ear", "Hand", "Foot", "Heart", "Knee", "Tongue", "Egg", "Apple", "Bone", "Ribcage", "Meat cube", "Clam", "Corn", "Cheese wedge", "Grapes", "Poop bucket", "Cookie pan", "Shovel" })
        {
            vanillaItems.Add(Item.Create(name, 10, 50));
        }
        vanillaItems.Add(Item.Create("Hive", 40, 150, 1531));
        vanillaItems.Add(Item.Create("Body", 0, 0, 0, typeof(RagdollGrabbableObject)));
        vanillaItems.Add(Item.Create("Maneater", 0, 0, 0, typeof(CaveDwellerPhysicsProp)));
        Item soda = Item.Create("Red soda", 20, 60);
        soda.spawnPrefab.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "SodaCan", mainTexture = new Texture { name = "SodaCanRed" } } };
        vanillaItems.Add(soda);

        for (int i = 0; i < 30; i++) vanillaUnlockables.Add(new UnlockableItem { unlockableName = $"Ship decor {i}" });
        var fridge = new GameObject("Fridge", true);
        fridge.AddComponent<NetworkObject>();
        var body = new GameObject("FridgeBody");
        body.transform.SetParent(fridge.transform);
        new GameObject("FridgeDoorBottom").transform.SetParent(body.transform);
        vanillaUnlockables.Add(new UnlockableItem { unlockableName = "Fridge", prefabObject = fridge });
    }

    static SelectableLevel Level(string planetName, params string[] tags)
    {
        var level = ScriptableObject.CreateInstance<SelectableLevel>();
        level.PlanetName = planetName;
        var extended = ScriptableObject.CreateInstance<ExtendedLevel>();
        extended.SelectableLevel = level;
        extended.ContentTags = tags.Select(t => new ContentTag { contentTagName = t }).ToList();
        PatchedContent.ExtendedLevels.Add(extended);
        return level;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => Console.WriteLine($"[Game] Round started with {allItemsList.itemsList.Count} items and {unlockablesList.unlockables.Count} unlockables");

    /// <summary>The ship's attached vehicle comes back from the save here; this ship has none.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadAttachedVehicle() => Console.WriteLine($"[Game] Ship loaded from {GameNetworkManager.Instance.currentSaveFileName}");

    /// <summary>Places a bought unlockable in the ship: its prefab instantiated and spawned.</summary>
    public GameObject SpawnUnlockable(int unlockableIndex)
    {
        GameObject furniture = Instantiate(unlockablesList.unlockables[unlockableIndex].prefabObject, elevatorTransform.position, Quaternion.identity, elevatorTransform);
        furniture.GetComponent<NetworkObject>().Spawn();
        return furniture;
    }
}

public class TimeOfDay : MonoBehaviour
{
    public static TimeOfDay Instance { get; private set; }

    public int hour;
    public int day;

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnHourChanged(int amount = 1) => hour += amount;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDayChanged()
    {
        day++;
        hour = 0;
    }
}

public class TerminalNode : ScriptableObject
{
    public string displayText;
}

public class TerminalKeyword : ScriptableObject
{
    public string word;
    public TerminalNode specialKeywordResult;
}

public class TerminalNodesList : ScriptableObject
{
    public TerminalKeyword[] allKeywords;
}

public class Terminal : MonoBehaviour
{
    public TerminalNodesList terminalNodes;

    /// <summary>Sets up the keywords unless the scene gave them; "store" is the eighth.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        if (terminalNodes != null) return;
        terminalNodes = ScriptableObject.CreateInstance<TerminalNodesList>();
        terminalNodes.allKeywords = new[] { "help", "moons", "buy", "info", "sell", "scan", "view", "store" }.Select(word => new TerminalKeyword
        {
            word = word,
            specialKeywordResult = new TerminalNode { displayText = word == "store" ? "Welcome to the Company store.\nUse words BUY and INFO on any item.\n\n[buyableItemsList]\n\nSHIP UPGRADES:\n[upgrades]\n\nTHE SHIP DECOR SELECTION:\n[decor]\n\n" : $"[{word}]\n" },
        }).ToArray();
    }
}

public enum ScreenShakeType { Small, Big, Long, VeryStrong }

public class HUDManager : NetworkBehaviour
{
    public static HUDManager Instance { get; private set; }

    public GameObject HUDContainer;
    public string tipsPanelHeader;
    public string tipsPanelBody;
    public ScreenShakeType? lastShake;

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        HUDContainer = new GameObject("HUDContainer");
        HUDContainer.transform.SetParent(transform);
    }

    /// <summary>
    /// isWarning, useSave and prefsKey are ignored, so the tip is always shown and styled the same.
    /// The game can skip a saved tip that was already seen under prefsKey, and it shows warnings
    /// differently.
    /// </summary>
    public void DisplayTip(string headerText, string bodyText, bool isWarning = false, bool useSave = false, string prefsKey = "LC_Tip1")
    {
        tipsPanelHeader = headerText;
        tipsPanelBody = bodyText;
        Console.WriteLine($"[Tip] {headerText} {bodyText}");
    }

    /// <summary>
    /// Only records the last shake type, which the next call overwrites. The game plays a camera
    /// shake instead.
    /// </summary>
    public void ShakeCamera(ScreenShakeType shakeType) => lastShake = shakeType;
}

public class SpawnableOutsideObject : ScriptableObject
{
    public GameObject prefabToSpawn;
}

[Serializable]
public class SpawnableOutsideObjectWithRarity
{
    public SpawnableOutsideObject spawnableObject;
    public AnimationCurve randomAmount;

    public SpawnableOutsideObjectWithRarity(SpawnableOutsideObject spawnableObject, AnimationCurve randomAmount)
    {
        this.spawnableObject = spawnableObject;
        this.randomAmount = randomAmount;
    }
}

public class IndoorMapHazardType : ScriptableObject
{
    public GameObject prefabToSpawn;
}

[Serializable]
public class IndoorMapHazard
{
    public IndoorMapHazardType hazardType;
    public AnimationCurve numberToSpawn;
}

public class SelectableLevel : ScriptableObject
{
    public string PlanetName;
    public SpawnableOutsideObjectWithRarity[] spawnableOutsideObjects = Array.Empty<SpawnableOutsideObjectWithRarity>();
    public IndoorMapHazard[] indoorMapHazards = Array.Empty<IndoorMapHazard>();
}

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance { get; private set; }

    public Transform spawnedScrapContainer;
    public GameObject mapPropsContainer;
    public int treesBroken;

    private void Awake()
    {
        Instance = this;
        spawnedScrapContainer = new GameObject("SpawnedScrap").transform;
        mapPropsContainer = new GameObject("MapProps");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BreakTreeServerRpc(Vector3 pos, int playerWhoSent) => treesBroken++;

    /// <summary>Landing: the level's outside objects are instantiated and its indoor hazards
    /// instantiated and spawned, each as many as its curve gives, at places from the seed.</summary>
    public void LoadNewLevel(int randomSeed, SelectableLevel newLevel)
    {
        var random = new System.Random(randomSeed);
        Vector3 Place(float y) => new(random.Next(-100, 100), y, random.Next(-100, 100));
        foreach (SpawnableOutsideObjectWithRarity outside in newLevel.spawnableOutsideObjects)
        {
            for (int i = (int)outside.randomAmount.Evaluate((float)random.NextDouble()); i > 0; i--)
            {
                Instantiate(outside.spawnableObject.prefabToSpawn, Place(0), Quaternion.identity, mapPropsContainer.transform);
            }
        }
        foreach (IndoorMapHazard hazard in newLevel.indoorMapHazards)
        {
            for (int i = (int)hazard.numberToSpawn.Evaluate((float)random.NextDouble()); i > 0; i--)
            {
                Instantiate(hazard.hazardType.prefabToSpawn, Place(-200), Quaternion.identity, mapPropsContainer.transform).GetComponent<NetworkObject>().Spawn(true);
            }
        }
    }
}
