/*
 * Runs a match against the computer, with the local device always on the left side. Skill values
 * for the AI striker and blocker are rolled from the saved AI_SKILL_LEVEL before the base
 * controller starts. When the dice animation finishes on the right side's turn, the AI striker
 * flicks at a random current target after a random delay. Analytics overrides pass events on only
 * for single-player or tournament games while the left side is active.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;

public class AIGameController:GameController
{
	private AiStrikerController aiStrikerController;
	private AIBlockerController aiBlockerController;
	public float minAIStrikerWait = 1.0f;
	public float maxAIStrikerWait = 5.0f;

	public override void Start ()
	{
		// The casts give null if the assigned controllers are not the AI subclasses, and the skill
		// setters would then throw. Both setters run before base.Start, so skills are in place
		// before any base start-up runs.
		aiStrikerController=strikerController as AiStrikerController;
		aiBlockerController=blockerController as AIBlockerController;
		SetStrikerSkill ();
		SetBlockerSkill ();
		base.Start ();
	}
	
	private void SetStrikerSkill ()
	{
		int level = PlayerPrefs.GetInt ("AI_SKILL_LEVEL", 0);
		// Random.Range with int bounds excludes the top, giving 1..100, so the remainder is 0..4.
		// Level 0 or any unlisted level yields 70..74, level 1 yields 80..84, level 2 yields
		// 90..94 and level 3 yields 100..104.
		int skill = Random.Range (1, 101) % 5;
		switch(level) {
		case 1:
			skill += 80;
			break;
		case 2:
			skill += 90;
			break;
		case 3:
			skill += 100;
			break;
		default:
			skill += 70;
			break;
		}
		
		aiStrikerController.skill = skill;
	}
	
	private void SetBlockerSkill ()
	{
		int level = PlayerPrefs.GetInt ("AI_SKILL_LEVEL", 0);
		// Uses the same 0..4 roll as the striker on lower bases: 20..24 by default, then 40..44,
		// 60..64 and 80..84 for levels 1 to 3.
		int skill = Random.Range (1, 101) % 5;
		switch(level) {
		case 1:
			skill += 40;
			break;
		case 2:
			skill += 60;
			break;
		case 3:
			skill += 80;
			break;
		default:
			skill += 20;
			break;
		}
		
		aiBlockerController.skill = skill;
	}
	
	public override void enableUserPlay (bool isEnabled)
	{
		base.enableUserPlay (isEnabled);
		if (activeTeam == rightSide_Team) { 

		}
	}
	
	public override void DiceAnimationCompleted (bool checkForTackle)
	{
		base.DiceAnimationCompleted (checkForTackle);
		shooterAnimation.Play ("idle");
		if (activeTeam == rightSide_Team) {
			// The float overload of Random.Range can return either bound. flickStriker is invoked
			// by name, so renaming that method breaks the AI turn.
			float time = Random.Range (minAIStrikerWait, maxAIStrikerWait);
			Invoke ("flickStriker", time);
		}

	}
	
	private void flickStriker ()
	{
		List<GameObject> effectiveTargets = getCurrentTargets ();
		
		// A null or empty target list skips the shot, leaving the AI turn without a flick.
		if (effectiveTargets != null && effectiveTargets.Count > 0) {
			int index = Random.Range (0, effectiveTargets.Count);
			aiStrikerController.flickStriker (effectiveTargets [index]);
		}

	}

	protected override void quitMenuYesButtonAction ()
	{
		if (GameTypeIsSinglePlayer (true)) {
			// Passes true only when the left side has strictly more goals, so a tie counts as not
			// winning.
			scoreHandler.OnQuit (gameType, (leftSide_Team.goals > rightSide_Team.goals));
		}
		base.quitMenuYesButtonAction ();
	}

    public override bool IsLocalDeviceLeftSide() {
		return true;
    }

    protected override void SendAnalyticForCompletion() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForCompletion ();
		}
    }

    protected override void SendAnalyticForIncompletion() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForIncompletion ();
		}
    }

    protected override void SendAnalyticForGoal() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForGoal ();
		}
    }

    protected override void SendAnalyticForShot() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForShot ();
		}
    }

    protected override void SendAnalyticForTurnover() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForTurnover ();
		}
    }

    protected override void SendAnalyticForPenalty() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForPenalty ();
		}
    }

    protected override void SendAnalyticForQuit() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForQuit ();
		}
    }

    protected override void SendAnalyticForPeriodStart(int period) {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForPeriodStart (period);
		}
    }

    protected override void SendAnalyticForPeriodComplete(int period) {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForPeriodComplete (period);
		}
    }

    protected override void SendAnalyticForGameOver() {
		if (GameTypeIsSinglePlayer (true) && activeTeam == leftSide_Team) {
			base.SendAnalyticForGameOver ();
		}
    }

    public override bool GameTypeIsMultiplayer(bool checkTournamentAlso) {
		return false;
    }

    public override bool GameTypeIsSinglePlayer(bool checkTournamentAlso) {
		// With checkTournamentAlso, TOURNAMENT games count as single-player too; every analytics
		// gate in this class passes true.
		bool value = gameType == ScoreHandler.GameType.SINGLE_PLAYER;

		if (checkTournamentAlso) {
			value |= gameType == ScoreHandler.GameType.TOURNAMENT;
		}
		return value;
    }
}
