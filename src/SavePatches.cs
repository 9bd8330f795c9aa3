/*
 * Saves the host's plots, barrels and apiaries into the current save file and restores them by
 * patching the game's save and load steps. SaveGrowers runs before GameNetworkManager.SaveGame. It
 * sorts the shared HarmonyPatches.growers list by exact type and writes each kind as a JSON array
 * under its own key, along with a version number. LoadGrowers runs after
 * StartOfRound.LoadAttachedVehicle and sorts the same list the same way. It then hands out saved
 * entries: plots by matching type to an empty plot, barrels and apiaries by position. Both methods
 * return early on clients and catch every exception, so a failure is logged instead of ending the
 * game's own save or load.
 */
using System.Collections.Generic;
using HarmonyLib;
using Newtonsoft.Json;
using UnityEngine;

namespace NorteNor
{
    /// <summary>
    /// The custom content save data patches.
    /// </summary>
    public class SavePatches
    {
        /// <summary>
        /// A save key to track what version of this mod was used when the current save data was made.
        /// </summary>
        private const string versionSaveKey = "ObleDorFarmingVersion";

        /// <summary>
        /// The save key used for plots.
        /// </summary>
        private const string plotSaveKey = "ObleDorFarmingPlot";

        /// <summary>
        /// The save key used for barrels.
        /// </summary>
        private const string barrelSaveKey = "ObleDorFarmingBarrel";

        /// <summary>
        /// The save key used for Apiaries.
        /// </summary>
        private const string apiarySaveKey = "ObleDorFarmingApiary";

        /// <summary> Most to least latest version capabilities.
        /// v2: Saves plants and overall value, saves GMO rarity
        /// v1: Saves plants and overall value
        /// </summary>
        private const short currentVersion = 2;

        /// <summary>Saves custom content to the appropriate key on the save slot, but bites the bullet to prevent save breaks.</summary>
        [HarmonyPatch(typeof(GameNetworkManager), nameof(GameNetworkManager.SaveGame))]
        [HarmonyPrefix]
        private static void SaveGrowers()
        {
            // Host validation check.
            if (!StartOfRound.Instance.IsServer)
            {
                // Only the host writes; clients leave without touching the save file.
                return;
            }

            // Save prevention fail-safe.
            try
            {
                // SaveInformation
                string currentFile = GameNetworkManager.Instance.currentSaveFileName;
                // One list per grower kind, each filled with what that kind's save.GetInfo()
                // returns.
                List<Plot.Save> plotInfoList = new List<Plot.Save>();
                List<Barrel.Save> barrelInfoList = new List<Barrel.Save>();
                List<Apiary.Save> apiaryInfoList = new List<Apiary.Save>();
                foreach (Grower g in HarmonyPatches.growers)
                {
                    // Destroyed growers left in the shared list compare equal to null and are not
                    // saved.
                    if (g != null)
                    {
                        // The exact type comparison means a subclass of Plot, Barrel or Apiary
                        // matches no branch and is not saved.
                        if (typeof(Plot) == g.GetType())
                        {
                            plotInfoList.Add(((Plot)g).save.GetInfo());
                        }
                        else if (typeof(Barrel) == g.GetType())
                        {
                            barrelInfoList.Add(((Barrel)g).save.GetInfo());
                        }
                        else if (typeof(Apiary) == g.GetType())
                        {
                            apiaryInfoList.Add(((Apiary)g).save.GetInfo());
                        }
                    }
                }

                // Save version.
                ES3.Save<short>(versionSaveKey, currentVersion, currentFile);

                // Save plots.
                if (plotInfoList.Count == 0)
                {
                    // With nothing to store, the key is removed so data from an earlier save is
                    // not loaded again later.
                    ES3.DeleteKey(plotSaveKey, currentFile);
                }
                else
                {
                    // The array is turned into one JSON string, and ES3 stores only that string;
                    // LoadGrowers reads it back with ES3.Load<string> and deserializes the same
                    // array type.
                    ES3.Save(plotSaveKey, JsonConvert.SerializeObject(plotInfoList.ToArray()), currentFile, new ES3Settings(ES3.ReferenceMode.ByRef));
                }

                // Save Barrels.
                if (barrelInfoList.Count == 0)
                {
                    ES3.DeleteKey(barrelSaveKey, currentFile);
                }
                else
                {
                    ES3.Save(barrelSaveKey, JsonConvert.SerializeObject(barrelInfoList.ToArray()), currentFile, new ES3Settings(ES3.ReferenceMode.ByRef));
                }

                // Save Apiaries.
                if (apiaryInfoList.Count == 0)
                {
                    ES3.DeleteKey(apiarySaveKey, currentFile);
                }
                else
                {
                    ES3.Save(apiarySaveKey, JsonConvert.SerializeObject(apiaryInfoList.ToArray()), currentFile, new ES3Settings(ES3.ReferenceMode.ByRef));
                }
            }
            catch
            {
                // Swallowing the exception lets the patched SaveGame still run after this prefix,
                // so the vanilla save is written even when the custom data fails.
                Plugin.mls.LogError("Issue while saving Farming and Cooking custom info. Aborting to prevent save break.");
            }
        }

