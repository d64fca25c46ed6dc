/*
 * Tests how new persistent entries reach the save system: created through the core or the manager,
 * held in the manager's static cache, then filed into the defaults container or picked up when the
 * slot next loads. Every test starts from the base fixture's defaults, where Coins is 10, and from
 * a fresh data folder. EveryKind supplies one entry of each of sixteen kinds, keyed n1 to n16, and
 * is called again wherever a test needs those keys without reusing objects already handed over.
 */
using System.Collections.Generic;
using System.IO;
using DraneVio.SaveSystem;
using Xunit;

namespace DraneVio.Tests
{
    public class CreateTests : EngineTest
    {
        /// <summary>
        /// Builds new objects on each call, so the second call in the first test compares keys
        /// only, against objects the core never received.
        /// </summary>
        private static List<Pers> EveryKind() => new List<Pers>
        {
            new PersInt("n1", 1), new PersFloat("n2", 2), new PersBool("n3", true), new PersLong("n4", 4),
            new PersString("n5", "5"), new PersIntList("n6", new List<int> { 6 }), new PersFloatList("n7", new List<float> { 7 }),
            new PersBoolList("n8", new List<bool> { true }), new PersStringList("n9", new List<string> { "9" }),
            new PersIntStringList("n10", new List<IntString> { new IntString { value = 10, s = "x" } }),
            new PersIntFloatList("n11", new List<IntFloat> { new IntFloat { i = 1, f = 11 } }),
            new PersStringStringList("n12", new List<StringString> { new StringString { key = "k", value = "12" } }),
            new PersInt2DArray("n13", new[,] { { 1, 3 } }), new PersString2DArray("n14", new[,] { { "14" } }),
            new PersBool2DArray("n15", new[,] { { true } }), new CustomPers("n16", new List<CustomValue>()),
        };

        [Fact]
        public void CreatePers_EveryKind_ReachesTheSlotAtTheNextResolve_ExistingKeysKept()
        {
            // Start runs the first frame, so the slot is already loaded before anything is
            // created.
            var core = Start().core;
            // Coins already exists in the defaults with 10; the later asserts expect 10 to stay,
            // so this 77 never replaces the stored value.
            var coins = new PersInt("Coins", 77);
            PersistenceManager.CreatePers(ref coins);
            var record = new Inventory();
            core.CreatePersistance(record);
            foreach (var entry in EveryKind())
            {
                // A foreach variable cannot be passed by ref, so each entry is copied to a local
                // first.
                var pers = entry;
                core.CreatePers(ref pers);
            }

            // The defaults still hold 10 for Coins after CreatePers with 77.
            Assert.Equal(10, Defaults.intList[0].value);
            // The created n1 holds 1, but GetInt gives 0 here, so new entries are not in the
            // current slot until LoadCurrentSlot runs.
            Assert.Equal(0, core.GetInt("n1"));
            core.LoadCurrentSlot();

            var keys = core.currentSlot.ReturnAllEntries().ConvertAll(p => p.key);
            foreach (var entry in EveryKind())
                Assert.Contains(entry.key, keys);
            // int2DArrays[0] is n13 because the defaults hold no 2D arrays; the asserted shape is
            // one row of two values.
            Assert.Equal(new[,] { { 1, 3 } }, core.currentSlot.int2DArrays[0].value);
            Assert.Equal(10, core.GetInt("Coins"));
            // A bot record through CreatePers and a second n1 through CreatePersistance are both
            // refused, and the test expects each refusal as a message on the captured error
            // stream, naming its key.
            var botData = new BotInstanceData("bot");
            core.CreatePers(ref botData);
            core.CreatePersistance(new PersInt("n1", 1));
            Assert.Contains("That Pers bot should not be created", errors.ToString());
            Assert.Contains("That Pers n1 should not be created", errors.ToString());
        }

        [Fact]
        public void Cache_KeepsTheFirstOfAKey_RebuildsRecords_AndCacheDebugLogsIt()
        {
            var core = Start().core;
            Assert.True(PersistenceManager.IsCacheEmpty());
            var record = new Inventory();

            // The record and Gems 1 go into the cache, then a second Gems with 2 is added
            // directly; the asserts expect two cache entries with 1 at index 1, so the later
            // duplicate key is dropped.
            PersistenceManager.CreatePersistence(record);
            PersistenceManager.CreatePersistence(new PersInt("Gems", 1));
            PersistenceManager.AddPersistenceToCache(new PersInt("Gems", 2));
            // Standard output is captured only around CacheDebug and restored at once, so output
            // written later is not swallowed.
            var output = new StringWriter();
            var standardOutput = System.Console.Out;
            System.Console.SetOut(output);
            core.CacheDebug();
            System.Console.SetOut(standardOutput);

            Assert.False(PersistenceManager.IsCacheEmpty());
            Assert.Equal(2, PersistenceManager.PersistenceCache.Count);
            Assert.Equal(1, ((PersInt)PersistenceManager.PersistenceCache[1]).value);
            // The record's values were rebuilt from its properties, in the order Gold then Items.
            Assert.Equal(new[] { "Gold", "Items" }, record.values.ConvertAll(v => v.key));
            // The expected text is the record's type name with the count 2 on the next line;
            // carriage returns are removed so Windows line endings still match.
            Assert.Contains(typeof(Inventory).FullName + "\n2\n", output.ToString().Replace("\r", ""));
        }

        [Fact]
        public void SaveInitializeData_FilesTheCacheByKind_SkipsStoredKeys_TellsWhatIsMissing_AndClears()
        {
            // Clearing the defaults' string list first leaves n5 as its only entry after filing,
            // which the single-element assert needs.
            Defaults.stringList.Clear();
            // Coins is already stored in the defaults, so filing skips it and intList[0] keeps 10.
            PersistenceManager.AddPersistenceToCache(new PersInt("Coins", 77));
            foreach (var entry in EveryKind())
                PersistenceManager.AddPersistenceToCache(entry);
            Assert.False(initializeData.IsEverythingStoredIntoSaveInitializeData());

            initializeData.CreatePersistence();
            Assert.Empty(errors.ToString());

            Assert.Equal(10, Defaults.intList[0].value);
            Assert.Equal("n5", Assert.Single(Defaults.stringList).key);
            Assert.Equal("n7", Assert.Single(Defaults.floatListList).key);
            Assert.Equal("n13", Assert.Single(Defaults.int2DArrays).key);
            // Index 1, because index 0 is the Inventory record already in the defaults.
            Assert.Equal("n16", Defaults.customPersList[1].key);
            Assert.True(initializeData.IsEverythingStoredIntoSaveInitializeData());
            // A key the defaults lack makes the check false again.
            PersistenceManager.AddPersistenceToCache(new PersString("Title", ""));
            Assert.False(initializeData.IsEverythingStoredIntoSaveInitializeData());

            // Clearing the data container empties every list of the defaults and also leaves the
            // cache empty.
            initializeData.ClearDataContainer();
            Assert.Empty(Defaults.ReturnAllEntries());
            Assert.True(PersistenceManager.IsCacheEmpty());
        }
    }
}
