/*
 * Networked forage spot that spawns scrap items and plays animations when any client asks. A
 * request goes to a server RPC. The server creates the item or relays the call, and a client RPC
 * then sets the item's value or plays the animator state on every client.
 */
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NorteNor;

public class Forage : NetworkBehaviour
{
    [SerializeField] internal Animator animator;
    [SerializeField] internal GameObject spawn0;
    [SerializeField] internal GameObject spawn1;
    internal static int layerMask;
    internal static short grow0;
    internal static short grow1;
    internal static short maxValue0;
    internal static short maxValue1;
    internal bool grown;

    public virtual void Boom()
    {
    }
    internal virtual void Produce()
    {
    }
    public void SpawnItem()
    {
        SpawnItemServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    internal void SpawnItemServerRpc()
    {
        var spawned = Instantiate(spawn0, transform.position, transform.rotation, transform);
        spawned.GetComponent<NetworkObject>().Spawn();
        // Uses an integer roll from half of maxValue0 up to maxValue0 exclusive, so 100 gives 50
        // to 99. It is sent by client RPC so every copy of the item gets the same value.
        SpawnItemClientRpc(spawned.GetComponent<NetworkObject>(), Random.Range(maxValue0/2, maxValue0));
    }

    [ClientRpc]
    internal void SpawnItemClientRpc(NetworkObjectReference netObjRef, int value)
    {
        if (netObjRef.TryGet(out NetworkObject netObj))
        {
            netObj.GetComponent<GrabbableObject>().SetScrapValue(value);
        }
    }

    public void Animate(int set)
    {
        AnimateServerRpc(set);
    }

    [ServerRpc(RequireOwnership = false)]
    internal void AnimateServerRpc(int set)
    {
        AnimateClientRpc(set);
    }

    [ClientRpc]
    internal void AnimateClientRpc(int set)
    {
        // Restarts the state on layer 0 from normalized time 0.
        animator.Play(set, 0, 0f);
    }
    [ServerRpc(RequireOwnership = false)]
    internal void GrownServerRpc(bool set)
    {
        // Only the server's copy changes here; clients' grown keeps its old value.
        grown = set;
    }
}
