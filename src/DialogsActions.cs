/*
 * Creates and removes dialog objects when messages arrive through the required MessageListener
 * component. Start registers one handler per message name. A regular dialog first closes the one
 * it tracks, then instantiates the prefab passed under the Prefab parameter, calls its Setup
 * method with the same parameters and parents it under this object. Modal dialogs are built the
 * same way but kept only in a local, so DestroyDialog never closes them.
 */
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class DialogsActions : MonoBehaviour 
{
	public const string CREATE_DIALOG 	  = "CreateDialog";
	public const string CREATE_DIALOG_MODAL = "CreateModalDialog";
	public const string DESTROY_DIALOG 	  = "DestroyDialog";

	public const string DIALOG_PREFAB    = "Prefab";
	public const string DIALOG_INSTANCE  = "Dialog Instance";

	MessageListener listener = null;
	GameObject activeDialog = null;
	GameObject activePrefab = null;

	public void Start () 
	{
		listener = GetComponent <MessageListener>();

		// Handlers are registered in Start, so messages posted before this component starts are
		// not handled here.
		listener.AddMessageAction(CREATE_DIALOG, new ListenerAction(onCreateDialog));
		listener.AddMessageAction(CREATE_DIALOG_MODAL, new ListenerAction(onCreateDialogModal));
		listener.AddMessageAction(DESTROY_DIALOG, new ListenerAction(onDestroyDialog));
	}

	private void onCreateDialog(MessageParams mp)
	{
		GameObject dialogPrefab = mp.GetParameter<GameObject>(DIALOG_PREFAB);

		// The cast selects the MessageParams overload, which cannot be chosen by a bare null. With
		// no parameters, any tracked dialog is closed whatever prefab it came from.
		onDestroyDialog((MessageParams)null);

		activeDialog = Instantiate(dialogPrefab) as GameObject;
		activePrefab = dialogPrefab;

		try 
		{
			activeDialog.SendMessage ("Setup", mp, SendMessageOptions.DontRequireReceiver);
			// Setting the parent keeps world scale by changing localScale, so the scale is reset
			// to one afterwards to take on this object's scale.
			activeDialog.transform.parent = this.transform;
			activeDialog.transform.localScale = Vector3.one;
		} 
		catch (System.Exception e)
		{
			Debug.Log ("Need to implete a Setup method for the dialog game object being created");
			Debug.LogException (e);
			DestroyImmediate (activeDialog);
		}
	}
	private void onCreateDialogModal (MessageParams mp)
	{
		GameObject dialogPrefab = mp.GetParameter<GameObject>(DIALOG_PREFAB);
		
		// This instance is never stored in activeDialog, so neither destroy handler here ever
		// removes it.
		GameObject activeDialogCache = Instantiate(dialogPrefab) as GameObject;
		
		try 
		{
			activeDialogCache.SendMessage("Setup", mp, SendMessageOptions.DontRequireReceiver);
			activeDialogCache.transform.parent = transform;
			activeDialogCache.transform.localScale = Vector3.one;
		} 
		catch (System.Exception e)
		{
			Debug.Log ("Need to implete a Setup method for the modal dialog game object being created");
			Debug.LogException (e);
			DestroyImmediate (activeDialogCache);
		}
	}

	/// <summary>
	/// With a Dialog Instance parameter only that object is destroyed, and only if it is the active
	/// one; otherwise the active dialog is closed, with a Dialog Prefab parameter (HideLoading names
	/// the loading one) only if it was made from that prefab.
	/// </summary>
	private void onDestroyDialog(MessageParams mp)
	{
		if ( mp.IsNotNull() && mp.HasParameter<GameObject>(DIALOG_INSTANCE) )
		{
			onDestroyDialog(mp.GetParameter<GameObject>(DIALOG_INSTANCE));
		}
		else 
		{
			// The prefab is compared as an object reference. Example: the active dialog was made
			// from prefab A; a DestroyDialog carrying prefab B leaves it open, while one carrying
			// A or no prefab closes it.
			if( activeDialog != null && (mp == null || mp[DIALOG_PREFAB] == null || mp[DIALOG_PREFAB] == (object)activePrefab) )
			{
				Destroy(activeDialog);
			}
		}
	}

	private void onDestroyDialog(GameObject go)
	{
		// Destroy takes effect at the end of the frame and activeDialog is not cleared. Unity's
		// overloaded == makes the destroyed object compare equal to null in later checks.
		if( activeDialog == go )
		{
			Destroy(activeDialog);
		}
	}
}
