/*
 * Unity component with empty Start and Update methods and no behavior.
 */
using UnityEngine;

public class FFJoineePeer : MonoBehaviour
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
