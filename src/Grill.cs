/*
 * Crafter that takes its recipes from Plugin.grill on spawn.
 */
using RalleZoCraft;

namespace NorteNor;

public class Grill : Crafter
{
    public override void OnNetworkSpawn()
    {
        recipeList = Plugin.grill;
    }
}
