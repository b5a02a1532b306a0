/*
 * Variant kinds that each hold one primitive field and convert it on request to other integer
 * widths. SetValue converts an incoming object through Convert, so values outside the target range
 * raise Convert's errors. ToStack turns booleans, unsigned 16-bit values, chars and unsigned
 * 32-bit values into an Int32Variant built from ToInt32. Plain To* conversions use unchecked casts
 * that keep the low bits. UInt32Value.Conv_ovf instead uses checked casts that throw
 * OverflowException when the value does not fit.
 */
using System;

namespace IlRewriting;

public sealed partial class BooleanValue : Variant
{
    bool fValue;

    public override Variant Clone() => new BooleanValue(fValue);

    public override void SetValue(object value) => fValue = Convert.ToBoolean(value);

    public override ScalarVariant ToStack() => new Int32Variant(ToInt32());
}

public sealed class UInt16Value : Variant
{
    ushort fValue;

    /// <summary>
    /// MemberwiseClone copies the single ushort field, so the clone and the original change
    /// independently.
    /// </summary>
    public override Variant Clone() => (Variant)MemberwiseClone();

    public override object Value() => fValue;

    public override void SetValue(object value) => fValue = Convert.ToUInt16(value);

    public override ScalarVariant ToStack() => new Int32Variant(ToInt32());

    public override ushort ToUInt16() => fValue;

    public override int ToInt32() => fValue;

    public override uint ToUInt32() => fValue;
}

public sealed class CharValue : Variant
{
    char fValue;

    public override Variant Clone() => (Variant)MemberwiseClone();

    public override void SetValue(object value) => fValue = Convert.ToChar(value);

    public override object Value() => fValue;

    public override ScalarVariant ToStack() => new Int32Variant(ToInt32());

    public override short ToInt16() => (short)fValue;

    public override ushort ToUInt16() => fValue;
}

public sealed class SByteValue : Variant
{
    sbyte fValue;

    public SByteValue(sbyte value) => fValue = value;

    public override Variant Clone() => new SByteValue(fValue);

    public override object Value() => fValue;

    public override void SetValue(object value) => fValue = Convert.ToSByte(value);

    /// <summary>
    /// These casts reinterpret the bits rather than check them: -1 becomes 255 as a byte, 65535 as
    /// a ushort and 0xFFFFFFFF as a uint.
    /// </summary>
    public override byte ToByte() => (byte)fValue;

    public override short ToInt16() => fValue;

    public override ushort ToUInt16() => (ushort)fValue;

    public override int ToInt32() => fValue;

    public override uint ToUInt32() => (uint)fValue;
}

public sealed partial class ByteValue : Variant
{
    byte fValue;

    public override Variant Clone() => new ByteValue(fValue);

    public override object Value() => fValue;

    /// <summary>
    /// Wraps values above 127, so 200 becomes -56.
    /// </summary>
    public override sbyte ToSByte() => (sbyte)fValue;

    public override short ToInt16() => fValue;

    public override uint ToUInt32() => fValue;
}

public sealed partial class UInt32Value : Variant
{
    uint fValue; // unsigned

    public override TypeCode CalcTypeCode() => TypeCode.UInt32;

    public override Variant Clone() => new UInt32Value(fValue);

    public override ScalarVariant ToStack() => new Int32Variant(ToInt32());

    public override byte ToByte() => (byte)fValue;

    /// <summary>
    /// Values above int.MaxValue wrap, so 0x80000000 becomes int.MinValue and 0xFFFFFFFF becomes
    /// -1.
    /// </summary>
    public override int ToInt32() => (int)fValue;

    public override uint ToUInt32() => fValue;

    /// <summary>
    /// Chooses a conversion by target type. Checked casts throw OverflowException when fValue
    /// exceeds the target's range, and unsupported targets throw ArgumentException.
    /// </summary>
    public override object Conv_ovf(Type type, bool un)
    {
        if (type == typeof(IntPtr))
        {
            // With un on a 4-byte platform, values above 0x7FFFFFFF throw, because the cast to int
            // is checked.
            if (IntPtr.Size == 0x4)
                return new IntPtr(un ? checked((int)fValue) : (int)fValue);
            else if (!un)
            {
                // On 8-byte platforms every uint fits in a long, so widening through ulong cannot
                // overflow: 0xFFFFFFFF becomes 4294967295, not -1.
                ulong val = fValue;
                return new IntPtr((long)val);
            }
            else
            {
                ulong val = fValue;
                return new IntPtr((long)val);
            }
        }
        else if (type == typeof(UIntPtr))
        {
            // A uint always fits in UIntPtr, so neither branch needs a check.
            if (!un)
                return new UIntPtr(un ? fValue : fValue);
            else
            {
                return new UIntPtr(un ? fValue : fValue);
            }
        }
        else
        {
            switch (System.Type.GetTypeCode(type))
            {
                // Anything above 127, such as 200, throws OverflowException.
                case TypeCode.SByte:
                if (un)
                {
                    sbyte val = checked((sbyte)fValue);
                    return val;
                }
                else
                {
                    sbyte val = checked((sbyte)fValue);
                    return val;
                }
                // Throws for values above 32767.
                case TypeCode.Int16:
                return un ? checked((short)fValue) : checked((short)fValue);
                // Throws for values above 0x7FFFFFFF, such as 3000000000.
                case TypeCode.Int32:
                return un ? checked((int)fValue) : checked((int)fValue);
                // Widening to long always fits, so neither branch can throw.
                case TypeCode.Int64:
                if (un)
                {
                    ulong val = fValue;
                    return (long)val;
                }
                else
                {
                    ulong val = fValue;
                    return (long)val;
                }
                // Throws for values above 255.
                case TypeCode.Byte:
                {
                    byte val = un ? checked((byte)fValue) : checked((byte)fValue);
                    return val;
                }
                // Throws for values above 65535.
                case TypeCode.UInt16:
                {
                    ushort val = un ? checked((ushort)fValue) : checked((ushort)fValue);
                    return val;
                }
                case TypeCode.UInt32:
                {
                    uint val = un ? fValue : fValue;
                    return val;
                }
                // Widening to ulong never overflows.
                case TypeCode.UInt64:
                return (ulong)fValue;
                // Every uint is exact in a double, because 32 bits fit within its 53-bit mantissa.
                case TypeCode.Double:
                double dVal = un ? fValue : fValue;
                return dVal;
                // Type codes such as Boolean, Single, Decimal or String end up here.
                default: throw new ArgumentException();
            }
        }
    }
}

public sealed class UInt64Value : Variant
{
    ulong fValue; // unsigned

    public UInt64Value(ulong value) => fValue = value;

    public override Variant Clone() => new UInt64Value(fValue);

    public override void SetValue(object value) => fValue = Convert.ToUInt64(value);

    public override object Value() => fValue;

    /// <summary>
    /// These truncations keep only the low bits: 0x1_0000_0001 becomes 1 as an int.
    /// </summary>
    public override sbyte ToSByte() => (sbyte)fValue;

    public override byte ToByte() => (byte)fValue;

    public override short ToInt16() => (short)fValue;

    public override ushort ToUInt16() => (ushort)fValue;

    public override int ToInt32() => (int)fValue;

    /// <summary>
    /// Values above long.MaxValue wrap negative, so ulong.MaxValue becomes -1.
    /// </summary>
    public override long ToInt64() => (long)fValue;
}
