/*
 * Keeps an int in the stack's int32 form, and ToInt32 returns it directly. SetValue uses
 * Convert.ToInt32, which rounds, e.g. 2.5 becomes 2.
 */
using System;

namespace App.Conversion;

public sealed class Int32StackValue : TypedStackValue
{
	private int _value;

	public Int32StackValue(int value)
	{
		_value = value;
	}

	public override TypeCode CalcTypeCode()
	{
		return TypeCode.Int32;
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = Convert.ToInt32(value);
	}

	public override int ToInt32()
	{
		return _value;
	}
}
