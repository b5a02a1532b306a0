using System;
namespace App.Conversion
{
	/// <summary>
	/// Wraps a 64-bit signed value; the To* overrides shown cast without overflow checks, while
	/// Conv_ovf checks the range of the target type.
	/// </summary>
	public sealed class LongNumber : TypedStackValue
{
	public LongNumber(long value)
		{
			this.value = value;
		}

		public override object Value()
		{
			return this.value;
		}

		public override void SetValue(object value)
		{
			this.value = Convert.ToInt64(value);
		}

		/// <summary>
		/// Casting to ulong makes this true for any nonzero value, negatives included: -1 becomes
		/// 18446744073709551615, which is greater than 0.
		/// </summary>
		public override bool ToBoolean()
		{
			long num = this.value;
			return (ulong)num > (ulong)0;
		}

		public override short ToInt16()
		{
			return (short)this.value;
		}

		public override ulong ToUInt64()
		{
			return (ulong)this.value;
		}

		/// <summary>
		/// With un set, the value is read as unsigned inside a checked expression, so a negative
		/// value throws OverflowException for most targets. For example, 300 to Byte throws, but
		/// 300 to Int16 gives 300.
		/// </summary>
		public override object Conv_ovf(Type type, bool un)
		{
			bool flag = type == typeof(IntPtr);
			object result;
			if (flag)
			{
				result = new IntPtr(un ? checked((long)((ulong)this.value)) : this.value);
			}
			else
			{
				bool flag2 = type == typeof(UIntPtr);
				if (flag2)
				{
					// The unsigned path here is unchecked, so -1 becomes UIntPtr with every bit
					// set; the signed path throws for negatives.
					result = new UIntPtr(un ? ((ulong)this.value) : checked((ulong)this.value));
				}
				else
				{
					switch (Type.GetTypeCode(type))
					{
					case TypeCode.SByte:
						result = (un ? checked((sbyte)((ulong)this.value)) : checked((sbyte)this.value));
						break;
					case TypeCode.Int16:
						result = (un ? checked((short)((ulong)this.value)) : checked((short)this.value));
						break;
					case TypeCode.Int32:
						result = (un ? checked((int)((ulong)this.value)) : checked((int)this.value));
						break;
					case TypeCode.Int64:
						result = (un ? checked((long)((ulong)this.value)) : this.value);
						break;
					case TypeCode.Byte:
						result = (un ? checked((byte)((ulong)this.value)) : checked((byte)this.value));
						break;
					case TypeCode.UInt16:
						result = (un ? checked((ushort)((uint)this.value)) : checked((ushort)this.value));
						break;
					case TypeCode.UInt32:
						result = (un ? checked((uint)((ulong)this.value)) : checked((uint)this.value));
						break;
					case TypeCode.UInt64:
						// As with UIntPtr, the un path does not check, so -1 yields
						// 18446744073709551615.
						result = (un ? ((ulong)this.value) : checked((ulong)this.value));
						break;
					case TypeCode.Double:
						// The un path converts from ulong, so -1 gives about 1.8e19 instead of
						// -1.0.
						result = (un ? (double)((ulong)this.value) : (double)this.value);
						break;
					default:
						// Targets without a case here, such as Boolean, Single or Char, are
						// rejected.
						throw new ArgumentException();
					}
				}
			}
			return result;
		}

		private long value;
	}
public sealed partial class FloatNumber : TypedStackValue
{
	/// <summary>
	/// Reports Single whatever the stored value.
	/// </summary>
	public override TypeCode CalcTypeCode()
		{
			return TypeCode.Single;
		}

		/// <summary>
		/// Copies the float into a new wrapper, so a later SetValue on either instance leaves the
		/// other unchanged.
		/// </summary>
		public override StackValue Clone()
		{
			return new FloatNumber(this.value);
		}

		public override object Value()
		{
			return this.value;
		}

		/// <summary>
		/// This is an unchecked float-to-integer cast, so NaN or an out-of-range value gives an
		/// unspecified result instead of throwing.
		/// </summary>
		public override sbyte ToSByte()
		{
			return (sbyte)this.value;
		}

		public override int ToInt32()
		{
			return (int)this.value;
		}

		public override uint ToUInt32()
		{
			return (uint)this.value;
		}

		public override ulong ToUInt64()
		{
			return (ulong)this.value;
		}

