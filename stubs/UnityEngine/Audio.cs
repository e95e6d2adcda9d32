// Stand-in for Unity's AudioSource and AudioClip: a source plays for its clip's length (forever when looping), measured on Time.time; no sound.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        public bool isPlaying
        {
            get { return _playing && clip != null && (loop || Time.time - _startTime < clip.length); }
        }

        // Starts the clip from its beginning, also when it was playing.
        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }
}
