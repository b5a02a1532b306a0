/*
 * Holds one byte as a StackValue that reports TypeCode.Byte and widens to short or int without
 * loss; SetValue narrows its input through Convert.ToByte.
 */
using System;
using System.Runtime;

namespace App.Conversion;

public sealed class ByteValue : StackValue
{
	private byte _value;

	public ByteValue(byte value)
	{
		_value = value;
	}

	public override TypeCode CalcTypeCode()
	{
		return TypeCode.Byte;
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		// Convert.ToByte throws OverflowException outside 0 to 255, for example for 256.
		_value = Convert.ToByte(value);
	}

	public override byte ToByte()
	{
		return _value;
	}

	public override short ToInt16()
	{
		return _value;
	}

	public override int ToInt32()
	{
		return _value;
	}
}
