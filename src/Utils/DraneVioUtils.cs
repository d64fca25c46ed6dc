using UnityEngine;

namespace DraneVio.Utils
{
    public static class DraneVioUtils
    {
        /// <summary>
        /// Destroys every child of the object; the object itself stays.
        /// </summary>
        public static void DeleteAllChildren(GameObject parent)
        {
            for (int i = parent.transform.childCount - 1; i >= 0; i--)
                Object.Destroy(parent.transform.GetChild(i).gameObject);
        }
    }
}
