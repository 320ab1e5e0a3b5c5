using Valtelor.Services.Responses;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// An answer that carries its payload in "item".
	/// </summary>
	public class WrappedValtelorResponse<T> : ValtelorResponse
	{
		public T item;
	}
}
