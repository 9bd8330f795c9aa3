/*
 * Refine variant whose recipes come from Plugin.blender on network spawn.
 */
using RalleZoCraft;

namespace NorteNor
{
    public class Blender : Refine
    {
        public override void OnNetworkSpawn()
            => recipeList = Plugin.blender;
    }
}
