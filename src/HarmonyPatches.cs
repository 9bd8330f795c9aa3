/*
 * Hooks game startup, the store terminal, the clock, the HUD and tree breaking to wire this mod's
 * cooking and farming content into vanilla objects. The first StartOfRound.Start reads
 * comma-separated config lists, tags matching vanilla items with ingredient IDs or fertilizer Seed
 * data on their spawn prefabs, adds hazard spawn weights to every LethalLevelLoader level and
 * registers crafter recipes. The static growers and forage lists are shared state: each hour calls
 * Produce on both, each day calls Age on growers and empties forage, and StartOfRound.Awake clears
 * growers on the host. Unity runs Awake before Start, so PostAwake sees loaded still false once,
 * and its prefab edits run before PostStart sets the flag. The small Crafter subclasses bind to
 * the recipe lists that AddRecipe fills.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using RalleZoCraft;
using System;
using HarmonyLib;
using LethalLevelLoader;
using System.Globalization;

namespace NorteNor
{
    public class HarmonyPatches
    {
        /// <summary>
        /// Growers ticked by the clock patches: Produce each hour, Age each day, and cleared by
        /// PostAwake on the host. Entries are null-checked before use, so Unity objects destroyed
        /// after being listed are skipped rather than called.
        /// </summary>
        internal static List<Grower> growers = new();
        /// <summary>
        /// Forage ticked by HourPatch and cleared at every day change, so a forage entry only lives
        /// until the next OnDayChanged.
        /// </summary>
        internal static List<Forage> forage = new();
        /// <summary>
        /// Read once, when the class is first initialized, so later config edits are not seen.
        /// Random.Range(0, 100) yields 0 to 99 and the drop is skipped only when the roll is
        /// greater than this value; a value of 10 lets rolls 0 to 10 through, an 11 in 100 chance.
        /// </summary>
        private static int treeSeedDrop = LorrolorCookedConfig.seedTomato0Drop.Value;
        /// <summary>
        /// Set by the first PostStart and never reset, so the one-time setup in PostStart and
        /// PostAwake runs once per process even when several sessions are opened.
        /// </summary>
        private static bool loaded = false;

        /// <summary>
        /// Adds one line per LethalLevelLoader furniture piece to the store page after the terminal
        /// wakes.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Terminal), nameof(Terminal.Awake))]
        private static void PostText(Terminal __instance)
        {
            try
            {
                // Assumes the store page sits at keyword index 7; a shorter list throws, which the
                // catch below turns into a log line.
                TerminalNode storeNode = __instance.terminalNodes.allKeywords[7].specialKeywordResult; //Vanilla Store
                // Edits the text only when it has the upgrades header and does not already contain
                // "PotA"; otherwise the page is left as it is.
                if (storeNode.displayText.Contains("SHIP UPGRADES:") && !storeNode.displayText.Contains("PotA")) //Omni Store
                {
                    string mid = string.Empty;
                    foreach (ExtendedUnlockableItem a in Plugin.extMod.ExtendedUnlockableItems)
                    {
                        // Each piece yields a line such as "\n* Name    //    Price: $40", built
                        // from its unlockable name and ItemCost.
                        mid += $"\n* {a.UnlockableItem.unlockableName}    //    Price: ${a.ItemCost}";
                    }
                    // The lines go right after the first colon in the whole text, which is the
                    // upgrades header only when no other colon comes before it.
                    storeNode.displayText = storeNode.displayText.Insert(storeNode.displayText.IndexOf(":") + 1, mid);
                }
            }
            catch
            {
                // Any failure in the block, including a null node or missing Plugin.extMod, ends
                // here with this one message.
                Plugin.mls.LogError("Could not find vanilla store terminal node!");
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(TimeOfDay), nameof(TimeOfDay.OnHourChanged))]
        private static void HourPatch() //Run gardening logic
        {
            // Only the host runs garden logic, so clients never change grower or forage state
            // themselves.
            if (!GameNetworkManager.Instance.isHostingGame) return;
            foreach (Grower a in growers) { if (a != null) { a.Produce(); } }
            foreach (Forage a in forage) { if (a != null) { a.Produce(); } }
        }

        /// <summary>
        /// Ages growers once per in-game day, then drops the day's forage list, so forage produced
        /// before the change is no longer ticked.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(TimeOfDay), nameof(TimeOfDay.OnDayChanged))]
        private static void NewDayPatch() //Grow plants
        {
            if (!GameNetworkManager.Instance.isHostingGame) return;
            foreach (Grower a in growers) { if (a != null) { a.Age(); } }
            forage.Clear();
        }

        /// <summary>
        /// High priority puts this postfix ahead of other mods' normal-priority Start postfixes, so
        /// ingredient tags and recipes exist before they run.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(StartOfRound), nameof(StartOfRound.Start))]
        [HarmonyPriority(Priority.High)]
        private static void PostStart(StartOfRound __instance)
        {
            if (loaded) return;

            loaded = true;

            // Config lists are split on commas without trimming, so "Beef, Pork" gives " Pork",
            // which never equals an itemName; entries must be written without spaces after the
            // commas.
            string[] grindMeat = LorrolorCookedConfig.meatGrind.Value.Split(',');
            string[] goopMeat = LorrolorCookedConfig.meatGoop.Value.Split(',');

            string[] meat = LorrolorCookedConfig.meatList.Value.Split(',');
            string[] vegetable = LorrolorCookedConfig.veggieList.Value.Split(',');
            string[] grain = LorrolorCookedConfig.grainList.Value.Split(',');
            string[] cheese = LorrolorCookedConfig.cheeseList.Value.Split(',');
            // "Gazpacho" is always added to the boom list on top of whatever the config holds.
            string[] boom = LorrolorCookedConfig.boomList.Value.Split(',').AddItem("Gazpacho").ToArray();
            string[] fruit = LorrolorCookedConfig.fruitList.Value.Split(',');
            string[] flour = LorrolorCookedConfig.breadList.Value.Split(',');
            string[] honey = LorrolorCookedConfig.honeyList.Value.Split(',');
            string[] alcohol = LorrolorCookedConfig.alcoholList.Value.Split(',');
            string[] milk = LorrolorCookedConfig.milkList.Value.Split(',');
            string[] egg = LorrolorCookedConfig.eggList.Value.Split(',');
            string[] fish = LorrolorCookedConfig.fishList.Value.Split(',');
            string[] oil = LorrolorCookedConfig.oilList.Value.Split(',');
            string[] appleList = LorrolorCookedConfig.appleList.Value.Split(',');
            string[] grape0 = LorrolorCookedConfig.grape0List.Value.Split(',');
            string[] grape1 = LorrolorCookedConfig.grape1List.Value.Split(',');
            string[] potato = LorrolorCookedConfig.potatoList.Value.Split(',');
            string[] fertilizer = LorrolorCookedConfig.fertilizerList.Value.Split(',');
            // An item may appear in several lists; each match calls AddIngredient again, so one
            // prefab can collect several ingredient IDs.
            foreach (var item in __instance.allItemsList.itemsList)
            {
                if (item == null) continue;
                // Items in Plugin.bodyHash get ID 0, the same ID grindMeat items and the ragdoll
                // and cave dweller patches give.
                if (Plugin.bodyHash.Contains(item)) AddIngredient(item, 0);

                if (grindMeat.Contains(item.itemName)) AddIngredient(item, 0);
                if (goopMeat.Contains(item.itemName)) AddIngredient(item, 1);

                if (meat.Contains(item.itemName)) AddIngredient(item, 2);
                if (vegetable.Contains(item.itemName)) AddIngredient(item, 3);
                if (grain.Contains(item.itemName)) AddIngredient(item, 4);
                if (cheese.Contains(item.itemName)) AddIngredient(item, 5);
                if (boom.Contains(item.itemName)) AddIngredient(item, 6);
                if (fruit.Contains(item.itemName)) AddIngredient(item, 7);
                if (flour.Contains(item.itemName)) AddIngredient(item, 16);
                if (honey.Contains(item.itemName)) AddIngredient(item, 18);
                if (alcohol.Contains(item.itemName)) AddIngredient(item, 11);
                if (milk.Contains(item.itemName)) AddIngredient(item, 70);
                if (egg.Contains(item.itemName)) AddIngredient(item, 71);
                if (fish.Contains(item.itemName)) AddIngredient(item, 23);
                if (oil.Contains(item.itemName)) AddIngredient(item, 42);
                if (appleList.Contains(item.itemName)) AddIngredient(item, 10);
                if (grape0.Contains(item.itemName)) AddIngredient(item, 8);
                if (grape1.Contains(item.itemName)) AddIngredient(item, 9);
                if (potato.Contains(item.itemName)) AddIngredient(item, 12);

                // Each fertilizer entry has the form Name-N-P-K; "Manure-10-5-3" on an item named
                // Manure adds a Seed with type -1 and nitrogen 10, phosphorous 5 and potassium 3.
                foreach (string configLine in fertilizer)
                {
                    string[] line = configLine.Split('-');
                    if (item.itemName == line[0])
                    {
                        // A missing part or a number that short cannot hold throws; the entry is
                        // logged and the loop moves on to the next config line.
                        try
                        {
                            Seed seed = item.spawnPrefab.AddComponent<Seed>();
                            seed.type = -1;
                            seed.useNitrogen = short.Parse(line[1], CultureInfo.InvariantCulture);
                            seed.usePhosphorous = short.Parse(line[2], CultureInfo.InvariantCulture);
                            seed.usePotassium = short.Parse(line[3], CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            Plugin.mls.LogError($"Invalid fertilizer config input! Skipping.");
                        }
                    }
                }
            }

            // Each enabled hazard takes three settings: a count for every level, per-tag entries
            // and per-moon entries, all handled by HazardWeight.
            if (LorrolorCookedConfig.enableBurstbush.Value) //Burstbush
            {
                HazardWeight(Plugin.bundle.LoadAsset<SpawnableOutsideObject>("Assets/LorrolorCooked/Asset/Hazard/Bush0.asset"), LorrolorCookedConfig.burstBushSpawn0.Value, LorrolorCookedConfig.burstBushSpawn1.Value, LorrolorCookedConfig.burstBushSpawn2.Value);
            }

            if (LorrolorCookedConfig.enableMandrake.Value) //Mandrake
            {
                HazardWeight(Plugin.bundle.LoadAsset<SpawnableOutsideObject>("Assets/LorrolorCooked/Asset/Hazard/Bush2.asset"), LorrolorCookedConfig.mandrakeSpawn0.Value, LorrolorCookedConfig.mandrakeSpawn1.Value, LorrolorCookedConfig.mandrakeSpawn2.Value);
            }

            if (LorrolorCookedConfig.enableAnglowbush.Value) //Anglowbush
            {
                // Anglowbush is an indoor hazard, so this call picks the IndoorMapHazardType
                // overload, which also records its prefab in hazardInside.
                HazardWeight(Plugin.bundle.LoadAsset<IndoorMapHazardType>("Assets/LorrolorCooked/Asset/Hazard/Bush1.asset"), LorrolorCookedConfig.anglowSpawn0.Value, LorrolorCookedConfig.anglowSpawn1.Value, LorrolorCookedConfig.anglowSpawn2.Value);
            }

            // Each crafter list is filled from its own config string; a bad string stops only that
            // crafter's remaining recipes.
            AddRecipe(Plugin.grinder, LorrolorCookedConfig.grinderCraftList.Value);
            AddRecipe(Plugin.blender, LorrolorCookedConfig.blenderCraftList.Value);
            AddRecipe(Plugin.crockpot, LorrolorCookedConfig.crockpotCraftList.Value);
            AddRecipe(Plugin.oven, LorrolorCookedConfig.ovenCraftList.Value);
            AddRecipe(Plugin.grill, LorrolorCookedConfig.grillCraftList.Value);
            AddRecipe(Plugin.icecreamer, LorrolorCookedConfig.icecreamerCraftList.Value);
            AddRecipe(Plugin.seeder, LorrolorCookedConfig.seederCraftList.Value);

            // Layer masks are looked up by name here, at runtime, after the game's layers exist.
            Rack.propsMask = LayerMask.GetMask("Props");
            Forage.layerMask = LayerMask.GetMask("Player", "Enemies");

            // The config values are narrowed to short, so numbers outside -32768 to 32767 wrap
            // instead of failing.
            Forage.maxValue0 = (short)LorrolorCookedConfig.burstBerry0Max.Value;
            BurstBerry.maxValue1 = (short)LorrolorCookedConfig.burstBerry1Max.Value;
            BurstBerry.grow0 = (short)LorrolorCookedConfig.burstBerryGrow0.Value;
            BurstBerry.grow1 = (short)LorrolorCookedConfig.burstBerryGrow1.Value;

            Forage.maxValue1 = (short)LorrolorCookedConfig.anglowBerry0Max.Value;
            AnglowBerry.grow0 = (short)LorrolorCookedConfig.anglowBerryGrow0.Value;
            AnglowBerry.grow1 = (short)LorrolorCookedConfig.anglowBerryGrow1.Value;

            GenericForage.maxValue1 = (short)LorrolorCookedConfig.mandrake1Max.Value;
            GenericForage.grow0 = (short)LorrolorCookedConfig.mandrakeGrow0.Value;
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(StartOfRound), "Awake")]
        private static void PostAwake(StartOfRound __instance)
        {
            // PostStart sets loaded after this Awake has run, so the prefab edits below happen
            // once; on later sessions only the grower reset at the end runs.
            if (!loaded) //Only run once.
            {
                // Index 30 is tried first; if it is not named "Fridge", every unlockable is
                // scanned and the last one with that name wins. With no match at all, index 30 is
                // used anyway.
                UnlockableItem unlock = __instance.unlockablesList.unlockables[30];
                if (unlock.unlockableName != "Fridge")
                {
                    foreach (var item in __instance.unlockablesList.unlockables)
                    {
                        if (item.unlockableName == "Fridge")
                        {
                            unlock = item;
                        }
                    }
                }
                // The stack prefab is parented to the fridge's prefab itself, so every fridge
                // spawned from it afterwards carries the stack.
                Transform fridgeStack = UnityEngine.Object.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/FridgeStack.prefab")).transform;
                fridgeStack.SetParent(unlock.prefabObject.transform);
                fridgeStack.localPosition = Vector3.zero;
                fridgeStack.localRotation = Quaternion.identity;
                Transform bottomStack = fridgeStack.Find("FridgeStack0");
                // The bottom stack moves under the lower door so it follows that door's transform
                // when the door animates, reset to the door's origin.
                bottomStack.SetParent(unlock.prefabObject.transform.Find("FridgeBody/FridgeDoorBottom"));
                bottomStack.localPosition = Vector3.zero;
                bottomStack.localRotation = Quaternion.identity;

                // These vanilla items get fixed ingredient IDs whatever the config says; Egg's 71
                // matches the ID the egg config list uses.
                foreach (Item item in __instance.allItemsList.itemsList) { if (item.itemName == "Cookie pan") AddIngredient(item, 28); }
                foreach (Item item in __instance.allItemsList.itemsList) { if (item.itemName == "Hive") AddIngredient(item, 21); }
                foreach (Item item in __instance.allItemsList.itemsList) { if (item.itemName == "Egg") AddIngredient(item, 71); }

                // Ear and Hand are added to Plugin.fishInt by name.
                foreach (Item item in __instance.allItemsList.itemsList) { if (item.itemName == "Ear") Plugin.fishInt.Add(item); }
                foreach (Item item in __instance.allItemsList.itemsList) { if (item.itemName == "Hand") Plugin.fishInt.Add(item); }

                foreach (Item item in __instance.allItemsList.itemsList)
                {
                    if (item.itemName == "Red soda")
                    {
                        AddIngredient(item, 72);
                        try
                        {
                            UnlockablesList list = Plugin.bundle.LoadAsset<UnlockablesList>("Assets/LorrolorCooked/Asset/Furniture.asset");
                            // Furniture index 7's soda stack is pointed at the vanilla Red soda
                            // item, and the mod's soda material takes that item's texture, so both
                            // show the game's own soda.
                            list.unlockables[7].prefabObject.transform.Find("ObjectPlacements/Anim0/Door0/Soda0").GetComponent<RalleZoCraft.Stack>().item = item;
                            Plugin.bundle.LoadAsset<Material>("Assets/LorrolorCooked/Material/Soda0.mat").mainTexture = item.spawnPrefab.GetComponent<MeshRenderer>().sharedMaterials[0].mainTexture;
                        }
                        catch
                        {
                            // A missing path, component or material slot in the two lines above is
                            // logged here; the ingredient tag added before the try stays in place.
                            Plugin.mls.LogError("Issue fetching vanilla red soda info!");
                        }
                    }
                }
            }
            // Runs on every Awake, not only the first, so each hosted session starts with an empty
            // grower list.
            if (GameNetworkManager.Instance.isHostingGame) growers.Clear(); //Reset so it doesn't stack.
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(RagdollGrabbableObject), "Start")]
        private static void PostRagdoll(RagdollGrabbableObject __instance)
        {
            // Each ragdoll that starts gets a new Ingredient component with ID 0, so bodies count
            // as the grindable meat the bodyHash items also give.
            __instance.gameObject.AddComponent<Ingredient>().ingredient.Add(0);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(CaveDwellerPhysicsProp), "Start")]
        private static void PostBaby(CaveDwellerPhysicsProp __instance)
        {
            __instance.gameObject.AddComponent<Ingredient>().ingredient.Add(0);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HUDManager), nameof(HUDManager.Start))]
        private static void PostHUD(HUDManager __instance)
        {
            // The aiming UI prefab is put under the HUD container whenever the HUD starts.
            UnityEngine.Object.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorCooked/Prefab/UI/AimGame.prefab"), __instance.HUDContainer.transform);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.BreakTreeServerRpc))]
        private static void PostTreeDie(ref Vector3 pos)
        {
            // Only the host rolls for a seed, so a broken tree yields at most one networked seed.
            if (!GameNetworkManager.Instance.isHostingGame || UnityEngine.Random.Range(0, 100) > treeSeedDrop)
                return;

            // Spawns Plugin.itemList[41] at the tree's position inside the scrap container and
            // then network-spawns it for all clients.
            GameObject seed = UnityEngine.Object.Instantiate(Plugin.itemList[41].spawnPrefab, pos, Quaternion.identity, RoundManager.Instance.spawnedScrapContainer);
            seed.GetComponent<NetworkObject>().Spawn();
        }

        /// <summary>
        /// Recipe strings hold entries separated by ", ", each with five " : " fields: input names
        /// split by '|', a number, times split by '|', id;quantity pairs split by '|', and a last
        /// number. "A|B : 3 : 10|20 : 2;1|5;2 : 4" gives inputs A and B, pairs {2,1} and {5,2},
        /// times 10 and 20, and a total quantity of 3.
        /// </summary>
        private static void AddRecipe(List<Recipe> crafter, string recipe)
        {
            // The try wraps the whole loop, so a bad entry stops the rest of the string while the
            // recipes registered before it stay.
            try
            {
                if (recipe == string.Empty) return;
                string[] myRecipes = recipe.Split(", ");
                foreach (string recipeLine in myRecipes)
                {
                    string[] splitLine = recipeLine.Split(" : ");
                    List<Item> order = new();
                    // Names with no matching itemName are dropped without a message, and only the
                    // first item with a given name is taken.
                    foreach (string input in splitLine[0].Split('|'))
                    {
                        foreach (Item item in StartOfRound.Instance.allItemsList.itemsList)
                        {
                            if (item.itemName == input)
                            {
                                order.Add(item); break;
                            }
                        }
                    }
                    List<short[]> ingreds = new();
                    List<short> times = new();

                    short totalQuant = 0;

                    foreach (string seconds in splitLine[2].Split('|')) { times.Add(short.Parse(seconds, CultureInfo.InvariantCulture)); }

                    foreach (string ingred in splitLine[3].Split('|'))
                    {
                        string[] number = ingred.Split(';');
                        ingreds.Add(new short[] { short.Parse(number[0], CultureInfo.InvariantCulture), short.Parse(number[1], CultureInfo.InvariantCulture) });
                        // The total sums the quantities as shorts, and the same total is passed
                        // for two arguments of RegisterRecipe.
                        totalQuant += short.Parse(number[1], CultureInfo.InvariantCulture);
                    }
                    RalleZoCraft.Plugin.RegisterRecipe(crafter, order.ToArray(), ingreds.ToArray(), times.ToArray(), totalQuant, totalQuant, short.Parse(splitLine[1], CultureInfo.InvariantCulture), short.Parse(splitLine[4], CultureInfo.InvariantCulture));
                }
            }
            catch
            {
                Plugin.mls.LogError("Invalid config for Custom Recipes for Willow Farming and Cooking.");
            }
        }

        /// <summary>
        /// Reuses the prefab's Ingredient when it has one, adding the ID but leaving consumable
        /// unchanged; consume only takes effect on a newly added component.
        /// </summary>
        private static void AddIngredient(Item item, short ID, bool consume = true)
        {
            if (item.spawnPrefab.TryGetComponent(out Ingredient ingr))
            {
                ingr.ingredient.Add(ID);
            }
            else
            {
                ingr = item.spawnPrefab.AddComponent<Ingredient>();
                ingr.ingredient.Add(ID);
                ingr.consumable = consume;
            }
        }
        /// <summary>
        /// Outdoor hazards: weight0 adds one entry to every level when it is not zero. Tag and moon
        /// entries read "name:weight", or "x:name:weight", where the first part is dropped. Names
        /// are compared case-insensitively.
        /// </summary>
        private static void HazardWeight(SpawnableOutsideObject bush, int weight0, string weight1, string weight2) //Add hazards to each level
        {
            foreach (ExtendedLevel level in PatchedContent.ExtendedLevels)
            {
                if (weight0 != 0)
                {
                    // AnimationCurve.Constant(0, 1, w) is flat at w over 0 to 1, so the rarity
                    // does not depend on where the curve is sampled.
                    var spawn = level.SelectableLevel.spawnableOutsideObjects.AddItem(new SpawnableOutsideObjectWithRarity(bush, AnimationCurve.Constant(0, 1, weight0))).ToArray();
                    level.SelectableLevel.spawnableOutsideObjects = spawn;
                }
                // Splitting an empty config yields one empty string, which is skipped, so an empty
                // string adds nothing.
                foreach (string read in weight1.Split(','))
                {
                    if (read == string.Empty) continue;
                    foreach (ContentTag tag in level.ContentTags) //For per conditions!
                    {
                        try
                        {
                            string[] getTag = read.Split(':');
                            if (getTag.Length == 3) getTag = new string[] { getTag[1], getTag[2] };

                            if (tag.contentTagName.ToLower() == getTag[0].ToLower())
                            {
                                var spawn = level.SelectableLevel.spawnableOutsideObjects.AddItem(new SpawnableOutsideObjectWithRarity(bush, AnimationCurve.Constant(0, 1, short.Parse(getTag[1], CultureInfo.InvariantCulture)))).ToArray();
                                level.SelectableLevel.spawnableOutsideObjects = spawn;
                                // The break stops after the first matching tag, so one entry adds
                                // at most one spawn per level even if several tags match.
                                break;
                            }
                        }
                        catch
                        {
                            Plugin.mls.LogError("Invalid config input for hazard by tag. Skipping this iteration");
                        }
                    }
                }
                foreach (string read in weight2.Split(','))
                {
                    if (read == string.Empty) continue;
                    try
                    {
                        string[] getTag = read.Split(':');
                        if (getTag.Length == 3) getTag = new string[] { getTag[1], getTag[2] };

                        // Moons are matched by NumberlessPlanetName, so entries name the planet
                        // without its number.
                        if (level.NumberlessPlanetName.ToLower() == getTag[0].ToLower())
                        {
                            var spawn = level.SelectableLevel.spawnableOutsideObjects.AddItem(new SpawnableOutsideObjectWithRarity(bush, AnimationCurve.Constant(0, 1, short.Parse(getTag[1], CultureInfo.InvariantCulture)))).ToArray();
                            level.SelectableLevel.spawnableOutsideObjects = spawn;
                        }
                    }
                    catch
                    {
                        Plugin.mls.LogError("Invalid config input for hazard by moon. Skipping this iteration");
                    }
                }
            }
        }
        /// <summary>
        /// Indoor variant of the above with the same entry formats, writing indoorMapHazards with
        /// numberToSpawn instead of outside objects.
        /// </summary>
        private static void HazardWeight(IndoorMapHazardType bush, int weight0, string weight1, string weight2) //Add hazards to each level
        {
            // The prefab is recorded once per call, before the level loop, whether or not any
            // level gets a spawn entry.
            RalleZoCraft.Plugin.hazardInside.Add(bush.prefabToSpawn);
            foreach (ExtendedLevel level in PatchedContent.ExtendedLevels)
            {
                if (weight0 != 0)
                {
                    var spawn = level.SelectableLevel.indoorMapHazards.AddItem(new IndoorMapHazard() { hazardType = bush, numberToSpawn = AnimationCurve.Constant(0, 1, weight0) }).ToArray();
                    level.SelectableLevel.indoorMapHazards = spawn;
                }
                foreach (string read in weight1.Split(','))
                {
                    if (read == string.Empty) continue;
                    foreach (ContentTag tag in level.ContentTags) //For per conditions!
                    {
                        try
                        {
                            string[] getTag = read.Split(':');
                            if (getTag.Length == 3) getTag = new string[] { getTag[1], getTag[2] };

                            if (tag.contentTagName.ToLower() == getTag[0].ToLower())
                            {
                                var spawn = level.SelectableLevel.indoorMapHazards.AddItem(new IndoorMapHazard() { hazardType = bush, numberToSpawn = AnimationCurve.Constant(0, 1, short.Parse(getTag[1], CultureInfo.InvariantCulture)) }).ToArray();
                                level.SelectableLevel.indoorMapHazards = spawn;
                                break;
                            }
                        }
                        catch
                        {
                            Plugin.mls.LogError("Invalid config input for hazard by tag. Skipping this iteration");
                        }
                    }
                }
                foreach (string read in weight2.Split(','))
                {
                    if (read == string.Empty) continue;
                    try
                    {
                        string[] getTag = read.Split(':');
                        if (getTag.Length == 3) getTag = new string[] { getTag[1], getTag[2] };

                        if (level.NumberlessPlanetName.ToLower() == getTag[0].ToLower())
                        {
                            var spawn = level.SelectableLevel.indoorMapHazards.AddItem(new IndoorMapHazard() { hazardType = bush, numberToSpawn = AnimationCurve.Constant(0, 1, short.Parse(getTag[1], CultureInfo.InvariantCulture)) }).ToArray();
                            level.SelectableLevel.indoorMapHazards = spawn;
                        }
                    }
                    catch
                    {
                        Plugin.mls.LogError("Invalid config input for hazard by moon. Skipping this iteration");
                    }
                }
            }
        }
    }

    #region Dessert Maker
    /// <summary>
    /// Ice cream crafter whose only change to Crafter is using Plugin.icecreamer, the list
    /// AddRecipe fills from icecreamerCraftList, once spawned on the network.
    /// </summary>
    public class IceCreamer : Crafter
    {
        protected override void __initializeVariables() { base.__initializeVariables(); }
        protected override void __initializeRpcs() { base.__initializeRpcs(); }
        protected internal override string __getTypeName() => "IceCreamer";
        public override void OnNetworkSpawn() { recipeList = Plugin.icecreamer; }
    }
    #endregion

    #region Oven Stove
    /// <summary>
    /// Oven crafter; on network spawn it takes Plugin.oven, filled from ovenCraftList in PostStart.
    /// </summary>
    public class Oven : Crafter
    {

        protected override void __initializeVariables() { base.__initializeVariables(); }
        protected override void __initializeRpcs() { base.__initializeRpcs(); }
        protected internal override string __getTypeName() => "Oven";
        public override void OnNetworkSpawn() { recipeList = Plugin.oven; }
    }
    #endregion

    #region Master Plot
    /// <summary>
    /// Serialized data only: a set of plots with a capacity and three nutrient amounts, the same
    /// three nutrients fertilizer Seed components carry.
    /// </summary>
    public class MasterPlot : MonoBehaviour
    {
        [SerializeField]
        internal Plot[] plots;
        [SerializeField]
        internal short capacity;

        [SerializeField]
        internal short nitrogen;
        [SerializeField]
        internal short phosphorous;
        [SerializeField]
        internal short potassium;
    }
    #endregion
}
