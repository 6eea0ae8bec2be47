/*
 * The mouse events a handler receives; only the press carries a world position.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public interface IMouseHandler
    {
        void OnMouseDown(Vector3 worldPosition);
        void OnMouseMove();
        void OnMouseUp();
        void OnRightMouseDown();
    }
}
