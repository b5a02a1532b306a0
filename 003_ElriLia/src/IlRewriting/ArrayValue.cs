/*
 * Wraps an array in a variant; cloning passes that same array reference to a new instance.
 */
using System;

namespace IlRewriting;

public sealed partial class ArrayValue : ScalarVariant
{
    private Array fValue;

    public override Variant Clone() => new ArrayValue(fValue);
}
