/*
 * Runs a coin toss: the face that will land up is picked at random when the scene starts, and the
 * left player calls heads (0) or tails (1). After the coin animation, the call is compared with
 * that face to pick a winner. The winner then chooses Save or Shoot, which is stored under the
 * Offense key in PlayerPrefs as the side that attacks, before the scene named by _NextLevel loads.
 * Dialogs are requested and answered through messages whose names are registered on the
 * MessageListener.
 */
using UnityEngine;

public class CoinToss:Parent{
	public Texture2D[] texarray;
	public GameObject coin;
	public GameObject coinMesh;
	
	public GameObject ChoiceDialogPrefab;
	public GameObject InfoDialogPrefab;
	

	public Team leftSide_Team;
	public Team rightSide_Team;

	public Team winner;

	protected int choice;
	protected int upFace;
	protected int downFace;
	protected string message;

	protected MessageListener messageListener;
	
	protected string _NextLevel;
	
	public virtual void Start () {
		
		AudioListener.volume = PlayerPrefs.GetFloat ("SOUND_VALUE", 1.0F);
		
		// Random.Range(0, 10000) % 2 gives 0 or 1. choice starts at 2, which matches neither face,
		// so a CheckResult run before any call would give the right side the win.
		createDiceFaces (Random.Range (0, 10000) % 2);
		choice = 2;
		
		leftSide_Team.setSide (Sides.LEFT_SIDE, false);
		rightSide_Team.setSide (Sides.RIGHT_SIDE, false);
		
		message = "Call the coin toss, " +leftSide_Team.userName+".";
		
		InitListenerActions ();
	}
	
	protected virtual void createDiceFaces (int topFace)
	{
		upFace = topFace;
		if (upFace == 0) {
			downFace = 1;
		} else {
			downFace = 0;
		}
		
		// The coin mesh needs at least three materials: index 2 shows the up face and index 0 the
		// down face.
		coinMesh.renderer.materials [2].mainTexture = texarray [upFace];
		coinMesh.renderer.materials [0].mainTexture = texarray [downFace];
	}

	protected virtual void StartCoinTossAnimation(int choiceMade)
	{
		MessageParams message=new MessageParams("DisableMenu");
		MessengerService.Instance.PostMessage(message,MessageMode.Immediate);
		DialogManager.Instance.HideLoading();
		coin.animation.Play ("idle");
		choice = choiceMade;
		// The wait is the animation's default clip length plus two seconds, and CheckResult is
		// invoked by name.
		Invoke ("CheckResult", coin.animation.clip.length+2);
	}
	
	public enum GamePlayType:int{
		DEFENSE,
		OFFENSE
	}
	
	
	
	public virtual void CheckResult ()
	{
		// Example: the up face is 1 and the player picked Tails (1), so the left side wins; any
		// mismatch gives the win to the right side.
		if (choice == upFace) {
			winner = leftSide_Team;
			
		} else {
			winner = rightSide_Team;
			
		}
		
		message=winner.userName+" wins!";
		Invoke ("ShowCoinTossOptionsSelection",0.1f);
	}


	protected void InitListenerActions()
	{
		// The null check registers the handlers only once, even if this is called again.
		if (messageListener.IsNull ()) {
			messageListener = GetComponent<MessageListener>();
			messageListener.AddMessageAction("HeadsSelected", HeadsSelected);
			messageListener.AddMessageAction("TailsSelected", TailsSelected);
			messageListener.AddMessageAction("InfoDismissed", InfoDismissed);
			messageListener.AddMessageAction("DefenseSelected", DefenseSelected);
			messageListener.AddMessageAction("OffenseSelected", OffenseSelected);
		}
	}
	
	public void HeadsSelected(MessageParams mp)
	{
		StartCoinTossAnimation(0);
	}

	public void TailsSelected(MessageParams mp)
	{
		StartCoinTossAnimation(1);
	}
	
	public void DefenseSelected(MessageParams mp)
	{
		
        MessageParams message=new MessageParams("DisableMenu");
        MessengerService.Instance.PostMessage(message,MessageMode.Immediate);
        DefenseButtonAction ();
		ExitCoinToss ();
	}
	
	public  void OffenseSelected(MessageParams mp)
	{
		MessageParams message=new MessageParams("DisableMenu");
		MessengerService.Instance.PostMessage(message,MessageMode.Immediate);
		OffenseButtonAction ();
		ExitCoinToss ();
	}
	
	public virtual void InfoDismissed(MessageParams mp)
	{
		MessageParams message=new MessageParams("DisableMenu");
		MessengerService.Instance.PostMessage(message,MessageMode.Immediate);
		ExitCoinToss ();
	}

	protected void ExitCoinToss()
	{

		// Both selection handlers store the choice in PlayerPrefs before calling this, so the
		// value is written before the next scene loads; InfoDismissed leaves without writing it.
		Application.LoadLevel(_NextLevel);
	}
	

	public virtual void ShowCoinTossSelection ()
	{
		MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = ChoiceDialogPrefab;
		mp["Text"] = message;
        mp["ChoiceOneText"] = "Heads";
        mp["ChoiceTwoText"] = "Tails";
        mp["ChoiceOneMessage"] = "HeadsSelected";
        mp["ChoiceTwoMessage"] = "TailsSelected";
		
		MessengerService.Instance.PostMessage(mp,MessageMode.Immediate);
	}
	

	public  virtual void ShowCoinTossOptionsSelection()
	{

		// Re-enables the menu that was disabled when the toss animation started, before the choice
		// dialog is posted.
		MessageParams enableParams=new MessageParams("EnableMenu");
		MessengerService.Instance.PostMessage(enableParams,MessageMode.Immediate);

		MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = ChoiceDialogPrefab;
		mp["Text"] = message;
        mp["ChoiceOneText"] = "Save";
        mp["ChoiceTwoText"] = "Shoot";
        mp["ChoiceOneMessage"] = "DefenseSelected";
        mp["ChoiceTwoMessage"] = "OffenseSelected";
		
		MessengerService.Instance.PostMessage(mp,MessageMode.Immediate);
	}

	public virtual  void OffenseButtonAction ()
	{
		if(winner==leftSide_Team){
			PlayerPrefs.SetString("Offense","Left");
		}else{
			PlayerPrefs.SetString("Offense","Right");
		}
		message=winner.userName+" selected Offense.";
	}



	public virtual void DefenseButtonAction ()
	{
		// Choosing defense gives offense to the other side: if the right side wins and picks Save,
		// Offense is set to Left.
		if(winner==leftSide_Team){
			PlayerPrefs.SetString("Offense","Right");
		}else{
			PlayerPrefs.SetString("Offense","Left");
		}
		message=winner.userName+" selected Defense.";
	}

}
