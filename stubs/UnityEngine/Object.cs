// Stands in for Unity's engine, which can't run here: objects, components, the scene and its frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        public virtual string name { get; set; }
        public HideFlags hideFlags;
        internal bool destroyed;

        // As in Unity, an object tests false when null or destroyed.
        public static implicit operator bool(Object o)
        {
            return o is not null && !o.destroyed;
        }

        /// <summary>
        /// Copies every field with a shallow MemberwiseClone and calls no Awake; Unity copies only
        /// serialized fields, giving lists their own copies, and runs Awake on the clones at once.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, copies);
            copy.name = source.name + "(Clone)";
            foreach (Object made in copies.Values)
            {
                for (System.Type type = made.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // References inside the copied tree point at their copies.
                        if (field.GetValue(made) is Object target && copies.TryGetValue(target, out Object moved))
                            field.SetValue(made, moved);
                    }
                }
            }
            return (T)copies[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            (copy as GameObject ?? ((Component)(Object)copy).gameObject).transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            copy.components.Clear();
            copies[source] = copy;
            foreach (Component component in source.components)
            {
                var made = (Component)component.MemberwiseClone();
                made.gameObject = copy;
                if (made is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(made);
                copies[component] = made;
            }
            copy.transform = (Transform)copies[source.transform];
            copy.transform.parentTransform = null;
            copy.transform.children = new List<Transform>();
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object o)
        {
            EngineLoop.destroyed.Add(o);
        }

        /// <summary>
        /// Unlike Unity, no OnDestroy is ever called; a behaviour only gets OnDisable, through
        /// enabled.
        /// </summary>
        public static void DestroyImmediate(Object o)
        {
            if (o is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToList()) DestroyImmediate(child.gameObject);
                foreach (Component component in gameObject.components.ToList()) DestroyImmediate(component);
                gameObject.transform.SetParent(null);
                EngineLoop.scene.Remove(gameObject);
            }
            else if (o is Component component)
            {
                if (component is Behaviour behaviour && !o.destroyed) behaviour.enabled = false;
                component.gameObject.components.Remove(component);
            }
            o.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; internal set; }
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            // A new object gets a RectTransform here, where Unity gives a plain Transform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            EngineLoop.scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag: unlike Unity, turning an object on or off calls no OnEnable or
        /// OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(System.Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                if (!components.Any(required.m_Type0.IsInstanceOfType)) AddComponent(required.m_Type0);
            var component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // The look-ups see only active objects in the scene; prefabs are not in it.
        public static GameObject Find(string name)
        {
            return EngineLoop.Active().FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// Any tag is accepted here, whereas Unity throws for a tag not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineLoop.Active().FirstOrDefault(g => g.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.Active().Where(g => g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            // Turning it on calls no OnEnable, unlike Unity.
            set
            {
                bool wasEnabled = isEnabled;
                isEnabled = value;
                if (wasEnabled && !value) EngineLoop.Call(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.StartCoroutine(this, routine);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)EngineLoop.Method(GetType(), methodName).Invoke(this, null));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : System.Attribute
    {
        public System.Type m_Type0;

        public RequireComponent(System.Type type)
        {
            m_Type0 = type;
        }
    }

    public class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>
    /// Not Unity's: what the host (the example) calls to run the scene. A frame: Start once on each new
    /// behaviour, Update on each enabled behaviour of an active object, then the coroutines, then the destroys.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyed = new List<Object>();
        static readonly List<(MonoBehaviour owner, IEnumerator body, double resume)> coroutines = new List<(MonoBehaviour, IEnumerator, double)>();
        internal static double now;
        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            scene.Clear();
            destroyed.Clear();
            coroutines.Clear();
            now = 0;
            QuitRequested = false;
        }

        /// <summary>Takes the object and its children out of the scene: a prefab, reached only through its copies.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            scene.Remove(prefab);
            foreach (Transform child in prefab.transform.children) MakePrefab(child.gameObject);
        }

        /// <summary>
        /// Only Start and Update are sent each frame; unlike Unity, Awake, OnEnable and LateUpdate
        /// are never called.
        /// </summary>
        public static void Frame()
        {
            now += Time.deltaTime;
            List<MonoBehaviour> behaviours = Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b && b.enabled && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b && b.enabled && b.started && b.gameObject.activeInHierarchy))
                Call(behaviour, "Update");
            foreach (var routine in coroutines.ToList())
            {
                coroutines.Remove(routine);
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy) continue;
                if (now + 1e-4 < routine.resume) coroutines.Add(routine);
                else StartCoroutine(routine.owner, routine.body);
            }
            foreach (Object o in destroyed.ToList()) Object.DestroyImmediate(o);
            destroyed.Clear();
        }

        internal static IEnumerable<GameObject> Active()
        {
            return scene.Where(g => g.activeInHierarchy).ToList();
        }

        // Runs the routine up to its next yield, as Unity does when it starts or resumes one.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (body.MoveNext())
                coroutines.Add((owner, body, now + ((body.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static MethodInfo Method(System.Type type, string name)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (method != null) return method;
            }
            return null;
        }

        internal static void Call(Behaviour behaviour, string message)
        {
            Method(behaviour.GetType(), message)?.Invoke(behaviour, null);
        }
    }
}
