using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Valtelor;

/// <summary>
/// Sends APIRequests through the engine's WWW and reports each outcome through the request's
/// events: Begin, then Completion (HTTP 200), Error (an error status) or Failed (no answer), then
/// End. Created on first use and kept across scenes.
/// </summary>
public class APIHandler : MonoBehaviour
{
	private static APIHandler instance;
	private bool sendingOffline;

	public static APIHandler Instance
	{
		get
		{
			if (instance == null)
			{
				new GameObject("APIHandler").AddComponent<APIHandler>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The same settings object as MenuManager.Instance.AppSettings.
	/// </summary>
	public ApplicationSettings AppSettings
	{
		get { return ApplicationSettings.Instance; }
	}

	/// <summary>
	/// False after a request got no answer at all, true again once any answer arrives.
	/// </summary>
	public bool HasInternetConnection { get; private set; } = true;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	public string ValtelorYek()
	{
		return AppSettings.ValtelorKey;
	}

	/// <summary>
	/// Initializes and validates the request (OnRequestInvalid and nothing sent when it fails),
	/// then prepares and sends it.
	/// </summary>
	public void MakeAPIRequest(APIRequest request)
	{
		request.Initialize();
		if (!request.Validate())
		{
			request.Raise(request.OnRequestInvalid);
			return;
		}
		request.PrepareRequest();
		StartCoroutine(Send(request));
	}

	private IEnumerator Send(APIRequest request)
	{
		request.Raise(request.OnRequestBegin);
		WWW www;
		if (request.IsPost && request.Fields != null)
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> field in request.Fields)
			{
				form.AddField(field.Key, field.Value);
			}
			if (request.BinaryValue != null)
			{
				form.AddBinaryData(request.BinaryField.FieldName, request.BinaryValue, request.BinaryField.FileName, request.BinaryField.MimeType);
			}
			www = new WWW(request.URL, form);
		}
		else
		{
			www = new WWW(request.SignedURL ?? request.URL);
		}
		yield return www;

		string error = www.error;
		// An error status reads "404 Not Found"; an error without a status means no answer came.
		bool answered = string.IsNullOrEmpty(error) || (error.Length >= 3 && char.IsDigit(error[0]) && char.IsDigit(error[1]) && char.IsDigit(error[2]));
		HasInternetConnection = answered;
		if (string.IsNullOrEmpty(error))
		{
			request.Response = www.text;
			if (request.expectsImage)
			{
				Texture2D texture = new Texture2D(2, 2);
				request.ResponseTexture = texture.LoadImage(www.bytes) ? texture : null;
			}
			request.Raise(request.OnRequestCompletion);
		}
		else if (answered)
		{
			request.Response = string.IsNullOrEmpty(www.text) ? error : www.text;
			request.Raise(request.OnRequestError);
		}
		else
		{
			request.Response = error;
			if (request.SaveOffline)
			{
				SaveOffline(request);
			}
			request.Raise(request.OnRequestFailed);
		}
		request.Raise(request.OnRequestEnd);

		if (answered && request.requestType == RequestType.ANALYTICS && !(request is AnalyticBatchRequest))
		{
			SendOfflineAnalytics();
		}
	}

	/// <summary>
	/// Writes the fields of a request that could not be sent to its offline folder.
	/// </summary>
	private void SaveOffline(APIRequest request)
	{
		string folder = Path.Combine(MenuManager.Instance.PersistentDataPath, request.OfflineFolder);
		Directory.CreateDirectory(folder);
		OfflineAnalyticData data = new OfflineAnalyticData(request.Fields);
		File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".json"), JsonConvert.SerializeObject(data));
	}

	/// <summary>
	/// Sends the stored analytics events in one batch and deletes them once the server took them.
	/// </summary>
	private void SendOfflineAnalytics()
	{
		string folder = Path.Combine(MenuManager.Instance.PersistentDataPath, "Analytics");
		if (sendingOffline || !Directory.Exists(folder))
		{
			return;
		}
		string[] files = Directory.GetFiles(folder, "*.json");
		if (files.Length == 0)
		{
			return;
		}
		List<OfflineAnalyticData> list = new List<OfflineAnalyticData>();
		foreach (string file in files)
		{
			list.Add(JsonConvert.DeserializeObject<OfflineAnalyticData>(File.ReadAllText(file)));
		}
		AnalyticBatchRequest batch = new AnalyticBatchRequest(list);
		batch.OnRequestCompletion += (APIRequest r) => {
			foreach (string file in files)
			{
				File.Delete(file);
			}
		};
		batch.OnRequestEnd += (APIRequest r) => sendingOffline = false;
		batch.OnRequestInvalid += (APIRequest r) => sendingOffline = false;
		sendingOffline = true;
		MakeAPIRequest(batch);
	}
}
