// Stand-in for the Unity engine (UnityEngine): Animator, RuntimeAnimatorController, ParticleSystem.
// No animation is played; parameters and states are kept and state time follows Time.time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float speed { get; internal set; }
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the state's motion loops.
        /// </summary>
        public bool loop { get { return false; } }
        public bool IsName(string name) { return stateName == name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        RuntimeAnimatorController controller;
        string state = "";
        float stateStart;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; parameters.Clear(); state = ""; stateStart = Time.time; }
        }
        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }
        public bool applyRootMotion { get; set; }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateStart = Time.time - normalizedTime * StateLength(); }
        /// <summary>
        /// Switches at once and ignores transitionDuration, unlike Unity, which blends into the new
        /// state over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        // Old Unity: jumps the current state to the given time in seconds.
        public void SetTime(double time) { stateStart = Time.time - (float)time / (speed == 0f ? 1f : speed); }

        // A state without a motion lasts one second; with no controller there is no state at all.
        float StateLength() { return controller == null ? 0f : 1f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = StateLength();
            // The layer index is ignored, so every layer reports the same single state.
            AnimatorStateInfo info = new AnimatorStateInfo { stateName = state, length = len, speed = 1f };
            if (len > 0f) info.normalizedTime = (Time.time - stateStart) * speed / len;
            return info;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public float time { get; set; }
        public float simulationSpeed { get; set; } = 1f;
        // Old Unity name of simulationSpeed.
        public float playbackSpeed { get { return simulationSpeed; } set { simulationSpeed = value; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { isPlaying = true; ForChildren(withChildren, p => p.Play(false)); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; ForChildren(withChildren, p => p.Stop(false)); }
        /// <summary>
        /// Children are not paused, and a paused system counts as stopped, unlike Unity, where
        /// Pause covers children by default and isStopped stays false.
        /// </summary>
        public void Pause() { isPlaying = false; }
        public void Clear() { time = 0f; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            isPlaying = false;
            ForChildren(withChildren, p => p.Simulate(t, false, restart));
        }
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep) { Simulate(t, withChildren, restart); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which emits count particles at once.
        /// </summary>
        public void Emit(int count) { }

        void ForChildren(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren || gameObject == null) return;
            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) act(p);
        }
    }
}
