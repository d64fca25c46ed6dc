/*
 * Virtual InitializeExternal passes a save slot by reference to InitializeDataPackets, which does
 * nothing here.
 */
using UnityEngine;

namespace DraneVio.SaveSystem
{ 
    public class PersistenceInitializationExtension : MonoBehaviour
    {
        public virtual void InitializeExternal(DataContainer currentSlot)
        {
            InitializeDataPackets(ref currentSlot);
        }

        public void InitializeDataPackets(ref DataContainer currentSlot)
        {
        }
    }
}
