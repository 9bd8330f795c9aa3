/*
 * Drives a fishing bobber. When it enters a water quicksand trigger it freezes in place and
 * repeatedly offers a timed bite window. During the window it shows the aim game and plays the
 * fisher's bite animation. Missing the window plays a lose animation and a hurt reaction on the
 * holder.
 */
using System.Collections;
using UnityEngine;

namespace NorteNor
{
    public class Bobber : MonoBehaviour
    {
        public Fisher fisher;

        internal bool isBiting;

        private bool isFishing;

        #region Serialized fields

        [SerializeField] private Rigidbody rb;

        [SerializeField] private LineRenderer line;

        [SerializeField] private Animator anim;

        #endregion

        private const string play = "play";

        public void OnTriggerEnter(Collider other)
        {
            // The isFishing flag lets only the first water contact start the loop.
            if(!isFishing && other.TryGetComponent(out QuicksandTrigger quicksand) && quicksand.isWater)
            {
                isFishing = true;
                // Freezing the rigidbody keeps the bobber still while it plays its animation.
                rb.isKinematic = true;
                anim.enabled = true;

                StopAllCoroutines();
                StartCoroutine(StartFish());
            }
        }

        internal IEnumerator StartFish()
        {
            // Each pass waits 5 to 15 seconds, since the integer Random.Range excludes 16. The
            // loop stops only if isBiting is true at the check.
            while(!isBiting)
            {
                yield return new WaitForSeconds(Random.Range(5, 16));

                isBiting = true;
                AimGame.Instance.game.SetActive(true);
                anim.SetInteger(play, 1);
                fisher.anim.Play(Fisher.bite);
                HUDManager.Instance.ShakeCamera(ScreenShakeType.Small);
                
                yield return new WaitForSeconds(1.5f); //wait for player to click
                
                // The window has closed without a catch, so the bite state and the aim game are
                // cleared.
                isBiting = false;
                AimGame.Instance.game.SetActive(false);
                anim.SetInteger(play, 0);
                fisher.anim.Play(Fisher.lose);

                yield return new WaitForSeconds(0.4f);
                // The hurt reaction needs a holder, so it is skipped when nobody holds the fisher.
                if(fisher.playerHeldBy != null)
                {
                    HUDManager.Instance.ShakeCamera(ScreenShakeType.Big);
                    fisher.playerHeldBy.playerBodyAnimator.SetTrigger("Damage");
                    fisher.playerHeldBy.PlayQuickSpecialAnimation(0.7f);
                }
            }
        }

        /// <summary>
        /// Redraws the line every frame from the bobber to the fisher's line point.
        /// </summary>
        private void Update() 
            => line.SetPositions(new Vector3[] { transform.position, fisher.line.position });

        private void Start()
            => line.widthMultiplier = 0.02f;
    }
}
