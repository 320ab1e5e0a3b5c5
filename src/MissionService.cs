using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Fetches the missions the account was invited to (/challenge/get) into the current profile and
/// reports how it went with the message "UpdateMissionsStatus" (Status: AssetStatus, Info: text).
/// </summary>
public class MissionService
{
	private static MissionService instance;

	public static MissionService Instance
	{
		get
		{
			if (instance == null)
				instance = new MissionService();
			return instance;
		}
	}

	/// <summary>
	/// True when the current profile has a mission not yet completed.
	/// </summary>
	public bool MissionsAvailable
	{
		get
		{
			Valtelor.UserProfile profile = MenuManager.Instance.profiles.currentProfile;
			return profile != null && profile.missions.Exists(m => !m.completed && m.InviteStatus != MissionInviteStatus.COMPLETED && m.InviteStatus != MissionInviteStatus.QUIT);
		}
	}

	public void GetMissionUpdates()
	{
		MissionUpdateRequest request = new MissionUpdateRequest();
		request.OnRequestCompletion += (APIRequest obj) =>
		{
			AppResponse response = obj.GetResponse<AppResponse>();
			if (response != null && response.valid)
			{
				MenuManager.Instance.StoreMissionUpdateTimestamp();
				new AppDataHelper().ParseAppResponse(response);
				Report(AssetStatus.COMPLETE, string.Empty);
			}
			else
			{
				Report(AssetStatus.INVALID, response == null ? obj.Response : response.message);
			}
		};
		request.OnRequestError += (APIRequest obj) => Report(AssetStatus.ERROR, obj.Response);
		request.OnRequestFailed += (APIRequest obj) => Report(AssetStatus.FAILED, obj.Response);
		request.OnRequestInvalid += (APIRequest obj) => Report(AssetStatus.INVALID, obj.Response);
		APIHandler.Instance.MakeAPIRequest(request);
	}

	private static void Report(AssetStatus status, string info)
	{
		MessageParams message = new MessageParams("UpdateMissionsStatus");
		message["Status"] = status;
		message["Info"] = info;
		MessengerService.Instance.PostMessage(message);
	}
}
