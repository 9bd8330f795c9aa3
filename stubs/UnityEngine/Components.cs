// Stand-in for the Unity engine (UnityEngine): the components and assets the plugin touches. There
// is no renderer or audio here: they keep what they are given, and the animator keeps the last state
// and values so they can be read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Mesh : Object { }

    public class Texture : Object { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Component
    {
        public Material[] sharedMaterials = Array.Empty<Material>();

        public void SetSharedMaterials(List<Material> materials) => sharedMaterials = materials.ToArray();
    }

    public class LineRenderer : Component
    {
        public float widthMultiplier = 1f;

        public Vector3[] positions { get; private set; }

        public void SetPositions(Vector3[] points) => positions = points;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new();

        public int stateHash { get; private set; }

        public string lastTrigger { get; private set; }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => stateHash = stateNameHash;

        public void SetInteger(string name, int value) => integers[name] = value;

        public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;

        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class AnimationCurve
    {
        float timeStart, timeEnd, valueStart, valueEnd;

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new() { timeStart = timeStart, timeEnd = timeEnd, valueStart = value, valueEnd = value };

        /// <summary>
        /// Interpolates linearly between the two ends, clamped to the time range. Unity evaluates
        /// keyframes with their tangents, though for a curve from Constant the two give the same
        /// value.
        /// </summary>
        public float Evaluate(float time)
            => valueStart + (valueEnd - valueStart) * Mathf.Clamp((time - timeStart) / (timeEnd - timeStart), 0f, 1f);
    }
}
