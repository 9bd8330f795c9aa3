// Stand-in for LethalLevelLoader: mods register their items and unlockables in an ExtendedMod, which
// the game's content lists then take in; levels carry content tags; network prefabs are registered.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LethalLevelLoader
{
    public class ExtendedMod : ScriptableObject
    {
        public List<ExtendedItem> ExtendedItems = new();
        public List<ExtendedUnlockableItem> ExtendedUnlockableItems = new();
    }

    public class ExtendedItem : ScriptableObject
    {
        public Item Item;
        public bool IsBuyableItem;

        public static ExtendedItem Create(Item newItem)
        {
            var extended = CreateInstance<ExtendedItem>();
            extended.name = newItem.name;
            extended.Item = newItem;
            return extended;
        }
    }

    public class ExtendedUnlockableItem : ScriptableObject
    {
        public UnlockableItem UnlockableItem;
        public int ItemCost;
    }

    /// <summary>A level's tag; the vanilla ones ("Forest", "Valley", ...) stand under the
    /// "lethal_company" namespace, so settings write them as "lethal_company:forest".</summary>
    public class ContentTag : ScriptableObject
    {
        public string contentTagName;
    }

    public class ExtendedLevel : ScriptableObject
    {
        public SelectableLevel SelectableLevel;
        public List<ContentTag> ContentTags = new();

        /// <summary>The planet name without its leading number: "56 Vow" is "Vow".</summary>
        public string NumberlessPlanetName => new string(SelectableLevel.PlanetName.SkipWhile(c => !char.IsLetter(c)).ToArray());
    }

    public static class PatchedContent
    {
        public static List<ExtendedLevel> ExtendedLevels { get; } = new();
        public static List<ExtendedMod> ExtendedMods { get; } = new();

        public static void RegisterExtendedMod(ExtendedMod extendedMod) => ExtendedMods.Add(extendedMod);
    }

    public static class LethalLevelLoaderNetworkManager
    {
        public static List<GameObject> networkPrefabs { get; } = new();

        public static void RegisterNetworkPrefab(GameObject prefab) => networkPrefabs.Add(prefab);
    }
}
