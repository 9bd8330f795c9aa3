/*
 * Checks what happens around a round: the store text, tags and fertilizer data on vanilla items,
 * forage weights and landing, custom recipes, the fridge stack, grindable corpses, the aim game
 * and tomato seeds from felled trees. Tags reads an item prefab's ingredient list. TerminalWith
 * builds a terminal whose keywords all share one node, so the store patch can be run on short
 * lists. Each test starts its own world and checks the log for warnings about skipped settings.
 */
using System.Collections.Generic;
using System.Linq;
using LethalLevelLoader;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NorteNor.Tests;

public class RoundTests
{
    static List<short> Tags(Item item) => item.spawnPrefab.GetComponent<RalleZoCraft.Ingredient>().ingredient;

    static Terminal TerminalWith(int keywords, string text)
    {
        var scene = new GameObject("Terminal");
        // The object stays inactive while the node list is filled, so the terminal's Awake runs
        // only on activation, with the keywords already in place.
        scene.SetActive(false);
        var terminal = scene.AddComponent<Terminal>();
        terminal.terminalNodes = ScriptableObject.CreateInstance<TerminalNodesList>();
        var node = new TerminalNode { displayText = text };
        // Every keyword points at the same node, so index 7 reads the text that the patch may have
        // changed.
        terminal.terminalNodes.allKeywords = Enumerable.Range(0, keywords).Select(_ => new TerminalKeyword { specialKeywordResult = node }).ToArray();
        scene.SetActive(true);
        return terminal;
    }

    [Fact]
    public void StoreListsEveryFurniturePieceWithItsPrice()
    {
        World.Start();
        // Builds the expected block from the registered pieces, in order, each with its cost.
        string list = string.Concat(Plugin.extMod.ExtendedUnlockableItems.Select(u => $"\n* {u.UnlockableItem.unlockableName}    //    Price: ${u.ItemCost}"));
        string text = Host.terminal.terminalNodes.allKeywords[7].specialKeywordResult.displayText;
        Assert.Contains("\n\nSHIP UPGRADES:" + list + "\n[upgrades]", text);
        Assert.Contains("\n* Planter Shelf    //    Price: $325\n", text);

        // With eight keywords but no upgrades heading, the text comes back unchanged.
        Assert.Equal("Welcome.\nITEMS:\n", TerminalWith(8, "Welcome.\nITEMS:\n").terminalNodes.allKeywords[7].specialKeywordResult.displayText);
        // With only two keywords the store node is not found, and only a log message is left.
        TerminalWith(2, "SHIP UPGRADES:");
        Assert.Contains("Could not find vanilla store terminal node!", World.Log);
    }

    [Fact]
    public void RoundStartTagsVanillaItemsAndAddsFertilizer()
    {
        World.Start();
        Assert.Equal(new short[] { 7, 10 }, Tags(World.Vanilla("Apple")));
        Assert.Equal(new short[] { 7, 8 }, Tags(World.Vanilla("Grapes")));
        Assert.Equal(new short[] { 2 }, Tags(World.Vanilla("Meat cube")));
        Assert.Equal(new short[] { 0 }, Tags(World.Vanilla("Ear")));
        // Bone and the poop bucket get a seed component with type -1 and their own nitrogen,
        // phosphorous and potassium use.
        Seed bone = World.Vanilla("Bone").spawnPrefab.GetComponent<Seed>();
        Assert.Equal((-1, 4, 20, 0), (bone.type, bone.useNitrogen, bone.usePhosphorous, bone.usePotassium));
        Seed bucket = World.Vanilla("Poop bucket").spawnPrefab.GetComponent<Seed>();
        Assert.Equal((-1, 75, 30, 75), (bucket.type, bucket.useNitrogen, bucket.usePhosphorous, bucket.usePotassium));
        // A malformed fertilizer setting is skipped with this log line.
        Assert.Contains("Invalid fertilizer config input! Skipping.", World.Log);
    }

