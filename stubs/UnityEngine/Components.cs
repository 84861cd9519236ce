/*
 * Stand-in for the engine (not Unity itself): the engine's components that the game uses. Nothing
 * is drawn or played: sprites and clips are named blank placeholders, AudioSource keeps a log of
 * what was heard, ParticleSystem only counts its emitting time down, Animator runs the
 * callbacks a host hangs on triggers (as animation events), and the bodies move by their velocity.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                        return c;
                return null;
            }
        }

        public float aspect => (float)pixelWidth / pixelHeight;

        float HalfHeight(float distance) => orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        /// <summary>
        /// Uses only the camera's position and treats it as looking along +z, ignoring its
        /// rotation, which Unity's ScreenToWorldPoint applies.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float h = HalfHeight(screen.z);
            var p = transform.position;
            return new Vector3(p.x + (screen.x / pixelWidth - 0.5f) * 2f * h * aspect, p.y + (screen.y / pixelHeight - 0.5f) * 2f * h, p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var p = transform.position;
            float h = HalfHeight(world.z - p.z);
            return new Vector3(((world.x - p.x) / (2f * h * aspect) + 0.5f) * pixelWidth, ((world.y - p.y) / (2f * h) + 0.5f) * pixelHeight, world.z - p.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceCamera;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>What was heard, in order: source, clip, volume and pitch (for the host to print).</summary>
        public static readonly List<(string source, string clip, float volume, float pitch)> heard = new List<(string, string, float, float)>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        /// <summary>
        /// Stays true until Stop, even after a clip that does not loop would have ended, unlike
        /// Unity, where it turns false when playback ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            if (clip != null && volume > 0f)
                heard.Add((name, clip.name, volume, pitch));
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip shot, float volumeScale = 1f)
        {
            if (shot != null && volume * volumeScale > 0f)
                heard.Add((name, shot.name, volume * volumeScale, pitch));
        }
    }

    public enum ParticleSystemStopAction { None, Disable, Destroy }

    public class ParticleSystem : Component
    {
        [Serializable]
        public class MainModule
        {
            public float duration = 1f;
            public ParticleSystemStopAction stopAction;
        }

        public MainModule main = new MainModule();
        float emitting;

        public bool isEmitting => emitting > 0f;

        public void Play() => emitting = main.duration;

        internal override void EngineUpdate()
        {
            if (emitting <= 0f)
                return;
            emitting -= Time.deltaTime;
            if (emitting > 0f)
                return;
            if (main.stopAction == ParticleSystemStopAction.Disable)
                gameObject.SetActive(false);
            else if (main.stopAction == ParticleSystemStopAction.Destroy)
                Destroy(gameObject);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, List<(float delay, Action callback)>> events = new Dictionary<string, List<(float, Action)>>();
        readonly List<(float time, Action callback)> pending = new List<(float, Action)>();

        /// <summary>Host: an animation event, called that many seconds after the trigger is set.</summary>
        public void AddEvent(string trigger, float delay, Action callback)
        {
            if (!events.TryGetValue(trigger, out var list))
                events[trigger] = list = new List<(float, Action)>();
            list.Add((delay, callback));
        }

        public void SetTrigger(string trigger)
        {
            if (events.TryGetValue(trigger, out var list))
                foreach (var (delay, callback) in list)
                    pending.Add((Time.time + delay, callback));
        }

        /// <summary>
        /// Empty here, so callbacks already scheduled by SetTrigger still run, unlike Unity, where
        /// ResetTrigger clears a trigger not yet consumed.
        /// </summary>
        public void ResetTrigger(string trigger) { }

        internal override void EngineUpdate()
        {
            foreach (var entry in pending.ToArray())
                if (entry.time <= Time.time + 1e-5f)
                {
                    pending.Remove(entry);
                    entry.callback();
                }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;

        public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;

        /// <summary>
        /// No gravity, drag or collisions: the body moves only by its velocity, unlike Unity, where
        /// a Rigidbody falls under gravity by default.
        /// </summary>
        internal override void EngineUpdate() => transform.position += velocity * Time.deltaTime;
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public Vector2 velocity;

        public void AddForce(Vector2 force) => velocity += force / mass * Time.deltaTime;

        internal override void EngineUpdate() => transform.position += (Vector3)velocity * Time.deltaTime;
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        /// <summary>The engine's splash lasts this long from the start of a run.</summary>
        public const float duration = 1.5f;

        public static bool isFinished => Time.time >= duration;
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        readonly int buildIndex;
        bool allow = true;

        internal AsyncOperation(int buildIndex)
        {
            this.buildIndex = buildIndex;
            Engine.LoadSceneAtEndOfFrame(buildIndex);
        }

        /// <summary>
        /// Fixed at 0.9 here, while Unity's rises as the load proceeds and reaches 1 when it is
        /// done.
        /// </summary>
        public float progress => 0.9f;

        public bool allowSceneActivation
        {
            get => allow;
            set
            {
                allow = value;
                Engine.LoadSceneAtEndOfFrame(value ? buildIndex : -1);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int buildIndex) => new AsyncOperation(buildIndex);
    }
}
