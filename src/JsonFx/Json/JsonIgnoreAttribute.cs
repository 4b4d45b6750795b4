/*
 * Defines a marker attribute for members the JSON serializer should skip, plus static helpers that
 * test for it. IsJsonIgnore accepts either an enum value, for which it checks the field that
 * declares that value, or an object that can carry attributes, such as a PropertyInfo or
 * FieldInfo.
 */
using System;
using System.Reflection;

namespace JsonFx.Json
{
	/// <summary>
	/// Used to inform the JSON serializer to ignore this property, field, or
	/// enumeration member.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.All, AllowMultiple=false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
		#region Init

		/// <summary>
		/// Ctor.
		/// </summary>
		public JsonIgnoreAttribute()
		{
		}

		#endregion Init

		#region Utility Methods

		public static bool IsJsonIgnore(object value)
		{
			if (value == null)
			{
				return false;
			}

			Type type = value.GetType();

			ICustomAttributeProvider valueAttributes = null;
			// An enum value cannot carry attributes itself, so its declaring field is checked
			// instead; for a member Red of an enum Color, the field Color.Red is where the
			// attribute must sit.
			if (type.IsEnum)
			{
				valueAttributes = type.GetField(Enum.GetName(type, value));
			}
			else
			{
				valueAttributes = value as ICustomAttributeProvider;
			}

			// Any value that is neither an enum value nor an attribute provider, such as a plain
			// string, is rejected with an ArgumentException.
			if (valueAttributes == null)
			{
				throw new System.ArgumentException();
			}

			return valueAttributes.IsDefined(typeof(JsonIgnoreAttribute), true);
		}

		public static bool IsXmlIgnore(object value)
		{
			if (value == null)
			{
				return false;
			}

			Type type = value.GetType();

			ICustomAttributeProvider valueAttributes = type.IsEnum
				? type.GetField(Enum.GetName(type, value))
				: value as ICustomAttributeProvider;

			if (valueAttributes == null)
			{
				throw new System.ArgumentException();
			}

			return false;
		}

		#endregion Utility Methods
	}
}
