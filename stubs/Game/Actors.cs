// Stand-in for the game's players and enemies (GameNetcodeStuff and the global namespace): holding
// items, taking damage and being hit, as the plugin's code asks of them.
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public bool isHoldingObject;
        public GrabbableObject currentlyHeldObjectServer;
        public bool isInsideFactory;
        public int health = 100;
        public bool isPlayerDead;
        public CauseOfDeath causeOfDeath;
        public Animator playerBodyAnimator;

        /// <summary>Puts a spawned item in this player's hand, as grabbing it does.</summary>
        public void GrabObject(GrabbableObject item)
        {
            currentlyHeldObjectServer = item;
            isHoldingObject = true;
            item.playerHeldBy = this;
            item.isHeld = item.heldByPlayerOnServer = true;
            item.parentObject = transform;
        }

        GrabbableObject Release()
        {
            GrabbableObject item = currentlyHeldObjectServer;
            currentlyHeldObjectServer = null;
            isHoldingObject = false;
            return item;
        }

        public void DespawnHeldObject() => Release().NetworkObject.Despawn();

        /// <summary>Drops the held item; in the ship it lands under the ship's transform.</summary>
        public void DiscardHeldObject(bool placeObject = false, NetworkObject parentObjectTo = null, Vector3 placePosition = default, bool matchRotationOfParent = true)
        {
            GrabbableObject item = Release();
            item.DiscardItem();
            item.transform.SetParent(StartOfRound.Instance.elevatorTransform, true);
        }

        public void DamagePlayer(int damageNumber, bool hasDamageSFX = true, bool callRPC = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, bool fallDamage = false, Vector3 force = default)
        {
            health -= damageNumber;
            if (health > 0 || isPlayerDead) return;
            isPlayerDead = true;
            this.causeOfDeath = causeOfDeath;
        }

        /// <summary>Plays a body animation, which this stand-in has no model for.</summary>
        public void PlayQuickSpecialAnimation(float animTime) { }
    }
}

public enum CauseOfDeath { Unknown, Bludgeoning, Gravity, Blast, Strangulation, Suffocation, Mauling, Gunshots, Crushing, Drowning, Abandoned, Electrocution, Kicking, Burning, Stabbing, Fan, Inertia, Snipped }

public interface IHittable
{
    bool Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1);
}

public class EnemyAI : NetworkBehaviour
{
    public int enemyHP = 3;
    public bool isEnemyDead;
    public float lastExplosionDistance = -1f;

    public void HitEnemyOnLocalClient(int force = 1, Vector3 hitDirection = default, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
    {
        enemyHP -= force;
        isEnemyDead |= enemyHP <= 0;
    }

    public virtual void HitFromExplosion(float distance) => lastExplosionDistance = distance;
}

public class EnemyAICollisionDetect : MonoBehaviour
{
    public EnemyAI mainScript;
}

public class RedLocustBees : EnemyAI { }

public class ButlerBeesEnemyAI : EnemyAI { }
