/*
 * Holds a timed dialog's message, confirm message, completion action and duration. Each is a plain
 * read/write property over a private field, which lets the class serve the dialog interfaces it
 * declares.
 */
using UnityEngine;

public class TimedDialogInfo : BaseDialogInfo, IDialogMessage, IDialogConfirmMessage, IDialogCompleteAction, IDialogDuration {
	
	private string _message;
	private string _confirmMessage;
	private System.Action _onComplete;
	private float _duration;
	
	public string Message {
		get {
			return this._message;
		}
		set {
			this._message = value;
		}
	}
	
	public string ConfirmMessage {
		get {
			return this._confirmMessage;
		}
		set {
			this._confirmMessage = value;
		}
	}
	
	public System.Action OnCompleteAction {
		get {
			return this._onComplete;
		}
		set {
			this._onComplete = value;
		}
	}
	
	public float Duration {
		get {
			return this._duration;
		}
		set {
			this._duration = value;
		}
	}
}
