using System;

namespace Valtelor.Services.Exceptions
{
	/// <summary>
	/// The server answered with an HTML page instead of JSON; the message is the page.
	/// </summary>
	public class ValtelorHTMLException : Exception
	{
		public ValtelorHTMLException(string body) : base(body)
		{
		}

		public string API { get; set; }
		public string Params { get; set; }
	}

	/// <summary>
	/// The answer was neither JSON nor HTML; the message is the answer.
	/// </summary>
	public class ValtelorUnknownResponseFormatException : Exception
	{
		public ValtelorUnknownResponseFormatException(string body) : base(body)
		{
		}
	}

	/// <summary>
	/// The answer is JSON but does not read as the expected type.
	/// </summary>
	public class ValtelorJsonFormatMismatchException : Exception
	{
		public ValtelorJsonFormatMismatchException(string body, Type expected) : base(expected.Name + " expected: " + body)
		{
		}
	}
}
