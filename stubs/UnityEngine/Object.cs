// Stand-in for the engine's Object base class (engine null-equality after Destroy, Destroy/Instantiate/Find), attributes and small enums.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// An Object counts as null once its destroyed flag is set, and Instantiate rebuilds a
	/// GameObject tree by reflection over fields rather than through Unity's serializer, so which
	/// fields carry over follows CopyFields and Copy.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the frame
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !EngineLoop.doomed.Contains(obj))
				EngineLoop.doomed.Add(obj);
		}

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			// Any object is accepted and its root is marked, unlike Unity, which warns and ignores
			// objects that are not roots.
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			// Only components are searched, unlike Unity, which also returns other loaded objects
			// such as ScriptableObject instances.
			foreach (Component c in EngineLoop.components)
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
					return c;
			return null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : clone is Component ? ((Component)clone).transform : null;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		// Clones a GameObject (or a component's GameObject) with its components and children: public fields are copied
		// shallowly, references into the cloned hierarchy point at the clones; the clones then get Awake/OnEnable.
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			// Anything but a GameObject or component gets a shallow MemberwiseClone, so its lists
			// and other reference fields are shared with the original, unlike Unity, which copies
			// their serialized contents.
			if (source == null)
				return (Object)original.MemberwiseClone();
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (root.activeInHierarchy)
				EngineLoop.Activate(root, true);
			return original is Component ? map[original] : root;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.activeSelfField = source.activeSelfField;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
				go.transform.SetParentRaw(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			go.transform.rotation = source.transform.rotation;
			foreach (Component c in source.components)
				if (!(c is Transform))
					map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour)
				((Behaviour)to).enabledField = ((Behaviour)from).enabledField;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields of the game's own classes are never copied, even with
					// [SerializeField], unlike Unity; readonly and [NonSerialized] fields are
					// skipped as well.
					if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || t.Assembly == typeof(Object).Assembly))
						continue;
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
				}
		}

		// A reference into the cloned hierarchy becomes the clone's; lists, arrays and [Serializable] classes of the game
		// (e.g. a button's callbacks) are copied by value, as the engine serializes them, with the references inside remapped.
		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			Object mapped;
			if (v is Object)
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			if (v == null || depth > 7 || !ByValue(v.GetType().IsArray ? v.GetType().GetElementType() : v.GetType().IsGenericType && v is System.Collections.IList ? v.GetType().GetGenericArguments()[0] : v.GetType()))
				return v;
			if (v is Array)
			{
				Array array = (Array)((Array)v).Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return array;
			}
			if (v is System.Collections.IList)
			{
				var list = (System.Collections.IList)Activator.CreateInstance(v.GetType());
				foreach (object item in (System.Collections.IList)v)
					list.Add(Copy(item, map, depth + 1));
				return list;
			}
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			for (Type t = v.GetType(); t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
			return copy;
		}

		static bool ByValue(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum DeviceType { Unknown = 0, Desktop = 3 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public sealed class HideInInspector : Attribute { }
}
