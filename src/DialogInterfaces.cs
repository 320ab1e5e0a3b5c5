using System.Collections.Generic;

/// <summary>
/// A dialog DialogManager draws (IMGUI) and finds by class name on objects tagged "Dialog".
/// </summary>
public interface IDialogRenderer
{
	int getDialogId();
	bool isActive();
	void setActive(bool active);
	int getDepth();
	void setDepth(int depth);
	void Draw();
	void showDialog(Dictionary<string, object> data);
}

public interface IDialogMessage
{
	string Message { get; set; }
}

public interface IDialogConfirmMessage
{
	string ConfirmMessage { get; set; }
}

public interface IDialogCompleteAction
{
	System.Action OnCompleteAction { get; set; }
}

public interface IDialogDuration
{
	float Duration { get; set; }
}
