// Stand-in for NGUI's EventDelegate: a callback given as a delegate or as a method name on a MonoBehaviour.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	private MonoBehaviour target;
	private string methodName;
	private Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>
	/// Runs the callback; a named method is looked up on the target (private ones too), as NGUI does.
	/// Returns false when there is nothing to call (no method, or the target was destroyed).
	/// </summary>
	public bool Execute()
	{
		if (callback != null)
		{
			callback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
			return false;
		MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
			return false;
		}
		method.Invoke(target, null);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		// By index, so a callback may add to the list while it runs.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
				list[i].Execute();
		}
	}
}
