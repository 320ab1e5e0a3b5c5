// Stand-in for Prime31's Utils helper: logs a dictionary.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(Dictionary<string, object> obj)
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, object> pair in obj)
				parts.Add(pair.Key + ": " + pair.Value);
			Debug.Log("{ " + string.Join(", ", parts) + " }");
		}
	}
}
