/*
 * Checks how content is registered at load under either library. By default it goes through
 * LethalLevelLoader: plain items are not buyable, seeds cost 15, fertilizer costs 35, and the 21
 * furniture pieces take their prices from the settings listed in Prices. Two tests run a fresh
 * child world through World.RunChild, found by method name, to turn on DawnLib or the looks
 * options. One test pins the first recipes of each machine by product index.
 */
using System.Linq;
using BepInEx.Configuration;
using Dawn;
using LethalLevelLoader;
using UnityEngine;
using Xunit;

namespace NorteNor.Tests;

public class LoadTests
{
    /// <summary>The price setting of each furniture piece, by its index in Furniture.asset.</summary>
    static ConfigEntry<int>[] Prices() => new[]
    {
        LorrolorCookedConfig.grinder0Cost, LorrolorCookedConfig.crockpot0Cost, LorrolorCookedConfig.plot0Cost, LorrolorCookedConfig.oven0Cost,
        LorrolorCookedConfig.plot0Cost, LorrolorCookedConfig.plot0Cost, LorrolorCookedConfig.grill0Cost, LorrolorCookedConfig.fridge0Cost,
        LorrolorCookedConfig.oven1Cost, LorrolorCookedConfig.plot1Cost, LorrolorCookedConfig.plot1Cost, LorrolorCookedConfig.barrel0Cost,
        LorrolorCookedConfig.barrel0Cost, LorrolorCookedConfig.rack0Cost, LorrolorCookedConfig.plot2Cost, LorrolorCookedConfig.blender0Cost,
        LorrolorCookedConfig.apiary0Cost, LorrolorCookedConfig.plot0Cost, LorrolorCookedConfig.icecreamer0Cost, LorrolorCookedConfig.seedMaker0Cost,
        LorrolorCookedConfig.pantry0Cost,
    };

    /// <summary>
    /// The three bush prefabs, which must be network prefabs of LethalLevelLoader under either
    /// library.
    /// </summary>
    static GameObject[] Bushes() => new[] { 0, 1, 2 }.Select(i => World.Asset<GameObject>($"Prefab/Forage/Bush{i}.prefab")).ToArray();

    [Fact]
    public void LoadRegistersContentThroughLethalLevelLoader()
    {
        World.Start();
        Assert.DoesNotContain("Error loading", World.Log);
        Assert.Contains(Plugin.extMod, PatchedContent.ExtendedMods);
        var items = Plugin.extMod.ExtendedItems;
        Assert.Equal(78, Plugin.itemList.Count);
        // Only seeds and fertilizer are buyable; every item in the plugin's own list is registered
        // as not buyable.
        Assert.All(Plugin.itemList, i => Assert.False(items.Single(e => e.Item == i).IsBuyableItem));
        Assert.All(World.Seeds(), s => Assert.True(items.Single(e => e.Item == s).IsBuyableItem && s.creditsWorth == 15));
        Assert.True(items.Single(e => e.Item == World.Fertilizer()).IsBuyableItem && World.Fertilizer().creditsWorth == 35);

        ConfigEntry<int>[] prices = Prices();
        Assert.Equal(21, Plugin.extMod.ExtendedUnlockableItems.Count);
        // Each unlockable is matched to its piece by reference and must carry the current value of
        // that piece's setting.
        for (int i = 0; i < 21; i++)
        {
            Assert.Equal(prices[i].Value, Plugin.extMod.ExtendedUnlockableItems.Single(u => u.UnlockableItem == Plugin.instance.unlockList[i]).ItemCost);
        }
        // Piece 16's child Queen must have its audio volume set to 0.25.
        Assert.Equal(0.25f, Plugin.instance.unlockList[16].prefabObject.transform.Find("Queen").GetComponent<AudioSource>().volume);
        Assert.All(Bushes(), b => Assert.Contains(b, LethalLevelLoaderNetworkManager.networkPrefabs));

        // Seeds are tuned from the settings; the second tomato seed keeps its own rare chance.
        Seed carrot = World.Seeds()[0].spawnPrefab.GetComponent<Seed>();
        // The first seed's grow chance, rare chance and maximum value come from the settings: 10,
        // 100 and 30.
        Assert.Equal((10, 100, 30), (carrot.growChance, carrot.rareChance, carrot.maxValue));
        Assert.Equal(100, Plugin.itemList[41].spawnPrefab.GetComponent<Seed>().rareChance);
        Assert.Equal(5, Plugin.itemList[57].spawnPrefab.GetComponent<Seed>().rareChance);

        // Insectophobia and immersion are off here: the queens and the fertilizer keep their looks.
        Assert.Null(Plugin.itemList[28].spawnPrefab.GetComponent<MeshFilter>().sharedMesh);
        Assert.Single(World.Fertilizer().spawnPrefab.GetComponent<MeshRenderer>().sharedMaterials);
    }

