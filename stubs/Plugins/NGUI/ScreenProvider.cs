// Stand-in for NGUI's camera-driven input: lists enabled labels, buttons, toggles and inputs on the console screen.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

internal static class NGUIScreen
{
	[ModuleInitializer]
	internal static void Register()
	{
		ScreenControls.Providers.Add(List);
	}

	private static IEnumerable<ScreenControl> List()
	{
		List<ScreenControl> controls = new List<ScreenControl>();
		foreach (MonoBehaviour widget in EngineLoop.All<MonoBehaviour>())
		{
			if (!widget.enabled)
				continue;
			UIButton button = widget as UIButton;
			UIToggle toggle = widget as UIToggle;
			UIInput input = widget as UIInput;
			UILabel label = widget as UILabel;
			if (button != null)
			{
				controls.Add(new ScreenControl { Kind = "button", Text = LabelOf(button.transform) ?? button.name, Click = () =>
				{
					if (button.isEnabled)
						button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				} });
			}
			else if (toggle != null)
			{
				controls.Add(new ScreenControl { Kind = "toggle", Text = LabelOf(toggle.transform) ?? toggle.name, On = toggle.value, Click = () => toggle.value = !toggle.value });
			}
			else if (input != null)
			{
				controls.Add(new ScreenControl { Kind = "textfield", Text = input.value, Type = v => input.value = v });
			}
			else if (label != null && !string.IsNullOrEmpty(label.text) && !InControl(label.transform))
			{
				controls.Add(new ScreenControl { Kind = "label", Text = label.text });
			}
		}
		return controls;
	}

	// Text of the first UILabel on the object or below it.
	private static string LabelOf(Transform t)
	{
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
			return label.text;
		for (int i = 0; i < t.childCount; i++)
		{
			string text = LabelOf(t.GetChild(i));
			if (text != null)
				return text;
		}
		return null;
	}

	// A label inside a button, toggle or input is shown as that control's text.
	private static bool InControl(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (t.GetComponent<UIButton>() != null || t.GetComponent<UIToggle>() != null || t.GetComponent<UIInput>() != null)
				return true;
		}
		return false;
	}
}
