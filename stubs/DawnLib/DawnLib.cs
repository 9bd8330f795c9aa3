// Stand-in for DawnLib (namespace Dawn): items and unlockables defined under namespaced keys are kept
// with their cost in registries (a key defined twice throws), which the game's content lists take in;
// network prefabs are registered. DawnPlugin is what the chainloader loads when DawnLib is present.
using System;
using System.Collections.Generic;
using BepInEx;
using UnityEngine;

namespace Dawn
{
    [BepInPlugin("com.github.teamxiaolan.dawnlib", "DawnLib", "1.0.0")]
    public class DawnPlugin : BaseUnityPlugin { }

    public static class DawnLib
    {
        public static Dictionary<string, DawnItemInfo> items { get; } = new();
        public static Dictionary<string, DawnUnlockableItemInfo> unlockables { get; } = new();
        public static List<GameObject> networkPrefabs { get; } = new();

        public static void RegisterNetworkPrefab(GameObject prefab) => networkPrefabs.Add(prefab);

        public static DawnItemInfo DefineItem(NamespacedKey<DawnItemInfo> key, Item item, Action<ItemInfoBuilder> callback)
        {
            var builder = new ItemInfoBuilder();
            callback(builder);
            var info = new DawnItemInfo { Key = key, Item = item, IsScrap = builder.scrap, Cost = builder.cost };
            items.Add(key.ToString(), info);
            return info;
        }

        public static DawnUnlockableItemInfo DefineUnlockable(NamespacedKey<DawnUnlockableItemInfo> key, UnlockableItem unlockableItem, Action<UnlockableInfoBuilder> callback)
        {
            var builder = new UnlockableInfoBuilder();
            callback(builder);
            var info = new DawnUnlockableItemInfo { Key = key, UnlockableItem = unlockableItem, Cost = builder.cost };
            unlockables.Add(key.ToString(), info);
            return info;
        }
    }

    public class NamespacedKey<T>
    {
        public string Namespace { get; private set; }
        public string Key { get; private set; }

        public static NamespacedKey<T> From(string @namespace, string key) => new() { Namespace = @namespace, Key = key };

        public override string ToString() => $"{Namespace}:{Key}";
    }

    public class DawnItemInfo
    {
        public NamespacedKey<DawnItemInfo> Key;
        public Item Item;
        public bool IsScrap;
        /// <summary>The shop price, or null for an item not sold.</summary>
        public int? Cost;
    }

    public class DawnUnlockableItemInfo
    {
        public NamespacedKey<DawnUnlockableItemInfo> Key;
        public UnlockableItem UnlockableItem;
        public int Cost;
    }

    public class ItemInfoBuilder
    {
        internal bool scrap;
        internal int? cost;

        public ItemInfoBuilder DefineScrap(Action<ScrapBuilder> callback)
        {
            scrap = true;
            callback(new ScrapBuilder());
            return this;
        }

        public ItemInfoBuilder DefineShop(Action<ShopBuilder> callback)
        {
            var shop = new ShopBuilder();
            callback(shop);
            cost = shop.cost;
            return this;
        }
    }

    public class ScrapBuilder
    {
        /// <summary>The spawn weights the callback sets; the plugin sets none.</summary>
        public ScrapBuilder SetWeights(Action<WeightBuilder> callback)
        {
            callback(new WeightBuilder());
            return this;
        }
    }

    public class WeightBuilder { }

    public class ShopBuilder
    {
        internal int cost;

        public ShopBuilder OverrideCost(int cost)
        {
            this.cost = cost;
            return this;
        }
    }

    public class UnlockableInfoBuilder
    {
        internal int cost;

        public UnlockableInfoBuilder SetCost(int cost)
        {
            this.cost = cost;
            return this;
        }
    }
}
