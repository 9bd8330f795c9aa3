using RalleZoCraft;

namespace NorteNor
{
    /// <summary>
    /// A Refine station whose recipes come from the seed list.
    /// </summary>
    public class SeedMaker : Refine
    {
        /// <summary>Sets the recipe list to use the current list for seeds.</summary>
        public override void OnNetworkSpawn()
        {
            // The list is set at spawn, so any recipes assigned earlier are replaced.
            recipeList = Plugin.seeder;
        }
    }

}
