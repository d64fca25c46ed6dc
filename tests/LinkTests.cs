/*
 * Tests that linking swaps a caller's references for the current slot's own entries, so later
 * changes through those references reach the slot, while references whose key the slot lacks are
 * left as they were.
 */
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

namespace DraneVio.Tests
{
    public class LinkTests : EngineTest
    {
        [Fact]
        public void RegisterPers_PointsAReferenceAtTheSlotEntry_OrKeepsItWhenTheKeyIsMissing()
        {
            var core = Start().core;
            var coins = new PersInt("Coins", 0);
            // A null value is fine here because the whole reference is replaced by the slot's
            // Scores entry.
            var scores = new PersIntList("Scores", null);
            var missing = new PersInt("x", 0);
            // Afterwards this variable holds the slot's own record, which the last assert checks.
            CustomPers record = new Inventory();

            core.RegisterPers(ref coins);
            PersistenceManager.RegisterPers(ref scores);
            core.RegisterPers(ref missing);
            PersistenceManager.RegisterPers(ref record);

            Assert.Same(core.currentSlot.intList[0], coins);
            Assert.Same(core.currentSlot.intListList[0], scores);
            Assert.Equal("x", missing.key);
            Assert.Same(core.currentSlot.customPersList[0], record);
        }

        [Fact]
        public void RegPers_PutsTheSlotEntriesIntoTheCacheAndTheBehavioursFields()
        {
            var core = Start().core;
            var player = new GameObject("Player").AddComponent<Player>();
            var missing = new PersInt("x", 0);
            PersistenceManager.AddPersistenceToCache(player.coins);
            PersistenceManager.AddPersistenceToCache(new BotInstanceData("Coins"));
            PersistenceManager.AddPersistenceToCache(player.inventory);
            PersistenceManager.AddPersistenceToCache(missing);

            // The Player's fields become the slot's entries; the asserts expect the cache to then
            // hold the slot's Coins, the slot's record and x, with the bot record gone, and the
            // inventory field still typed Inventory.
            PersistenceManager.RegPers(player);

            Assert.Same(core.currentSlot.intList[0], player.coins);
            Assert.IsType<Inventory>(player.inventory);
            Assert.Equal(new Pers[] { player.coins, core.currentSlot.customPersList[0], missing }, PersistenceManager.PersistenceCache);
            Assert.Empty(errors.ToString());
        }
    }
}
