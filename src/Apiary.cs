/*
 * Models a bee apiary that players fill with one queen and up to three hive frames, then turns it
 * into priced scrap items. Place runs on the interacting client and forwards to PlaceServerRpc.
 * The host checks the request, updates queenSync, hiveSync and its private value fields, then
 * PlaceClientRpc updates the visuals and the hover tip on every client. queen and hives are
 * mirrored on all peers, while the indices, multipliers and queenValue are only maintained on the
 * host, which also registers in HarmonyPatches.growers so Produce and Age can act on it. Age
 * spawns the output and ends with DiscardClientRpc, which empties the apiary.
 */
using System.Collections.Generic;
using ES3Internal;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor
{
    public class Apiary : Grower
    {
        /// <summary>
        /// Snapshot of the host's apiary state; the constructor defaults match an empty apiary (no
        /// queen type, three empty hive slots, neutral multipliers).
        /// </summary>
        [ES3Serializable]
        internal class Save
        {
            private Apiary apiary;

            public short queenIndex;
            public bool queen;
            public short[] hiveIndex;
            public short hives;
            public int queenValue;
            public float queenMulti;
            public float hiveMulti;

            public Save(Apiary instance)
            {
                apiary = instance;

                queenIndex = -1;
                hiveIndex = new short[] { -1, -1, -1 };
                queenMulti = 1f;
                hiveMulti = 1f;
            }

            /// <summary>
            /// Copies the owning apiary's current fields into this object and returns it, so the
            /// same instance is reused for every snapshot.
            /// </summary>
            internal Save GetInfo()
            {
                queenIndex = apiary.queenIndex;
                queen = apiary.queen;
                hiveIndex = apiary.hiveIndex;
                hives = apiary.hives;
                queenValue = apiary.queenValue;
                queenMulti = apiary.queenMulti;
                hiveMulti = apiary.hiveMulti;

                return this;
            }
        }
        /// <summary>
        /// Only created on the host in OnNetworkSpawn; stays null on other clients.
        /// </summary>
        internal Save save;
        [HideInInspector]
        public NetworkVariable<bool> queenSync = new NetworkVariable<bool>();
        [HideInInspector]
        public NetworkVariable<short> hiveSync = new NetworkVariable<short>();
        internal bool queen;
        internal short queenIndex = -1;
        internal short hives;
        internal short[] hiveIndex = new short[] { -1, -1, -1 };
        [SerializeField]
        private GameObject queenSpot;
        [SerializeField]
        private Transform[] hiveSpots;
        [SerializeField]
        private InteractTrigger trigger;
        internal int queenValue;
        internal float queenMulti = 1f;
        internal float hiveMulti = 1f;
        private float synergyMulti = 1f;
        private List<Item> queenList = new List<Item>();
        private List<Item> hiveList = new List<Item>();
        private short maxValue;
        private short grow;
        private const string add = "Add Items : [LMB]\n";
        private const string tip0 = " : Has Queen\n";
        private const string tip1 = "/3 Hive Frames (Minimum 1)\n(Can also add 1 hive)";
        private const string fullTip = "Add Items : [LMB]\nFalse : Has Queen\n0/3 Hive Frames (Minimum 1)\n(Can also add 1 hive)";

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            // Runs on every peer so late joiners show the queen and hive spots already placed.
            SyncData();

            if (!IsHost)
                return;

            save = new Save(this);

            // Indices into queenList and hiveList are the bee type values that PlaceServerRpc
            // checks and Age uses to choose prefabs.
            queenList.AddRange(new Item[] { Plugin.itemList[48], Plugin.itemList[28], Plugin.itemList[50] });
            hiveList.AddRange(new Item[] { Plugin.itemList[31], Plugin.itemList[33], Plugin.itemList[63] });

            HarmonyPatches.growers.Add(this);
            maxValue = (short)LorrolorCookedConfig.beeMax.Value;
            grow = (short)LorrolorCookedConfig.beeGrow0.Value;
        }

        /// <summary>
        /// Copies the network variables into local fields and redraws the tip and spot objects; it
        /// only switches spots on, so it expects them to start hidden.
        /// </summary>
        private void SyncData()
        {
            queen = queenSync.Value;
            hives = hiveSync.Value;

            trigger.hoverTip = add + queen.ToString() + tip0 + hives.ToString() + tip1;

            if (queen && hives == 3)
                trigger.interactable = false;

            queenSpot.SetActive(queen);
            for (int i = 0; i < hives; i++)
                hiveSpots[i].gameObject.SetActive(true);
        }

        [ServerRpc(RequireOwnership = false)]
        internal void LoadSaveServerRpc(bool queenLoad, short hiveLoad)
        {
            // Rejects counts that would index past hiveSpots or hiveIndex in SyncData and Age.
            if (hiveLoad < 0 || hiveLoad > hiveSpots.Length || hiveLoad > hiveIndex.Length)
                return;

            queenSync.Value = queenLoad;
            hiveSync.Value = hiveLoad;
            SyncData();
        }

        /// <summary>
        /// Random.Range on ints excludes the upper bound, so the roll is 0..98 and the chance is
        /// (grow+1)/99; with grow 30 that is 31/99, adding 1..4 to queenValue.
        /// </summary>
        internal override void Produce()
        {
            if (Random.Range(0, 99) > grow)
                return;

            queenValue += Random.Range(1, 5);
        }

        internal override void Age()
        {
            // Nothing is produced or reset unless a queen and at least one hive are present.
            if (!queen || hives == 0)
                return;

            for (int i = 0; i < hives; i++)
            {
                if (hiveIndex[i] != -1)
                {
                    GameObject new_hive = Instantiate(hiveList[hiveIndex[i]].spawnPrefab, hiveSpots[i].position, hiveSpots[i].rotation, transform);
                    // A hive of the same type as the queen gets a 5% bonus on its random part.
                    if (hiveIndex[i] == queenIndex)
                        synergyMulti = 1.05f;
                    else
                        synergyMulti = 1f;

                    if (new_hive.TryGetComponent(out Bee bee))
                    {
                        NetworkObject netObj = new_hive.GetComponent<NetworkObject>();
                        netObj.Spawn();
                        // Example: queenValue 10, queenMulti 1.2, roll 20, hiveMulti 1, synergy
                        // 1.05 gives 12 + 21 = 33.
                        AgeClientRpc(netObj, (short)(queenValue * queenMulti + Random.Range(5, maxValue) * hiveMulti * synergyMulti), true);
                    }
                }
            }
            // The queen is always returned as a separate item carrying the accumulated queenValue.
            GameObject new_item = Instantiate(queenList[queenIndex].spawnPrefab, transform.position, transform.rotation, transform);

            if (new_item.TryGetComponent(out NetworkObject netObj1))
            {
                netObj1.Spawn();
                AgeClientRpc(netObj1, queenValue);
            }

            // Clears the apiary on all clients after the output is spawned; the host also resets
            // its value state there.
            DiscardClientRpc();
        }

        [ClientRpc]
        private void AgeClientRpc(NetworkObjectReference netObjRef, int value, bool harvest = false)
        {
            // The reference resolves only if the spawned object exists on this client; otherwise
            // the value is not applied.
            if (netObjRef.TryGet(out NetworkObject obj))
            {
                obj.GetComponent<GrabbableObject>().SetScrapValue(value);
                if (harvest && obj.TryGetComponent(out Bee bee))
                    bee.harvest.SetActive(true);
            }
        }

        public void Place(PlayerControllerB playerWhoTriggered)
        {
            if (!playerWhoTriggered.isHoldingObject)
                return;


            if (playerWhoTriggered.currentlyHeldObjectServer.TryGetComponent(out Bee bee))
            {
                // A full apiary still takes a queen, which merges into the existing one.
                if (!bee.isQueen && hives == 3)
                    return;
                
                PlaceServerRpc(bee.isQueen, bee.type, bee.multiplier, (short)playerWhoTriggered.currentlyHeldObjectServer.scrapValue);
                playerWhoTriggered.DespawnHeldObject();
            }
            else if (playerWhoTriggered.currentlyHeldObjectServer.itemProperties.itemId == 1531 && hives != 3)
            {
                // Places a queen of type 0 with value 5..19 followed by a type 0 hive with a
                // neutral multiplier.
                PlaceServerRpc(true, 0, 1f, (short)Random.Range(5, 20));
                PlaceServerRpc(false, 0, 1f);
                playerWhoTriggered.DespawnHeldObject();
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void PlaceServerRpc(bool isQueen, short type, float multiplier, short value = 0)
        {
            if (type < 0 || type >= (isQueen ? queenList.Count : hiveList.Count))
                return;
            if (!isQueen && (hives < 0 || hives >= hiveIndex.Length || hives >= hiveSpots.Length))
                return;

            if (isQueen)
            {
                // A second queen adds half its value, then the maxima below apply: existing 10
                // plus new 8 gives 14, which stays above 8.
                if (queen)
                    queenValue += value / 2;

                queenSync.Value = true;
                queen = true;
                if (type > queenIndex)
                    queenIndex = type;
                if (multiplier > queenMulti)
                    queenMulti = multiplier;
                if (value > queenValue)
                    queenValue = value;
            }
            else
            {
                // hives is still the old count here, because the host only increments it when
                // PlaceClientRpc runs on the host, so the new type goes into the next free slot.
                hiveSync.Value++;
                hiveIndex[hives] = type;
                // Multipliers compound: hives at 1.1 and 1.2 give 1.32.
                hiveMulti *= multiplier;
            }

            PlaceClientRpc(isQueen);
        }

        [ClientRpc]
        private void PlaceClientRpc(bool isQueen)
        {
            if (isQueen)
            {
                queenSpot.SetActive(true);
                queen = true;
            }
            else
            {
                // Increments after enabling, so slot i corresponds to the i-th frame placed.
                hiveSpots[hives].gameObject.SetActive(true);
                hives++;
            }
            if (queen && hives == 3)
                trigger.interactable = false;

            trigger.hoverTip = add + queen.ToString() + tip0 + hives.ToString() + tip1;
        }

        [ClientRpc]
        private void DiscardClientRpc()
        {
            trigger.interactable = true;
            trigger.hoverTip = fullTip;
            queen = false;
            hives = 0;
            queenSpot.SetActive(false);
            foreach (Transform hive in hiveSpots)
                hive.gameObject.SetActive(false);

            // Only the host holds the production state and writes the network variables.
            if (IsHost)
            {
                queenSync.Value = false;
                hiveSync.Value = 0;
                queenIndex = -1;
                hiveIndex = new short[] { -1, -1, -1 };
                queenValue = 0;
                queenMulti = 1f;
                hiveMulti = 1f;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            queenSync.Dispose();
            hiveSync.Dispose();

            // Unregistering keeps the growers list from holding destroyed apiaries.
            if (IsHost && HarmonyPatches.growers.Contains(this))
                HarmonyPatches.growers.Remove(this);
        }
    }
}
