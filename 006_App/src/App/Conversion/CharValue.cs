/*
 * Holds one char as a StackValue whose integer forms are its UTF-16 code unit; ToStack pushes it
 * as an Int32StackValue built from ToInt32.
 */
using System;
using App.Conversion;

namespace App.Conversion;

public sealed class CharValue : StackValue
{
	private char _value;

	public CharValue(char value)
	{
		_value = value;
	}

	public override TypeCode CalcTypeCode()
	{
		return TypeCode.Char;
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = Convert.ToChar(value);
	}

	public override TypedStackValue ToStack()
	{
		// 'A' becomes an Int32StackValue holding 65.
		return new Int32StackValue(ToInt32());
	}

	public override byte ToByte()
	{
		return (byte)_value;
	}

	public override int ToInt32()
	{
		return _value;
	}

	public override uint ToUInt32()
	{
		return _value;
	}
}
