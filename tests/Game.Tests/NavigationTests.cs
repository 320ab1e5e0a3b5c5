/*
 * Checks that MenuNavigation turns on the menu component whose name matches a MenuIdentifier and
 * turns off the one it leaves. It also checks that parameters set before a move are handed over:
 * the forward value right away, the back value on return. Finally it checks that going back with
 * an empty back stack leads to the main menu.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NavigationTests
{
	public class MenuA : MonoBehaviour {}
	public class MenuB : MonoBehaviour {}

	[Fact]
	public void NavigateToBackAndClear()
	{
		EngineLoop.Reset();
		new GameObject("MenuManager").AddComponent<MenuManager>();
		MenuA a = new GameObject("A").AddComponent<MenuA>();
		MenuB b = new GameObject("B").AddComponent<MenuB>();
		// Both menus start disabled, so only navigation can turn them on.
		a.enabled = b.enabled = false;
		MenuNavigation nav = MenuManager.Navigation;
		MenuIdentifier menuA = new MenuIdentifier("MenuA"), menuB = new MenuIdentifier("MenuB");
		// A is the main menu, which back leads to once the stack is cleared.
		nav.MainMenu = menuA;

		nav.NavigateTo(menuA, false);
		Assert.True(a.enabled);

		// Both parameters are set before moving to B. The forward value can be read right after
		// the move, while the back value stays null until NavigateBack returns to A.
		nav.SetBackParameter("scroll", 5);
		nav.SetForwardParameter("id", 7);
		nav.NavigateTo(menuB);
		Assert.False(a.enabled);
		Assert.True(b.enabled);
		Assert.Null(MenuManager.Instance.tempBackStackObject);
		Assert.Equal(7, MenuManager.Instance.tempForwardStackObject.getInt("id"));

		nav.NavigateBack();
		Assert.True(a.enabled);
		Assert.False(b.enabled);
		Assert.Equal(5, MenuManager.Instance.tempBackStackObject.getInt("scroll"));

		// With the stack cleared, back leads to the main menu.
		nav.NavigateTo(menuB);
		nav.ClearBackStack();
		nav.NavigateBack();
		Assert.True(a.enabled);
		Assert.False(b.enabled);
	}
}
