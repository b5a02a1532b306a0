/*
 * Holds one uint as a StackValue: the plain To* conversions truncate or reinterpret bits, while
 * Conv_ovf returns a boxed value of the requested type and throws OverflowException when a checked
 * cast cannot hold the number.
 */
using System;
using System.Runtime;

namespace App.Conversion;

public sealed partial class UInt32Value : StackValue
{
	private uint _value;

	public override StackValue Clone()
	{
		return new UInt32Value(_value);
	}

	public override sbyte ToSByte()
	{
		return (sbyte)_value;
	}

	public override byte ToByte()
	{
		return (byte)_value;
	}

	public override ushort ToUInt16()
	{
		return (ushort)_value;
	}

	public override int ToInt32()
	{
		// 4294967295 becomes -1.
		return (int)_value;
	}

	public override uint ToUInt32()
	{
		return _value;
	}

	public override object Conv_ovf(Type type, bool un)
	{
		Type nativeIntType = typeof(nint);
		// nint and nuint are tested before the switch because Type.GetTypeCode reports them as
		// TypeCode.Object, which would fall to the default.
		if (type == nativeIntType)
		{
			if (IntPtr.Size == 4)
			{
				// With un set, values above 2147483647 throw on a 4-byte IntPtr; otherwise the
				// cast wraps, so 4294967295 becomes -1.
				return new nint(un ? checked((int)_value) : (int)_value);
			}
			return new nint(un ? (long)_value : (long)_value);
		}
		if (type == typeof(nuint))
		{
			return new nuint(un ? _value : _value);
		}
		switch (Type.GetTypeCode(type))
		{
		case TypeCode.SByte:
			// Checked cast: 200 throws OverflowException, while 100 returns as sbyte 100.
			if (un)
			{
				return checked((sbyte)_value);
			}
			return checked((sbyte)_value);
		case TypeCode.Int16:
			if (un)
			{
				return checked((short)_value);
			}
			return checked((short)_value);
		case TypeCode.Int32:
			if (un)
			{
				return checked((int)_value);
			}
			return checked((int)_value);
		case TypeCode.Int64:
			if (un)
			{
				return (long)_value;
			}
			return (long)_value;
		case TypeCode.Byte:
			if (un)
			{
				return checked((byte)_value);
			}
			return checked((byte)_value);
		case TypeCode.UInt16:
			if (un)
			{
				return checked((ushort)_value);
			}
			return checked((ushort)_value);
		case TypeCode.UInt32:
			if (un)
			{
				return _value;
			}
			return _value;
		case TypeCode.UInt64:
			if (un)
			{
				return (ulong)_value;
			}
			return (ulong)_value;
		case TypeCode.Double:
			if (un)
			{
				return (double)_value;
			}
			return (double)_value;
		// Types without a case, such as Single or Boolean, throw ArgumentException.
		default:
			throw new ArgumentException();
		}
	}
}
