// Stand-in for the Unity engine, not Unity's code: the log, sound, animation, particles and what is
// drawn. Nothing is rendered: lights, lines, renderers and gizmos only keep their state; sounds and
// log messages are printed, one line each.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }

        static void Write(string _kind, object _message)
        {
            Console.WriteLine(_kind + (_message == null ? "Null" : _message.ToString()).Replace("\n", " "));
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Length is a settable field that defaults to half a second in this stub; in Unity it is
        /// read-only and comes from the clip's audio data.
        /// </summary>
        public float length = 0.5f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        [NonSerialized] float playingUntil = -1f;

        public bool isPlaying { get { return Time.time < playingUntil; } }

        public void Play()
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
                return;
            Console.WriteLine("Sound: " + clip.name);
            // The end time ignores pitch, so isPlaying lasts clip.length at any pitch; in Unity
            // pitch changes the playback speed and so how long the sound lasts.
            playingUntil = Math.Max(playingUntil, Time.time + clip.length);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip != null)
                Console.WriteLine("Sound: " + clip.name + " at " + position);
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public enum AvatarIKGoal { LeftHand, RightHand }

    /// <summary>Keeps its parameters and IK goals; the clip that plays on a layer is set by the host.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, object> ik = new Dictionary<string, object>();
        [NonSerialized] readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
        [NonSerialized] readonly Dictionary<int, AnimationClip> clips = new Dictionary<int, AnimationClip>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        /// <summary>
        /// A trigger stays true once set and shares one table with the bools; in Unity a transition
        /// that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }

        public void SetCurrentClip(int _layer, AnimationClip _clip, float _normalizedTime)
        {
            clips[_layer] = _clip;
            states[_layer] = new AnimatorStateInfo { normalizedTime = _normalizedTime };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return states.TryGetValue(layerIndex, out AnimatorStateInfo state) ? state : new AnimatorStateInfo();
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return clips.TryGetValue(layerIndex, out AnimationClip clip) ? new[] { new AnimatorClipInfo { clip = clip } } : new AnimatorClipInfo[0];
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ik[goal + "Position"] = goalPosition; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ik[goal + "PositionWeight"] = value; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ik[goal + "Rotation"] = goalRotation; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { ik[goal + "RotationWeight"] = value; }
        public Vector3 GetIKPosition(AvatarIKGoal goal) { return ik.TryGetValue(goal + "Position", out object p) ? (Vector3)p : Vector3.zero; }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public Color startColor = Color.white;
        public float startLifetime = 1f;
        [NonSerialized] float aliveUntil = -1f;

        public MainModule main { get { return new MainModule(this); } }

        public void Play()
        {
            aliveUntil = Time.time + startLifetime;
        }

        /// <summary>True from Play until its particles' lifetime is over.</summary>
        public bool IsAlive()
        {
            return Time.time < aliveUntil;
        }

        internal override void OnWake()
        {
            if (playOnAwake)
                Play();
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem _system) { system = _system; }

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }

            public float startLifetimeMultiplier
            {
                get { return system.startLifetime; }
                set { system.startLifetime = value; }
            }
        }
    }

    public class Light : Behaviour { }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material instance;

        /// <summary>This renderer's own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                if (instance == null)
                    instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                return instance;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class Sprite : Object { }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
