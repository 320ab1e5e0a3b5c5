/*
 * Tracks which side this device plays and which side is on turn, and caches whether they match.
 * The device side comes from the stored host flag at Awake. The active side starts undecided, so
 * no device is on turn until setActiveTeam or switchTeam runs. Every change goes through
 * setActiveTeam so the cached flag stays current.
 */
using UnityEngine;

public class MPTeamController : MonoBehaviour {

	public Team leftSideTeam;
	public Team rightSideTeam;
	
	private bool isActiveTeamOnDevice;
	public Sides devicesTeamSide;
	private Sides activeTeamsSide;
	public int devicesPlayerNo;

	private int isHost;
	
	// Initialize
	void Awake()
	{
		isHost = PlayerPrefs.GetInt("L_USER_HOST");

		// Host flag 1 means the left side. Any other value, including the missing-key default of
		// 0, means the right side.
		if ( isHost == 1 ) {
			devicesTeamSide = Sides.LEFT_SIDE;
		} else {
			devicesTeamSide = Sides.RIGHT_SIDE;
		}
		
		// Starting undecided makes isActiveTeamOnDevice false on both devices and makes
		// getActiveTeam return null.
		activeTeamsSide = Sides.NOT_DECIDED;
		setIsActiveTeamOnDevice ();
	}
	
	private void setIsActiveTeamOnDevice()
	{
		if(devicesTeamSide == activeTeamsSide)
			isActiveTeamOnDevice = true;
		else
			isActiveTeamOnDevice = false;
	}
	
	public void setActiveTeam(Sides inActiveTeamsSide)
	{
		activeTeamsSide = inActiveTeamsSide;
		setIsActiveTeamOnDevice();
	}
	
	public Team getActiveTeam()
	{
		Team team = null;
		
		if(activeTeamsSide == Sides.LEFT_SIDE)
			team = leftSideTeam;
		
		else if(activeTeamsSide == Sides.RIGHT_SIDE)
			team = rightSideTeam;
			
		return team;
	}
	
	public Team getDeviceTeam()
	{
		Team team = null;
		
		if(devicesTeamSide == Sides.LEFT_SIDE)
		{
			team = leftSideTeam;
		}
		else if(devicesTeamSide == Sides.RIGHT_SIDE)
		{
			team = rightSideTeam;
		}
		return team;
	}
	
	public void switchTeam()
	{
		// From RIGHT goes to LEFT; from LEFT or from undecided goes to RIGHT.
		if(activeTeamsSide == Sides.RIGHT_SIDE)
			setActiveTeam(Sides.LEFT_SIDE);
		else
			setActiveTeam(Sides.RIGHT_SIDE);
	}
	
	public bool getIsActiveTeamOnDevice()
	{
		return isActiveTeamOnDevice;
	}
	
}
