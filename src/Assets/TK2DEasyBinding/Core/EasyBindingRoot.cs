/*
 * Declares an empty MonoBehaviour with no fields or methods of its own.
 */
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;


namespace Assets.TK2DEasyBinding.Core
{
    public class EasyBindingRoot : MonoBehaviour
    {
    }
}
