/*
 * Gameplay save container that extends DataContainer and adds a deep copy built by a JSON round
 * trip, while resolving and wiping a save pass straight through to the base class.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


namespace DraneVio.SaveSystem
{
    [Serializable]
    public class DataContainerGameplay : DataContainer
    {
        /// <summary>
        /// Serializes the whole object and its customPersList separately, then puts the separately
        /// deserialized list into the clone, so the copy holds freshly built objects rather than
        /// this instance's own.
        /// </summary>
        public DataContainerGameplay CopyGameplayAndBase()
        {
            string jsonString = JsonConvert.SerializeObject(this);

            string customPersJSONStr = JsonConvert.SerializeObject(this.customPersList);

            DataContainerGameplay clone = JsonConvert.DeserializeObject<DataContainerGameplay>(jsonString);

            clone.customPersList = JsonConvert.DeserializeObject<List<CustomPers>>(customPersJSONStr);

            return clone;
        }

        public void ResolveAll(DataContainerGameplay loadedData)
        {
            base.Resolve(loadedData);
        }

        public override void WipeSave()
        {
            // Overridden finction

            // Call master  method
            base.WipeSave();
        }

        public override List<Pers> ReturnAllEntries()
        {
            List<Pers> tempList = new List<Pers>();
            List<Pers> allEntries = base.ReturnAllEntries();

            allEntries.AddRange(tempList);

            return allEntries;
        }


    }


}
