using System;
using System.Collections.Generic;
using System.IO;
using DraneVio.Example;
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraneVio.Tests
{
    /// <summary>
    /// Each test gets its own data folder and defaults, starts the save system through the example's scene and
    /// quits at the end, which empties the engine; the static state of the save system is reset too.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly TextWriter standardError = Console.Error;
        protected readonly StringWriter errors = new StringWriter();
        protected readonly string folder = Directory.CreateTempSubdirectory().FullName;
        protected readonly SaveInitializeData initializeData = ScriptableObject.CreateInstance<SaveInitializeData>();

        protected EngineTest()
        {
            Application.persistentDataPath = folder;
            Console.SetError(errors);
            initializeData.dataContainer = new DataContainerGameplay
            {
                intList = { new PersInt("Coins", 10) },
                floatList = { new PersFloat("Quality", 0.6f) },
                boolList = { new PersBool("Music", true) },
                longList = { new PersLong("PlayTime", 5) },
                stringList = { new PersString("Name", "Ann") },
                intListList = { new PersIntList("Scores", new List<int> { 3, 5 }) },
                boolListList = { new PersBoolList("Unlocked", new List<bool> { false }) },
                intFloatListList = { new PersIntFloatList("Speeds", new List<IntFloat> { new IntFloat { i = 1, f = 2.5f } }) },
                customPersList =
                {
                    new CustomPers(typeof(Inventory).FullName, new List<CustomValue>
                    {
                        new CustomValue("Gold") { value = 1, type = typeof(int) },
                        new CustomValue("Items") { type = typeof(PersList<Item>) },
                    }),
                },
            };
        }

        protected DataContainerGameplay Defaults => initializeData.dataContainer;

        protected Scene Build() => Scene.Build(initializeData);

        /// <summary>Builds the scene and runs the first frame, in which the slot loads.</summary>
        protected Scene Start()
        {
            var scene = Build();
            EngineHost.RunFrame();
            return scene;
        }

        protected string SavePath(int slot) => Path.Combine(folder, "Saves", "save_" + slot + ".sav");

        public void Dispose()
        {
            EngineHost.Quit();
            SaveSystemCore.SaveAllowed = false;
            PersistenceManager.PersistenceCache.Clear();
            Console.SetError(standardError);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>A custom record as a game writes one; its key is its type's full name, as PersList finds it.</summary>
    public class Inventory : CustomPers
    {
        public Inventory() : base(typeof(Inventory).FullName) { }

        public int Gold { get => (int)PersistenceManager.GetValue(this); set => PersistenceManager.SetValue(this, value); }

        public PersList<Item> Items { get => (PersList<Item>)PersistenceManager.GetValue<Item>(this); set => PersistenceManager.SetValue(this, value); }
    }

    public class Item : StructPers, IComparable<Item>
    {
        public string name;

        public int CompareTo(Item other) => id.CompareTo(other.id);

        public override bool Equals(object obj) => obj is Item item && item.id == id;

        public override int GetHashCode() => id;
    }
}
