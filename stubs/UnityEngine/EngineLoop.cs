// Stand-in for the engine's player loop: frames with simulated time, lifecycle messages by name, coroutines, Invoke timers, Destroy, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static bool inFrame;
		static string pendingScene;
		static AsyncOperation pendingOperation;

		static partial void BeginFrameHook();
		static partial void PhysicsHook();
		static partial void BeforeGUIHook();
		static partial void AfterGUIHook();

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name))
				sceneOrder.Add(name);
			scenes[name] = build;
		}

		// Inside a frame the load happens at the end of that frame; outside one, at once
		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pendingScene = name;
			if (!inFrame)
				LoadPending();
		}

		internal static AsyncOperation LoadSceneAsync(string name)
		{
			var op = new AsyncOperation();
			LoadScene(name);
			// Outside a frame the scene is already loaded by this point, so the operation is done
			// before it is returned, whereas in Unity an async load always finishes in a later
			// frame.
			if (pendingScene == name)
				pendingOperation = op;
			else
				op.isDone = true;
			return op;
		}

		static void LoadPending()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			Application.loadedLevelName = name;
			scenes[name]();
			if (pendingOperation != null)
				pendingOperation.isDone = true;
			pendingOperation = null;
			object level = sceneOrder.IndexOf(name);
			foreach (Component c in Live<MonoBehaviour>(false))
				Call(c, "OnLevelWasLoaded", level, true);
		}

		public static void Step(float deltaSeconds)
		{
			DestroyPending();
			inFrame = true;
			// Unlike Unity, the step is not capped by a maximum delta time, so one long step
			// advances Time.time by all of it.
			Time.deltaTime = deltaSeconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			BeginFrameHook();
			foreach (MonoBehaviour b in Live<MonoBehaviour>(true))
				if (!b.started && IsLive(b, true))
				{
					b.started = true;
					Call(b, "Start", null, false);
				}
			Message("Update");
			RunCoroutines(false);
			Message("LateUpdate");
			// Physics runs after LateUpdate here, whereas Unity runs FixedUpdate and the physics
			// step before Update.
			PhysicsHook();
			BeforeGUIHook();
			// OnGUI is sent once per frame here, whereas Unity sends it once for every GUI event,
			// Layout and Repaint included.
			Message("OnGUI");
			AfterGUIHook();
			RunCoroutines(true);
			foreach (Invocation i in invokes.ToArray())
				if (i.due <= Time.time && invokes.Remove(i) && !i.owner.destroyed)
					Call(i.owner, i.method, null, false);
			DestroyPending();
			inFrame = false;
			if (pendingScene != null)
				LoadPending();
		}

		// Destroy() takes effect at the end of the frame (or, outside a frame, before the next one starts)
		static void DestroyPending()
		{
			while (doomed.Count > 0)
			{
				Object o = doomed[0];
				doomed.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void Message(string method)
		{
			foreach (MonoBehaviour b in Live<MonoBehaviour>(true))
				if (b.started && IsLive(b, true))
					Call(b, method, null, false);
		}

		public static void Reset()
		{
			// Objects made by OnDisable/OnDestroy calls on the way (a singleton asked for again) go too.
			for (int before = -1; objects.Count > 0 && objects.Count != before; )
			{
				before = objects.Count;
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null)
						DestroyNow(go);
			}
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			pendingScene = null;
			pendingOperation = null;
			inFrame = false;
			Time.time = Time.deltaTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Application.loadedLevelName = "";
			PlayerPrefs.Reload();
		}

		// Live, active-in-hierarchy components of type T, in creation order
		public static IEnumerable<T> All<T>() where T : Component
		{
			return Live<T>(false);
		}

		// A GameObject kept out of the scene (like an engine prefab asset): no lifecycle, not found, kept across loads; Instantiate makes live copies
		public static GameObject NewPrefab(string name)
		{
			return new GameObject(name) { prefab = true, keepOnLoad = true };
		}

		static List<T> Live<T>(bool enabledOnly) where T : Component
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T && IsLive(c, enabledOnly))
					list.Add((T)c);
			return list;
		}

		static bool IsLive(Component c, bool enabledOnly)
		{
			return !c.destroyed && c.go.activeInHierarchy && (!enabledOnly || !(c is Behaviour) || ((Behaviour)c).enabledField);
		}

		internal static void Awaken(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake", null, false);
			}
			if (c is Behaviour && ((Behaviour)c).enabledField && !c.destroyed)
				Call(c, "OnEnable", null, false);
		}

		// The object's active-in-hierarchy state changed: Awake/OnEnable or OnDisable (and its coroutines stop) down the tree
		internal static void Activate(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed)
					continue;
				if (active)
					Awaken(c);
				else if (c is Behaviour && c.awoken)
				{
					if (((Behaviour)c).enabledField)
						Call(c, "OnDisable", null, false);
					StopCoroutines(c as MonoBehaviour, co => true);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfField)
					Activate(child.gameObject, active);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				go.transform.SetParentRaw(null);
				objects.Remove(go);
			}
			else if (obj is Component)
			{
				if (obj is Transform)
					return;
				DestroyComponent((Component)obj);
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			if (c.awoken && c.go.activeInHierarchy)
			{
				if (c is Behaviour && ((Behaviour)c).enabledField)
					Call(c, "OnDisable", null, false);
				Call(c, "OnDestroy", null, false);
			}
			c.destroyed = true;
			c.go.components.Remove(c);
			components.Remove(c);
			StopCoroutines(c as MonoBehaviour, co => true);
			invokes.RemoveAll(i => i.owner == (object)c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && match(co))
					co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && (co.waitFor is WaitForEndOfFrame) == endOfFrame && (endOfFrame || Ready(co)))
					Resume(co);
			coroutines.RemoveAll(co => co.done);
		}

		static bool Ready(Coroutine co)
		{
			if (co.yieldFrame >= Time.frameCount)
				return false;
			object w = co.waitFor;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			if (w is CustomYieldInstruction)
				return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return true;
		}

		// Runs a coroutine to its next yield and records what it waits for (a nested IEnumerator runs as its own coroutine)
		internal static void Resume(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					foreach (Coroutine waiting in coroutines.ToArray())
						if (waiting.waitFor == co && !waiting.done)
							Resume(waiting);
					return;
				}
			}
			catch (Exception e)
			{
				co.done = true;
				Debug.LogException(e);
				return;
			}
			object w = co.routine.Current;
			co.yieldFrame = Time.frameCount;
			if (w is WaitForSeconds)
				co.resumeAt = Time.time + ((WaitForSeconds)w).seconds;
			else if (w is IEnumerator && !(w is CustomYieldInstruction))
				w = co.owner.StartCoroutine((IEnumerator)w, null);
			co.waitFor = w;
		}

		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
		{
			MethodInfo[] methods;
			string key = type.FullName + ":" + name;
			if (!methodCache.TryGetValue(key, out methods))
			{
				var found = new List<MethodInfo>();
				for (Type t = type; t != typeof(Component) && t != typeof(Object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
							found.Add(m);
				methodCache[key] = methods = found.ToArray();
			}
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 0)
					none = none ?? m;
				else if (one == null && (value == null ? !p[0].ParameterType.IsValueType || !hasValue : p[0].ParameterType.IsInstanceOfType(value)))
					one = one ?? m;
			}
			return hasValue ? one ?? none : none ?? one;
		}

		// Calls a message method by name (private too) like the engine; an IEnumerator result runs as a coroutine
		internal static bool Call(object target, string name, object value, bool hasValue)
		{
			MethodInfo m = FindMethod(target.GetType(), name, value, hasValue);
			if (m == null)
				return false;
			try
			{
				ParameterInfo[] p = m.GetParameters();
				object result = m.Invoke(target, p.Length == 0 ? null : new[] { hasValue ? value : (p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null) });
				if (result is IEnumerator && target is MonoBehaviour)
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}
}
