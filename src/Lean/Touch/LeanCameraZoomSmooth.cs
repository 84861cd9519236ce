/*
 * Eases the zoom toward the base class's Zoom target: each LateUpdate lerps currentZoom by the
 * dampen factor and applies it with SetZoom, and OnEnable starts at the target so no ease plays on
 * enable.
 */
using UnityEngine;

namespace Lean.Touch
{
	/// <summary>This component will smoothly apply camera zooming applied by the LeanCameraZoom component.</summary>
	public class LeanCameraZoomSmooth : LeanCameraZoom
	{
		/// <summary>How quickly the zoom reaches the target value</summary>
		[Tooltip("How quickly the zoom reaches the target value")]
		public float Dampening = 10.0f;

		private float currentZoom;

		protected virtual void OnEnable()
		{
			currentZoom = Zoom;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			
			// Dampen the zoom value
			var factor = LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);
			
			currentZoom = Mathf.Lerp(currentZoom, Zoom, factor);
			
			SetZoom(currentZoom);
		}
	}
}
