/*
 * Holds one ulong as a StackValue: SetValue casts common signed and floating inputs directly, the
 * plain To* conversions truncate, and Conv_ovf returns a boxed value of the requested type,
 * throwing OverflowException when a checked cast cannot fit.
 */
using System;
using System.Runtime;

namespace App.Conversion;

public sealed class UInt64Value : StackValue
{
	private ulong _value;

	public UInt64Value(ulong value)
	{
		_value = value;
	}

	public override StackValue Clone()
	{
		return new UInt64Value(_value);
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		// These casts are not wrapped in checked, so short -1 stores 18446744073709551615.
		if (value is short num)
		{
			_value = (ulong)num;
		}
		else if (value is int value2)
		{
			_value = (ulong)value2;
		}
		else if (value is long value3)
		{
			_value = (ulong)value3;
		}
		else if (value is float num2)
		{
			_value = (ulong)num2;
		}
		else if (value is double num3)
		{
			_value = (ulong)num3;
		}
		else
		{
			// Other types go through Convert.ToUInt64, which throws OverflowException for
			// negatives such as sbyte -1.
			_value = System.Convert.ToUInt64(value);
		}
	}

	public override TypedStackValue ToStack()
	{
		return new LongNumber(ToInt64());
	}

	public override sbyte ToSByte()
	{
		// Keeps the low 8 bits as signed, so 255 becomes -1.
		return (sbyte)_value;
	}

	public override byte ToByte()
	{
		ulong num = _value;
		return (byte)num;
	}

	public override ulong ToUInt64()
	{
		return _value;
	}

	public override object Conv_ovf(Type type, bool un)
	{
		// Only nuint is handled before the switch; nint reports TypeCode.Object and reaches the
		// default ArgumentException.
		if (type == typeof(nuint))
		{
			ulong value = (un ? _value : _value);
			return new nuint(value);
		}
		switch (Type.GetTypeCode(type))
		{
		case TypeCode.SByte:
			if (un)
			{
				sbyte b = checked((sbyte)_value);
				return b;
			}
			sbyte b2 = checked((sbyte)_value);
			return b2;
		case TypeCode.Int16:
		{
			short num3 = (un ? checked((short)_value) : checked((short)_value));
			return num3;
		}
		case TypeCode.Int32:
		{
			int num6 = (un ? checked((int)_value) : checked((int)_value));
			return num6;
		}
		case TypeCode.Int64:
		{
			// Values above 9223372036854775807 throw OverflowException.
			long num8 = checked((long)_value);
			return num8;
		}
		case TypeCode.Byte:
		{
			byte b3 = (un ? checked((byte)_value) : checked((byte)_value));
			return b3;
		}
		case TypeCode.UInt16:
		{
			// Either branch throws for values above 65535.
			ushort num9 = (un ? checked((ushort)(uint)_value) : checked((ushort)_value));
			return num9;
		}
		case TypeCode.UInt32:
		{
			uint num7 = (un ? checked((uint)_value) : checked((uint)_value));
			return num7;
		}
		case TypeCode.UInt64:
		{
			ulong num5 = (un ? _value : _value);
			return num5;
		}
		case TypeCode.Double:
		{
			// Large values round, so 18446744073709551615 becomes about 1.8446744073709552E19.
			double num2 = (un ? ((double)_value) : ((double)_value));
			return num2;
		}
		default:
			throw new ArgumentException();
		}
	}
}
