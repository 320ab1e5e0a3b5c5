namespace Valtelor.Services.Responses
{
	/// <summary>
	/// Base of every answer from the web API: {"valid": bool, "message": string}.
	/// </summary>
	public class ValtelorResponse
	{
		public bool valid;
		public string message;

		public string getMessage()
		{
			return message;
		}
	}
}
