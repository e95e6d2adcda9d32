// Stand-in for Unity's ParticleSystem: plays for its duration (or until stopped, or forever when looping), measured on Time.time; draws nothing.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _startTime;

        public float duration { get; set; } = 1f;
        public bool loop { get; set; }
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;

        public bool isPlaying
        {
            get { return _playing && (loop || Time.time - _startTime < duration); }
        }

        // Playing on goes on; a stopped or finished system starts again.
        public void Play()
        {
            if (isPlaying) return;
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
