// Stand-in for the Unity engine's animation types (Animation, AnimationClip, AnimationCurve, Keyframe,
// WrapMode, Animator, StateMachineBehaviour, AnimatorStateInfo): they hold what they are given; no
// clip is played and the Animator runs no controller, it only keeps its parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public int length => keys.Length;
    }

    public class AnimationClip : Object
    {
        public struct Binding
        {
            public string path, propertyName;
            public Type type;
            public AnimationCurve curve;
        }

        public readonly List<Binding> curves = new List<Binding>();
        public bool legacy;
        public WrapMode wrapMode;

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) =>
            curves.Add(new Binding { path = relativePath, type = type, propertyName = propertyName, curve = curve });
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public string playing { get; private set; }
        public bool isPlaying => playing != null;

        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;

        public bool Play(string animation)
        {
            if (!clips.ContainsKey(animation)) return false;
            playing = animation;
            return true;
        }
    }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        T Get<T>(string name) => parameters.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        // A trigger is a bool that stays set until reset (a controller would consume it).
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => Get<int>(name);
    }

    // In Unity a ScriptableObject attached to an animator state; called by the controller, which this
    // stand-in does not run.
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
