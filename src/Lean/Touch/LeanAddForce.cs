/*
 * Pushes physics bodies with finger input. ApplyForce(Vector3) pushes this object's own body.
 * ApplyForce(LeanFinger) pushes every selected object, or the one this finger is selecting, by the
 * finger's swipe delta, or by its recent snapshot delta when NoRelease is set. Both paths end in
 * TryApplyForce, which scales the force by ForceMultiplier.
 */
using UnityEngine;

namespace Lean.Touch
{
	/// <summary>This component allows you to add force to the current GameObject using Lean.Touch events.</summary>
	public class LeanAddForce : MonoBehaviour
	{
		/// <summary>Should the force be based on recorded finger positions?</summary>
		[Tooltip("Should the force be based on recorded finger positions?")]
		public bool NoRelease;

		/// <summary>The strength of the force</summary>
		[Tooltip("The strength of the force")]
		public float ForceMultiplier = 1.0f;
		
		/// <summary>This method adds force to this GameObject or its Rigidbody.</summary>
		public void ApplyForce(Vector3 force)
		{
			TryApplyForce(transform, force);
		}

		/// <summary>This method will add force to any selected 3D or 2D objects, depending on the swipe distance.</summary>
		public void ApplyForce(LeanFinger finger)
		{
			for (var i = 0; i < LeanSelectable.Instances.Count; i++)
			{
				var selectable = LeanSelectable.Instances[i];

				if (selectable.IsSelected || selectable.SelectingFinger == finger)
				{
					var force = finger.SwipeScaledDelta;

					if (NoRelease == true)
					{
						var threshold = LeanTouch.Instance.TapThreshold;

						// Uses the movement over the last TapThreshold seconds instead of the
						// whole swipe.
						force = finger.GetSnapshotScaledDelta(threshold);
					}

					TryApplyForce(selectable, force);
				}
			}
		}

		private void TryApplyForce(Component component, Vector3 force)
		{
			// A body on this object or a parent gets the force; if both a 3D and a 2D body are
			// found, both receive it.
			var body3D = component.GetComponentInParent<Rigidbody>();

			if (body3D != null)
			{
				body3D.AddForce(force * ForceMultiplier);
			}

			var body2D = component.GetComponentInParent<Rigidbody2D>();

			if (body2D != null)
			{
				body2D.AddForce(force * ForceMultiplier);
			}
		}
	}
}
