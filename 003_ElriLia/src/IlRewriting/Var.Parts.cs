/*
 * Constructors and accessors for the type, field-reference, native-pointer and enum values;
 * pointer and enum values keep a numeric variant beside their own value.
 */
using System;
using System.Reflection;

namespace IlRewriting
{
    public sealed partial class TypeValue
    {
        public TypeValue(System.Type type)
        {
            this.type = type;
        }
    }

    public sealed partial class FieldReference
    {
        public FieldReference(FieldInfo field, Variant target)
        {
            this.field = field;
            this.target = target;
        }

        public override object Value()
        {
            // The field is read through the target on every call, so the result follows later
            // changes to the target.
            return this.target.GetFieldValue(this.field);
        }

        public override void SetValue(object value)
        {
            // The target's SetFieldValue treats a primitive target of a struct field as the
            // struct's address and writes the struct back there.
            this.target.SetFieldValue(this.field, value);
        }
    }

    public sealed partial class IntPointerValue
    {
        public override void SetValue(object value)
        {
            // An IntPtr is kept as it is; anything else goes through Convert.ToInt64, so 4096
            // becomes IntPtr(4096).
            this.pointer = value is IntPtr p ? p : new IntPtr(Convert.ToInt64(value));
            // The underlying variant is rebuilt so it always matches the new pointer.
            underlying = CreateVariant(pointer);
        }
    }

    public sealed partial class EnumValue
    {
        public EnumValue(Enum value)
        {
            this.enumValue = value;
            // The enum is converted to its underlying integral type first, so a byte-based enum
            // gets a ByteValue.
            this.underlying = CreateUnderlyingVariant(value);
        }

        public override object Value()
        {
            return this.enumValue;
        }
    }
}
