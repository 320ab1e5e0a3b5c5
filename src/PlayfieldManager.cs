/*
 * A singleton marker whose initialization adds nothing to the SingletonScript base.
 */
using UnityEngine;

public class PlayfieldManager : SingletonScript<PlayfieldManager> {
	
	protected override void InternalInit(){
	}
	
	public override void Init(){
		base.Init();
	}

}
