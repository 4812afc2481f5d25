/*
 * Converts a nullable DateTime into a plain DateTime, turning a null into DateTime.MinValue.
 */
using System;
using System.ComponentModel;


namespace Eltatra.Validation.Spring.Converter
{
	[TypeConverter(typeof(Nullable<DateTime>))]
	public class NullableDateTimeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(Nullable<DateTime>);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			Nullable<DateTime> NullableDate = value as Nullable<DateTime>;
			// DateTime.MinValue is the value that NullableDateTimeValidator treats as missing.
			if (!NullableDate.HasValue || NullableDate.HasValue == false)
				return DateTime.MinValue;

			return NullableDate.Value;
		}
	}
}
