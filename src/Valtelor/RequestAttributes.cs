using System;

namespace Valtelor.Services.Requests {}
namespace Valtelor.Services.Requests.Attributes {}
namespace Valtelor.Services.Requests.Game {}

namespace Valtelor
{
	/// <summary>
	/// The property is sent as the form (or query) field of this name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class FieldDataAttribute : Attribute
	{
		public FieldDataAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// The property must not be null when the request is validated.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class RequiredAttribute : Attribute
	{
	}

	/// <summary>
	/// The property may be left unset; a given default is applied when the request is built.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class OptionalAttribute : Attribute
	{
		public OptionalAttribute()
		{
		}

		public OptionalAttribute(object defaultValue)
		{
			Default = defaultValue;
			HasDefault = true;
		}

		public object Default { get; private set; }
		public bool HasDefault { get; private set; }
	}

	/// <summary>
	/// Value the request's constructor gives the property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DefaultValueAttribute : Attribute
	{
		public DefaultValueAttribute(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}

	/// <summary>
	/// The field is left out of the request when the property holds one of these values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class IgnoreOnValuesAttribute : Attribute
	{
		public IgnoreOnValuesAttribute(params object[] values)
		{
			// A single null argument arrives as a null array: it means "ignore null".
			Values = values ?? new object[] { null };
		}

		public object[] Values { get; private set; }
	}

	/// <summary>
	/// Validation fails when the property holds one of these values (null when none are given).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class FieldRequiresValidationAttribute : Attribute
	{
		public FieldRequiresValidationAttribute(params object[] invalidValues)
		{
			InvalidValues = (invalidValues == null || invalidValues.Length == 0) ? new object[] { null } : invalidValues;
		}

		public object[] InvalidValues { get; private set; }
	}

	/// <summary>
	/// When the property holds one of the trigger values, the other property must not hold
	/// otherInvalid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class RequiresSecondarValidationAttribute : Attribute
	{
		public RequiresSecondarValidationAttribute(string otherField, object otherInvalid, params object[] triggerValues)
		{
			OtherField = otherField;
			OtherInvalid = otherInvalid;
			TriggerValues = triggerValues ?? new object[] { null };
		}

		public string OtherField { get; private set; }
		public object OtherInvalid { get; private set; }
		public object[] TriggerValues { get; private set; }
	}

	/// <summary>
	/// The byte[] property is sent as a file part of a multipart form.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class BinaryDataAttribute : Attribute
	{
		public BinaryDataAttribute(string fieldName, string fileName, string mimeType)
		{
			FieldName = fieldName;
			FileName = fileName;
			MimeType = mimeType;
		}

		public string FieldName { get; private set; }
		public string FileName { get; private set; }
		public string MimeType { get; private set; }
	}
}
