/*
 * Turns bees into an item when they enter this trigger. The host spawns a networked item here,
 * then destroys the bee enemy. A client RPC then plays a stun flash for every client and gives the
 * item a shared scrap value.
 */
using UnityEngine;
using Unity.Netcode;
using NorteNor;

public class BeePacifier : NetworkBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		// Only the host acts, so the item spawn and the value roll happen once.
		if (IsHost && other.gameObject.layer == 19 && other.TryGetComponent<EnemyAICollisionDetect>(out var enemyAICollisionDetect))
        {
            if (enemyAICollisionDetect.mainScript.GetType() == typeof(RedLocustBees))
            {
                Pacify(enemyAICollisionDetect.mainScript.gameObject, Plugin.itemList[28]);
            }

            if (enemyAICollisionDetect.mainScript.GetType() == typeof(ButlerBeesEnemyAI))
            {
                Pacify(enemyAICollisionDetect.mainScript.gameObject, Plugin.itemList[50]);
            }
        }
	}

    private void Pacify(GameObject obj, Item item)
    {
        var spawn = Instantiate(item.spawnPrefab, transform.position, transform.rotation, this.transform);
        var netObj = spawn.GetComponent<NetworkObject>();
        netObj.Spawn(destroyWithScene: false);
        // The value is rolled on the host and sent in the RPC, so every client sets the same
        // number on the spawned item.
        PacifyClientRpc(netObj, Random.Range(item.minValue, item.maxValue));
        Destroy(obj);
    }

    [ClientRpc]
    private void PacifyClientRpc(NetworkObjectReference netObjRef, int value)
    {
        StunGrenadeItem.StunExplosion(this.transform.position, affectAudio: false, 0.8f, 1.75f, 2f, false, null, null, 0.3f);
        if (netObjRef.TryGet(out var networkObject))
        {
            networkObject.GetComponent<GrabbableObject>().SetScrapValue(value);
        }
    }
}
