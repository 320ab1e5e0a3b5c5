/*
 * Runs the coin toss against the computer, showing the selection shortly after start. If the
 * player's call matches the upper face, the left side wins and picks from the options. Otherwise
 * the right side wins, its play choice is made at random, and a result dialog appears.
 */
using UnityEngine;

public class AICoinToss : CoinToss 
{

    public override void Start()
    {
      base.Start ();
	  _NextLevel = "AIGamePlay";
        Invoke("ShowCoinTossSelection", 0.1f);
    }

    public override void CheckResult()
    {
       if (this.choice.Equals(upFace))
        {
            winner = leftSide_Team;
            message = winner.userName + " wins!";
            ShowCoinTossOptionsSelection();
        }
        else
        {
            winner = rightSide_Team;
            string tempMsg = winner.userName + " wins! ";
            // Yields 0 or 1, and a case runs only when that number equals the integer value of
            // DEFENSE or OFFENSE.
            int randomInt = Random.Range(0,10000)%2;
            switch (randomInt)
            {
                case (int) GamePlayType.DEFENSE:
                    DefenseButtonAction();
                    break;
                case (int)GamePlayType.OFFENSE:
                    OffenseButtonAction();
                    break;
            }

            message = tempMsg + message;
            ShowCoinTossResultInfo();
        }
    }

    private void ShowCoinTossResultInfo()
    {
        MessageParams enableParams = new MessageParams("EnableMenu");
        MessengerService.Instance.PostMessage(enableParams, MessageMode.Immediate);
        MessageParams dialogParams = new MessageParams("CreateDialog");
        dialogParams["Prefab"] = InfoDialogPrefab;
        dialogParams["Text"] = message;
        dialogParams["ButtonText"] = "OK";
        dialogParams["ButtonMessage"] = "InfoDismissed";
        MessengerService.Instance.PostMessage(dialogParams, MessageMode.Immediate);
    }
}
