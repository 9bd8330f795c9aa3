using UnityEngine; // Importing Unity Engine for game development

namespace NorteNor // Namespace for organizing code
{
    // Main class for the AimGame MonoBehaviour
    public class AimGame : MonoBehaviour
    {
        internal bool hit; // Boolean to track if the aim has been hit
        [SerializeField] internal GameObject game; // Serialized field for the game object
        [SerializeField] internal Animator animator; // Serialized field for the animator
        /// <summary>
        /// Its Rigidbody2D is looked up in Awake, so this must be assigned in the inspector before
        /// the object wakes.
        /// </summary>
        [SerializeField] Collider2D aim; // Serialized field for the aim collider
        internal Rigidbody2D aimRB; // Rigidbody2D for aim movement

        internal static AimGame Instance { get; private set; } // Singleton instance of AimGame

        // Trigger enter event for detecting collisions
        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only the assigned aim collider counts; any other collider entering the trigger is
            // ignored.
            if (other == aim) hit = true;
        }

        // Trigger exit event for resetting hit status
        private void OnTriggerExit2D(Collider2D other)
        {
            // Clearing on exit keeps hit true only while the aim overlaps the trigger.
            if (other == aim) hit = false;
        }

        // Awake method to initialize the game state
        private void Awake()
        {
            // A later Awake replaces this, so only the most recently woken AimGame is reachable.
            Instance = this; // Set the instance to this object
            aimRB = aim.GetComponent<Rigidbody2D>(); // Get the Rigidbody2D component
            // The minigame starts hidden until something shows it.
            game.SetActive(false); // Deactivate the game object
        }
    }
}
