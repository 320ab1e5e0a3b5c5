/*
 * Carries a settable string Message as EventArgs for failed-load events.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
		public AdFailedToLoadEventArgs() {}

		public string Message { get; set; }
	}
}
