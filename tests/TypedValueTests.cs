/*
 * Checks that typed save values written and read through a started core and through
 * PersistenceManager statics share one current slot. It also checks that missing keys return
 * defaults, add no entries and log errors naming their kind.
 */
using DraneVio.SaveSystem;
using Xunit;

namespace DraneVio.Tests
{
    public class TypedValueTests : EngineTest
    {
        [Fact]
        public void TypedValues_ThroughCoreAndManagerStatics()
        {
            var core = Start().core;

            core.SetInt("Coins", 3);
            core.AddToInt("Coins", 2);
            // The static call updates the same entry the core set, so 3 + 2 + 1 gives the 6
            // asserted below.
            PersistenceManager.AddToInt("Coins", 1);
            core.SetFloat("Quality", 0.25f);
            core.AddToFloat("Quality", 0.5f);
            PersistenceManager.SetBool("Music", false);
            core.SetLong("PlayTime", 1L << 40);
            PersistenceManager.SetString("Name", "Bo");

            Assert.Equal(6, PersistenceManager.GetInt("Coins"));
            Assert.Equal(0.75f, PersistenceManager.GetFloat("Quality"));
            Assert.False(core.GetBool("Music"));
            Assert.Equal(1L << 40, PersistenceManager.GetLong("PlayTime"));
            Assert.Equal("Bo", core.GetString("Name"));
            // Assert.Same checks reference identity: the static accessor returns the core's own
            // slot object.
            Assert.Same(core.currentSlot, PersistenceManager.GetEntireCurrentSlotDataContainer());
            Assert.Same(core.currentSlot, core.GetCurrentSlot());
            Assert.True(core.GetEncryption());
            Assert.Empty(errors.ToString());
        }

        [Fact]
        public void MissingKeys_GiveTheDefault_CreateNothing_AndLogTheirKind()
        {
            var core = Start().core;
            int entries = core.currentSlot.ReturnAllEntries().Count;

            Assert.Equal(0, core.GetInt("x"));
            Assert.Equal(0f, PersistenceManager.GetFloat("x"));
            Assert.False(core.GetBool("x"));
            Assert.Equal(0L, PersistenceManager.GetLong("x"));
            Assert.Equal("", core.GetString("x"));
            // On missing keys, AddToFloat and SetString log a "No such" error instead of creating
            // entries, which the count check confirms.
            core.AddToFloat("x", 1);
            PersistenceManager.SetString("x", "y");

            Assert.Equal(entries, core.currentSlot.ReturnAllEntries().Count);
            string log = errors.ToString();
            foreach (var kind in new[] { "int", "float", "bool", "long", "string" })
                Assert.Contains("No such " + kind + " entry in save: x", log);
            // Split yields one more piece than matches, so this expects two float errors: from
            // GetFloat and from AddToFloat.
            Assert.Equal(2, log.Split("No such float entry").Length - 1);
        }
    }
}
