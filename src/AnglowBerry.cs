/*
 * A networked forage plant that shows a harvestable part, can be hit apart, and harms what is near
 * it in Boom. The host registers it in HarmonyPatches.forage and snaps it to the ground. Produce,
 * run on the server, rolls against grow0 to show the harvest and restore hp. Hits lower hp
 * locally, then relay the new count through the server to every client. Harvest rolls against
 * grow1 to spawn an item before hiding the harvest.
 */
using Unity.Netcode;
using UnityEngine;
using GameNetcodeStuff;

namespace NorteNor
{
    public class AnglowBerry : Forage, IHittable
    {
        /// <summary>
        /// Roll thresholds out of 99 for Produce and Harvest; new hides the same-named members of
        /// Forage.
        /// </summary>
        internal static new short grow0, grow1;

        /// <summary>
        /// Four hits burst the plant; HitClientRpc shares each hit's count with every client, and
        /// RegenClientRpc sets it back to 4 when it regrows.
        /// </summary>
        short hp = 4;

        [SerializeField]
        Transform harvest;

        bool IHittable.Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit, bool playHitSFX, int hitID)
        {
            // Once the plant has burst, hits are refused until RegenClientRpc restores hp.
            if (hp == 0)
            {
                return false;
            }

            hp--;
            // The count goes to the server, which echoes it to all clients, so they agree when
            // different players hit.
            HitServerRpc(hp);

            if (hp == 0)
            {
                AnimateServerRpc(1293411866);
                HarvestServerRpc(false);
                GrownServerRpc(false);
            }
            else
            {
                AnimateServerRpc(1654612129);
            }

            return true;
        }

        public override void Boom()
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, 3f, layerMask, QueryTriggerInteraction.Collide);

            PlayerControllerB player = null;
            bool hit = false;
            // An enemy with several colliders is hit once.
            var enemies = new System.Collections.Generic.HashSet<EnemyAI>();

            foreach (Collider col in colliders)
            {
                float distance = Vector3.Distance(transform.position, col.transform.position);

                // Only the first matching collider of a locally owned player is damaged, so each
                // client harms at most its own player, once.
                if (col.gameObject.layer == 3 && !hit && col.gameObject.TryGetComponent(out player) && player.IsOwner)
                {
                    hit = true;
                    player.DamagePlayer(30, true, true, CauseOfDeath.Mauling);
                }
                else if (col.gameObject.layer == 19)
                {
                    EnemyAICollisionDetect enemyAICollisionDetect = col.GetComponentInChildren<EnemyAICollisionDetect>();

                    // Only the owner of an enemy applies the hit, so it is not counted once per
                    // client, nor once per collider.
                    if (enemyAICollisionDetect != null && enemyAICollisionDetect.mainScript.IsOwner && enemies.Add(enemyAICollisionDetect.mainScript))
                    {
                        enemyAICollisionDetect.mainScript.HitEnemyOnLocalClient(3, default, null, false);
                        // The value grows with distance: an enemy 2 units away gets 5.
                        enemyAICollisionDetect.mainScript.HitFromExplosion(distance * 2.5f);
                    }
                }
            }
        }

        internal override void Produce()
        {
            // Random.Range with ints excludes 99, giving rolls 0 to 98; with grow0 = 30, 31 of the
            // 99 rolls pass.
            if (grown || Random.Range(0, 99) > grow0)
            {
                return;
            }

            // ClientRpcs are called directly here, so Produce has to run on the server.
            AnimateClientRpc(362874043);
            HarvestClientRpc(true);
            RegenClientRpc();

            grown = true;
        }

        public void Harvest()
        {
            if (Random.Range(0, 99) < grow1)
            {
                SpawnItemServerRpc();
                AnimateServerRpc(1654612129);
            }
            else
            {
                AnimateServerRpc(567580192);
            }

            HarvestServerRpc(false);
        }

        [ServerRpc(RequireOwnership = false)]
        void HarvestServerRpc(bool set)
        {
            HarvestClientRpc(set);
        }

        [ClientRpc]
        void HarvestClientRpc(bool set)
        {
            harvest.gameObject.SetActive(set);
        }

        public override void OnNetworkSpawn()
        {
            if (!IsHost)
            {
                return;
            }

            HarmonyPatches.forage.Add(this);
            HarvestServerRpc(false);
        }

        [ClientRpc]
        void RegenClientRpc()
        {
            hp = 4;
        }

        [ServerRpc(RequireOwnership = false)]
        void HitServerRpc(short left)
        {
            HitClientRpc(left);
        }

        [ClientRpc]
        void HitClientRpc(short left)
        {
            hp = left;
        }

        void Start()
        {
            // Casts 3 units down from 2 units above the parent, so ground up to 1 unit below it is
            // found. The parent is then placed on that ground, tilted to its normal and given a
            // random whole-degree yaw from -180 to 179.
            if (IsHost && Physics.Raycast(transform.parent.position + Vector3.up * 2, Vector3.down, out RaycastHit hit, 3f, 1107298561))
            {
                transform.parent.position = hit.point;
                transform.parent.up = hit.normal;
                transform.parent.Rotate(Vector3.up * Random.Range(-180, 180), Space.Self);
            }
        }
    }
}
