/*
 * Tests custom records whose properties read and write through the persistence manager: int and
 * list values, every PersList operation, survival across a save and reload, and the converter that
 * describes a record's members. Two Inventory instances share one key, so a value set through one
 * is read back through any other. SaveAndReload writes the slot, quits and starts again, so values
 * read after it come from the file.
 */
using System.Collections.Generic;
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

namespace DraneVio.Tests
{
    /// <summary>
    /// Its key is "stats", not a type name, so it matches nothing in the defaults; it is used only
    /// for describing.
    /// </summary>
    public class Stats : CustomPers
    {
        public int level = 3;

        public Stats() : base("stats") { }
    }

    public class CustomRecordTests : EngineTest
    {
        /// <summary>
        /// Saving must be allowed before SaveSlot writes; Start after Quit builds a new scene and
        /// core from the same defaults and folder, and its return value is dropped because tests
        /// re-read through new records.
        /// </summary>
        private void SaveAndReload(SaveSystemCore core)
        {
            SaveSystemCore.SaveAllowed = true;
            core.SaveSlot();
            EngineHost.Quit();
            Start();
        }

        [Fact]
        public void RecordValues_OfSimpleAndOtherTypes_SurviveSaveAndLoad()
        {
            var core = Start().core;
            var inventory = new Inventory();
            inventory.Gold = 12;
            inventory.Items.Add(new Item { id = 2, name = "axe" });

            SaveAndReload(core);

            // After the round trip the boxed value must be an int, which the Gold getter's cast
            // needs.
            object gold = PersistenceManager.GetValue(new Inventory(), "Gold");
            Assert.IsType<int>(gold);
            Assert.Equal(12, gold);
            Assert.Equal("axe", Assert.Single(new Inventory().Items).name);
        }

        [Fact]
        public void PersList_EachOperation_ReadsTheStoredList_AndWritesItBack()
        {
            var core = Start().core;
            // Starts empty because the default Items entry carries no value.
            var items = new Inventory().Items;
            Assert.Empty(items);

            items.Add(new Item { id = 3 });
            items.AddRange(new[] { new Item { id = 1 }, new Item { id = 2 } });
            items.Insert(0, new Item { id = 4 });
            // Add, AddRange and Insert at 0 give 4, 3, 1, 2; FindIndex of id 1 gives 2, IndexOf id
            // 2 gives 3, LastIndexOf id 3 gives 1, and Contains and Remove match by id through
            // Item.Equals.
            Assert.Equal(new[] { 4, 3, 1, 2 }, ids(items.ToArray()));
            Assert.True(items.Contains(new Item { id = 1 }));
            Assert.Equal(2, items.FindIndex(i => i.id == 1));
            Assert.Equal(3, items.IndexOf(new Item { id = 2 }));
            Assert.Equal(1, items.LastIndexOf(new Item { id = 3 }));

            items.Sort();
            // Sort orders by Item.CompareTo on id; reading through a new Inventory shows the
            // sorted list was written back.
            Assert.Equal(new[] { 1, 2, 3, 4 }, ids(new Inventory().Items.ToArray()));
            // Reverse gives 4, 3, 2, 1; RemoveAt(0) leaves 3, 2, 1; removing id 2 leaves 3, 1, and
            // removing an absent id 9 returns false.
            items.Reverse();
            items.RemoveAt(0);
            Assert.True(items.Remove(new Item { id = 2 }));
            Assert.False(items.Remove(new Item { id = 9 }));
            Assert.Equal(new[] { 3, 1 }, ids(items.ToArray()));

            // RemoveId returns a list without id 3, yet the stored list stays 3, 1, so only the
            // returned copy changes.
            var removed = items.RemoveId<Item>(3);
            Assert.Equal(1, Assert.Single(removed).id);
            Assert.Equal(new[] { 3, 1 }, ids(items.ToArray()));

            items.Clear<Item>();
            Assert.Empty(items.ToArray());

            static int[] ids(Item[] list) => System.Array.ConvertAll(list, i => i.id);
        }

        [Fact]
        public void PersList_AfterSaveAndLoad_KeepsElementsWithNullFields()
        {
            var core = Start().core;
            // The saved Item leaves name null, and after the reload Add, Insert and Sort still
            // work around it.
            new Inventory().Items.Add(new Item { id = 3 });

            SaveAndReload(core);
            var items = new Inventory().Items;
            items.Add(new Item { id = 1 });
            items.Insert(0, new Item { id = 2 });
            items.Sort();

            Assert.Equal(new[] { 1, 2, 3 }, System.Array.ConvertAll(items.ToArray(), i => i.id));
        }

        [Fact]
        public void PersConverter_DescribesMembers_CopyAndPersClear()
        {
            var inventory = new Inventory();
            // Rebuilding fills values from the record's properties, keyed Gold and Items.
            PersConverter.RebuildCustomPers(ref inventory);
            Assert.Equal(new[] { "Gold", "Items" }, inventory.values.ConvertAll(v => v.key));

            // Describing a Stats keeps its key "stats" and gives one value, from its only public
            // field, level.
            var described = PersConverter.ConvertToTrueCustomPers(new Stats());
            Assert.Equal("stats", described.key);
            Assert.Equal("level", Assert.Single(described.values).key);

            // The copy keeps its two values after PersClear empties the original.
            var copy = inventory.Copy();
            inventory.PersClear();
            Assert.Empty(inventory.values);
            Assert.Equal(2, copy.values.Count);
        }
    }
}
