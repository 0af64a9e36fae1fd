// Stand-in for the Unity engine, called members only. No scene is written: Transform.Find makes a
// missing child on its first look-up, as a UI element with a Text, a Button and a RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        private static readonly List<GameObject> roots=new();
        private readonly List<Component> components=new();
        public string name;public readonly Transform transform;public bool activeSelf{get;private set;}=true;
        public GameObject(string name):this(name,null)=>roots.Add(this);
        internal GameObject(string name,Transform parent){this.name=name;transform=AddComponent<Transform>();parent?.children.Add(transform);}
        /// <summary>
        /// Searches only objects made by the public constructor, whereas Unity searches active
        /// objects at any depth.
        /// </summary>
        public static GameObject Find(string name)=>roots.FirstOrDefault(o=>o.activeSelf&&o.name==name);
        /// <summary>
        /// Acts at once, and only on objects made by the public constructor, whereas Unity defers
        /// destruction to the end of the frame.
        /// </summary>
        public static void Destroy(GameObject o){if(roots.Remove(o))o.SendMessage("OnDestroy");}
        public T GetComponent<T>()=>components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>()where T:Component,new(){var c=new T{gameObject=this};components.Add(c);return c;}
        public void SetActive(bool value)=>activeSelf=value;
        // Calls the method, private ones too, on each component that has it.
        public void SendMessage(string method){foreach(var c in components)c.GetType().GetMethod(method,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic)?.Invoke(c,null);}
    }
    public class Component
    {
        public GameObject gameObject{get;internal set;}
        public Transform transform=>gameObject.transform;
        public T GetComponent<T>()=>gameObject.GetComponent<T>();
    }
    public class Transform : Component
    {
        public readonly List<Transform> children=new();
        public Transform Find(string path)=>path.Split('/').Aggregate(this,(t,n)=>t.children.FirstOrDefault(c=>c.gameObject.name==n)??UI(n,t));
        private static Transform UI(string name,Transform parent){var o=new GameObject(name,parent);o.AddComponent<RectTransform>();o.AddComponent<UI.Text>();o.AddComponent<UI.Button>();return o.transform;}
    }
    public class MonoBehaviour : Component { }
    public class RectTransform : Component { public Vector2 anchoredPosition; }
    public struct Vector2 { public float x,y;public Vector2(float x,float y){this.x=x;this.y=y;} }
}
namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
    public class Button : Component
    {
        public bool interactable=true;public readonly ButtonClickedEvent onClick=new();
        public class ButtonClickedEvent{private Action calls;public void AddListener(Action call)=>calls+=call;public void RemoveAllListeners()=>calls=null;public void Invoke()=>calls?.Invoke();}
    }
}
