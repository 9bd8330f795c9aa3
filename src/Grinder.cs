/*
 * Refiner that takes its recipes from Plugin.grinder on spawn.
 */
using RalleZoCraft;

namespace NorteNor;

public class Grinder : Refine
{
    public override void OnNetworkSpawn()
    {
        recipeList = Plugin.grinder;
    }
}
