/*
 * Destroys its GameObject once Seconds, counted down by frame time in Update, reaches zero or
 * below, while DestroyNow skips the wait. The countdown changes the public field itself, so
 * Seconds shows the time left.
 */
using UnityEngine;

namespace Lean.Touch
{
	/// <summary>This component allows you to destroy the current GameObject after the specified amount of time.</summary>
	public class LeanDestroy : MonoBehaviour
	{
		/// <summary>The amount of seconds remaining before this GameObject gets destroyed</summary>
		[Tooltip("The amount of seconds remaining before this GameObject gets destroyed")]
		public float Seconds = 1.0f;

		protected virtual void Update()
		{
			Seconds -= Time.deltaTime;

			if (Seconds <= 0.0f)
			{
				DestroyNow();
			}
		}

		/// <summary>This allows you to destroy the current GameObject immediately.</summary>
		public void DestroyNow()
		{
			Destroy(gameObject);
		}
	}
}