    [Fact]
    public void ForageIsWeightedOntoLevelsAndLandsWithThem()
    {
        World.Start();
        var burst = World.Asset<SpawnableOutsideObject>("Asset/Hazard/Bush0.asset");
        var mandrake = World.Asset<SpawnableOutsideObject>("Asset/Hazard/Bush2.asset");
        var anglow = World.Asset<IndoorMapHazardType>("Asset/Hazard/Bush1.asset");
        // Reads each matching entry's spawn curve at time 0, so a level with the bush listed three
        // times gives three values.
        float[] Weights(SelectableLevel level, SpawnableOutsideObject bush) => level.spawnableOutsideObjects.Where(s => s.spawnableObject == bush).Select(s => s.randomAmount.Evaluate(0)).ToArray();
        SelectableLevel[] levels = StartOfRound.Instance.levels;
        // The extended levels line up with StartOfRound's levels by index.
        Assert.Equal(new[] { "Experimentation", "Vow", "Titan" }, PatchedContent.ExtendedLevels.Select(l => l.NumberlessPlanetName));
        Assert.Equal(new float[] { 2 }, Weights(levels[0], burst));
        Assert.Equal(new float[] { 2, 20, 20 }, Weights(levels[1], burst));
        Assert.Equal(new float[] { 1, 4, 4 }, Weights(levels[1], mandrake));
        Assert.Equal(new float[] { 1, 3 }, Weights(levels[2], mandrake));
        // A malformed per-moon setting is logged and skipped, not applied.
        Assert.Contains("Invalid config input for hazard by moon. Skipping this iteration", World.Log);
        // Every level gets exactly one anglowberry hazard entry, spawning 7.
        Assert.All(levels, l => Assert.Equal(new float[] { 7 }, l.indoorMapHazards.Where(h => h.hazardType == anglow).Select(h => h.numberToSpawn.Evaluate(0))));
        Assert.Contains(anglow.prefabToSpawn, RalleZoCraft.Plugin.hazardInside);

        Transform props = RoundManager.Instance.mapPropsContainer.transform;
        int before = props.childCount;
        // Loading Vow with seed 7 lands 42 burstberries, 9 mandrakes and 7 anglowberries, and
        // every one of them is spawned on the network.
        RoundManager.Instance.LoadNewLevel(7, levels[1]);
        Transform[] landed = props.Cast<Transform>().Skip(before).ToArray();
        Assert.Equal(42, landed.Count(t => t.GetComponentInChildren<BurstBerry>() != null));
        Assert.Equal(9, landed.Count(t => t.GetComponent<GenericForage>() != null));
        Assert.Equal(7, landed.Count(t => t.GetComponentInChildren<AnglowBerry>() != null));
        Assert.All(landed, t => Assert.True(t.GetComponent<NetworkObject>().IsSpawned));
    }

    [Fact]
    public void CustomRecipesFromTheSettingsLandInTheirMachines()
    {
        World.Start();
        Assert.Equal(7, Plugin.grill.Count);
        // The custom grill recipe comes from the settings, with two products, two ingredient
        // pairs, two tools and its quantities.
        RalleZoCraft.Recipe custom = Plugin.grill[6];
        Assert.Equal(new[] { RalleZoCraft.Plugin.itemList[1], Plugin.itemList[39] }, custom.products);
        Assert.Equal(new short[][] { new short[] { 23, 2 }, new short[] { 16, 1 } }, custom.ingredients);
        Assert.Equal(new short[] { 0, 3 }, custom.tools);
        Assert.Equal((3, 3, 2, 7), (custom.minQuantity, custom.maxQuantity, custom.productAmount, custom.priority));
        // The oven keeps its nine recipes because the invalid custom recipe is skipped.
        Assert.Equal(9, Plugin.oven.Count);
        Assert.Contains("Invalid config for Custom Recipes for Willow Farming and Cooking.", World.Log);
        // The rack mask holds only layer 6; the forage mask holds layers 3 and 19.
        Assert.Equal(1 << 6, Rack.propsMask);
        Assert.Equal(1 << 3 | 1 << 19, Forage.layerMask);
    }

