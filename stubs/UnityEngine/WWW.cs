// Stand-in for the engine's WWW and WWWForm: real HTTP through HttpClient (file:// reads the file), started at construction on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each WWW sends its request on a background task through one shared HttpClient, and done,
	/// written last, is what makes bytes and error readable, so a coroutine yielding the WWW waits
	/// until it flips.
	/// </summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string field, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		// Form-urlencoded, or multipart when binary data was added.
		internal HttpContent Content()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in fields)
				content.Add(new StringContent(field.Value), field.Key);
			foreach ((string field, byte[] data, string fileName, string mimeType) file in files)
			{
				ByteArrayContent part = new ByteArrayContent(file.data ?? new byte[0]);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.mimeType);
				content.Add(part, file.field, file.fileName);
			}
			return content;
		}
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data;
		string failure;

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? data ?? new byte[0] : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return !done; } }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Task.Run(() => Fetch(form));
		}

		async Task Fetch(WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					data = File.ReadAllBytes(new Uri(url).LocalPath);
				else
				{
					using (HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content()))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (done && data != null && data.Length > 0)
				tex.LoadImage(data);
		}

		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}
}
