/*
 * Drives a leaderboard screen with three tabs, each tied to one mode, rank type and sort field. A
 * tab handler clears the cached leaderboard, stores its combination in shared fields, raises its
 * own tab's depth and calls GetLeaderboard. GetLeaderboard empties the grid, shows a loading
 * message and sends an asynchronous request. LeaderboardSuccess fills the LeaderboardObject, and
 * UpdateRankList reads it back using whatever the shared fields hold when the response arrives.
 * OnShow and OnHide reset the selection when the menu appears or goes away.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services;
using Valtelor.Services.Responses.Games;

public class LeaderboardActions : MonoBehaviour, IMenuVisibilty {
	public UIGrid grid;
	public GameObject listItemPrefab;
	public UILabel points;
	public UILabel rank;
	public UIWidget pointTab;
	public UIWidget challengeTab;
	public UIWidget tournamentTab;
	public UILabel message;
	
	private bool updateList = false;
	private LeaderboardMode mode = LeaderboardMode.GLOBAL;
	private RankType type = RankType.POINTS;
	private LeaderboardSortFields sort = LeaderboardSortFields.TOTAL;
	private LeaderboardObject leaderboard = new LeaderboardObject();
	/// <summary>
	/// Depth of the selected tab; the others get one or two less so the selected one draws on top.
	/// For example, with the point tab selected the depths are point 5, challenge 4 and tournament
	/// 3.
	/// </summary>
	private int selectDepth = 5;
	private string NOT_FOUND = "No items found.";
	
	/// <summary>
	/// Resets the selection to the point tab without calling GetLeaderboard; a list is only
	/// requested by the tab handlers, and only when their toggle is switched on.
	/// </summary>
	public void OnShow()
	{
		mode = LeaderboardMode.GLOBAL;
		type = RankType.POINTS;
		sort = LeaderboardSortFields.TOTAL;
		pointTab.depth = selectDepth;
		challengeTab.depth = selectDepth-1;
		tournamentTab.depth = selectDepth-2;
		pointTab.GetComponent<UIToggle>().value = true;
	}

	public void OnHide()
	{
		leaderboard.Cleanup();
		tournamentTab.GetComponent<UIToggle>().value = true;
	}

	public void OnChangePointTab()
	{
		// UIToggle.current.value skips the call made when this toggle switches off, so only the
		// newly chosen tab fetches.
		if (UIToggle.current.value) {
			leaderboard.Cleanup();
			mode = LeaderboardMode.GLOBAL;
			type = RankType.POINTS;
			sort = LeaderboardSortFields.TOTAL;
			pointTab.depth =selectDepth;
			challengeTab.depth = selectDepth-1;
			tournamentTab.depth = selectDepth-2;
			GetLeaderboard(mode, type, sort);
		}
	}
	
	public void OnChangeChallengeTab()
	{
		if (UIToggle.current.value) {
			leaderboard.Cleanup();
			mode = LeaderboardMode.GLOBAL;
			type = RankType.ACTIONS;
			sort = LeaderboardSortFields.TOP;
			pointTab.depth = selectDepth-1;
			challengeTab.depth = selectDepth;
			tournamentTab.depth = selectDepth-1;
			GetLeaderboard(mode, type, sort);
		}
	}
	
	public void OnChangeTournamentTab()
	{
		if (UIToggle.current.value) {
			leaderboard.Cleanup();
			mode = LeaderboardMode.GLOBAL;
			type = RankType.CREATIONS;
			sort = LeaderboardSortFields.TOTAL;

			pointTab.depth = selectDepth-2;
			challengeTab.depth = selectDepth - 1;
			tournamentTab.depth = selectDepth;
			GetLeaderboard(mode, type, sort);
		}
	}
	
	public void OnClickBack()
	{
		Debug.Log ("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}
	
	private void GetLeaderboard(LeaderboardMode mode, RankType rankType, LeaderboardSortFields sortField)
	{	
		// The loop only ends once the grid has no children, so each destroy has to detach child 0
		// at once.
		while(grid.transform.childCount > 0){
			NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
		}
		message.text = "Loading list...";
		message.gameObject.SetActive(true);
		
		LeaderboardRequest apiRequest = new LeaderboardRequest();
		apiRequest.LeaderboardMode = mode;
		apiRequest.RankType = rankType;
		apiRequest.SortField = sortField;
		// Asks for the first 100 entries only.
		apiRequest.Start = 0;
		apiRequest.Limit = 100;
		apiRequest.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.GetLeaderboard"]);
		apiRequest.OnRequestCompletion += LeaderboardSuccess;
		apiRequest.OnRequestError += LeaderboardFailure;
		ValtelorAPI.LeaderboardUpdate(apiRequest);
	}
	
	private void LeaderboardFailure (APIRequest request)
	{
		// On error the message stays visible, with the not-found text replacing the loading text.
		message.text = NOT_FOUND ;
	}
	
	private void LeaderboardSuccess(APIRequest request)
	{
		RankFullResponse response = request.GetResponse<RankFullResponse>();
		// A null response, or an invalid one with no message, leaves the loading text showing.
		if (response != null){
			if (response.valid){
				message.gameObject.SetActive(false);
				leaderboard.Populate(response);
				UpdateRankList();
			} else if (response.message != null && response.message.Length > 0) {
				message.text = response.message;
			}
		}	
	}
	
	private void UpdateRankList()
	{
		RankItem ourPoints = leaderboard.GetLeaderboardForUser(mode, sort, type);
		points.text = "" + ourPoints.scoreValue;
		rank.text = ourPoints.rank;

		List<RankItem> ranklist = leaderboard.GetLeaderboardList(mode, sort, type);
		foreach (RankItem player in ranklist) {
			AddPlayerToList(player.rank, player.owner.display, "" + player.scoreValue);
		}

		grid.Reposition();
	}
	
	private void AddPlayerToList(string rank, string name, string points)
	{
		GameObject obj = Instantiate(listItemPrefab) as GameObject;
		grid.AddChild(obj.transform);
		obj.transform.parent = grid.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		SetupRankItem item = obj.GetComponent<SetupRankItem>();
		item.Setup(rank, name, points);
		
		obj.gameObject.SetActive(true);
	}
}
