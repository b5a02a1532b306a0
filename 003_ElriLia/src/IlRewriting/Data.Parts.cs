/*
 * Constructors, Value and SetValue for the boolean, byte and unsigned 32-bit value classes; the
 * setters coerce any object through System.Convert.
 */
using System;

namespace IlRewriting;

public sealed partial class BooleanValue
{
    public BooleanValue(bool value) => fValue = value;

    public override object Value() => fValue;
}

public sealed partial class ByteValue
{
    public ByteValue(byte value) => fValue = value;

    /// <summary>
    /// Convert.ToByte throws OverflowException outside 0..255, so 300 fails instead of wrapping to
    /// 44.
    /// </summary>
    public override void SetValue(object value) => fValue = Convert.ToByte(value);
}

public sealed partial class UInt32Value
{
    public UInt32Value(uint value) => fValue = value;

    public override object Value() => fValue;

    public override void SetValue(object value) => fValue = Convert.ToUInt32(value);
}
