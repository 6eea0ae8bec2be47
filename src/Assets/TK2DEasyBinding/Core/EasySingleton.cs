/*
 * Gives lazy, cached access to the scene's object of type T.
 */
using UnityEngine;


namespace Assets.TK2DEasyBinding.Core {
    public class EasySingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                // Unity's overloaded equality makes a destroyed cached object compare equal to
                // null, so the scene is searched again. If the search finds nothing, an error is
                // logged and null is returned.
                if (instance == null)
                {
                    instance =(T)FindObjectOfType(typeof(T));
                    
                    if (instance == null)
                    {
                        Debug.LogError("An instance of " + typeof(T) +
                            " is needed in the scene, but there is none.");
                    }
                }

                return instance;
            }
        }
    }
}
