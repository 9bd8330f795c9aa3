/*
 * Plant that settles on the ground, may grow once per life on chance rolls, and bursts on whatever
 * is near it. On the host, Start snaps the parent to the ground and spawns it, and OnNetworkSpawn
 * adds the plant to HarmonyPatches.forage; a client destroys any copy that is not spawned. Produce
 * sets the grown flag, so it acts at most once.
 */
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor
{
    public class BurstBerry : Forage
    {
        /// <summary>
        /// Static, so every BurstBerry shares these roll limits and the value cap; new hides the
        /// base members of the same names.
        /// </summary>
        internal static new short grow0, grow1, maxValue1;

        public override void Boom()
        {
            // Trigger colliders within three units are included in the results.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, 3, layerMask, QueryTriggerInteraction.Collide);
            PlayerControllerB controller = null;
            bool hit = false;
            // An enemy with several colliders is hit once.
            var enemies = new System.Collections.Generic.HashSet<EnemyAI>();
            foreach (var col in hitColliders)
            {
                float dist = Vector3.Distance(transform.position, col.transform.position);
                // Only the player this client owns is damaged, and the hit flag stops a second
                // collider on that player from damaging it again.
                if (col.gameObject.layer == 3 && !hit && col.gameObject.TryGetComponent(out controller) && controller.IsOwner)
                {
                    hit = true;
                    controller.DamagePlayer(30, true, true, CauseOfDeath.Inertia);
                }
                else if (col.gameObject.layer == 19)
                {
                    EnemyAICollisionDetect enemy = col.GetComponentInChildren<EnemyAICollisionDetect>();
                    // Only the owning client applies the hit, and Add returns false for an enemy
                    // already seen, so each enemy takes one hit.
                    if (enemy != null && enemy.mainScript.IsOwner && enemies.Add(enemy.mainScript))
                    {
                        enemy.mainScript.HitEnemyOnLocalClient(3);
                        // The force grows with distance: a collider 2 units away gives 3.
                        enemy.mainScript.HitFromExplosion((float)(dist * 1.5));
                    }
                }
            }
        }
        
        internal override void Produce()
        {
            // The roll runs from 0 to 98 and the method stops when it is above grow0, so a grow0
            // of 49 lets 50 of the 99 rolls through.
            if (grown || Random.Range(0, 99) > grow0) return;
            if (Random.Range(0, 99) > grow1)
            {
                AnimateClientRpc(362874043);
            }
            else
            {
                AnimateClientRpc(1293411866);
                GameObject spawned1 = Instantiate(spawn1, transform.position, transform.rotation, transform);
                spawned1.GetComponent<NetworkObject>().Spawn();
                // This is integer division with an exclusive top, so a maxValue1 of 40 gives a
                // value from 20 to 39.
                SpawnItemClientRpc(spawned1.GetComponent<NetworkObject>(), Random.Range(maxValue1 / 2, maxValue1));
            }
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
                if (!IsSpawned)
                {
                    Destroy(transform.parent.gameObject);
                }
                return;
            }
            // The ray starts 2 units above the parent and runs 3 units down, so it finds ground up
            // to 1 unit below the parent; on a miss the parent keeps its pose but is still
            // spawned.
            if (Physics.Raycast(transform.parent.position + Vector3.up * 2, Vector3.down, out var hit, 3, 1107298561))
            {
                transform.parent.position = hit.point;
                transform.parent.up = hit.normal;
                transform.parent.Rotate(Vector3.up * Random.Range(-180, 180), Space.Self);
            }
            transform.parent.GetComponent<NetworkObject>().Spawn(destroyWithScene: true);
        }

        protected override void __initializeVariables()
        {
            base.__initializeVariables();
        }

        protected override void __initializeRpcs()
        {
            base.__initializeRpcs();
        }

        protected internal override string __getTypeName()
        {
            return "BurstBerry";
        }
    }
}