		public override double ToDouble()
		{
			return (double)this.value;
		}

		private float value;
	}
public sealed class DoubleNumber : TypedStackValue
{
		public DoubleNumber(double value)
		{
			this.value = value;
		}

	public override object Value()
		{
			return this.value;
		}

		public override void SetValue(object value)
		{
			this.value = Convert.ToDouble(value);
		}

		public override long ToInt64()
		{
			return (long)this.value;
		}

		public override ushort ToUInt16()
		{
			return (ushort)this.value;
		}

		public override uint ToUInt32()
		{
			return (uint)this.value;
		}

		public override ulong ToUInt64()
		{
			return (ulong)this.value;
		}

		public override float ToSingle()
		{
			// A double beyond float range becomes infinity, and precision beyond float is rounded
			// away.
			return unchecked((float)this.value);
		}

		public override double ToDouble()
		{
			return this.value;
		}

		public override IntPtr ToIntPtr()
		{
			// In a 32-bit process the value is first truncated to int, so the pointer stays within
			// 32 bits; otherwise it is truncated to long.
			return new IntPtr((IntPtr.Size == 4) ? ((long)((int)this.value)) : ((long)this.value));
		}

		/// <summary>
		/// Only SByte and Int16 look at un; every other target does the same checked conversion
		/// either way. Fractions truncate toward zero, so 2.9 to Int32 gives 2, while NaN throws
		/// OverflowException.
		/// </summary>
		public override object Conv_ovf(Type type, bool un)
		{
			bool flag = type == typeof(IntPtr);
			object result;
			if (flag)
			{
				result = new IntPtr(checked((long)this.value));
			}
			else
			{
				bool flag2 = type == typeof(UIntPtr);
				if (flag2)
				{
					result = new UIntPtr(checked((ulong)this.value));
				}
				else
				{
					switch (Type.GetTypeCode(type))
					{
					case TypeCode.SByte:
						// With un the value passes through uint first, so -1.0 throws even though
						// it fits in sbyte.
						result = (un ? checked((sbyte)((uint)this.value)) : checked((sbyte)this.value));
						break;
					case TypeCode.Int16:
						result = (un ? checked((short)((uint)this.value)) : checked((short)this.value));
						break;
					case TypeCode.Int32:
						result = checked((int)this.value);
						break;
					case TypeCode.Int64:
						result = checked((long)this.value);
						break;
					case TypeCode.Byte:
						result = checked((byte)this.value);
						break;
					case TypeCode.UInt16:
						result = checked((ushort)this.value);
						break;
					case TypeCode.UInt32:
						result = checked((uint)this.value);
						break;
					case TypeCode.UInt64:
						result = checked((ulong)this.value);
						break;
					case TypeCode.Double:
						result = this.value;
						break;
					default:
						throw new ArgumentException();
					}
				}
			}
			return result;
		}

		private double value;
	}
public sealed partial class StringValue : TypedStackValue
{
	/// <summary>
	/// Reports String whatever the stored value.
	/// </summary>
	public override TypeCode CalcTypeCode()
		{
			return TypeCode.String;
		}

		public override StackValue Clone()
		{
			return new StringValue(this.value);
		}

		public override object Value()
		{
			return this.value;
		}

		private string value;
	}
/// <summary>
/// Unlike the other wrappers, this derives from StackValue and must be widened with ToStack before
/// it is used as a typed stack value.
/// </summary>
public sealed class ShortNumber : StackValue
{
		public ShortNumber(short value)
		{
			this.value = value;
		}

	public override TypeCode CalcTypeCode()
		{
			return TypeCode.Int16;
		}

		public override object Value()
		{
			return this.value;
		}

		public override void SetValue(object value)
		{
			this.value = Convert.ToInt16(value);
		}

		public override TypedStackValue ToStack()
		{
			// Widens to 32 bits with sign kept, so -5 becomes an Int32StackValue of -5.
			return new Int32StackValue(this.ToInt32());
		}

		public override sbyte ToSByte()
		{
			return (sbyte)this.value;
		}

		public override short ToInt16()
		{
			return this.value;
		}

		public override ushort ToUInt16()
		{
			// This reinterprets the bits, so -1 becomes 65535.
			return (ushort)this.value;
		}

		public override int ToInt32()
		{
			return (int)this.value;
		}

		private short value;
	}
}
