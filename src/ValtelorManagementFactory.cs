using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Factory scripts (IFactoryScript.Register) register a hook here that runs when SingletonScript
/// creates the singleton of that type.
/// </summary>
public static class ValtelorManagementFactory
{
	private static Dictionary<Type, Action<GameObject>> createMethods = new Dictionary<Type, Action<GameObject>>();

	public static void RegisterCreateMethod<T>(Action<GameObject> method)
	{
		Action<GameObject> existing;
		createMethods.TryGetValue(typeof(T), out existing);
		createMethods[typeof(T)] = existing + method;
	}

	public static void Created<T>(GameObject go)
	{
		Action<GameObject> method;
		if (createMethods.TryGetValue(typeof(T), out method) && method != null)
			method(go);
	}
}

public interface IFactoryScript
{
	void Register();
}
