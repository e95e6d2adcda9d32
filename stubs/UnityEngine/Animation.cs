// Stand-in for Unity's Animation, AnimationState, AnimationClip and AnimationEvent: clip states whose time runs on Time.time at their speed, sending their clips' events as they pass them; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private List<AnimationState> _states = new List<AnimationState>();

        // The default clip, played by Play().
        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in _states)
                    if (state.name == name) return state;
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in _states)
                    if (state.playing) return true;
                return false;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState state = this[newName];
            if (state != null) _states.Remove(state);
            _states.Add(new AnimationState(clip, newName));
        }

        public bool Play()
        {
            if (clip == null) return false;
            AnimationState state = null;
            foreach (AnimationState s in _states)
                if (s.clip == clip) { state = s; break; }
            if (state == null)
            {
                state = new AnimationState(clip, clip.name);
                _states.Add(state);
            }
            return Play(state.name);
        }

        // Plays the named clip and stops the others.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState other in _states)
                if (other != state) other.Stop();
            state.Start();
            return true;
        }

        // Like Play, but the other clips go on.
        public void Blend(string animation)
        {
            AnimationState state = this[animation];
            if (state != null) state.Start();
        }

        public void Stop()
        {
            foreach (AnimationState state in _states) state.Stop();
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.playing;
        }

        // Sends, to this object, the events that the playing clips passed since the last call.
        internal void SendEvents()
        {
            foreach (AnimationState state in _states.ToArray())
                foreach (string function in state.PassedEvents())
                    gameObject.SendMessage(function, SendMessageOptions.DontRequireReceiver);
        }

        // A clone gets states of its own.
        protected internal override void OnCloned()
        {
            base.OnCloned();
            _states = _states.ConvertAll(s => s.Copy());
        }
    }

    public class AnimationState
    {
        private bool _enabled;
        private float _time;   // the time at _since
        private float _since;  // Time.time when _time was last fixed
        private float _speed = 1f;
        private float _sent;   // the time up to which the clip's events were sent

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        internal AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get { return Mathf.Clamp(RawTime(), 0f, length); }
            set { _time = value; _since = Time.time; }
        }

        public float speed
        {
            get { return _speed; }
            set { Fix(); _speed = value; }
        }

        // A clip that has run its length is no longer enabled.
        public bool enabled
        {
            get { return _enabled && !RunOut(); }
            set { Fix(); _enabled = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        // Playing while enabled and moving; speed 0 holds the clip still and counts as not playing.
        internal bool playing { get { return enabled && _speed != 0f; } }

        // Runs on from its time; a clip at its end (its start when reversed) starts over.
        internal void Start()
        {
            float t = time;
            if ((_speed > 0f && t >= length) || (_speed < 0f && t <= 0f)) t = _speed < 0f ? length : 0f;
            _time = t;
            _since = Time.time;
            _enabled = true;
            _sent = t;
        }

        // The functions of the clip's events between the time sent last and now, in the playing direction.
        internal List<string> PassedEvents()
        {
            List<string> functions = new List<string>();
            if (!_enabled || clip == null) return functions;
            float now = time;
            foreach (AnimationEvent e in clip.events)
                if (_speed > 0f ? e.time > _sent && e.time <= now : e.time < _sent && e.time >= now)
                    functions.Add(e.functionName);
            _sent = now;
            return functions;
        }

        internal void Stop()
        {
            _enabled = false;
            _time = 0f;
            _since = Time.time;
        }

        internal AnimationState Copy()
        {
            return (AnimationState)MemberwiseClone();
        }

        private float RawTime()
        {
            return _enabled ? _time + (Time.time - _since) * _speed : _time;
        }

        private bool RunOut()
        {
            float t = RawTime();
            return (_speed > 0f && t >= length) || (_speed < 0f && t <= 0f);
        }

        private void Fix()
        {
            _time = time;
            _since = Time.time;
        }
    }

    public class AnimationClip : Object
    {
        private List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get; set; }

        public AnimationEvent[] events { get { return _events.ToArray(); } }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }
    }

    // A call by name that a clip makes to its object when its time passes.
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }
}
