/*
 * Asks the server for the application configuration tied to a version string and reports the
 * outcome through ValtelorAPI's default-app-config callbacks. The constructor subscribes three
 * handlers to the base request's completion, error and failure events. MyOnComplete then sorts the
 * reply into non-JSON, unparseable, invalid or successful cases and posts one success, invalid or
 * exception callback per path. The exception is a deserialization failure, which posts two
 * exceptions.
 */
using Valtelor;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using P31RestKit;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

namespace Valtelor
{
	public class AppConfigGetByVersion : APIRequest
	{
		public AppConfigGetByVersion(string appKey, string configVersion) : base(RequestType.None)
		{
			OnRequestCompletion += new Action<APIRequest>(this.MyOnComplete);
			OnRequestError += new Action<APIRequest>(this.MyOnError);
			OnRequestFailed += new Action<APIRequest>(this.MyOnFailure);

			ConfigVersion = configVersion;
			AppKey = appKey;
		}

		public override void Initialize()
		{
			base.Initialize();
			
			API = string.Format("/api/{0}/appconfig/getbyversion", API_VERSION);
			// Unlike the other requests here, this one is sent without requiring a valid
			// identifier.
			RequiresValidIdentifier = false;
			IsPost = true;

			// Overwrites the constructor's configVersion with the running app version, so that is
			// the value sent unless it is set again after Initialize.
			ConfigVersion = MenuManager.Instance.AppSettings.AppVersion;
		}

		[FieldData("configVersion")]
		[DefaultValue("")]
		[Required]
		[FieldRequiresValidation(null, "")]
		public string ConfigVersion { get; set; }

		private void MyOnComplete(APIRequest request)
		{
			string responseText = request.Response;

			if (!IsValidJson(responseText))
			{
				if (IsHTML(responseText))
				{
					ValtelorHTMLException htmlException = new ValtelorHTMLException(responseText);
					htmlException.API = request.API;
					htmlException.Params = SignedURL;
					ValtelorAPI.PostOnGetDefaultAppConfigException(htmlException);
				}
				else //assume it's some NSSting
				{
					ValtelorUnknownResponseFormatException invalidResponse = new ValtelorUnknownResponseFormatException(responseText);
					ValtelorAPI.PostOnGetDefaultAppConfigException(invalidResponse);
				}

				return;
			}

			var response = request.GetResponse<ValtelorResponse>();

			if (response == null)
			{
				ValtelorAPI.PostOnGetDefaultAppConfigException(new ValtelorJsonFormatMismatchException(responseText, typeof(ValtelorResponse)
					));
				return;
			}

			if (response.valid)
			{
				ApplicationConfigurationResponse sResponse = null;

				// The body is parsed a second time into the wrapped type to read its item; a
				// failure posts the raw exception, then a format-mismatch exception naming
				// ApplicationConfigurationResponse.
				try
				{
					WrappedValtelorResponse<ApplicationConfigurationResponse> responseWrapped = JsonConvert.DeserializeObject<WrappedValtelorResponse<ApplicationConfigurationResponse>>(responseText);
					sResponse = responseWrapped.item;
				}
				catch (Exception e)
				{
					ValtelorAPI.PostOnGetDefaultAppConfigException(e);
					ValtelorAPI.PostOnGetDefaultAppConfigException(new ValtelorJsonFormatMismatchException(responseText, typeof(ApplicationConfigurationResponse)));
					return;
				}

				ValtelorAPI.PostOnGetDefaultAppConfigSuccess(sResponse);
			}
			else
			{
				ValtelorAPI.PostOnGetDefaultAppConfigInvalid(response);
			}
		}

		private void MyOnError(APIRequest request)
		{
			ValtelorAPI.PostOnGetDefaultAppConfigFailure(request.Response);
		}

		/// <summary>
		/// A failure event reports a fixed not-connected message, while MyOnError forwards the
		/// server's response text.
		/// </summary>
		private void MyOnFailure(APIRequest request)
		{
			ValtelorAPI.PostOnGetDefaultAppConfigFailure("Not connected to the internet");
		}
	}
}
