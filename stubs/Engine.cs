// Stand-in for the Unity engine, not Unity's code: the host's side of it. It holds the scene, wakes
// components, runs the frames and the coroutines, and destroys objects when they are due.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable SYSLIB0050 // the serializable flags are what Unity's serializer reads

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Layer names by index, as the project settings would list them.</summary>
        public static readonly string[] layers = new string[32];

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int frame;
        static bool loading;

        static Engine()
        {
            // Only layers 0 and 2 get names here, while Unity's project settings also name the
            // built-in layers 1, 4 and 5; every other index stays null.
            layers[0] = "Default";
            layers[2] = "Ignore Raycast";
        }

        /// <summary>Builds a scene: nothing wakes until it is all there, then Awake and OnEnable run,
        /// the given types first in their order (the script execution order), the rest as created.</summary>
        public static void Load(Action _build, params Type[] _awakeOrder)
        {
            loading = true;
            try { _build(); }
            finally { loading = false; }
            List<Component> all = Live<Component>();
            foreach (Component c in all.OrderBy(c => Order(c.GetType(), _awakeOrder)))
                Refresh(c);
        }

        static int Order(Type _type, Type[] _order)
        {
            int i = Array.IndexOf(_order, _type);
            return i < 0 ? _order.Length : i;
        }

        /// <summary>A prefab: an asset that takes no part in the scene; only its copies do.</summary>
        public static GameObject NewPrefab(string _name)
        {
            GameObject prefab = new GameObject(_name);
            prefab.prefab = true;
            return prefab;
        }

        /// <summary>Runs one frame of Time.deltaTime.</summary>
        public static void Step()
        {
            frame++;
            // Time.time here is exactly the frame count times the fixed 0.02 s step, for example
            // 0.1 after five steps, while Unity's grows by each frame's real duration.
            Time.time = frame * Time.deltaTime;
            Input.NextFrame();
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.enableSent && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // FixedUpdate runs exactly once per Step here, whereas Unity runs it zero or more
            // times per frame to keep pace with fixed time.
            Pass("FixedUpdate", false);
            foreach (Rigidbody body in Live<Rigidbody>())
                body.Step();
            foreach (AI.NavMeshAgent agent in Live<AI.NavMeshAgent>())
                if (agent.enabled)
                    agent.Step();
            Pass("Update", false);
            Resume(false);
            Pass("LateUpdate", false);
            // OnAnimatorIK reaches every started behaviour on an object with an Animator, each
            // frame; Unity calls it only for animator layers with IK Pass turned on.
            Pass("OnAnimatorIK", true);
            List<KeyValuePair<Object, float>> due = destroys.Where(d => d.Value <= Time.time + 1e-4f).ToList();
            destroys.RemoveAll(due.Contains);
            foreach (KeyValuePair<Object, float> d in due)
                DestroyNow(d.Key);
            Resume(true);
        }

        /// <summary>Sends OnApplicationQuit, as when the player closes the game.</summary>
        public static void Quit()
        {
            Pass("OnApplicationQuit", false);
        }

        /// <summary>Drops the whole scene without messages and sets time and input back, for a new run.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                    c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            frame = 0;
            Time.time = 0;
            Input.Set(new KeyCode[0], new Dictionary<string, float>(), Vector3.zero);
            Input.NextFrame();
            Input.NextFrame();
        }

        static void Pass(string _message, bool _animatorOnly)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.enableSent && (b.started || _message == "OnApplicationQuit") && !b.destroyed
                    && (!_animatorOnly || b.GetComponent<Animator>() != null))
                    Send(b, _message);
        }

        /// <summary>The components of T on active objects of the scene.</summary>
        internal static List<T> Live<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject g in objects.ToList())
                if (g.inScene && g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is T t && !c.destroyed)
                            found.Add(t);
            return found;
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's object and state now need.</summary>
        internal static void Refresh(Component _component)
        {
            MonoBehaviour b = _component as MonoBehaviour;
            if (loading || _component.destroyed || !_component.gameObject.inScene || !_component.gameObject.activeInHierarchy)
            {
                if (b != null && b.enableSent)
                {
                    b.enableSent = false;
                    Send(b, "OnDisable");
                }
                if (b is object && !loading)
                    coroutines.RemoveAll(c => (object)c.owner == b && (c.done = true));
                return;
            }
            if (!_component.awoken)
            {
                _component.awoken = true;
                if (b != null)
                    Send(b, "Awake");
                else
                    _component.OnWake();
            }
            if (b != null && b.enabled != b.enableSent && !b.destroyed)
            {
                b.enableSent = b.enabled;
                Send(b, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Calls a message method by name, private or not, anywhere up the class chain. As in
        /// Unity, an exception is logged and the frame goes on.</summary>
        internal static void Send(object _target, string _name)
        {
            string key = _target.GetType().FullName + "." + _name;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = _target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null)
                return;
            // A message method that returns IEnumerator, such as a coroutine Start, is invoked but
            // its enumerator is dropped, so its body never runs; Unity would run it as a
            // coroutine.
            try { method.Invoke(_target, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception _exception)
        {
            string[] stack = (_exception.StackTrace ?? string.Empty).Split('\n');
            // Only the exception's type, message and first stack line reach the log, as one error,
            // while Unity's console keeps the whole stack trace.
            Debug.LogError(_exception.GetType().Name + ": " + _exception.Message + " " + stack[0].Trim());
        }

        /// <summary>Serialized fields as Unity sees them: public or [SerializeField], and every state field
        /// of the engine's own components.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type _type)
        {
            for (Type t = _type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly))
                        yield return f;
        }

        /// <summary>What the serializer does on load: lists, arrays and serializable classes are never null.</summary>
        internal static void Init(object _target)
        {
            foreach (FieldInfo f in SerializedFields(_target.GetType()))
            {
                Type type = f.FieldType;
                if (f.GetValue(_target) != null || typeof(Object).IsAssignableFrom(type) || type == typeof(string))
                    continue;
                if (type.IsArray)
                    f.SetValue(_target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsClass && (Serializable(type) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(_target, Activator.CreateInstance(type, true));
            }
        }

        static bool Serializable(Type _type)
        {
            return (_type.Attributes & TypeAttributes.Serializable) != 0;
        }

        internal static GameObject Clone(GameObject _original, Vector3 _position, Quaternion _rotation, Transform _parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy = CopyTree(_original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                    Init(pair.Value);
                }
            copy.name = _original.name + "(Clone)";
            copy.transform.SetParent(_parent, false);
            copy.transform.position = _position;
            copy.transform.rotation = _rotation;
            loading = wasLoading;
            foreach (Component c in copy.GetComponentsInChildren<Component>())
                Refresh(c);
            return copy;
        }

        static GameObject CopyTree(GameObject _original, Dictionary<Object, Object> _map)
        {
            GameObject copy = new GameObject(_original.name) { tag = _original.tag, layer = _original.layer };
            copy.active = _original.active;
            copy.transform.localPosition = _original.transform.localPosition;
            copy.transform.localRotation = _original.transform.localRotation;
            _map[_original] = copy;
            _map[_original.transform] = copy.transform;
            foreach (Component c in _original.components)
                if (!(c is Transform))
                    _map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in _original.transform.children)
                CopyTree(child.gameObject, _map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object _from, object _to, Dictionary<Object, Object> _map)
        {
            foreach (FieldInfo f in SerializedFields(_from.GetType()))
                f.SetValue(_to, CopyValue(f.GetValue(_from), _map));
        }

        /// <summary>References into the copied tree point into the copy; assets and outside objects stay.</summary>
        static object CopyValue(object _value, Dictionary<Object, Object> _map)
        {
            if (_value == null || _value is string || _value.GetType().IsValueType)
                return _value;
            if (_value is Object o)
                return _map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (_value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), _map), i);
                return copy;
            }
            if (_value is IList list && _value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(_value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, _map));
                return copy;
            }
            if (Serializable(_value.GetType()))
            {
                object copy = Activator.CreateInstance(_value.GetType(), true);
                CopyFields(_value, copy, _map);
                return copy;
            }
            return _value;
        }

        internal static void Destroy(Object _object, float _delay)
        {
            if (_object is object)
                destroys.Add(new KeyValuePair<Object, float>(_object, Time.time + _delay));
        }

        static void DestroyNow(Object _object)
        {
            if (_object.destroyed)
                return;
            if (_object is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToList())
                    DestroyNow(c);
                g.transform.SetParent(null, true);
                objects.Remove(g);
            }
            else if (_object is Component c)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.enableSent)
                {
                    b.enableSent = false;
                    Send(b, "OnDisable");
                }
                if (b != null && b.awoken)
                    Send(b, "OnDestroy");
                coroutines.RemoveAll(r => (object)r.owner == b && (r.done = true));
            }
            _object.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            Coroutine coroutine = new Coroutine(_owner, _routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine _coroutine)
        {
            if (_coroutine == null)
                return;
            _coroutine.done = true;
            coroutines.Remove(_coroutine);
        }

        /// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
        static void Advance(Coroutine _coroutine)
        {
            if (_coroutine.done)
                return;
            bool more;
            try { more = _coroutine.routine.MoveNext(); }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                StopCoroutine(_coroutine);
                // A coroutine that waited for this one goes on at once.
                foreach (Coroutine waiting in coroutines.Where(c => c.wait == _coroutine).ToList())
                    Advance(waiting);
                return;
            }
            _coroutine.wait = _coroutine.routine.Current;
            _coroutine.frame = frame;
            if (_coroutine.wait is WaitForSeconds seconds)
                _coroutine.until = Time.time + seconds.seconds;
            if (_coroutine.wait is Coroutine inner && inner.done)
                _coroutine.wait = null;
        }

        static void Resume(bool _endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done)
                    continue;
                if (_endOfFrame)
                {
                    if (c.wait is WaitForEndOfFrame)
                        Advance(c);
                }
                else if (!(c.wait is WaitForEndOfFrame) && !(c.wait is Coroutine) && frame > c.frame
                    && (!(c.wait is WaitForSeconds) || Time.time >= c.until - 1e-4f))
                    Advance(c);
            }
        }
    }
}
