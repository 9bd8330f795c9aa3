/*
 * Buys farm and kitchen pieces through Host and checks how they behave as simulated time passes.
 * World.Day, World.Hours and HoursUntil move the clock, TimeOfDay.OnHourChanged steps a single
 * hour, and produce is looked for among a piece's children. Planters, barrels and the rack are fed
 * by holding an item and calling PlantSeed or Place. A refused item stays in hand and the test
 * despawns it. Each test destroys what it bought, because the scene is shared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NorteNor.Tests;

public class FarmTests
{
    /// <summary>
    /// GetComponentsInChildren is called without includeInactive, so hidden produce is not counted.
    /// </summary>
    static GrabbableObject[] Produce(Plot plot) => plot.GetComponentsInChildren<GrabbableObject>();

    /// <summary>
    /// Seeds, fertilizer and bone all go in through PlantSeed.
    /// </summary>
    static void Use(Plot plot, Item item)
    {
        Host.Hold(item);
        plot.PlantSeed(World.Player);
    }

    [Fact]
    public void PlanterGrowsFertilizedCropsByDayAndProducesByHour()
    {
        World.Start();
        GameObject shelf = Host.Buy(14);
        Plot[] plots = shelf.GetComponentsInChildren<Plot>();
        MasterPlot master = shelf.GetComponent<MasterPlot>();
        Plot plot = plots[0];

        GrabbableObject grape = Host.Hold(World.Seeds()[3]);
        plot.PlantSeed(World.Player);
        // Seed 3 is refused: it stays in hand, and the plot keeps cropID -1.
        Assert.Same(grape, World.Player.currentlyHeldObjectServer);
        Assert.Equal(-1, plot.cropID);
        World.Player.DespawnHeldObject();

        GrabbableObject seed = Host.Hold(World.Seeds()[0]);
        plot.PlantSeed(World.Player);
        Assert.True(seed == null && !World.Player.isHoldingObject);
        // An accepted seed is used up: cropID becomes the sprout prefab's index in
        // Plugin.cropList, and the plot takes the sprout's figures.
        Assert.Equal(Plugin.cropList.IndexOf(World.Asset<GameObject>("Prefab/Crop/CropSprout.prefab")), plot.cropID);
        Assert.Equal("CropSprout(Clone)", plot.crop.name);
        Assert.Equal((10, 30, 6, 4, 5), (plot.growChance, plot.maxValue, plot.useNitrogen, plot.usePhosphorous, plot.usePotassium));

        Use(plots[1], World.Fertilizer());
        Use(plots[1], World.Vanilla("Bone"));
        // Nutrients are held on the shared MasterPlot, so feeding plots[1] shows the same totals
        // on every plot's tip.
        Assert.Equal((44, 60, 40), (master.nitrogen, master.phosphorous, master.potassium));
        Assert.All(plots, p => Assert.Equal("Plant Seed : [LMB]\nN: 44, P: 60, K: 40", p.GetComponent<InteractTrigger>().hoverTip));
        for (int i = 0; i < 3; i++) Use(plots[2], World.Fertilizer());
        Assert.Equal((150, 150, 150), (master.nitrogen, master.phosphorous, master.potassium));

        World.Hours(50);
        // Hours alone never turn the sprout into a carrot; only the change of day does.
        Assert.Empty(Produce(plot));
        World.Day();
        Assert.Equal("CropCarrot(Clone)", plot.crop.name);
        World.HoursUntil(() => Produce(plot).Length > 0);
        GrabbableObject carrot = Assert.Single(Produce(plot));
        Assert.Same(Plugin.itemList[25], carrot.itemProperties);
        // The carrot's value stays within the plot's maxValue of 30.
        Assert.InRange(carrot.scrapValue, 27, 30);
        // Making the carrot took each nutrient once at the plot's rates: 150 - 6 = 144, 150 - 4 =
        // 146 and 150 - 5 = 145.
        Assert.Equal((144, 146, 145), (master.nitrogen, master.phosphorous, master.potassium));
        Assert.InRange(carrot.transform.localPosition.y, 0.4f, 0.6f);

        // The tomato's rare chance comes from "Rare Crops" (100 here): each crop is the rare one.
        Use(plots[1], Plugin.itemList[41]);
        World.Day();
        World.Day();
        Assert.Equal("CropTomato2(Clone)", plots[1].crop.name);
        World.HoursUntil(() => Produce(plots[1]).Length > 0);
        GrabbableObject tomato = Produce(plots[1])[0];
        Assert.Same(Plugin.itemList[40], tomato.itemProperties);
        // The tomato's value must be a positive multiple of 10 up to 300; the assert message
        // prints it on failure.
        Assert.True(tomato.scrapValue % 10 == 0 && tomato.scrapValue is > 0 and <= 300, $"{tomato.scrapValue}");

        // The carrot could age: it withered on its third day and gives nothing more.
        Assert.True(plot.crop == null && plot.produce == null && plot.cropID == -1);
        int carrots = Produce(plot).Length;
        World.Hours(50);
        Assert.Equal(carrots, Produce(plot).Length);

        // A planter without enough nutrients produces nothing.
        Plot hungry = Host.Buy(2).GetComponent<Plot>();
        Use(hungry, World.Seeds()[0]);
        World.Day();
        World.Hours(100);
        Assert.Empty(Produce(hungry));
        Object.Destroy(hungry.gameObject);
        Object.Destroy(shelf);
    }

    [Fact]
    public void BarrelsAgeFourOfOneInputIntoItsDrink()
    {
        World.Start();
        Barrel barrel = Host.Buy(11).GetComponent<Barrel>();
        InteractTrigger trigger = barrel.GetComponent<InteractTrigger>();
        // Each pair is an input item and the drink that four of that input turn into.
        foreach (var (input, drink) in new[] { (5, 22), (6, 21), (15, 18), (17, 19), (23, 20), (29, 32) })
        {
            for (int i = 1; i <= 4; i++)
            {
                Host.Hold(Plugin.itemList[input], 10 + i);
                barrel.Place(World.Player);
                if (i < 4) Assert.Equal($"Add Ingredient : [LMB]\n{i}/4 {Plugin.itemList[input].itemName}", trigger.hoverTip);
            }
            // A full barrel stops taking items until its drink has been made.
            Assert.False(trigger.interactable);
            World.Day();
            GrabbableObject made = Assert.Single(World.Under<GrabbableObject>(barrel));
            Assert.Same(Plugin.itemList[drink], made.itemProperties);
            // The four inputs are worth 11 + 12 + 13 + 14 = 50, and the drink must come out 5 to 7
            // above that sum.
            Assert.InRange(made.scrapValue, 50 + 5, 50 + 7);
            Assert.True(trigger.interactable);
            Object.Destroy(made.gameObject);
        }

        Host.Hold(Plugin.itemList[15], 10);
        barrel.Place(World.Player);
        GrabbableObject wheat = Host.Hold(Plugin.itemList[6], 10);
        barrel.Place(World.Player);
        // A second kind of input is refused while another kind is in the barrel, and a single
        // input does not age over a day.
        Assert.Same(wheat, World.Player.currentlyHeldObjectServer);
        World.Player.DespawnHeldObject();
        World.Day();
        Assert.Empty(World.Under<GrabbableObject>(barrel));
        Assert.Equal("Add Ingredient : [LMB]\n1/4 Red Grape Juice", trigger.hoverTip);
        barrel.Discard();
        // Discard clears the barrel back to index -1 with no count and no value.
        Assert.Equal((-1, 0, 0), (barrel.index.Value, barrel.inputSync.Value, barrel.ogValue));
        Assert.Equal("Add Ingredient : [LMB]\n0/4 Ingredients", trigger.hoverTip);
        Object.Destroy(barrel.gameObject);
    }

    [Fact]
    public void WineRackTakesDrinksIntoItsSlotsAndAgesThem()
    {
        World.Start();
        // Seven bottles lie in the ship where the rack is placed: it takes in as many as it has slots.
        var lying = new List<GrabbableObject>();
        // Each bottle is worth 30 and is dropped from the hands before the rack exists.
        for (int i = 0; i < 7; i++)
        {
            lying.Add(Host.Hold(Plugin.itemList[18], 30));
            World.Player.DiscardHeldObject();
        }
        Rack rack = Host.Buy(13).GetComponent<Rack>();
        // Waits until the rack has set its index before looking at its slots.
        World.WaitFor(() => rack.index.Value != -1);
        // The first six bottles fill the slots in order and become the rack's children; the
        // seventh stays on the ship's elevator transform.
        Assert.Equal(rack.place, lying.Take(6).Select(b => b.targetFloorPosition));
        Assert.Equal(6, rack.transform.childCount);
        Assert.Same(StartOfRound.Instance.elevatorTransform, lying[6].transform.parent);
        // Four are taken off again, which frees their slots.
        foreach (GrabbableObject taken in lying.Skip(2)) Object.Destroy(taken.gameObject);

        // Bread is not a drink, so it stays in hand.
        GrabbableObject bread = Host.Hold(Plugin.itemList[8]);
        rack.Place(World.Player);
        Assert.Same(bread, World.Player.currentlyHeldObjectServer);
        World.Player.DespawnHeldObject();

        var bottles = lying.Take(2).ToList();
        for (int slot = 0; slot < 2; slot++)
        {
            GrabbableObject wine = Host.Hold(Plugin.itemList[18], 30);
            // A bottle goes in by Place followed by a trigger contact, and it lands in the next
            // free slot. bottles.Count is 2 and then 3, which are the slots freed by the bottles
            // taken off.
            rack.Place(World.Player);
            rack.gameObject.SendMessage("OnTriggerEnter", wine.GetComponent<Collider>());
            World.WaitFor(() => wine.targetFloorPosition == rack.place[bottles.Count]);
            Assert.Same(rack.transform, wine.transform.parent);
            bottles.Add(wine);
        }

        var gained = new HashSet<GrabbableObject>();
        // Steps up to 200 single hours, in which each hour may raise a bottle by 0 to alcoholMax -
        // 1. The loop stops once every bottle has gained at least once.
        for (int hour = 0; hour < 200 && gained.Count < bottles.Count; hour++)
        {
            int[] before = bottles.Select(b => b.scrapValue).ToArray();
            TimeOfDay.Instance.OnHourChanged();
            for (int i = 0; i < bottles.Count; i++)
            {
                Assert.InRange(bottles[i].scrapValue - before[i], 0, LorrolorCookedConfig.alcoholMax.Value - 1);
                if (bottles[i].scrapValue > before[i]) gained.Add(bottles[i]);
            }
        }
        Assert.Equal(bottles.Count, gained.Count);
        Object.Destroy(rack.gameObject);
        // The seventh bottle never joined the rack, so it is destroyed on its own.
        Object.Destroy(lying[6].gameObject);
    }

    [Fact]
    public void CookingMachinesTakeTheirOwnRecipeLists()
    {
        World.Start();
        // Each shop piece is paired with the Plugin list it must use; pieces 3 and 8 both use the
        // oven list.
        foreach (var (piece, list) in new[] { (0, Plugin.grinder), (15, Plugin.blender), (19, Plugin.seeder), (1, Plugin.crockpot), (6, Plugin.grill), (3, Plugin.oven), (8, Plugin.oven), (18, Plugin.icecreamer) })
        {
            GameObject machine = Host.Buy(piece);
            // A machine carries either a Crafter or a Refine. Assert.Same requires the very same
            // list object, not an equal copy.
            Assert.Same(list, machine.GetComponent<RalleZoCraft.Crafter>()?.recipeList ?? machine.GetComponent<RalleZoCraft.Refine>().recipeList);
            Object.Destroy(machine);
        }
    }
}
