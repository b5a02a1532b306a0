/*
 * Constructors and SetValue for two wrappers that each keep one value; SetValue converts any
 * object first.
 */
using System;
namespace App.Conversion
{
	public sealed partial class FloatNumber
	{
		public FloatNumber(float value)
		{
			this.value = value;
		}

		public override void SetValue(object value)
		{
			this.value = Convert.ToSingle(value);
		}
	}
	public sealed partial class StringValue
	{
		public StringValue(string value)
		{
			this.value = value;
		}

		public override void SetValue(object value)
		{
			// The check keeps null as null, since Convert.ToString gives an empty string for a
			// null object.
			this.value = value != null ? Convert.ToString(value) : null;
		}
	}
}
