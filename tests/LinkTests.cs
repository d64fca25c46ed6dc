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
            var scores = new PersIntList("Scores", null);
            var missing = new PersInt("x", 0);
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
        public void RegPers_PassesTheCacheThroughTheSameStep()
        {
            var core = Start().core;
            var coins = new PersInt("Coins", 0);
            PersistenceManager.AddPersistenceToCache(coins);
            PersistenceManager.AddPersistenceToCache(new BotInstanceData("Coins"));

            PersistenceManager.RegPers(core);

            Assert.Same(coins, Assert.Single(PersistenceManager.PersistenceCache));
            Assert.Empty(errors.ToString());
        }
    }
}
