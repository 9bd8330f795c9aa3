// Stand-in for the game's item and furniture types (global namespace): the fields and methods the
// plugin uses, doing plainly what the game does with them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class Item : ScriptableObject
{
    public string itemName;
    public int itemId;
    public GameObject spawnPrefab;
    public int minValue;
    public int maxValue;
    public int creditsWorth;
    public AudioClip grabSFX;
    public AudioClip dropSFX;
    public bool twoHandedAnimation;

    /// <summary>An item with a spawn prefab carrying a NetworkObject and a grabbable component.</summary>
    internal static Item Create(string name, int minValue, int maxValue, int itemId = 0, Type grabbable = null)
    {
        var item = CreateInstance<Item>();
        item.name = item.itemName = name;
        item.minValue = minValue;
        item.maxValue = maxValue;
        item.itemId = itemId;
        item.spawnPrefab = new GameObject(name, true);
        item.spawnPrefab.AddComponent<NetworkObject>();
        ((GrabbableObject)item.spawnPrefab.AddComponent(grabbable ?? typeof(GrabbableObject))).itemProperties = item;
        return item;
    }
}

public class AllItemsList : ScriptableObject
{
    public List<Item> itemsList = new();
}

[Serializable]
public class UnlockableItem
{
    public string unlockableName;
    public GameObject prefabObject;
}

public class UnlockablesList : ScriptableObject
{
    public List<UnlockableItem> unlockables = new();
}

public class GrabbableObject : NetworkBehaviour
{
    public Item itemProperties;
    public int scrapValue;
    public PlayerControllerB playerHeldBy;
    public bool isHeld;
    public bool isPocketed;
    public bool heldByPlayerOnServer;
    public Transform parentObject;
    public Vector3 startFallingPosition;
    public Vector3 targetFloorPosition;

    /// <summary>
    /// Only stores the value. The game also writes the new value to the item's scan node.
    /// </summary>
    public void SetScrapValue(int setValueTo) => scrapValue = setValueTo;

    public virtual void ItemActivate(bool used, bool buttonDown = true) { }

    public virtual void PocketItem() => isPocketed = true;

    public virtual void DiscardItem()
    {
        playerHeldBy = null;
        isHeld = isPocketed = heldByPlayerOnServer = false;
        parentObject = null;
    }
}

public class RagdollGrabbableObject : GrabbableObject
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start() { }
}

public class CaveDwellerPhysicsProp : GrabbableObject
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start() { }
}

/// <summary>
/// StunExplosion here only logs. In the game it also flashes and deafens nearby players and stuns
/// enemies in range for enemyStunTime.
/// </summary>
public class StunGrenadeItem : GrabbableObject
{
    /// <summary>The flash is drawn on screen, which this stand-in has not: it is logged.</summary>
    public static void StunExplosion(Vector3 explosionPosition, bool affectAudio, float flashSeverityMultiplier, float enemyStunTime, float flashSeverityDistanceRollOffMultiplier = 1f, bool isHeldItem = false, PlayerControllerB playerHeldBy = null, PlayerControllerB playerThrownBy = null, float addToFlashSeverity = 0f)
        => Console.WriteLine($"[Game] Stun flash at {explosionPosition}");
}

public class InteractTrigger : MonoBehaviour
{
    public string hoverTip;
    public bool interactable = true;
}

public class QuicksandTrigger : MonoBehaviour
{
    public bool isWater;
}
