/*
 * Holds one ushort as a StackValue; widening to int is exact, while the byte and sbyte forms keep
 * only the low 8 bits.
 */
using System;
using System.Runtime;

namespace App.Conversion;

public sealed class UInt16Value : StackValue
{
	private ushort _value;

	public UInt16Value(ushort value)
	{
		_value = value;
	}

	public override TypeCode CalcTypeCode()
	{
		return TypeCode.UInt16;
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = Convert.ToUInt16(value);
	}

	public override sbyte ToSByte()
	{
		// 200 becomes -56.
		return (sbyte)_value;
	}

	public override byte ToByte()
	{
		ushort num = _value;
		// 300 (0x12C) becomes 44 (0x2C).
		return (byte)num;
	}

	public override ushort ToUInt16()
	{
		return _value;
	}

	public override int ToInt32()
	{
		return _value;
	}
}
