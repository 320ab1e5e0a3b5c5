// Stand-in for the editor-set parts of the social menus in the menu scene: the level rows of the profiles and the scroll views of the friend and group lists.
using System;
using UnityEngine;

public static partial class Scenes
{
	static partial void AddSocialMenus()
	{
		Part(typeof(ProfileMenu), typeof(LevelInfoDisplay));
		Part(typeof(UserProfileMenu), typeof(LevelInfoDisplay));
		foreach (Type menu in new[] { typeof(FriendsListMenu), typeof(GroupsListMenu), typeof(GroupDetailMenu), typeof(CreateGroupMenu), typeof(FriendSelectorMenu) })
			Part(menu, typeof(ScrollableView));
	}

	// Adds a component the menu's object holds, its fields set before it wakes.
	static void Part(Type menu, Type part)
	{
		GameObject go = GameObject.Find(menu.Name);
		go.SetActive(false);
		Fill((MonoBehaviour)go.AddComponent(part));
		go.SetActive(true);
	}
}
