/*
 * Variants that hold objects. ObjectValue keeps any reference as given. BoxedValue records the
 * value's runtime type and builds an inner variant through CreateVariant, and its integer
 * conversions delegate to that inner variant. StructValue accepts only null or value types, and
 * clones by copying every instance field into a fresh instance.
 */
using System;
using System.Reflection;

namespace IlRewriting;

public sealed class ObjectValue : ScalarVariant
{
    private object fValue;

    public override TypeCode CalcTypeCode() => TypeCode.Object;

    public override void SetValue(object value) => fValue = value;

    public override object Value() => fValue;
}

public sealed class BoxedValue : ScalarVariant
{
    private object fValue;
    private Type fType;
    private Variant fVariant;

    public override Type Type() => fType;

    /// <summary>
    /// Reports a pointer-sized unsigned code: UInt32 on 4-byte platforms and UInt64 otherwise.
    /// </summary>
    public override TypeCode CalcTypeCode() => IntPtr.Size != 4 ? TypeCode.UInt64 : TypeCode.UInt32;

    public override object Value() => fValue;

    public override void SetValue(object value)
    {
        fValue = value;
        // A null value leaves fType null.
        fType = value?.GetType();
        // The To* conversions below read fVariant, so SetValue must run before any of them.
        fVariant = CreateVariant(value);
    }

    public override int ToInt32() => fVariant.ToInt32();

    public override long ToInt64() => fVariant.ToInt64();

    public override byte ToByte() => fVariant.ToByte();

    public override nint ToIntPtr() => fVariant.ToIntPtr();
}

public sealed partial class StructValue : ScalarVariant
{
    private object fValue;

    public override Variant Clone()
    {
        object value = null;

        if (fValue is not null)
        {
            Type type = fValue.GetType();

            // Public and non-public instance fields are both needed so that private state is
            // copied too.
            FieldInfo[] fldInfoArr = type.GetFields(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            );

            // Creates a default instance first; fields are then copied one by one. Reference-typed
            // fields end up shared with the original.
            value = Activator.CreateInstance(type);

            for (int i = 0, len = fldInfoArr.Length; i < len; ++i)
            {
                FieldInfo fldInfo = fldInfoArr[i];
                fldInfo.SetValue(value, fldInfo.GetValue(fValue));
            }
        }

        return new StructValue(value);
    }

    public override void SetValue(object value)
    {
        // Null is allowed, but any reference-type object throws ArgumentException.
        if ((value is not null) && !(value is ValueType))
            throw new ArgumentException();

        fValue = value;
    }
}
