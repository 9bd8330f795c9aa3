// Stand-in for HarmonyX's Harmony.PatchAll(Type), which BepInEx ships and Lib.Harmony lacks: it
// applies the patches of one annotated class.
using System;

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
