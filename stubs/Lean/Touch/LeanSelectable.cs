/*
 * Stand-in for the Lean Touch selectable (written from its callers, not the published package): a
 * finger that goes down inside its world-space area (Size, centred on the object, in place of a
 * collider) selects it; when that finger lifts it is released. The scene wires both events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
    public class LeanSelectable : MonoBehaviour
    {
        public static List<LeanSelectable> Instances = new List<LeanSelectable>();

        public Vector2 Size = new Vector2(1f, 1f);
        public UnityEvent<LeanFinger> OnSelect = new UnityEvent<LeanFinger>();
        public UnityEvent<LeanFinger> OnRelease = new UnityEvent<LeanFinger>();

        public bool IsSelected { get; private set; }
        public LeanFinger SelectingFinger { get; private set; }

        internal bool Contains(Vector3 world)
        {
            var p = transform.position;
            return System.Math.Abs(world.x - p.x) <= Size.x / 2f && System.Math.Abs(world.y - p.y) <= Size.y / 2f;
        }

        internal void Select(LeanFinger finger)
        {
            IsSelected = true;
            SelectingFinger = finger;
            OnSelect.Invoke(finger);
        }

        internal void Release(LeanFinger finger)
        {
            OnRelease.Invoke(finger);
            IsSelected = false;
            SelectingFinger = null;
        }

        void OnEnable() => Instances.Add(this);

        void OnDisable() => Instances.Remove(this);
    }
}
