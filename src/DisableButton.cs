/*
 * Turns listed UIButtons off and on when "Disable" or "Enable" messages arrive through the
 * required MessageListener, whose handlers Start registers.
 */
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class DisableButton : MonoBehaviour
{
	public const string DISABLE = "Disable";
	public const string ENABLE = "Enable";
	
	public const string BUTTON_NAME = "Button Game Object Name";
	
	private MessageListener listener;
	
	public UIButton[] buttons;
	
	void Start ()
	{
		this.listener = GetComponent<MessageListener>();
		this.listener.AddMessageAction(DISABLE, Disable);
		this.listener.AddMessageAction(ENABLE, Enable);
	}
	
	private void Disable(MessageParams msg)
	{
		foreach(UIButton button in buttons) 
		{
			// The target name is the message's BUTTON_NAME parameter; every listed button with
			// that name changes, and none change if no name matches.
			if(button.gameObject.name == msg.GetParameter<string>(DisableButton.BUTTON_NAME))
			{
				button.isEnabled = false;
			}
		} 
	}
	
	private void Enable(MessageParams msg)
	{
		foreach(UIButton button in buttons) 
		{
			if(button.gameObject.name == msg.GetParameter<string>(DisableButton.BUTTON_NAME))
			{
				button.isEnabled = true;
			}
		} 
	}
}
