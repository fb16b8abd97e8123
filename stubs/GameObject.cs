// Stand-in for the Unity engine, not Unity's code: GameObject and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        internal bool active = true;

        /// <summary>
        /// A plain field here, so any text is accepted; Unity's tag property throws for a tag the
        /// project does not define.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        internal bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>In the scene, not part of a prefab.</summary>
        internal bool inScene
        {
            get { return transform.parent is null ? !prefab : transform.parent.gameObject.inScene; }
        }

        internal T Attach<T>(T _component) where T : Component
        {
            _component.owner = this;
            components.Add(_component);
            return _component;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = Attach((T)Activator.CreateInstance(typeof(T), true));
            Engine.Init(component);
            Engine.Refresh(component);
            return component;
        }

        public void SetActive(bool value)
        {
            active = value;
            foreach (Component c in Tree(true).SelectMany(g => g.components).ToList())
                Engine.Refresh(c);
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        /// <summary>This object's components and those of its active children.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Tree(false).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        IEnumerable<GameObject> Tree(bool _includeInactive)
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                if (_includeInactive || child.gameObject.active)
                    foreach (GameObject g in child.gameObject.Tree(_includeInactive))
                        yield return g;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>Calls the method of that name on every behaviour of this object, as an animation
        /// event does.</summary>
        public void SendMessage(string methodName)
        {
            // A name that no behaviour answers is skipped silently here; Unity's SendMessage by
            // default logs an error when there is no receiver.
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                Engine.Send(b, methodName);
        }

        public static GameObject Find(string name)
        {
            // A name containing slashes is compared as a whole name here, while Unity's Find reads
            // it as a path down the hierarchy.
            return Engine.objects.FirstOrDefault(g => g.name == name && g.inScene && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(g => g.tag == tag && g.inScene && g.activeInHierarchy);
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get { return parentTransform; } }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform is object)
                parentTransform.children.Remove(this);
            parentTransform = parent;
            if (parent is object)
                parent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            foreach (Component c in GetComponentsInChildren<Component>())
                Engine.Refresh(c);
        }

        public Vector3 position
        {
            // There is no scale in this stub: world position is the parent's position plus the
            // parent-rotated local position, whereas Unity also applies the parents' scale.
            get { return parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-10f)
                rotation = Quaternion.LookRotation(direction);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public int childCount { get { return children.Count; } }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}
