// Stand-in for the Unity engine: audio clips and sources. Nothing is heard; a source plays its clip for
// clip.length seconds of audio time, which the frames move on and AudioListener.pause holds.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] data;
        private int channels;
        private int frequency;

        public float length => (float)data.Length / channels / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples * channels], channels = channels, frequency = frequency };

        public bool SetData(float[] samples, int offsetSamples)
        {
            int offset = offsetSamples * channels;
            Array.Copy(samples, 0, data, offset, Math.Min(samples.Length, data.Length - offset));
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private double startedAt;
        private bool playing;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }

        public float time => playing ? (float)Math.Min(Engine.audioTime - startedAt, clip.length) : 0f;
        public bool isPlaying => playing && Engine.audioTime - startedAt < clip.length;

        public void Play()
        {
            playing = clip != null;
            startedAt = Engine.audioTime;
        }

        public void Stop() => playing = false;
    }
}
