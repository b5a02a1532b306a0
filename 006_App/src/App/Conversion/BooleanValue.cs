/*
 * Wraps a single bool as a StackValue that reports TypeCode.Boolean, copies itself on Clone and
 * accepts new values through Convert.ToBoolean.
 */
using System;
using System.Runtime;

namespace App.Conversion;

public sealed class BooleanValue : StackValue
{
	private bool _value;

	public BooleanValue(bool value)
	{
		_value = value;
	}

	public override TypeCode CalcTypeCode()
	{
		return TypeCode.Boolean;
	}

	public override StackValue Clone()
	{
		return new BooleanValue(_value);
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		// Numeric input maps nonzero to true, so 5 stores true.
		_value = Convert.ToBoolean(value);
	}
}
