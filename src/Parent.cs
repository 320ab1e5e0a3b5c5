/*
 * Base type for every object that MessageHandler can route to or that receives touch callbacks.
 * All hooks are empty virtuals, so subclasses override only what they use. messageListnerID is
 * this object's index in MessageHandler's listener array.
 */
using UnityEngine;
using System.Collections;

public abstract class Parent : MonoBehaviour {

	public string information;
	
	public bool isTouchEnabled;
	
	public int messageListnerID;
	
	public virtual void iPhoneTouchBegan(ArrayList touches,int fingerCount, int tapCount)
	{
		
	}
	
	public virtual void iPhoneTouchMoved(ArrayList touches,int fingerCount, int tapCount)
	{
		
	}

	public virtual void iPhoneTouchEnded(ArrayList touches,int fingerCount, int tapCount)
	{
		
	}

	public virtual void ReceivedMessage(ArrayList parameters)
	{
		
	}
	
	public virtual void TouchBegan()
	{
		
	}
	
	public virtual void TouchMoved()
	{
		
	}
	
	public virtual void TouchEnded()
	{
		
	}
}
