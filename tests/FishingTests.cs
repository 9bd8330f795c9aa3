/*
 * Exercises the fishing rod end to end in the test world. Cast uses the rod and then calls the
 * bobber spawn directly, reading the spawned bobber from the rod's private field.
 * CastIntoWaterUntilABite builds on it: it lands that bobber in a water trigger and steps the
 * clock until a bite opens the aim game. The single test walks one rod through an empty hook,
 * loading bait, pocketing, dropping, a missed bite and five catches, in that order. Each stage
 * relies on the bait count and rod state left by the one before.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NorteNor.Tests;

public class FishingTests
{
    /// <summary>
    /// Reads the non-public instance field by name through reflection, so renaming that field
    /// breaks every helper here.
    /// </summary>
    static Bobber BobberOf(Fisher rod) => (Bobber)typeof(Fisher).GetField("bobber", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rod);

    /// <summary>Uses the rod to cast; the cast's animation event spawns the bobber.</summary>
    static Bobber Cast(Fisher rod)
    {
        rod.ItemActivate(true);
        // The animator must be in the cast state after use; the spawn step is then called by hand,
        // since nothing here plays the animation event.
        Assert.Equal(-1299573048, rod.anim.stateHash);
        rod.SpawnBobber();
        return BobberOf(rod);
    }

    static Bobber CastIntoWaterUntilABite(Fisher rod, Collider water)
    {
        Bobber bobber = Cast(rod);
        // Sending the message runs the bobber's trigger handler as if the physics engine had found
        // the overlap with the water collider.
        bobber.gameObject.SendMessage("OnTriggerEnter", water);
        Assert.True(bobber.GetComponent<Rigidbody>().isKinematic);
        float landed = Time.time;
        // Steps half a second at a time, for at most 40 steps (20 seconds), and stops as soon as a
        // bite starts; the next line bounds the wait to 5 to 15.6 seconds after landing.
        for (int i = 0; i < 40 && !bobber.isBiting; i++) Time.Step(0.5f);
        Assert.InRange(Time.time - landed, 5f, 15.6f);
        Assert.True(bobber.isBiting && AimGame.Instance.game.activeSelf);
        Assert.Equal(567580192, rod.anim.stateHash);
        return bobber;
    }

    [Fact]
    public void RodCatchesFishOnABiteAndUsesBait()
    {
        World.Start();
        // With no bait on the hook, using the rod only shows the tip and spawns no bobber.
        var rod = (Fisher)Host.Hold(Plugin.itemList[1]);
        rod.ItemActivate(true);
        Assert.Equal("There is no bait on the hook!", HUDManager.Instance.tipsPanelBody);
        Assert.True(BobberOf(rod) == null);

        // The rod has to leave the hands so the bait can be held; SetBait uses up the held bait,
        // which is why the bait reference then compares equal to null.
        World.Player.DiscardHeldObject();
        GrabbableObject bait = Host.Hold(Plugin.itemList[14]);
        rod.SetBait(World.Player);
        Assert.True(bait == null);
        Assert.Equal((5, 1.5f), (rod.baitAmount, rod.baitMulti));
        Assert.Equal("Add Seed or Bait : [LMB]\n5/5 Uses Left\nCurrent Bait Effectiveness: 1.5", rod.GetComponent<InteractTrigger>().hoverTip);
        World.Player.GrabObject(rod);

        // Pocketing or dropping the rod takes the bobber away.
        foreach (bool pocket in new[] { true, false })
        {
            Bobber cast = Cast(rod);
            if (pocket) rod.PocketItem();
            else World.Player.DiscardHeldObject();
            // Unity's overloaded equality makes a destroyed bobber compare equal to null.
            Assert.True(cast == null);
            World.Player.GrabObject(rod);
        }

        // The pond is a collider on an object whose quicksand trigger is flagged as water, which
        // is what the bobber lands in below.
        var pond = new GameObject("Pond");
        pond.AddComponent<QuicksandTrigger>().isWater = true;
        Collider water = pond.AddComponent<Collider>();

        // A missed bite hides the aim game again and jolts the player; reeling in then costs no bait.
        Bobber bobber = CastIntoWaterUntilABite(rod, water);
        // Two more seconds without the aim on target lets the bite lapse.
        Time.Step(2f);
        Assert.False(bobber.isBiting || AimGame.Instance.game.activeSelf);
        Assert.Equal(ScreenShakeType.Big, HUDManager.Instance.lastShake);
        Assert.Equal("Damage", World.Player.playerBodyAnimator.lastTrigger);
        rod.ItemActivate(true);
        Assert.True(bobber == null);
        Assert.Equal(5, rod.baitAmount);

        // With the aim on target a bite catches a fish: from the indoor list inside the facility.
        AimGame.Instance.gameObject.SendMessage("OnTriggerEnter2D", AimGame.Instance.transform.Find("Game/Aim").GetComponent<Collider2D>());
        Transform scrap = RoundManager.Instance.spawnedScrapContainer;
        // Five catches alternate outdoors and indoors and use up all five bait uses.
        foreach (bool inside in new[] { false, true, false, true, false })
        {
            World.Player.isInsideFactory = inside;
            var (list, other) = inside ? (Plugin.fishInt, Plugin.fishExt) : (Plugin.fishExt, Plugin.fishInt);
            bobber = CastIntoWaterUntilABite(rod, water);
            Vector3 at = bobber.transform.position;
            int count = scrap.childCount;
            // Seeds the generator so the pick lands on a fish found only in the expected list, so
            // both list checks below can tell the lists apart.
            Random.InitState(World.SeedWhere(list.Count, i => !other.Contains(list[i])));
            rod.ItemActivate(true);
            GrabbableObject fish = scrap.GetChild(count).GetComponent<GrabbableObject>();
            Assert.Contains(fish.itemProperties, list);
            Assert.DoesNotContain(fish.itemProperties, other);
            // The bounds are the item's min and max-1, scaled by 1.2 and the 1.5 bait multiplier,
            // then truncated; min 10 and max 21 give 18 to 36.
            Assert.InRange(fish.scrapValue, (int)(fish.itemProperties.minValue * 1.2f * 1.5f), (int)((fish.itemProperties.maxValue - 1) * 1.2f * 1.5f));
            Assert.Equal(at, fish.transform.position);
            Assert.True(bobber == null && !AimGame.Instance.game.activeSelf);
            Object.Destroy(fish.gameObject);
        }
        World.Player.isInsideFactory = false;
        Assert.Equal(0, rod.baitAmount);
        // Clearing the tip first proves that the no-bait tip is shown again.
        HUDManager.Instance.tipsPanelBody = null;
        rod.ItemActivate(true);
        Assert.Equal("There is no bait on the hook!", HUDManager.Instance.tipsPanelBody);
        World.Player.DespawnHeldObject();
        Object.Destroy(pond);
    }
}
