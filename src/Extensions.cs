/*
 * Extension helpers that send string messages and timed dialogs through MessengerService, plus
 * null checks and delegate invocations that do nothing when there are no subscribers.
 */
using UnityEngine;

public static class Extensions {
	/// <summary>
	/// Builds the message from the dialog info, then sets its "Prefab" to the manager's
	/// timed-dialog prefab and its "ConfirmMessage" to "timedDialogComplete" before posting it.
	/// </summary>
	public static void ShowTimedDialog(this DialogManager dm, TimedDialogInfo info) {
		MessageParams mp = info.CreateMessage();
		mp["Prefab"] = dm.timedDialogPrefab;
		mp["ConfirmMessage"] = "timedDialogComplete";
		MessengerService.Instance.PostMessage(mp);
	}
	
	public static void PostMessage(this string message){
		MessengerService.Instance.PostMessage(message);
	}
	
	public static void PostMessageImmediately(this string message){
		MessengerService.Instance.PostMessage(message, MessageMode.Immediate);
	}
	
	public static void PostMessageLateUpdate(this string message){
		MessengerService.Instance.PostMessage(message, MessageMode.LateUpdate);
	}
	
	/// <summary>
	/// Unlike the other posting helpers, this one does nothing when MessengerService.Instance is
	/// null.
	/// </summary>
	public static void PostDelayedMessage(this string message, float delay) {
		if(MessengerService.Instance != null) {
			MessengerService.Instance.PostDelayedMessage(message, delay);
		}
	}
	
	/// <summary>
	/// For an unconstrained T this compares references, so it does not use UnityEngine.Object's
	/// overloaded null check.
	/// </summary>
	public static bool IsNull<T>(this T obj)
	{
		return (obj == null);
	}
	
	public static bool IsNotNull<T>(this T obj)
	{
		return (obj != null);
	}
	
	/// <summary>
	/// Each SafeFire overload calls the delegate only when it is non-null, so an event without
	/// subscribers can be fired without an explicit check.
	/// </summary>
	public static void SafeFire<TEventArgs>(this System.EventHandler<TEventArgs> theEvent, object obj, TEventArgs theEventArgs) where TEventArgs : System.EventArgs 
	{
		if(theEvent != null){
			theEvent(obj, theEventArgs);
		}
	}
	
	public static void SafeFire<T1, T2>(this System.Action<T1, T2> theEvent, T1 obj1, T2 obj2) 
	{
		if(theEvent != null){
			theEvent(obj1, obj2);
		}
	}
	
	public static void SafeFire<T>(this System.Action<T> theEvent, T obj) 
	{
		if(theEvent != null){
			theEvent(obj);
		}
	}
	
	public static void SafeFire(this System.Action theEvent) 
	{
		if(theEvent != null){
			theEvent();
		}
	}
}
