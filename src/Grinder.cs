using System;
using GameNetcodeStuff;
using HarmonyLib;
using LethalLevelLoader;
using RalleZoCraft;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NorteNor;

public class Grinder : Refine
{
    public override void OnNetworkSpawn()
    {
        // Set on spawn so every peer uses the grinder recipes.
        recipeList = Plugin.grinder;
    }
}
