/*
 * Keeps a ScriptableObject asset in step with the runtime persistence cache. CreatePersistence
 * walks PersistenceManager.PersistenceCache and files each entry into the typed list of
 * dataContainer that matches its runtime type. IsEverythingStoredIntoSaveInitializeData walks the
 * same cache and reports whether each entry of a listed type already has a same-key match in its
 * list. ClearDataContainer empties all sixteen lists and the cache itself. Both walks use the same
 * lists and the same key test, so running the check right after CreatePersistence on an unchanged
 * cache returns true.
 */
using DraneVio.Utils;
using Medicine;
using UnityEngine;

namespace DraneVio.SaveSystem
{
	/// <summary>
	/// Adds an entry to the Unity editor's Create asset menu so instances of this asset can be made
	/// from the project window.
	/// </summary>
	[CreateAssetMenu(fileName = "SaveInitializeData", menuName = "DraneVio/SaveInitializeData", order = 1)]
	public class SaveInitializeData : ScriptableObject
	{
		/// <summary>
		/// Holds one list per persistence type. Every method here dereferences it without a null
		/// check, so it must be assigned in the asset before any of them runs.
		/// </summary>
		public DataContainerGameplay dataContainer;

		//Creates a list of persistences in game to the asset
		public void CreatePersistence()
		{
			var errorFound = false;
			foreach (var pers in PersistenceManager.PersistenceCache)
			{
				// The key is copied into a local so each FindIndex lambda below compares list
				// entries against this one entry's key.
				var key = pers.key;
				// Type patterns are tried top to bottom and the first match wins. If one of these
				// types derives from another, entries of that type land in the earlier-listed
				// type's list.
				switch (pers)
				{
					case PersInt persInt:
						// Deduplication is by key within this one list only, and an existing entry
						// is kept rather than replaced. For example, if intList already holds a
						// PersInt keyed "gold", a cached PersInt "gold" is skipped with no log. A
						// PersFloat "gold" would still be added to floatList.
						if (dataContainer.intList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.intList.Add(persInt);
						Debug.Log(key + " int succesfully added ");
						break;
					case PersFloat persFloat:
						if (dataContainer.floatList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.floatList.Add(persFloat);
						Debug.Log(key + " float succesfully added ");
						break;
					case PersBool persBool:
						if (dataContainer.boolList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.boolList.Add(persBool);
						Debug.Log(key + " bool succesfully added ");
						break;
					case PersLong persLong:
						if (dataContainer.longList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.longList.Add(persLong);
						Debug.Log(key + " long succesfully added ");
						break;
					case PersString persString:
						if (dataContainer.stringList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.stringList.Add(persString);
						Debug.Log(key + " string succesfully added ");
						break;
					case PersIntList persIntList:
						if (dataContainer.intListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.intListList.Add(persIntList);
						Debug.Log(key + " int list succesfully added ");
						break;
					case PersFloatList persFloatList:
						if (dataContainer.floatListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.floatListList.Add(persFloatList);
						Debug.Log(key + " float list succesfully added ");
						break;
					case PersStringList persStringList:
						if (dataContainer.stringListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.stringListList.Add(persStringList);
						Debug.Log(key + " string list succesfully added ");
						break;
					case PersBoolList persBoolList:
						if (dataContainer.boolListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.boolListList.Add(persBoolList);
						Debug.Log(key + " bool list succesfully added ");
						break;
					case PersIntStringList persIntStringList:
						if (dataContainer.intStringListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.intStringListList.Add(persIntStringList);
						Debug.Log(key + " int string dict list succesfully added ");
						break;
					case PersIntFloatList persIntFloatList:
						if (dataContainer.intFloatListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.intFloatListList.Add(persIntFloatList);
						Debug.Log(key + " int float dict list succesfully added ");
						break;
					case PersStringStringList persStringStringList:
						if (dataContainer.stringStringListList.FindIndex(p => p.key == key) != -1) break;
						dataContainer.stringStringListList.Add(persStringStringList);
						Debug.Log(key + " string string dict list succesfully added ");
						break;
					case PersInt2DArray persInt2DArray:
						if (dataContainer.int2DArrays.FindIndex(p => p.key == key) != -1) break;
						dataContainer.int2DArrays.Add(persInt2DArray);
						Debug.Log(key + " int 2D array succesfully added ");
						break;
					case PersString2DArray persString2DArray:
						if (dataContainer.string2DArrays.FindIndex(p => p.key == key) != -1) break;
						dataContainer.string2DArrays.Add(persString2DArray);
						Debug.Log(key + " string 2D array succesfully added ");
						break;
					case PersBool2DArray persBool2DArray:
						if (dataContainer.bool2DArrays.FindIndex(p => p.key == key) != -1) break;
						dataContainer.bool2DArrays.Add(persBool2DArray);
						Debug.Log(key + " bool 2D array succesfully added ");
						break;
					case CustomPers customPers:
						if (dataContainer.customPersList.FindIndex(p => p.key == key) != -1)
							break;
						dataContainer.customPersList.Add(customPers);
						Debug.Log(key + " custom pers succesfully added ");
						break;
					// An entry whose type matches none of the cases is logged as an error and left
					// out of every list.
					default:
						Debug.LogError("That Pers " + key + " should not be created");
						errorFound = true;
						break;
				}
			}
		}

		//Assures that all current persistences are stored in the asset
		public bool IsEverythingStoredIntoSaveInitializeData()
		{
			// Starts true and only ever flips to false, so an empty cache reports true.
			var everythingIsStored = true;
			foreach (var pers in PersistenceManager.PersistenceCache)
			{
				var key = pers.key;
				switch (pers)
				{
					case PersInt _:
						if (dataContainer.intList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersFloat _:
						if (dataContainer.floatList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersBool _:
						if (dataContainer.boolList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersLong _:
						if (dataContainer.longList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersString _:
						if (dataContainer.stringList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersIntList _:
						if (dataContainer.intListList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersFloatList _:
						if (dataContainer.floatListList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersStringList _:
						if (dataContainer.stringListList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersBoolList _:
						if (dataContainer.boolListList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersIntStringList _:
						// Finds a match when the keys are equal by ordinal comparison, which is
						// the same result the == tests in the other cases give for strings.
						if (dataContainer.intStringListList.FindIndex(p => string.CompareOrdinal(p.key, key) == 0) != -1)
							break;
						everythingIsStored = false;
						break;
					case PersIntFloatList _:
						if (dataContainer.intFloatListList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersStringStringList _:
						if (dataContainer.stringStringListList.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersInt2DArray _:
						if (dataContainer.int2DArrays.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersString2DArray _:
						if (dataContainer.string2DArrays.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case PersBool2DArray _:
						if (dataContainer.bool2DArrays.FindIndex(p => p.key == key) != -1) break;
						everythingIsStored = false;
						break;
					case CustomPers _:
						if (dataContainer.customPersList.FindIndex(p => p.key == key) != -1)
							break;
						everythingIsStored = false;
						break;
					// An unlisted type is logged, but it does not set the result to false. Such
					// entries therefore never make the check fail, matching CreatePersistence,
					// which never stores them.
					default:
						Debug.LogError(" Pers " + key + " error");
						break;
				}
			}

			// Returns false as soon as any entry of a listed type had no same-key match. The loop
			// still visits the rest, so each unlisted type is logged.
			return everythingIsStored;
		}

		/// <summary>
		/// Sets all the containers to empty and clears the persistence cache.
		/// </summary>
		public void ClearDataContainer()
		{
			// Clears all sixteen typed lists, covering the same set that both switch statements
			// fill and check.
			dataContainer.intList.Clear();
			dataContainer.floatList.Clear();
			dataContainer.boolList.Clear();
			dataContainer.longList.Clear();
			dataContainer.stringList.Clear();
			dataContainer.intListList.Clear();
			dataContainer.floatListList.Clear();
			dataContainer.stringListList.Clear();
			dataContainer.boolListList.Clear();
			dataContainer.intStringListList.Clear();
			dataContainer.intFloatListList.Clear();
			dataContainer.stringStringListList.Clear();
			dataContainer.int2DArrays.Clear();
			dataContainer.string2DArrays.Clear();
			dataContainer.bool2DArrays.Clear();
			dataContainer.customPersList.Clear();
			// The cache is emptied too. After this call the check method returns true trivially,
			// and CreatePersistence adds nothing until the cache is filled again.
			PersistenceManager.PersistenceCache.Clear();
		}
	}
}
