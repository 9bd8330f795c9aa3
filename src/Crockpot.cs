/*
 * Crafting station that sets its recipe list to Plugin.crockpot when it spawns on the network; all
 * other behaviour comes from Crafter.
 */
using RalleZoCraft;

namespace NorteNor
{
    public class Crockpot : Crafter
    {
        public override void OnNetworkSpawn()
        {
            
            recipeList = Plugin.crockpot;
        }

        protected override void __initializeVariables()
        {
            base.__initializeVariables();
        }

        protected override void __initializeRpcs()
        {
            base.__initializeRpcs();
        }

        protected internal override string __getTypeName()
        {
            return "Crockpot";
        }
    }
}
