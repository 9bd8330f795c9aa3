/*
 * Loads this mod's asset bundle when the plugin starts, then sets up its items, seeds, furniture
 * and recipes in a single pass through Awake. Awake reads config through LorrolorCookedConfig,
 * tunes the seed prefabs, applies Harmony patches, and then sends each item and unlockable through
 * either DawnLib or LethalLevelLoader. The Item and Unlockable helpers check the alt flag on every
 * call, so clearing alt partway through moves every later registration to LethalLevelLoader.
 * Recipes go into this class's static per-machine lists and into RalleZoCraft's workbench and
 * crusher lists. The ExtendedMod is handed to LethalLevelLoader last, and only if alt is false at
 * the end.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using Dawn;
using HarmonyLib;
using LethalLevelLoader;
using RalleZoCraft;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace NorteNor
{
    /// <summary>
    /// DawnLib is a soft dependency, so the plugin loads without it and Awake checks for it at
    /// runtime. RalleZo.Craft is a hard dependency, so it loads first and its static item and
    /// recipe lists already exist when Awake reads them.
    /// </summary>
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("com.github.teamxiaolan.dawnlib", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("RalleZo.Craft")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID also serves as the Harmony instance ID, which groups this plugin's patches
        /// under one owner.
        /// </summary>
        private const string GUID = "ObleDor.FarmAndCook";
        private const string NAME = "ObleDor - Farming and Cooking Mod";
        private const string VERSION = "1.6.0";
        /// <summary>
        /// Used as the namespace for every DawnLib key built in UnlockableAlt and ItemAlt.
        /// </summary>
        public const string NAMESPACE = "NorteNor";

        private readonly Harmony harmony = new Harmony(GUID);
        internal static ManualLogSource mls;
        /// <summary>
        /// Stays loaded for the plugin's lifetime, since every asset load in Awake reads from it.
        /// </summary>
        public static AssetBundle bundle;

        /// <summary>
        /// Read only by index in Awake: indices 0 to 20 are all used, so the furniture asset must
        /// hold at least 21 unlockables in the expected order.
        /// </summary>
        public UnlockableItem[] unlockList;
        /// <summary>
        /// Awake reads indices up to 77, so the item asset must list at least 78 items. The asset's
        /// order decides which item each index means.
        /// </summary>
        public static List<Item> itemList;
        public static HashSet<Item> bodyHash = new HashSet<Item>();
        /// <summary>
        /// Filled once in Awake with nine crop prefabs, including three separate tomato prefabs.
        /// </summary>
        public static List<GameObject> cropList = new List<GameObject>();
        /// <summary>
        /// Built in Awake from a mix of RalleZoCraft items and this mod's items; itemList[73]
        /// appears in both fishExt and fishInt.
        /// </summary>
        public static List<Item> fishExt;
        public static List<Item> fishInt;

        public static Plugin instance;
        internal static ExtendedMod extMod;
        /// <summary>
        /// True means items and unlockables go through DawnLib; false means they are collected into
        /// extMod for LethalLevelLoader.
        /// </summary>
        private bool alt;

        /// <summary>
        /// Each machine has its own static recipe list, filled by RegisterRecipe calls in Awake.
        /// </summary>
        public static List<Recipe> grinder = new List<Recipe>();
        public static List<Recipe> blender = new List<Recipe>();
        public static List<Recipe> seeder = new List<Recipe>();
        public static List<Recipe> crockpot = new List<Recipe>();
        public static List<Recipe> oven = new List<Recipe>();
        public static List<Recipe> grill = new List<Recipe>();
        public static List<Recipe> icecreamer = new List<Recipe>();

        void Awake()
        {
            // Set first so the static instance is available before any other setup runs.
            instance = this;
            // Must run before any LorrolorCookedConfig value is read below.
            LorrolorCookedConfig.SetupConfig(Config);
            mls = BepInEx.Logging.Logger.CreateLogSource(NAME);
            mls = Logger;
            // The asset bundle file is expected next to the plugin DLL, under the name
            // "lorrolorcooked".
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string bundlePath = Path.Combine(location, "lorrolorcooked");
            // AssetBundle.LoadFromFile returns null if the file is missing, and then the first
            // LoadAsset call below throws and stops Awake.
            bundle = AssetBundle.LoadFromFile(bundlePath);

            // ToArray copies the unlockables into an array, so the index lookups below read that
            // snapshot.
            unlockList = bundle.LoadAsset<UnlockablesList>("Assets/LorrolorCooked/Asset/Furniture.asset").unlockables.ToArray();
            itemList = bundle.LoadAsset<AllItemsList>("Assets/LorrolorCooked/Asset/Item.asset").itemsList;
            cropList.AddRange(
            [
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropCarrot.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropPotato.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropWheat.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropGrape.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropSprout.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropTomato0.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropTomato1.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropTomato2.prefab"),
                bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Crop/CropScallion.prefab")
            ]);
            // In the LethalLevelLoader path, extMod collects every ExtendedItem and
            // ExtendedUnlockableItem until it is registered at the end of Awake.
            extMod = bundle.LoadAsset<ExtendedMod>("Assets/LorrolorCooked/LorrolorCooked.asset");
            // Only indices 0 to 4 are used. The Seed calls below pair them, in order, with the
            // carrot, potato, wheat, grape0 and grape1 settings.
            Item[] seedArray = bundle.LoadAsset<AllItemsList>("Assets/LorrolorCooked/Asset/Seed.asset").itemsList.ToArray();

            // These lists mix this mod's items with RalleZoCraft's list; the dependency above has
            // that plugin fill its itemList before this Awake runs. The capacities match the entry
            // counts, 7 and 5.
            fishExt = new List<Item>(7)
            {
                RalleZoCraft.Plugin.itemList[4], RalleZoCraft.Plugin.itemList[8], itemList[35], itemList[36], itemList[55], itemList[56], itemList[73]
            };
            fishInt = new List<Item>(5)
            {
                RalleZoCraft.Plugin.itemList[0], RalleZoCraft.Plugin.itemList[5], itemList[64], itemList[65], itemList[73]
            };
            // Only decides the starting route; the catch block further down can still clear alt.
            if (Chainloader.PluginInfos.ContainsKey("com.github.teamxiaolan.dawnlib"))
            {
                alt = true;
            }

            // One shared rare chance is applied to the first six seeds configured below.
            short rareGrow = (short)LorrolorCookedConfig.rareGrow.Value;
            // Each seed item's spawn prefab carries a Seed component, and its values are set here
            // before any item is registered.
            Seed(seedArray[0].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.carrotGrow.Value, rareGrow, (short)LorrolorCookedConfig.carrotMax.Value);
            Seed(seedArray[1].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.potatoGrow.Value, rareGrow, (short)LorrolorCookedConfig.potatoMax.Value);
            Seed(seedArray[2].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.wheatGrow.Value, rareGrow, (short)LorrolorCookedConfig.wheatMax.Value);
            Seed(seedArray[3].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.grape0Grow.Value, rareGrow, (short)LorrolorCookedConfig.grape0Max.Value);
            Seed(seedArray[4].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.grape1Grow.Value, rareGrow, (short)LorrolorCookedConfig.grape1Max.Value);
            // itemList[41] and itemList[57] come from the main item list rather than Seed.asset,
            // and both use the tomato settings.
            Seed(itemList[41].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.tomatoGrow.Value, rareGrow, (short)LorrolorCookedConfig.tomatoMax.Value);
            // The three-argument overload would set rareChance; this two-argument call leaves
            // itemList[57]'s rareChance as stored in the asset.
            Seed(itemList[57].spawnPrefab.GetComponent<Seed>(), (short)LorrolorCookedConfig.tomatoGrow.Value, (short)LorrolorCookedConfig.tomatoMax.Value);

            // HarmonyPatches is always applied; SavePatches is added only when the save option is
            // on.
            harmony.PatchAll(typeof(HarmonyPatches));
            if (LorrolorCookedConfig.save.Value)
            {
                harmony.PatchAll(typeof(SavePatches));
            }
            // With noBug on, three items get a shared mesh, a per-item set of materials and a
            // squeeze sound before they are registered.
            if (LorrolorCookedConfig.noBug.Value)
            {
                Mesh plushMesh = bundle.LoadAsset<Mesh>("Assets/LorrolorCooked/Mesh/fumo0.mesh");
                // These three materials fill slots 0, 3 and 4 in every array below; only slots 1
                // and 2 differ per item.
                Material[] furMat =
                [
                    bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/fumo0.mat"),
                    bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Beige0.mat"),
                    bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Fridge0.mat"),
                ];
                AudioClip squeeze = bundle.LoadAsset<AudioClip>("Assets/LorrolorCooked/Audio/PlushieSqueeze.ogg");
                // Materials map to the mesh's submeshes by index, so each array keeps five entries
                // in the same slot order.
                NoBug(itemList[28], plushMesh, [furMat[0], bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Bee1.mat"), bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Wax0.mat"), furMat[1], furMat[2]], squeeze);
                NoBug(itemList[48], plushMesh, [furMat[0], bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Bee2.mat"), bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Veggie0.mat"), furMat[1], furMat[2]], squeeze);
                NoBug(itemList[50], plushMesh, [furMat[0], bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Bee3.mat"), bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Tomato0.mat"), furMat[1], furMat[2]], squeeze);
            }
            // If the first pass throws, the error is logged, alt is cleared and the items not yet
            // registered go through LethalLevelLoader. Every later Item and Unlockable call then
            // uses that loader too, as does the final RegisterExtendedMod.
            int defined = 0;
            // Items registered before a throw stay with whatever loader took them, and only the
            // remaining items are retried.
            try
            {
                foreach (Item item in itemList)
                {
                    Item(item);
                    // Incremented only after Item returns, so defined counts finished items. If
                    // item 10 throws, defined is 10, and GetRange(10, Count - 10) retries from
                    // that failing item onward.
                    defined++;
                }
            }
            catch (System.Exception e)
            {
                mls.LogError($"Issue while registering items, registering the rest through LethalLevelLoader: {e}");
                alt = false;
                foreach (Item item in itemList.GetRange(defined, itemList.Count - defined))
                {
                    Item(item);
                }
            }
            // Every seed in Seed.asset gets the same shop price.
            foreach (Item seed in seedArray)
            {
                // The second argument selects the Item(Item, int) overload, so seeds are marked
                // buyable. The one-argument calls above bind to Item(Item), which never makes an
                // item buyable.
                Item(seed, LorrolorCookedConfig.seed0Cost.Value);
            }
            Item fertilizer = bundle.LoadAsset<Item>("Assets/LorrolorCooked/Asset/Item/Fertilizer0.asset");
            if (LorrolorCookedConfig.immersion.Value)
            {
                // With immersion on, the fertilizer prefab's second material is set to Soil0.
                MeshRenderer meshRenderer = fertilizer.spawnPrefab.GetComponent<MeshRenderer>();
                // The new list keeps only the original first material, so any materials after
                // index 1 are dropped.
                meshRenderer.SetSharedMaterials(new List<Material>(2) { meshRenderer.sharedMaterials[0], bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Soil0.mat") });
            }
            Item(fertilizer, LorrolorCookedConfig.fertilizer0Cost.Value);
            // The indices are not in order, but each of 0 to 20 is used once. Several share a
            // price: plot0Cost covers 2, 4, 5 and 17, plot1Cost covers 9 and 10, and barrel0Cost
            // covers 11 and 12.
            Unlockable(unlockList[0], LorrolorCookedConfig.grinder0Cost.Value);
            Unlockable(unlockList[15], LorrolorCookedConfig.blender0Cost.Value);
            Unlockable(unlockList[1], LorrolorCookedConfig.crockpot0Cost.Value);
            Unlockable(unlockList[3], LorrolorCookedConfig.oven0Cost.Value);
            Unlockable(unlockList[6], LorrolorCookedConfig.grill0Cost.Value);
            Unlockable(unlockList[8], LorrolorCookedConfig.oven1Cost.Value);
            Unlockable(unlockList[7], LorrolorCookedConfig.fridge0Cost.Value);
            Unlockable(unlockList[2], LorrolorCookedConfig.plot0Cost.Value);
            Unlockable(unlockList[4], LorrolorCookedConfig.plot0Cost.Value);
            Unlockable(unlockList[5], LorrolorCookedConfig.plot0Cost.Value);
            Unlockable(unlockList[9], LorrolorCookedConfig.plot1Cost.Value);
            Unlockable(unlockList[10], LorrolorCookedConfig.plot1Cost.Value);
            Unlockable(unlockList[14], LorrolorCookedConfig.plot2Cost.Value);
            Unlockable(unlockList[11], LorrolorCookedConfig.barrel0Cost.Value);
            Unlockable(unlockList[12], LorrolorCookedConfig.barrel0Cost.Value);
            Unlockable(unlockList[13], LorrolorCookedConfig.rack0Cost.Value);
            Unlockable(unlockList[16], LorrolorCookedConfig.apiary0Cost.Value);
            Unlockable(unlockList[17], LorrolorCookedConfig.plot0Cost.Value);
            Unlockable(unlockList[18], LorrolorCookedConfig.icecreamer0Cost.Value);
            Unlockable(unlockList[19], LorrolorCookedConfig.seedMaker0Cost.Value);
            Unlockable(unlockList[20], LorrolorCookedConfig.pantry0Cost.Value);
            // Transform.Find returns null when there is no child named Queen, and the GetComponent
            // call would then throw before any recipe is registered.
            unlockList[16].prefabObject.transform.Find("Queen").GetComponent<AudioSource>().volume = LorrolorCookedConfig.beeVolume.Value;
            // Recipes are stored in the static lists above, one list per machine. The workbench
            // and crusher lists belong to RalleZoCraft.
            RalleZoCraft.Plugin.RegisterRecipe(grinder, itemList[0], [new short[1]], [], 1, 1, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grinder, itemList[7], [new short[] { 4 }], [], 1, 1, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grinder, itemList[49], [new short[] { 43 }], [], 1, 1, 1, 5, 10, 0.25f);
            // The array form gives this grinder recipe two outputs; the crusher entry further down
            // repeats the same pair.
            RalleZoCraft.Plugin.RegisterRecipe(grinder, [itemList[29], itemList[30]], [new short[] { 21 }], [], 1, 1, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(blender, itemList[15], [new short[] { 8 }], [], 1, 1, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(blender, itemList[17], [new short[] { 9 }], [], 1, 1, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(blender, itemList[23], [new short[] { 10 }], [], 1, 1, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(blender, itemList[24], [new short[] { 7 }], [], 1, 1, 1, 5, 10, 0.25f);
            // Every seeder entry uses the same trailing values 3, 3, 1, 0, 0, 0f; only the output
            // and its single short differ.
            RalleZoCraft.Plugin.RegisterRecipe(seeder, itemList[57], [new short[] { 45 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, seedArray[0], [new short[] { 46 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, seedArray[1], [new short[] { 12 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, seedArray[2], [new short[] { 47 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, seedArray[3], [new short[] { 8 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, seedArray[4], [new short[] { 9 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, itemList[76], [new short[] { 75 }], [], 3, 3, 1, 0, 0, 0f);
            RalleZoCraft.Plugin.RegisterRecipe(seeder, itemList[77], [new short[] { 74 }], [], 3, 3, 1, 0, 0, 0f);
            // itemList[12] is added with identical arguments to the crockpot, oven and grill
            // lists.
            RalleZoCraft.Plugin.RegisterRecipe(crockpot, itemList[12], [new short[] { 1, 1 }], [], 1, 10, 1, 1, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(crockpot, itemList[58], [new short[] { 23, 1 }, new short[] { 16, 1 }, new short[] { 42, 1 }], [], 3, 4, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(crockpot, itemList[3], [new short[] { 2, 2 }], [], 4, 4, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(crockpot, itemList[2], [new short[] { 3, 3 }], [], 3, 4, 1, 6, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(crockpot, itemList[72], [new short[] { 7, 2 }, new short[] { 76, 1 }], [], 3, 4, 1, 6, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[12], [new short[] { 1, 1 }], [], 1, 10, 1, 1, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[27], [new short[] { 17, 2 }, new short[] { 16, 1 }], [], 4, 4, 1, 1, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[9], [new short[] { 3, 1 }, new short[] { 2, 1 }, new short[] { 16, 1 }], [], 3, 4, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[4], [new short[] { 2, 3 }], [], 3, 4, 1, 2, 10, 0.25f);
            // A second oven entry for itemList[4] with a different ingredient array; both entries
            // stay in the list.
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[4], [new short[] { 2, 1 }, new short[] { 3, 2 }], [], 3, 4, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[8], [new short[] { 16, 3 }], [], 4, 4, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[75], [new short[] { 16, 3 }], [], 3, 3, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[43], [new short[] { 16, 1 }, new short[] { 7, 2 }], [], 3, 3, 2, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(oven, itemList[44], [new short[] { 16, 1 }, new short[] { 18, 1 }, new short[] { 28, 1 }], [], 3, 4, 2, 2, 10, 0.5f);
            RalleZoCraft.Plugin.RegisterRecipe(grill, itemList[12], [new short[] { 1, 1 }], [], 1, 10, 1, 1, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grill, itemList[11], [new short[] { 3, 1 }, new short[] { 2, 1 }, new short[] { 16, 1 }], [], 4, 4, 1, 1, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grill, itemList[10], [new short[] { 3, 1 }, new short[] { 2, 1 }, new short[] { 16, 1 }], [], 3, 3, 2, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grill, itemList[13], [new short[] { 16, 1 }, new short[] { 5, 1 }], [], 3, 4, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grill, itemList[45], [new short[] { 16, 1 }, new short[] { 29, 2 }], [], 3, 4, 3, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(grill, itemList[46], [new short[] { 2, 2 }, new short[] { 25, 1 }], [], 3, 4, 2, 2, 10, 0.25f);

            RalleZoCraft.Plugin.RegisterRecipe(icecreamer, itemList[52], [new short[] { 13, 1 }], [], 1, 2, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(icecreamer, itemList[53], [new short[] { 14, 1 }], [], 1, 2, 1, 2, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(icecreamer, itemList[54], [new short[] { 44, 1 }], [], 1, 2, 1, 2, 10, 0.25f);
            // Workbench entries pass a third short array that varies per entry: new short[1] (one
            // zero), [], [0, 2, 3] or [0, 3].
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[33], [new short[] { 21, 1 }, new short[] { 20, 4 }, new short[] { 22, 2 }], new short[1], 7, 7, 1, 5, 10, 0.5f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[63], [new short[] { 64, 1 }, new short[] { 65, 1 }, new short[] { 66, 1 }], new short[1], 3, 3, 1, 5, 10, 0.75f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[34], [new short[] { 25, 1 }, new short[] { 24, 3 }], [], 4, 4, 1, 5, 10, 0.5f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[59], [new short[] { 51, 1 }, new short[] { 32, 3 }], [0, 2, 3], 4, 4, 1, 5, 10, 0.75f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[60], [new short[] { 52, 1 }, new short[] { 34, 5 }, new short[] { 57, 1 }], [0, 2, 3], 7, 7, 1, 5, 10, 1f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[61], [new short[] { 51, 1 }, new short[] { 36, 3 }, new short[] { 22, 2 }], [0, 2, 3], 6, 6, 1, 5, 15, 0.75f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[62], [new short[] { 54, 1 }, new short[] { 67, 4 }], [0, 2, 3], 5, 5, 1, 5, 15, 1.5f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[47], [new short[] { 22, 1 }, new short[] { 24, 1 }], [], 2, 2, 1, 5, 10, 0.5f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[37], [new short[] { 16, 1 }, new short[] { 17, 1 }], [], 2, 2, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[38], [new short[] { 16, 1 }, new short[] { 18, 1 }], [], 2, 2, 1, 5, 10, 0.25f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[42], [new short[] { 20, 4 }, new short[] { 22, 3 }], new short[1], 7, 7, 1, 5, 10, 0.5f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.workbench, itemList[51], [new short[] { 48, 1 }, new short[] { 49, 2 }, new short[] { 50, 1 }, new short[] { 27, 4 }], [0, 3], 8, 8, 1, 5, 10, 0.75f);
            RalleZoCraft.Plugin.RegisterRecipe(RalleZoCraft.Plugin.crusher, [itemList[29], itemList[30]], [new short[] { 21 }], [], 1, 1, 1, 5, 10, 0.25f);
            // The forage bushes are registered through LethalLevelLoader's network manager
            // whatever alt is, and each only when its config toggle is on.
            if (LorrolorCookedConfig.enableBurstbush.Value)
            {
                LethalLevelLoaderNetworkManager.RegisterNetworkPrefab(bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Forage/Bush0.prefab"));
            }
            if (LorrolorCookedConfig.enableAnglowbush.Value)
            {
                LethalLevelLoaderNetworkManager.RegisterNetworkPrefab(bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Forage/Bush1.prefab"));
            }
            if (LorrolorCookedConfig.enableMandrake.Value)
            {
                LethalLevelLoaderNetworkManager.RegisterNetworkPrefab(bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/Forage/Bush2.prefab"));
            }
            // When alt is true, all items and unlockables went to DawnLib and extMod is never
            // registered.
            if (!alt)
            {
                PatchedContent.RegisterExtendedMod(extMod);
            }
        }

        /// <summary>
        /// Edits the prefab asset itself, so every later spawn of the item uses the new mesh,
        /// materials and sound. The same clip serves as the prefab's AudioSource clip and the grab
        /// and drop sounds.
        /// </summary>
        private void NoBug(Item item, Mesh mesh, Material[] mats, AudioClip clip)
        {
            item.spawnPrefab.GetComponent<MeshFilter>().sharedMesh = mesh;
            item.spawnPrefab.GetComponent<MeshRenderer>().sharedMaterials = mats;
            item.spawnPrefab.GetComponent<AudioSource>().clip = clip;
            item.grabSFX = clip;
            item.dropSFX = clip;
            item.twoHandedAnimation = true;
        }

        /// <summary>
        /// Writes the growth settings straight onto the prefab's Seed component.
        /// </summary>
        private void Seed(Seed seed, short grow, short rare, short max)
        {
            seed.growChance = grow;
            seed.rareChance = rare;
            seed.maxValue = max;
        }

        /// <summary>
        /// Sets only growChance and maxValue; rareChance keeps its existing value.
        /// </summary>
        private void Seed(Seed seed, short grow, short max)
        {
            seed.growChance = grow;
            seed.maxValue = max;
        }

        /// <summary>
        /// When alt is false, wraps the unlockable with its price and adds it to extMod, which
        /// stays unregistered until the end of Awake.
        /// </summary>
        private void Unlockable(UnlockableItem unlock, int cost)
        {
            if (!alt)
            {
                ExtendedUnlockableItem extendedUnlockableItem = ScriptableObject.CreateInstance<ExtendedUnlockableItem>();
                extendedUnlockableItem.UnlockableItem = unlock;
                extendedUnlockableItem.ItemCost = cost;
                extMod.ExtendedUnlockableItems.Add(extendedUnlockableItem);
            }
            else
            {
                UnlockableAlt(unlock, cost);
            }
        }

        /// <summary>
        /// The key comes from NAMESPACE and unlockableName, so two unlockables with the same name
        /// would get the same key. The prefab is registered for networking before it is defined.
        /// </summary>
        private void UnlockableAlt(UnlockableItem unlock, int cost)
        {
            DawnLib.RegisterNetworkPrefab(unlock.prefabObject);
            DawnLib.DefineUnlockable(NamespacedKey<DawnUnlockableItemInfo>.From(NAMESPACE, unlock.unlockableName), unlock, (UnlockableInfoBuilder info) =>
            {
                info.SetCost(cost);
            });
        }

        /// <summary>
        /// Registers the item without a price: it is never marked buyable here, and creditsWorth is
        /// left as the asset has it.
        /// </summary>
        private void Item(Item item)
        {
            if (!alt)
            {
                extMod.ExtendedItems.Add(ExtendedItem.Create(item));
            }
            else
            {
                ItemAlt(item);
            }
        }

        /// <summary>
        /// In the LethalLevelLoader path, cost is written into creditsWorth and the item is marked
        /// buyable; in the DawnLib path, cost is passed on to ItemAlt.
        /// </summary>
        private void Item(Item item, int cost = -1)
        {
            if (!alt)
            {
                item.creditsWorth = cost;
                ExtendedItem extendedItem = ExtendedItem.Create(item);
                extendedItem.IsBuyableItem = true;
                extMod.ExtendedItems.Add(extendedItem);
            }
            else
            {
                ItemAlt(item, cost);
            }
        }

        /// <summary>
        /// The key is built from the item's object name under NAMESPACE, and the spawn prefab is
        /// registered for networking before DefineItem.
        /// </summary>
        private void ItemAlt(Item item, int cost = -1)
        {
            NamespacedKey<DawnItemInfo> key = NamespacedKey<DawnItemInfo>.From(NAMESPACE, item.name);
            DawnLib.RegisterNetworkPrefab(item.spawnPrefab);
            DawnLib.DefineItem(key, item, itemInfo =>
            {
                itemInfo.DefineScrap(scrap => scrap.SetWeights(weight =>
                { }));
                // -1 means no price, so items reaching here from Item(Item) get no shop entry,
                // while seeds and fertilizer get their configured price.
                if (cost != -1)
                {
                    itemInfo.DefineShop(shop =>
                    {
                        shop.OverrideCost(cost);
                    });
                }
            });
        }
    }
}
