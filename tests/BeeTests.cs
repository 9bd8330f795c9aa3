/*
 * Exercises a bee box and a bee smoker through the shared World and Host helpers. Each test starts
 * the world and puts an item in the player's hands with Host.Hold. It hands the item over with
 * Place or with a trigger contact sent by SendMessage, then moves days and hours forward. It then
 * checks hover tips, synced fields and the items found under the object. A test destroys what it
 * made before it ends, because later tests share the scene and the network singleton.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NorteNor.Tests;

public class BeeTests
{
    /// <summary>
    /// Hover tip of a box with nothing in it; it shows again once the day's yield has emptied the
    /// box.
    /// </summary>
    const string emptyBox = "Add Items : [LMB]\nFalse : Has Queen\n0/3 Hive Frames (Minimum 1)\n(Can also add 1 hive)";

    /// <summary>
    /// The item must be in hand before Place, which works on what the player is holding.
    /// </summary>
    static void Place(Apiary box, int item, int value)
    {
        Host.Hold(Plugin.itemList[item], value);
        box.Place(World.Player);
    }

    [Fact]
    public void BeeBoxRaisesItsQueenAndYieldsFullFrames()
    {
        World.Start();
        Apiary box = Host.Buy(16).GetComponent<Apiary>();
        InteractTrigger trigger = box.GetComponent<InteractTrigger>();
        GameObject queenSpot = box.transform.Find("Queen").gameObject;
        Assert.Equal(emptyBox, trigger.hoverTip);

        Place(box, 31, 5);
        World.Day();
        // Item 31 counts as a frame (the tip shows 1/3), but with no queen the day yields nothing.
        Assert.Empty(World.Under<GrabbableObject>(box));
        Assert.Equal("Add Items : [LMB]\nFalse : Has Queen\n1/3 Hive Frames (Minimum 1)\n(Can also add 1 hive)", trigger.hoverTip);

        Place(box, 28, 30);
        // Item 28 held at 30 becomes the queen: index 1, the value 30 kept, and a 1.1 multiplier.
        Assert.True(queenSpot.activeSelf);
        Assert.Equal((1, 30, 1.1f), (box.queenIndex, box.queenValue, box.queenMulti));
        Place(box, 33, 5);
        Place(box, 63, 5);
        // Three frames fill the box and give a combined hive multiplier of 1.8, compared to three
        // decimals.
        Assert.Equal(new short[] { 0, 1, 2 }, box.hiveIndex);
        Assert.Equal(1.8f, box.hiveMulti, 3);
        Assert.Equal("Add Items : [LMB]\nTrue : Has Queen\n3/3 Hive Frames (Minimum 1)\n(Can also add 1 hive)", trigger.hoverTip);
        Assert.False(trigger.interactable);
        Assert.All(new[] { "Hive0", "Hive1", "Hive2" }, spot => Assert.True(box.transform.Find(spot).gameObject.activeSelf));
        GrabbableObject fourth = Host.Hold(Plugin.itemList[31], 5);
        box.Place(World.Player);
        // A fourth frame is refused and stays in hand, so the test despawns it itself.
        Assert.Same(fourth, World.Player.currentlyHeldObjectServer);
        World.Player.DespawnHeldObject();

        int value = box.queenValue;
        // Runs hours until the queen's value moves, and the step it takes must be 1 to 4.
        World.HoursUntil(() => box.queenValue != value);
        Assert.InRange(box.queenValue - value, 1, 4);
        (value, float queenMulti, float hiveMulti) = (box.queenValue, box.queenMulti, box.hiveMulti);

        World.Day();
        GrabbableObject[] made = World.Under<GrabbableObject>(box);
        Assert.Equal(new[] { 31, 33, 63, 28 }.Select(i => Plugin.itemList[i]), made.Select(m => m.itemProperties));
        // Each frame is worth value × queenMulti plus 5 to 24 × hiveMulti, with the second frame
        // also times 1.05. For example, value 32 with multipliers 1.1 and 1.8 gives 44 to 78 for
        // the first frame and 44 to 80 for the second.
        for (int i = 0; i < 3; i++)
        {
            float synergy = i == 1 ? 1.05f : 1f;
            Assert.InRange(made[i].scrapValue, (int)(value * queenMulti + 5 * hiveMulti * synergy), (int)(value * queenMulti + 24 * hiveMulti * synergy));
            Assert.True(made[i].GetComponent<Bee>().harvest.activeSelf);
        }
        Assert.Equal(value, made[3].scrapValue);
        Assert.Equal(emptyBox, trigger.hoverTip);
        Assert.True(trigger.interactable && !queenSpot.activeSelf);

        // A full frame is harvested into honey and wax worth half its value each.
        int frameValue = made[0].scrapValue;
        // The two halves are found among the box's direct children by item (29 or 30). The halving
        // is integer division, so a frame worth 45 gives two items of 22.
        made[0].GetComponent<Bee>().SpawnItem();
        GrabbableObject[] harvest = box.transform.Cast<Transform>().Select(t => t.GetComponent<GrabbableObject>()).Where(g => g != null && (g.itemProperties == Plugin.itemList[29] || g.itemProperties == Plugin.itemList[30])).ToArray();
        Assert.Equal(2, harvest.Length);
        Assert.All(harvest, h => Assert.Equal(frameValue / 2, h.scrapValue));
        Assert.Equal(0, made[0].scrapValue);
        Assert.False(made[0].GetComponent<Bee>().harvest.activeSelf);

        // A vanilla hive gives a queen and a frame at once; a joining client reads the same count.
        Host.Hold(World.Vanilla("Hive"), 50);
        box.Place(World.Player);
        // Held at 50, the hive still sets a queen worth only 5 to 19, at index 0.
        Assert.True(box.queen && box.hives == 1 && box.queenIndex == 0);
        Assert.Equal((true, (short)1), (box.queenSync.Value, box.hiveSync.Value));
        Assert.InRange(box.queenValue, 5, 19);
        Object.Destroy(box.gameObject);
    }

    [Fact]
    public void BeeSmokerTurnsASwarmIntoAQueen()
    {
        World.Start();
        GrabbableObject smoker = Host.Hold(Plugin.itemList[16]);
        foreach (var (swarm, queen) in new (EnemyAI, Item)[] { (World.Enemy<RedLocustBees>(Vector3.zero), Plugin.itemList[28]), (World.Enemy<ButlerBeesEnemyAI>(Vector3.zero), Plugin.itemList[50]) })
        {
            // A trigger contact is played by sending OnTriggerEnter with the swarm's collider. The
            // swarm is destroyed, and its queen appears last under the smoker, worth less than its
            // maxValue.
            smoker.gameObject.SendMessage("OnTriggerEnter", swarm.GetComponent<Collider>());
            Assert.True(swarm == null);
            GrabbableObject caught = World.Under<GrabbableObject>(smoker).Last();
            Assert.Same(queen, caught.itemProperties);
            Assert.InRange(caught.scrapValue, queen.minValue, queen.maxValue - 1);
            Object.Destroy(caught.gameObject);
        }

        EnemyAI other = World.Enemy<EnemyAI>(Vector3.zero);
        smoker.gameObject.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        EnemyAI bees = World.Enemy<RedLocustBees>(Vector3.zero);
        // Neither a plain enemy nor, when not the host, a bee swarm is caught. IsHost is set back
        // before the asserts, so a failure cannot leave it false for other tests.
        NetworkManager.Singleton.IsHost = false;
        smoker.gameObject.SendMessage("OnTriggerEnter", bees.GetComponent<Collider>());
        NetworkManager.Singleton.IsHost = true;
        Assert.True(other != null && bees != null);
        Assert.Single(World.Under<GrabbableObject>(smoker));
        Object.Destroy(other.gameObject);
        Object.Destroy(bees.gameObject);
        World.Player.DespawnHeldObject();
    }
}
