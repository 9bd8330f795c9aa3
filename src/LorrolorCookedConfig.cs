/*
 * Declares the mod's BepInEx configuration entries and binds each one to a section and key of a
 * config file. SetupConfig must run before any field is read, because every static field stays
 * null until it is assigned there. Each field is a ConfigEntry whose Value holds the user's saved
 * setting, or the default given here when the file lacks that key. The string entries hold raw
 * comma-separated text rather than parsed lists.
 */
using BepInEx.Configuration;

internal static class LorrolorCookedConfig
{
    
    /// <summary>
    /// Feature switches, each read through its Value once SetupConfig has bound it.
    /// </summary>
    internal static ConfigEntry<bool> noBug, save, custom,
        enableBurstbush, enableAnglowbush,
        enableMandrake, immersion;
    internal static ConfigEntry<float> beeVolume;
    /// <summary>
    /// Shop prices, one per buyable item, bound under the Prices section with integer defaults such
    /// as 120 for the grinder.
    /// </summary>
    internal static ConfigEntry<int> grinder0Cost, blender0Cost, crockpot0Cost,
        oven0Cost, oven1Cost, grill0Cost, fridge0Cost, plot0Cost, plot1Cost, plot2Cost,
        barrel0Cost, rack0Cost, apiary0Cost, icecreamer0Cost, seedMaker0Cost, pantry0Cost,
        seed0Cost, fertilizer0Cost;
    /// <summary>
    /// Integer chances for growth and ageing steps, bound under Growth Chance; the file stores only
    /// the integer, not the scale it is rolled against.
    /// </summary>
    internal static ConfigEntry<int> rareGrow, carrotGrow, potatoGrow,
        wheatGrow, grape0Grow, grape1Grow, tomatoGrow, alcoholGrow,
        burstBerryGrow0, burstBerryGrow1,
        anglowBerryGrow0, anglowBerryGrow1,
        mandrakeGrow0, beeGrow0;
    /// <summary>
    /// Raw custom-recipe text for each cooking tool, stored unparsed; all seven default to
    /// string.Empty and share recipeInfo as their description.
    /// </summary>
    internal static ConfigEntry<string> grinderCraftList, blenderCraftList, crockpotCraftList,
        ovenCraftList, grillCraftList, icecreamerCraftList, seederCraftList;
    /// <summary>
    /// Description written beside every recipe entry: fields are separated by colons, '|' separates
    /// alternatives, ';' joins an ingredient ID to its amount, and ',' starts another recipe. Being
    /// const, it is the same text for all seven entries.
    /// </summary>
    private const string recipeInfo = "Add custom recipes. \n Format: Product1|Product2 : ProductAmount : ToolID0|ToolID1 : IngredientID1;Amount|IngredientID2;Amount : Priority, [SecondRecipe] \n Examples: Aluminium Sheet : 0 : 50;1 : 5";
    /// <summary>
    /// Integer weights: three global spawn weights plus the giant tomato seed drop chance from
    /// chopped trees.
    /// </summary>
    internal static ConfigEntry<int> burstBushSpawn0, anglowSpawn0, mandrakeSpawn0,
        seedTomato0Drop;
    /// <summary>
    /// Per-moon spawn weights as text: the *1 entries match moon tags and the *2 entries match moon
    /// keys, each a comma-separated list whose entries end in a weight.
    /// </summary>
    internal static ConfigEntry<string> burstBushSpawn1, burstBushSpawn2,
        anglowSpawn1, anglowSpawn2, mandrakeSpawn1, mandrakeSpawn2;
    internal static ConfigEntry<float> cookRange0, cookRange1;
    /// <summary>
    /// Value bounds for produced items. meatMin and meatMax bracket the amount added when items
    /// become meat, and most of the rest are upper limits. cropMaxLife is the exception: it is a
    /// crop's maximum age in days.
    /// </summary>
    internal static ConfigEntry<int> meatMin, meatMax, juiceMax, carrotMax, potatoMax, 
        wheatMax, grape0Max, grape1Max, tomatoMax, alcoholMax, burstBerry0Max, burstBerry1Max,
        anglowBerry0Max, mandrake1Max, beeMax, cropMaxLife;
    /// <summary>
    /// Comma-separated item-name lists that mark game items as ingredient categories. Names are
    /// ITEM names, which can differ from scan or prefab names, and they may contain spaces and
    /// punctuation.
    /// </summary>
    internal static ConfigEntry<string> meatGrind, meatGoop, meatList, veggieList, grainList, cheeseList, boomList, fruitList,
        breadList, honeyList, alcoholList, milkList, eggList, fishList, oilList, sugarList, fertilizerList, appleList,
        grape0List, grape1List, potatoList;

