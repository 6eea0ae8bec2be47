/*
 * An empty MonoBehaviour, so attaching it to a GameObject adds no behaviour.
 */
using UnityEngine;

namespace Prime31 {
    public class MyStoreKitEventListener : MonoBehaviour
    {
    }
}
