using System.IO;
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

namespace DraneVio.Tests
{
    public class SaveLoadTests : EngineTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SaveSlot_WritesTheSlot_AndAFreshCoreLoadsIt(bool encrypted)
        {
            var core = Start().core;
            core.rijndaelEnabled = encrypted;
            core.SetInt("Coins", 42);
            new Inventory().Gold = 7;
            SaveSystemCore.SaveAllowed = true;
            core.SaveSlot();

            string text = File.ReadAllText(SavePath(1));
            Assert.Equal(!encrypted, text.Contains("\"Coins\""));
            EngineHost.Quit();
            Application.persistentDataPath = folder;
            var fresh = Build().core;
            fresh.rijndaelEnabled = encrypted;
            EngineHost.RunFrame();

            Assert.Equal(42, fresh.GetInt("Coins"));
            Assert.Equal(7, new Inventory().Gold);
            Assert.Equal(10, Defaults.intList[0].value);
        }

        [Fact]
        public void LoadCurrentSlot_OnAFileThatDoesNotDecrypt_KeepsTheDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath(1)));
            File.WriteAllText(SavePath(1), "{\"intList\":[{\"key\":\"Coins\",\"value\":99}]}");

            var core = Start().core;

            Assert.Equal(10, core.GetInt("Coins"));
            Assert.Contains("Save is corrupt", errors.ToString());
        }
    }
}
