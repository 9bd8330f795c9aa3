/*
 * Host-side forage that drops onto the ground, spawns on the network and joins a shared list. Its
 * Produce can add one spawn1 item with its own value roll.
 */
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NorteNor;

public class GenericForage : Forage
{
    /// <summary>
    /// These hide the base statics, so Produce reads these values rather than Forage.grow0 and
    /// Forage.maxValue1.
    /// </summary>
    internal static new short grow0, maxValue1;

    internal override void Produce()
    {
        // Rolls 0 to 99, so grow0 is a percent chance; at most one spawn1 item until grown is
        // cleared.
        if (grown || Random.Range(0, 100) >= grow0) return;
        var spawned = Instantiate(spawn1, transform.position, transform.rotation, transform);
        spawned.GetComponent<NetworkObject>().Spawn();
        SpawnItemClientRpc(spawned.GetComponent<NetworkObject>(), Random.Range(maxValue1/2, maxValue1));
        grown = true;
    }

    public override void OnNetworkSpawn()
    {
        if (!IsHost) return;
        HarmonyPatches.forage.Add(this);
    }

    private void Start()
    {
        if (!GameNetworkManager.Instance.isHostingGame)
        {
            // A client destroys its local copy unless the network has spawned it.
            if (!IsSpawned) Destroy(gameObject);
            return;
        }

        // Casts down from 2 units above over 5 units, so it finds ground from 2 above to 3 below.
        // Yaw is then randomized from -180 to 179.
        if (Physics.Raycast(transform.position+Vector3.up*2, Vector3.down, out RaycastHit hit, 5f, 1107298561))
        {
            transform.position = hit.point;
            transform.up = hit.normal;
            transform.Rotate(Vector3.up*Random.Range(-180, 180), Space.Self);
        }
        GetComponent<NetworkObject>().Spawn(true);
    }
}
