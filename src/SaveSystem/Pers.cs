using System;
using System.Collections.Generic;
using UnityEngine;

namespace DraneVio.SaveSystem
{
    /// <summary>
    /// This clas represents a peristent data voids intented particularly for JSON format
    /// it is assumed that all persistenceis will be global; IHavePers should not reference any children of this class 
    /// </summary>
    [Serializable]
    public class Pers
    {
        public string key;
    }

    [Serializable]
    public class StructPers
    {
        public int id;
    }


    /// <summary>
    /// note that Newtonsoft (perhaps) the JSON deserializer appears to assign the value fields after the key field, therefore the one we actually want to call Constructor
    /// is the last marked constructor
    /// </summary>
    [Serializable]
    public class CustomPers: Pers
    {
        [Header("READ ONLY")]
        public List<CustomValue> values;

        /// <summary>
        /// Newtonsoft uses this constructor because of the attribute, binding the JSON "key" and
        /// "values" properties to its parameters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor] 
        public CustomPers(string key, List<CustomValue> values)
        {
            this.key = key;
            this.values = values;
        }

        /// <summary>
        /// Leaves values null, so Copy and PersClear throw until a list is assigned.
        /// </summary>
        public CustomPers(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// Also leaves values null.
        /// </summary>
        public CustomPers() { } //no-param constructor is need for the Newtonsoft JSON serialization 

        /// <summary>
        /// Shallow copy: the list is new, but both lists point at the same CustomValue objects, so
        /// changing one entry changes it in both.
        /// </summary>
        public CustomPers Copy()
        {
            List<CustomValue> nVals = new List<CustomValue>();

            foreach (CustomValue val in values)
            {
                nVals.Add(val);
            }

            CustomPers newCPers = new CustomPers(key, nVals);
            return newCPers;
        }

        /// <summary>
        /// Throws if values is null.
        /// </summary>
        virtual public void PersClear()
        {
            values.Clear();
        }
    }

    public static class PersConverter
    {

        /// <summary>
        /// Always returns null, whatever it is given.
        /// </summary>
        public static object ValueDecoder(CustomValue cv)
        {

            return null;

        }

        public static void RebuildCustomPers<T>(ref T extendedPers)
        {
            // Includes private and public instance members, inherited ones among them.
            System.Reflection.FieldInfo[] fields = extendedPers.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            System.Reflection.MethodInfo[] methods = extendedPers.GetType().GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            List<CustomValue> newValues = new List<CustomValue>();
            for (int i = 0; i < methods.Length; i++)
            {
                // Case-sensitive substring test, so any method whose name contains "get" is
                // included, not only property getters.
                if (methods[i].Name.Contains("get"))
                {
                    // Only the "get_" prefix is stripped to form the key; the return Type object
                    // itself is passed as the value.
                    CustomValue newValue = new CustomValue(methods[i].Name.Replace("get_", ""), methods[i].ReturnType);

                    newValues.Add(newValue);
                    Debug.Log("CustomValue " + methods[i].Name.Replace("get_", "") + " added");
                }
            }
            ((extendedPers as CustomPers).values) = newValues;
        }

        /// <summary>
        /// In order for JSON deserializer to work with a specified class, it needs to match its member structure
        /// this method generates CustomPers corresponding to the structure of our arbitrary class.
        /// </summary>
        public static CustomPers ConvertToTrueCustomPers<T>(T extendedPers)
        {
            Debug.Log("ConvertForTrueCustomPers " + (extendedPers as CustomPers).key);

            // Parameterless GetFields returns public instance fields only, inherited ones
            // included.
            System.Reflection.FieldInfo[] sourceFields = extendedPers.GetType().GetFields();

            
            //have to add the Pers values first manually since they are inherited
            string key = (extendedPers as Pers).key;
            List<CustomValue> values = new List<CustomValue>();


            for(int i = 0; i < sourceFields.Length; i++)
            {
                //unity serializers does not like property in c# with the same name with different upper-lower cases
                //unity jsonUtitlity tends not to like properties ane serializers in general

                //hence the name check?? seems dirty 
                if(sourceFields[i].Name == "key" || sourceFields[i].Name == "values")
                {
                    continue;
                }
                Debug.Log(sourceFields[i].Name);
                Debug.Log(sourceFields[i].FieldType);
                Debug.Log(sourceFields[i].GetValue(extendedPers));
                // The "as string" cast yields null for any field that is not a string.
                string json = JsonUtility.ToJson((sourceFields[i].GetValue(extendedPers) as string));
                Debug.Log("value" + json);
                
                // The field's Type object is passed as the value, so the stored value describes
                // the field's type, not its contents.
                CustomValue cv = new CustomValue(sourceFields[i].Name,sourceFields[i].FieldType);
                values.Add(cv);
            }
            

            // Key is carried over; values holds one entry per remaining public field.
            return (new CustomPers(key,values));
        }
    }

    [Serializable]
    public class CustomValue: Pers
    {
        public object value;
        public Type type;

        public string Type;
        public string Value;
        //hackity hack. OnDeserialize seems to be called before the order fiels are assigned, hence ordering of the constructors below can matter!
        [Newtonsoft.Json.JsonConstructor]
        public CustomValue(string key)
        {
            this.key = key;
        }

        public CustomValue(string key, object value)
        {
            this.key = key;
            // Throws if value is null.
            this.type = value.GetType();
            // Type receives the value's ToString text, not its type name.
            this.Type = value.ToString();
        }

        public CustomValue() { } //no-param constructor is need for the Newtonsoft JSON serialization 
    }
}