        /// <summary>Loads planet custom content from the save file.</summary>
        [HarmonyPatch(typeof(StartOfRound), nameof(StartOfRound.LoadAttachedVehicle))]
        [HarmonyPostfix]
        private static void LoadGrowers(StartOfRound __instance)
        {
            // Host validation check.
            if (!__instance.IsServer)
            {
                // Only the host applies saved data; clients receive it through the growers' own
                // sync calls.
                return;
            }

            // Save loading prevention fail safe.
            try
            {
                string currentFile = GameNetworkManager.Instance.currentSaveFileName;

                // Save version check and convert.
                if (!ES3.KeyExists(versionSaveKey, currentFile))
                {
                    // SaveGrowers writes the version before any data key, so a file without it is
                    // treated as holding no custom data, and growers keep their spawned state.
                    return;
                }

                // Save key categorization check.
                List<Plot> plotList = new List<Plot>();
                List<Barrel> barrelList = new List<Barrel>();
                List<Apiary> apiaryList = new List<Apiary>();
                // Barrels and apiaries are matched by position in these lists, so their order
                // follows HarmonyPatches.growers just as it did when saving.
                foreach (Grower g in HarmonyPatches.growers)
                {
                    // Destroyed growers are skipped as in the save loop, so saved entries are
                    // matched to living growers only.
                    if (g == null)
                    {
                        continue;
                    }
                    if (typeof(Plot) == g.GetType())
                    {
                        plotList.Add((Plot)g);
                    }
                    else if (typeof(Barrel) == g.GetType())
                    {
                        barrelList.Add((Barrel)g);
                    }
                    else if (typeof(Apiary) == g.GetType())
                    {
                        apiaryList.Add((Apiary)g);
                    }
                }
                // A stored version of 0 skips plot loading below, while barrels and apiaries load
                // regardless of version.
                short savedVersion = ES3.Load<short>(versionSaveKey, currentFile);

                // Save replanting on top of planted plots.
                // Previous versions need to skip, then See if there are enough plots.
                if (savedVersion != 0 && ES3.KeyExists(plotSaveKey, currentFile) && plotList.Count != 0)
                {
                    Plot.Save[] plotInfoArray = JsonConvert.DeserializeObject<Plot.Save[]>(ES3.Load<string>(plotSaveKey, currentFile));
                    foreach (Plot.Save data in plotInfoArray)
                    {
                        // Each saved entry goes to the first plot still listed that is empty
                        // (produceIndex of -1) and has the same type.
                        foreach (Plot p in plotList)
                        {
                            if (p.produceIndex == -1 && p.type == data.type)
                            {
                                // Ignore fault crops.
                                if (data.produce != -1)
                                { 
                                    // This inner try confines a bad entry to the plot it was
                                    // given, so the remaining entries still load.
                                    try
                                    {
                                        // Update general data
                                        p.posMin = new Vector3(data.posMin[0], data.posMin[1], data.posMin[2]);
                                        p.posMax = new Vector3(data.posMax[0], data.posMax[1], data.posMax[2]);
                                        p.cropID = data.cropID;
                                        p.cropStages = data.cropStages;
                                        // The saved produce index is looked up in Plugin.itemList,
                                        // and an index out of range throws into the catch below.
                                        p.produce = Plugin.itemList[data.produce];
                                        // A produce index of 39 always takes item 40 as its rare
                                        // produce, whatever produceRare holds; otherwise a rare
                                        // index of -1 leaves produceRare unchanged.
                                        if (data.produce == 39)
                                        {
                                            p.produceRare = Plugin.itemList[40];
                                        }
                                        else if (data.produceRare != -1)
                                        {
                                            p.produceRare = Plugin.itemList[data.produceRare];
                                        }
                                        // The raw indices are kept so the next SaveGrowers writes
                                        // the same values back.
                                        p.produceIndex = data.produce;
                                        p.produceRareIndex = data.produceRare;
                                        p.useNitrogen = data.useNitrogen;
                                        p.usePhosphorous = data.usePhosphorous;
                                        p.usePotassium = data.usePotassium;
                                        p.life = data.life;

                                        // If saved update chances.
                                        p.growChance = data.growChance;
                                        // Version 2 and later store rareChance; a version 1 save
                                        // falls back to the configured rareGrow value.
                                        if (ES3.Load<short>(versionSaveKey, currentFile) >= 2)
                                        {
                                            p.rareChance = data.rareChance;
                                        }
                                        else
                                        {
                                            p.rareChance = (short)LorrolorCookedConfig.rareGrow.Value;
                                        }
                                        p.maxValue = data.maxValue;
                                        p.canAge = data.canAge;

                                        // Sync Server to Client
                                        p.SyncData();

                                        // Dispose values.
                                        plotList.Remove(p); // Since one plot will only have one strain it is best to remove it from the list once done.
                                        // The filled plot leaves plotList so it cannot take a
                                        // second entry, and break ends this enumeration right
                                        // after the list changes.
                                        break;
                                    }
                                    catch
                                    {
                                        // The failed plot is reset to empty and stays in plotList,
                                        // so with produceIndex back at -1 it can still take a
                                        // later matching entry.
                                        Plugin.mls.LogError("Issue while loading current plot data. Loading defaults and progressing to next plot.");

                                        // Set default data if fault
                                        p.posMin = Vector3.zero;
                                        p.posMax = Vector3.zero;
                                        p.cropID= -1;
                                        p.cropStages = System.Array.Empty<short>();
                                        p.produce = null;
                                        p.produceRare = null;
                                        p.produceIndex = -1;
                                        p.produceRareIndex = -1;
                                        p.useNitrogen = 0;
                                        p.usePhosphorous = 0;
                                        p.usePotassium = 0;
                                        p.life = 0;
                                        p.growChance = 0;
                                        p.maxValue = 0;
                                        // canAge is still copied from the entry, unlike the other
                                        // fields, which are cleared.
                                        p.canAge = data.canAge;

                                        // Sync Server to Client
                                        p.SyncData();
                                        // Leaves the plot loop so the next saved entry is tried.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Save Barrel
                if (ES3.KeyExists(barrelSaveKey, currentFile) && barrelList.Count != 0)
                {
                    Barrel.Save[] barrelInfoArray = JsonConvert.DeserializeObject<Barrel.Save[]>(ES3.Load<string>(barrelSaveKey, currentFile));
                    // overallIndex walks saved entries and living barrels in step: entry 0 goes to
                    // barrel 0, entry 1 to barrel 1, and so on.
                    short overallIndex = 0;
                    foreach (Barrel.Save data in barrelInfoArray)
                    {
                        Barrel barrel = barrelList[overallIndex];
                        // ogValue is set here on the host, while the slot index and input state go
                        // through LoadSaveServerRpc.
                        barrel.ogValue = data.ogValue;
                        barrel.LoadSaveServerRpc(data.index, data.inputSync);
                        overallIndex++;
                    }
                }

                // Save Apiary
                if (ES3.KeyExists(apiarySaveKey, currentFile) && apiaryList.Count != 0)
                {
                    Apiary.Save[] apiaryInfoArray = JsonConvert.DeserializeObject<Apiary.Save[]>(ES3.Load<string>(apiarySaveKey, currentFile));
                    // The same positional matching as for barrels: the nth saved apiary fills the
                    // nth living apiary.
                    short overallIndex = 0;
                    foreach (Apiary.Save data in apiaryInfoArray)
                    {
                        Apiary apiary = apiaryList[overallIndex];
                        // These fields are assigned on the host directly; queen and hives are also
                        // passed to LoadSaveServerRpc.
                        apiary.queenIndex = data.queenIndex;
                        apiary.queen = data.queen;
                        apiary.hiveIndex = data.hiveIndex;
                        apiary.hives = data.hives;
                        apiary.queenValue = data.queenValue;
                        apiary.queenMulti = data.queenMulti;
                        apiary.hiveMulti = data.hiveMulti;

                        apiary.LoadSaveServerRpc(data.queen, data.hives);
                        overallIndex++;
                    }
                }
            }
            catch
            {
                // An exception here stops any growers not yet reached, and those keep their
                // spawned state.
                Plugin.mls.LogError("Issue while loading Farming and Cooking custom info. Aborting to prevent save break.");
            }
        }
    }
}
