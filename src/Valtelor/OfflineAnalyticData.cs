using System.Collections.Generic;

namespace Valtelor
{
	/// <summary>
	/// The fields of one analytics request that could not be sent, by wire name.
	/// </summary>
	public class OfflineAnalyticData : Dictionary<string, string>
	{
		public OfflineAnalyticData()
		{
		}

		public OfflineAnalyticData(IDictionary<string, string> fields) : base(fields)
		{
		}
	}

	/// <summary>
	/// The data field of AnalyticBatchRequest.
	/// </summary>
	public class OfflineAnalyticDataList
	{
		public OfflineAnalyticData[] items;
		public int count;
	}
}
