/*
 * Wraps the shared InternetRoute in a singleton so other scripts can switch it on or off. Before
 * InternalInit runs, reads give false and writes only log an error.
 */
using UnityEngine;
using Playfield;

public class InternetRouteScript : SingletonScript<InternetRouteScript> {
	
	public InternetRoute route;
	
	protected override void InternalInit(){
		this.route = InternetRoute.SharedRoute();
	}
	
	public bool Enabled {
		get{
			bool retVal = false;
			
			if (this.route.IsNotNull()){
				retVal = this.route.Enabled;
			}
			
			return retVal;
		}
		set{
			if (this.route.IsNotNull()){
				this.route.Enabled = value;
			}else{
				Log.e("InternetRoute has not been initialized...");
			}
		}
	}

}
