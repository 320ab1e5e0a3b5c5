/*
 * Declares an empty MonoBehaviour; its Obsolete attribute makes the compiler warn at every
 * remaining use.
 */
using System;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

[Obsolete ("Use FriendsListMenu instead. The class is the same name. Just made a change to \"extend\" the class to use GroupDetailMenu and cache objects to make it faster")]
public class GamesListMenu : MonoBehaviour {
	
}
