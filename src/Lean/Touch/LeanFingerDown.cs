/*
 * Passes Lean Touch's global finger-down event on to a UnityEvent set in the Inspector, listening
 * only while enabled, and drops fingers over the GUI when IgnoreIfOverGui is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	/// <summary>This component invokes the OnFingerDown event when a finger initially goes down.</summary>
	public class LeanFingerDown : MonoBehaviour
	{
		/// <summary>
		/// A serializable subclass is needed for an event that takes a LeanFinger to appear and be
		/// set in the Inspector.
		/// </summary>
		[System.Serializable] public class LeanFingerEvent : UnityEvent<LeanFinger> {}

		/// <summary>If the finger is over the GUI, ignore it?</summary>
		[Tooltip("If the finger is over the GUI, ignore it?")]
		public bool IgnoreIfOverGui;

		/// <summary>This event will be invoked when this finger initially goes down on the screen.</summary>
		public LeanFingerEvent OnFingerDown;

		protected virtual void OnEnable()
		{
			LeanTouch.OnFingerDown += FingerDown;
		}

		protected virtual void OnDisable()
		{
			// Unsubscribing keeps the static event from calling this component after it is
			// disabled or destroyed.
			LeanTouch.OnFingerDown -= FingerDown;
		}

		private void FingerDown(LeanFinger finger)
		{
			if (IgnoreIfOverGui == false || finger.IsOverGui == false)
			{
				OnFingerDown.Invoke(finger);
			}
		}
	}
}
