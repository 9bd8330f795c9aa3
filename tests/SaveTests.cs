/*
 * Checks that planters, barrels and bee boxes survive the game's save and load, and that saving
 * follows its rules. The host buys each grower with Host.Buy, fills it, and calls SaveGame.
 * Loading is triggered through LoadAttachedVehicle, and the tests read the ES3 keys directly. The
 * restart and save-off cases run in a child process via World.RunChild, whose printed Describe
 * line is compared with the parent's. Each test points currentSaveFileName at its own file and
 * resets it to "LCSaveFile1" at the end, and any NetworkManager flag it flips is set back.
 */
using System;
using Newtonsoft.Json;
using Unity.Netcode;
using Xunit;
using Object = UnityEngine.Object;

namespace NorteNor.Tests;

public class SaveTests
{
    /// <summary>
    /// The keys the mod writes into the save file, which the tests probe with ES3.KeyExists.
    /// </summary>
    const string versionKey = "ObleDorFarmingVersion", plotKey = "ObleDorFarmingPlot", barrelKey = "ObleDorFarmingBarrel", apiaryKey = "ObleDorFarmingApiary";

    /// <summary>
    /// The saving test and the child both call this, so each side has one planter, one barrel and
    /// one bee box to describe.
    /// </summary>
    static (Plot, Barrel, Apiary) Furnish() => (Host.Buy(2).GetComponent<Plot>(), Host.Buy(11).GetComponent<Barrel>(), Host.Buy(16).GetComponent<Apiary>());

    /// <summary>What a restore must bring back, written the same way in both processes.</summary>
    static string Describe(Plot p, Barrel b, Apiary a)
        => $"plot {p.crop?.name} {p.cropID} {string.Join(",", p.cropStages)} {p.life} {p.produceIndex} {p.produceRareIndex} {p.growChance} {p.rareChance} {p.maxValue} "
        + $"{p.useNitrogen}/{p.usePhosphorous}/{p.usePotassium} {p.canAge} {p.posMin} {p.posMax}; barrel {b.index.Value} {b.inputSync.Value} {b.ogValue} "
        + $"{b.GetComponent<InteractTrigger>().hoverTip}; box {a.queenIndex} {string.Join(",", a.hiveIndex)} {a.queenValue} {a.queenMulti} {a.hiveMulti} "
        + $"{a.transform.Find("Queen").gameObject.activeSelf} {a.transform.Find("Hive1").gameObject.activeSelf} {a.GetComponent<InteractTrigger>().hoverTip}";

    /// <summary>
    /// Puts item number item with the given value in the host's hand, then hands the player to the
    /// grower's Place method.
    /// </summary>
    static void Place(Action<GameNetcodeStuff.PlayerControllerB> place, int item, int value)
    {
        Host.Hold(Plugin.itemList[item], value);
        place(World.Player);
    }

    [Fact]
    public void PlantersBarrelsAndBeeBoxesComeBackAfterARestart()
    {
        World.Start();
        GameNetworkManager.Instance.currentSaveFileName = "RestartSave";
        var (plot, barrel, box) = Furnish();
        Host.Hold(World.Seeds()[1]);
        plot.PlantSeed(World.Player);
        World.Day();
        Place(barrel.Place, 5, 20);
        Place(barrel.Place, 5, 21);
        Place(box.Place, 50, 40);
        Place(box.Place, 31, 5);
        Place(box.Place, 33, 5);
        GameNetworkManager.Instance.SaveGame();

        // RunChild returns what the child printed, so the child's Describe line can be searched
        // for this process's line.
        string restored = World.RunChild(nameof(RestartAndLoad), World.Folder);
        Assert.Contains(Describe(plot, barrel, box), restored);
        // Naming the crop makes the check fail if the restore left the plot empty on both sides.
        Assert.Contains("plot CropPotato(Clone)", restored);
        // The growers are destroyed so they are not saved again by later tests.
        foreach (var grower in new Grower[] { plot, barrel, box }) Object.Destroy(grower.gameObject);
        GameNetworkManager.Instance.currentSaveFileName = "LCSaveFile1";
    }

    internal static void RestartAndLoad(string[] args)
    {
        // The child opens the same save folder as the parent.
        World.Begin(null, dawnLib: false, folder: args[0]);
        GameNetworkManager.Instance.currentSaveFileName = "RestartSave";
        // A barrel torn down where the host's network had already stopped stays in the grower list.
        Barrel gone = Host.Buy(11).GetComponent<Barrel>();
        NetworkManager.Singleton.IsHost = false;
        Object.Destroy(gone.gameObject);
        // IsHost is restored before the real growers are bought, so the stale barrel is the only
        // odd entry the load has to pass over.
        NetworkManager.Singleton.IsHost = true;
        var (plot, barrel, box) = Furnish();
        // This call is what runs the mod's load.
        StartOfRound.Instance.LoadAttachedVehicle();
        Console.WriteLine(Describe(plot, barrel, box));
    }