    [Fact]
    public void BuiltInRecipesAreInTheirMachines()
    {
        World.Start();
        // Products takes the first product of each of the first count recipes; Items turns indexes
        // into items.
        Item[] Products(System.Collections.Generic.IEnumerable<RalleZoCraft.Recipe> list, int count) => list.Take(count).Select(r => r.products[0]).ToArray();
        Item[] Items(params int[] indexes) => indexes.Select(i => Plugin.itemList[i]).ToArray();
        Assert.Equal(Items(0, 7, 49, 29), Products(Plugin.grinder, 4));
        // The grinder's fourth recipe gives two products, the same pair as the crusher's only
        // recipe.
        Assert.Equal(Items(29, 30), Plugin.grinder[3].products);
        Assert.Equal(Items(15, 17, 23, 24), Products(Plugin.blender, 4));
        Assert.Equal(new[] { Plugin.itemList[57] }.Concat(World.Seeds()).Concat(Items(76, 77)), Products(Plugin.seeder, 8));
        Assert.Equal(Items(12, 58, 3, 2, 72), Products(Plugin.crockpot, 5));
        Assert.Equal(Items(12, 27, 9, 4, 4, 8, 75, 43, 44), Products(Plugin.oven, 9));
        Assert.Equal(Items(12, 11, 10, 13, 45, 46), Products(Plugin.grill, 6));
        Assert.Equal(Items(52, 53, 54), Products(Plugin.icecreamer, 3));
        Assert.Equal(Items(33, 63, 34, 59, 60, 61, 62, 47, 37, 38, 42, 51), Products(RalleZoCraft.Plugin.workbench, 12));
        Assert.Equal(Items(29, 30), RalleZoCraft.Plugin.crusher.Single().products);

        // The second crockpot recipe is checked field by field, including its ingredient pairs and
        // value rule.
        RalleZoCraft.Recipe pie = Plugin.crockpot[1];
        Assert.Equal(new short[][] { new short[] { 23, 1 }, new short[] { 16, 1 }, new short[] { 42, 1 } }, pie.ingredients);
        Assert.Equal((3, 4, 1, 5, 10, 0.25f), (pie.minQuantity, pie.maxQuantity, pie.productAmount, pie.priority, pie.valueMinimum, pie.valueMultiplier));
    }

    [Fact]
    public void WithDawnLibTheContentIsDefinedThere() => World.RunChild(nameof(DawnLibStart));

    internal static void DawnLibStart(string[] args)
    {
        // Starts with no settings text and with DawnLib enabled.
        World.Begin(null, dawnLib: true);
        // Nothing is registered through LethalLevelLoader's extended mod in this mode.
        Assert.DoesNotContain(Plugin.extMod, PatchedContent.ExtendedMods);
        Assert.Empty(Plugin.extMod.ExtendedItems);
        foreach (Item item in Plugin.itemList.Concat(World.Seeds()).Append(World.Fertilizer()))
        {
            // Each item is keyed by the mod's prefix and the item's name.
            DawnItemInfo info = DawnLib.items[$"NorteNor:{item.name}"];
            Assert.Same(item, info.Item);
            // Plain items have no cost, the fertilizer costs 35 and every seed 15.
            Assert.Equal(Plugin.itemList.Contains(item) ? null : item == World.Fertilizer() ? 35 : 15, info.Cost);
            Assert.Contains(item.spawnPrefab, DawnLib.networkPrefabs);
        }
        ConfigEntry<int>[] prices = Prices();
        for (int i = 0; i < 21; i++)
        {
            UnlockableItem piece = Plugin.instance.unlockList[i];
            Assert.Equal(prices[i].Value, DawnLib.unlockables[$"NorteNor:{piece.unlockableName}"].Cost);
            Assert.Contains(piece.prefabObject, DawnLib.networkPrefabs);
            Assert.Contains(piece, StartOfRound.Instance.unlockablesList.unlockables);
        }
        // The bushes still go to LethalLevelLoader's network prefabs in this mode.
        Assert.All(Bushes(), b => Assert.Contains(b, LethalLevelLoaderNetworkManager.networkPrefabs));
        Assert.Contains(Plugin.itemList[5], StartOfRound.Instance.allItemsList.itemsList);
    }

    [Fact]
    public void InsectophobiaAndImmersionChangeTheLooks() => World.RunChild(nameof(OptionsStart));

    internal static void OptionsStart(string[] args)
    {
        // The settings text turns on both insectophobia mode and the immersion option.
        World.Begin("[Features]\nINSECTOPHOBIA MODE = true\nDisable Immersion Breaks = true\n", dawnLib: false);
        Material Look(string name) => World.Asset<Material>($"Material/{name}.mat");
        AudioClip squeeze = World.Asset<AudioClip>("Audio/PlushieSqueeze.ogg");
        // Each queen index is paired with the bee and colour materials it must wear.
        foreach (var (index, bee, colour) in new[] { (28, "Bee1", "Wax0"), (48, "Bee2", "Veggie0"), (50, "Bee3", "Tomato0") })
        {
            Item queen = Plugin.itemList[index];
            Assert.Same(World.Asset<Mesh>("Mesh/fumo0.mesh"), queen.spawnPrefab.GetComponent<MeshFilter>().sharedMesh);
            Assert.Equal(new[] { Look("fumo0"), Look(bee), Look(colour), Look("Beige0"), Look("Fridge0") }, queen.spawnPrefab.GetComponent<MeshRenderer>().sharedMaterials);
            Assert.Same(squeeze, queen.spawnPrefab.GetComponent<AudioSource>().clip);
            // The squeeze sound serves for both grabbing and dropping, and the queen is held with
            // both hands.
            Assert.True(queen.grabSFX == squeeze && queen.dropSFX == squeeze && queen.twoHandedAnimation);
        }
        // The fertilizer's materials are replaced by these two.
        Assert.Equal(new[] { Look("Fertilizer0"), Look("Soil0") }, World.Fertilizer().spawnPrefab.GetComponent<MeshRenderer>().sharedMaterials);
    }
}
