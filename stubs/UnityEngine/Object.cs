// Unity 引擎的替身：Object、Component、GameObject、MonoBehaviour，只有本项目用到的成员
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool mDestroyed = false;

        /// <summary>
        /// 由预制体生成一个新的活动对象，带上预制体的组件
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject prefab = (GameObject)original;
            GameObject go = new GameObject(prefab.name + "(Clone)");
            foreach (Type type in prefab.mPrefabTypes)
            {
                // The clone's components start with default field values, unlike Unity, which
                // copies the original's field values.
                go.AddComponent(type);
            }
            return go;
        }

        public static void Destroy(Object obj)
        {
            // A plain reference check here; in Unity, a destroyed object also compares equal to
            // null.
            if (obj == null || obj.mDestroyed)
            {
                return;
            }
            // Destruction happens at once in this stub, whereas Unity delays it until after the
            // current Update loop.
            obj.mDestroyed = true;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                GameObject.mAll.Remove(go);
                foreach (Component c in go.mComponents.ToArray())
                {
                    Destroy(c);
                }
                return;
            }
            Component component = (Component)obj;
            component.gameObject.mComponents.Remove(component);
            component.Invoke("OnDestroy");
        }

        /// <summary>
        /// Does nothing here, whereas Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> mAll = new List<GameObject>();
        internal List<Component> mComponents = new List<Component>();
        internal List<Type> mPrefabTypes = new List<Type>();    //预制体里的组件类型

        public GameObject(string name)
        {
            this.name = name;
            mAll.Add(this);
        }

        public static GameObject Find(string name)
        {
            return mAll.Find(delegate(GameObject go) { return go.name == name; });
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            mComponents.Add(c);
            c.Invoke("Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return mComponents.Find(delegate(Component c) { return c is T; }) as T;
        }

        public Component GetComponent(string type)
        {
            return mComponents.Find(delegate(Component c) { return c.GetType().Name == type; });
        }

        public void SendMessage(string methodName, object value)
        {
            // Components without the method are skipped silently, whereas Unity's default
            // SendMessage logs an error when no component receives it.
            foreach (Component c in mComponents.ToArray())
            {
                c.Invoke(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// 像引擎一样按名字调用消息函数，异常只记日志
        /// </summary>
        internal void Invoke(string methodName, params object[] args)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name != methodName || (count != args.Length && count != 0))
                    {
                        continue;
                    }
                    try
                    {
                        method.Invoke(this, count == 0 ? null : args);     //无参函数也收得到带参数的消息
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException.ToString());
                    }
                    return;
                }
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool mStarted = false;
        internal List<Coroutine> mCoroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Step())
            {
                mCoroutines.Add(coroutine);
            }
            return coroutine;
        }
    }
}
