/*
 * Holds a multiplier whose use is not in this code.
 */
using UnityEngine;

namespace NorteNor
{
    public class Bait : MonoBehaviour
    {
        public float multi = 1f;
    }
}
