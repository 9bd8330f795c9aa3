using GameNetcodeStuff;
using System.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor
{
    /// <summary>
    /// A rack holds up to place.Length ingredients, each carrying tag 11, as children of its
    /// transform; the child order decides which slot each one drops to.
    /// </summary>
    public class Rack : Grower
    {
        /// <summary> Position of each slot for the barrels. </summary>
        public Vector3[] place;

        /// <summary> Holder variable for how many items are able to be stored. </summary>
        private short storage;

        /// <summary> Holder variable for how much to increment value of a item by. </summary>
        private short grow;

        /// <summary> Holder variable for how much a item can be incremented. </summary>
        private short maxValue;

        /// <summary> Layer mask used when checking for props within the rack. </summary>
        internal static int propsMask;

        /// <summary>When the network of the game object is spawned adding it to a list for later updating.</summary>
        public override async void OnNetworkSpawn()
        {
            // Add to list
            HarmonyPatches.growers.Add(this);

            // Setup holder variables.
            storage = (short)place.Length;
            // The grow config value is compared against Random.Range(0, 99) in Produce, so it
            // works as a percent-style chance per item per day.
            grow = (short)LorrolorCookedConfig.alcoholGrow.Value;
            // Produce draws from Random.Range(1, maxValue), whose upper bound is exclusive, so the
            // added value runs from 1 to maxValue - 1; a maxValue of 1 always adds 1.
            maxValue = (short)LorrolorCookedConfig.alcoholMax.Value;

            // Since Lethal Company despawns all scrap when in editor mode client side planted food needs reparented after a delay.
            await Task.Delay(5000);

            // Loop through each instance of a Box Collider.
            foreach (BoxCollider col in GetComponents<BoxCollider>())
            {
                // Since we can't detect an object that is in the network space at the spawn of this object a preemptive check
                // is done to see if the object resides within the boundaries of the planter.
                Collider[] hitColliders = Physics.OverlapBox(transform.TransformPoint(col.center), (col.size / 2), transform.rotation, propsMask);

                // Loop through the collider instances adding the benefiting items to the planter.
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    // Items are taken only while the rack's children, which are its items, leave a
                    // slot free, so one pass parents no more items than there are slots.
                    if (hitColliders[i].gameObject.layer == 6 && transform.childCount < storage && hitColliders[i].TryGetComponent(out RalleZoCraft.Ingredient ingredient) && ingredient.ingredient.Contains(11))
                    {
                        // Parenting here is local to this client; positions are only agreed across
                        // players once PlaceClientRpc runs.
                        hitColliders[i].transform.SetParent(transform);
                    }
                }
            }

            // Start preparing item placement after giving a second for the parenting of items to occur.
            await Task.Delay(1000);
            // Slots are handed out by child order, starting at 0; a child past place.Length - 1
            // would index outside place.
            short slot = 0;
            foreach (Transform child in transform)
            {
                child.localRotation = Quaternion.identity;
                // Every child is assumed to carry a GrabbableObject; a child without one makes
                // item null and the next line throws.
                GrabbableObject item = child.GetComponent<GrabbableObject>();
                item.startFallingPosition = item.transform.localPosition;
                item.targetFloorPosition = place[slot];

                // After the loop, slot equals the child count, which becomes the networked fill
                // count.
                slot++;
            }

            // When done update the networked index validation count and proceed to plant placement synnchronization.
            // Only the server may write it; a client gets the count from the server.
            if (IsServer)
            {
                index.Value = slot;
            }
        }

        /// <summary>Method call is ran to increment value of all items in the planter if it can and does so client-side.</summary>
        internal override void Produce()
        {
            // Loop through each child of the planter.
            foreach (Transform child in transform)
            {
                // Each tagged child rolls on its own, so on a given day any number of items can
                // gain value, from none to all.
                if (child.TryGetComponent(out RalleZoCraft.Ingredient ingredient) && ingredient.ingredient.Contains(11) && Random.Range(0, 99) < grow)
                {
                    // The bonus is rolled once here and sent to every client, so all players add
                    // the same amount instead of each rolling their own.
                    ProduceClientRpc(child.GetComponent<NetworkObject>(), (short)Random.Range(1, maxValue));
                }
            }
        }

        /// <summary>The server communicates to all clients to update the planted items giving them a extra value.</summary>
        /// <param name="netObjRef">Reference to the network object.</param>
        /// <param name="value">How much value will the gathered item return.</param>
        [ClientRpc]
        private void ProduceClientRpc(NetworkObjectReference netObjRef, short value)
        {
            // If the object no longer exists on this client the bonus is dropped for that client
            // only.
            if (netObjRef.TryGet(out NetworkObject networkObject))
            {
                GrabbableObject item = networkObject.GetComponent<GrabbableObject>();
                // The bonus adds to the current value, so it stacks over days.
                item.SetScrapValue(item.scrapValue + value);
            }
        }

        // When a item is triggered for placement within the boundaries of the planter make parent.
        private void OnTriggerEnter(Collider other)
        {
            // Only items resting in the ship (parented to the elevator) are accepted; this keeps
            // held items, and items already on another rack, from being pulled in.
            if (other.gameObject.layer == 6 && index.Value != storage && other.transform.parent == StartOfRound.Instance.elevatorTransform && other.TryGetComponent(out RalleZoCraft.Ingredient ingredient) && ingredient.ingredient.Contains(11))
            {
                other.transform.SetParent(transform);
            }
        }

        /// <summary>Method that synchronizes item placement with the server on all clients removing the old parent which is client side only.</summary>
        /// <param name="playerWhoTriggered">The player activated the placement of the item.</param>
        public async void Place(PlayerControllerB playerWhoTriggered)
        {
            // Update all position on each clients
            PlaceServerRpc();

            // Start dropping the object for collider entry and parenting.
            if (!playerWhoTriggered.isHoldingObject)
            {
                // The server re-sync above still runs even when nothing is placed.
                return;
            }
            GrabbableObject holding = playerWhoTriggered.currentlyHeldObjectServer;
            if (!holding.TryGetComponent(out RalleZoCraft.Ingredient ingredient))
            {
                return;
            }
            if (!ingredient.ingredient.Contains(11))
            {
                return;
            }
            NetworkObject netObj = holding.GetComponent<NetworkObject>();
            // A full rack refuses new items; index equals storage only once a sync has counted
            // that many children.
            if (index.Value == storage)
            {
                return;
            }
            // The item is dropped first so its trigger entry parents it to the rack before the
            // sync call.
            playerWhoTriggered.DiscardHeldObject(false, null, Vector3.zero, true);

            // Give some time for the trigger collision to be return before proceding to syncronization.
            await Task.Delay(500);
            // index.Value is read after the delay; it is the slot count at this moment, so the new
            // item takes the next free slot.
            PlaceSyncServerRpc(netObj, index.Value);
        }

        /// <summary>Sends a request to the server to update all planted items positions based off total amount.</summary>
        [ServerRpc(RequireOwnership = false)]
        private void PlaceServerRpc()
        {
            // Renumbers every child from 0, closing gaps left by items that were taken off.
            short index = 0;
            foreach (Transform child in transform)
            {
                PlaceClientRpc(child.GetComponent<NetworkObject>(), index);
                index++;
            }
            // The count is written on the server only, to match the variable's server write
            // permission.
            this.index.Value = index;
        }

        /// <summary>A request from the client that the server syncronizes the placement of the new item.</summary>
        /// <param name="netObjRef">Reference to the network object.</param>
        /// <param name="index">Position in which the item should reside</param>
        [ServerRpc(RequireOwnership = false)]
        private void PlaceSyncServerRpc(NetworkObjectReference netObjRef, short index)
        {
            // Slot indexes come from clients, so they are range-checked before indexing place.
            if (index < 0 || index >= place.Length)
            {
                return;
            }
            if (!netObjRef.TryGet(out NetworkObject networkObject))
            {
                return;
            }
            // Re-checks the tag on the server so a client cannot place a non-ingredient item.
            if (!networkObject.TryGetComponent(out RalleZoCraft.Ingredient ingredient) || !ingredient.ingredient.Contains(11))
            {
                return;
            }
            if (networkObject.GetComponent<GrabbableObject>() == null)
            {
                return;
            }
            PlaceClientRpc(netObjRef, index);
        }

        /// <summary>Clean up processes and parenting of new item.</summary>
        /// <param name="netObjRef">Reference to the network object.</param>
        /// <param name="index">Position in which the item should reside</param>
        [ClientRpc]
        private void PlaceClientRpc(NetworkObjectReference netObjRef, short index)
        {
            // Guards place[index] on each client as well, since the server may send any short.
            if (index < 0 || index >= place.Length)
            {
                return;
            }
            if (netObjRef.TryGet(out NetworkObject networkObject))
            {
                if (networkObject.transform.parent != transform)
                {
                    // The world position is kept so the item falls from where it was into its
                    // slot.
                    networkObject.transform.SetParent(transform, true);
                }
                networkObject.transform.localRotation = Quaternion.identity;
                GrabbableObject item = networkObject.GetComponent<GrabbableObject>();
                // Clearing the hold flags keeps a just-dropped item from still acting as held by
                // its last player.
                item.isHeld = false;
                item.isPocketed = false;
                item.heldByPlayerOnServer = false;
                item.parentObject = null;
                item.startFallingPosition = item.transform.localPosition;
                // The item falls from startFallingPosition to targetFloorPosition, both in the
                // rack's local space.
                item.targetFloorPosition = place[index];
            }
        }

        /// <summary>Disposes of all variables needing to be synced.</summary>
        public override void OnNetworkDespawn()
        {
            // Disposes the networked count when the object leaves the network.
            index.Dispose();
        }

        /// <summary> How many items are place on the planter. </summary>
        public NetworkVariable<short> index = new NetworkVariable<short>(-1, default, NetworkVariableWritePermission.Server);
    }
}
