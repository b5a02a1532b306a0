using System;
using System.Reflection;

namespace IlRewriting
{
    /// <summary>
    /// Forwards every operation to the wrapped variant, so reads and writes act on that variant's
    /// storage.
    /// </summary>
    public sealed class PointerValue : ReferenceBase
    {
        private Variant variable;

        public PointerValue(Variant variable)
        {
            this.variable = variable;
        }

        public override System.Type Type()
        {
            return variable.Type();
        }

        public override object Value()
        {
            return variable.Value();
        }

        public override void SetValue(object value)
        {
            variable.SetValue(value);
        }

        public override void SetFieldValue(FieldInfo field, object value)
        {
            variable.SetFieldValue(field, value);
        }

        public override unsafe void* ToPointer()
        {
            return variable.ToPointer();
        }
    }

    public sealed partial class TypeValue : ReferenceBase
    {
#pragma warning disable 169, 414
        private System.Type type;

#pragma warning restore 169, 414

        public override Variant Clone()
        {
            // The clone refers to the same Type object.
            TypeValue variable = new TypeValue(this.type);
            return variable;
        }

        /// <summary>
        /// A type wrapper has no value to read or write, so both accessors throw.
        /// </summary>
        public override object Value()
        {
            throw new InvalidOperationException();
        }


