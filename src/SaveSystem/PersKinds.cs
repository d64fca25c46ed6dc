/*
 * Typed save entries, one Pers subclass per kind of value, and the element types that three of the
 * list kinds hold. DataContainer keeps a list of each subclass and copies entries by serializing
 * them with Json.NET and populating or creating the entry with the same key, so their public
 * fields are what gets copied. The key constructors keep the given reference rather than a copy.
 */
using System;
using System.Collections.Generic;

namespace DraneVio.SaveSystem
{
    // The typed save entries. Each has a public field "value", a constructor from key and value for callers,
    // and a parameterless one for Json.NET.

    [Serializable]
    public class PersInt : Pers
    {
        /// <summary>
        /// DataContainer.WipeSave sets this to 0; the list, string and array kinds go to null, not
        /// to an empty value.
        /// </summary>
        public int value;
        public PersInt() { }
        public PersInt(string key, int value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersFloat : Pers
    {
        public float value;
        /// <summary>
        /// A float keeps about seven significant digits, so 16777217 stored here reads back as
        /// 16777216.
        /// </summary>
        public PersFloat() { }
        public PersFloat(string key, float value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersBool : Pers
    {
        public bool value;
        public PersBool() { }
        public PersBool(string key, bool value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersLong : Pers
    {
        /// <summary>
        /// A long holds values past the int range, such as 3000000000.
        /// </summary>
        public long value;
        public PersLong() { }
        public PersLong(string key, long value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersString : Pers
    {
        public string value;
        public PersString() { }
        public PersString(string key, string value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersIntList : Pers
    {
        /// <summary>
        /// When DataContainer.Resolve updates an existing entry, Json.NET's Replace setting swaps
        /// in a new list instead of appending to this one.
        /// </summary>
        public List<int> value;
        public PersIntList() { }
        /// <summary>
        /// Keeps the caller's list itself, not a copy, so the caller's later changes show in the
        /// entry.
        /// </summary>
        public PersIntList(string key, List<int> value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersFloatList : Pers
    {
        public List<float> value;
        public PersFloatList() { }
        public PersFloatList(string key, List<float> value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersBoolList : Pers
    {
        public List<bool> value;
        public PersBoolList() { }
        public PersBoolList(string key, List<bool> value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersStringList : Pers
    {
        public List<string> value;
        public PersStringList() { }
        public PersStringList(string key, List<string> value) { this.key = key; this.value = value; }
    }

    /// <summary>
    /// An int with a string; the diagnostics panel shows and edits the int.
    /// </summary>
    [Serializable]
    public class IntString
    {
        public int value;
        public string s;
        /// <summary>
        /// Only value is shown, so two IntStrings that differ only in s give the same text.
        /// </summary>
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public class PersIntStringList : Pers
    {
        public List<IntString> value;
        public PersIntStringList() { }
        public PersIntStringList(string key, List<IntString> value) { this.key = key; this.value = value; }
    }

    /// <summary>
    /// An int with a float; the diagnostics panel shows and edits the float.
    /// </summary>
    [Serializable]
    public class IntFloat
    {
        public int i;
        public float f;
        /// <summary>
        /// float.ToString uses the current culture, so 1.5 prints as "1,5" where the decimal
        /// separator is a comma.
        /// </summary>
        public override string ToString() => f.ToString();
    }

    [Serializable]
    public class PersIntFloatList : Pers
    {
        public List<IntFloat> value;
        public PersIntFloatList() { }
        public PersIntFloatList(string key, List<IntFloat> value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class StringString
    {
        /// <summary>
        /// This key belongs to the pair and is separate from the entry's own Pers key.
        /// </summary>
        public string key;
        public string value;
    }

    [Serializable]
    public class PersStringStringList : Pers
    {
        public List<StringString> value;
        public PersStringStringList() { }
        public PersStringStringList(string key, List<StringString> value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersInt2DArray : Pers
    {
        /// <summary>
        /// A rectangular array: every row has the same length, unlike a jagged int[][].
        /// </summary>
        public int[,] value;
        public PersInt2DArray() { }
        public PersInt2DArray(string key, int[,] value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersString2DArray : Pers
    {
        public string[,] value;
        public PersString2DArray() { }
        public PersString2DArray(string key, string[,] value) { this.key = key; this.value = value; }
    }

    [Serializable]
    public class PersBool2DArray : Pers
    {
        public bool[,] value;
        public PersBool2DArray() { }
        public PersBool2DArray(string key, bool[,] value) { this.key = key; this.value = value; }
    }
}
