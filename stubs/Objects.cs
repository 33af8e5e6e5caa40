// Stand-in for the Unity engine: objects, components, transforms and scripts, with only the members
// that the game's scripts call. There is no hierarchy: a transform's local values are its world values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored here, unlike Unity, which gives the copy that
            // rotation; the cast also makes cloning a component throw, where Unity clones it
            // together with its object.
            GameObject copy = Host.Clone((GameObject)original);
            copy.transform.position = position;
            return copy;
        }

        // A missing object reads as false, as in `if (target)`.
        public static implicit operator bool(Object o)
        {
            // Only a null reference reads as false in this stub; Unity also gives false for an
            // object that has been destroyed.
            return !ReferenceEquals(o, null);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        // A RectTransform among the types takes the place of the plain Transform, as for UI objects.
        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(Array.IndexOf(types, typeof(RectTransform)) < 0 ? new Transform() : new RectTransform());
            Host.objects.Add(this);
            foreach (Type type in types)
                if (type != typeof(RectTransform))
                    AddComponent(type);
        }

        public bool activeSelf { get { return active; } }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            active = value;
            if (value)
                foreach (Component c in components.ToArray())
                    Host.Enable(c);
            else
                Host.Disable(this);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (active)
                Host.Enable(c);
            return c;
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that was never defined gives an empty array in this stub, unlike Unity, which
            // throws.
            return Host.objects.FindAll(o => o.active && o.tag == tag).ToArray();
        }

        public static GameObject Find(string name)
        {
            return Host.objects.Find(o => o.active && o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Calls the named method of this script after `time` seconds of scaled time.
        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Call { target = this, method = methodName, time = Time.time + time });
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Host.Resume(new Host.Routine { owner = this, routine = routine });
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Host.routines.RemoveAll(r => r.routine == routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Vector3 localPosition { get { return position; } set { position = value; } }

        public Vector3 localEulerAngles { get { return eulerAngles; } set { eulerAngles = value; } }

        // Turns around z so that the local up axis (0, 1) points along the vector.
        public Vector3 up { set { eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg); } }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
