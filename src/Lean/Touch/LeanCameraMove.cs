/*
 * Pans the object, normally a camera, by dragging fingers. Each LateUpdate it gets the fingers
 * that pass the GUI and finger-count filters. It converts their combined screen movement into a
 * world delta at Distance from the camera, then moves the object by that delta.
 */
using UnityEngine;

namespace Lean.Touch
{
	/// <summary>This component allows you to move the current camera based on finger drags.</summary>
	public class LeanCameraMove : MonoBehaviour
	{
		/// <summary>The camera the movement will be done relative to (None = MainCamera)</summary>
		[Tooltip("The camera the movement will be done relative to (None = MainCamera)")]
		public Camera Camera;

		/// <summary>Ignore fingers if the finger count doesn't match? (0 = any)</summary>
		[Tooltip("Ignore fingers if the finger count doesn't match? (0 = any)")]
		public int RequiredFingerCount;

		/// <summary>Ignore fingers with StartedOverGui?</summary>
		[Tooltip("Ignore fingers with StartedOverGui?")]
		public bool IgnoreGuiFingers = true;

		/// <summary>The distance from the camera the world drag delta will be calculated from (this only matters for perspective cameras)</summary>
		[Tooltip("The distance from the camera the world drag delta will be calculated from (this only matters for perspective cameras)")]
		public float Distance = 1.0f;

		/// <summary>The sensitivity of the movement, use -1 to invert</summary>
		[Tooltip("The sensitivity of the movement, use -1 to invert")]
		public float Sensitivity = 1.0f;

		protected virtual void LateUpdate()
		{
			var camera = LeanTouch.GetCamera(Camera, gameObject);

			if (camera != null)
			{
				var fingers = LeanTouch.GetFingers(IgnoreGuiFingers, RequiredFingerCount);
				var worldDelta = LeanGesture.GetWorldDelta(fingers, Distance, camera);

				// Subtracting moves the camera against the drag, so the scene appears to follow
				// the finger; a Sensitivity of -1 makes the camera move with the finger instead.
				transform.position -= worldDelta * Sensitivity;
			}
		}
	}
}
