/*
 * Stand-in for the Lean Touch finger (written from its callers, not the published package): one
 * touch's screen positions, its recent snapshots and whether it started over the GUI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;
        public bool IsOverGui;
        public bool Up;
        internal readonly List<(float time, Vector2 position)> snapshots = new List<(float, Vector2)>();

        /// <summary>Screen movement since the finger went down, scaled (no DPI here, so scale 1).</summary>
        public Vector2 SwipeScaledDelta => ScreenPosition - StartScreenPosition;

        /// <summary>Screen movement over the last seconds, from the recorded snapshots.</summary>
        public Vector2 GetSnapshotScaledDelta(float seconds)
        {
            var from = ScreenPosition;
            for (int i = snapshots.Count - 1; i >= 0; i--)
            {
                from = snapshots[i].position;
                if (snapshots[i].time <= Time.time - seconds)
                    break;
            }
            return ScreenPosition - from;
        }
    }
}
