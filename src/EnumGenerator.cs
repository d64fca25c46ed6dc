/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace DraneVio
{
    public class EnumGenerator : MonoBehaviour
    {
    }
}
