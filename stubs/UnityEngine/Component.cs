// Stands in for Unity's engine core: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObject_;
        internal bool awoken_, on_, started_;
        internal virtual bool enabledSelf => true;

        public GameObject gameObject => gameObject_;
        public Transform transform => gameObject_?.transform;
        public override string name { get => gameObject_ != null ? gameObject_.name : base.name; set { if (gameObject_ != null) gameObject_.name = value; else base.name = value; } }
        public string tag { get => gameObject_.tag; set => gameObject_.tag = value; }
        public bool CompareTag(string tag) => gameObject_.tag == tag;

        public T GetComponent<T>() => gameObject_.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject_.GetComponent(type);
        public T[] GetComponents<T>() => gameObject_.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject_.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        internal override bool enabledSelf => enabled_;

        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (gameObject_ == null || !awoken_ || !gameObject_.activeInHierarchy) return;
                if (value && !on_) { on_ = true; Engine.Send(this, "OnEnable"); }
                else if (!value && on_) { on_ = false; Engine.Send(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled => enabled_ && gameObject_ != null && gameObject_.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine ?? throw new NullReferenceException("routine is null"), null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        // By name: the method runs with the value (if any); an IEnumerator result runs as a coroutine.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var args = value == null ? new object[0] : new[] { value };
            var m = Engine.Method(GetType(), methodName, args.Length);
            if (m == null)
            {
                Debug.LogError("Failed to call function " + methodName + " of class " + GetType().Name + " with " + args.Length + " parameter(s)");
                return null;
            }
            if (!Runnable()) return null;
            return Engine.Call(this, m, args) is IEnumerator e ? Begin(e, methodName) : null;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!Runnable()) return null;
            var co = new Coroutine(this, routine, methodName);
            Engine.routines.Add(co);
            co.Step();
            return co;
        }

        bool Runnable()
        {
            if (gameObject_ != null && gameObject_.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return false;
        }

        public void StopCoroutine(IEnumerator routine) => Stop(r => r.root == routine);
        public void StopCoroutine(Coroutine routine) => Stop(r => r == routine);
        public void StopCoroutine(string methodName) => Stop(r => r.method == methodName);
        public void StopAllCoroutines() => Stop(r => true);
        void Stop(Func<Coroutine, bool> which)
        {
            // Only flags the coroutines; Engine drops them from its list on its next coroutine
            // pass, and a flagged coroutine is never stepped again.
            foreach (var r in Engine.routines.Where(r => r.owner == (object)this && which(r)).ToArray()) r.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