    /// <summary>
    /// Binds every entry against the given file. Config.Bind keeps a value already saved under the
    /// same section and key, and only writes the default when the key is missing. Renaming a
    /// section or key string therefore makes that setting fall back to its default.
    /// </summary>
    internal static void SetupConfig(ConfigFile config)
    {
        // Feature toggles default to on, except insectophobia mode and disabling immersion breaks,
        // which default to off.
        noBug = config.Bind("Features", "INSECTOPHOBIA MODE", false, "Do you want to turn OFF potentially fear-inducing depictions of insects? Added because bee item might freak some people out.");
        save = config.Bind("Features", "Enable Save System", true, "Toggle if your crops and filled barrels save between sessions.");
        custom = config.Bind("Features", "Enable Customization", true, "Toggle custom configuration of ingredients.");
        enableBurstbush = config.Bind("Features", "Enable Burstberry Bushes", true, "Toggle burstberry bushes.");
        enableAnglowbush = config.Bind("Features", "Enable Anglowberry Lures", true, "Toggle anglowberry lures.");
        enableMandrake = config.Bind("Features", "Enable Mandrakes", true, "Toggle mandrakes.");
        immersion = config.Bind("Features", "Disable Immersion Breaks", false, "Toggle certain default images that some might find don't fit the immersion.");

        beeVolume = config.Bind("Volume", "Bee Box", 0.25f, "Scale the volume for occupied bee boxes.");

        // Prices are whole numbers; the planter shelf at 325 is the highest default and seeds at
        // 15 the lowest.
        grinder0Cost = config.Bind("Prices", "Meat Grinder", 120, "Modify the price for the meat grinder.");
        blender0Cost = config.Bind("Prices", "Blender", 80, "Modify the price for the blender.");
        crockpot0Cost = config.Bind("Prices", "Crockpot", 100, "Modify the price for the crockpot.");
        oven0Cost = config.Bind("Prices", "Mini Oven", 100, "Modify the price for the mini oven.");
        oven1Cost = config.Bind("Prices", "Oven", 200, "Modify the price for the oven.");
        grill0Cost = config.Bind("Prices", "Mini Grill", 100, "Modify the price for the grill.");
        fridge0Cost = config.Bind("Prices", "Fridge", 120, "Modify the price for the fridge.");
        plot0Cost = config.Bind("Prices", "Small Planter", 100, "Modify the price for small planters.");
        plot1Cost = config.Bind("Prices", "Trellis Planter", 150, "Modify the price for trellis planters.");
        plot2Cost = config.Bind("Prices", "Planter Shelf", 325, "Modify the price for planter shelves.");
        barrel0Cost = config.Bind("Prices", "Fermentation Barrel", 170, "Modify the price for fermentation barrels.");
        rack0Cost = config.Bind("Prices", "Wine Rack", 180, "Modify the price for the wine rack.");
        apiary0Cost = config.Bind("Prices", "Bee Box", 100, "Modify the price for bee boxes.");
        icecreamer0Cost = config.Bind("Prices", "Icecream Maker", 80, "Modify the price for the icecream maker.");
        seedMaker0Cost = config.Bind("Prices", "Seed Maker", 100, "Modify the price for the seed maker.");
        pantry0Cost = config.Bind("Prices", "Pantry", 90, "Modify the price for the pantry.");
        seed0Cost = config.Bind("Prices", "Seeds", 15, "Modify the price for seeds.");
        fertilizer0Cost = config.Bind("Prices", "Fertilizer", 35, "Modify the price for fertilizer.");

        // Growth chances default between 2 and 40: rareGrow at 2 is the smallest and
        // anglowBerryGrow1 at 40 the largest. Several describe a per-hour roll. The Stable
        // Burstberry and Anglowberry Success entries describe outcome chances instead.
        rareGrow = config.Bind("Growth Chance", "Rare Crops", 2, "Modify the chance for rare variants of crops (if applicable) to grow.");
        carrotGrow = config.Bind("Growth Chance", "Carrot", 10, "Modify the chance for carrot plants to produce.");
        potatoGrow = config.Bind("Growth Chance", "Potato", 15, "Modify the chance for potato plants to produce.");
        wheatGrow = config.Bind("Growth Chance", "Wheat", 20, "Modify the chance for wheat plants to produce.");
        grape0Grow = config.Bind("Growth Chance", "Red Grapes", 15, "Modify the chance for red grape plants to produce.");
        grape1Grow = config.Bind("Growth Chance", "Green Grapes", 20, "Modify the chance for green grape plants to produce.");
        alcoholGrow = config.Bind("Growth Chance", "Alcohol", 20, "Modify the chance for alcohol to have a successful age cycle per hour.");
        tomatoGrow = config.Bind("Growth Chance", "Tomato", 10, "Modify the chance for tomato plants to produce.");
        burstBerryGrow0 = config.Bind("Growth Chance", "Burstberry", 20, "Modify the chance for burstberries to progress growing phase per hour.");
        burstBerryGrow1 = config.Bind("Growth Chance", "Stable Burstberry", 10, "Modify the chance for burstberries to grow stable.");
        anglowBerryGrow0 = config.Bind("Growth Chance", "Anglowberry", 18, "Modify the chance for anglowberries to progress growing phase per hour.");
        anglowBerryGrow1 = config.Bind("Growth Chance", "Anglowberry Success", 40, "Modify the chance for anglowberry lures to be successfully harvested.");
        mandrakeGrow0 = config.Bind("Growth Chance", "Mandrake", 18, "Modify the chance for mandrakes to progress growing phase per hour.");
        beeGrow0 = config.Bind("Growth Chance", "Bee Queen", 10, "Modify the chance for bee queens to increase in productivity every in-game hour.");

        // Recipe strings default to empty and share recipeInfo as their description, so the format
        // text appears once per tool entry in the file.
        grinderCraftList = config.Bind("Custom Cooking Recipes", "Custom Grinder Recipes", string.Empty, recipeInfo);
        blenderCraftList = config.Bind("Custom Cooking Recipes", "Custom Blender Recipes", string.Empty, recipeInfo);
        crockpotCraftList = config.Bind("Custom Cooking Recipes", "Custom Crockpot Recipes", string.Empty, recipeInfo);
        ovenCraftList = config.Bind("Custom Cooking Recipes", "Custom Oven Recipes", string.Empty, recipeInfo);
        grillCraftList = config.Bind("Custom Cooking Recipes", "Custom Grill Recipes", string.Empty, recipeInfo);
        icecreamerCraftList = config.Bind("Custom Cooking Recipes", "Custom Icecream Maker Recipes", string.Empty, recipeInfo);
        seederCraftList = config.Bind("Custom Cooking Recipes", "Custom Seed Maker Recipes", string.Empty, recipeInfo);

        // Global weights apply on any moon; the defaults are 2 for burstberry bushes, 7 for
        // anglowberry lures and 1 for mandrakes.
        burstBushSpawn0 = config.Bind("Spawn Chance", "Burstberry Bush Global", 2, "Modify the weights for burstberry bushes spawning on any moon.");
        // Tag lists use tag:weight entries joined by commas, and the tag itself contains a colon.
        // In this default, lethal_company:forest and lethal_company:valley each get weight 20.
        burstBushSpawn1 = config.Bind("Spawn Chance", "Burstberry Bush By Tag", "lethal_company:forest:20,lethal_company:valley:20", "Modify the weights for burstberry bushes spawning on moons with certain tags.");
        burstBushSpawn2 = config.Bind("Spawn Chance", "Burstberry Bush By Key", "", "Modify the weights for burstberry bushes spawning on moons by certain keys.");
        anglowSpawn0 = config.Bind("Spawn Chance", "Anglowberry Lure Global", 7, "Modify the weights for anglowberry lures spawning on any moon.");
        anglowSpawn1 = config.Bind("Spawn Chance", "Anglowberry Lure By Tag", "", "Modify the weights for anglowberry lures spawning on moons with certain tags.");
        anglowSpawn2 = config.Bind("Spawn Chance", "Anglowberry Lure By Key", "", "Modify the weights for anglowberry lures spawning on moons by certain keys.");
        mandrakeSpawn0 = config.Bind("Spawn Chance", "Mandrake Global", 1, "Modify the weights for mandrakes spawning on any moon.");
        mandrakeSpawn1 = config.Bind("Spawn Chance", "Mandrake By Tag", "lethal_company:forest:4,lethal_company:valley:4", "Modify the weights for mandrakes spawning on moons with certain tags.");
        mandrakeSpawn2 = config.Bind("Spawn Chance", "Mandrake By Key", "", "Modify the weights for mandrakes spawning on moons by certain keys.");
        // The only entry in the Resource Chance section.
        seedTomato0Drop = config.Bind("Resource Chance", "Giant Tomato Seed", 5, "Modify the chances for a giant tomato seed to drop from chopped trees.");

        cookRange0 = config.Bind("Item Value", "Cooking Value Minimum", 10f, "No longer used.");
        cookRange1 = config.Bind("Item Value", "Cooking Value Maximum MULTIPLIER", 0.25f, "No longer used.");
        // meatMin and meatMax bound an amount added to an item's value, not an absolute value;
        // with the defaults 0 and 30, the added amount stays within that span.
        meatMin = config.Bind("Item Value", "Meat Value Minumum", 0, "Change the minimum value ADDED to items turned to meat.");
        meatMax = config.Bind("Item Value", "Meat Value Maximum", 30, "Change the maximum value ADDED to items turned to meat.");
        juiceMax = config.Bind("Item Value", "Juice Value Maximum", 10, "Change the maximum value ADDED to items blended to juice.");
        // Crop and forage values from here on are absolute maximums, whereas juiceMax above and
        // alcoholMax below are additions.
        carrotMax = config.Bind("Item Value", "Carrot Value Maximum", 30, "Change the maximum value of grown carrots.");
        potatoMax = config.Bind("Item Value", "Potato Value Maximum", 25, "Change the maximum value of grown potatoes.");
        wheatMax = config.Bind("Item Value", "Wheat Value Maximum", 20, "Change the maximum value of grown wheat.");
        grape0Max = config.Bind("Item Value", "Red Grape Value Maximum", 30, "Change the maximum value of grown wheat.");
        grape1Max = config.Bind("Item Value", "Green Grape Value Maximum", 20, "Change the maximum value of grown wheat.");
        tomatoMax = config.Bind("Item Value", "Tomato Value Maximum", 30, "Change the maximum value of grown tomatoes.");
        // Applied on every successful aging cycle, so the gains accumulate: with the default of 8,
        // three successful cycles add at most 24.
        alcoholMax = config.Bind("Item Value", "Alcohol Value Maximum", 8, "Change the maximum value ADDED to alcoholic beverages on every successful aging cycle.");
        burstBerry0Max = config.Bind("Item Value", "Burstberry Chunk Value Maximum", 20, "Change the maximum value of foraged burstberry chunks.");
        burstBerry1Max = config.Bind("Item Value", "Burstberry Value Maximum", 50, "Change the maximum value of foraged burstberry.");
        anglowBerry0Max = config.Bind("Item Value", "Anglowberry Value Maximum", 35, "Change the maximum value of foraged anglowberries.");
        mandrake1Max = config.Bind("Item Value", "Mandrake Value Maximum", 25, "Change the maximum value of foraged mandrakes.");
        // Unlike the other maximums, this base is scaled afterwards by hive frame and queen
        // multipliers.
        beeMax = config.Bind("Item Value", "Total Bee Product Base Value Maximum", 25, "Change the maximum BASE value of overall bee products, BEFORE hive frame and queen multipliers.");
        // An age limit in days, not a value, even though it sits in the Item Value section; the
        // default is 3.
        cropMaxLife = config.Bind("Item Value", "Crop Lifetime", 3, "Change the maximum age, in days, before a crop dies.");

        // Ingredient defaults are comma-joined names with no space after each comma, and empty
        // strings for categories with no default items.
        meatGrind = config.Bind("Custom Ingredients", "Grind to Meat", "Ear,Foot,Hand,Heart,Knee,Tongue,Dead Manticoil,Dead Tulip Snake,Dead Snare Flea,Dead Hoarder Bug,Dead Maneater,Dead Thumper,Dead Baboon Hawk,Dead Bunker Spider", "Add more items to be ground into meat! (Use ITEM name; not always the same as scan or prefab name)");
        meatGoop = config.Bind("Custom Ingredients", "Cook to Imitation Meat", "Common Enemy Remains,Rare Enemy Remains,UltraRare Enemy Remains,Baboon Hawk Sample,Bracken Sample,Bunker Spider Sample,Eyeless Dog Sample,Forest Keeper Sample,Hoarding Bug Sample,Kidnapper Fox Sample,Maneater Sample,Manticoil Sample,Snare Flea Sample,Spore Lizard Sample,Thumper Sample,Tulip Snake Sample,SampleDriftWoodGiant", "Add more items to be cooked into imitation meat! (Use ITEM name; not always the same as scan or prefab name)");
        meatList = config.Bind("Custom Ingredients", "Cook as Meat", "Meat cube,Clam", "Add more items to be considered meat ingredients! (Use ITEM name; not always the same as scan or prefab name)");
        veggieList = config.Bind("Custom Ingredients", "Cook as Veggie", "Jar of pickles,Corn", "Add more items to be considered veggie ingredients! (Use ITEM name; not always the same as scan or prefab name)");
        grainList = config.Bind("Custom Ingredients", "Cook as Grain", "", "Add more items to be considered grain ingredients! (Use ITEM name; not always the same as scan or prefab name)");
        cheeseList = config.Bind("Custom Ingredients", "Cook as Cheese", "Blue cheese,Cheese puff,Chammer,Cheese wedge,Cheese wheel,Mr. Twisty's Twisted Cheese Curls,Scrap-Its,Stinky cheese man", "Add more items to be considered cheese ingredients! (Use ITEM name; not always the same as scan or prefab name)");
        boomList = config.Bind("Custom Ingredients", "Cook to Explode", "", "Add more items to explode when cooked! (Use ITEM name; not always the same as scan or prefab name)");
        fruitList = config.Bind("Custom Ingredients", "Cook as Fruit", "Apple,Banana,Biomonty,Coconikki,Coconut,Generic apple,Grapes,Mango,Papaya,Pumpkin,Watermelon", "Add more items to today's fruit haul! (Use ITEM name; not always the same as scan or prefab name)");
        // breadList sits in Custom Specific Ingredients, while honey through sugar sit in Custom
        // Ingredients. The section string is part of each entry's identity, so moving an entry
        // changes where its saved value is read from.
        breadList = config.Bind("Custom Specific Ingredients", "Cook as Bread", "", "This is bread.");
        honeyList = config.Bind("Custom Ingredients", "Cook as Honey", "", "This is honey.");
        alcoholList = config.Bind("Custom Ingredients", "Cook as Alcohol", "", "This is alcomohol.");
        milkList = config.Bind("Custom Ingredients", "Cook as Milk", "", "This is milk.");
        eggList = config.Bind("Custom Ingredients", "Cook as Egg", "", "This is egg.");
        fishList = config.Bind("Custom Ingredients", "Cook as Fish", "", "This is fish.");
        oilList = config.Bind("Custom Ingredients", "Cook as Oil", "", "This is (cooking) oil.");
        sugarList = config.Bind("Custom Ingredients", "Cook as Sugar", "", "This is sugar.");
        // Each fertilizer entry is a name followed by three hyphen-separated numbers for N, P and
        // K; for example, Poop bucket-75-30-75 gives N 75, P 30 and K 75.
        fertilizerList = config.Bind("Custom Ingredients", "Use as Fertilizer", "Bone-4-20-0,Ribcage-8-40-0,Poop bucket-75-30-75,Bag of Soil-75-75-75", "Make certain items considered fertilizers, and customize their NPK values. Format: Item A-10-10-10,Item B-10-10-10");
        // Apple, Generic apple and Grapes also appear in fruitList, so one item can belong to both
        // a general list and a specific list.
        appleList = config.Bind("Custom Specific Ingredients", "Cook as Apple", "Apple,Generic apple", "This is apple.");
        grape0List = config.Bind("Custom Specific Ingredients", "Cook as Red Grapes", "Grape,Grapes", "This is red grape.");
        grape1List = config.Bind("Custom Specific Ingredients", "Cook as Green Grapes", "", "This is green grape.");
        potatoList = config.Bind("Custom Specific Ingredients", "Cook as Potato", "", "This is potato.");
    }
}
