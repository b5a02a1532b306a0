/*
 * Wraps one uint: Value returns it boxed, and SetValue converts input with Convert.ToUInt32, so
 * null gives 0.
 */
using System;

namespace App.Conversion;

public sealed partial class UInt32Value
{
	public UInt32Value(uint value)
	{
		_value = value;
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = Convert.ToUInt32(value);
	}
}
