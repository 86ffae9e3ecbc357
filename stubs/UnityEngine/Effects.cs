// Stand-in for UnityEngine's ParticleSystem, AudioSource, AudioClip and BoxCollider (no rendering, no
// sound, no physics): they keep their settings and track play time, so
// isPlaying turns false when a non-looping system or clip has run its length.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's defaults: looping, 5 s duration, 5 s start lifetime, play on awake. A non-looping system
    /// plays for duration plus the longest start lifetime.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant, constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                this.color = colorMin = colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                color = max;
                colorMin = min;
                colorMax = max;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>A view on the system: setting a property on a copy changes the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) => m_System = system;

            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
        }

        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        internal bool m_PlayOnAwake = true;
        internal MinMaxCurve m_StartLifetime = 5f;
        internal MinMaxGradient m_StartColor = Color.white;

        [NonSerialized]
        private bool m_Playing;

        [NonSerialized]
        private float m_StartTime;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// No particles are simulated here: a non-looping system counts as playing for duration
        /// plus constantMax of the start lifetime after Play, so with the defaults 5 and 5 and Play
        /// at Time.time 2 it turns false at 12.
        /// </summary>
        public bool isPlaying => m_Playing && (m_Loop || Time.time < m_StartTime + m_Duration + m_StartLifetime.constantMax);

        public void Play(bool withChildren = true)
        {
            if (!isPlaying)
                m_StartTime = Time.time;
            m_Playing = true;
            if (withChildren)
                ForChildren(p => p.Play(false));
        }

        public void Stop(bool withChildren = true)
        {
            m_Playing = false;
            if (withChildren)
                ForChildren(p => p.Stop(false));
        }

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(p, this))
                    action(p);
            }
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake)
                Play(false);
        }

        internal override void EngineDisable() => m_Playing = false;
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public int samples { get; private set; }
        public int frequency { get; private set; }

        /// <summary>
        /// channels and stream are ignored in this stub, unlike Unity, which keeps the channel
        /// count in AudioClip.channels.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays silently: isPlaying holds for the clip's length (at its pitch) unless it loops.</summary>
    public sealed class AudioSource : Behaviour
    {
        [NonSerialized]
        private bool m_Playing;

        [NonSerialized]
        private float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying => m_Playing && !(clip is null) && isActiveAndEnabled &&
            (loop || Time.unscaledTime < m_StartTime + clip.length / Math.Max(0.01f, Math.Abs(pitch)));

        public void Play()
        {
            m_Playing = !(clip is null);
            m_StartTime = Time.unscaledTime;
        }

        public void Stop() => m_Playing = false;

        internal override void EngineEnable()
        {
            if (playOnAwake && !(clip is null))
                Play();
        }

        internal override void EngineDisable() => m_Playing = false;
    }

    public sealed class BoxCollider : Component
    {
        /// <summary>
        /// Only size is kept in this stub; Unity's BoxCollider also has center and the Collider
        /// members.
        /// </summary>
        public Vector3 size { get; set; } = Vector3.one;
    }
}
