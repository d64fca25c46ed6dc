/*
 * Gives entries a serializable name that ToString returns, and gives components an abstract base
 * that must implement GenerateEnums.
 */
using UnityEngine;


namespace DraneVio
{
    [System.Serializable]
    public class EnumGenParent
    {
        public string name;

        public override string ToString()
        {
            return name;
        }
    }

    public abstract class EnumGenBehavior : MonoBehaviour
    {
        public abstract void GenerateEnums();
    }
}
