/*
 * Fills an end-of-period or end-of-game dialog with stats for the left and right teams, and posts
 * a message when the back button is pressed. Setup receives the dialog creator's parameters and
 * sets the title and button text. OnEnable finds both Team objects by scene name and writes their
 * names, mascot sprites, shots, blocks, goals and accuracy labels. OnClickBack posts the stored
 * message and destroys the dialog.
 */
using UnityEngine;

public class EndQuarterDialogActions : MonoBehaviour 
{
	public const string BACK_MSG = "BackMessage";
    public const string CURRENT_PERIOD = "CurrentQuarter";
    /// <summary>
    /// Two decimal places; e.g. 66.666 shows as 66.67%.
    /// </summary>
    private const string decimalFormat = "0.00";

    public UILabel Title;

	public UILabel LTeamName;
    public string LTeamLeague;
	public UISprite LTeamLogo;
	public UILabel LShots;
	public UILabel LBlocks;
	public UILabel LBlocksAcc;
	public UILabel LGoals;
	public UILabel LGoalAcc;

	public UILabel RTeamName;
    public string RTeamLeague;
	public UISprite RTeamLogo;
	public UILabel RShots;
	public UILabel RBlocks;
	public UILabel RBlocksAcc;
    public UILabel RGoals;
	public UILabel RGoalAcc;

    public UIButton BackButton;
    public UILabel BackButtonLabel;

    Team leftTeam, rightTeam;

	string backMessage;
    int currentPeriod;

    public void Setup(MessageParams mp) 
	{
		backMessage   = mp.GetParameter<string>(BACK_MSG);
        currentPeriod = mp.GetParameter<int>(CURRENT_PERIOD);
        // CurrentQuarter 0 shows End of Game with DONE; any other value shows End of Period with
        // BACK.
        if (currentPeriod == 0)
        {
            Title.text = "End of Game";
            BackButtonLabel.text = "DONE";
        }
        else
        {
            Title.text = "End of Period";
            BackButtonLabel.text = "BACK";

        }
	}

	/// <summary>
	/// Runs as the instance is created and enabled, which happens before Setup is sent, so the
	/// stats are filled before the title is set.
	/// </summary>
	void OnEnable()
	{
        // Both teams are found by object name each time the dialog is enabled; the objects must
        // exist in the scene then.
        leftTeam = GameObject.Find("LeftSide_Team").GetComponent<Team>();
        LTeamName.text = leftTeam.GetUserName();
        LTeamLeague = PlayerPrefs.GetString("L_USER_LEAGUE");
        // The atlas comes from the league saved in PlayerPrefs for that side, and the sprite comes
        // from the team's mascot.
        LTeamLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(LTeamLeague);
		LTeamLogo.spriteName = leftTeam.GetMascot();
		LShots.text = leftTeam.GetShots().ToString();
		LBlocks.text = leftTeam.GetBlocksCompleted().ToString();
		LBlocksAcc.text = leftTeam.GetBlockAccuracy().ToString(decimalFormat) + "%";
		LGoals.text = leftTeam.GetGoals().ToString();
		LGoalAcc.text = leftTeam.GetGoalAccuracy().ToString(decimalFormat) + "%";

        rightTeam = GameObject.Find("RightSide_Team").GetComponent<Team>();
        RTeamName.text = rightTeam.GetUserName();
        RTeamLeague = PlayerPrefs.GetString("R_USER_LEAGUE");
        RTeamLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(RTeamLeague);
		RTeamLogo.spriteName = rightTeam.GetMascot();
		RShots.text = rightTeam.GetShots().ToString();
		RBlocks.text = rightTeam.GetBlocksCompleted().ToString();
		RBlocksAcc.text = rightTeam.GetBlockAccuracy().ToString(decimalFormat) + "%";
		RGoals.text = rightTeam.GetGoals().ToString();
		RGoalAcc.text = rightTeam.GetGoalAccuracy().ToString(decimalFormat) + "%";

        BackButton.isEnabled = true;
	}

	public void OnClickBack()
	{
        Debug.Log("OnClickBack EndQuarterMenu");
		// Posts the message received in Setup; Destroy then removes this dialog at the end of the
		// frame.
		MessengerService.Instance.PostMessage( backMessage, MessageMode.Immediate);
		Destroy(gameObject);
	}
}
