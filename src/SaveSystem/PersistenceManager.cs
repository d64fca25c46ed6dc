/*
 * Gives the rest of the game static access to the save slot that is currently active on the
 * SaveSystemCore singleton. Typed getters and setters look up entries by exact key in that slot's
 * per-type lists. When a key is missing they log an error and return a default or leave the slot
 * unchanged. Custom records keep named values together with their recorded runtime types. The
 * GetValue overloads rebuild those values by converting simple types or by round-tripping through
 * JSON. A shared static cache holds one Pers per key, and the creation and registration calls ask
 * the core to swap caller instances for the stored ones.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.CompilerServices;
using Medicine;
using System.Collections;

namespace DraneVio.SaveSystem
{
    public class PersistenceManager
    {
        /// <summary>
        /// Each access resolves the single SaveSystemCore instance, so every method below works on
        /// whichever slot is current at the moment of the call, not at class load.
        /// </summary>
        [Inject.Single]
        private static SaveSystemCore saveSystemCore => Medicine.RuntimeHelpers.Singleton<SaveSystemCore>.GetInstance();
        /// <summary>
        /// Process-wide list shared by all callers and keyed by Pers.key. The add methods in this
        /// class only append a key that is not already present, so the first object registered for
        /// a key stays.
        /// </summary>
        public static List<Pers> PersistenceCache = new List<Pers>();


        public static DataContainer GetEntireCurrentSlotDataContainer()
        {
            return saveSystemCore.currentSlot;
        }

        #region Unsafe set and get methods
        /// <summary>
        /// All typed getters match keys with an ordinal, case-sensitive comparison and take the
        /// first match. A missing key logs an error and returns the type's default (0, false, 0f or
        /// an empty string) rather than throwing, so callers cannot tell a missing entry from a
        /// stored default.
        /// </summary>
        public static int GetInt(string name)
        {
            var persInt = saveSystemCore.currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persInt != null)
            {
                return persInt.value;
            }

            Debug.LogError("No such int entry in save: " + name);
            return 0;
        }

        public static bool GetBool(string name)
        {
            var persBool = saveSystemCore.currentSlot.boolList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persBool != null)
            {
                return persBool.value;
            }

            Debug.LogError("No such bool entry in save: " + name);
            return false;
        }

        public static float GetFloat(string name)
        {
            var persFloat = saveSystemCore.currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persFloat != null)
            {
                return persFloat.value;
            }

            Debug.LogError("No such float entry in save: " + name);
            return 0f;
        }

        public static long GetLong(string name)
        {
            var persLong = saveSystemCore.currentSlot.longList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persLong != null)
            {
                return persLong.value;
            }

            Debug.LogError("No such long entry in save: " + name);
            return 0;
        }

        public static string GetString(string name)
        {
            var persString = saveSystemCore.currentSlot.stringList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persString != null)
            {
                return persString.value;
            }

            Debug.LogError("No such string entry in save: " + name);
            return "";
        }

        /// <summary>
        /// Adds to the stored value in place. It never creates an entry, so a missing key only
        /// produces a log message.
        /// </summary>
        public static void AddToInt(string name, int value)
        {
            var persInt = saveSystemCore.currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persInt != null)
            {
                persInt.value += value;
                return;
            }

            Debug.LogError("No such int entry in save: " + name);
        }

        public static void AddToFloat(string name, float value)
        {
            var persFloat = saveSystemCore.currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persFloat != null)
            {
                persFloat.value += value;
                return;
            }

            Debug.LogError("No such float entry in save: " + name);
        }

        /// <summary>
        /// The setters overwrite existing entries only. A key must already exist in the slot's list
        /// for the value to be stored; otherwise the call just logs.
        /// </summary>
        public static void SetInt(string name, int value)
        {
            var persInt = saveSystemCore.currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persInt != null)
            {
                persInt.value = value;
                return;
            }

            Debug.LogError("No such int entry in save: " + name);
        }

        public static void SetFloat(string name, float value)
        {
            var persFloat = saveSystemCore.currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persFloat != null)
            {
                persFloat.value = value;
                return;
            }

            Debug.LogError("No such float entry in save: " + name);
        }

        public static void SetBool(string name, bool value)
        {
            var persBool = saveSystemCore.currentSlot.boolList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persBool != null)
            {
                persBool.value = value;
                return;
            }

            Debug.LogError("No such bool entry in save: " + name);
        }

        public static void SetLong(string name, long value)
        {
            var persLong = saveSystemCore.currentSlot.longList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persLong != null)
            {
                persLong.value = value;
                return;
            }

            Debug.LogError("No such long entry in save: " + name);
        }

        public static void SetString(string name, string value)
        {
            var persString = saveSystemCore.currentSlot.stringList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
            if (persString != null)
            {
                persString.value = value;
                return;
            }

            Debug.LogError("No such string entry in save: " + name);
        }
        #endregion
        #region Persistence Cache Handling

        /// <summary>
        /// Deduplicates on key with ==, so a second object with the same key is silently dropped
        /// and the cached one keeps being used.
        /// </summary>
        public static void AddPersistenceToCache<T>(T pers) where T : Pers
        {

            var name = pers.key;
            if (PersistenceCache.FindIndex(p => p.key == name) == -1)
                PersistenceCache.Add(pers);
        }

        public static bool IsCacheEmpty()
        {
            if (PersistenceCache.Count == 0)
                return true;
            else return false;
        }
        #endregion

        #region Custom Persistence Set and Get Methods

        /// <summary>
        /// When valueName is omitted, the compiler fills it with the calling member's name, so a
        /// call from a property named Health writes the value stored under "Health". pers must be a
        /// CustomPers, and value must be non-null because its GetType() is recorded as the type
        /// that GetValue later rebuilds from.
        /// </summary>
        public static void SetValue<T>(T pers, object value, [CallerMemberName] string valueName = "") where T : class
        {
            var persIndex = saveSystemCore.currentSlot.customPersList.FindIndex(customPers => string.CompareOrdinal((pers as CustomPers).key, customPers.key) == 0);
            var customValueIndex = saveSystemCore.currentSlot.customPersList[persIndex].values.FindIndex(customValue => string.Equals(valueName, customValue.key));
            if (customValueIndex == -1)
            {
                Debug.Log("Something went wrong, most probably you need to define the type of the  custom pers file in SaveInitializeData");
                return;
            }
            saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].value = value;
            saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].type = value.GetType();
        }

        /// <summary>
        /// Locates the record by pers.key and the value by valueName, which also defaults to the
        /// caller's name. Recorded primitive and string types go through Convert.ChangeType; for
        /// example, a stored 5L whose recorded type is int comes back as int 5. Every other
        /// recorded type is returned as a new PersList&lt;T&gt; filled from JSON.
        /// </summary>
        public static object GetValue<T>(CustomPers pers, [CallerMemberName]string valueName = "") where T : class
        {
            var persIndex = saveSystemCore.currentSlot.customPersList.FindIndex(customPers => string.CompareOrdinal(pers.key, customPers.key) == 0);
            var customValueIndex = saveSystemCore.currentSlot.customPersList[persIndex].values.FindIndex(customValue => string.Equals(valueName, customValue.key));
            if (customValueIndex == -1)
            {
                Debug.Log("Something went wrong, most probably you need to define the type of the custom pers file in SaveInitializeData");
                return null;
            }
            var typeOfDefaultValue = saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].type;
            if (typeOfDefaultValue == null)
                return null;
            if (typeOfDefaultValue == typeof(int) || typeOfDefaultValue == typeof(bool) ||
                typeOfDefaultValue == typeof(float) || typeOfDefaultValue == typeof(long) ||
                typeOfDefaultValue == typeof(string))
                return Convert.ChangeType(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].value, typeOfDefaultValue);
            else
            {
                // Serializing the stored object and then populating a fresh PersList<T> copies the
                // data into the expected generic shape, whatever concrete object the slot
                // currently holds.
                var entity = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].value);

                object generic = Activator.CreateInstance(typeof(PersList<T>));
                // If the JSON text is empty or a stored null, population is skipped.
                // The caller then gets an empty list that carries only Name and Parent.
                if (string.IsNullOrEmpty(entity) || entity == "null")
                {
                    (generic as PersList<T>).Name = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].key).Trim('"');
                    (generic as PersList<T>).Parent = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].key).Trim('"');
                    return generic;
                }
                JsonConvert.PopulateObject(entity, generic);
                (generic as PersList<T>).Name = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].key).Trim('"');
                (generic as PersList<T>).Parent = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].key).Trim('"');
                return generic;
            }
        }

		/// <summary>
		/// Works like the generic overload, but it builds the result from the recorded type itself
		/// and picks one of three branches: simple conversion, PersList, or any other type.
		/// </summary>
		public static object GetValue(CustomPers pers, [CallerMemberName]string valueName = "")
		{
			var persIndex = saveSystemCore.currentSlot.customPersList.FindIndex(customPers => string.CompareOrdinal(pers.key, customPers.key) == 0);
			var customValueIndex = saveSystemCore.currentSlot.customPersList[persIndex].values.FindIndex(customValue => string.CompareOrdinal(valueName, customValue.key) == 0);
			var typeOfDefaultValue = saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].type;
			if (typeOfDefaultValue == null)
				return null;
			if (typeOfDefaultValue == typeof(int) || typeOfDefaultValue == typeof(bool) ||
				typeOfDefaultValue == typeof(float) || typeOfDefaultValue == typeof(long) ||
				typeOfDefaultValue == typeof(string))
			{
				Debug.Log("GetValue type simple");
				return Convert.ChangeType(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].value, typeOfDefaultValue);
			}
			else if (typeOfDefaultValue.ToString().Contains("PersList"))
			{
				Debug.Log("GetValue type PersList<T>");
				string entity = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].value);

				object generic = Activator.CreateInstance(typeOfDefaultValue);
				Debug.Log(generic.GetType());
				JsonConvert.PopulateObject(entity, generic);
				Debug.Log(JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].key).Trim('"'));
				Debug.Log(JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].key).Trim('"'));
				((dynamic)generic).Name = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].key).Trim('"');
				((dynamic)generic).Parent = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].key).Trim('"');
				return generic;
			}
			else
			{
				Debug.Log("GetValue type unknown");
				var entity = JsonConvert.SerializeObject(saveSystemCore.currentSlot.customPersList[persIndex].values[customValueIndex].value);

				object o = Activator.CreateInstance(typeOfDefaultValue);
				JsonConvert.PopulateObject(entity, o);
				return o;
			}


        }
        #endregion

        private static bool ChceckIfObjectIsListType(object o)
        {
            if (o == null)
                return false;
            return o is IList &&
                   o.GetType().IsGenericType &&
                   o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(PersList<>));
        }

        private static Type ConvertStringToType(string inputString)
        {
            return Activator.CreateInstance(Type.GetType(inputString)) as Type;
        }

        /// <summary>
        /// Converts value to type by checking cases in order: null, same type, enum, generic
        /// wrapper, Guid, Version, non-convertible, and finally Convert.ChangeType. A non-interface
        /// generic target converts the value to its first type argument and passes that to the
        /// constructor. For example, "3" to int? converts "3" to 3 first. Enums parse strings by
        /// member name and map numbers with Enum.ToObject.
        /// </summary>
        public static object ChangeType(object value, Type type)
        {
            if (value == null && type.IsGenericType) return Activator.CreateInstance(type);
            if (value == null) return null;
            if (type == value.GetType()) return value;
            if (type.IsEnum)
            {
                if (value is string)
                    return Enum.Parse(type, value as string);
                else
                    return Enum.ToObject(type, value);
            }
            if (!type.IsInterface && type.IsGenericType)
            {
                Type innerType = type.GetGenericArguments()[0];
                object innerValue = ChangeType(value, innerType);
                return Activator.CreateInstance(type, new object[] { innerValue });
            }
            if (value is string && type == typeof(Guid))
                return new Guid(value as string);
            if (value is string && type == typeof(Version))
                return new Version(value as string);
            // Values that do not implement IConvertible are returned unchanged, not converted, so
            // the result may not be of type.
            if (!(value is IConvertible))
                return value;
            return Convert.ChangeType(value, type);
        }


        #region CreatePersistence handling

        /// <summary>
        /// Only the first object for a key is cached. CustomPers objects pass by ref through
        /// PersConverter.RebuildCustomPers first, so the cached object is whatever that call leaves
        /// in pers.
        /// </summary>
        public static void CreatePersistence<T>(T pers) where T : Pers
        {
            if (PersistenceCache.FindIndex(p => p.key == pers.key) == -1)
            {
                if (pers is CustomPers)
                {
                    PersConverter.RebuildCustomPers(ref pers);
                    PersistenceCache.Add(pers);
                }
                else
                {
                    PersistenceCache.Add(pers); 
                }
            }
        }
        #endregion 

        /// <summary>
        /// Passing by ref lets the core replace the caller's instance during creation.
        /// </summary>
        public static void CreatePers<T>(ref T pers) where T : Pers
        {
            Debug.Log("creating " + pers.key + " " + pers.GetType().ToString());
            saveSystemCore.CreatePers<T>(ref pers);
        }

        /// <summary>
        /// The core may replace sourcePers with the instance already stored in the slot. If it
        /// comes back null, the caller keeps its original object. Otherwise the caller's reference
        /// is swapped, and the cast to T throws if the stored object is not a T.
        /// </summary>
        public static void RegisterPers<T>(ref T pers) where T : Pers
        {
            Debug.Log("registering " + pers.key + " " + pers.GetType().ToString());
            Pers sourcePers = pers;
            saveSystemCore.ReplaceWithSourcePersInDataContainer<Pers>(ref sourcePers);
            if (sourcePers != null)
                pers = (T)sourcePers;
        }
		/// <summary>
		/// Passes every cached Pers through the core's replacement step, in cache order. The slot's
		/// entry takes the cached one's place in the cache and in the fields of mono that hold it,
		/// where the field's type takes it; a key missing from the slot keeps the cached one.
		/// </summary>
		public static void RegPers(MonoBehaviour mono)
		{
            Type type = mono.GetType();
			FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < PersistenceCache.Count; i++)
			{
				Pers pers = PersistenceCache[i];
				saveSystemCore.ReplaceWithSourcePersInDataContainer<Pers>(ref pers);
				if (pers == null)
					continue;
				foreach (FieldInfo field in fields)
					if (field.GetValue(mono) == PersistenceCache[i] && field.FieldType.IsInstanceOfType(pers))
						field.SetValue(mono, pers);
				PersistenceCache[i] = pers;
			}
		}
	}
}
