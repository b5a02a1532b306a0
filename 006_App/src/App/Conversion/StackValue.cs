using System;

namespace App.Conversion;

/// <summary>
/// One value of the interpreted code; a class overrides the conversions its own type does better.
/// </summary>
public abstract class StackValue
{
	public abstract object Value();

	public abstract void SetValue(object value);

	public virtual TypeCode CalcTypeCode()
	{
		return Convert.GetTypeCode(Value());
	}

	/// <summary>
	/// A field-by-field copy; a wrapped object is shared, not copied.
	/// </summary>
	public virtual StackValue Clone()
	{
		return (StackValue)MemberwiseClone();
	}

	/// <summary>
	/// The evaluation stack holds int32, int64, float and object slots, so small integers widen to int32.
	/// </summary>
	public virtual TypedStackValue ToStack()
	{
		object value = Value();
		switch (Convert.GetTypeCode(value))
		{
		case TypeCode.Boolean:
		case TypeCode.Char:
		case TypeCode.SByte:
		case TypeCode.Byte:
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int32:
		case TypeCode.UInt32:
			return new Int32StackValue(ToInt32());
		case TypeCode.Int64:
		case TypeCode.UInt64:
			return new LongNumber(ToInt64());
		case TypeCode.Single:
			return new FloatNumber(ToSingle());
		case TypeCode.Double:
			return new DoubleNumber(ToDouble());
		case TypeCode.String:
			return new StringValue((string)value);
		default:
			return new ObjectValue(value);
		}
	}

	/// <summary>
	/// The integer conversions are unchecked, as conv.i1 ... conv.u8: they keep the low bits of the
	/// value's 64 bits, and floating values are truncated first.
	/// </summary>
	private long Bits()
	{
		object value = Value();
		return value switch
		{
			ulong v => (long)v,
			float v => (long)v,
			double v => (long)v,
			_ => Convert.ToInt64(value),
		};
	}

	public virtual bool ToBoolean()
	{
		return Convert.ToBoolean(Value());
	}

	public virtual sbyte ToSByte()
	{
		return (sbyte)Bits();
	}

	public virtual byte ToByte()
	{
		return (byte)Bits();
	}

	public virtual short ToInt16()
	{
		return (short)Bits();
	}

	public virtual ushort ToUInt16()
	{
		return (ushort)Bits();
	}

	public virtual int ToInt32()
	{
		return (int)Bits();
	}

	public virtual uint ToUInt32()
	{
		return (uint)Bits();
	}

	public virtual long ToInt64()
	{
		return Bits();
	}

	public virtual ulong ToUInt64()
	{
		return (ulong)Bits();
	}

	public virtual float ToSingle()
	{
		return Value() is char c ? c : Convert.ToSingle(Value());
	}

	public virtual double ToDouble()
	{
		return Value() is char c ? c : Convert.ToDouble(Value());
	}

	public virtual nint ToIntPtr()
	{
		return new IntPtr(ToInt64());
	}

	/// <summary>
	/// conv.ovf.&lt;type&gt;[.un]: OverflowException when the value does not fit the target; with un a
	/// signed source is read as the unsigned number of the same width. Other targets throw ArgumentException.
	/// </summary>
	public virtual object Conv_ovf(Type type, bool un)
	{
		object value = Value();
		bool real = value is float || value is double;
		if (real && type == typeof(double))
		{
			return ToDouble();
		}
		// decimal holds every 64-bit integer, so only the target's range decides.
		decimal number = real ? Math.Truncate(Convert.ToDecimal(value)) : value switch
		{
			sbyte v when un => (byte)v,
			short v when un => (ushort)v,
			int v when un => (uint)v,
			long v when un => (ulong)v,
			char v => v,
			_ => Convert.ToDecimal(value),
		};
		if (type == typeof(IntPtr))
		{
			return IntPtr.Size == 4 ? new IntPtr((int)number) : new IntPtr((long)number);
		}
		if (type == typeof(UIntPtr))
		{
			return UIntPtr.Size == 4 ? new UIntPtr((uint)number) : new UIntPtr((ulong)number);
		}
		switch (Type.GetTypeCode(type))
		{
		case TypeCode.SByte:
		case TypeCode.Byte:
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int32:
		case TypeCode.UInt32:
		case TypeCode.Int64:
		case TypeCode.UInt64:
			return Convert.ChangeType(number, type);
		case TypeCode.Double:
			return (double)number;
		default:
			throw new ArgumentException();
		}
	}
}
