// Stand-in for Unity's particle systems, animators and audio sources: they keep the state the game sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private bool emissionEnabled = true;
        private MinMaxCurve emissionRateOverTime = 10f;
        private MinMaxCurve emissionRateOverDistance = 0f;

        public float startSize = 1f;
        public float startSpeed = 5f;
        public float gravityModifier;

        public bool isPlaying => playing;

        public EmissionModule emission => new EmissionModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.playing = true;
            }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.playing = false;
            }
        }

        public void Clear(bool withChildren = true) { }

        private IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // A view on the system's emission settings, like Unity's: a copy still changes the system.
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.emissionRateOverTime; }
                set { system.emissionRateOverTime = value; }
            }

            public MinMaxCurve rateOverDistance
            {
                get { return system.emissionRateOverDistance; }
                set { system.emissionRateOverDistance = value; }
            }

            // The old name of rateOverTime.
            public MinMaxCurve rate
            {
                get { return rateOverTime; }
                set { rateOverTime = value; }
            }
        }
    }

    public class Avatar : Object { }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public class Animator : Behaviour
    {
        private List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();
        private Dictionary<string, float> values = new Dictionary<string, float>();

        public float speed = 1f;
        public Avatar avatar;

        // Parameters are declared by the first Set of their name.
        public AnimatorControllerParameter[] parameters => declared.ToArray();

        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        public bool GetBool(string name) => Get(name) != 0f;
        public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 1f);
        public void ResetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 0f);
        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public float GetFloat(string name) => Get(name);
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public int GetInteger(string name) => (int)Get(name);

        // No clips here: the state plays nothing.
        public void Play(string stateName) { }

        // Back to the default pose: every parameter to its default.
        public void Rebind() => values.Clear();

        private float Get(string name) => values.TryGetValue(name, out float value) ? value : 0f;

        private void Set(string name, AnimatorControllerParameterType type, float value)
        {
            if (!declared.Exists(p => p.name == name))
            {
                declared.Add(new AnimatorControllerParameter { name = name, type = type });
            }
            values[name] = value;
        }
    }

    public class AudioClip : Object { }

    // The speaker: a clip that starts playing unmuted prints "[sound] name"; muting or unmuting a looping clip while it plays prints too.
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool muted;

        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying => playing;

        public bool mute
        {
            get => muted;
            set
            {
                if (value != muted && playing && loop)
                {
                    Console.WriteLine("[sound] " + clip.name + (value ? " muted" : " unmuted"));
                }
                muted = value;
            }
        }

        public void Play()
        {
            playing = clip != null;
            if (playing && !muted)
            {
                Console.WriteLine("[sound] " + clip.name);
            }
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
