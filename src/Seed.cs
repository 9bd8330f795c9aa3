using UnityEngine;

namespace NorteNor
{
    /// <summary>
    /// Holds a crop strain's settings; a plot copies these fields when planted.
    /// </summary>
    public class Seed : MonoBehaviour
    {
        /// <summary> This contains an array of GameObjects representing the crop's stages. </summary>
        public GameObject[] crop;

        /// <summary> This tracks what the base produce will be. </summary>
        public Item produce;

        /// <summary> This tracks what the rare (10x value) produce will be. </summary>
        public Item produceRare;

        /// <summary> The minumum position of the plot's area on the farm. </summary>
        public Vector3 posMin;

        /// <summary> The maximum position of the plot's area on the farm. </summary>
        public Vector3 posMax;

        /// <summary> Type of plot condition required for the crop to grow. </summary>
        public short type;

        /// <summary> Amount of nitrogen to lose when growing. </summary>
        public short useNitrogen;

        /// <summary> Amount of phosphorous to lose when growing. </summary>
        public short usePhosphorous;

        /// <summary> Amount of potassium to lose when growing. </summary>
        public short usePotassium;

        /// <summary> Max amount the strains price can be modified by. </summary>    
        public short maxValue;

        /// <summary> Chance to increase price per day. </summary>    
        public short growChance;

        /// <summary> Chance to have a 10x price increase per day. </summary>    
        public short rareChance;

        /// <summary> Whether or not this viariant can age. </summary>    
        public bool canAge;
    }
}
