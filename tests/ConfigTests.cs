/*
 * Writes the settings file from scratch with SetupConfig and checks its sections and the exact
 * text of some entries. It then edits two entries on disk and loads the file again. The edits must
 * read back, and an untouched entry must keep its default.
 */
using System.IO;
using BepInEx.Configuration;
using Xunit;

namespace NorteNor.Tests;

public class ConfigTests
{
    [Fact]
    public void SettingsFileIsWrittenWithDefaultsAndReadBackEdited()
    {
        // A fresh temp folder means no file exists yet, so the ConfigFile created with saveOnInit
        // true writes every default.
        string path = Path.Combine(Directory.CreateTempSubdirectory("nortenor").FullName, "ObleDor.FarmAndCook.cfg");
        try
        {
            LorrolorCookedConfig.SetupConfig(new ConfigFile(path, true));
            string text = File.ReadAllText(path);
            foreach (string section in new[] { "Features", "Volume", "Prices", "Growth Chance", "Custom Cooking Recipes", "Spawn Chance", "Resource Chance", "Item Value", "Custom Ingredients", "Custom Specific Ingredients" })
            {
                Assert.Contains($"[{section}]\n", text);
            }
            Assert.Contains("## Modify the price for the meat grinder.\n# Setting type: Int32\n# Default value: 120\nMeat Grinder = 120\n", text);
            Assert.Contains("## Add custom recipes. \n##  Format: Product1|Product2 : ProductAmount", text);
            // An empty default is written with a trailing space after the equals sign.
            Assert.Contains("Custom Grill Recipes = \n", text);
            Assert.Contains("Bee Box = 0.25\n", text);

            // The Replace calls change the file only if the exact default lines checked above are
            // present.
            File.WriteAllText(path, text.Replace("Meat Grinder = 120", "Meat Grinder = 95").Replace("Custom Grill Recipes = ", "Custom Grill Recipes = Bread : 1 : 0 : 16;2 : 3"));
            LorrolorCookedConfig.SetupConfig(new ConfigFile(path, true));
            Assert.Equal(95, LorrolorCookedConfig.grinder0Cost.Value);
            Assert.Equal("Bread : 1 : 0 : 16;2 : 3", LorrolorCookedConfig.grillCraftList.Value);
            Assert.Equal(80, LorrolorCookedConfig.blender0Cost.Value);
        }
        finally
        {
            // The settings are static: point them back at the loaded plugin's file.
            if (Plugin.instance != null) LorrolorCookedConfig.SetupConfig(Plugin.instance.Config);
        }
    }
}
