using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace IlRewriting
{
	//------------------------------------------------------------
	// The conversions every value answers; a class overrides those its own type does better
	public abstract partial class Variant
	{
		public virtual Int16 ToInt16()
		{
			return System.Convert.ToInt16( Value() );
		}

		public virtual Int32 ToInt32()
		{
			return System.Convert.ToInt32( Value() );
		}

		public virtual Int64 ToInt64()
		{
			return System.Convert.ToInt64( Value() );
		}

		public virtual float ToSingle()
		{
			return Value() is char c ? c : System.Convert.ToSingle( Value() );
		}

		public virtual IntPtr ToIntPtr()
		{
			return new IntPtr( ToInt64() );
		}

		public virtual UIntPtr ToUIntPtr()
		{
			return new UIntPtr( ToUInt64() );
		}

		public virtual unsafe void* ToPointer()
		{
			return ToIntPtr().ToPointer();
		}

		public virtual void SetFieldValue( FieldInfo field, object value )
		{
			object o = Value();
			if ( o != null && o.GetType().IsPrimitive && field.DeclaringType.IsValueType )
			{
				// As in GetFieldValue, the number is the address of the struct: read, change, write back
				object s = Marshal.PtrToStructure( ToIntPtr(), field.DeclaringType );
				field.SetValue( s, value );
				Marshal.StructureToPtr( s, ToIntPtr(), false );
			}
			else
				field.SetValue( o, value );
		}

		// The evaluation stack holds int32, int64, native int, float and object slots
		public virtual ScalarVariant ToStack()
		{
			object o = Value();
			switch ( System.Convert.GetTypeCode( o ) )
			{
				case TypeCode.Boolean:
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
					return new Int32Variant( ToInt32() );
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return new Int64Variant( ToInt64() );
				case TypeCode.Single:
					return new SingleVariant( ToSingle() );
				default:
					return CreateVariant( o ).ToStack();
			}
		}

		// conv.ovf.<type>[.un]: OverflowException when the value does not fit the target;
		// with un a signed source is read as the unsigned number of the same width
		public virtual object Conv_ovf( Type type, bool un )
		{
			object o = Value();
			bool real = o is float || o is double;
			if ( real && type == typeof( double ) )
				return ToDouble();
			// decimal holds every 64-bit integer, so only the target's range decides
			decimal d = real ? Math.Truncate( System.Convert.ToDecimal( o ) ) : o switch
			{
				sbyte v when un => ( byte )v,
				short v when un => ( ushort )v,
				int v when un => ( uint )v,
				long v when un => ( ulong )v,
				IntPtr v when un => ( ulong )( UIntPtr )v,
				IntPtr v => ( long )v,
				UIntPtr v => ( ulong )v,
				char v => v,
				_ => System.Convert.ToDecimal( o ),
			};
			if ( type == typeof( IntPtr ) )
				return IntPtr.Size == 4 ? new IntPtr( ( int )d ) : new IntPtr( ( long )d );
			if ( type == typeof( UIntPtr ) )
				return UIntPtr.Size == 4 ? new UIntPtr( ( uint )d ) : new UIntPtr( ( ulong )d );
			switch ( System.Type.GetTypeCode( type ) )
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return System.Convert.ChangeType( d, type );
				case TypeCode.Double:
					return ( double )d;
				default:
					throw new ArgumentException();
			}
		}

		// A variant of the value's own type
		protected static Variant CreateVariant( object value )
		{
			switch ( value )
			{
				case bool b: return new BooleanValue( b );
				case sbyte sb: return new SByteValue( sb );
				case byte by: return new ByteValue( by );
				case short s: return new Int16Variant( s );
				case int i: return new Int32Variant( i );
				case uint ui: return new UInt32Value( ui );
				case long l: return new Int64Variant( l );
				case ulong ul: return new UInt64Value( ul );
				case float f: return new SingleVariant( f );
				case string str: return new StringVariant( str );
				case IntPtr p: return IntPtr.Size == 4 ? new Int32Variant( ( int )p ) : new Int64Variant( ( long )p );
				case UIntPtr up: return UIntPtr.Size == 4 ? new UInt32Value( ( uint )up ) : new UInt64Value( ( ulong )up );
			}
			// These take their value after construction
			Variant variant = value is char ? new CharValue() : value is ushort ? new UInt16Value() : value is double ? new DoubleVariant() : new ObjectValue();
			variant.SetValue( value );
			return variant;
		}

		// A variant of the enum's underlying integral value
		protected static Variant CreateUnderlyingVariant( Enum value )
		{
			return CreateVariant( System.Convert.ChangeType( value, Enum.GetUnderlyingType( value.GetType() ) ) );
		}
	}
}
