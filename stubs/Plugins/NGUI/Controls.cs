// Stand-in for NGUI's input controls (UIButton, UIToggle, UIInput): state and callbacks, driven from the console screen.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public string normalSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// NGUI sends OnClick to the pressed object; the button runs its delegates if it is enabled.
	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles with the same non-zero group form a radio set: one is on, a click on it keeps it on.</summary>
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool isOn;

	public bool value
	{
		get { return isOn; }
		set
		{
			if (value == isOn || (!value && group != 0))
				return;
			Set(value);
		}
	}

	private void Set(bool state)
	{
		if (state && group != 0)
		{
			foreach (UIToggle other in EngineLoop.All<UIToggle>())
			{
				if (other != this && other.group == group && other.isOn)
					other.Set(false);
			}
		}
		isOn = state;
		UIToggle previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}
