/*
 * Lets the base class move the object, then holds back part of that step and releases it over the
 * following frames.
 */
using UnityEngine;

namespace Lean.Touch
{
	/// <summary>This component will smoothly apply camera movement applied by the LeanCameraMove component.</summary>
	public class LeanCameraMoveSmooth : LeanCameraMove
	{
		/// <summary>How quickly the zoom reaches the target value</summary>
		[Tooltip("How quickly the zoom reaches the target value")]
		public float Dampening = 10.0f;

		private Vector3 remainingDelta;

		protected override void LateUpdate()
		{
			// Get the local position before moving
			var oldLocalPosition = transform.localPosition;
			
			// Move this object
			base.LateUpdate();
			
			// Store how far we've moved it since last frame
			remainingDelta += transform.localPosition - oldLocalPosition;

			// Dampen the remainingDelta
			var factor = LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);
			// Example: the base moves 1 unit and the factor is 0.5, so newDelta is 0.5 and the
			// object ends 0.5 from its old spot; the next frame adds another 0.25 with no new
			// drag.
			var newDelta = Vector3.Lerp(remainingDelta, Vector3.zero, factor);

			// Shift this object by the remainingDelta, and subtract what was added
			transform.localPosition = oldLocalPosition + remainingDelta - newDelta;
			
			// Update remainingDelta with the dampened value
			remainingDelta = newDelta;
		}
	}
}
