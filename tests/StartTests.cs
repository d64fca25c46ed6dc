/*
 * Tests what a core does while it is built and in its first frame. While it is built it copies the
 * defaults into its slot, hands the slot to the initialization extension and builds the panel
 * rows; in the first frame it loads the slot, calls the after-load event and links behaviours'
 * fields to the slot. RecordingExtension and Player are scene objects the core finds.
 */
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

namespace DraneVio.Tests
{
    public class RecordingExtension : PersistenceInitializationExtension
    {
        /// <summary>
        /// Keeps whatever slot the core passes, so the test can compare it with the core's own.
        /// </summary>
        public DataContainer slot;

        public override void InitializeExternal(DataContainer currentSlot) => slot = currentSlot;
    }

    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Coins matches a slot key and gets linked; storageManagerLink shares Quality's key yet
        /// stays its own object, music stays null, and the record ends up sharing the slot record's
        /// values list.
        /// </summary>
        public PersInt coins = new PersInt("Coins", 0);
        public PersFloat storageManagerLink = new PersFloat("Quality", 0);
        public PersBool music;
        public Inventory inventory = new Inventory();
    }

    public class StartTests : EngineTest
    {
        [Fact]
        public void Start_CopiesDefaults_CallsExtension_BuildsRows_LoadsThenLinks()
        {
            var extension = new GameObject("PersistenceInitializationExtension").AddComponent<RecordingExtension>();
            var playerObject = new GameObject("Player");
            // The object is inactive, and the test still expects its fields linked.
            playerObject.SetActive(false);
            var player = playerObject.AddComponent<Player>();
            var scene = Build();
            var core = scene.core;
            bool loaded = false;
            // The listener reads Coins when it is called, so loaded shows both that it ran and
            // that the slot held 10 at that moment.
            core.performAfterSlotLoad.AddListener(() => loaded = core.currentSlot.intList[0].value == 10);

            // Before any frame the extension already has the slot, the slot's entries are copies
            // of the defaults, rows exist, and the after-load event has not run.
            Assert.Same(core.currentSlot, extension.slot);
            Assert.NotSame(Defaults.intList[0], core.currentSlot.intList[0]);
            Assert.Equal(10, core.GetInt("Coins"));
            Assert.True(scene.contentPanel.transform.childCount > 0);
            Assert.False(loaded);

            EngineHost.RunFrame();

            Assert.True(loaded);
            Assert.Same(core.currentSlot.intList[0], player.coins);
            Assert.NotSame(core.currentSlot.floatList[0], player.storageManagerLink);
            Assert.Null(player.music);
            Assert.Same(core.currentSlot.customPersList[0].values, player.inventory.values);
        }

        [Fact]
        public void Start_WithNoCustomRecordInTheDefaults_LoadsTheSlot()
        {
            // With no custom record in the defaults, the first frame still loads the slot.
            Defaults.customPersList.Clear();

            Assert.Equal(10, Start().core.GetInt("Coins"));
        }
    }
}
