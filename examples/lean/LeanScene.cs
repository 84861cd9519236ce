/*
 * A small scene for the Lean Touch components: a camera that fingers pan (LeanCameraMoveSmooth) and
 * pinch-zoom (LeanCameraZoomSmooth), a body that a swipe pushes (LeanAddForce, called when the finger
 * that selected it lifts), a LeanFingerDown that records each finger going down, and an object that
 * LeanDestroy removes after its Seconds. The bottom 200 pixels of the screen count as GUI.
 */
using System.Collections.Generic;
using System.Globalization;
using Lean.Touch;
using UnityEngine;

public class LeanScene
{
    public Camera camera;
    public LeanCameraZoomSmooth zoom;
    public Rigidbody2D body;
    public LeanFingerDown fingerDown;
    public GameObject timed;
    public readonly List<string> fingersDown = new List<string>();

    public LeanScene()
    {
        Engine.Reset();
        LeanTouch.Reset();
        LeanTouch.GuiAreas.Add((new Vector2(0f, 0f), new Vector2(1080f, 200f)));
        Engine.Build(() =>
        {
            new GameObject("LeanTouch", typeof(LeanTouch));

            var cameraGO = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraGO.transform.position = new Vector3(0f, 0f, -10f);
            camera = cameraGO.AddComponent<Camera>();
            cameraGO.AddComponent<LeanCameraMoveSmooth>();
            zoom = cameraGO.AddComponent<LeanCameraZoomSmooth>();
            zoom.Zoom = camera.orthographicSize;

            var bodyGO = new GameObject("Body");
            bodyGO.transform.position = new Vector3(0f, 3f, 0f);
            body = bodyGO.AddComponent<Rigidbody2D>();
            var selectable = bodyGO.AddComponent<LeanSelectable>();
            var addForce = bodyGO.AddComponent<LeanAddForce>();
            addForce.ForceMultiplier = 0.5f;
            selectable.OnRelease.AddListener(addForce.ApplyForce);

            fingerDown = new GameObject("FingerDown").AddComponent<LeanFingerDown>();
            fingerDown.IgnoreIfOverGui = true;
            fingerDown.OnFingerDown.AddListener(finger => fingersDown.Add("finger " + finger.Index + " down at " + finger.ScreenPosition));

            timed = new GameObject("Timed");
            timed.AddComponent<LeanDestroy>().Seconds = 3f;
        });
    }

    /// <summary>down ID X Y, move ID X Y and up ID set a finger for one frame; wait SECONDS lets time pass.</summary>
    public string Execute(string line)
    {
        var w = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        const string usage = "commands: down ID X Y | move ID X Y | up ID | wait SECONDS\n";
        int frames = 1;
        try
        {
            if (w.Length == 4 && (w[0] == "down" || w[0] == "move"))
                Input.SetTouch(int.Parse(w[1]), new Vector2(Number(2), Number(3)), w[0] == "down" ? TouchPhase.Began : TouchPhase.Moved);
            else if (w.Length == 2 && w[0] == "up")
                Input.SetTouch(int.Parse(w[1]), LeanTouch.Fingers.Find(f => f.Index == int.Parse(w[1]))?.ScreenPosition ?? Vector2.zero, TouchPhase.Ended);
            else if (w.Length == 2 && w[0] == "wait")
                frames = Mathf.RoundToInt(Number(1) / Time.step);
            else
                return usage;
        }
        catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
        {
            return usage;
        }
        for (int i = 0; i < frames; i++)
            Engine.Frame();
        return State();
    }

    public string State()
    {
        var text = "camera " + camera.transform.position + " zoom " + camera.orthographicSize.ToString("0.00", CultureInfo.InvariantCulture)
            + " | body velocity " + body.velocity + " | timed object " + (timed ? "there" : "gone") + "\n";
        foreach (var down in fingersDown)
            text += down + "\n";
        fingersDown.Clear();
        return text;
    }
}
