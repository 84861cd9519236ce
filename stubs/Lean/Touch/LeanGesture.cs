/*
 * Stand-in for the Lean Touch gestures (written from their callers, not the published package):
 * the fingers' average world movement this frame, and their pinch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public static class LeanGesture
    {
        public static Vector3 GetWorldDelta(List<LeanFinger> fingers, float distance, Camera camera)
        {
            if (fingers.Count == 0 || camera == null)
                return Vector3.zero;
            var delta = Vector3.zero;
            foreach (var finger in fingers)
                delta += camera.ScreenToWorldPoint(new Vector3(finger.ScreenPosition.x, finger.ScreenPosition.y, distance))
                       - camera.ScreenToWorldPoint(new Vector3(finger.LastScreenPosition.x, finger.LastScreenPosition.y, distance));
            return delta / fingers.Count;
        }

        /// <summary>How much the fingers spread apart this frame (above 1) or closed (below 1).</summary>
        public static float GetPinchScale(List<LeanFinger> fingers)
        {
            if (fingers.Count < 2)
                return 1f;
            Vector2 centre = Vector2.zero, lastCentre = Vector2.zero;
            foreach (var finger in fingers)
            {
                centre += finger.ScreenPosition;
                lastCentre += finger.LastScreenPosition;
            }
            centre /= fingers.Count;
            lastCentre /= fingers.Count;
            float spread = 0f, lastSpread = 0f;
            foreach (var finger in fingers)
            {
                spread += Vector2.Distance(finger.ScreenPosition, centre);
                lastSpread += Vector2.Distance(finger.LastScreenPosition, lastCentre);
            }
            return lastSpread > 0f && spread > 0f ? spread / lastSpread : 1f;
        }
    }
}
