/*
 * Reports whether the assigned aim collider overlaps this object's trigger, through the hit flag
 * set on enter and cleared on exit. Awake publishes the component as Instance, caches the aim's
 * Rigidbody2D and hides the game object.
 */
using UnityEngine;

namespace NorteNor
{
    public class AimGame : MonoBehaviour
    {
        internal bool hit;
        [SerializeField] internal GameObject game;
        [SerializeField] internal Animator animator;
        [SerializeField] Collider2D aim;
        internal Rigidbody2D aimRB;

        internal static AimGame Instance { get; private set; }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other == aim) hit = true;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other == aim) hit = false;
        }

        private void Awake()
        {
            Instance = this;
            aimRB = aim.GetComponent<Rigidbody2D>();
            game.SetActive(false);
        }
    }
}