    [Fact]
    public void RoundAwakeFitsTheFridgeStackAndTagsVanillaItems()
    {
        World.Start();
        // Unlockable 30 is the fridge; the stack is added both as a clone and under the bottom
        // door.
        Transform fridge = StartOfRound.Instance.unlockablesList.unlockables[30].prefabObject.transform;
        Assert.NotNull(fridge.Find("FridgeStack(Clone)"));
        Assert.NotNull(fridge.Find("FridgeBody/FridgeDoorBottom/FridgeStack0"));
        Assert.Contains((short)28, Tags(World.Vanilla("Cookie pan")));
        Assert.Contains((short)21, Tags(World.Vanilla("Hive")));
        Assert.Contains((short)71, Tags(World.Vanilla("Egg")));
        Assert.Contains((short)72, Tags(World.Vanilla("Red soda")));
        Assert.Contains(World.Vanilla("Ear"), Plugin.fishInt);
        Assert.Contains(World.Vanilla("Hand"), Plugin.fishInt);
        Item soda = World.Vanilla("Red soda");
        Assert.Same(soda, Plugin.instance.unlockList[7].prefabObject.transform.Find("ObjectPlacements/Anim0/Door0/Soda0").GetComponent<RalleZoCraft.Stack>().item);
        // Soda0 must reuse the red soda's texture.
        Assert.Same(soda.spawnPrefab.GetComponent<MeshRenderer>().sharedMaterials[0].mainTexture, World.Asset<Material>("Material/Soda0.mat").mainTexture);

        // Buying piece 2 registers its plot as a grower, and a new StartOfRound clears the growers
        // list.
        GameObject planter = Host.Buy(2);
        Assert.Contains(planter.GetComponent<Plot>(), HarmonyPatches.growers);
        new GameObject("StartOfRound").AddComponent<StartOfRound>();
        Assert.Empty(HarmonyPatches.growers);
        Object.Destroy(planter);
    }

    [Fact]
    public void CorpsesAndTheCaveDwellerBabyBecomeGrindable()
    {
        World.Start();
        foreach (string name in new[] { "Body", "Maneater" })
        {
            // The ingredient tag is added only to the spawned copy; the prefab itself stays
            // without one.
            GameObject spawned = Object.Instantiate(World.Vanilla(name).spawnPrefab);
            Assert.Equal(new short[] { 0 }, spawned.GetComponent<RalleZoCraft.Ingredient>().ingredient);
            Assert.Null(World.Vanilla(name).spawnPrefab.GetComponent<RalleZoCraft.Ingredient>());
            Object.Destroy(spawned);
        }
    }

    [Fact]
    public void AimGameSitsHiddenUnderTheHud()
    {
        World.Start();
        // The aim game is searched for including inactive children, because it sits hidden under
        // the HUD.
        AimGame aim = HUDManager.Instance.HUDContainer.GetComponentInChildren<AimGame>(true);
        Assert.Same(aim, AimGame.Instance);
        Assert.False(aim.game.activeSelf);
    }

    [Fact]
    public void FelledTreeMayDropATomatoSeed()
    {
        World.Start();
        Transform scrap = RoundManager.Instance.spawnedScrapContainer;
        // These two seeds make the roll land at or below the drop setting and above it.
        int drops = World.SeedWhere(100, roll => roll <= LorrolorCookedConfig.seedTomato0Drop.Value);
        int misses = World.SeedWhere(100, roll => roll > LorrolorCookedConfig.seedTomato0Drop.Value);
        int before = scrap.childCount;
        // A missed roll spawns nothing, and with hosting off even a hitting roll spawns nothing.
        Random.InitState(misses);
        RoundManager.Instance.BreakTreeServerRpc(new Vector3(4, 0, 9), 0);
        GameNetworkManager.Instance.isHostingGame = false;
        Random.InitState(drops);
        RoundManager.Instance.BreakTreeServerRpc(new Vector3(4, 0, 9), 0);
        GameNetworkManager.Instance.isHostingGame = true;
        Assert.Equal(before, scrap.childCount);

        // As host with a hitting roll, the tree drops the tomato seed where it was felled, already
        // spawned on the network.
        Random.InitState(drops);
        RoundManager.Instance.BreakTreeServerRpc(new Vector3(4, 0, 9), 0);
        var seed = scrap.GetChild(before).GetComponent<GrabbableObject>();
        Assert.Same(Plugin.itemList[41], seed.itemProperties);
        Assert.Equal(new Vector3(4, 0, 9), seed.transform.position);
        Assert.True(seed.IsSpawned);
        Object.Destroy(seed.gameObject);
    }
}
