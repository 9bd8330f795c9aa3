/*
 * Runs a barrel that ages four units of one ingredient into a finished product. On spawn every
 * peer builds the same six-item accepted list, so the index stored in the network variable points
 * to the same item everywhere. The host creates the save snapshot, registers the barrel among the
 * growers and reads the value cap; clients rebuild their state from the network variables instead.
 * Placing goes from the client check to the server, which adds up the scrap value, and then to
 * every client, which counts the input. Age then spawns the product and resets the barrel through
 * the discard path.
 */
using GameNetcodeStuff;
using RalleZoCraft;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor
{
    public class Barrel : Grower
    {
        /// <summary>
        /// Snapshot holder, created only on the host.
        /// </summary>
        internal Save save;

        /// <summary>
        /// Running sum of the scrap values of placed ingredients. It is changed only in server and
        /// host code paths, so it is meaningful only on the host.
        /// </summary>
        internal short ogValue;

        #region NetworkVariables

        /// <summary>
        /// Position of the current ingredient in the accepted list, or -1 while the barrel is
        /// empty.
        /// </summary>
        public NetworkVariable<short> index = new(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        public NetworkVariable<short> inputSync = new(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        #endregion
        #region Serialized fields

        [SerializeField] private InteractTrigger trigger;

        #endregion
        #region Lists and strings

        private List<Item> ingredients = new();

        private Item ingredient;

        /// <summary>
        /// Upper bound for the random bonus in Age. It is set only on the host.
        /// </summary>
        private short maxValue;

        /// <summary>
        /// Local count of placed units. Four means the barrel is full.
        /// </summary>
        private short input;

        private const string add = "Add Ingredient : [LMB]\n";

        private const string tip = "/4 ";

        private const string fullTip = "Add Ingredient : [LMB]\n0/4 Ingredients";

        #endregion
        #region Initialize

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // The order of these entries fixes the meaning of the index network variable, so it
            // must stay the same on every peer.
            ingredients.AddRange(new Item[] { Plugin.itemList[5], Plugin.itemList[6], Plugin.itemList[15], 
                Plugin.itemList[17], Plugin.itemList[23], Plugin.itemList[29] });

            // Clients skip registration and instead rebuild their local fields and hover tip from
            // the replicated values.
            if (!IsHost)
            {
                SyncData();
                return;
            }

            save = new(this);
            HarmonyPatches.growers.Add(this);
            maxValue = (short)LorrolorCookedConfig.alcoholMax.Value;
        }

        /// <summary>
        /// Rebuilds the local state from the network variables. For example, index 2 and input 3
        /// give ingredient itemList[15] and a tip of "Add Ingredient : [LMB]\n3/4 " plus its name.
        /// Input 4 disables the trigger instead.
        /// </summary>
        private void SyncData()
        {
            input = inputSync.Value;
            if (index.Value != -1)
            {
                ingredient = ingredients[index.Value];
                if (input == 4)
                {
                    trigger.interactable = false;
                    return;
                }

                trigger.hoverTip = add + input + tip + ingredient.itemName;
                return;
            }

            trigger.hoverTip = fullTip;
        }

        #endregion
        #region Save

        /// <summary>
        /// Restores the index and input values and then refreshes the server's own local fields
        /// from them.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        internal void LoadSaveServerRpc(short indexLoad, short inputLoad)
        {
            index.Value = indexLoad;
            inputSync.Value = inputLoad;
            SyncData();
        }

        [ES3Serializable]
        internal class Save
        {
            private Barrel barrel;

            public short index;

            public short inputSync;

            public short ogValue;

            public Save(Barrel instance)
                => barrel = instance;

            /// <summary>
            /// Copies the barrel's current values into this same object and returns it, so each
            /// call overwrites the previous snapshot.
            /// </summary>
            internal Save GetInfo()
            {
                index = barrel.index.Value;
                inputSync = barrel.inputSync.Value;
                ogValue = barrel.ogValue;
                return this;
            }
        }

        #endregion

        internal override void Age()
        {
            // The barrel ages only when it is full, which also guarantees that ingredient is not
            // null below.
            if (input < 4)
                return;

            if (ingredient.spawnPrefab.TryGetComponent(out Ingredient component))
            {
                GameObject gameObject;
                // The first listed value found in the ingredient component picks the product
                // prefab. If none matches, the method returns before the reset, so the barrel
                // stays full.
                if (component.ingredient.Contains(12))
                    gameObject = Instantiate(Plugin.itemList[22].spawnPrefab, transform.position, transform.rotation, transform);
                else if (component.ingredient.Contains(4))
                    gameObject = Instantiate(Plugin.itemList[21].spawnPrefab, transform.position, transform.rotation, transform);
                else if (component.ingredient.Contains(13))
                    gameObject = Instantiate(Plugin.itemList[18].spawnPrefab, transform.position, transform.rotation, transform);
                else if (component.ingredient.Contains(14))
                    gameObject = Instantiate(Plugin.itemList[19].spawnPrefab, transform.position, transform.rotation, transform);
                else if (component.ingredient.Contains(15))
                    gameObject = Instantiate(Plugin.itemList[20].spawnPrefab, transform.position, transform.rotation, transform);
                else if (component.ingredient.Contains(18))
                    gameObject = Instantiate(Plugin.itemList[32].spawnPrefab, transform.position, transform.rotation, transform);
                else
                    return;

                var networkObject = gameObject.GetComponent<NetworkObject>();
                networkObject.Spawn();

                // The integer overload of Random.Range excludes its upper bound. With ogValue 40
                // and maxValue 20 the product is worth 45 to 59.
                AgeClientRpc(networkObject, ogValue + Random.Range(5, maxValue));
            }

            // This runs even when the prefab has no Ingredient component, so the contents are
            // cleared either way.
            ingredient = null;
            DiscardClientRpc();
        }

        [ClientRpc]
        private void AgeClientRpc(NetworkObjectReference netObjRef, int value)
        {
            if (netObjRef.TryGet(out var networkObject))
            {
                networkObject.GetComponent<GrabbableObject>().SetScrapValue(value);
            }
        }

        #region Placing

        /// <summary>
        /// Client-side gate. The first unit can be any accepted item, and every later unit must
        /// match the ingredient already inside.
        /// </summary>
        public void Place(PlayerControllerB playerWhoTriggered)
        {
            if (!playerWhoTriggered.isHoldingObject)
                return;

            var heldObj = playerWhoTriggered.currentlyHeldObjectServer;
            if (ingredient == null)
            {
                if (!ingredients.Contains(heldObj.itemProperties))
                    return;
            }
            else
            {
                if (heldObj.itemProperties != ingredient)
                    return;
            }

            // The scrap value is cast to short before it is sent, and the held object is despawned
            // right after the request.
            PlaceServerRpc(heldObj.GetComponent<NetworkObject>(), (short)heldObj.scrapValue);
            playerWhoTriggered.DespawnHeldObject();
        }

        [ServerRpc(RequireOwnership = false)]
        private void PlaceServerRpc(NetworkObjectReference netObjRef, short value)
        {
            // Only the server accumulates value here; clients never learn the total.
            ogValue += value;
            PlaceClientRpc(netObjRef);
        }

        [ClientRpc]
        private void PlaceClientRpc(NetworkObjectReference netObjRef)
        {
            if (netObjRef.TryGet(out var networkObject))
            {
                GrabbableObject grabbable = networkObject.GetComponent<GrabbableObject>();
                ingredient = grabbable.itemProperties;
                input++;
                // The fourth unit disables interaction. Lower counts only refresh the tip.
                if (input == 4)
                    trigger.interactable = false;
                else
                    trigger.hoverTip = add + input + tip + ingredient.itemName;

                // Only the host writes the network variables, because they have server write
                // permission.
                if (!IsHost)
                    return;

                inputSync.Value = input;
                index.Value = (short)ingredients.IndexOf(grabbable.itemProperties);
            }
        }

        #endregion
        #region Destroying

        public void Discard() => DiscardServerRpc();

        [ServerRpc(RequireOwnership = false)]
        private void DiscardServerRpc() => DiscardClientRpc();

        [ClientRpc]
        private void DiscardClientRpc()
        {
            trigger.interactable = true;
            trigger.hoverTip = fullTip;
            input = 0;
            ingredient = null;

            if (!IsHost) 
                return;

            index.Value = -1;
            ogValue = 0;
            inputSync.Value = 0;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            index.Dispose();
            inputSync.Dispose();

            // Only the host added the barrel to the growers list, so only the host removes it.
            if (IsHost && HarmonyPatches.growers.Contains(this))
                HarmonyPatches.growers.Remove(this);
        }

        #endregion
    }
}