        public override void SetValue(object value)
        {
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// A variable that represents an array's element
    /// </summary>
    public sealed class ElementReference : ReferenceBase
    {
        /// <summary>
        /// The array that this class wraps
        /// </summary>
        private Variant variable;

        /// <summary>
        /// The 0-based index in the array
        /// </summary>
        private int index;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="index"></param>
        public ElementReference(Variant variable, int index)
        {
            this.variable = variable;
            this.index = index;
        }

        public override Variant Clone()
        {
            // Only the reference to the wrapped array variant is copied, so both instances address
            // the same array.
            ElementReference clone = new ElementReference(this.variable, this.index);
            return clone;
        }

        public override object Value()
        {
            return ((Array)this.variable.Value()).GetValue(this.index);
        }

        public override void SetValue(object value)
        {
            ((Array)this.variable.Value()).SetValue(value, this.index);
        }
    }

    public sealed class ElementAccessor : ReferenceBase
    {
        /// <summary>
        /// The array that this class wraps
        /// </summary>
        private Variant variable;

        /// <summary>
        /// The 0-based index in the array
        /// </summary>
        private int index;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="index"></param>
        public ElementAccessor(Variant variable, int index)
        {
            this.variable = variable;
            this.index = index;
        }

        /// <summary>
        /// Returns the type of this object
        /// </summary>
        public override System.Type Type()
        {
            return this.variable.Type();
        }

        public override object Value()
        {
            return ((Array)this.variable.Value()).GetValue(this.index);
        }

        public override void SetValue(object value)
        {
            ((Array)this.variable.Value()).SetValue(value, this.index);
        }
    }

    public sealed partial class FieldReference : ReferenceBase
    {
        private FieldInfo field;

        private Variant target;

        public override Variant Clone()
        {
            // The target is shared, not cloned, so both references write to the same object.
            return new FieldReference(this.field, this.target);
        }
    }

    /// <summary>
    /// Represents a language variable that has been declared by reference,
    /// which is passed as a value of type System.Array. This class allows us to
    /// set the value of the variable without creating a new memory address for it.
    /// </summary>
    public sealed class ArrayElementValue : ReferenceBase
    {
        /// <summary>
        /// The array that this class wraps
        /// </summary>
        private Array array;

        /// <summary>
        /// The 0-based index in the array
        /// </summary>
        private int index;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArrayElementValue(Array value, int index)
        {
            array = value;
            this.index = index;
        }

        public override Variant Clone()
        {
            // The clone shares the array, so writes through either copy land in the same slot.
            ArrayElementValue variable = new ArrayElementValue(this.array, this.index);
            return variable;
        }

        public override object Value()
        {
            return this.array.GetValue(this.index);
        }

        /// <summary>
        /// Array.SetValue widens boxed primitives but refuses to narrow them, so the value is first
        /// converted to the element type. Putting a boxed 3.7 into an int array stores 4, since
        /// Convert rounds to nearest even, and putting 70000 into a short array throws
        /// OverflowException. A null becomes zero for these element types. Other element types pass
        /// through unchanged.
        /// </summary>
        public override void SetValue(object value)
        {
// ReSharper disable once SwitchStatementMissingSomeCases
            switch (System.Type.GetTypeCode(this.array.GetType().GetElementType()))
            {
                case TypeCode.Char:
                    value = Convert.ToChar(value);
                    break;
                case TypeCode.Int16:
                    value = Convert.ToInt16(value);
                    break;
                case TypeCode.UInt16:
                    value = Convert.ToUInt16(value);
                    break;
                case TypeCode.Int32:
                    value = Convert.ToInt32(value);
                    break;
                case TypeCode.UInt32:
                    value = Convert.ToUInt32(value);
                    break;
                case TypeCode.Int64:
                    value = Convert.ToInt64(value);
                    break;
                case TypeCode.UInt64:
                    value = Convert.ToUInt64(value);
                    break;
                case TypeCode.Byte:
                    value = Convert.ToByte(value);
                    break;
                case TypeCode.SByte:
                    value = Convert.ToSByte(value);
                    break;
            }

            this.array.SetValue(value, this.index);
        }

        public override void SetFieldValue(FieldInfo field, object value)
        {
            // A value-type element comes back boxed as a copy, so setting the field changes only
            // that copy.
            object parent = this.Value();
// ReSharper disable once PossibleNullReferenceException
            field.SetValue(parent, value);
            // The changed copy is written back into the array slot. Reference-type elements are
            // changed in place through the shared reference and need no write-back.
            if (parent is ValueType)
            {
                this.SetValue(parent);
            }
        }
    }

    /// <summary>
    /// Represents a language variable that has been declared as a function pointers.
    /// This class allows us to set the value of the variable without creating a new
    /// memory address for it.
    /// </summary>
    public sealed class MethodHandleValue : ValueWrapper
    {
        /// <summary>
        /// The function pointer that this class wraps
        /// </summary>
#pragma warning disable 169, 414
        private MethodBase method;

#pragma warning restore 169, 414

        public override object Value()
        {
            return this.method;
        }

        public override void SetValue(object value)
        {
            // A value that is not a MethodBase throws InvalidCastException here.
            this.method = (MethodBase) value;
        }

        public override IntPtr ToIntPtr()
        {
            // Gives the address of the method's code, not the handle itself.
            return this.method.MethodHandle.GetFunctionPointer();
        }
    }

    /// <summary>
    /// Represents a language variable that has been declared as an integral pointer.
    /// This class allows us to set the value of the variable without creating a new
    /// memory address for it.
    /// </summary>
    public sealed partial class IntPointerValue : ValueWrapper
    {
        /// <summary>
        /// The integral pointer that this class wraps
        /// </summary>
#pragma warning disable 169, 414
        private IntPtr pointer;

#pragma warning restore 169, 414
        private Variant underlying;

        public IntPointerValue(IntPtr value)
        {
            this.pointer = value;
            // Built once from the pointer so the number conversions below reuse one variant. The
            // pointer field is assigned only here and in SetValue, which rebuilds it too, so the two stay in step.
            underlying = CreateVariant(pointer);
        }

        public override object Value()
        {
            return this.pointer;
        }

        public override int ToInt32()
        {
            return underlying.ToInt32();
        }

        public override byte ToByte()
        {
            return underlying.ToByte();
        }

        public override float ToSingle()
        {
            return underlying.ToSingle();
        }

        public override double ToDouble()
        {
            return underlying.ToDouble();
        }

        public override UIntPtr ToUIntPtr()
        {
            return underlying.ToUIntPtr();
        }
    }

    /// <summary>
    /// Represents a language variable that has been declared as an unsigned
    /// integral pointer. This class allows us to set the value of the variable
    /// without creating a new memory address for it.
    /// </summary>
    public sealed class UIntPointerValue : ValueWrapper
    {
        /// <summary>
        /// The unsigned integral pointer that this class wraps
        /// </summary>
        private UIntPtr pointer;
        private Variant underlying;

        public override object Value()
        {
            return this.pointer;
        }

        public override void SetValue(object value)
        {
            this.pointer = value is UIntPtr p ? p : new UIntPtr(Convert.ToUInt64(value));
            this.underlying = CreateVariant(this.pointer);
        }

        public override TypeCode CalcTypeCode()
        {
            return underlying.CalcTypeCode();
        }

        public override short ToInt16()
        {
            return underlying.ToInt16();
        }

        public override int ToInt32()
        {
            return underlying.ToInt32();
        }

        public override byte ToByte()
        {
            return underlying.ToByte();
        }

        public override uint ToUInt32()
        {
            return underlying.ToUInt32();
        }

        /// <summary>
        /// Returns the stored pointer directly. The other conversions go through the underlying
        /// variant.
        /// </summary>
        public override UIntPtr ToUIntPtr()
        {
            return this.pointer;
        }
    }

    /// <summary>
    /// Represents a language variable that has been declared as using a language
    /// class. This class allows us to set the value of the variable without creating
    /// a new memory address for it.
    /// </summary>
    public sealed partial class EnumValue : ValueWrapper
    {
        /// <summary>
        /// The variable that this class wraps
        /// </summary>
#pragma warning disable 169, 414
        private Enum enumValue;
#pragma warning restore 169, 414
        private Variant underlying;

        /// <summary>
        /// Conversions are delegated to a variant over the enum's underlying integral value, not to
        /// the enum itself.
        /// </summary>
        public override Variant ToUnsigned()
        {
            Variant underlyingVariable = this.underlying;
            Variant unsignedVariable = underlyingVariable.ToUnsigned();
            return unsignedVariable;
        }

        public override TypeCode CalcTypeCode()
        {
            return this.underlying.CalcTypeCode();
        }

        /// <summary>
        /// Duplicates this object
        /// </summary>
        /// <returns></returns>
        public override Variant Clone()
        {
            // The clone holds the same boxed enum, and later SetValue calls replace that field
            // rather than change it, so the copies stay independent.
            EnumValue variable = new EnumValue(this.enumValue);
            return variable;
        }


        /// <summary>
        /// Sets the value of this object
        /// </summary>
        /// <param name="value"></param>
        public override void SetValue(object value)
        {
            // enumValue must already hold an enum, because its runtime type decides the type of
            // the new value.
            if (value == null)
                throw new ArgumentException();
            // An enum of any type is taken by its numeric value and re-cast to this enum's type.
            if (value is Enum)
                this.enumValue = (Enum) Enum.ToObject(this.enumValue.GetType(), value);
            else
            {
                try
                {
                    // Any other value is parsed from its string form, so both names and numeric
                    // strings such as "2" are accepted. If parsing fails, the previous value is
                    // kept.
                    this.enumValue = (Enum) Enum.Parse(this.enumValue.GetType(), value.ToString());
                }
                catch (Exception)
                {
                }
            }

            // Rebuilt after every assignment so the numeric conversions below reflect the new
            // value. After a failed parse it is rebuilt from the unchanged value.
            this.underlying = CreateUnderlyingVariant(this.enumValue);
        }


        /// <summary>
        /// Returns the byte value of the PRILEDOR variable
        /// </summary>
        /// <returns></returns>
        public override byte ToByte()
        {
            byte convertedValue = this.underlying.ToByte();
            return convertedValue;
        }

        /// <summary>
        /// Converts the value of the current variable to a 16-bit
        /// signed integer
        /// </summary>
        public override short ToInt16()
        {
            short convertedValue = this.underlying.ToInt16();
            return convertedValue;
        }

        /// <summary>
        /// Converts the value of the current vairbale to a 32-bit
        /// signed integer
        /// </summary>
        public override int ToInt32()
        {
            int convertedValue = this.underlying.ToInt32();
            return convertedValue;
        }

        /// <summary>
        /// Converts the value of the current variable to a 64-bit
        /// signed integer
        /// </summary>
        public override long ToInt64()
        {
            long convertedValue = this.underlying.ToInt64();
            return convertedValue;
        }

        /// <summary>
        /// Converts the value of the current variable to a double-precision
        /// floating-point number.
        /// </summary>
        public override double ToDouble()
        {
            double convertedValue = this.underlying.ToDouble();
            return convertedValue;
        }
    }
}
