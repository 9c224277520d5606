// Stand-in for the Unity engine, not the engine: sound (printed, as there is no sound device), 2D physics,
// sprites, the animator, URP's Light2D, uGUI, UnityEvent and TextMeshPro, with the members the scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Prints a line for each sound it starts, and plays for the clip's length (a looping clip until Stop).</summary>
    public class AudioSource : Behaviour
    {
        float until;

        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying => Time.unscaledTime < until;

        public void Play()
        {
            until = loop ? float.MaxValue : Time.unscaledTime + clip.length;
            Sound(clip, volume);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            until = Math.Max(until, Time.unscaledTime + clip.length);
            Sound(clip, volume * volumeScale);
        }

        public void Stop() => until = 0;

        void Sound(AudioClip sound, float at) =>
            Console.WriteLine($"[sound] {name}: {sound.name} at {at.ToString("0.00", CultureInfo.InvariantCulture)}");
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public RigidbodyType2D bodyType;
        public Vector2 position => transform.position;

        // Stops short of a static body's collider, touching it.
        public void MovePosition(Vector2 position)
        {
            // Unity applies MovePosition in the next physics step; this stub moves the transform
            // at once and pushes it out of Static bodies only, so other bodies never block it.
            Collider2D own = GetComponent<Collider2D>();
            foreach (Collider2D wall in Physics2D.Solid())
            {
                if (own == null || wall == own || wall.GetComponent<Rigidbody2D>()?.bodyType != RigidbodyType2D.Static) continue;
                Vector2 gap = position - (Vector2)wall.transform.position;
                float x = (own.size.x + wall.size.x) / 2 - Math.Abs(gap.x), y = (own.size.y + wall.size.y) / 2 - Math.Abs(gap.y);
                if (x <= 0 || y <= 0) continue;
                if (x < y) position.x += gap.x < 0 ? -x : x;
                else position.y += gap.y < 0 ? -y : y;
            }
            transform.position = position;
        }
    }

    /// <summary>A box of the given size around its object's position.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// Unity's Collider2D is an abstract base with no size; here every collider is this box, 1
        /// by 1 unless set.
        /// </summary>
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    internal static class Physics2D
    {
        // Boxes closer than this touch: less than the step a body makes in one frame.
        const float Gap = 0.01f;

        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Triggers are left out, and no OnTriggerEnter2D is ever sent, unlike Unity.
        /// </summary>
        internal static List<Collider2D> Solid() => Object.FindObjectsOfType<Collider2D>()
            .Where(c => c.enabled && !c.isTrigger && (c.GetComponent<Rigidbody2D>()?.simulated ?? true)).ToList();

        // After each physics step: enter for new contacts, exit for parted ones; a collider that is
        // disabled or no longer simulated leaves its contacts without a message.
        internal static void Step()
        {
            List<Collider2D> solid = Solid();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < solid.Count; i++)
                for (int j = i + 1; j < solid.Count; j++)
                    if (Touch(solid[i], solid[j])) now.Add((solid[i], solid[j]));
            foreach (var pair in now.Except(contacts).ToList())
                Send(pair, "OnCollisionEnter2D");
            foreach (var pair in contacts.Except(now).ToList())
                if (solid.Contains(pair.Item1) && solid.Contains(pair.Item2)) Send(pair, "OnCollisionExit2D");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static bool Touch(Collider2D a, Collider2D b)
        {
            Vector2 gap = (Vector2)a.transform.position - (Vector2)b.transform.position;
            return Math.Abs(gap.x) < (a.size.x + b.size.x) / 2 + Gap && Math.Abs(gap.y) < (a.size.y + b.size.y) / 2 + Gap;
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (MonoBehaviour script in pair.a.gameObject.GetComponents<MonoBehaviour>())
                Engine.Call(script, message, new Collision2D { gameObject = pair.b.gameObject });
            foreach (MonoBehaviour script in pair.b.gameObject.GetComponents<MonoBehaviour>())
                Engine.Call(script, message, new Collision2D { gameObject = pair.a.gameObject });
        }
    }

    /// <summary>A name only: the art is a blank placeholder.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour { }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> calls = new List<Action>();

        public void AddListener(Action call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> calls = new List<Action<T0>>();

        public void AddListener(Action<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Slider : Behaviour
    {
        float current;

        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                // There is no clamping here, whereas Unity's Slider keeps value between minValue
                // and maxValue, 0 and 1 by default.
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : UnityEngine.Behaviour
    {
        /// <summary>
        /// This is a plain field, unlike TMP_Dropdown, whose value setter clamps to its options and
        /// invokes onValueChanged.
        /// </summary>
        public int value;
    }
}