    [Fact]
    public void SaveKeepsItsRulesForOldSavesEmptyKindsClientsAndBrokenEntries()
    {
        World.Start();
        string file = GameNetworkManager.Instance.currentSaveFileName = "RulesSave";
        Plot planted = Host.Buy(2).GetComponent<Plot>();
        Host.Hold(Plugin.itemList[57]);
        planted.PlantSeed(World.Player);
        Barrel barrel = Host.Buy(11).GetComponent<Barrel>();
        GameNetworkManager.Instance.SaveGame();
        // Only kinds that have growers get a key; after the barrel is destroyed, the next save
        // drops the barrel key.
        Assert.True(ES3.KeyExists(plotKey, file) && ES3.KeyExists(barrelKey, file));
        Assert.False(ES3.KeyExists(apiaryKey, file));
        Object.Destroy(barrel.gameObject);
        GameNetworkManager.Instance.SaveGame();
        Assert.False(ES3.KeyExists(barrelKey, file));

        // A version-1 save has no rare chance: the planter takes "Rare Crops" (100 here), not its seed's 5.
        ES3.Save(versionKey, (short)1, file);
        // The new planter loads the old entry, which takes its rare chance from the config.
        Plot old = Host.Buy(2).GetComponent<Plot>();
        StartOfRound.Instance.LoadAttachedVehicle();
        Assert.Equal((planted.produceIndex, planted.cropID, (short)100), (old.produceIndex, old.cropID, old.rareChance));
        Assert.Equal(5, planted.rareChance);

        // A client neither saves nor loads.
        ES3.DeleteKey(plotKey, file);
        // The plot key is deleted first, so its absence after a client save shows the client wrote
        // nothing.
        NetworkManager.Singleton.IsServer = false;
        GameNetworkManager.Instance.SaveGame();
        Assert.False(ES3.KeyExists(plotKey, file));
        NetworkManager.Singleton.IsServer = true;
        GameNetworkManager.Instance.SaveGame();
        Plot third = Host.Buy(2).GetComponent<Plot>();
        NetworkManager.Singleton.IsServer = false;
        StartOfRound.Instance.LoadAttachedVehicle();
        // Loading as a client leaves the new planter at the empty value of -1.
        Assert.Equal(-1, third.produceIndex);
        NetworkManager.Singleton.IsServer = true;

        // A broken grower is logged and the game's own save still happens; a broken plot loads empty.
        var broken = Object.Instantiate(Plugin.instance.unlockList[2].prefabObject).GetComponent<Plot>();
        // Deleting "FileGameVers" first means its return proves the game's own save ran despite
        // the broken grower.
        HarmonyPatches.growers.Add(broken);
        ES3.DeleteKey("FileGameVers", file);
        GameNetworkManager.Instance.SaveGame();
        Assert.Contains("Issue while saving Farming and Cooking custom info. Aborting to prevent save break.", World.Log);
        Assert.True(ES3.KeyExists("FileGameVers", file));
        HarmonyPatches.growers.Remove(broken);
        // A plot entry with only a produce field makes loading fail for the plot it is given to.
        ES3.Save(plotKey, "[{\"produce\":39}]", file);
        StartOfRound.Instance.LoadAttachedVehicle();
        Assert.Contains("Issue while loading current plot data. Loading defaults and progressing to next plot.", World.Log);
        Assert.Equal((-1, -1), (third.produceIndex, third.cropID));
        foreach (Plot plot in new[] { planted, old, third, broken }) Object.Destroy(plot.gameObject);
        GameNetworkManager.Instance.currentSaveFileName = "LCSaveFile1";
    }

    [Fact]
    public void WithTheSaveSystemOffNothingIsWrittenOrRead() => World.RunChild(nameof(SaveOffStart));

    internal static void SaveOffStart(string[] args)
    {
        World.Begin("[Features]\nEnable Save System = false\n", dawnLib: false);
        string file = GameNetworkManager.Instance.currentSaveFileName;
        Plot plot = Host.Buy(2).GetComponent<Plot>();
        Host.Hold(World.Seeds()[0]);
        plot.PlantSeed(Host.player);
        GameNetworkManager.Instance.SaveGame();
        Assert.True(ES3.KeyExists("FileGameVers", file));
        // The game's save still writes its own key, but neither mod key appears.
        Assert.False(ES3.KeyExists(versionKey, file) || ES3.KeyExists(plotKey, file));

        // Writing valid mod data by hand shows that loading is also skipped while the save system
        // is off.
        ES3.Save(versionKey, (short)2, file);
        ES3.Save(plotKey, JsonConvert.SerializeObject(new[] { new Plot.Save(plot).GetInfo() }), file);
        Plot empty = Host.Buy(2).GetComponent<Plot>();
        StartOfRound.Instance.LoadAttachedVehicle();
        Assert.Equal(-1, empty.produceIndex);
    }
}
