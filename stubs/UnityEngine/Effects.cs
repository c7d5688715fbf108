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
        private MinMaxCurve emissionRateOverTime = 10f;
        private MinMaxCurve emissionRateOverDistance = 0f;

        public float startSize = 1f;
        public float startSpeed = 5f;
        public float gravityModifier;

        public EmissionModule emission => new EmissionModule(this);

        // Nothing is drawn: playing changes nothing the game reads.
        public void Play() { }

        public void Play(bool withChildren) { }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { }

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
            public MinMaxCurve rate => rateOverTime;
        }
    }

    public class Avatar : Object { }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public class Animator : Behaviour
    {
        private List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();

        public float speed = 1f;
        public Avatar avatar;

        // Parameters are declared by the first SetBool of their name; their values are not kept (nothing reads them back).
        public AnimatorControllerParameter[] parameters => declared.ToArray();

        public void SetBool(string name, bool value)
        {
            if (!declared.Exists(p => p.name == name))
            {
                declared.Add(new AnimatorControllerParameter { name = name });
            }
        }

        // No clips here: the state plays nothing.
        public void Play(string stateName) { }

        // No pose or parameter values are kept: nothing to reset.
        public void Rebind() { }
    }

    // Made by Create only, as in Unity; the samples are not kept.
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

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
    }
}
