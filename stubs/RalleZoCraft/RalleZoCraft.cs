// Stand-in for the crafting library RalleZoCraft, written from the plugin's calls: its own items
// (registered with the game through LethalLevelLoader), the recipe lists with RegisterRecipe, the
// ingredient tags, the stack slot and the cooking machine bases with their recipe list.
using System.Collections.Generic;
using BepInEx;
using LethalLevelLoader;
using Unity.Netcode;
using UnityEngine;

namespace RalleZoCraft
{
    [BepInPlugin("RalleZo.Craft", "RalleZoCraft", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public static List<Item> itemList = new();
        public static List<Recipe> workbench = new();
        public static List<Recipe> crusher = new();
        public static List<GameObject> hazardInside = new();

        private void Awake()
        {
            var mod = ScriptableObject.CreateInstance<ExtendedMod>();
            foreach (var (name, min, max) in new[] { ("Scrap Gear", 8, 24), ("Aluminium Sheet", 10, 30), ("Copper Wire", 10, 30), ("Glass Pane", 12, 32), ("Tin Can", 4, 14), ("Rat Bone", 6, 18), ("Iron Plate", 14, 36), ("Rubber Strip", 8, 20), ("Driftwood", 5, 15) })
            {
                Item item = Item.Create(name, min, max);
                itemList.Add(item);
                mod.ExtendedItems.Add(ExtendedItem.Create(item));
            }
            PatchedContent.RegisterExtendedMod(mod);
        }

        public static void RegisterRecipe(List<Recipe> list, Item product, short[][] ingredients, short[] tools, short minQuantity, short maxQuantity, short productAmount, short priority, short valueMinimum = 10, float valueMultiplier = 0.25f)
            => RegisterRecipe(list, new[] { product }, ingredients, tools, minQuantity, maxQuantity, productAmount, priority, valueMinimum, valueMultiplier);

        /// <summary>Stores a recipe in the given list: its products, the ingredient id and amount
        /// pairs, the tool ids, the input quantities, how many it makes, its priority and value.</summary>
        public static void RegisterRecipe(List<Recipe> list, Item[] products, short[][] ingredients, short[] tools, short minQuantity, short maxQuantity, short productAmount, short priority, short valueMinimum = 10, float valueMultiplier = 0.25f)
        {
            list.Add(new Recipe { products = products, ingredients = ingredients, tools = tools, minQuantity = minQuantity, maxQuantity = maxQuantity, productAmount = productAmount, priority = priority, valueMinimum = valueMinimum, valueMultiplier = valueMultiplier });
        }
    }

    public class Recipe
    {
        public Item[] products;
        public short[][] ingredients;
        public short[] tools;
        public short minQuantity;
        public short maxQuantity;
        public short productAmount;
        public short priority;
        public short valueMinimum;
        public float valueMultiplier;
    }

    public class Ingredient : MonoBehaviour
    {
        public List<short> ingredient = new();
        public bool consumable = true;
    }

    public class Stack : MonoBehaviour
    {
        public Item item;
    }

    public class Crafter : NetworkBehaviour
    {
        public List<Recipe> recipeList;
    }

    public class Refine : NetworkBehaviour
    {
        public List<Recipe> recipeList;
    }
}
