using UnityEngine;

/// <summary>
/// A component of which one instance lives: Instance returns the one in the scene, or creates a
/// GameObject holding it (kept across scene loads), runs the create hooks registered with
/// ValtelorManagementFactory, and initializes it once.
/// </summary>
public class SingletonScript<T> : MonoBehaviour where T : SingletonScript<T>
{
	private static T instance;
	private bool initialized;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<T>();
				ValtelorManagementFactory.Created<T>(go);
			}
			if (!instance.initialized)
				instance.Init();
			return instance;
		}
	}

	public static bool InstanceExists()
	{
		return instance != null;
	}

	protected virtual void Awake()
	{
		if (instance == null)
			instance = (T)this;
	}

	/// <summary>
	/// Runs InternalInit the first time only.
	/// </summary>
	public virtual void Init()
	{
		if (initialized)
			return;
		initialized = true;
		InternalInit();
	}

	protected virtual void InternalInit()
	{
	}
}
