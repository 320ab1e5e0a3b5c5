/*
 * Switches each listed AdCycler off through disableAds and, only when reenableAdCyclersDuringHide
 * is set, back on through enableAds, skipping null entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;

public class AdDisabler : MonoBehaviour
{
	public List<AdCycler> disableDuringShow;
	public bool reenableAdCyclersDuringHide;
	

	public void disableAds() {
		foreach(AdCycler al in disableDuringShow)
		{
			if(al != null) {
				al.disable();
			}
		}
	}


	public void enableAds() {
		if(reenableAdCyclersDuringHide) {
			foreach(AdCycler al in disableDuringShow)
			{
				if(al != null) {
					al.enable();
				}
			}
		}
	}
}
