// Stands in for Unity's built-in components (Canvas, Camera, renderers, TextMesh, AudioSource, Animator): they hold what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true, interactable = true;
    }

    // Screen and world points are the same here.
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public Camera() { lock (all) all.Add(this); }

        public static Camera main
        {
            get
            {
                lock (all)
                {
                    all.RemoveAll(c => c == null);
                    return all.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
                }
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        // Text meshes measure their longest line: each character is fontSize/20 * characterSize wide, times the scale.
        public Bounds bounds
        {
            get
            {
                TextMesh tm = GetComponent<TextMesh>();
                Vector3 p = transform.position, s = transform.localScale;
                // Without a TextMesh, the bounds are the position with localScale as the size,
                // unlike Unity, which uses the renderer's mesh extents in world space.
                if (tm == null) return new Bounds(p, s);
                int longest = 0, lines = 0;
                foreach (string line in (tm.text ?? "").Split('\n')) { lines++; longest = Mathf.Max(longest, line.Length); }
                float ch = (tm.fontSize == 0 ? 13 : tm.fontSize) / 20f * tm.characterSize;
                return new Bounds(p, new Vector3(longest * ch * s.x, lines * ch * 2f * s.y, 0));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
        public float characterSize = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Once playing, isPlaying stays true until Stop, unlike Unity, where it turns false when
        /// the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    // Holds parameters (a trigger is a bool that stays set until reset) and the state last played.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public AnimatorUpdateMode updateMode;
        public string currentState { get; private set; }

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        /// <summary>
        /// The layer and normalizedTime arguments are ignored. No StateMachineBehaviour callbacks
        /// run.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => currentState = stateName;    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
