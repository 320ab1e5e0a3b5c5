/*
 * Plain data holder pairing a name with an integer skill and two float skill values, set only
 * through the constructor.
 */
using UnityEngine;

public class AIPlayer
{	
	public string name;
	public int skill;
	public float skillX;
	public float skillY;
	
	public AIPlayer(string name, int skill, float skillX, float skillY)
	{
		this.name = name;
		this.skill = skill;
		this.skillX = skillX;
		this.skillY = skillY;
	}
}
