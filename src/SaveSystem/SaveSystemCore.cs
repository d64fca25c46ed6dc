/*
 * Holds the active save slot for a Unity scene and links components' persistent fields to its
 * entries. Awake builds currentSlot from the template in initializeData. Start loads the file for
 * the slot index stored in PlayerPrefs, resolves the template defaults and then the loaded data
 * into currentSlot, and then uses reflection over every MonoBehaviour, inactive ones included, to
 * point each Pers-typed field at the slot entry with the same key. After linking, game code and
 * components share those entry objects, so the typed getters and setters and the component fields
 * read and write the same values. SaveSlot writes currentSlot back to disk, gated by the static
 * SaveAllowed flag, and also runs on application quit.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Medicine;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace DraneVio.SaveSystem
{
	[Register.Single]
	[DefaultExecutionOrder(-1)]
	public class SaveSystemCore : MonoBehaviour
	{
		public static string NOTIFICATION_KEY = "Notification";
		public static string LANGUAGE_KEY = "Language";

		/// <summary>
		/// This is the PlayerPrefs key holding the zero-based index of the active slot, which
		/// GetPath() reads. A missing preference counts as slot 0.
		/// </summary>
		public static string SAVE_SLOT_KEY = "SaveSlot";
        /// <summary>
        /// This static gate is checked by SaveSlot. It starts false, so every save, including the
        /// one on quit, only logs and returns until other code sets it to true.
        /// </summary>
        public static bool SaveAllowed = false;

		/// <summary>
		/// InitializeSave passes every entry of the new slot to this screen twice. It must
		/// therefore be assigned before Awake, or InitializeSave throws.
		/// </summary>
		public DiagnosticsScreen diagnosticsScreen;       
		/// <summary>
		/// This flag is handed to both SaveSystemUtils.SaveSlot and SaveSystemUtils.LoadSlot, and
		/// GetEncryption returns it.
		/// </summary>
		[HideInInspector] public bool rijndaelEnabled = true;

		/// <summary>
		/// This is the subfolder under Application.persistentDataPath that holds slot files.
		/// GetPath creates it whenever it is missing.
		/// </summary>
		[HideInInspector] public string savedInFolder = "Saves";

		[HideInInspector] public string tagOfObjectsWithPersistence = "SaveSystem";

		[SerializeField] public DataContainerGameplay
			currentSlot; // as "usersaveslot" - but in this state, the "slot" should be a black "save data" template

		/// <summary>
		/// InitializeSave overwrites this only when a GameObject with the exact name
		/// PersistenceInitializationExtension exists and carries the component. Otherwise the
		/// serialized value stays.
		/// </summary>
		[SerializeField] private PersistenceInitializationExtension persistenceInitializationExtension;

		/// <summary>
		/// Registration follows the enabled state: enabling registers this instance with the
		/// singleton helper, and OnDisable removes it again.
		/// </summary>
		private void OnEnable()
		{
			RuntimeHelpers.Singleton<SaveSystemCore>.RegisterInstance(this);
		}

		private void OnDisable()
		{
			RuntimeHelpers.Singleton<SaveSystemCore>.UnregisterInstance(this);
		}

		/// <summary>
		/// Its dataContainer is the template used for every reset, default resolve and copy in this
		/// class. CreatePers and CreatePersistance add new keys to it, not to currentSlot.
		/// </summary>
		public SaveInitializeData initializeData;

		private void Awake()
		{
            InitializeSave();
		}

		/// <summary>
		/// Start runs after Awake has built currentSlot. Loading comes before RegisterPersistence,
		/// so components are linked to entries that already hold the merged default and loaded
		/// data.
		/// </summary>
		private void Start()
		{
			LoadCurrentSlot();
			Debug.Log("DraneVioChef - Start");
			RegisterPersistence();
		}

		/// <summary>
		/// This returns the same flag that SaveSlot and LoadCurrentSlot pass on to SaveSystemUtils.
		/// </summary>
		public bool GetEncryption()
		{
			return rijndaelEnabled;
		}

		public DataContainerGameplay GetCurrentSlot()
		{
			return currentSlot;
		}


		/// <summary>
		/// This replaces currentSlot, runs the optional extension on the new slot, and fills the
		/// diagnostics screen. It does not relink components, so after a call outside Awake,
		/// RegisterPersistence must run again.
		/// </summary>
		public void InitializeSave()
		{
			Debug.Log("Initializing Save");
			// currentSlot becomes whatever object CopyGameplayAndBase returns. Component fields
			// that still point at entries of the previous slot stay pointed there until
			// RegisterPersistence runs.
			currentSlot = initializeData.dataContainer.CopyGameplayAndBase();

			GameObject
				persInitExtension =
					GameObject.Find("PersistenceInitializationExtension");
			if (persInitExtension)
			{
				persistenceInitializationExtension = persInitExtension.GetComponent<PersistenceInitializationExtension>();
				if (persistenceInitializationExtension)
				{
					persistenceInitializationExtension
						.InitializeExternal(currentSlot); //it does nothing for now, but it could initialize some stuff
				}
			}

			// Both calls get the entries of the new slot, so the screen reflects the slot built on
			// this call.
			diagnosticsScreen.PopulateEntries(currentSlot.ReturnAllEntries());
			diagnosticsScreen.PassPers(currentSlot.ReturnAllEntries());
		}

		/// <summary>
		/// For every component that declares at least one Pers-derived field, this hands the
		/// component to RegPersFromMonobehaviour, which swaps those fields for currentSlot entries.
		/// </summary>
		public void RegisterPersistence()
		{
			string
				objectswithsaveslot =
					""; //currently to return information about gameobjects with save system - this will allow for checking if any of them are disabled
			// Passing true also returns components on inactive GameObjects, so disabled objects
			// are linked too.
			MonoBehaviour[] all = FindObjectsOfType<MonoBehaviour>(true);
			for (int i = 0; i < all.Length; ++i)
			{
				// These flags return public fields, including inherited ones, and non-public
				// fields of the concrete type. Private fields declared in a base class are not
				// returned, so such a Pers field is never linked.
				FieldInfo[] fi = all[i].GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic |
				                                            BindingFlags.Public);
				bool savesysobject = false;
				for (int k = 0; k < fi.Length; ++k)
				{
					// The flag sends each component to RegPersFromMonobehaviour only once, however
					// many Pers fields it has, since that method walks all fields itself.
					if (!savesysobject && fi[k].FieldType.IsSubclassOf(typeof(Pers)))
					{
						objectswithsaveslot += all[i].name + ", ";
						RegPersFromMonobehaviour(ref all[i]);
						savesysobject = true;
					}
				}
			}
		}

		/// <summary>
		/// This writes currentSlot to the file of the active slot index. Nothing is written while
		/// SaveAllowed is false.
		/// </summary>
		public void SaveSlot()
		{
            Debug.Log("SaveSlot");
            if(!SaveAllowed){
                Debug.Log("Save is not allowed just yet");
                return;
            }
			// The path is read at save time. Changing the SAVE_SLOT_KEY preference therefore sends
			// the next save to a different file, for example from save_1.sav to save_2.sav.
			SaveSystemUtils.SaveSlot(GetPath(), currentSlot, rijndaelEnabled);
		}

		/// <summary>
		/// This rebuilds currentSlot in place from the template, then overlays the file of the
		/// active slot, then raises performAfterSlotLoad. It keeps the same slot object rather than
		/// replacing it.
		/// </summary>
		public void LoadCurrentSlot()
		{
			Debug.Log("loading save file");
			DataContainerGameplay loadedslot = SaveSystemUtils.LoadSlot<DataContainerGameplay>(GetPath(), rijndaelEnabled);

			// WipeSave runs before any ResolveAll, so both the defaults and the loaded data are
			// applied to a wiped slot.
			currentSlot.WipeSave();

			currentSlot
				.ResolveAll(initializeData
					.dataContainer); // currently data container file is resolved right at the start

			if (loadedslot != null)
			{
				currentSlot.ResolveAll(
					loadedslot); // resolve cannot be null. there is an initialize system data container that initializes with all of the default data, so any data thats missing will be the initial default one, and the ones that exist will be overwritten
			}
			else
			{
				// A null loaded slot leaves currentSlot holding only the template defaults.
				Debug.Log("incoming null");
				currentSlot
					.ResolveAll(initializeData
						.dataContainer); // currently datacontainer file is resolved right at the start
			}

			// Listeners run once the slot holds the merged data. When this is called from Start,
			// RegisterPersistence has not yet run.
			if (performAfterSlotLoad != null) performAfterSlotLoad.Invoke();
		}

		/// <summary>
		/// This deletes only the file for the active slot index, leaving other slots' files on
		/// disk. It then resets currentSlot to template defaults. It does not rerun
		/// RegisterPersistence or raise performAfterSlotLoad.
		/// </summary>
		public void ClearSlot()
		{
			if (File.Exists(
				    GetPath()))
			{
				Debug.Log("file: " + GetPath() + " did exist - deleting it");
				File.Delete(GetPath());
			}

			currentSlot.WipeSave();
			currentSlot.ResolveAll(initializeData.dataContainer);
		}

		/// <summary>
		/// In this class the event is raised only at the end of LoadCurrentSlot. Clearing or wiping
		/// the slot does not raise it.
		/// </summary>
		public UnityEvent
			performAfterSlotLoad; // use for external events like updating files in game that depend on what player did last time

		/// <summary>
		/// A quit save goes through SaveSlot, so it is skipped while SaveAllowed is false.
		/// </summary>
		private void OnApplicationQuit()
		{
			SaveSlot();
		}

		/// <summary>
		/// This delays the wipe to the end of the current frame through a coroutine. StartCoroutine
		/// needs this GameObject to be active.
		/// </summary>
		public void
			WipeCurrentSlotAndSoftInitialize() // used by the button in the save data/ settings menu or dev menu
		{
			StartCoroutine(WipeSaveAgainJustToBeSure());
		}

		IEnumerator WipeSaveAgainJustToBeSure()
		{
			yield return new WaitForEndOfFrame();
			InstantlyWipeSave();
		}

		/// <summary>
		/// InitializeSave replaces currentSlot with a new copy, so components are linked again to
		/// its entries.
		/// </summary>
		public void InstantlyWipeSave()
		{
			// The old slot is wiped before InitializeSave replaces it. RegisterPersistence comes
			// last so component fields are pointed at entries of the new slot, not the discarded
			// one.
			currentSlot.WipeSave();
			InitializeSave();
			currentSlot.ResolveAll(initializeData.dataContainer);
			RegisterPersistence();
		}

		/// <summary>
		/// This returns the path of a .txt copy of the player log in persistentDataPath, or an
		/// empty string when no such log exists there.
		/// </summary>
		public string GetLogPath()
		{
			return ReturnTheSameFileButWithTxtExtension(Application.persistentDataPath + "/Player.log");
		}

		public string GetPreviousLogPath()
		{
			return ReturnTheSameFileButWithTxtExtension(Application.persistentDataPath + "/Player-prev.log");
		}

		/// <summary>
		/// This copies a file next to itself with .txt appended and returns the copy's path. For
		/// example, ".../Player.log" gives ".../Player.log.txt". It returns an empty string when
		/// the source file does not exist.
		/// </summary>
		static string ReturnTheSameFileButWithTxtExtension(string name)
		{
			if (File.Exists(name))
			{
				var path = name + ".txt";
				if (File.Exists(path))
				{
					// File.Copy without an overwrite argument throws when the target exists, so an
					// older copy is deleted first.
					File.Delete(path);
				}

				File.Copy(name, path);
				return path;
			}

			return "";
		}

		public string GetPath()
		{
			// The slot index comes from PlayerPrefs and defaults to 0 when the key is unset.
			return GetPath(PlayerPrefs.GetInt(SAVE_SLOT_KEY, 0));
		}

		/// <summary>
		/// The file name is one-based while the index is zero-based. Index 0 gives
		/// persistentDataPath/Saves/save_1.sav with the default folder, and index 2 gives
		/// save_3.sav.
		/// </summary>
		public string GetPath(int numberOfSlot)
		{
			var prename = "save";
			// Merely asking for a path creates the save folder as a side effect.
			if (!Directory.Exists(Application.persistentDataPath + "/" + savedInFolder))
				Directory.CreateDirectory(Application.persistentDataPath + "/" + savedInFolder);
			return Application.persistentDataPath + "/" + savedInFolder + "/" + prename + "_" +
			       (numberOfSlot + 1) + ".sav";
		}

		/// <summary>
		/// Each typed getter returns the value of the first entry whose key matches by ordinal,
		/// case-sensitive comparison. A missing key logs an error and returns the type's default:
		/// 0, false, 0L or an empty string.
		/// </summary>
		public int GetInt(string name)
		{
			PersInt target = currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				return target.value;
			}

			Debug.LogError("No such int entry in save: " + name);
			return 0;
		}

		public bool GetBool(string name)
		{
			PersBool target = currentSlot.boolList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				return target.value;
			}

			Debug.LogError("No such bool entry in save: " + name);
			return false;
		}

		public float GetFloat(string name)
		{
			PersFloat target = currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				return target.value;
			}

			Debug.LogError("No such float entry in save: " + name);
			return 0;
		}

		public long GetLong(string name)
		{
			PersLong target = currentSlot.longList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				return target.value;
			}

			Debug.LogError("No such long entry in save: " + name);
			return 0L;
		}

		public string GetString(string name)
		{
			PersString target = currentSlot.stringList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				return target.value;
			}

			Debug.LogError("No such string entry in save: " + name);
			return "";
		}

		/// <summary>
		/// The AddTo and Set methods change the shared entry object in place, so every component
		/// field linked to the same key sees the new value. A missing key only logs an error; no
		/// entry is created.
		/// </summary>
		public void AddToInt(string name, int value)
		{
			PersInt target = currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value += value;
			}
			else
				Debug.LogError("No such int entry in save: " + name);
		}

		public void AddToFloat(string name, float value)
		{
			PersFloat target = currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value += value;
			}
			else
				Debug.LogError("No such float entry in save: " + name);
		}

		public void SetInt(string name, int value)
		{
			PersInt target = currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value = value;
			}
			else
				Debug.LogError("No such int entry in save: " + name);
		}

		public void SetFloat(string name, float value)
		{
			PersFloat target = currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value = value;
			}
			else
				Debug.LogError("No such float entry in save: " + name);
		}

		public void SetBool(string name, bool value)
		{
			PersBool target = currentSlot.boolList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value = value;
			}
			else
				Debug.LogError("No such bool entry in save: " + name);
		}

		public void SetLong(string name, long value)
		{
			PersLong target = currentSlot.longList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value = value;
			}
			else
				Debug.LogError("No such long entry in save: " + name);
		}

		public void SetString(string name, string value)
		{
			PersString target = currentSlot.stringList.FirstOrDefault(p => string.CompareOrdinal(p.key, name) == 0);
			if (target != null)
			{
				target.value = value;
			}
			else
				Debug.LogError("No such string entry in save: " + name);
		}

		/// <summary>
		/// For each field whose type derives from Pers, this reads the component's current object,
		/// looks up the slot entry with the same key, and writes the result back through
		/// reflection. Each check compares the declared field type exactly, so a field typed as a
		/// further subclass of one of these types is handled only by the CustomPers check.
		/// </summary>
		public void RegPersFromMonobehaviour(ref MonoBehaviour mono)
		{
			FieldInfo[] fi = mono.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic |
			                                          BindingFlags.Public);

			for (int i = 0; i < fi.Length; ++i)
			{
				if (fi[i].FieldType.IsSubclassOf(typeof(Pers)))
				{
					// pers type to check - SO

					if (fi[i].FieldType ==
					    typeof(PersInt))
					{
						// Null fields are skipped. For a non-null field the lookup result is
						// written back even when it is null, so a field whose key has no entry in
						// currentSlot is set to null.
						PersInt inspection = fi[i].GetValue(mono) as PersInt;
						if (inspection != null)
						{
							ReplaceWithPersFromDataContainer(ref inspection);
							fi[i].SetValue(mono, inspection);
						}
					}

					if (fi[i].FieldType == typeof(PersBool))
					{
						PersBool inspect = fi[i].GetValue(mono) as PersBool;

						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					// A PersFloat field named storageManagerLink is excluded from linking and
					// keeps its own object.
					if (fi[i].FieldType == typeof(PersFloat) &&
					    string.CompareOrdinal(fi[i].Name, "storageManagerLink") != 0)
					{
						PersFloat inspect = fi[i].GetValue(mono) as PersFloat;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersLong))
					{
						PersLong inspect = fi[i].GetValue(mono) as PersLong;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersString))
					{
						PersString inspect = fi[i].GetValue(mono) as PersString;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersIntList))
					{
						PersIntList inspect = fi[i].GetValue(mono) as PersIntList;

						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersFloatList))
					{
						PersFloatList inspect = fi[i].GetValue(mono) as PersFloatList;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersBoolList))
					{
						PersBoolList inspect = fi[i].GetValue(mono) as PersBoolList;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersStringList))
					{
						PersStringList inspect = fi[i].GetValue(mono) as PersStringList;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersIntStringList))
					{
						PersIntStringList inspect = fi[i].GetValue(mono) as PersIntStringList;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersIntFloatList))
					{
						PersIntFloatList inspect = fi[i].GetValue(mono) as PersIntFloatList;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersStringStringList))
					{
						PersStringStringList inspect = fi[i].GetValue(mono) as PersStringStringList;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							Debug.Log(inspect.key + " registered");
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersInt2DArray))
					{
						PersInt2DArray inspect = fi[i].GetValue(mono) as PersInt2DArray;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersString2DArray))
					{
						PersString2DArray
							inspect = fi[i].GetValue(mono) as PersString2DArray;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					if (fi[i].FieldType == typeof(PersBool2DArray))
					{
						PersBool2DArray inspect = fi[i].GetValue(mono) as PersBool2DArray;
						if (inspect != null)
						{
							ReplaceWithPersFromDataContainer(ref inspect);
							fi[i].SetValue(mono, inspect);
						}
					}

					// generic type to check - T
					if (fi[i].FieldType.IsSubclassOf(typeof(CustomPers)))
					{
						// CustomPers fields keep their own object; only their values are taken
						// from the matching slot entry.
						var inspect = fi[i].GetValue(mono);
						if (inspect != null)
						{
							ReplaceWithCustomPersFromDataContainter(ref inspect);
							fi[i].SetValue(mono, inspect as CustomPers);
						}
					}
				}
			}
		}

		/// <summary>
		/// This is called with T as object. It casts the object to CustomPers, finds the slot entry
		/// with the same key, and shares that entry's values reference only when the entry exists
		/// and its values are non-null. Otherwise the field keeps its current values.
		/// </summary>
		void ReplaceWithCustomPersFromDataContainter<T>(ref T lookedfor)
		{
			string thesearch = (lookedfor as CustomPers).key;
			CustomPers target = currentSlot.customPersList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0);

			if (target != null && target.values != null)
			{
				(lookedfor as CustomPers).values = target.values;
			}
		}

		/// <summary>
		/// This picks the slot list from the argument's runtime type and replaces lookedfor with
		/// the first entry there with the same key, or with null when none matches. A type that
		/// matches none of the checks leaves lookedfor unchanged.
		/// </summary>
		void ReplaceWithPersFromDataContainer<T>(ref T lookedfor) where T : Pers
		{
			string thesearch = lookedfor.key;
			T target = lookedfor;

			if (target is PersInt)
			{
				lookedfor = currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersBool)
			{
				lookedfor = currentSlot.boolList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersFloat)
			{
				lookedfor =
					currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersLong)
			{
				lookedfor = currentSlot.longList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersString)
			{
				lookedfor =
					currentSlot.stringList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersIntList)
			{
				lookedfor =
					currentSlot.intListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersFloatList)
			{
				lookedfor =
					currentSlot.floatListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersBoolList)
			{
				lookedfor =
					currentSlot.boolListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersStringList)
			{
				lookedfor =
					currentSlot.stringListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersIntStringList)
			{
				lookedfor = currentSlot.intStringListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) ==
				                                                              0) as T;
				return;
			}

			if (target is PersIntFloatList)
			{
				lookedfor =
					currentSlot.intFloatListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersStringStringList)
			{
				lookedfor = currentSlot.stringStringListList.FirstOrDefault(p =>
					p.key == thesearch) as T;
				return;
			}

			if (target is PersInt2DArray)
			{
				lookedfor =
					currentSlot.int2DArrays.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersString2DArray)
			{
				lookedfor =
					currentSlot.string2DArrays.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersBool2DArray)
			{
				lookedfor =
					currentSlot.bool2DArrays.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is CustomPers)
			{
				Debug.Log("CustomPers//////////");
				lookedfor =
					currentSlot.customPersList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;

				return;
			}
		}

		/// <summary>
		/// This accepts only CustomPers instances. It adds the instance itself to the template's
		/// custom list unless that key is already present, and logs an error for any other Pers
		/// type.
		/// </summary>
		public void CreatePersistance<T>(T pers)
			where T : Pers
		{
			string persname = pers.key;

			CustomPers custompers = pers as CustomPers;
			if (custompers != null)
			{
				if (initializeData.dataContainer.customPersList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.customPersList.Add(custompers);
					Debug.Log(persname + " custom pers succesfully added ");
				}
			}
			else
				Debug.LogError("That Pers " + persname + " should not be created");
		}

		/// <summary>
		/// This adds the given instance itself to the template list for its runtime type. If the
		/// key already exists there, the call does nothing and the first instance stays. Additions
		/// go to initializeData.dataContainer, so currentSlot sees them only through later calls
		/// that copy or resolve from the template. A type matching none of the checks logs an
		/// error.
		/// </summary>
		public void CreatePers<T>(ref T pers) where T : Pers
		{
			string persname = pers.key;

			Pers op = pers;

			PersInt i = op as PersInt;
			if (i != null)
			{
				if (initializeData.dataContainer.intList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.intList.Add(i);
					Debug.Log(persname + " int successfully added ");
				}

				return;
			}

			PersFloat f = op as PersFloat;
			if (f != null)
			{
				if (initializeData.dataContainer.floatList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.floatList.Add(f);
					Debug.Log(persname + " float successfully added ");
				}

				return;
			}

			PersBool b = op as PersBool;
			if (b != null)
			{
				if (initializeData.dataContainer.boolList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.boolList.Add(b);
					Debug.Log(persname + " bool successfully added ");
				}

				return;
			}

			PersLong l = op as PersLong;
			if (l != null)
			{
				if (initializeData.dataContainer.longList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.longList.Add(l);
					Debug.Log(persname + " long successfully added ");
				}

				return;
			}

			PersString s = op as PersString;
			if (s != null)
			{
				if (initializeData.dataContainer.stringList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.stringList.Add(s);
					Debug.Log(persname + " string successfully added ");
				}

				return;
			}

			PersIntList pl = op as PersIntList;
			if (pl != null)
			{
				if (initializeData.dataContainer.intListList.FindIndex(p => p.key == persname) ==
				    -1)
				{
					initializeData.dataContainer.intListList.Add(pl);
					Debug.Log(persname + " int list successfully added ");
				}

				return;
			}

			PersFloatList fl = op as PersFloatList;
			if (fl != null)
			{
				if (initializeData.dataContainer.floatListList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.floatListList.Add(fl);
					Debug.Log(persname + " float list successfully added ");
				}

				return;
			}

			PersStringList sl = op as PersStringList;
			if (sl != null)
			{
				if (initializeData.dataContainer.stringListList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.stringListList.Add(sl);
					Debug.Log(persname + " string list successfully added ");
				}

				return;
			}

			PersBoolList bl = op as PersBoolList;
			if (bl != null)
			{
				if (initializeData.dataContainer.boolListList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.boolListList.Add(bl);
					Debug.Log(persname + " bool list successfully added ");
				}

				return;
			}

			PersIntStringList isl = op as PersIntStringList;
			if (isl != null)
			{
				if (initializeData.dataContainer.intStringListList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.intStringListList.Add(isl);
					Debug.Log(persname + " int string dict list successfully added ");
				}

				return;
			}

			PersIntFloatList ifl = op as PersIntFloatList;
			if (ifl != null)
			{
				if (initializeData.dataContainer.intFloatListList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.intFloatListList.Add(ifl);
					Debug.Log(persname + " int float dict list successfully added ");
				}

				return;
			}

			PersStringStringList ssl = op as PersStringStringList;
			if (ssl != null)
			{
				if (initializeData.dataContainer.stringStringListList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.stringStringListList.Add(ssl);
					Debug.Log(persname + " string string dict list successfully added ");
				}

				return;
			}

			PersInt2DArray i2da = op as PersInt2DArray;
			if (i2da != null)
			{
				if (initializeData.dataContainer.int2DArrays.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.int2DArrays.Add(i2da);
					Debug.Log(persname + " int 2D array successfully added ");
				}

				return;
			}

			PersString2DArray s2da = op as PersString2DArray;
			if (s2da != null)
			{
				if (initializeData.dataContainer.string2DArrays.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.string2DArrays.Add(s2da);
					Debug.Log(persname + " string 2D array successfully added ");
				}

				return;
			}

			PersBool2DArray b2da = op as PersBool2DArray;
			if (b2da != null)
			{
				if (initializeData.dataContainer.bool2DArrays.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.bool2DArrays.Add(b2da);
					Debug.Log(persname + " bool 2D array successfully added ");
				}

				return;
			}

			CustomPers c = op as CustomPers;
			if (c != null)
			{
				if (initializeData.dataContainer.customPersList.FindIndex(p => p.key == persname) == -1)
				{
					initializeData.dataContainer.customPersList.Add(c);
					Debug.Log(persname + " custom pers successfully added ");
				}

				return;
			}

			Debug.LogError("That Pers " + persname + " should not be created");
		}

		/// <summary>
		/// Unlike RegPersFromMonobehaviour, this replaces the caller's reference only when
		/// currentSlot has an entry with the key. Otherwise the caller keeps its own object.
		/// </summary>
		public void RegisterPers<T>(ref T pers) where T : Pers
		{
			Debug.Log("registering " + pers.key + " " + pers.GetType());
			// Copying to a Pers variable runs the lookup with T as Pers. The result is cast back
			// to the caller's type, which yields null if the found entry is not of that type.
			Pers oppers = pers;

			ReplaceWithSourcePersInDataContainer(ref oppers);

			if (oppers != null)
				pers = oppers as T;
		}

		/// <summary>
		/// CustomPers is checked first, so a CustomPers is replaced by the slot entry object itself
		/// rather than having its values shared. A key with no entry yields null. A type matching
		/// none of the checks logs an error and leaves lookedfor unchanged.
		/// </summary>
		public void ReplaceWithSourcePersInDataContainer<T>(ref T lookedfor) where T : Pers
		{
			string thesearch = lookedfor.key;
			Debug.Log("key: " + thesearch);
			if (lookedfor is CustomPers)
			{
				lookedfor =
					currentSlot.customPersList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}


			T target = lookedfor;
			if (target is PersInt)
			{
				lookedfor = currentSlot.intList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersFloat)
			{
				lookedfor =
					currentSlot.floatList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersBool)
			{
				lookedfor = currentSlot.boolList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersLong)
			{
				lookedfor = currentSlot.longList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersString)
			{
				lookedfor =
					currentSlot.stringList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersIntList)
			{
				lookedfor =
					currentSlot.intListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersFloatList)
			{
				lookedfor =
					currentSlot.floatListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersStringList)
			{
				lookedfor =
					currentSlot.stringListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersBoolList)
			{
				lookedfor =
					currentSlot.boolListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersIntStringList)
			{
				lookedfor = currentSlot.intStringListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) ==
				                                                              0) as T;
				return;
			}

			if (target is PersIntFloatList)
			{
				lookedfor =
					currentSlot.intFloatListList.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersStringStringList)
			{
				lookedfor = currentSlot.stringStringListList.FirstOrDefault(p =>
					string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersInt2DArray)
			{
				lookedfor =
					currentSlot.int2DArrays.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersString2DArray)
			{
				lookedfor =
					currentSlot.string2DArrays.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			if (target is PersBool2DArray)
			{
				lookedfor =
					currentSlot.bool2DArrays.FirstOrDefault(p => string.CompareOrdinal(p.key, thesearch) == 0) as T;
				return;
			}

			Debug.LogError("That should not be registered in save");
		}

		/// <summary>
		/// This logs the key of each entry in PersistenceManager.PersistenceCache. For CustomPers
		/// entries it also logs the number of values and each value serialized with Json.NET.
		/// </summary>
		public void
			CacheDebug() //tracks whether cache was cleared correctly
		{
			for (int i = 0; i < PersistenceManager.PersistenceCache.Count; ++i)
			{
				Debug.Log(PersistenceManager.PersistenceCache[i].key);
				if (PersistenceManager.PersistenceCache[i] is CustomPers)
				{
					Debug.Log((PersistenceManager.PersistenceCache[i] as CustomPers).values.Count);
					foreach (var customValue in (PersistenceManager.PersistenceCache[i] as CustomPers).values)
					{
						Debug.Log(JsonConvert.SerializeObject(customValue.value));
					}
				}
			}
		}
	}
}
