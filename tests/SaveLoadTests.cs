/*
 * Tests writing and reading slot files: plain and encrypted round trips, a failed save that leaves
 * the old file intact, unreadable files, saving on quit, and wipes that rebuild the slot from the
 * defaults. Loading happens in the first frame, so any setting the load depends on is set between
 * Build and RunFrame.
 */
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
            // SaveSlot writes only once saving is allowed.
            SaveSystemCore.SaveAllowed = true;
            core.SaveSlot();

            string text = File.ReadAllText(SavePath(1));
            // The key text is visible in the file only when encryption is off.
            Assert.Equal(!encrypted, text.Contains("\"Coins\""));
            EngineHost.Quit();
            var fresh = Build().core;
            // Set before the first frame, because that is when the fresh core loads.
            fresh.rijndaelEnabled = encrypted;
            EngineHost.RunFrame();

            Assert.Equal(42, fresh.GetInt("Coins"));
            Assert.Equal(7, new Inventory().Gold);
            // The saved 42 never reaches the defaults, which still hold 10.
            Assert.Equal(10, Defaults.intList[0].value);
        }

        [Fact]
        public void SaveSlot_ThatFailsToSerialize_KeepsTheSaveBefore()
        {
            var core = Start().core;
            SaveSystemCore.SaveAllowed = true;
            core.SaveSlot();
            byte[] saved = File.ReadAllBytes(SavePath(1));

            // Gold now holds an object whose property throws when read, so serializing the slot
            // throws.
            PersistenceManager.SetValue(new Inventory(), new Unwritable(), "Gold");

            Assert.ThrowsAny<System.Exception>(core.SaveSlot);
            // Turned off so the Quit in Dispose does not run the failing save again.
            SaveSystemCore.SaveAllowed = false;
            Assert.Equal(saved, File.ReadAllBytes(SavePath(1)));
        }

        private class Unwritable
        {
            public int Value => throw new System.InvalidOperationException();
        }

        [Fact]
        public void LoadCurrentSlot_OnAFileThatDoesNotDecrypt_KeepsTheDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath(1)));
            // The core keeps the encryption setting it was built with, so this plain JSON fails to
            // load, the defaults stay and the error is written to the captured stream.
            File.WriteAllText(SavePath(1), "{\"intList\":[{\"key\":\"Coins\",\"value\":99}]}");

            var core = Start().core;

            Assert.Equal(10, core.GetInt("Coins"));
            Assert.Contains("Save is corrupt", errors.ToString());
        }

        [Fact]
        public void Quit_SavesOnlyOnceAllowed_ToTheFileOfThePlayerPrefsSlot()
        {
            Start();
            // Quitting without allowing saves writes no file.
            EngineHost.Quit();
            Assert.False(File.Exists(SavePath(1)));

            Start();
            // The stored slot value 2 gives save_3, and that is the only file written.
            PlayerPrefs.SetInt(SaveSystemCore.SAVE_SLOT_KEY, 2);
            SaveSystemCore.SaveAllowed = true;
            EngineHost.Quit();
            Assert.Equal(new[] { SavePath(3) }, Directory.GetFiles(Path.Combine(folder, "Saves")));
        }

        [Fact]
        public void Load_PutsFileValuesOverDefaults_AndClearSlotBringsTheDefaultsBack()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath(1)));
            File.WriteAllText(SavePath(1), "{\"intList\":[{\"key\":\"Coins\",\"value\":5},{\"key\":\"Gems\",\"value\":2}],\"intListList\":[{\"key\":\"Scores\",\"value\":[1]}]}");
            var core = Build().core;
            // Off before the first frame so the plain JSON loads; Gems comes from the file though
            // the defaults lack it, and Name keeps its default.
            core.rijndaelEnabled = false;
            EngineHost.RunFrame();

            Assert.Equal(5, core.GetInt("Coins"));
            Assert.Equal(2, core.GetInt("Gems"));
            Assert.Equal("Ann", core.GetString("Name"));
            // The slot holds copies, so changing its list and element leaves the defaults as they
            // were.
            core.currentSlot.intListList[0].value.Add(9);
            core.currentSlot.intFloatListList[0].value[0].f = 7;
            Assert.Equal(new[] { 3, 5 }, Defaults.intListList[0].value);
            Assert.Equal(2.5f, Defaults.intFloatListList[0].value[0].f);

            // ClearSlot deletes the file and brings the default values back.
            core.ClearSlot();

            Assert.False(File.Exists(SavePath(1)));
            Assert.Equal(10, core.GetInt("Coins"));
            Assert.Equal(new[] { 3, 5 }, core.currentSlot.intListList[0].value);
            Assert.Equal(2.5f, core.currentSlot.intFloatListList[0].value[0].f);
        }

        [Fact]
        public void Wipes_RebuildTheSlotFromTheDefaults_TheSoftOneAtTheEndOfTheFrame()
        {
            // Created before Start so the first frame links its fields.
            var player = new GameObject("Player").AddComponent<Player>();
            var core = Start().core;
            core.SetInt("Coins", 99);

            // The soft wipe waits for the end of the frame, so Coins stays 99 until RunFrame.
            core.WipeCurrentSlotAndSoftInitialize();
            Assert.Equal(99, core.GetInt("Coins"));
            EngineHost.RunFrame();
            Assert.Equal(10, core.GetInt("Coins"));

            core.SetInt("Coins", 99);
            // The instant wipe resets at once, and the Player's coins stays linked to the new slot
            // entry, as setting it to 3 shows.
            core.InstantlyWipeSave();
            Assert.Equal(10, core.GetInt("Coins"));
            player.coins.value = 3;
            Assert.Equal(3, core.GetInt("Coins"));
        }
    }
}
