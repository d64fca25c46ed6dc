using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraneVio.SaveSystem
{
    /// <summary>
    /// One save slot's entries, a list per kind. It round-trips through Json.NET, which is how slots are copied,
    /// saved and loaded.
    /// </summary>
    [Serializable]
    public class DataContainer
    {
        public List<PersInt> intList = new List<PersInt>();
        public List<PersFloat> floatList = new List<PersFloat>();
        public List<PersBool> boolList = new List<PersBool>();
        public List<PersLong> longList = new List<PersLong>();
        public List<PersString> stringList = new List<PersString>();
        public List<PersIntList> intListList = new List<PersIntList>();
        public List<PersFloatList> floatListList = new List<PersFloatList>();
        public List<PersBoolList> boolListList = new List<PersBoolList>();
        public List<PersStringList> stringListList = new List<PersStringList>();
        public List<PersIntStringList> intStringListList = new List<PersIntStringList>();
        public List<PersIntFloatList> intFloatListList = new List<PersIntFloatList>();
        public List<PersStringStringList> stringStringListList = new List<PersStringStringList>();
        public List<PersInt2DArray> int2DArrays = new List<PersInt2DArray>();
        public List<PersString2DArray> string2DArrays = new List<PersString2DArray>();
        public List<PersBool2DArray> bool2DArrays = new List<PersBool2DArray>();
        public List<CustomPers> customPersList = new List<CustomPers>();

        private static readonly JsonSerializerSettings replaceValues = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        /// <summary>
        /// Every entry's value goes back to its type's default; the entries and their keys stay.
        /// </summary>
        public virtual void WipeSave()
        {
            intList.ForEach(p => p.value = default);
            floatList.ForEach(p => p.value = default);
            boolList.ForEach(p => p.value = default);
            longList.ForEach(p => p.value = default);
            stringList.ForEach(p => p.value = default);
            intListList.ForEach(p => p.value = default);
            floatListList.ForEach(p => p.value = default);
            boolListList.ForEach(p => p.value = default);
            stringListList.ForEach(p => p.value = default);
            intStringListList.ForEach(p => p.value = default);
            intFloatListList.ForEach(p => p.value = default);
            stringStringListList.ForEach(p => p.value = default);
            int2DArrays.ForEach(p => p.value = default);
            string2DArrays.ForEach(p => p.value = default);
            bool2DArrays.ForEach(p => p.value = default);
            customPersList.ForEach(p => p.PersClear());
        }

        public virtual List<Pers> ReturnAllEntries()
        {
            List<Pers> all = new List<Pers>();
            all.AddRange(intList);
            all.AddRange(floatList);
            all.AddRange(boolList);
            all.AddRange(longList);
            all.AddRange(stringList);
            all.AddRange(intListList);
            all.AddRange(floatListList);
            all.AddRange(boolListList);
            all.AddRange(stringListList);
            all.AddRange(intStringListList);
            all.AddRange(intFloatListList);
            all.AddRange(stringStringListList);
            all.AddRange(int2DArrays);
            all.AddRange(string2DArrays);
            all.AddRange(bool2DArrays);
            all.AddRange(customPersList);
            return all;
        }

        /// <summary>
        /// Each incoming entry's value goes into this slot's entry of the same kind and key, in place, so whoever
        /// holds that entry sees it; an entry with a new key is added. Values are copied, never shared.
        /// </summary>
        public void Resolve(DataContainer incoming)
        {
            Resolve(intList, incoming.intList);
            Resolve(floatList, incoming.floatList);
            Resolve(boolList, incoming.boolList);
            Resolve(longList, incoming.longList);
            Resolve(stringList, incoming.stringList);
            Resolve(intListList, incoming.intListList);
            Resolve(floatListList, incoming.floatListList);
            Resolve(boolListList, incoming.boolListList);
            Resolve(stringListList, incoming.stringListList);
            Resolve(intStringListList, incoming.intStringListList);
            Resolve(intFloatListList, incoming.intFloatListList);
            Resolve(stringStringListList, incoming.stringStringListList);
            Resolve(int2DArrays, incoming.int2DArrays);
            Resolve(string2DArrays, incoming.string2DArrays);
            Resolve(bool2DArrays, incoming.bool2DArrays);

            // A record keeps its list of values, which linked components hold; its values are resolved by name.
            foreach (CustomPers record in incoming.customPersList)
            {
                CustomPers target = customPersList.Find(p => p.key == record.key);
                if (target == null)
                {
                    target = new CustomPers(record.key, new List<CustomValue>());
                    customPersList.Add(target);
                }
                Resolve(target.values, record.values);
            }
        }

        /// <summary>
        /// Copies through Json.NET, so no list, array or element is shared with incoming.
        /// </summary>
        private static void Resolve<T>(List<T> entries, List<T> incoming) where T : Pers
        {
            foreach (T entry in incoming)
            {
                string json = JsonConvert.SerializeObject(entry);
                T target = entries.Find(p => p.key == entry.key);
                if (target != null)
                    JsonConvert.PopulateObject(json, target, replaceValues);
                else
                    entries.Add(JsonConvert.DeserializeObject<T>(json));
            }
        }
    }
}
