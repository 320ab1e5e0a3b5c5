using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum MessageMode
{
	Immediate,
	Update,
	LateUpdate
}

/// <summary>
/// Delivers posted messages to every active, enabled MessageListener that registered the name:
/// now (Immediate), or in the Update / LateUpdate of the next frame, or after a delay in game time.
/// Created on first use and kept across scene loads.
/// </summary>
public class MessengerService : MonoBehaviour
{
	private static MessengerService instance;
	private List<KeyValuePair<int, MessageParams>> updateQueue = new List<KeyValuePair<int, MessageParams>>();
	private List<KeyValuePair<int, MessageParams>> lateUpdateQueue = new List<KeyValuePair<int, MessageParams>>();

	public static MessengerService Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("MessengerService");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MessengerService>();
			}
			return instance;
		}
	}

	public void PostMessage(string message)
	{
		PostMessage(new MessageParams(message), MessageMode.Update);
	}

	public void PostMessage(string message, MessageMode mode)
	{
		PostMessage(new MessageParams(message), mode);
	}

	public void PostMessage(MessageParams message)
	{
		PostMessage(message, MessageMode.Update);
	}

	public void PostMessage(MessageParams message, MessageMode mode)
	{
		switch (mode)
		{
		case MessageMode.Immediate:
			Deliver(message);
			break;
		case MessageMode.Update:
			updateQueue.Add(new KeyValuePair<int, MessageParams>(Time.frameCount, message));
			break;
		case MessageMode.LateUpdate:
			lateUpdateQueue.Add(new KeyValuePair<int, MessageParams>(Time.frameCount, message));
			break;
		}
	}

	public void PostDelayedMessage(string message, float delay)
	{
		PostDelayedMessage(new MessageParams(message), delay);
	}

	public void PostDelayedMessage(MessageParams message, float delay)
	{
		StartCoroutine(Delayed(message, delay));
	}

	private IEnumerator Delayed(MessageParams message, float delay)
	{
		yield return new WaitForSeconds(delay);
		Deliver(message);
	}

	private void Update()
	{
		Drain(updateQueue);
	}

	private void LateUpdate()
	{
		Drain(lateUpdateQueue);
	}

	/// <summary>
	/// Sends the messages posted in earlier frames, in posting order; those posted while sending
	/// wait for the next frame.
	/// </summary>
	private static void Drain(List<KeyValuePair<int, MessageParams>> queue)
	{
		int frame = Time.frameCount;
		List<MessageParams> due = queue.Where(e => e.Key < frame).Select(e => e.Value).ToList();
		queue.RemoveAll(e => e.Key < frame);
		foreach (MessageParams message in due)
			Deliver(message);
	}

	private static void Deliver(MessageParams message)
	{
		foreach (MessageListener listener in EngineLoop.All<MessageListener>().ToList())
		{
			if (listener != null && listener.enabled)
				listener.Receive(message);
		}
	}
}
