/*
 * Turns a bee item into two spawned items, taken from itemList[29] and itemList[30]. Each gets
 * half of the bee's scrap value, after which the bee's own value drops to zero.
 */
using Unity.Netcode;
using UnityEngine;

namespace NorteNor
{
    public class Bee : NetworkBehaviour
    {
        public short type;

        public bool isQueen;

        [SerializeField] internal GameObject harvest;
        public float multiplier = 1f;

        #region Spawn item

        public void SpawnItem() 
            => SpawnItemServerRpc();

        [ServerRpc(RequireOwnership = false)]
        private void SpawnItemServerRpc()
        {
            // Both items are first parented to the elevator transform. Clients later move them
            // under the bee's parent.
            var honey = Instantiate(Plugin.itemList[29].spawnPrefab, transform.position, transform.rotation, StartOfRound.Instance.elevatorTransform);
            var wax = Instantiate(Plugin.itemList[30].spawnPrefab, transform.position, transform.rotation, StartOfRound.Instance.elevatorTransform);
            if (honey.TryGetComponent(out NetworkObject obj0) && wax.TryGetComponent(out NetworkObject obj1))
            {
                obj0.Spawn();
                obj1.Spawn();
                SpawnItemClientRpc(obj0, obj1);
            }
        }

        [ClientRpc]
        private void SpawnItemClientRpc(NetworkObjectReference netObjRef0, NetworkObjectReference netObjRef1)
        {
            if(netObjRef0.TryGet(out var networkObject0) && netObjRef1.TryGet(out var networkObject1))
            {
                // Halving uses integer division, so a bee worth 35 gives 17 to each item.
                networkObject0.GetComponent<GrabbableObject>().SetScrapValue(GetComponent<GrabbableObject>().scrapValue / 2);
                networkObject0.transform.SetParent(transform.parent);

                networkObject1.GetComponent<GrabbableObject>().SetScrapValue(GetComponent<GrabbableObject>().scrapValue / 2);
                networkObject1.transform.SetParent(transform.parent);
            }

            // This runs after both halves have been read, and it also runs when a reference fails
            // to resolve.
            GetComponent<GrabbableObject>().SetScrapValue(0);
            harvest.SetActive(false);
        }

        #endregion
    }
}
