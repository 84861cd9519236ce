/*
 * Stand-in for the Lean Touch camera zoom (written from its callers, not the published package):
 * a pinch divides Zoom by its scale, and SetZoom applies a zoom to the camera.
 */
using UnityEngine;

namespace Lean.Touch
{
    public class LeanCameraZoom : MonoBehaviour
    {
        /// <summary>The camera to zoom (None = MainCamera)</summary>
        public Camera Camera;

        /// <summary>Ignore fingers that started over the GUI?</summary>
        public bool IgnoreGuiFingers = true;

        /// <summary>Ignore fingers if the finger count doesn't match? (0 = any)</summary>
        public int RequiredFingerCount;

        /// <summary>The target zoom: orthographic size, or field of view for a perspective camera.</summary>
        public float Zoom = 5f;

        protected virtual void LateUpdate()
        {
            var fingers = LeanTouch.GetFingers(IgnoreGuiFingers, RequiredFingerCount);
            Zoom /= LeanGesture.GetPinchScale(fingers);
            SetZoom(Zoom);
        }

        protected void SetZoom(float current)
        {
            var camera = LeanTouch.GetCamera(Camera, gameObject);
            if (camera == null)
                return;
            if (camera.orthographic)
                camera.orthographicSize = current;
            else
                camera.fieldOfView = current;
        }
    }
}
