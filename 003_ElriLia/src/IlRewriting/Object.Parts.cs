/*
 * Value classes for structs and arrays; the struct constructor routes through SetValue.
 */
using System;

namespace IlRewriting;

public sealed partial class StructValue
{
    public StructValue(object value) => SetValue(value);

    public override object Value() => fValue;
}

public sealed partial class ArrayValue
{
    public ArrayValue(Array value) => fValue = value;

    public override object Value() => fValue;

    /// <summary>
    /// The cast throws InvalidCastException for non-arrays.
    /// </summary>
    public override void SetValue(object value) => fValue = (Array)value;
}
