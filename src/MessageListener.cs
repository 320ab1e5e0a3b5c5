using System.Collections.Generic;
using UnityEngine;

public delegate void ListenerAction(MessageParams message);

/// <summary>
/// Receives the messages MessengerService posts, for each name it registered, while its object is
/// active and it is enabled.
/// </summary>
public class MessageListener : MonoBehaviour
{
	private Dictionary<string, ListenerAction> actions = new Dictionary<string, ListenerAction>();

	public void AddMessageAction(string message, ListenerAction action)
	{
		ListenerAction existing;
		actions.TryGetValue(message, out existing);
		actions[message] = existing + action;
	}

	/// <summary>
	/// Runs the actions registered for the message's name; true if there were any.
	/// </summary>
	public bool Receive(MessageParams message)
	{
		ListenerAction action;
		if (message == null || message.message == null || !actions.TryGetValue(message.message, out action) || action == null)
			return false;
		action(message);
		return true;
	}
}
