/*
 * Fishing rod item. A first use plays the cast animation. A later use ends the cast; on a bite it
 * also spends one bait and, when the AimGame hit flag is set, has the server spawn a fish at the
 * bobber. Bait count and multiplier change only through SetBaitServerRpc, which sends them to
 * every client, and a newly spawned rod asks the server for its current values.
 */
using System.Collections;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor;

public class Fisher : GrabbableObject
{
    [SerializeField]
    internal float speed = 1f;
    /// <summary>
    /// Set from the loaded Bait and multiplied into each fish's value on the server.
    /// </summary>
    internal float baitMulti = 1f;
    [SerializeField]
    private float rodMulti = 1f;
    public GameObject bobberPrefab;
    private Bobber bobber;
    [SerializeField]
    internal Transform line;
    [SerializeField]
    internal Animator anim;
    
    internal const int lose = -1966666906;
    internal const int bite = 567580192;
    private const int cast = -1299573048;
    
    [SerializeField]
    private InteractTrigger trigger;
    [SerializeField]
    private short baitTotal;
    /// <summary>
    /// Uses left; at zero, ItemActivate shows an error and neither casts nor reels.
    /// </summary>
    internal short baitAmount;

    private const string tip0 = "Add Seed or Bait : [LMB]\n";
    private const string tip1 = " Uses Left\nCurrent Bait Effectiveness: ";
    
    public override void ItemActivate(bool used, bool buttonDown = true)
    {
        if (playerHeldBy == null) return;
        if (baitAmount == 0)
        {
            HUDManager.Instance.DisplayTip("Error:", "There is no bait on the hook!");
            return;
        }
        if (bobber != null)
        {
            if (bobber.isBiting)
            {
                if (AimGame.Instance.hit)
                {
                    // The interior flag decides which fish list the server draws from.
                    SpawnItemServerRpc(bobber.transform.position.x, bobber.transform.position.y, bobber.transform.position.z, playerHeldBy.isInsideFactory);
                }
                // Bait is spent on every answered bite, whether or not the aim game was hit.
                SetBaitServerRpc((short)(baitAmount-1), baitMulti);
                AimGame.Instance.game.SetActive(false);

            }

            // Any use while a bobber exists ends the cast, with or without a bite.
            bobber.isBiting = false;
            Destroy(bobber.gameObject);
            anim.Play(lose);
            HUDManager.Instance.ShakeCamera(ScreenShakeType.Small);
        }
        else
        {
            anim.Play(cast);
        }
    }

    public void SpawnBobber()
    {
        bobber = Instantiate(bobberPrefab, transform.position, transform.rotation).GetComponent<Bobber>();
        bobber.fisher = this;
        Rigidbody rb = bobber.GetComponent<Rigidbody>();
        // VelocityChange ignores mass, so the bobber gets 20 units per second along its local up;
        // its rotation is reset after the force is applied.
        rb.AddRelativeForce(Vector3.up * 20, ForceMode.VelocityChange);
        rb.transform.rotation = Quaternion.identity;
    }

    public void SetBait(PlayerControllerB player)
    {
        if (!player.isHoldingObject) return;
        if (player.currentlyHeldObjectServer.TryGetComponent(out Bait bait))
        {
            // A new bait sets the uses back to baitTotal rather than adding to what is left, and
            // the bait item in the player's hand is then despawned.
            SetBaitServerRpc(baitTotal, bait.multi);
            player.DespawnHeldObject();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    internal void SetBaitServerRpc(short uses, float multi)
    {
        SetBaitClientRpc(uses, multi);
    }
    
    [ClientRpc]
    private void SetBaitClientRpc(short uses, float multi)
    {
        baitAmount = uses;
        baitMulti = multi;
        // With uses 3, baitTotal 5 and multi 1.5 the tip reads "Add Seed or Bait : [LMB]", then
        // "3/5 Uses Left", then "Current Bait Effectiveness: 1.5".
        trigger.hoverTip = tip0 + uses + "/" + baitTotal + tip1 + multi;
    }
    
    [ServerRpc(RequireOwnership = false)]
    private void SyncBaitServerRpc()
    {
        // Resends the server's own values, so a client that spawned the rod gets the current count
        // and tip.
        SetBaitClientRpc(baitAmount, baitMulti);
    }

    [ServerRpc(RequireOwnership = false)]
    internal void SpawnItemServerRpc(float posX, float posY, float posZ, bool inside = false)
    {
        Item item;
        if (inside)
        {
            item = Plugin.fishInt[Random.Range(0, Plugin.fishInt.Count)];
        }
        else
        {
            item = Plugin.fishExt[Random.Range(0, Plugin.fishExt.Count)];
        }
        
    
        GameObject spawnedItem =
            Instantiate(item.spawnPrefab, new Vector3(posX, posY, posZ),
                Quaternion.identity, RoundManager.Instance.spawnedScrapContainer);
        NetworkObject itemNetworkObject = spawnedItem.GetComponent<NetworkObject>();
        itemNetworkObject.Spawn();
        // The value uses the server's multipliers, truncated: a roll of 30 with rodMulti 1.2 and
        // baitMulti 1.5 gives 54.
        SpawnItemClientRpc(itemNetworkObject, (int)(Random.Range(item.minValue, item.maxValue) * rodMulti * baitMulti));
    }
    
    [ClientRpc]
    private void SpawnItemClientRpc(NetworkObjectReference netObjRef, int value)
    {
        if (netObjRef.TryGet(out NetworkObject netObj))
        {
            netObj.GetComponent<GrabbableObject>().SetScrapValue(value);
            StartCoroutine(SpawnItem(netObj, value));
        }
    }
    
    private IEnumerator SpawnItem(NetworkObject netObj, int value)
    {
        // Waits until the item is spawned and two frames have ended before setting
        // targetFloorPosition to the holder's position.
        yield return new WaitUntil(() => netObj.IsSpawned);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (playerHeldBy != null)
        {
            netObj.GetComponent<GrabbableObject>().targetFloorPosition = playerHeldBy.transform.position;
        }
    }

    public override void PocketItem()
    {
        // Putting the rod away ends any cast and hides the aim game.
        if (bobber != null)
        {
            Destroy(bobber.gameObject);
            AimGame.Instance.game.SetActive(false);
        }

        anim.Play(lose);
        base.PocketItem();
    }

    public override void DiscardItem()
    {
        // Dropping the rod ends the cast in the same way as pocketing it.
        if (bobber != null)
        {
            Destroy(bobber.gameObject);
            AimGame.Instance.game.SetActive(false);
        }

        anim.Play(lose);
        base.DiscardItem();
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        SyncBaitServerRpc();
    }
}
