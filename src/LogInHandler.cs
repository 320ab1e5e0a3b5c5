using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

/// <summary>
/// The account actions of the team-identity screen, run through the sign-in screen's own flows
/// (LogInMenu: log in, Facebook, Twitter, guest) so that they end the same way (profile, sync, main
/// menu). The LogInMenu of the scene is used, or one kept on this object when the scene has none.
/// Creating an account signs up as SignUpMenu does, then logs in through LogInMenu.
/// </summary>
public class LogInHandler : MonoBehaviour
{
	private LogInMenu logInMenu;

	private LogInMenu Menu
	{
		get
		{
			if (logInMenu == null)
			{
				logInMenu = (LogInMenu)FindObjectOfType(typeof(LogInMenu)) ?? gameObject.AddComponent<LogInMenu>();
			}
			return logInMenu;
		}
	}

	public void onLogInClicked(string email, string password)
	{
		Menu.email = email;
		Menu.password = password;
		Menu.onLogInClicked();
	}

	public void onLogInWFacebookClicked()
	{
		Menu.onLogInWFacebookClicked();
	}

	public void onLogInWTwitterClicked()
	{
		Menu.onLogInWTwitterClicked();
	}

	/// <summary>
	/// Continues as this device's guest account (created on first use), as Back on the sign-in
	/// screen does.
	/// </summary>
	public void OnSkipClicked()
	{
		Menu.StartCoroutine("logInGuestAccount");
	}

	public void OnCreateAccountClicked(string name, string email, string password)
	{
		SignupFullNameRequestEncoded request = new SignupFullNameRequestEncoded();
		LocationInfo li = new LocationInfo();
		request.Name = name;
		request.Email = email;
		request.Password = password;
		request.Latitude = li.latitude;
		request.Longitude = li.longitude;
		request.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestInvalid += obj => {
			ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Message"]);
		};
		request.OnRequestError += obj => {
			ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupError.Title"], LocalizationManager.Instance["Dialog.Alert.SignupError.Message"]);
		};
		request.OnRequestCompletion += obj => {
			ProfileInfoResponse response = obj.GetResponse<ProfileInfoResponse>();
			if (response != null && response.valid) {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Success);
				onLogInClicked(email, password);
			} else {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Failed);
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], response != null
					? LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Formatted.Message", response.message]
					: LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Generic.Message"]);
			}
		};
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.CreateAccount"]);
		ValtelorAPI.Signup(request);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);
	}
}
