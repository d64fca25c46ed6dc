/*
 * Pairs a Pers object with a MonoBehaviour reference.
 */
using UnityEngine;

namespace DraneVio.SaveSystem
{
    public class ChacheEntry
    {
        public Pers pers;
        public MonoBehaviour mono;

    }
}
