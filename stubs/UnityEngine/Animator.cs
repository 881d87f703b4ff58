// Stand-in for the Unity engine: an animator with named states, parameters and look-at IK, and a face mesh's blend shapes.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    /// <summary>
    /// Holds bools, triggers and the current state ("base" at first). The host moves it to a state as
    /// its animation would with CrossFadeInFixedTime, which uses up the triggers set so far.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string next;
        float transitionLeft;

        public string state { get; private set; } = "base";
        public IReadOnlyDictionary<string, bool> parameters => bools;

        /// <summary>weight, body, head, eyes and clamp, as last set.</summary>
        public float[] lookAtWeights { get; } = new float[5];
        public Vector3 lookAtPosition { get; private set; }

        /// <summary>A stable hash of a name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public void SetBool(string name, bool value)
        {
            if (GetBool(name) != value) Engine.Show(gameObject, name + " = " + value);
            bools[name] = value;
        }

        /// <summary>A bool's value, or true for a trigger not yet used up.</summary>
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) ? value : triggers.Contains(name);

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Engine.Show(gameObject, "trigger " + name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { nameHash = StringToHash("Base Layer." + state) };

        public bool IsInTransition(int layerIndex) => next != null;

        /// <summary>In transition for that many seconds, then in the new state.</summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
        {
            triggers.Clear();
            next = stateName;
            transitionLeft = fixedTransitionDuration;
        }

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            lookAtWeights[0] = weight;
            lookAtWeights[1] = bodyWeight;
            lookAtWeights[2] = headWeight;
            lookAtWeights[3] = eyesWeight;
            lookAtWeights[4] = clampWeight;
        }

        public void SetLookAtPosition(Vector3 goalPosition) => lookAtPosition = goalPosition;

        internal override void Advance(float deltaTime)
        {
            if (next == null || (transitionLeft -= deltaTime) > 0) return;
            state = next;
            next = null;
            Engine.Show(gameObject, "state " + state);
        }
    }

    public class SkinnedMeshRenderer : Component
    {
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;

        public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out var value) ? value : 0;
    }
}
