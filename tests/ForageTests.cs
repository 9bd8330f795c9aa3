/*
 * Checks the forage bushes that land with a level. Land counts the children of the map props
 * container, loads level 1 with seed 3, and returns only the new children that hold a given bush
 * type. The tests drive growth through the hourly callback and explosions through Boom. They drive
 * the anglowberry through its hittable interface and Harvest, then read the items spawned under
 * each bush. The value ranges follow from the settings named in the comments.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NorteNor.Tests;

public class ForageTests
{
    /// <summary>Lands on Vow and gives the bushes that came with the landing.</summary>
    static T[] Land<T>(out Transform[] landed)
    {
        Transform props = RoundManager.Instance.mapPropsContainer.transform;
        // Counting the children before loading lets Skip keep only the props this landing added.
        int before = props.childCount;
        RoundManager.Instance.LoadNewLevel(3, StartOfRound.Instance.levels[1]);
        landed = props.Cast<Transform>().Skip(before).ToArray();
        // Searches the children because the bush component can sit below the landed root object.
        return landed.Select(t => t.GetComponentInChildren<T>()).Where(b => b != null).ToArray();
    }

    [Fact]
    public void BushesGrowByTheHourOnTheirOwnKindsChances()
    {
        World.Start();
        World.Day();
        BurstBerry[] berries = Land<BurstBerry>(out Transform[] landed);
        AnglowBerry[] lures = landed.Select(t => t.GetComponentInChildren<AnglowBerry>()).Where(b => b != null).ToArray();
        GenericForage[] mandrakes = landed.Select(t => t.GetComponent<GenericForage>()).Where(b => b != null).ToArray();
        // Every landed bush of all three kinds must be in the patched forage list, and nothing
        // else may be; ordering both sides by hash code compares them regardless of order.
        Assert.Equal(berries.Cast<Forage>().Concat(lures).Concat(mandrakes).OrderBy(f => f.GetHashCode()), HarmonyPatches.forage.OrderBy(f => f.GetHashCode()));

        // "Burstberry", "Stable Burstberry" and "Anglowberry" are 100 here, "Burstberry Value
        // Maximum" 60; the mandrakes keep their defaults (18 and 25).
        TimeOfDay.Instance.OnHourChanged();
        // With a chance of 100, every berry grows on the first hour and carries exactly one item
        // worth 30 to 59.
        Assert.All(berries, b =>
        {
            Assert.True(b.grown);
            Assert.Equal(1293411866, b.animator.stateHash);
            Assert.InRange(Assert.Single(World.Under<GrabbableObject>(b)).scrapValue, 30, 59);
        });
        Assert.All(lures, l => Assert.True(l.grown && l.transform.Find("Fruit").gameObject.activeSelf));
        // The mandrakes roll their lower chances, so hours pass until all of them have grown.
        World.HoursUntil(() => mandrakes.All(m => m.grown));
        Assert.All(mandrakes, m => Assert.InRange(Assert.Single(World.Under<GrabbableObject>(m)).scrapValue, 12, 24));

        // Five more hours must not add a second item to a grown berry.
        World.Hours(5);
        Assert.All(berries, b => Assert.Single(World.Under<GrabbableObject>(b)));
        // A new day empties the forage list.
        World.Day();
        Assert.Empty(HarmonyPatches.forage);
    }

    [Fact]
    public void BurstsHurtThePlayerOnceAndOwnedEnemiesInRange()
    {
        World.Start();
        // Both bushes come from the same landing: the first burstberry and the first anglowberry.
        Forage burst = Land<BurstBerry>(out Transform[] landed)[0];
        Forage lure = landed.Select(t => t.GetComponentInChildren<AnglowBerry>()).First(b => b != null);
        var player = World.Player;
        // A second collider on the player checks that one blast hurts the player once and not once
        // per collider.
        Collider second = player.gameObject.AddComponent<Collider>();
        // The near enemy, two units away, must record an explosion distance of 2 times the scale,
        // which is 3 for the burstberry and 5 for the anglowberry.
        foreach (var (bush, cause, scale) in new[] { (burst, CauseOfDeath.Inertia, 1.5f), (lure, CauseOfDeath.Mauling, 2.5f) })
        {
            Vector3 at = bush.transform.position;
            // The foreign enemy is the closest but is not owned, so the blast must pass it by.
            EnemyAI near = World.Enemy<EnemyAI>(at + new Vector3(2, 0, 0)), far = World.Enemy<EnemyAI>(at + new Vector3(10, 0, 0)), foreign = World.Enemy<EnemyAI>(at + new Vector3(1, 0, 0), owned: false);
            player.transform.position = at + new Vector3(50, 0, 0);
            bush.Boom();
            Assert.Equal(100, player.health);
            Assert.True(near.isEnemyDead);
            Assert.Equal(2 * scale, near.lastExplosionDistance, 3);
            // The far enemy keeps its 3 HP, and the foreign one is never reached, so its distance
            // stays below zero.
            Assert.True(far.enemyHP == 3 && foreign.enemyHP == 3 && foreign.lastExplosionDistance < 0);

            // One unit away a blast takes 30 health, from 100 to 70; at 30 health the next blast
            // kills with the bush's own cause of death.
            player.transform.position = at + new Vector3(1, 0, 0);
            bush.Boom();
            Assert.Equal(70, player.health);
            player.health = 30;
            bush.Boom();
            Assert.True(player.isPlayerDead);
            Assert.Equal(cause, player.causeOfDeath);
            (player.health, player.isPlayerDead, player.transform.position) = (100, false, Vector3.zero);
            foreach (EnemyAI enemy in new[] { near, far, foreign }) Object.Destroy(enemy.gameObject);
        }
        Object.Destroy(second);
    }

    [Fact]
    public void AnglowberryLureTakesFourHitsAndIsHarvested()
    {
        World.Start();
        AnglowBerry[] lures = Land<AnglowBerry>(out _);
        TimeOfDay.Instance.OnHourChanged();
        AnglowBerry lure = lures[0];
        GameObject fruit = lure.transform.Find("Fruit").gameObject;
        IHittable hittable = lure;
        // The first three hits only play the hit animation and leave the fruit in place.
        for (int hit = 1; hit <= 3; hit++)
        {
            Assert.True(hittable.Hit(1, Vector3.zero, World.Player, false));
            Assert.Equal(1654612129, lure.animator.stateHash);
        }
        Assert.True(lure.grown && fruit.activeSelf);
        // The fourth hit takes the fruit; with nothing grown, a further hit returns false.
        Assert.True(hittable.Hit(1, Vector3.zero, World.Player, false));
        Assert.False(lure.grown || fruit.activeSelf);
        Assert.False(hittable.Hit(1, Vector3.zero, World.Player, false));
        // An hour regrows the fruit, and the next hit returns true again.
        TimeOfDay.Instance.OnHourChanged();
        Assert.True(lure.grown && fruit.activeSelf);
        Assert.True(hittable.Hit(1, Vector3.zero, World.Player, false));

        // Harvesting gives an item on an "Anglowberry Success" roll (40) and hides the fruit either way.
        Random.InitState(World.SeedWhere(99, roll => roll >= 40));
        lure.Harvest();
        Assert.Empty(World.Under<GrabbableObject>(lure));
        Assert.False(fruit.activeSelf);
        AnglowBerry other = lures[1];
        // A roll below 40 gives one item of the shown kind, worth 10 to 19.
        Random.InitState(World.SeedWhere(99, roll => roll < 40));
        other.Harvest();
        GrabbableObject item = Assert.Single(World.Under<GrabbableObject>(other));
        Assert.Same(Plugin.itemList[70], item.itemProperties);
        Assert.InRange(item.scrapValue, 10, 19);
        Assert.False(other.transform.Find("Fruit").gameObject.activeSelf);
    }
}
