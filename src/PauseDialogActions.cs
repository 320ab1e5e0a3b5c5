using UnityEngine;

/// <summary>
/// The in-game pause dialog (shown and hidden by GameplayMenuActions): a text and two choices, each
/// posting the message it was set up with. A choice can arrive disabled (a pause started on the
/// other device).
/// </summary>
public class PauseDialogActions : MonoBehaviour
{
	public UILabel messageLabel;
	public UILabel choiceOneLabel;
	public UILabel choiceTwoLabel;
	public UIButton choiceOneButton;
	public UIButton choiceTwoButton;

	private string choiceOneMessage;
	private string choiceTwoMessage;

	public void Setup(MessageParams mp)
	{
		messageLabel.text = mp.GetParameter<string>("Text");
		choiceOneLabel.text = mp.GetParameter<string>("ChoiceOneText");
		choiceTwoLabel.text = mp.GetParameter<string>("ChoiceTwoText");
		choiceOneMessage = mp.GetParameter<string>("ChoiceOneMessage");
		choiceTwoMessage = mp.GetParameter<string>("ChoiceTwoMessage");
		choiceOneButton.isEnabled = !mp.HasParameter<bool>("ChoiceOneEnabled") || mp.GetParameter<bool>("ChoiceOneEnabled");
		choiceTwoButton.isEnabled = !mp.HasParameter<bool>("ChoiceTwoEnabled") || mp.GetParameter<bool>("ChoiceTwoEnabled");
	}

	public void OnClickChoiceOne()
	{
		MessengerService.Instance.PostMessage(choiceOneMessage, MessageMode.Immediate);
	}

	public void OnClickChoiceTwo()
	{
		MessengerService.Instance.PostMessage(choiceTwoMessage, MessageMode.Immediate);
	}
}
