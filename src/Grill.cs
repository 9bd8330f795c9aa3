using System;
using GameNetcodeStuff;
using HarmonyLib;
using LethalLevelLoader;
using RalleZoCraft;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NorteNor;

public class Grill : Crafter
{
    public override void OnNetworkSpawn()
    {
        // Set on spawn so every peer uses the grill recipes.
        recipeList = Plugin.grill;
    }
}
