using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Valtelor
{
	public enum RequestType
	{
		None,
		ANALYTICS
	}

	/// <summary>
	/// One call of the web API. APIHandler.MakeAPIRequest runs Initialize, Validate and
	/// PrepareRequest, then sends it and raises the events below. Every [FieldData] property is a
	/// form field (a query field for GET) unless [IgnoreOnValues] matches its value.
	/// </summary>
	public class APIRequest
	{
		public Action<APIRequest> OnRequestBegin;
		public Action<APIRequest> OnRequestEnd;
		/// <summary>HTTP 200; the body is in Response (a valid:false answer arrives here too).</summary>
		public Action<APIRequest> OnRequestCompletion;
		/// <summary>The server answered with an error status; its body (or the error) is in Response.</summary>
		public Action<APIRequest> OnRequestError;
		/// <summary>No answer at all (no connection).</summary>
		public Action<APIRequest> OnRequestFailed;
		/// <summary>Validation failed; nothing was sent.</summary>
		public Action<APIRequest> OnRequestInvalid;

		internal readonly RequestType requestType;
		readonly List<string> encodedFields = new List<string>();

		public APIRequest() : this(RequestType.None)
		{
		}

		public APIRequest(RequestType type)
		{
			requestType = type;
			IsPost = true;
			CustomID = long.MinValue;
			foreach (PropertyInfo p in GetType().GetProperties())
			{
				DefaultValueAttribute d = Attr<DefaultValueAttribute>(p);
				OptionalAttribute o = Attr<OptionalAttribute>(p);
				if (d != null)
					p.SetValue(this, ToType(d.Value, p.PropertyType), null);
				else if (o != null && o.HasDefault)
					p.SetValue(this, ToType(o.Default, p.PropertyType), null);
			}
		}

		public static string API_VERSION
		{
			get { return ApplicationSettings.Instance.apiVersion; }
		}

		/// <summary>Path under the host, e.g. "/api/1-0-0/consumer/login/validate"; empty to call URL as given.</summary>
		public string API { get; set; }
		public string URL { get; set; }
		/// <summary>The full URL with every field as its query, as prepared for sending.</summary>
		public string SignedURL { get; private set; }
		public bool RequiresValidIdentifier { get; set; }
		public bool IsPost { get; set; }
		public string AppKey { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string OfflineFolder { get; set; }
		public bool SaveOffline { get; set; }
		public bool expectsImage { get; set; }
		public long AccountID { get; set; }
		/// <summary>The object an analytics event is about; long.MinValue when none.</summary>
		public long CustomID { get; set; }
		public string Response { get; set; }
		public Texture2D ResponseTexture { get; set; }
		public object InternalData { get; set; }
		public object ExternalData { get; set; }

		internal Dictionary<string, string> Fields { get; private set; }
		internal BinaryDataAttribute BinaryField { get; private set; }
		internal byte[] BinaryValue { get; private set; }

		/// <summary>
		/// Fills what the request takes from the app: the app key and the logged-in account.
		/// </summary>
		public virtual void Initialize()
		{
			if (string.IsNullOrEmpty(AppKey))
				AppKey = ApplicationSettings.Instance.AppKey;
			if (AccountID == 0)
				AccountID = MenuManager.Instance.LoginAccountId;
		}

		public virtual bool Validate()
		{
			if (RequiresValidIdentifier && string.IsNullOrEmpty(DeviceID) && AccountID <= 0)
				return false;
			foreach (PropertyInfo p in GetType().GetProperties())
			{
				RequiredAttribute required = Attr<RequiredAttribute>(p);
				FieldRequiresValidationAttribute check = Attr<FieldRequiresValidationAttribute>(p);
				RequiresSecondarValidationAttribute second = Attr<RequiresSecondarValidationAttribute>(p);
				if (required == null && check == null && second == null)
					continue;
				object value = p.GetValue(this, null);
				if ((required != null && value == null) || (check != null && Matches(value, check.InvalidValues)))
					return false;
				if (second != null && Matches(value, second.TriggerValues)
					&& Same(GetType().GetProperty(second.OtherField).GetValue(this, null), second.OtherInvalid))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Collects the fields to send and the target URL. Base fields (appKey, appId, accountId,
		/// deviceId, the location when known, customId when set) are added unless the request has a
		/// field of that name.
		/// </summary>
		public virtual void PrepareRequest()
		{
			Fields = new Dictionary<string, string>();
			BinaryField = null;
			BinaryValue = null;
			foreach (PropertyInfo p in GetType().GetProperties())
			{
				BinaryDataAttribute binary = Attr<BinaryDataAttribute>(p);
				if (binary != null)
				{
					BinaryField = binary;
					BinaryValue = (byte[])p.GetValue(this, null);
				}
				FieldDataAttribute field = Attr<FieldDataAttribute>(p);
				if (field == null)
					continue;
				object value = p.GetValue(this, null);
				IgnoreOnValuesAttribute ignore = Attr<IgnoreOnValuesAttribute>(p);
				if (value == null || (ignore != null && Matches(value, ignore.Values)))
					continue;
				string text = ToWire(value);
				Fields[field.Name] = encodedFields.Contains(field.Name) ? Uri.EscapeDataString(text) : text;
			}
			AddBaseField("appKey", AppKey);
			AddBaseField("appId", ToWire(ApplicationSettings.Instance.AppID));
			AddBaseField("accountId", ToWire(AccountID));
			AddBaseField("deviceId", DeviceID);
			if (Latitude != 0 || Longitude != 0)
			{
				AddBaseField("latitude", ToWire(Latitude));
				AddBaseField("longitude", ToWire(Longitude));
			}
			if (CustomID != long.MinValue)
				AddBaseField("customId", ToWire(CustomID));

			if (!string.IsNullOrEmpty(API))
				URL = ApplicationSettings.Instance.HostMachine + API;
			string query = string.Join("&", Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)).ToArray());
			SignedURL = query.Length == 0 ? URL : URL + (URL.Contains("?") ? "&" : "?") + query;
		}

		/// <summary>
		/// The body read as T; default (null) when it does not parse.
		/// </summary>
		public T GetResponse<T>()
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(Response);
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		public T GetInternalData<T>()
		{
			return InternalData is T ? (T)InternalData : default(T);
		}

		public T GetExternalData<T>()
		{
			return ExternalData is T ? (T)ExternalData : default(T);
		}

		public bool IsValidJson(string text)
		{
			if (string.IsNullOrEmpty(text) || !(text.TrimStart().StartsWith("{") || text.TrimStart().StartsWith("[")))
				return false;
			try
			{
				JToken.Parse(text);
				return true;
			}
			catch (JsonException)
			{
				return false;
			}
		}

		public bool IsHTML(string text)
		{
			return !string.IsNullOrEmpty(text) && text.TrimStart().StartsWith("<");
		}

		/// <summary>
		/// The field of this wire name is sent URL-escaped (once more than the form itself does).
		/// </summary>
		public void URLEncode(string wireName)
		{
			if (!encodedFields.Contains(wireName))
				encodedFields.Add(wireName);
		}

		/// <summary>
		/// Joins the comma-separated current value with the collected items (each once) and empties
		/// the list, so running it again adds nothing twice.
		/// </summary>
		public string ListToString(string current, ref List<string> list)
		{
			List<string> all = new List<string>();
			foreach (string item in (current ?? string.Empty).Split(',').Concat(list))
			{
				if (item.Length > 0 && !all.Contains(item))
					all.Add(item);
			}
			list.Clear();
			return string.Join(",", all.ToArray());
		}

		public void AddParamsToList<T>(ref List<string> list, params T[] values)
		{
			foreach (T value in values)
				list.Add(ToWire(value));
		}

		internal void Raise(Action<APIRequest> handler)
		{
			if (handler != null)
				handler(this);
		}

		string DeviceID
		{
			get { return MenuManager.Instance.UniqueDeviceID; }
		}

		void AddBaseField(string name, string value)
		{
			if (value != null && !Fields.ContainsKey(name))
				Fields[name] = value;
		}

		static T Attr<T>(PropertyInfo p) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(p, typeof(T));
		}

		static object ToType(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
				return Enum.ToObject(type, value);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static string ToWire(object value)
		{
			if (value is bool)
				return (bool)value ? "true" : "false";
			if (value is Enum)
				return value.ToString();
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		static bool Matches(object value, object[] candidates)
		{
			return candidates.Any(c => Same(value, c));
		}

		static bool Same(object value, object other)
		{
			if (value == null || other == null)
				return value == null && other == null;
			try
			{
				return value.Equals(ToType(other, value.GetType()));
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
