// Stand-in for the engine's scene objects: GameObject, Component, Behaviour, Transform, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		/// <summary>
		/// Objects and components are added to EngineLoop's shared lists when made, and Find,
		/// FindGameObjectsWithTag and SendMessage scan those lists and this components list in
		/// insertion order, skipping anything not active in the hierarchy.
		/// </summary>
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool keepOnLoad;
		internal bool prefab;
		readonly Transform t;

		public string tag = "Untagged";


		public GameObject(string name)
		{
			this.name = name;
			t = (Transform)Attach(new Transform());
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfField && (t.parentField == null ? !prefab : t.parentField.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value)
				return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (was != activeInHierarchy)
				EngineLoop.Activate(this, value);
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			EngineLoop.components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Adds the [RequireComponent] types first; Awake and OnEnable run at once on an active object
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			if (activeInHierarchy)
				EngineLoop.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options, false); }
		public void BroadcastMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, true); }

		void Send(string methodName, object value, bool hasValue, SendMessageOptions options, bool children)
		{
			bool received = false;
			var targets = new List<Component>();
			Collect(targets, children);
			foreach (Component c in targets)
				received |= EngineLoop.Call(c, methodName, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		void Collect(List<Component> into, bool children)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in components)
				if (c is MonoBehaviour)
					into.Add(c);
			if (children)
				foreach (Transform child in t.children)
					child.gameObject.Collect(into, true);
		}

		/// <summary>
		/// Matches the whole name only, unlike Unity, which also reads a name containing '/' as a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>
		/// A tag that no object carries gives an empty array here, unlike Unity, which throws for a
		/// tag that is not defined in the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public partial class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }

		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value) { go.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		// OnEnable/OnDisable when the change matters on an active object
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				if (awoken && !destroyed && go.activeInHierarchy)
					EngineLoop.Call(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	// Positions are plain numbers: a child's world position is its parent's plus its local position (rotation and scale are not applied)
	public sealed class Transform : Component, IEnumerable
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.position + localPosition; }
			set { localPosition = parentField == null ? value : value - parentField.position; }
		}

		public Transform parent
		{
			get { return parentField; }
			set
			{
				Vector3 world = position;
				SetParentRaw(value);
				position = world;
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (parentField != null)
				parentField.children.Remove(this);
			parentField = value;
			if (value != null)
				value.children.Add(this);
		}

		public Transform root { get { return parentField == null ? this : parentField.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}

	public class ScriptableObject : Object
	{
		// Awake and OnEnable run on creation, as in the engine
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T so = (T)Activator.CreateInstance(typeof(T), true);
			EngineLoop.Call(so, "Awake", null, false);
			EngineLoop.Call(so, "OnEnable", null, false);
			return so;
		}
	}
}
