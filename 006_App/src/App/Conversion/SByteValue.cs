/*
 * Holds one sbyte as a StackValue whose unsigned conversions reinterpret the bits, so negative
 * values sign-extend into large unsigned numbers.
 */
using System.Runtime;

namespace App.Conversion;

public sealed class SByteValue : StackValue
{
	private sbyte _value;

	public SByteValue(sbyte value)
	{
		_value = value;
	}

	public override StackValue Clone()
	{
		return new SByteValue(_value);
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = System.Convert.ToSByte(value);
	}

	public override ushort ToUInt16()
	{
		// -1 becomes 65535.
		return (ushort)_value;
	}

	public override uint ToUInt32()
	{
		// -1 becomes 4294967295.
		return (uint)_value;
	}
}
