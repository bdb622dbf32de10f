// Stands in for the Unity engine's Animator, Motion and AnimationClip: state and parameters kept, nothing animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        /// <summary>Length in seconds (settable here so the player can describe its clips).</summary>
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        // Copy-on-write, so a shallow clone (Instantiate) doesn't share parameters with its original.
        private Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        /// <summary>Stand-in extra: the state last started by Play.</summary>
        public string currentStateName { get; private set; }

        public void Play(string stateName) => currentStateName = stateName;

        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

        public void SetBool(string name, bool value) => _bools = new Dictionary<string, bool>(_bools) { [name] = value };
    }
}
