using System;
using System.Collections.Generic;

namespace DraneVio.SaveSystem
{
    /// <summary>
    /// A List&lt;T&gt; that stores no data of its own: each overridden member loads the real list
    /// from PersistenceManager under the key Name, owned by an object of the type named in Parent.
    /// Mutating members then write the list back. Name and Parent must both be set before any of
    /// these members is called.
    /// </summary>
    [Serializable]
    public class PersList<T> : List<T>
    {
        /// <summary>
        /// Key passed to PersistenceManager.GetValue and SetValue. Every method overwrites its
        /// valueName argument with this value, so the caller's member name never reaches
        /// PersistenceManager.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Type name resolved inside the assembly "Assembly-CSharp". A fresh instance of this type
        /// is created on every call, and its key member is set to this same string.
        /// </summary>
        public string Parent { get; set; }
        
        
        public PersList(string name)
        {
            this.Name = name;
        
        }
        public PersList(string name, string parent)
        {
            this.Name = name;
            this.Parent = parent;
        }
        /// <summary>
        /// Leaves Name and Parent null. Type.GetType would then be asked for ", Assembly-CSharp"
        /// and return null, so Activator.CreateInstance throws until both are set.
        /// </summary>
        public PersList()
        { }
        

        /// <summary>
        /// The method-level T hides the class T and is limited to reference types. It is passed
        /// explicitly to GetValue&lt;T&gt; when the list is loaded.
        /// </summary>
        public new void Add<T>(T item, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "") where T : class
        {
            // The type needs a public parameterless constructor and a settable key member.
            // Otherwise Activator or the dynamic binder throws at run time.
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            
            // The assignment inside the argument replaces the CallerMemberName value with Name
            // before the call is made.
            dynamic tempList = PersistenceManager.GetValue<T>(tempClass, valueName = Name);
            List<T> list = tempList;
            list.Add(item);
            tempList.Clear<T>();
            // The stored value must really be a PersList<T>. Otherwise "as" yields null and
            // setting Name on the next line throws.
            tempList = list as PersList<T>;
            // Name and Parent are copied onto the loaded instance so the list written back carries
            // the same key and owner.
            tempList.Name = Name;
            tempList.Parent = Parent;
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
            
        }
        public new void AddRange(IEnumerable<T> collection, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            // Non-generic GetValue overload. The result is dynamic, so its conversion to List<T>
            // on the next line is checked only at run time.
            dynamic tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            List<T> list = tempList;
            list.AddRange(collection);
            tempList = list as PersList<T>;
            tempList.Name = Name;
            tempList.Parent = Parent;
            
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
        }
        
        public new void Clear<T>([System.Runtime.CompilerServices.CallerMemberName] string valueName = "") where T: class
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            dynamic tempList = PersistenceManager.GetValue<T>(tempClass, valueName = Name);
            List<T> list = tempList;
            list.Clear();
            tempList = list as PersList<T>;
            tempList.Name = Name;
            tempList.Parent = Parent;
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
        }
        public new bool Contains(T item, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            // Read-only queries load a fresh copy and never call SetValue. Contains, FindIndex,
            // IndexOf, LastIndexOf and ToArray all answer from the stored list, not from this
            // instance's own (normally empty) base list.
            List<T> tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            
            return tempList.Contains(item);
        }
        public new int FindIndex(Predicate<T> match, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            List<T> tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
        
            return tempList.FindIndex(match);
        }
        public new int IndexOf(T item, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            List<T> tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
        
            return tempList.IndexOf(item);
        }
        public new void Insert(int index, T item, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            dynamic tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            List<T> list = tempList;
            list.Insert(index, item);
            
            // Insert follows the List<T> rules: an index below 0 or above Count throws before
            // anything is written back.
            tempList = list as PersList<T>;
            tempList.Name = Name;
            tempList.Parent = Parent;
            
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);

        }
        public new int LastIndexOf(T item, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            
            List<T> tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            return tempList.LastIndexOf(item);
        }
        public new bool Remove(T item, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            dynamic tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            List<T> list = tempList;
            bool removed = list.Remove(item);
            // SetValue runs only when an element was actually removed, so a miss leaves storage
            // untouched and returns false.
            if (removed)
            {
                tempList = list as PersList<T>;
                tempList.Name = Name;
                tempList.Parent = Parent;
                PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
        
            }
            return removed;
        }
        /// <summary>
        /// Here T is limited to StructPers so that id can be read. On a match this returns the
        /// shortened list but, unlike the other mutators, never calls SetValue. If no id matches,
        /// it returns null.
        /// </summary>
        public PersList<T> RemoveId<T>(int id, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "") where T : StructPers
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            dynamic tempList = PersistenceManager.GetValue<T>(tempClass, valueName = Name);
            List<T> list = tempList;
            int checkId = -1;
            // The loop does not break, so the last match wins. For example, with ids [3, 5, 3] and
            // id 3, checkId ends at 2 and only the final element is removed.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id == id)
                {
                    checkId = i;
                }
            }
            // Logs -1 when no id matched, followed by the count before removal.
            UnityEngine.Debug.Log("RemoveId " + checkId);
            UnityEngine.Debug.Log("tempList.Count " + list.Count);
            if (checkId >= 0)
            {

                list.RemoveAt(checkId);
                UnityEngine.Debug.Log("tempList.Count " + list.Count);
                tempList = list as PersList<T>;
                tempList.Name = Name;
                tempList.Parent = Parent;
                return tempList;
            }

            return null;
        }
        public new void RemoveAt(int index, [System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            
            dynamic tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            List<T> list = tempList;
            // An index outside 0..Count-1 throws here, before the write-back, so storage stays as
            // it was.
            list.RemoveAt(index);
            tempList = list as PersList<T>;
            tempList.Name = Name;
            tempList.Parent = Parent;
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
        
        }
        public new void Reverse([System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
            
            dynamic tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            List<T> list = tempList;
            list.Reverse();
            tempList = list as PersList<T>;
            tempList.Name = Name;
            tempList.Parent = Parent;
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
        }
        public new void Sort([System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            dynamic tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            List<T> list = tempList;
            // Sorts with the default comparer. If T has no default ordering, List<T>.Sort throws
            // InvalidOperationException and nothing is stored.
            list.Sort();
            tempList = list as PersList<T>;
            tempList.Name = Name;
            tempList.Parent = Parent;
            PersistenceManager.SetValue(tempClass, tempList, valueName = Name);
        }
        public new T[] ToArray([System.Runtime.CompilerServices.CallerMemberName] string valueName = "")
        {
            dynamic tempClass = Activator.CreateInstance(Type.GetType(Parent + ", Assembly-CSharp"));
            tempClass.key = Parent;
        
            List<T> tempList = PersistenceManager.GetValue(tempClass, valueName = Name);
            // The array is built from the freshly loaded list, so it reflects storage at the
            // moment of the call.
            return tempList.ToArray();
        }
    }
}
