/*
 * Fetches a file from the URL given to the constructor with a GET. Before that, it fills app,
 * device, location and client-time fields from the menu settings, the location container and
 * Unity's SystemInfo. Initialize gathers these values and names three fields for URL encoding.
 * PrepareRequest then skips the base preparation for sound or local requests, and GetTimestamp
 * supplies the client time as milliseconds since the Unix epoch.
 */
using System;
using UnityEngine;

namespace Valtelor
{
    /// <summary>
    /// Download a file from a 3rd party site given by URL.
    /// </summary>
    public class ExternalDataRequest : APIRequest
    {

        public ExternalDataRequest(string dataURL)
            : this(dataURL, false)
        {
        }

        public ExternalDataRequest(string dataURL, bool localRequest) :
            base(RequestType.None)
        {
            URL = dataURL;
            LocalRequest = localRequest;
            // expectsImage is set for every instance, whichever constructor is used.
            expectsImage = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			// The app id setting is cast to int before it widens into the long AppID field.
			AppID = (int)MenuManager.Instance.AppSettings.AppID;
			AppName = MenuManager.Instance.AppSettings.AppName;
			Latitude = LocationContainer.Instance.LastLatitude;
			Longitude = LocationContainer.Instance.LastLongitude;
            // A client time set by the caller before Initialize is kept; only 0 is replaced with
            // the current time.
            if (ClientTime == 0)
            {
                ClientTime = GetTimestamp();
            }
			
            string deviceModel = SystemInfo.deviceModel;
            
            string[] deviceInfo = deviceModel.Split(new string[] { " " }, 1, StringSplitOptions.RemoveEmptyEntries); //for /api/device data
            Device = deviceInfo[0]; // unable to get a device name otherwise, "iphone" sucks for api/device data
            DeviceType = SystemInfo.deviceType;
            DeviceOS = SystemInfo.operatingSystem;

            RequiresValidIdentifier = true;
            // With IsPost false, this is the only request in these files that does not post.
            IsPost = false;
            // These strings match the FieldData names of AppName, DeviceOS and Device, the three
            // text fields taken from settings and SystemInfo.
            URLEncode("appName");
            URLEncode("deviceOS");
            URLEncode("device");
       }

        /// <summary>
        /// LocalRequest and SoundRequest are not request fields; they only steer PrepareRequest.
        /// </summary>
        public bool LocalRequest { get; set; }
        public bool SoundRequest { get; set; }

        #region Request Fields
        [FieldData("applicationId")]
        [Required]
        [DefaultValue(0)]
        [FieldRequiresValidation(0, 1)]
		public long  AppID { get; set; }
		
        [FieldData("appVersion")]
        [Required]
        [DefaultValue("")]       
        [FieldRequiresValidation(null,"")]
        public string AppVersion { get; set; }

        [FieldData("appName")]
        [Required]
        [DefaultValue("")]       
        [FieldRequiresValidation(null,"")]
        public string AppName {get;set;}
		
        [FieldData("deviceType")]
        [Optional]
        [DefaultValue(UnityEngine.DeviceType.Unknown)]
        [IgnoreOnValues(UnityEngine.DeviceType.Unknown)]
        public DeviceType DeviceType { get; set; }

        [FieldData("device")]
        [Required]
        [DefaultValue("")]       
        [FieldRequiresValidation(null,"")]
        public string Device { get; set; }

        [FieldData("deviceOS")]
        [Required]
        [DefaultValue("")]       
        [FieldRequiresValidation(null,"")]
        public string DeviceOS { get; set; }

        [FieldData("clientTime")]
        [Optional]
        [DefaultValue(0)]
        [IgnoreOnValues(0)]
        public long ClientTime { get; set; }

        [FieldData("advertising_id")]
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues((string)null, "")]
        public string AdvertiserId { get; set; }

        [FieldData("mac")]
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues((string)null, "")]
        public string MAC { get; set; }

        [FieldData("md5Mac")]
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues((string)null, "")]
        public string MAC_MD5 { get; set; }

        [FieldData("macSha1")]
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues((string)null, "")]
        public string MAC_SHA1 { get; set; }
        #endregion

        public override void PrepareRequest()
        {
            // SoundRequest is checked first, so when it is true LocalRequest does not matter. Base
            // preparation runs only when both are false.
            if (SoundRequest)
                return;
            if(!LocalRequest)
                base.PrepareRequest();
        }

        public static long GetTimestamp()
        {
            DateTime current = DateTime.UtcNow;
            // Measured from this epoch base, a time one and a half seconds later gives 1500. The
            // cast to long drops any fraction of a millisecond.
            DateTime baseRef = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (long)(current - baseRef).TotalMilliseconds;
        }
    }
}
