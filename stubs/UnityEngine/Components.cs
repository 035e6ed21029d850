// Stand-in for Unity's built-in components and render assets (UnityEngine Canvas, CanvasGroup, Camera, Animator, AnimationClip, Material, Shader), written for this port.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;

        // Runs the layout of every canvas (the UI stand-ins listen to willRenderCanvases).
        public static void ForceUpdateCanvases()
        {
            if (willRenderCanvases == null) return;
            foreach (WillRenderCanvases handler in willRenderCanvases.GetInvocationList())
            {
                try { handler(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        [SerializeField] Camera m_Camera;

        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }

    public sealed class Camera : Behaviour
    {
        // No camera renders here: UI is screen space, one pixel one world unit.
        public static Camera main => null;
    }

    public sealed class AnimationClip : Object
    {
        float clipLength;
        public AnimationClip() { }
        internal AnimationClip(string name, float length) { this.name = name; clipLength = length; }
        public float length => clipLength;
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] clips = new AnimationClip[0];
        public AnimationClip[] animationClips => clips;
    }

    // Play records the state and puts in or out of view the children that the prefab names for it,
    // as its Unity clip would; no property animation runs.
    public sealed class Animator : Behaviour
    {
        // Clip name -> length in seconds, as the prefab lists them: {"clips": {"Open": 0.25}}.
        public Dictionary<string, float> clips = new Dictionary<string, float>();
        // State name -> child path -> in view, as the prefab lists them: {"views": {"Open": {"Panel": true}}}.
        public Dictionary<string, Dictionary<string, bool>> views = new Dictionary<string, Dictionary<string, bool>>();

        RuntimeAnimatorController controller;
        Dictionary<string, float> builtFrom;

        public string CurrentState { get; private set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (controller == null || builtFrom != clips || controller.clips.Length != (clips?.Count ?? 0))
                {
                    builtFrom = clips;
                    controller = new RuntimeAnimatorController
                    {
                        name = name,
                        clips = (clips ?? new Dictionary<string, float>()).Select(p => new AnimationClip(p.Key, p.Value)).ToArray()
                    };
                }
                return controller;
            }
        }

        public void Play(string stateName)
        {
            CurrentState = stateName;
            if (views.TryGetValue(stateName, out var view))
                foreach (var child in view)
                    transform.Find(child.Key)?.gameObject.SetActive(child.Value);
        }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : Vector4.zero;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }
}
