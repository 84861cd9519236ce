/*
 * Stand-in for the Lean Touch manager (written from its callers, not the published package): each
 * frame it turns the Input touches into fingers, records their snapshots, raises OnFingerDown, and
 * lets a finger going down select the selectable under it. Create it before the scripts that read
 * fingers, so that its Update runs first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        public static LeanTouch Instance;
        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        public static event Action<LeanFinger> OnFingerDown;

        /// <summary>Screen rectangles (min, max) covered by the GUI: a finger starting there is over the GUI.</summary>
        public static List<(Vector2 min, Vector2 max)> GuiAreas = new List<(Vector2, Vector2)>();

        public float TapThreshold = 0.2f;

        void OnEnable() => Instance = this;

        void Update()
        {
            Fingers.RemoveAll(f => f.Up);
            foreach (var finger in Fingers)
                finger.LastScreenPosition = finger.ScreenPosition;

            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                var finger = Fingers.Find(f => f.Index == touch.fingerId);
                if (finger == null)
                {
                    finger = new LeanFinger { Index = touch.fingerId, StartScreenPosition = touch.position, LastScreenPosition = touch.position, ScreenPosition = touch.position };
                    finger.IsOverGui = GuiAreas.Exists(a => touch.position.x >= a.min.x && touch.position.y >= a.min.y && touch.position.x <= a.max.x && touch.position.y <= a.max.y);
                    Fingers.Add(finger);
                    OnFingerDown?.Invoke(finger);
                    Select(finger);
                }
                finger.ScreenPosition = touch.position;
                finger.snapshots.Add((Time.time, touch.position));
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    finger.Up = true;
                    foreach (var selectable in LeanSelectable.Instances.ToArray())
                        if (selectable.SelectingFinger == finger)
                            selectable.Release(finger);
                }
            }
        }

        static void Select(LeanFinger finger)
        {
            var camera = Camera.main;
            if (camera == null)
                return;
            var world = camera.ScreenToWorldPoint(finger.ScreenPosition);
            foreach (var selectable in LeanSelectable.Instances.ToArray())
                if (selectable.isActiveAndEnabled && selectable.Contains(world))
                {
                    selectable.Select(finger);
                    return;
                }
        }

        public static List<LeanFinger> GetFingers(bool ignoreGuiFingers, int requiredFingerCount = 0, LeanSelectable requiredSelectable = null)
        {
            var fingers = new List<LeanFinger>();
            foreach (var finger in Fingers)
            {
                if (finger.Up || (ignoreGuiFingers && finger.IsOverGui))
                    continue;
                if (requiredSelectable != null && requiredSelectable.SelectingFinger != finger)
                    continue;
                fingers.Add(finger);
            }
            if (requiredFingerCount > 0 && fingers.Count != requiredFingerCount)
                fingers.Clear();
            return fingers;
        }

        public static Camera GetCamera(Camera camera, GameObject gameObject = null)
        {
            if (camera != null)
                return camera;
            if (gameObject != null && gameObject.GetComponent<Camera>() is Camera own && own != null)
                return own;
            return Camera.main;
        }

        /// <summary>The share of the remaining distance to cover this frame.</summary>
        public static float GetDampenFactor(float dampening, float deltaTime)
        {
            return dampening < 0f ? 1f : 1f - Mathf.Exp(-dampening * deltaTime);
        }

        /// <summary>Forgets the fingers, selectables, GUI areas and listeners (for a fresh run in the same process).</summary>
        public static void Reset()
        {
            Fingers.Clear();
            LeanSelectable.Instances.Clear();
            GuiAreas.Clear();
            OnFingerDown = null;
            Instance = null;
        }
    }
}
