using System.Collections.Generic;

/// <summary>
/// A named message with named parameters, posted through MessengerService to MessageListeners.
/// </summary>
public class MessageParams
{
	public string message;
	private Dictionary<string, object> parameters = new Dictionary<string, object>();

	public MessageParams()
	{
	}

	public MessageParams(string message)
	{
		this.message = message;
	}

	public object this[string name]
	{
		get
		{
			object value;
			parameters.TryGetValue(name, out value);
			return value;
		}
		set
		{
			parameters[name] = value;
		}
	}

	/// <summary>
	/// The parameter as T (numbers are converted); default(T) when it is missing or of another type.
	/// </summary>
	public T GetParameter<T>(string name)
	{
		object value = this[name];
		if (value is T)
			return (T)value;
		if (value is System.IConvertible && typeof(System.IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
			return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		return default(T);
	}

	/// <summary>
	/// True when a value is stored under the name (callers ask with the type they expect, but a
	/// stored value of another type still counts, as TimedDialogActions relies on for its delegate).
	/// </summary>
	public bool HasParameter<T>(string name)
	{
		return parameters.ContainsKey(name) && parameters[name] != null;
	}
}
