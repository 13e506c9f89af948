// A plain stand-in for the Unity engine, not the engine itself: the scene hierarchy (objects,
// components, transforms) with only the members that the game's scripts and the example call.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, this stub does not overload ==, so a destroyed object still compares unequal
    /// to null; only the bool conversion sees it as gone.
    /// </summary>
    public class Object
    {
        private static List<Object> pending_destroy = new List<Object>();
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object tests false, as in the engine
        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        // Copies a whole hierarchy with its components; the copy's root is named "<name>(Clone)"
        public static Object Instantiate(Object original)
        {
            // Only GameObjects can be copied here; a Component argument throws
            // InvalidCastException, whereas Unity copies the component's whole GameObject.
            GameObject copy = ((GameObject)original).clone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Takes effect at the end of the frame, as in the engine
        public static void Destroy(Object obj)
        {
            pending_destroy.Add(obj);
        }

        // The engine's part: ends a frame, destroying what was marked for it
        public static void EndFrame()
        {
            foreach (Object obj in pending_destroy)
            {
                if (obj is GameObject g)
                {
                    g.transform.SetParent(null, false);
                    g.mark_destroyed();
                }
                else if (obj is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            pending_destroy.Clear();
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake and OnEnable are not called here, unlike Unity, which runs Awake as a
            // component is added to an active object.
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // A component of type T or of a subclass
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        // Itself, then its children depth first
        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too, unlike Unity, whose GetComponentInChildren()
            // returns only components on active objects.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).GetComponentInChildren<T>();
            }
            return found;
        }

        // Calls the named method of each MonoBehaviour here, private ones included, as the engine's
        // messages (Start, Update, FixedUpdate) do
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
                if (m != null)
                {
                    // A message with no receiver is silently ignored here, whereas Unity's default
                    // option logs an error.
                    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            }
        }

        internal GameObject clone()
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = activeSelf;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                copy.components.Add(c.copy_to(copy));
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.clone().transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal void mark_destroyed()
        {
            destroyed = true;
            transform.destroyed = true;
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.mark_destroyed();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        // A copy of this component, its fields copied, for an instantiated object
        internal Component copy_to(GameObject owner)
        {
            // The copy's fields still point at the original hierarchy's objects, while Unity's
            // Instantiate remaps such references onto the copy.
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    // The engine turns things only about z in this game, so rotation is a z angle
    public class Transform : Component
    {
        private Transform parent_transform;
        private List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parent_transform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 lossyScale
        {
            get { return parent_transform == null ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return parent_transform == null ? localRotation : parent_transform.rotation * localRotation; }
            set { localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
        }

        public Vector3 position
        {
            get
            {
                if (parent_transform == null)
                {
                    return localPosition;
                }
                return parent_transform.position + parent_transform.rotation * Vector3.Scale(parent_transform.lossyScale, localPosition);
            }
            set
            {
                if (parent_transform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(parent_transform.rotation) * (value - parent_transform.position);
                Vector3 scale = parent_transform.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A direct child by name, inactive ones included
        public Transform Find(string n)
        {
            // A name containing "/" is not read as a path here, unlike Unity, so it finds nothing
            // deeper.
            return children.Find(c => c.name == n);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        // worldPositionStays keeps the world position, rotation and scale; else the local ones stay
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world_position = position;
            Quaternion world_rotation = rotation;
            Vector3 world_scale = lossyScale;
            if (parent_transform != null)
            {
                parent_transform.children.Remove(this);
            }
            parent_transform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world_position;
                rotation = world_rotation;
                Vector3 scale = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                localScale = new Vector3(world_scale.x / scale.x, world_scale.y / scale.y, world_scale.z / scale.z);
            }
        }

        public void SetAsLastSibling()
        {
            if (parent_transform != null)
            {
                parent_transform.children.Remove(this);
                parent_transform.children.Add(this);
            }
        }

        public void DetachChildren()
        {
            while (children.Count > 0)
            {
                children[0].SetParent(null, true);
            }
        }

        // Along the object's own axes
        public void Translate(float x, float y, float z)
        {
            position = position + rotation * new Vector3(x, y, z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    // A UI rectangle centred on its object's position
    public class RectTransform : Component
    {
        /// <summary>
        /// Assignable here, while Unity's RectTransform.rect is read-only and comes from anchors,
        /// size and pivot.
        /// </summary>
        public Rect rect;

        // Bottom-left, top-left, top-right, bottom-right, as the engine gives them
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Rotation and pivot are ignored, unlike Unity's GetWorldCorners.
            Vector3 c = transform.position;
            float w = rect.width * transform.lossyScale.x / 2;
            float h = rect.height * transform.lossyScale.y / 2;
            fourCornersArray[0] = new Vector3(c.x - w, c.y - h, c.z);
            fourCornersArray[1] = new Vector3(c.x - w, c.y + h, c.z);
            fourCornersArray[2] = new Vector3(c.x + w, c.y + h, c.z);
            fourCornersArray[3] = new Vector3(c.x + w, c.y - h, c.z);
        }
    }
}
